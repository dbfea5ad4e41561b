namespace BRIDEREN.Ingame
{
    public class CatchPrediction
    {
    }
}
