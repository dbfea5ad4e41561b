/*
 * Models a batted ball by running the multi-segment ball simulation from a launch speed, direction
 * and angle. Game judgments come from the first segment, the flight up to its first collision or
 * fence clearance. Fair, infield, home-run and distance checks read that segment's end point.
 * Height and timing queries sample positions in 0.01 s steps. The constructor derives backspin
 * from the launch angle before simulating.
 */
using UnityEngine;

namespace BRIDEREN.Simulation
{
    public class BattedBallPath : MultiBallPath
    {
        public float FenceDistance { get; private set; }

        public float FlightTime
        {
            // The first segment ends at the first collision, so this is the time before the ball
            // first lands or meets the fence.
            get { return Count == 0 ? 0.0f : paths[0].Duration; }
        }

        public bool IsFair
        {
            get { return Direction >= -45.0f && Direction <= 45.0f; }
        }

        public bool IsInfieldBall
        {
            get {
                if (Count == 0) {
                    return true;
                }
                var final = paths[0].FinalPosition;
                // For example, a landing at (0, 0, -40) lies 21.56 from (0, 0, -18.440624), which
                // is within 28.956352, so it is infield. A landing at (0, 0, -50) lies 31.56 away
                // and is not.
                if (final.z >= -18.440624f) {
                    return true;
                }
                var v = final - new Vector3(0, 0, -18.440624f);
                var distance = Mathf.Sqrt(v.x * v.x + v.z * v.z);
                return distance <= 28.956352f;
            }
        }

        public bool IsHR
        {
            // A fair ball counts only when its single segment is the one that cleared the fence.
            // The simulation stops adding flight segments once a clearance is found.
            get { return IsFair && OverFenceTime != null && Count == 1;}
        }

        public bool IsOutfieldFair
        {
            get { return IsFair && !IsInfieldBall; }
        }

        public float FlightDistance
        {
            get
            {
                if (Count == 0) {
                    return 0.0f;
                }
                var p = paths[0].FinalPosition;
                // Horizontal distance from the origin; height is ignored.
                var distance = Mathf.Sqrt(p.x * p.x + p.z * p.z);
                return distance;
            }
        }

        public bool IsFenceCollidedAtTime(float t)
        {
            var collisionTime = FenceCollisionTime;
            return collisionTime != null ? (t >= collisionTime.Value) : false;
        }

        public bool IsLandedAtTime(float t)
        {
            // An empty path counts as landed at any time.
            return Count >= 1 ? (t >= paths[0].Duration) : true;
        }

        public bool IsOverFenceAtTime(float t)
        {
            var overFenceTime = OverFenceTime;
            return overFenceTime != null ? (t >= overFenceTime.Value) : false;
        }

        public float GetFlightDistanceAtTime(float t)
        {
            if (Count == 0) {
                return 0.0f;
            }
            var p = paths[0].GetPositionAtTime(t);
            var distance = Mathf.Sqrt(p.x * p.x + p.z * p.z);
            return distance;
        }

        public float BarreledBallRate
        {
            get
            {
                var v = Speed * 3280.8f / 3600.0f / 1.467f;  // mph
                // The divisor drops from 124 toward 98 as the angle rises to 26, holds at 98 up to
                // 30, then rises again. For example, angle 20 gives 104, and v = 104 gives
                // 104/104*2-1 = 1.0. The result is clamped to 0..1.5.
                var angle1 = Angle < 26 ? -Angle + 124 : (Angle > 30 ? Angle + 68 : 98);
                return Mathf.Clamp(v / angle1 * 2.0f - 1.0f, 0.0f, 1.5f);
            }
        }

        public float MaxHeightTime
        {
            get
            {
                return MaxHeightTimeAfter(0);
            }
        }

        public float MaxHeight
        {
            get
            {
                var time = MaxHeightTime;
                return GetPositionAtTime(time).y;
            }
        }

        public bool IsBunt { get; set; }

        public bool IsPowerBatting { get; set; }

        public float MaxHeightTimeAfter(float after)
        {
            var maxValue = float.MinValue;
            var t = after;
            // Stops at the first sample that is no higher than the best so far. It therefore finds
            // the first peak after the start, which need not be the highest. If no sample is taken
            // it returns after.
            for (var i = after; i < Duration; i += 0.01f) {
                var y = GetPositionAtTime(i).y;
                if (y > maxValue) {
                    maxValue = y;
                    t = i;
                    continue;
                }
                break;
            }
            return t;
        }

        public float GetLastTimeAtHeight(float target)
        {
            var maxTime = FlightTime;
            // The first scan climbs from the launch height to the peak. The second scan starts at
            // the peak and returns the first sample at or below target on the way down. A target
            // above the peak, or one not reached before FlightTime, returns 0.
            var scanningMax = InitialPosition.y;
            var scanningPeek = 0.0f;
            for (var t = 0.0f; t < maxTime; t += 0.01f) {
                var y = GetPositionAtTime(t).y;
                if (y > scanningMax) {
                    scanningMax = y;
                    scanningPeek = t;
                    continue;
                }
                break;
            }

            if (target <= scanningMax) {
                for (var t = scanningPeek; t < maxTime; t += 0.01f) {
                    var y = GetPositionAtTime(t).y;
                    if (y <= target) {
                        return t;
                    }
                }
            }
            return 0.0f;
        }

        public BattedBallPath(BallField ballField, Vector3 pos, float direction, float speed, float angle)
        {
            var spin = new BallSpin();
            // Backspin is the angle folded about 45 degrees, times 50, clamped to ±2000, then
            // scaled by speed/160. For example, 30 degrees at 160 gives 1500, and 60 degrees at 80
            // gives 750.
            spin.wb = Mathf.Clamp((angle > 45 ? (90.0f - angle) : angle) * 50.0f, -2000.0f, 2000.0f) * speed / 160.0f;
            spin.ws = 0.0f;
            spin.wg = 1.0f;
            var fenceHit = ballField.GetFenceHit(direction);
            FenceDistance = fenceHit.distance;
            Simulate(ballField, pos, direction, speed, angle, spin, fenceHit);
            // Must follow Simulate, because FlightDistance reads the simulated first segment.
            IsPowerBatting = FlightDistance > 100.0f && angle > 25.0f;
        }
    }
}
