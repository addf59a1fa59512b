using System.Collections.Generic;
using UnityEngine;

//====================================================
// Custom Container Extension Methods
//----------------------------------------------------
// Use these by calling array.FunctionName(params);

// Probably dont need these for the most part as they all exist in c#
//  but they are written without the heap allocations
public static class ExtensionsContainers
{
    public static void Reverse_NoHeapAlloc<T>(this List<T> list)
    {
        int count = list.Count;

        // Swaps pairs from both ends in place; with an odd count the middle element stays, so 5
        // elements take 2 swaps. Empty or single-element lists are unchanged.
        for (int i = 0; i < count / 2; i++)
        {
            T temp = list[i];
            list[i] = list[count - i - 1];
            list[count - i - 1] = temp;
        }
    }

    public static void Reverse_NoHeapAlloc<T>(this T[] list)
    {
        int length = list.Length;

        // Same as the list version: length/2 in-place swaps, middle element untouched.
        for (int i = 0; i < length / 2; i++)
        {
            T temp = list[i];
            list[i] = list[length - i - 1];
            list[length - i - 1] = temp;
        }
    }
}
