/*
 * Plain record pairing an isShowed flag with a Stage number.
 */
namespace BRIDEREN
{
    public class StarChanllengeEffectRecord
    {
        public bool isShowed;
        public int Stage;
    }
}
