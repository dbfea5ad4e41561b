using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Extension methods that the match code calls on engine types and lists.
/// </summary>
public static class IngameExtensions
{
    /// <summary>The vector on the ground: y set to 0.</summary>
    public static Vector3 XZ(this Vector3 v)
    {
        return MathUtils.XZ(v);
    }

    /// <summary>Distance on the ground, ignoring heights.</summary>
    public static float DistanceXZ(this Vector3 a, Vector3 b)
    {
        return MathUtils.DistanceXZ(a, b);
    }

    /// <summary>A random element, or the default value when the list is empty.</summary>
    public static T Random<T>(this List<T> list)
    {
        if (list == null || list.Count == 0)
        {
            return default(T);
        }
        return list[UnityEngine.Random.Range(0, list.Count)];
    }
}
