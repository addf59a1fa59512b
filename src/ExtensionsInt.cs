//====================================================
// Custom Int Extension Methods
//----------------------------------------------------
// Use these by calling value.FunctionName(params);
public static class ExtensionsInt
{
    /// <summary>
    /// Both bounds are inclusive.
    /// </summary>
    public static int Clamp(this int me, int min, int max)
    {
        if (me < min)
            return min;
        if (me > max)
            return max;
        return me;
    }

    /// <summary>
    /// As Mathf.Sign, 0 gives 1.
    /// </summary>
    public static int Sign(this int me)
    {
        return me >= 0 ? 1 : -1;
    }

    /// <summary>
    /// Whether "me comparison other" holds, e.g. 5.Comparison(3, GREATER) is true.
    /// </summary>
    public static bool Comparison(this int me, int other, ComparisonType comparison)
    {
        switch (comparison)
        {
            case ComparisonType.EQUAL:              return me == other;
            case ComparisonType.NOT_EQUAL:          return me != other;
            case ComparisonType.LESS:               return me < other;
            case ComparisonType.LESS_OR_EQUAL:      return me <= other;
            case ComparisonType.GREATER:            return me > other;
            default:                                return me >= other;
        }
    }
}
