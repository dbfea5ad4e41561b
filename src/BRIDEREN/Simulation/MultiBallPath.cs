/*
 * Chains ball segments end to end in time and builds them by repeated simulation. Simulate adds
 * flight segments from bounce to bounce or to the fence, then rolling segments once the ball
 * settles. Fence and ground events are reported as times on the joined timeline. Positions are
 * simulated with the ball radius subtracted from the height. GetPositionAtTime adds it back;
 * InitialPosition and FinalPosition return the raw segment values.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRIDEREN.Simulation
{
    public class MultiBallPath : MultiPathT<IBallPath>, IBallPath
    {
        public MultiBallPath() : base(new IBallPath[] { })
        {
        }

        public float Direction {get; private set;}
        public float Speed {get; private set;}
        public float Angle {get; private set;}

        /// <summary>
        /// Zero until Simulate runs, so a path that has not been simulated reports raw positions.
        /// </summary>
        private Vector3 positionAdjustment = Vector3.zero;

        public BallCollision Collision => paths.Count == 0 ? BallCollision.None : paths[0].Collision;
        public float? OverFenceTime {
            get {
                // The start time is added after the check, so the result is the segment's own
                // clearance time plus the earlier durations. For example, segments of 1.2 s and
                // 0.8 s, with the second clearing at 0.5, give 1.7.
                var start = 0.0f;
                var count = paths.Count;
                for (var i = 0; i < count; i++) {
                    var b = paths[i];
                    if (b.OverFenceTime.HasValue) {
                        return start + b.OverFenceTime;
                    }
                    start += b.Duration;
                }
                return null;
            }
        }

        public float? FenceCollisionTime {
            get {
                var start = 0.0f;
                var count = paths.Count;
                for (var i = 0; i < count; i++) {
                    var b = paths[i];
                    // The duration is added before the check, so this returns the end of the
                    // segment that hit the fence, which is the moment of contact.
                    start += b.Duration;
                    if (b.Collision == BallCollision.Fence) {
                        return start;
                    }
                }
                return null;
            }
        }

        public override Vector3 GetPositionAtTime(float t) {
            return base.GetPositionAtTime(t) + positionAdjustment;
        }

        public virtual BallSpin GetBallSpinAtTime(float t) {
            var count = paths.Count;
            for (var i = 0; i < count; i++) {
                var path = paths[i];
                var duration = path.Duration;
                // Uses >=, so a time exactly on a boundary belongs to the earlier segment. Past
                // the end a default spin is returned.
                if (duration >= t) {
                    return path.GetBallSpinAtTime(t);
                }
                t -= duration;
            }
            return new BallSpin();
        }

        public int GetIndexAtTime(float t) {
            var start = 0.0f;
            var count = paths.Count;
            for (var i = 0; i < count; i++) {
                var path = paths[i];
                start += path.Duration;
                // The strict > places a boundary time in the later segment. Past the end it
                // returns Count, one beyond the last index.
                if (start > t) {
                    return i;
                }
            }
            return count;
        }

        public List<float> CollectGroundBounceTime(float maxTime) {
            var downTimes = new List<float>();
            var start = 0.0f;
            var count = paths.Count;
            for (var i = 0; i < count; i++) {
                var ballPath = paths[i];
                start += ballPath.Duration;
                // Scanning stops at the first segment ending at or after maxTime, since later end
                // times are only larger.
                if (start >= maxTime) {
                    break;
                }
                if (ballPath.Collision == BallCollision.Ground) {
                    downTimes.Add(start);
                }
            }
            return downTimes;
        }

        public float CalcStandTime(float standAngle, float timeStep = 0.01f) {
            var overFenceTime = OverFenceTime;
            if (overFenceTime != null) {
                var duration = Duration;
                // After the ball clears the fence, returns the first sampled time its height falls
                // below the line rising at standAngle from the ground point under the clearance.
                // At 45 degrees, for example, the ball must be lower than its distance from that
                // point. Without a clearance the whole duration is returned.
                var tanValue = Mathf.Tan(Mathf.Deg2Rad * standAngle);
                var groundPosition = GetPositionAtTime(overFenceTime.Value);
                groundPosition.y = 0.0f;
                for (var t = overFenceTime.Value; t < duration; t += timeStep) {
                    var ballPos = GetPositionAtTime(t);
                    if (Vector3.Distance(ballPos, groundPosition) * tanValue > ballPos.y) {
                        return t;
                    }
                }
            }
            return Duration;
        }

        public float GetTimeAtDistanceXZ(float distance, float timeStep = 0.01f) {
            var duration = Duration;
            var last = MathUtils.DistanceXZ(InitialPosition, Vector3.zero);
            // Finds the step whose start and end distances bracket the target and interpolates
            // back into it. For example, a value of 0.4 at t = 0.50 with a 0.01 step gives 0.494.
            // NaN means the distance is never crossed.
            for (var t = timeStep; t <= duration; t += timeStep) {
                var current = GetPositionAtTime(t);
                var distanceXZ = MathUtils.DistanceXZ(current, Vector3.zero);
                var value = MathUtils.InverseLerpUnclamped(last, distanceXZ, distance);
                if (value >= 0.0f && value <= 1.0f) {
                    return t + ((value - 1) * timeStep);
                }
                last = distanceXZ;
            }
            return float.NaN;
        }

        public float GetTimeAtPositionZ(float z, float timeStep = 0.01f) {
            var duration = Duration;
            var last = InitialPosition;
            // Same bracketing as the distance search, but on the z coordinate alone.
            for (var t = timeStep; t <= duration; t += timeStep) {
                var current = GetPositionAtTime(t);
                var value = MathUtils.InverseLerpUnclamped(last.z, current.z, z);
                if (value >= 0.0f && value <= 1.0f) {
                    return t + ((value - 1) * timeStep);
                }
                last = current;
            }
            return float.NaN;
        }

        public float GetLastTimeOver(float lastTime, float y, float timeStep = 0.01f) {
            var duration = Duration;
            // Walks backward from lastTime and returns the latest sampled time the height is above
            // y, or NaN if there is none.
            for (var t = lastTime; t >= 0.0f; t -= timeStep) {
                var p = GetPositionAtTime(t);
                if (p.y > y) {
                    return t;
                }
            }
            return float.NaN;
        }

        public void Simulate(BallField ballField, Vector3 pos, float direction, float speed, float angle, BallSpin spin, FenceHit? fenceHit = null) {
            // Maps angle to theta and direction to phi, with no z limit.
            Simulate(ballField, pos, speed, new BallDirection { theta = angle, phi = direction }, spin, fenceHit, float.MaxValue);
        }
        public void Simulate(BallField ballField, Vector3 pos, float speed, BallDirection direction, BallSpin spin, FenceHit? fenceHit = null, float maxZ = float.MaxValue)
        {
            Direction = direction.phi;
            Speed = speed;
            Angle = direction.theta;
            // The start point is lowered by this offset for simulation, and GetPositionAtTime
            // raises the results by it again.
            positionAdjustment = new Vector3(0, (ballField == null ? 0.036888134f : ballField.BallRadius), 0);

            // The speed is divided by 3.6, so 144 becomes 40 along the unit direction.
            var v0 = direction.ToVector() * speed / 3.6f;
            var stop = false;

            var position = pos - positionAdjustment;
            var velocity = v0;
            // Each pass simulates flight to the next collision. At the fence the velocity is
            // reflected at half speed and the fence is dropped, so later segments ignore it.
            // Otherwise a bounce is applied. The loop ends on a clearance, settling, no horizontal
            // motion, or z past maxZ.
            while (OverFenceTime == null && !stop &&
                (velocity.x != 0.0f || velocity.z != 0.0f) && position.z <= maxZ) {
                var simulator = new TrajectorySimulator(position, velocity, spin);
                var path = new TrajectoryPath(simulator, fenceHit, spin);
                position = path.FinalPosition;
                if (path.Collision == BallCollision.Fence)
                {
                    spin.wb = 0.0f;
                    spin.wg = 1.0f;
                    velocity = Vector3.Reflect(path.FinalVelocity, fenceHit.Value.normal) * 0.5f;
                    fenceHit = null;
                }
                else
                {
                    simulator.SimulateBounce();
                    spin = simulator.Spin;
                    velocity = simulator.Velocity;
                }
                Add(path);
                // Settling needs both a small vertical speed after the bounce and a segment ending
                // below 0.2 height. The height is then zeroed so the roll starts on the ground.
                if (Mathf.Abs(velocity.y) < 0.15f) {
                    if (path.FinalPosition.y < 0.2f) {
                        stop = true;
                        velocity.y = 0.0f;
                        position.y = 0.0f;
                    }
                }
            }

            // Rolling runs only when the ball settled with horizontal motion left and is not past
            // maxZ.
            if (stop) {
                if (velocity.x != 0.0f || velocity.z != 0.0f) {
                    if (position.z <= maxZ)
                    {
                        var path2 = new RollingBallPath(position, velocity, -1.5f, fenceHit);  // 減速度-1.5
                        Add(path2);
                        // first time only, hit to fence too near gives second roll
                        if (path2.Collision == BallCollision.Fence)
                        {
                            // The second roll reflects off the same fence normal that was given to
                            // the first roll, and gets no fence, so it cannot bounce again.
                            spin.wb = 0.0f;
                            spin.wg = 1.0f;
                            position = path2.FinalPosition;
                            velocity = Vector3.Reflect(path2.FinalVelocity, fenceHit.Value.normal) * 0.5f;
                            path2 = new RollingBallPath(position, velocity, -1.5f, null);  // 減速度-1.5
                            Add(path2);
                        }
                    }
                }
            }
        }

        #region IPath

        /// <summary>
        /// These forward to the inherited public members, so the chain can be used wherever an
        /// IPath is expected.
        /// </summary>
        float IPath.Duration { get { return Duration; } }
        Vector3 IPath.InitialVelocity { get { return InitialVelocity; } }
        Vector3 IPath.InitialPosition { get { return InitialPosition; } }
        Vector3 IPath.FinalVelocity { get { return FinalVelocity; } }
        Vector3 IPath.FinalPosition { get { return FinalPosition; } }
        void IPath.Translate(Vector3 v) {
            Translate(v);
        }

        #endregion
    }
}
