using UnityEngine;

//====================================================
// Custom Boolean Extension Methods
//----------------------------------------------------
// Use these by calling Value.FunctionName(params);
public static class ExtensionsBool
{
    /// <summary>
    /// Gives a sign to multiply by: true is 1, false is -1.
    /// </summary>
    public static float ToPlusMinusFloat(this bool me)
    {
        return me ? 1f : -1f;
    }

    public static int ToPlusMinusInt(this bool me)
    {
        return me ? 1 : -1;
    }
}
