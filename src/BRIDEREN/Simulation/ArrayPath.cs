/*
 * Samples a trajectory stored as a list of positions spaced a fixed time interval apart, and
 * interpolates linearly between neighbouring samples. Velocity at a time is a backward difference
 * over one interval. The initial velocity comes from the first two samples, and the final velocity
 * is left at zero. The list is kept, not copied, so Translate also shifts the caller's list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRIDEREN.Simulation
{
    public class ArrayPath : IPath
    {
        float timeInterval;
        List<Vector3> positions;

        public ArrayPath(List<Vector3> positions, float duration, float timeInterval = 0.01f)
        {
            Duration = duration;
            InitialVelocity = Vector3.zero;
            FinalVelocity = Vector3.zero;

            this.timeInterval = timeInterval;
            this.positions = positions;
            if (positions.Count > 1) {
                InitialVelocity = (positions[1] - positions[0]) / timeInterval;
            }
        }

        public float Duration { get; private set; }
        public Vector3 InitialVelocity { get; internal set; }

        public Vector3 InitialPosition
        {
            get { return positions[0]; }
        }

        public Vector3 FinalVelocity { get; internal set; }

        public Vector3 FinalPosition
        {
            get { return GetPositionAtTime(Duration); }
        }

        public static Vector3 GetPositionAtTime(List<Vector3> positions, float elapsedTime, float timeInterval)
        {
            // The index of the sample at or before elapsedTime. For example, 0.025 s with a 0.01
            // interval gives index 2 and fraction 0.5, halfway between samples 2 and 3. Negative
            // times, and times in or past the last segment, return the last sample.
            var prevCountF = Mathf.FloorToInt(elapsedTime / timeInterval);
            if (prevCountF >= 0 && prevCountF < positions.Count - 1) {
                var ratePrev = elapsedTime / timeInterval - prevCountF;
                var p = Vector3.Lerp(positions[prevCountF], positions[prevCountF + 1], ratePrev);
                return p;
            }
            else {
                return positions[positions.Count - 1];
            }
        }

        public Vector3 GetPositionAtTime(float t)
        {
            return GetPositionAtTime(positions, Mathf.Min(t, Duration), timeInterval);
        }

        public Vector3 GetVelocityAtTime(float t)
        {
            // Zero and times at or past Duration skip the difference. For early times the step is
            // shortened so that t - easeTime never goes below zero.
            if (t == 0) {
                return InitialVelocity;
            }
            if (t >= Duration) {
                return FinalVelocity;
            }

            var easeTime = Mathf.Min(timeInterval, t);
            var p0 = GetPositionAtTime(t - easeTime);
            var p1 = GetPositionAtTime(t);
            return (p1 - p0) / easeTime;
        }

        public void Translate(Vector3 delta)
        {
            var count = positions.Count;
            for (var i = 0; i < count; ++i) {
                // Every stored sample moves, so interpolated positions shift by the same delta.
                positions[i] += delta;
            }
        }
    }
}
