/*
 * Builds a pitch as a time-scaled ball path and records when it reaches z = 0 and z = catchZ. The
 * main constructor simulates from the row's release point and stops once the ball passes z = 5. It
 * scales time by the requested speed over the table speed. The other constructor draws a straight
 * line between two points at a fixed speed.
 */
using UnityEngine;

namespace BRIDEREN.Simulation
{
    public class PitchedBallPath : TimeScaledBallPath
    {
        const float maxZ = 5.0f;
        const float catchZ = 1.5f;

        public PitchedBallPath(BallField ballField, PitchParameters parameters, bool rightHanded, Vector3 pos, float speed = 0.0f, float timeScale = 1.0f)
        {
            // 投球FormulaDataから放物線を作る
            var releasePoint = parameters.GetReleasePoint(rightHanded);
            var direction = parameters.GetDirection(rightHanded, pos.x, pos.y);
            var spin = parameters.GetPitchSpin(rightHanded);
            var path = new MultiBallPath();
            path.Simulate(ballField, releasePoint, parameters.speed, direction, spin, null, maxZ);
            if (speed > 0.0f) {
                // Example: a table speed of 140 with a requested 126 multiplies timeScale by 0.9.
                timeScale *= speed / parameters.speed;
            }
            Initialize(path, path.Duration, timeScale);
            // Runs after Initialize, because the search reads the Duration and positions that
            // Initialize sets. NaN means the plane is never crossed.
            BaseTime = GetTimeAtPositionZ(0.0f);
            CatchTime = GetTimeAtPositionZ(catchZ);
        }

        public PitchedBallPath(Vector3 from, Vector3 to, float timeScale = 1.0f)
        {
            var path = new BallPath();
            // 120 × 1000 / 3600 is about 33.3 per second. The base and catch times both equal the
            // straight-line travel time.
            const float pitchSpeed = 120.0f * 1000.0f / 3600.0f;
            var catchTime = (to - from).magnitude / pitchSpeed;
            var linearPath = new LinearPath(from, (to - from).normalized * pitchSpeed, Vector3.zero);
            path.Initialize(linearPath, catchTime, null);
            Initialize(path, path.Duration, timeScale);
            BaseTime = catchTime;
            CatchTime = catchTime;
        }

        public float BaseTime { get; private set; }

        public float CatchTime { get; private set; }

        public float CatchZ
        {
            get { return catchZ; }
        }

        public float GetTimeAtPositionZ(float z, float timeStep = 0.01f)
        {
            var duration = Duration;
            var last = InitialPosition;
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
    }
}
