using UnityEngine;

//====================================================
// Custom Vector Extension Methods
//----------------------------------------------------
// Use these by calling vector.FunctionName(params);
public static class ExtensionsVector
{
    /// <summary>
    /// Heading in degrees from +x, counter-clockwise, in [-180, 180]; the inverse of
    /// ExtensionsFloat.DegreesToVector.
    /// </summary>
    public static float ToDegrees(this Vector2 me)
    {
        return Mathf.Atan2(me.y, me.x) * UtilAngles.RAD_TO_DEG;
    }

    public static Vector2 ToVector2(this Vector3 me)
    {
        return new Vector2(me.x, me.y);
    }

    public static Vector3 ToVector3(this Vector2 me)
    {
        return new Vector3(me.x, me.y, 0f);
    }

    public static Vector2 Lerp(Vector2 a, Vector2 b, float t)
    {
        return a + (b - a) * t;
    }

    public static Vector2 LerpHalfCos(Vector2 a, Vector2 b, float t)
    {
        return Lerp(a, b, ExtensionsFloat.LerpHalfCos(0f, 1f, t));
    }
}
