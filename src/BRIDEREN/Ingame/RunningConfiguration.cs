namespace BRIDEREN.Ingame
{
    /// <summary>
    /// How a runner moves: times in seconds, speeds in m/s, accelerations in m/s².
    /// </summary>
    public class RunningConfiguration
    {
        public float Acceleration = 5.0f;
        public float Deceleration = -6.0f;
        public float MaxReturnSpeed = 5.0f;
        public float OverrunDeceleration = -3.0f;
        public float TagUpAdvanceTime = 3.6f;

        /// <summary>
        /// Time from the start of the play to reach each base (index 0 to 4, 4 is home). The
        /// entry of the runner's own base is the time to get back to it from his lead.
        /// </summary>
        public float[] BaseRunningTimes = new float[5];

        public float GetBaseRunningTime(int to)
        {
            return BaseRunningTimes[to];
        }
    }
}
