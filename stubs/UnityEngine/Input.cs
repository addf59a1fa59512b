// Stand-in for Unity's Input, KeyCode, Touch and Screen: state set by the host through Engine.
namespace UnityEngine;

public enum KeyCode
{
    None = 0,
    Backspace = 8,
    Tab = 9,
    Return = 13,
    Escape = 27,
    Space = 32,
    Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
    A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
    Delete = 127,
    UpArrow = 273,
    DownArrow = 274,
    RightArrow = 275,
    LeftArrow = 276,
    F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
    RightShift = 303,
    LeftShift = 304,
    RightControl = 305,
    LeftControl = 306,
    RightAlt = 307,
    LeftAlt = 308,
    Mouse0 = 323,
    Mouse1 = 324,
    Mouse2 = 325
}

public enum TouchPhase
{
    Began,
    Moved,
    Stationary,
    Ended,
    Canceled
}

public struct Touch
{
    private int m_fingerId;
    private Vector2 m_position;
    private Vector2 m_deltaPosition;
    private TouchPhase m_phase;

    internal Touch(int fingerId, Vector2 position, Vector2 deltaPosition, TouchPhase phase)
    {
        m_fingerId = fingerId;
        m_position = position;
        m_deltaPosition = deltaPosition;
        m_phase = phase;
    }

    public int fingerId => m_fingerId;
    public Vector2 position => m_position;
    public Vector2 deltaPosition => m_deltaPosition;
    public TouchPhase phase => m_phase;
}

public static class Input
{
    public static bool GetKey(KeyCode key)
    {
        return Engine.s_keys.Contains(key);
    }

    // Held this frame and not in the previous frame.
    public static bool GetKeyDown(KeyCode key)
    {
        return Engine.s_keys.Contains(key) && !Engine.s_previousKeys.Contains(key);
    }

    public static int touchCount => Engine.s_touches.Length;

    // fingerId is the index given to Engine.SetTouches; the phase compares with the previous frame.
    public static Touch GetTouch(int index)
    {
        Vector2 position = Engine.s_touches[index];
        Vector2[] previous = Engine.s_previousTouches;
        if (index >= previous.Length)
        {
            return new Touch(index, position, Vector2.zero, TouchPhase.Began);
        }
        Vector2 delta = position - previous[index];
        // A lifted finger just drops out of Engine.s_touches, so no touch here is ever Ended or
        // Canceled. Unity reports Ended on the frame a finger lifts, and it keeps a fingerId with
        // its finger even when the finger's index changes.
        return new Touch(index, position, delta, delta == Vector2.zero ? TouchPhase.Stationary : TouchPhase.Moved);
    }
}

public static class Screen
{
    public static int width => Engine.s_screenWidth;
    public static int height => Engine.s_screenHeight;
}
