/*
 * Motion with constant acceleration from p0 with velocity v0 and acceleration a0, computed in
 * closed form. Time is clamped to Duration, so queries past the end hold the final state. The
 * three-argument constructor sets Duration to |v0|/|a0|, which is when the velocity reaches zero
 * if a0 points against v0.
 */
namespace BRIDEREN.Simulation
{
    using UnityEngine;

    public class LinearPath : IPath
    {
        Vector3 p0;
        Vector3 v0;
        Vector3 a0;

        public LinearPath(Vector3 p0, Vector3 v0, Vector3 a0) : this(p0, v0, a0, v0.magnitude / a0.magnitude) {
        }
        public LinearPath(Vector3 p0, Vector3 v0, Vector3 a0, float duration)
        {
            this.p0 = p0;
            this.v0 = v0;
            this.a0 = a0;
            Duration = duration;
        }

        public float Duration { get; set; }

        public Vector3 InitialVelocity {
            get { return v0; }
        }

        public Vector3 InitialPosition {
            get { return p0; }
        }

        public Vector3 FinalVelocity {
            get { return GetVelocityAtTime(Duration); }
        }

        public Vector3 FinalPosition {
            get { return GetPositionAtTime(Duration); }
        }

        public Vector3 GetPositionAtTime(float t) {
            t = Mathf.Min(t, Duration);
            // Example: p0 zero, v0 (0,0,10), a0 (0,0,-2) and t = 2 give z = 20 - 4 = 16.
            return p0 + (v0 * t) + (a0 * t * t / 2);
        }

        public Vector3 GetVelocityAtTime(float t) {
            t = Mathf.Min(t, Duration);
            return v0 + (a0 * t);
        }

        public virtual void Translate(Vector3 v) {
            // Only the start point moves; velocity and acceleration stay as they are.
            p0 += v;
        }
    }
}
