// Stand-in for the GameAnalytics Unity SDK: MiniJSON. Decoding (through System.Text.Json) gives
// ArrayList, Hashtable, double, string, bool or null; encoding takes those (and other numbers,
// IDictionary and IEnumerable) back to compact JSON.
using System.Collections;
using System.Globalization;
using System.Text;
using System.Text.Json;

/// <summary>
/// Decodes by walking the parsed tree recursively and encodes by testing the value's type in a
/// fixed order; string and IDictionary are tested ahead of IEnumerable because both are enumerable,
/// and a string would otherwise come out as an array of characters.
/// </summary>
public static class GA_MiniJSON
{
    // Null when the text is not valid JSON.
    public static object JsonDecode(string json)
    {
        if (string.IsNullOrEmpty(json))
        {
            return null;
        }
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                return Decode(doc.RootElement);
            }
        }
        catch (JsonException)
        {
            return null;
        }
    }

    public static string JsonEncode(object value)
    {
        StringBuilder sb = new StringBuilder();
        Encode(sb, value);
        return sb.ToString();
    }

    private static object Decode(JsonElement element)
    {
        switch (element.ValueKind)
        {
            case JsonValueKind.Object:
                Hashtable table = new Hashtable();
                foreach (JsonProperty property in element.EnumerateObject())
                {
                    table[property.Name] = Decode(property.Value);
                }
                return table;
            case JsonValueKind.Array:
                ArrayList array = new ArrayList();
                foreach (JsonElement item in element.EnumerateArray())
                {
                    array.Add(Decode(item));
                }
                return array;
            case JsonValueKind.String:
                return element.GetString();
            case JsonValueKind.Number:
                double d;
                if (!element.TryGetDouble(out d))
                {
                    d = double.Parse(element.GetRawText(), NumberStyles.Float, CultureInfo.InvariantCulture);
                }
                return d;
            case JsonValueKind.True:
                return true;
            case JsonValueKind.False:
                return false;
            default:
                return null;
        }
    }

    private static void Encode(StringBuilder sb, object value)
    {
        if (value == null)
        {
            sb.Append("null");
        }
        else if (value is string || value is char)
        {
            EncodeString(sb, value.ToString());
        }
        else if (value is bool)
        {
            sb.Append((bool)value ? "true" : "false");
        }
        else if (value is float || value is double)
        {
            double d = System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
            if (double.IsNaN(d) || double.IsInfinity(d))
            {
                sb.Append("null");
            }
            else if (value is float)
            {
                sb.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
            }
            else
            {
                sb.Append(d.ToString("R", CultureInfo.InvariantCulture));
            }
        }
        else if (IsInteger(value))
        {
            sb.Append(((System.IFormattable)value).ToString(null, CultureInfo.InvariantCulture));
        }
        else if (value is IDictionary)
        {
            sb.Append('{');
            bool first = true;
            foreach (DictionaryEntry entry in (IDictionary)value)
            {
                if (!first)
                {
                    sb.Append(',');
                }
                first = false;
                EncodeString(sb, entry.Key.ToString());
                sb.Append(':');
                Encode(sb, entry.Value);
            }
            sb.Append('}');
        }
        else if (value is IEnumerable)
        {
            sb.Append('[');
            bool first = true;
            foreach (object item in (IEnumerable)value)
            {
                if (!first)
                {
                    sb.Append(',');
                }
                first = false;
                Encode(sb, item);
            }
            sb.Append(']');
        }
        else
        {
            EncodeString(sb, value.ToString());
        }
    }

    private static bool IsInteger(object value)
    {
        return value is int || value is long || value is short || value is byte || value is sbyte
            || value is uint || value is ulong || value is ushort || value is decimal;
    }

    private static void EncodeString(StringBuilder sb, string text)
    {
        sb.Append(System.Text.Json.JsonSerializer.Serialize(text));
    }
}
