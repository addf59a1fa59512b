/*
 * Extension methods that compute the offset that moves a box or a point so it lies within a
 * bounding box.
 */
using UnityEngine;

//====================================================
// Custom Boundary Box Extension Methods
//----------------------------------------------------
// Use these by calling bounds.FunctionName(params);
public static class ExtensionsBounds
{
    /// <summary>
    /// Example on x: other spans 0 to 10 and me 12 to 14; the merged box is 0 to 14, dir.x is 0 +
    /// 4, and returning -4 moves me to 8 to 12, inside other.
    /// </summary>
    public static Vector3 GetClampingVector(this Bounds me, Bounds other)
    {
        Vector3 dir = Vector3.zero;
        Bounds b = other;
        b.Encapsulate(me);

        dir.x = (b.min.x - other.min.x) + (b.max.x - other.max.x);
        dir.y = (b.min.y - other.min.y) + (b.max.y - other.max.y);
        dir.z = (b.min.z - other.min.z) + (b.max.z - other.max.z);

        return -dir;
    }

    public static Vector3 GetClampingVector(this Bounds me, Vector3 other)
    {
        Vector3 dir = Vector3.zero;

        // Each axis is treated alone: a coordinate inside gives 0, otherwise the distance to the
        // nearer face, so x 12 against 0 to 10 gives -2.
        if (other.x < me.min.x)
        {
            dir.x = me.min.x - other.x;
        }
        else if (other.x > me.max.x)
        {
            dir.x = me.max.x - other.x;
        }

        if (other.y < me.min.y)
        {
            dir.y = me.min.y - other.y;
        }
        else if (other.y > me.max.y)
        {
            dir.y = me.max.y - other.y;
        }

        if (other.z < me.min.z)
        {
            dir.z = me.min.z - other.z;
        }
        else if (other.z > me.max.z)
        {
            dir.z = me.max.z - other.z;
        }

        return dir;
    }
}
