// Stand-in for the JSONObject asset (Matt Schoen / Defective Studios): a mutable JSON tree with
// parsing (handed on to System.Text.Json) and compact writing.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

/// <summary>
/// Parsing copies the System.Text.Json tree into fresh nodes through the recursive CopyFrom, and
/// ToString walks the same tree through Write, so a number passes through the float n both ways and
/// loses any precision a float cannot hold; an object keeps its fields as the parallel keys and
/// list in insertion order, and a duplicate key is kept, with lookup finding the first.
/// </summary>
public class JSONObject
{
    public enum Type
    {
        NULL,
        STRING,
        NUMBER,
        OBJECT,
        ARRAY,
        BOOL
    }

    public Type type = Type.NULL;
    // Elements of an array, values of an object; null for other types.
    public List<JSONObject> list;
    // Keys of an object, parallel to list; null for other types.
    public List<string> keys;
    public string str;
    public float n;
    public bool b;

    // An empty object.
    public JSONObject()
        : this(Type.OBJECT)
    {
    }

    public JSONObject(Type t)
    {
        SetType(t);
    }

    // Invalid or empty text gives a NULL object. Non-strict parsing also accepts comments and
    // trailing commas; strict parsing accepts standard JSON only.
    public JSONObject(string json, bool strict = false)
    {
        if (string.IsNullOrEmpty(json))
        {
            return;
        }
        JsonDocumentOptions options = new JsonDocumentOptions();
        if (!strict)
        {
            options.AllowTrailingCommas = true;
            options.CommentHandling = JsonCommentHandling.Skip;
        }
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(json, options))
            {
                CopyFrom(doc.RootElement);
            }
        }
        catch (JsonException)
        {
            SetType(Type.NULL);
        }
    }

    public int Count
    {
        get { return list == null ? 0 : list.Count; }
    }

    public bool IsNull
    {
        get { return type == Type.NULL; }
    }

    // The element at index, or null when there is no such element.
    public JSONObject this[int index]
    {
        get
        {
            if (list == null || index < 0 || index >= list.Count)
            {
                return null;
            }
            return list[index];
        }
    }

    // Get: the field's value, or null when absent. Set: replaces the field or adds it.
    public JSONObject this[string key]
    {
        get
        {
            int index = IndexOfKey(key);
            return index < 0 ? null : list[index];
        }
        set
        {
            int index = IndexOfKey(key);
            if (index < 0)
            {
                AddField(key, value);
            }
            else
            {
                list[index] = value ?? new JSONObject(Type.NULL);
            }
        }
    }

    public bool HasField(string key)
    {
        return IndexOfKey(key) >= 0;
    }

    public void AddField(string key, float value)
    {
        JSONObject number = new JSONObject(Type.NUMBER);
        number.n = value;
        AddField(key, number);
    }

    // Appends a field; a NULL object becomes an OBJECT first.
    public void AddField(string key, JSONObject value)
    {
        if (type == Type.NULL)
        {
            SetType(Type.OBJECT);
        }
        if (type != Type.OBJECT)
        {
            // Throws for an ARRAY or any other type, where the asset instead turns the node into
            // an OBJECT, keying an ARRAY's elements by index.
            throw new System.InvalidOperationException("AddField needs an OBJECT, not " + type);
        }
        keys.Add(key);
        list.Add(value ?? new JSONObject(Type.NULL));
    }

    // Appends an element; a NULL object becomes an ARRAY first.
    public void Add(JSONObject value)
    {
        if (type == Type.NULL)
        {
            SetType(Type.ARRAY);
        }
        if (type != Type.ARRAY)
        {
            // Throws for any type but NULL and ARRAY, where the asset turns the node into an
            // ARRAY; a null value is also kept here as a NULL element, while the asset skips it.
            throw new System.InvalidOperationException("Add needs an ARRAY, not " + type);
        }
        list.Add(value ?? new JSONObject(Type.NULL));
    }

    public void Add(string value)
    {
        JSONObject element = new JSONObject(Type.STRING);
        element.str = value;
        Add(element);
    }

    public void Add(float value)
    {
        JSONObject element = new JSONObject(Type.NUMBER);
        element.n = value;
        Add(element);
    }

    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        Write(sb);
        return sb.ToString();
    }

    public static implicit operator bool(JSONObject o)
    {
        return !ReferenceEquals(o, null);
    }

    private void SetType(Type t)
    {
        type = t;
        list = (t == Type.OBJECT || t == Type.ARRAY) ? new List<JSONObject>() : null;
        keys = t == Type.OBJECT ? new List<string>() : null;
    }

    private int IndexOfKey(string key)
    {
        return (type == Type.OBJECT && keys != null) ? keys.IndexOf(key) : -1;
    }

    private void CopyFrom(JsonElement element)
    {
        switch (element.ValueKind)
        {
            case JsonValueKind.Object:
                SetType(Type.OBJECT);
                foreach (JsonProperty property in element.EnumerateObject())
                {
                    JSONObject value = new JSONObject(Type.NULL);
                    value.CopyFrom(property.Value);
                    keys.Add(property.Name);
                    list.Add(value);
                }
                break;
            case JsonValueKind.Array:
                SetType(Type.ARRAY);
                foreach (JsonElement item in element.EnumerateArray())
                {
                    JSONObject value = new JSONObject(Type.NULL);
                    value.CopyFrom(item);
                    list.Add(value);
                }
                break;
            case JsonValueKind.String:
                SetType(Type.STRING);
                str = element.GetString();
                break;
            case JsonValueKind.Number:
                SetType(Type.NUMBER);
                double d;
                if (!element.TryGetDouble(out d))
                {
                    // Out of double range: parse gives +/- infinity.
                    d = double.Parse(element.GetRawText(), NumberStyles.Float, CultureInfo.InvariantCulture);
                }
                n = (float)d;
                break;
            case JsonValueKind.True:
            case JsonValueKind.False:
                SetType(Type.BOOL);
                b = element.ValueKind == JsonValueKind.True;
                break;
            default:
                SetType(Type.NULL);
                break;
        }
    }

    private void Write(StringBuilder sb)
    {
        switch (type)
        {
            case Type.STRING:
                WriteString(sb, str);
                break;
            case Type.NUMBER:
                if (float.IsNaN(n) || float.IsInfinity(n))
                {
                    // JSON has no NaN or infinity.
                    sb.Append("null");
                }
                else
                {
                    // Shortest text that reads back as the same float; whole values have no point.
                    sb.Append(n.ToString("R", CultureInfo.InvariantCulture));
                }
                break;
            case Type.BOOL:
                sb.Append(b ? "true" : "false");
                break;
            case Type.OBJECT:
                sb.Append('{');
                for (int i = 0; i < list.Count; ++i)
                {
                    if (i > 0)
                    {
                        sb.Append(',');
                    }
                    WriteString(sb, keys[i]);
                    sb.Append(':');
                    list[i].Write(sb);
                }
                sb.Append('}');
                break;
            case Type.ARRAY:
                sb.Append('[');
                for (int i = 0; i < list.Count; ++i)
                {
                    if (i > 0)
                    {
                        sb.Append(',');
                    }
                    list[i].Write(sb);
                }
                sb.Append(']');
                break;
            default:
                sb.Append("null");
                break;
        }
    }

    private static void WriteString(StringBuilder sb, string text)
    {
        if (text == null)
        {
            sb.Append("null");
            return;
        }
        sb.Append(System.Text.Json.JsonSerializer.Serialize(text));
    }
}
