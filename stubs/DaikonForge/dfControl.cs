// Stand-in for Daikon Forge GUI (DFGUI): the base control with visibility, opacity,
// interactivity, position and size, and the change events the scripts subscribe to.
// Nothing is rendered; the state is kept so scripts and hosts can read it back.
using UnityEngine;

public delegate void PropertyChangedEventHandler<T>(dfControl control, T value);

public class dfControl : MonoBehaviour
{
    [SerializeField] private bool m_isVisible = true;
    [SerializeField] private float m_opacity = 1f;
    [SerializeField] private bool m_isInteractive = true;
    [SerializeField] private Vector3 m_position;
    [SerializeField] private Vector2 m_size;

    public event PropertyChangedEventHandler<bool> ControlShown;
    public event PropertyChangedEventHandler<Vector2> SizeChanged;

    public bool IsVisible
    {
        get { return m_isVisible; }
        set
        {
            if (m_isVisible == value)
            {
                return;
            }
            m_isVisible = value;
            if (value && ControlShown != null)
            {
                ControlShown(this, true);
            }
        }
    }

    public float Opacity
    {
        get { return m_opacity; }
        set { m_opacity = value < 0f ? 0f : (value > 1f ? 1f : value); }
    }

    public bool IsInteractive
    {
        get { return m_isInteractive; }
        set { m_isInteractive = value; }
    }

    // Position relative to the parent control, y negative downward.
    public Vector3 Position
    {
        get { return m_position; }
        set { m_position = value; }
    }

    public Vector2 Size
    {
        get { return m_size; }
        set
        {
            if (m_size.x == value.x && m_size.y == value.y)
            {
                return;
            }
            m_size = value;
            if (SizeChanged != null)
            {
                SizeChanged(this, value);
            }
        }
    }

    public float Width
    {
        get { return m_size.x; }
        set { Size = new Vector2(value, m_size.y); }
    }

    public float Height
    {
        get { return m_size.y; }
        set { Size = new Vector2(m_size.x, value); }
    }

    public void Show()
    {
        IsVisible = true;
    }

    public void Hide()
    {
        IsVisible = false;
    }
}
