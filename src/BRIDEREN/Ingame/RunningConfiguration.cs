namespace BRIDEREN.Ingame
{
    public class RunningConfiguration
    {
    }
}
