/*
 * Pairs one league tactics property with a flag for whether it can be used.
 */
namespace BRIDEREN
{
    public class OF_TacticsPropertyInfo
    {
        public bool bUsable;

        public OfficialLeagueTacticsProperty property;
    }
}
