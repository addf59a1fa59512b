// Stand-in for the GameAnalytics Unity SDK: event categories, the queued item, and the server
// field names used in event parameters.
using System.Collections;
using System.Collections.Generic;

public static class GA_Submit
{
    public enum CategoryType
    {
        GA_User,
        GA_Event,
        GA_Log,
        GA_Purchase,
        GA_Error
    }

    public class Item
    {
        public CategoryType Type;
        public Hashtable Parameters;
        public float AddTime;
    }

    // Server name of each category.
    public static Dictionary<CategoryType, string> Categories = new Dictionary<CategoryType, string>
    {
        { CategoryType.GA_User, "user" },
        { CategoryType.GA_Event, "design" },
        { CategoryType.GA_Log, "quality" },
        { CategoryType.GA_Purchase, "business" },
        { CategoryType.GA_Error, "error" }
    };
}

public static class GA_ServerFieldTypes
{
    public enum FieldType
    {
        EventID,
        Level,
        Value,
        Currency,
        Amount
    }

    public static Dictionary<FieldType, string> Fields = new Dictionary<FieldType, string>
    {
        { FieldType.EventID, "event_id" },
        { FieldType.Level, "area" },
        { FieldType.Value, "value" },
        { FieldType.Currency, "currency" },
        { FieldType.Amount, "amount" }
    };
}
