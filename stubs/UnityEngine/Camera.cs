// Stand-in for Unity's Camera: keeps its settings and converts screen <-> world points as an
// orthographic camera covering Screen.width x Screen.height.
namespace UnityEngine;

public sealed class Camera : Behaviour
{
    [SerializeField] private Color m_backgroundColor = new Color(0.192f, 0.302f, 0.475f, 0.02f);
    /// <summary>
    /// Starts orthographic here, while a Unity Camera starts in perspective.
    /// </summary>
    [SerializeField] private bool m_orthographic = true;
    [SerializeField] private float m_orthographicSize = 5f;

    public Color backgroundColor { get => m_backgroundColor; set => m_backgroundColor = value; }
    public bool orthographic { get => m_orthographic; set => m_orthographic = value; }
    public float orthographicSize { get => m_orthographicSize; set => m_orthographicSize = value; }
    /// <summary>
    /// Read-only here, unlike Unity, where aspect can be set.
    /// </summary>
    public float aspect => Screen.width / (float)Screen.height;

    // The first enabled camera on an active scene object tagged "MainCamera".
    public static Camera main
    {
        get
        {
            foreach (GameObject go in Engine.s_objects.ToArray())
            {
                if (go.tag == "MainCamera" && Engine.IsLive(go))
                {
                    foreach (Camera camera in go.GetComponents<Camera>())
                    {
                        if (camera.enabled)
                        {
                            return camera;
                        }
                    }
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Projects orthographically even when orthographic is false, while Unity then projects by
    /// field of view.
    /// </summary>
    public Vector3 ScreenToWorldPoint(Vector3 position)
    {
        Transform t = transform;
        float halfHeight = m_orthographicSize;
        float halfWidth = halfHeight * aspect;
        float x = (position.x / Screen.width * 2f - 1f) * halfWidth;
        float y = (position.y / Screen.height * 2f - 1f) * halfHeight;
        return t.position + t.rotation * new Vector3(x, y, position.z);
    }

    public Vector3 WorldToScreenPoint(Vector3 position)
    {
        Transform t = transform;
        Vector3 local = Quaternion.Inverse(t.rotation) * (position - t.position);
        float halfHeight = m_orthographicSize;
        float halfWidth = halfHeight * aspect;
        return new Vector3(
            (local.x / halfWidth + 1f) * 0.5f * Screen.width,
            (local.y / halfHeight + 1f) * 0.5f * Screen.height,
            local.z);
    }
}
