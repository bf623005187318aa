using UnityEngine;

/// <summary>
/// Quadratic Bezier curve from point0 to point2, pulled toward point1.
/// </summary>
public class QuadBez {
    public Vector3 point0;
    public Vector3 point1;
    public Vector3 point2;

    public Vector3 Interp(float t) {
        float u = 1 - t;
        return point0 * (u * u) + point1 * (2 * u * t) + point2 * (t * t);
    }
}
