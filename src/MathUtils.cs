/*
 * Static helpers for signed horizontal angles, range tests and piecewise-linear lookups over key
 * tables. They also hold the constant-acceleration formulas used by movement planning:
 * displacement, peak speed over a fixed time, and a cruise speed found by solving a quadratic for
 * its smallest positive root.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class MathUtils
{

    public static void Log(Vector3 v, string format)
    {
        UnityEngine.Debug.LogFormat("(x={0},y={1},z={2})", v.x.ToString(format), v.y.ToString(format), v.z.ToString(format));
    }

    // 최소값 비교해서 갱신하기.
    public static bool UpdateMin<T>(ref float min, ref T data, float current, T update)
    {
        // The comparison is strict, so on a tie the earlier data is kept and false is returned.
        if (min > current)
        {
            min = current;
            data = update;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Piecewise-linear lookup: k must be ascending and v the same length, and t is clamped to the
    /// key range. Example: k {0,10}, v {0,100} and t 2.5 give 25.
    /// </summary>
    public static float Lerp(float[] k, float[] v, float t)
    {
        int c = k.Length;

        t = UnityEngine.Mathf.Clamp(t, k[0], k[c - 1]);

        for (int i = 1; i < c; ++i)
        {
            if (t < k[i])
                return UnityEngine.Mathf.Lerp(v[i - 1], v[i], (t - k[i - 1]) / (k[i] - k[i - 1]));
        }

        return v[c - 1];
    }

    public static float Angle(UnityEngine.Vector3 from, UnityEngine.Vector3 to)
    {
        float num = UnityEngine.Vector3.Angle(from, to);
        // The unsigned angle from Vector3.Angle is made negative when the cross product's y is
        // negative, giving a signed turn about the up axis.
        return (UnityEngine.Vector3.Cross(from, to).y >= 0) ? num : -num;
    }

    public static float AngleXZ(UnityEngine.Vector3 from, UnityEngine.Vector3 to)
    {
        return Angle(XZ(from), XZ(to));
    }

    public static UnityEngine.Quaternion FromToRotationXZ(UnityEngine.Vector3 from, UnityEngine.Vector3 to)
    {
        return UnityEngine.Quaternion.AngleAxis(AngleXZ(from, to), UnityEngine.Vector3.up);
    }

    public static UnityEngine.Vector3 XZ(UnityEngine.Vector3 v)
    {
        return new UnityEngine.Vector3(v.x, 0, v.z);
    }

    public static UnityEngine.Vector3 Y(UnityEngine.Vector3 v)
    {
        return new UnityEngine.Vector3(0, v.y, 0);
    }

    public static float DistanceXZ(UnityEngine.Vector3 a, UnityEngine.Vector3 b)
    {
        return UnityEngine.Vector3.Distance(XZ(a), XZ(b));
    }

    /// <summary>
    /// Inclusive at both ends, with the bounds accepted in either order.
    /// </summary>
    public static bool Between(float v0, float v1, float v)
    {
        return (v >= v0 && v <= v1) || (v <= v0 && v >= v1);
    }

    public static bool Between(int v0, int v1, int v)
    {
        return (v >= v0 && v <= v1) || (v <= v0 && v >= v1);
    }

    public static float InverseLerpUnclamped(float a, float b, float value)
    {
        return (value - a) / (b - a);
    }

    /// <summary>
    /// index is a fractional position in values, and at or past the last element the last value is
    /// returned. Example: values {0,10,20} and index 1.5 give 15.
    /// </summary>
    public static float Lerp(IList<float> values, float index)
    {
        int i = UnityEngine.Mathf.FloorToInt(index);
        float r = index - i;
        if (i >= (values.Count - 1))
        {
            return values[values.Count - 1];
        }

        return UnityEngine.Mathf.Lerp(values[i], values[i + 1], r);
    }

    /// <summary>
    /// Inverse of the Lerp above for ascending values. It returns a fractional index: 0 below the
    /// first value and count - 1 above the last. Example: {0,10,20} and 15 give 1.5.
    /// </summary>
    public static float InverseLerp(IList<float> values, float value)
    {
        var count = values.Count;
        for (int i = 0; i < count; ++i)
        {
            if (values[i] == value)
            {
                return i;
            }

            if (values[i] > value)
            {
                if (i == 0)
                {
                    return 0;
                }

                return UnityEngine.Mathf.InverseLerp(values[i - 1], values[i], value) + (i - 1);
            }
        }

        return count - 1;
    }

    #region FlyBall

    /// <summary>
    /// Point on a polyline where the height first rises through y. If the first point is already at
    /// or above y, or no point reaches y, it returns the x and z of the last point examined with y
    /// substituted. An empty list gives zero.
    /// </summary>
    public static UnityEngine.Vector3 LerpY(IList<UnityEngine.Vector3> values, float y)
    {
        var count = values.Count;
        if (count == 0)
        {
            return UnityEngine.Vector3.zero;
        }
        var v0 = values[0];
        if (v0.y < y)
        {
            for (int i = 1; i < count; ++i)
            {
                var v1 = values[i];
                if (v1.y >= y)
                {
                    return UnityEngine.Vector3.Lerp(v0, v1, UnityEngine.Mathf.InverseLerp(v0.y, v1.y, y));
                }
                v0 = v1;
            }
        }
        return new UnityEngine.Vector3(v0.x, y, v0.z);
    }

    /// <summary>
    /// s = v·t + a·t²/2 under constant acceleration.
    /// </summary>
    public static float CalcDisplacement(float v, float a, float time)
    {
        return v * time + (a * time * time) / 2;
    }

    /// <summary>
    /// Peak speed when time is split between accelerating at acceleration and braking at a negative
    /// deceleration: t = V/a + V/-d solved for V. Example: t 4, a 4 and d -4 give 8.
    /// </summary>
    public static float CalcMaxSpeed(float time, float acceleration, float deceleration)
    {
        return time * acceleration * deceleration / (deceleration - acceleration);
    }

    /// <summary>
    /// Solves -V²/(2a) + t·V - distance = 0 and keeps the smallest positive root. The result is NaN
    /// when the quadratic has no positive root.
    /// </summary>
    public static float CalcSpeed(float time, float distance, float acceleration)
    {
        // 최고속도 V
        // 도달거리 = V*v/2a + V*(t-v/a) = distance
        return MathUtils.CalcQuadraticEquation(-0.5f / acceleration, time, -distance);
    }

    public static float CalcSpeed(float time, float distance, float acceleration, float deceleration)
    {
        // 최고속도 V
        // V*v/2a + V*(t-v/a) + V*v/2d = distance
        return MathUtils.CalcQuadraticEquation(0.5f / deceleration - 0.5f / acceleration, time, -distance);
    }

    #region quadratic equation
    /// <summary>
    /// All real roots of a·x² + b·x + c = 0 in ascending order: one when the discriminant is
    /// exactly zero, none when it is negative.
    /// </summary>
    public static float[] CalcQuadraticEquationEx(float a, float b, float c)
    {
        float[] dst = null;
        var d = b * b - 4 * a * c;

        if (d == 0.0f)
        {
            dst = new float[1];
            dst[0] = -b / a / 2;
        }
        else if (d > 0.0f)
        {
            var s = UnityEngine.Mathf.Sqrt(d);
            var t = (-b + s) / a / 2;
            var u = (-b - s) / a / 2;
            dst = new float[2];
            if (t < u)
            {
                dst[0] = t;
                dst[1] = u;
            }
            else
            {
                dst[0] = u;
                dst[1] = t;
            }
        }
        else
        {
            dst = new float[0];
        }

        return dst;
    }

    /// <summary>
    /// Smallest positive root, or NaN when no root is positive.
    /// </summary>
    public static float CalcQuadraticEquation(float a, float b, float c)
    {
        float[] list = CalcQuadraticEquationEx(a, b, c);
        var count = list.Length;
        if (count > 0)
        {
            for (int i = 0; i < count; ++i)
            {
                if (list[i] > 0)
                {
                    return list[i];
                }
            }
        }

        return float.NaN;
    }
    #endregion

    #endregion
}
