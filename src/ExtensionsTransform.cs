using UnityEngine;

//====================================================
// Custom Transform Extension Methods
//----------------------------------------------------
// Use these by calling transform.FunctionName(params);
public static class ExtensionsTransform
{
    /// <summary>
    /// Depth first through every descendant; null when no child has the name.
    /// </summary>
    public static Transform FindChildRecursive(this Transform me, string name)
    {
        for (int i = 0; i < me.childCount; ++i)
        {
            Transform child = me.GetChild(i);
            if (child.name == name)
                return child;

            Transform found = child.FindChildRecursive(name);
            if (found != null)
                return found;
        }
        return null;
    }
}
