using System.Text;

//====================================================
// Custom Stringbuilder Extension Methods
//----------------------------------------------------
// Use these by calling stringbuilder.FunctionName(params);

// Designed to avoid Heap Allocations
public static class ExtensionsStringBuilder
{
    /// <summary>
    /// Clear the StringBuilder
    /// </summary>
    public static void Clear(this StringBuilder me)
    {
        // Keeps the existing buffer, so later appends reuse it.
        me.Length = 0;
    }

    public static void AppendPositiveInt(this StringBuilder me, int num)
    {
        // Zero and negative numbers both append a single '0', since the recursion writes nothing
        // for 0.
        if (num > 0)
            AppendIntRecursive(me, num);
        else
            me.Append('0');
    }

    private static void AppendIntRecursive(StringBuilder str, int num)
    {
        if (num == 0)
            return;

        int leadingDigits = num / 10;
        // Recursing before appending writes the most significant digit first; 48 is the code of
        // '0'. Example: 305 appends '3', '0', '5'.
        AppendIntRecursive(str, leadingDigits);
        str.Append((char)(48 + num - (leadingDigits * 10)));
    }
}
