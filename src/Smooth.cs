/*
 * Eases interpolation. Time maps t to (sin(lerp(−π/2, π/2, t)) + 1) / 2, giving 0→0, 0.5→0.5 and
 * 1→1 with flat ends; Mathf.Lerp clamps t first.
 */
using UnityEngine;

public static class Smooth
{
    public static float HalfPI = Mathf.PI * 0.5f;

    public static float Time(float t)
    {
        var v = Mathf.Lerp(-HalfPI, HalfPI, t);
        return (Mathf.Sin(v) + 1.0f) * 0.5f;
    }

    public static float Lerp(float a, float b, float t)
    {
        return Mathf.Lerp(a, b, Time(t));
    }

    public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
    {
        return Vector3.Lerp(a, b, Time(t));
    }
}
