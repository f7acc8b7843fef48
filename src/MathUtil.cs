/*
 * Small float and vector helpers for Unity: an approximate reciprocal square root and a magnitude
 * built on it, a ping-pong over an arbitrary range, a 90-degree rotation, element-wise division,
 * and copy-and-modify helpers for vector and color components.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public static class MathUtil
{
    // Function to compute a "fast" reciprocal square root.
    [StructLayout(LayoutKind.Explicit)]
    public struct IntFloatUnion
    {
        [FieldOffset(0)] public float F;
        [FieldOffset(0)] public int I;
    }

    public static float FastInvSqrt(float value)
    {
        IntFloatUnion u;
        u.I = 0;
        u.F = value;
        // Magic function to quickly get the appoximate inverse square root.
        u.I = 0x5f3759df - (u.I >> 1);
        // One newton-raphson iteration for precision & give the result.
        return u.F * (1.5f - 0.5f * value * u.F * u.F);
    }

    public static float FastMagnitude(this Vector3 vector)
    {
        // sqrMagnitude times 1/sqrt(sqrMagnitude) equals sqrt(sqrMagnitude). For (3, 4, 0) this is
        // about 25 × 0.2 = 5.
        float sqrMagnitude = vector.sqrMagnitude;
        return sqrMagnitude * FastInvSqrt(sqrMagnitude);
    }

    public static float PingPong(float value, float min, float max)
    {
        // Shifts the range to start at 0 for Mathf.PingPong, then shifts back. With min 2, max 5
        // and value 6, PingPong(4, 3) = 2, giving 4.
        float distance = max - min;
        float currentDistance = value - min;
        return Mathf.PingPong(currentDistance, distance) + min;
    }

    public static Vector2 Rotate90(this Vector2 v)
    {
        // Rotates counter-clockwise, so (1, 0) becomes (0, 1).
        return new Vector2(-v.y, v.x);
    }

    /// <summary>
    /// Vector3 is a struct, so v is a copy and the caller's vector stays unchanged.
    /// </summary>
    public static Vector3 WithX(this Vector3 v, float x)
    {
        v.x = x;
        return v;
    }

    public static Vector3 WithY(this Vector3 v, float y)
    {
        v.y = y;
        return v;
    }

    public static Vector3 WithZ(this Vector3 v, float z)
    {
        v.z = z;
        return v;
    }

    public static Vector3 ElementwiseDivide(this Vector3 v1, Vector3 v2)
    {
        // Zero components divide in float arithmetic and give infinity or NaN instead of throwing.
        return new Vector3(v1.x/v2.x, v1.y/v2.y, v1.z/v2.z);
    }

    public static Vector2 ElementwiseDivide(this Vector2 v1, Vector2 v2)
    {
        return new Vector2(v1.x / v2.x, v1.y / v2.y);
    }

    public static Color WithA(this Color c, float a)
    {
        c.a = a;
        return c;
    }
}
