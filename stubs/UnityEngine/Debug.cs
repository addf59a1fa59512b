// Stand-in for Unity's Debug: logs to the console (messages, warnings and errors to Console.Out,
// exceptions to Console.Error); drawing is a no-op.
using System;

namespace UnityEngine;

public static class Debug
{
    public static void Log(object message) { Console.Out.WriteLine(Text(message)); }
    /// <summary>
    /// The context argument is ignored here; in Unity it names the object that the editor
    /// highlights when this console entry is selected.
    /// </summary>
    public static void Log(object message, Object context) { Log(message); }
    public static void LogWarning(object message) { Console.Out.WriteLine("Warning: " + Text(message)); }
    public static void LogWarning(object message, Object context) { LogWarning(message); }
    public static void LogError(object message) { Console.Out.WriteLine("Error: " + Text(message)); }
    public static void LogError(object message, Object context) { LogError(message); }
    public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }
    public static void LogException(Exception exception, Object context) { LogException(exception); }
    public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
    public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
    public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }

    public static void DrawLine(Vector3 start, Vector3 end)
    {
    }

    public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true)
    {
    }

    private static string Text(object message)
    {
        return message == null ? "Null" : message.ToString();
    }
}
