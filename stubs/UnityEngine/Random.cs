// Stand-in for Unity's Random: a seeded System.Random behind Unity's static API.
using System;

namespace UnityEngine;

public static class Random
{
    private static int s_seed = Environment.TickCount;
    /// <summary>
    /// A given seed produces System.Random's sequence, so seeded results differ from the numbers
    /// Unity's own generator gives for that seed.
    /// </summary>
    private static System.Random s_random = new System.Random(s_seed);

    public static int seed
    {
        get { return s_seed; }
        set
        {
            s_seed = value;
            s_random = new System.Random(value);
        }
    }

    // 0..1, both ends included.
    public static float value => s_random.Next(0, 0x1000001) / (float)0x1000000;

    public static float Range(float min, float max)
    {
        return min + (max - min) * value;
    }

    public static int Range(int min, int max)
    {
        if (min < max)
        {
            return s_random.Next(min, max);
        }
        return min == max ? min : s_random.Next(max + 1, min + 1);
    }

    public static Vector2 insideUnitCircle
    {
        get
        {
            while (true)
            {
                Vector2 p = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
                if (p.sqrMagnitude <= 1f)
                {
                    return p;
                }
            }
        }
    }
}
