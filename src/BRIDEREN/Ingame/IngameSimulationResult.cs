namespace BRIDEREN.Ingame
{
    public class IngameSimulationResult
    {
    }
}
