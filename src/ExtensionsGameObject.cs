using UnityEngine;

//====================================================
// Custom GameObject Extension Methods
//----------------------------------------------------
// Use these by calling gameObject.FunctionName(params);
public static class ExtensionsGameObject
{
    /// <summary>
    /// GetComponent that logs a missing component, or a missing object, and returns null.
    /// </summary>
    public static T GetComponentSafe<T>(this GameObject me) where T : Component
    {
        if (me == null)
        {
            DebugLog.LogMissingReference("GetComponentSafe", typeof(T).Name);
            return null;
        }

        T component = me.GetComponent<T>();
        if (component == null)
        {
            DebugLog.LogMissingReference(me.name, typeof(T).Name);
        }
        return component;
    }

    /// <summary>
    /// World bounds enclosing every T renderer under root, root included; an empty box at root's
    /// position when there are none.
    /// </summary>
    public static Bounds GetBoundsOfChildren<T>(this GameObject me, GameObject root) where T : Renderer
    {
        T[] renderers = root.GetComponentsInChildren<T>();
        if (renderers.Length == 0)
            return new Bounds(root.transform.position, Vector3.zero);

        Bounds bounds = renderers[0].bounds;
        for (int i = 1; i < renderers.Length; ++i)
        {
            bounds.Encapsulate(renderers[i].bounds);
        }
        return bounds;
    }
}
