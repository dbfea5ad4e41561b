namespace BRIDEREN.Ingame
{
    /// <summary>
    /// How a fielder moves: times in seconds, speeds in m/s, accelerations in m/s².
    /// </summary>
    public class FieldingConfiguration
    {
        public float FieldingDelay = 0.3f;
        public float MaxSpeed = 7.5f;
        public float MaxBallFieldingSpeed = 7.0f;
        public float MinSpeed = 3.0f;
        public float MinWalkSpeed = 1.5f;
        public float MaxWalkSpeed = 2.0f;
        public float Acceleration = 6.0f;
        public float Deceleration = -8.0f;
    }
}
