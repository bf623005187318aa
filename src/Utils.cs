using UnityEngine;

public static class Utils {
    /// <summary>
    /// Distance on the map plane (x, z) below range.
    /// </summary>
    public static bool IsRangeLow(this Vector3 a, Vector3 b, float range) {
        float x = a.x - b.x;
        float z = a.z - b.z;
        return x * x + z * z < range * range;
    }

    /// <summary>
    /// Distance on the map plane (x, z) above range.
    /// </summary>
    public static bool IsRangeHigh(this Vector3 a, Vector3 b, float range) {
        float x = a.x - b.x;
        float z = a.z - b.z;
        return x * x + z * z > range * range;
    }

    /// <summary>
    /// Distance in space below distance.
    /// </summary>
    public static bool IsDistanceLow(Vector3 a, Vector3 b, float distance) {
        return (a - b).sqrMagnitude < distance * distance;
    }
}
