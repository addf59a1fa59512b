/*
 * List helpers for swapping items and for checking or clamping an index against Count.
 */
using UnityEngine;
using System.Collections.Generic;


//====================================================
// Custom Generic List Extension Methods
//----------------------------------------------------
// Use these by calling list.FunctionName(params);
public static class ExtensionsList 
{
    /// <summary>
    /// Has no this parameter, so it is called as ExtensionsList.Swap(list, i, j), not as an
    /// extension.
    /// </summary>
    public static void Swap<T>(List<T> array, int index0, int index1) where T : Object
    {
        T a = array[index0];

        array[index0] = array[index1];
        array[index1] = a;
    }

    public static bool InRange<T>(this List<T> array, int index0)
    {
        return (index0 >= 0 && index0 < array.Count);
    }

    /// <summary>
    /// With Count 5, 7 becomes 4 and -2 becomes 0; on an empty list it returns -1 for any index
    /// from 0 up, which InRange rejects.
    /// </summary>
    public static int ClampRange<T>(this List<T> array, int index)
    {
        if (index < 0)
            index = 0;
        else if (index >= array.Count)
            index = array.Count - 1;

        return index;
    }
}
