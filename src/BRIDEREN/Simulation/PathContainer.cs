/*
 * Wraps another path and replays it at another speed. Local time t maps to t × TimeScale in the
 * wrapped path, and Duration is the given duration divided by TimeScale. For example, duration 2
 * at scale 2 plays in 1 s while sampling the inner path up to 2. Velocities pass through unscaled.
 */
namespace BRIDEREN.Simulation
{
    using UnityEngine;

    public class PathContainer : IPath
    {
        IPath path;

        public PathContainer(IPath path, float duration, float timeScale = 1.0f)
        {
            this.path = path;
            Duration = duration / timeScale;
            TimeScale = timeScale;
        }

        public IPath Original {
            get { return path; }
        }

        public float Duration { get; private set; }
        public float TimeScale { get; private set; }

        public Vector3 InitialVelocity {
            get { return path.InitialVelocity; }
        }

        public Vector3 InitialPosition {
            get { return path.InitialPosition; }
        }

        public Vector3 FinalVelocity {
            get { return GetVelocityAtTime(Duration); }
        }

        public Vector3 FinalPosition {
            get { return GetPositionAtTime(Duration); }
        }

        public Vector3 GetPositionAtTime(float t) {
            return path.GetPositionAtTime(t * TimeScale);
        }

        public Vector3 GetVelocityAtTime(float t) {
            return path.GetVelocityAtTime(t * TimeScale);
        }

        public void Translate(Vector3 v) {
            // The wrapped path itself moves, so the Original path moves too.
            path.Translate(v);
        }
    }
}
