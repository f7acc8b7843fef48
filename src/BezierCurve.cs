/*
 * Holds a cubic Bézier curve as two endpoints and two control points, and evaluates positions
 * along it in Bernstein form. At t = 0 it yields StartPos and at t = 1 it yields EndPos.
 */
using UnityEngine;

public class BezierCurve
{
    public Vector3 StartPos;
    public Vector3 EndPos;
    public Vector3 StartTangent;
    public Vector3 EndTangent;

    public BezierCurve(Vector3 startPos, Vector3 endPos, Vector3 startTangent, Vector3 endTangent)
    {
        StartPos = startPos;
        EndPos = endPos;
        StartTangent = startTangent;
        EndTangent = endTangent;
    }

    /// <summary>
    /// The tangents are the inner control points, so the curve leaves StartPos heading toward
    /// StartTangent and reaches EndPos coming from EndTangent.
    /// </summary>
    public Vector3 GetValue(float t)
    {
        return CubicBezier(StartPos, StartTangent, EndTangent, EndPos, t);
    }

    public static Vector3 CubicBezier(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
    {
        // t is not clamped, so values outside 0..1 extend past the endpoints. At t = 0.5 the four
        // weights are 1/8, 3/8, 3/8 and 1/8.
        return p0 * (1 - t) * (1 - t) * (1 - t) + 3 * p1 * t * (1 - t) * (1 - t) + 3 * p2 * t * t * (1 - t) + p3 * t * t * t;
    }
}
