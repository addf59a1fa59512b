using UnityEngine;

//====================================================
// Custom Float Extension Methods
//----------------------------------------------------
// Use these by calling value.FunctionName(params);
// They return the result; the value itself is unchanged.
public static class ExtensionsFloat
{
    public static float ClampToFloor(this float me, float floor)
    {
        return me < floor ? floor : me;
    }

    public static float ClampToCeiling(this float me, float ceiling)
    {
        return me > ceiling ? ceiling : me;
    }

    public static float Clamp(this float me, float min, float max)
    {
        return me.ClampToFloor(min).ClampToCeiling(max);
    }

    /// <summary>
    /// As Mathf.Sign, 0 gives 1, so an upright tilt still gets a kick in Car.UpdateTerrain.
    /// </summary>
    public static float Sign(this float me)
    {
        return me >= 0f ? 1f : -1f;
    }

    public static float Abs(this float me)
    {
        return me < 0f ? -me : me;
    }

    public static float Lerp(float a, float b, float t)
    {
        return a + (b - a) * t;
    }

    /// <summary>
    /// Eases in and out along half a cosine wave: t 0.5 gives the midpoint.
    /// </summary>
    public static float LerpHalfCos(float a, float b, float t)
    {
        return Lerp(a, b, (1f - Mathf.Cos(t * Mathf.PI)) * 0.5f);
    }

    public static float ToRadians(float degrees)
    {
        return degrees * UtilAngles.DEG_TO_RAD;
    }

    /// <summary>
    /// 0 degrees gives (1, 0) and 90 gives (0, 1).
    /// </summary>
    public static Vector2 DegreesToVector(this float degrees)
    {
        return UtilAngles.AngleVector(degrees);
    }
}
