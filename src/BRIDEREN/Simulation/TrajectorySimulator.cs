/*
 * Steps a spinning ball's flight in feet and seconds, converting to and from game coordinates in
 * metres. The constructor turns the spin components into a vector w, caches its size and the air
 * constants, and computes the first acceleration. Each Next call then advances time, position,
 * velocity and acceleration by one fixed step. SimulateBounce rewrites velocity and Spin between
 * steps.
 */
using UnityEngine;

namespace BRIDEREN.Simulation
{
    public class TrajectorySimulator
    {
        public float DeltaTime = 0.001f;

        private readonly Vector2 wv;
        private readonly float c0;

        private readonly float omega;
        private readonly float romega;

        private Vector3 p;
        private Vector3 v;
        private Vector3 a;
        private Vector3 w;

        public TrajectorySimulator(Vector3 p0,
            Vector3 v0, BallSpin spin)
        {
            // coordinate in simulation units (feet, seconds)
            p0 = ToSimulationCoord(p0);
            v0 = ToSimulationCoord(v0);
            
            var v0len = v0.magnitude;

            // Theta is the elevation of v0 and phi is its heading from the simulation y axis;
            // their sines and cosines come from the components divided by the speed.
            var sinTheta = v0.z / v0len;
            var cosTheta = Mathf.Sqrt(v0.x * v0.x + v0.y * v0.y) / v0len;
            
            var sinPhi = v0.x / v0len / cosTheta;
            var cosPhi = v0.y / v0len / cosTheta;

            // wb acts along the horizontal axis perpendicular to the heading, ws along the axis
            // tilted back from vertical, and wg along the velocity; each sum is multiplied by
            // π/30.
            var px = (spin.wb * cosPhi - spin.ws *
                sinTheta * sinPhi + spin.wg * v0.x / v0len) * Mathf.PI / 30;
            var py = (-spin.wb * sinPhi - spin.ws *
                sinTheta * cosPhi + spin.wg * v0.y / v0len) * Mathf.PI / 30;
            var pz = (spin.ws * cosTheta + spin.wg *
                v0.z / v0len) * Mathf.PI / 30;

            omega = Mathf.Sqrt(px * px + py * py + pz * pz);
            // romega is the radius taken from the circumference, divided by 12, times omega.
            romega = TrajectoryConstants.circumference / (2f * Mathf.PI) * omega / 12.0f;

            w = new Vector3(px, py, pz);
            
            c0 = TrajectoryConstants.Const;
            wv = TrajectoryConstants.WindVelocity;

            p = p0;
            v = v0;
            a = CalcAcceleration();

            Spin = spin;
        }

        public float Time
        {
            get;
            private set;
        }

        public BallSpin Spin
        {
            get;
            private set;
        }

        public Vector3 Position
        {
            get
            {
                return ToIngameCoord(p);
            }
        }

        public Vector3 Velocity
        {
            get
            {
                return ToIngameCoord(v);
            }
        }

        public Vector3 Acceleration
        {
            get
            {
                return ToIngameCoord(a);
            }
        }

        private static Vector3 ToIngameCoord(Vector3 vector)
        {
            var tmp = vector * Units.ft2m;
            return new Vector3(
                -tmp.x, tmp.z, -tmp.y
            );
        }

        private static Vector3 ToSimulationCoord(Vector3 vector)
        {
            // Maps game y-up axes to simulation z-up: game (1, 2, 3) metres becomes about (-3.28,
            // -9.84, 6.56) feet, and ToIngameCoord reverses this.
            Vector3 tmp = vector * Units.m2ft;
            return new Vector3(
                -tmp.x, -tmp.z, tmp.y
            );
        }

        private Vector3 CalcAcceleration()
        {
            var vw = Mathf.Sqrt((v.x - wv.x) *
                (v.x - wv.x) +
                (v.y - wv.y) * (v.y - wv.y) +
                v.z * v.z);

            // Because tau is 10000, the decay is tiny: after 5 seconds the factor is about 0.9995.
            var relativeyValue = romega / vw * Mathf.Exp(-Time / TrajectoryConstants.tau);
            
            var cesc = CalcConstantCd(vw);
            var cmb = CalcCrossModelMagnus(relativeyValue);

            // c2 to c4 are drag against the wind-relative velocity. c6 to c8 are the cross product
            // of w and the relative velocity, scaled by c5; the wind has no vertical part.
            var c1 = -c0 * cesc * vw;
            var c2 = c1 * (v.x - wv.x);
            var c3 = c1 * (v.y - wv.y);
            var c4 = c1 * v.z;

            var c5 = c0 * (cmb / omega) * vw;
            var c6 = c5 * (w.y * v.z - w.z * (v.y - wv.y));
            var c7 = c5 * (w.z * (v.x - wv.x) - w.x * v.z);
            var c8 = c5 * (w.x * (v.y - wv.y) - w.y * (v.x - wv.x));

            var ax = c2 + c6;
            var ay = c3 + c7;
            var az = c4 + c8 + TrajectoryConstants.g;

            return new Vector3(ax, ay, az);
        }

        public static float CalcAdair3Drag(float vw)
        {
            var swc = 22827986f / TrajectoryConstants.Re100;
            var sw = 4405401f / TrajectoryConstants.Re100;
            return 0.5f + -0.227f / (1f + Mathf.Exp(-(vw - swc) / sw));
        }

        public static float CalcConstantCd(float vw)
        {
            return 0.33f;
        }

        public static float CalcHubbardModelMagnus(float s)
        {
            // The two branches meet at s = 0.1, where both give 0.15.
            return s < 0.1f ? 1.5f * s : 0.09f + 0.6f * s;
        }

        public static float CalcCrossModelMagnus(float s)
        {
            // Rises toward 1/2.32 as s grows; s = 0.2 gives 1/4.32, about 0.23.
            return 1f / (2.32f + 0.4f / s);
        }

        public void Next()
        {
            // Position uses the old velocity and acceleration before velocity advances.
            // Acceleration is recomputed last, from the new velocity and Time.
            this.Time += DeltaTime;
            
            this.p += this.v * DeltaTime + this.a * (0.5f * DeltaTime * DeltaTime);
            this.v += this.a * DeltaTime;
            this.a = CalcAcceleration();
        }

        public void SimulateBounce()
        {
            var st = Time;
            var spin = Spin;

            // Backspin fades linearly with elapsed Time and is clamped at zero: Time 4 keeps 80%,
            // and Time 20 or more keeps none.
            var wb = spin.wb * (1f - Mathf.Clamp01(
                TrajectoryConstants.angularDrag * st));

            var rs = TrajectoryConstants.circumference / (2f * Mathf.PI) / 12f;
            var wo = -wb / 60f * 2f * Mathf.PI;

            var vt = Mathf.Sqrt(v.x * v.x + v.y * v.y);
            var vr = (0.82f * vt + 0.58f * rs * wo) / 1.4f;

            var um = (1.45f * vr + -0.049999982f * rs * wo) / (rs * 1.4f);

            spin.wb = -um * 60 / 2 / Mathf.PI;
            // The horizontal direction is kept while its speed becomes vr, and the vertical speed
            // flips sign and is scaled by groundRestitutionZ. Only v and Spin change here; w,
            // omega and romega keep their constructor values.
            v = new Vector3(v.x * vr / vt,
                v.y * vr / vt, -v.z *
                TrajectoryConstants.groundRestitutionZ);

            Spin = spin;
        }
    }
}
