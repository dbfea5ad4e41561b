namespace BRIDEREN.Ingame
{
    /// <summary>
    /// One fielder's chance at a batted ball, updated at each simulation step. Times are measured
    /// from the start of the play, distances are in metres.
    /// </summary>
    public class CatchPrediction
    {
        public FielderSimulator Fielder;
        public float Time;
        public bool Catchable;
        public bool RunningCatch;
        public float Distance;
        public float MinMovingTime;
        public float NearestTime;
        public float NearestTimeGap = float.MaxValue;
        public float NearestDistance = float.MaxValue;
        public float NearestDistanceTime;
    }
}
