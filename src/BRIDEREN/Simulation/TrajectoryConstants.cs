/*
 * Holds fixed physics and weather settings for the trajectory model. The static constructor
 * derives three values from them once, before any member is first used: the wind vector and two
 * air-dependent coefficients.
 */
using UnityEngine;

namespace BRIDEREN.Simulation
{
    public static class TrajectoryConstants
    {
        public const float circumference = 9.125f;

        public const float g = -32.174f;
        public const float tau = 10000f;

        private const float mass = 5.125f;

        private const float beta = 0.0001217f;
        private const float t = 75f;
        private const float elev = 0f;
        private const float vWind = 0f;
        private const float phiWind = 0f;
        private const float relativeHumidity = 50f;
        private const float barometricPressure = 29.92f;

        public static readonly Vector2 WindVelocity;
        public static readonly float Const;
        public static readonly float Re100;

        public const float groundRestitutionZ = 0.45f;
        public const float groundRestitutionXY = 0.45f;
        public const float fenceRestitution = 0.5f;

        public const float angularDrag = 0.05f;

        public const float rollingAcceleration = -1.5f;
        public const float rollingThreshold = 0.15f;
        public const float rollingMaxHeight = 0.2f;

        public const float garwinAlpha = 0.4f;

        static TrajectoryConstants()
        {
            // This local t shadows the constant t, hence the qualified name; 75 °F becomes about
            // 23.9 °C.
            var t = Units.Fahrenheit2Celsius(TrajectoryConstants.t);
            
            var pressureMm = barometricPressure * Units.in2mm;
            var es = 4.5841f *
                Mathf.Exp((18.687f - t / 234.5f) * t / (257.14f + t));
            
            // r combines the Celsius temperature, the pressure converted to millimetres, the
            // elevation term and es scaled by relative humidity.
            var r = 1.2929f *
                (273f / (t + 273f) * (pressureMm * Mathf.Exp(-beta * elev) - 0.3783f * relativeHumidity * es / 100f) / 760f);

            var angleRad = phiWind * Mathf.Deg2Rad;
            var sinValue = Mathf.Sin(angleRad);
            var cosValue = Mathf.Cos(angleRad);
            // Sine gives the x part of the wind and cosine the y part; with vWind at zero the
            // vector is zero.
            WindVelocity = new Vector2
            (
                vWind * sinValue,
                vWind * cosValue
            ) * Units.ft2m;

            Const = 0.07182f * r * 0.06261f * 1f *
                Mathf.Pow(1f, 2f);
            Re100 = r * 44.7f * 0.073776424f * (t + 273.16f + 120f) / (1.512e-6f * Mathf.Pow(t + 273.16f, 1.5f));
        }
    }
}
