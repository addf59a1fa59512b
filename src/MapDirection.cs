/*
 * Defines the four cardinal directions as indices running counterclockwise from east, plus
 * matching flag bits and unit vectors. The helper methods rely on that index order and on TOTAL
 * being the count.
 */
using UnityEngine;

public static class MapDirection
{
    public enum Id
    {
        EAST,
        NORTH,
        WEST,
        SOUTH,

        TOTAL,
    }

    [System.Flags]
    public enum Bits
    {
        NONE    = 0x0000,
        /// <summary>
        /// Each bit is 1 shifted by the direction's index: EAST 1, NORTH 2, WEST 4, SOUTH 8.
        /// </summary>
        EAST    = 1 << Id.EAST,
        NORTH   = 1 << Id.NORTH,
        WEST    = 1 << Id.WEST,
        SOUTH   = 1 << Id.SOUTH,
    }

    /// <summary>
    /// The entries must stay in the same order as Id, because GetVector indexes this array by the
    /// enum value.
    /// </summary>
    static private Vector2[] Vectors = new Vector2[] 
    { 
        new Vector2(1,0), 
        new Vector2(0,1),
        new Vector2(-1,0),
        new Vector2(0,-1),
    };

    static public Vector2 GetVector(Id dir)
    {
        // Passing TOTAL indexes past the four entries and throws.
        return Vectors[(int)dir];
    }

    public static Bits ToBits(Id dir)
    {
        return (Bits)(1 << (int)dir);
    }

    public static bool IsHorizontal(this Id dir)
    {
        return (dir == Id.EAST || dir == Id.WEST);
    }

    public static bool IsVertical(this Id dir)
    {
        return (dir == Id.NORTH || dir == Id.SOUTH);
    }

    public static Id Opposite(this Id dir)
    {
        // For example, NORTH (1) + 2 gives 3, which is SOUTH, and WEST (2) + 2 wraps to EAST (0).
        return (Id)(((int)dir + 2) % ((int)Id.TOTAL)); // hardcoded 2 being the opposite index
    }

    public static Id Perpendicular(this Id dir)
    {
        // Gives the next counterclockwise direction, for example SOUTH (3) wraps to EAST (0).
        return (Id)(((int)dir + 1) % ((int)Id.TOTAL));
    }
}
