/*
 * Defines ball launch values and the trajectory types a ball follows. BallPath wraps an IPath with
 * a fixed duration and answers position, velocity and spin by time. Subclasses call Initialize
 * from their constructors, and nothing can be sampled before that call. TimeScaledBallPath replays
 * a path faster or slower, and RollingBallPath builds a straight roll that may end at the fence.
 * TrajectoryPath steps a TrajectorySimulator, records a position every 0.01 s, and ends at the
 * first fence or ground contact.
 */
using System.Collections.Generic;
using UnityEngine;
using BRIDEREN.Collections;
using Valvador;

namespace BRIDEREN.Simulation
{
    public struct BallDirection
    {
        /// <summary>
        /// 水平角度
        /// </summary>
        public float theta;

        /// <summary>
        /// 垂直角度
        /// </summary>
        public float phi;

        /// <summary>
        /// Theta sets the vertical component and phi turns the direction about the y axis. Because
        /// x and z are negated, theta 0 with phi 0 gives (0, 0, -1), and theta 30 with phi 0 gives
        /// about (0, 0.5, -0.87). The result has unit length.
        /// </summary>
        public Vector3 ToVector()
        {
            float thetaRadian = theta * Mathf.Deg2Rad;
            float phiRadian = phi * Mathf.Deg2Rad;
            float x = Mathf.Cos(thetaRadian) * Mathf.Sin(phiRadian);
            float z = Mathf.Cos(thetaRadian) * Mathf.Cos(phiRadian);
            float y = Mathf.Sin(thetaRadian);
            return new Vector3(-x, y, -z);
        }
    }

    public struct BallSpin
    {
        public float wb;
        public float ws;
        public float wg;

        public BallSpin(float wb, float ws, float wg)
        {
            this.wb = wb;
            this.ws = ws;
            this.wg = wg;
        }

        public float Rpm
        {
            // The magnitude of the three spin components taken as one vector.
            get { return Mathf.Sqrt(wb * wb + ws * ws + wg * wg); }
        }
    }

    /// <summary>
    /// 球の軌道
    /// </summary>
    public class BallPath : IBallPath
    {
        private IPath path;
        private IBallPath ballPath;
        /// <summary>
        /// An explicit spin; when it is set, it takes priority over any spin the wrapped path
        /// reports.
        /// </summary>
        private BallSpin? initialSpin = null;

        public IPath OriginalPath
        {
            get { return this.path; }
        }

        public float Duration { get; private set; }

        public virtual Vector3 InitialVelocity
        {
            get { return path.InitialVelocity; }
        }

        public virtual Vector3 InitialPosition
        {
            get { return path.InitialPosition; }
        }

        public Vector3 FinalVelocity
        {
            get { return GetVelocityAtTime(Duration); }
        }

        public Vector3 FinalPosition
        {
            get { return GetPositionAtTime(Duration); }
        }
        public BallCollision Collision { get; protected set; }
        public float? OverFenceTime { get; protected set; }

        public void Initialize(IPath path, float duration, BallSpin? initialSpin = null)
        {
            this.path = path;
            // Kept so that spin can be asked of the wrapped path when no explicit spin is given.
            if (path is IBallPath)
            {
                this.ballPath = (IBallPath)path;
            }
            Duration = duration;
            this.initialSpin = initialSpin;
        }

        public virtual Vector3 GetPositionAtTime(float t)
        {
            return path.GetPositionAtTime(t);
        }

        public virtual Vector3 GetVelocityAtTime(float t)
        {
            return path.GetVelocityAtTime(t);
        }

        public virtual BallSpin GetBallSpinAtTime(float t)
        {
            // BallPathで生成されたBallSpinの場合ここで取得する
            if (initialSpin != null)
            {
                return (BallSpin)initialSpin;
            }

            // IBallPathが使用されていたら、回転を取得する
            if (ballPath != null)
            {
                return ballPath.GetBallSpinAtTime(t);
            }
            
            // With neither source available, every spin component is zero.
            return new BallSpin();
        }

        public void Translate(Vector3 v)
        {
            // Translating is refused for every BallPath and its subclasses.
            throw new System.NotSupportedException();
        }
    }
    
    public abstract class TimeScaledBallPath : BallPath
    {
        private float timeScale = 1f;

        public override Vector3 InitialVelocity
        {
            get { return base.InitialVelocity * timeScale; }
        }

        /// <summary>
        /// The duration is given in the wrapped path's time, and dividing by timeScale converts it,
        /// so scale 2 turns 3 s into 1.5 s. timeScale is set after the base Initialize, which does
        /// not read it.
        /// </summary>
        internal void Initialize(IBallPath path, float duration, float timeScale)
        {
            Initialize(path, duration / timeScale);
            this.timeScale = timeScale;
        }

        public override Vector3 GetPositionAtTime(float t)
        {
            return base.GetPositionAtTime(t * timeScale);
        }

        public override Vector3 GetVelocityAtTime(float t)
        {
            // Positions are sampled at t * timeScale, so velocity is scaled by the same factor. At
            // scale 2, time 1 reads the wrapped path at time 2 and doubles its velocity.
            return base.GetVelocityAtTime(t * timeScale) * timeScale;
        }
    }

    public class RollingBallPath : BallPath
    {
        public RollingBallPath(Vector3 p0, Vector3 v0, float a, FenceHit? fenceHit)
        {
            Vector3 acceleration = v0.normalized * a;
            // The duration is |v0| / |a|: speed 10 with |a| 4 gives 2.5 s.
            float duration = v0.magnitude / acceleration.magnitude;

            Collision = BallCollision.None;

            if (fenceHit != null)
            {
                float v = Mathf.Sqrt(v0.x * v0.x + v0.z * v0.z);
                float p = Mathf.Sqrt(p0.x * p0.x + p0.z * p0.z);
                // A is the horizontal part of the acceleration, made negative so that it works
                // against the horizontal speed v.
                float A = -Mathf.Sqrt(acceleration.x * acceleration.x + acceleration.z * acceleration.z);

                // Solves p + v t + A t^2 / 2 = fence distance for t, with D as the discriminant.
                // For p 60, v 20, A -4 and a fence at 100, D is 80 and t is about 2.76 s. A
                // negative D leaves the rolling duration unchanged and records no collision.
                float D = v * v - 2 * A * (p - fenceHit.Value.distance);
                if (D >= 0)
                {
                    duration = (-v + Mathf.Sqrt(D)) / A;
                    Collision = BallCollision.Fence;
                }
            }

            Initialize(new LinearPath(p0, v0, acceleration, duration), duration);
        }
    }

    /// <summary>
    /// シミュレートして求めた軌道
    /// </summary>
    public class TrajectoryPath : BallPath
    {
        private const float timeInterval = 0.01f;

        public TrajectoryPath(TrajectorySimulator simulator, FenceHit? fenceHit, BallSpin spin, float deltaTime = timeInterval)
        {
            var trajectory = new List<Vector3>();
            // The number of simulator steps per stored sample, which keeps samples 0.01 s apart; a
            // deltaTime of 0.001 gives 10 steps.
            var partialStepCount = Mathf.RoundToInt(timeInterval / deltaTime);
            simulator.DeltaTime = deltaTime;

            Collision = BallCollision.None;
            OverFenceTime = null;

            float time = 0f;

            Vector3 initialVelocity = simulator.Velocity;
            Vector3 finalVelocity = Vector3.zero;

            trajectory.Add(simulator.Position);
            while (Collision == BallCollision.None)
            {
                for (int i = 0; i < partialStepCount; i++)
                {
                    simulator.Next();
                }

                Vector3 position = simulator.Position;
                Vector3 velocity = simulator.Velocity;

                // A NaN velocity ends the recording with no collision, taking the simulator's own
                // time and a zero final velocity.
                if (float.IsNaN(velocity.x))
                {
                    finalVelocity = Vector3.zero;
                    time = simulator.Time;
                    break;
                }

                trajectory.Add(position);

                // The fence is tested only until the ball first passes the fence distance.
                if (fenceHit != null && OverFenceTime == null)
                {
                    float distance = Mathf.Sqrt(position.x * position.x + position.z * position.z);
                    if (distance >= fenceHit.Value.distance)
                    {
                        Vector3 lastPosition = trajectory[trajectory.Count - 2];
                        float d1 = Mathf.Sqrt(lastPosition.x * lastPosition.x + lastPosition.z * lastPosition.z);
                        float d2 = distance;
                        // The fraction of the last sample step at which the fence distance is
                        // crossed. If the previous sample at index 49 was 98 m out and this one is
                        // 101 m with the fence at 100, t is 2/3 and time is 0.01 * 49.67, about
                        // 0.497 s.
                        float t = (fenceHit.Value.distance - d1) / (d2 - d1);
                        time = timeInterval * (trajectory.Count - 2 + t);

                        // If the ball clears the fence height, OverFenceTime is recorded and the
                        // ball keeps flying; otherwise the fence stops the path.
                        if (Vector3.Lerp(lastPosition, position, t).y > fenceHit.Value.height)
                        {
                            OverFenceTime = time;
                        }
                        else
                        {
                            Collision = BallCollision.Fence;
                        }
                    }
                }

                // 地面衝突判定
                if (position.y <= 0 && velocity.y < 0 && Collision == BallCollision.None)
                {
                    // Only a descending ball that reaches y 0 counts, and only if no fence
                    // collision happened this step. ratio places the crossing between the last two
                    // samples, in the same way as the fence test.
                    Vector3 lastPosition = trajectory[trajectory.Count - 2];
                    float ratio = -lastPosition.y / (position.y - lastPosition.y);
                    time = timeInterval * (trajectory.Count - 2 + ratio);
                    Collision = BallCollision.Ground;
                }
            }

            if (Collision != BallCollision.None)
            {
                // The final velocity is the simulator's velocity at the last sample, not one
                // interpolated to the contact time.
                finalVelocity = simulator.Velocity;
            }
            // The recorded path ends at the interpolated contact time, or at the simulator time if
            // the run stopped on NaN.
            var arrayPath = new ArrayPath(trajectory, time, timeInterval)
            {
                InitialVelocity = initialVelocity,
                FinalVelocity = finalVelocity
            };
            // Passes the given spin, which then takes priority over any spin the ArrayPath
            // reports.
            Initialize(arrayPath, time, spin);
        }
    }
}
