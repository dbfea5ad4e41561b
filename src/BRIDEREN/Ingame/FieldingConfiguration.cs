namespace BRIDEREN.Ingame
{
    public class FieldingConfiguration
    {
    }
}
