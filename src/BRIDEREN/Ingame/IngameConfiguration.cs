namespace BRIDEREN.Ingame
{
    public class IngameConfiguration
    {
    }
}
