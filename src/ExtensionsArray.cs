using UnityEngine;
using System;


//====================================================
// Custom Generic Array Extension Methods
//----------------------------------------------------
// Use these by calling array.FunctionName(params);
public static class ExtensionsArray 
{
    /// <summary>
    /// Call it as array.Swap(index0, index1). Out-of-range indices throw.
    /// </summary>
    public static void Swap<T>(this T[] array, int index0, int index1) where T : UnityEngine.Object
    {
        T a = array[index0];

        array[index0] = array[index1];
        array[index1] = a;
    }

    public static bool InRange(this Array array, int index0)
    {
        return (index0 >= 0 && index0 < array.Length);
    }

    public static int ClampRange(this Array array, int index)
    {
        // On an empty array a non-negative index clamps to -1, which is not a valid index.
        if (index < 0)
            index = 0;
        else if (index >= array.Length)
            index = array.Length - 1;

        return index;
    }
}
