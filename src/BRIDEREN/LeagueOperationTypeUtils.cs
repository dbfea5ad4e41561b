/*
 * Extension that returns the enum value's GetText result as its sprite name, so both strings
 * always match.
 */
namespace BRIDEREN
{
public static class LeagueOperationTypeUtils
{
    public static string GetSpriteName(this LeagueOperationType type)
    {
        return type.GetText();
    }
}
}
