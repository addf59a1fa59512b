//====================================================
// Custom Unity Object Extension Methods
//----------------------------------------------------
// Use these by calling obj.FunctionName(params);
public static class ExtensionsObject
{
    /// <summary>
    /// Uses Unity's null test, so a destroyed object counts as null.
    /// </summary>
    public static bool NotNull(this UnityEngine.Object me)
    {
        return me != null;
    }
}
