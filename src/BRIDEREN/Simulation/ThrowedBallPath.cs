/*
 * Replays a simulated throw stretched to fit a given start point, target and flight time. The
 * constructor simulates a MultiBallPath from the throwing parameters and measures its horizontal
 * travel at parameters.time. It then stores a time factor and a horizontal distance factor. The
 * overridden queries read the base path at scaled time and scale only the horizontal offset from
 * the start, so height stays as simulated.
 */
using UnityEngine;

namespace BRIDEREN.Simulation
{
    public class ThrowedBallPath : BallPath
    {
        private float timeScale;
        private float xzScale;

        public ThrowedBallPath
            (BallField ballField, Vector3 p0, Vector3 p1, float time,
            ThrowingParameters parameters)
        {
            // Heading is the angle from Vector3.back to the horizontal part of p0→p1, so any
            // height difference between the points does not affect it.
            var direction =
                MathUtils.Angle(Vector3.back, MathUtils.XZ(p1 - p0));
            var path = CreatePath(ballField, p0,
                direction, parameters.speed, parameters.angle);
            
            var newPos =
                path.GetPositionAtTime(parameters.time);
            var newDist =
                MathUtils.DistanceXZ(newPos, p0);
            
            // Example: parameters.time 2 and time 1 give timeScale 2; a simulated horizontal run
            // of 20 by then, against a target 30 away, gives xzScale 1.5.
            timeScale = parameters.time / time;
            xzScale = MathUtils.DistanceXZ(p1, p0) / newDist;
            
            Initialize(path, time);
        }

        public override Vector3 InitialVelocity
        {
            get
            {
                return GetInitialVelocity();
            }
        }

        private Vector3 GetInitialVelocity()
        {
            var v = base.InitialVelocity;
            return MathUtils.XZ(v) * xzScale + MathUtils.Y(v);
        }

        public override Vector3 GetPositionAtTime(float t)
        {
            Vector3 p0 = base.InitialPosition;
            Vector3 pt = base.GetPositionAtTime(t * timeScale);
            
            var v = MathUtils.XZ(pt - p0);
            
            return MathUtils.XZ(p0) + v * xzScale + MathUtils.Y(pt);
        }

        public override Vector3 GetVelocityAtTime(float t)
        {
            // Sampling at t * timeScale adds a timeScale factor to the derivative, and the
            // horizontal part then takes xzScale like the position does.
            Vector3 vt = base.GetVelocityAtTime(t * timeScale) * timeScale;
            return MathUtils.XZ(vt) * xzScale + MathUtils.Y(vt);
        }

        public int GetIndexAtTime(float t)
        {
            MultiBallPath path = OriginalPath as MultiBallPath;
            return path.GetIndexAtTime(t);
        }

        public static MultiBallPath CreatePath
            (BallField ballField, Vector3 p0, float direction, float speed, float angle)
        {
            BallSpin spin;

            // Backspin grows with speed: speed 25 gives 100, and speeds under 15 give negative
            // values.
            spin.wb = (speed - 15f) * 10f;
            spin.ws = 0f;
            spin.wg = 0f;
            
            var path = new MultiBallPath();
            path.Simulate(ballField, p0, direction, speed, angle, spin);

            return path;
        }
    }
}
