using System.Text;
using UnityEngine;

/// <summary>
/// Both methods reuse one static builder, so calls must not overlap across threads.
/// </summary>
public class DebugLog
{
    private static StringBuilder m_string = new StringBuilder(128); // a little bigger than it'll probably ever need to be, to save on later resizing

    // Missing a reference, like a component or prefab attached to a script in the editor
    // We use this one because things are usually wrong on the level design side of things, not the code
    public static void LogMissingReference(string where, string what)
    {
        // build message directly into string builder to avoid extra allocations
        m_string.Remove(0, m_string.Length);
        m_string.Append("Null reference in ");
        m_string.Append(where);
        m_string.Append(" for ");
        m_string.Append(what);

        // ToString still allocates the final message string.
        Debug.LogWarning(m_string.ToString());
    }

    internal static void LogMissingEntity(string entityId)
    {
        // build message directly into string builder to avoid extra allocations
        m_string.Remove(0, m_string.Length);
        m_string.Append(entityId);
        m_string.Append(" does not exist");

        Debug.LogWarning(m_string.ToString());
    }
}
