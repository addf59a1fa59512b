using UnityEngine;
using System;


//====================================================
// Custom Generic Array Extension Methods
//----------------------------------------------------
// Use these by calling array.FunctionName(params);
public static class ExtensionsArray 
{
    /// <summary>
    /// Not an extension method; call it as ExtensionsArray.Swap. Out-of-range indices throw.
    /// </summary>
    public static void Swap<T>(T[] array, int index0, int index1) where T : UnityEngine.Object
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
