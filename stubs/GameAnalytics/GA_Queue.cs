// Stand-in for the GameAnalytics Unity SDK: the event queue. There is no server here, so
// ForceSubmit does what the SDK does when its server cannot be reached: it archives the queued
// items per category (through the repo's GA_Archive) and empties the queue.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class GA_Queue
{
    private static readonly List<GA_Submit.Item> m_items = new List<GA_Submit.Item>();

    // Host-facing: the items waiting to be submitted, oldest first.
    public static List<GA_Submit.Item> Items
    {
        get { return m_items; }
    }

    // With stack set, an item equal to a queued one of the same category in every parameter but
    // the value is merged into it by adding the values.
    public static void AddItem(Hashtable parameters, GA_Submit.CategoryType type, bool stack)
    {
        if (stack)
        {
            GA_Submit.Item same = m_items.Find(item => item.Type == type && SameExceptValue(item.Parameters, parameters));
            if (same != null)
            {
                string valueKey = GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.Value];
                same.Parameters[valueKey] = ToDouble(same.Parameters[valueKey]) + ToDouble(parameters[valueKey]);
                return;
            }
        }

        GA_Submit.Item added = new GA_Submit.Item();
        added.Type = type;
        added.Parameters = parameters;
        added.AddTime = Time.time;
        m_items.Add(added);
    }

    public static void ForceSubmit()
    {
        List<GA_Submit.CategoryType> order = new List<GA_Submit.CategoryType>();
        Dictionary<GA_Submit.CategoryType, ArrayList> batches = new Dictionary<GA_Submit.CategoryType, ArrayList>();
        foreach (GA_Submit.Item item in m_items)
        {
            ArrayList batch;
            if (!batches.TryGetValue(item.Type, out batch))
            {
                batch = new ArrayList();
                batches.Add(item.Type, batch);
                order.Add(item.Type);
            }
            batch.Add(item.Parameters);
        }

        GA_Archive archive = new GA_Archive();
        foreach (GA_Submit.CategoryType category in order)
        {
            archive.ArchiveData(GA_MiniJSON.JsonEncode(batches[category]), category);
        }
        m_items.Clear();
    }

    private static bool SameExceptValue(Hashtable a, Hashtable b)
    {
        string valueKey = GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.Value];
        if (a.Count != b.Count)
        {
            return false;
        }
        foreach (DictionaryEntry entry in a)
        {
            if (Equals(entry.Key, valueKey))
            {
                continue;
            }
            if (!b.ContainsKey(entry.Key) || !Equals(entry.Value, b[entry.Key]))
            {
                return false;
            }
        }
        return true;
    }

    private static double ToDouble(object value)
    {
        return value == null ? 0.0 : System.Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
    }
}
