// Stand-in for Unity's Component, Behaviour and MonoBehaviour: the parts attached to a GameObject.
// Messages (Awake, Update, ...) are sent by Engine through reflection.
using System;

namespace UnityEngine;

public class Component : Object
{
    internal GameObject m_gameObject;
    internal bool m_awoken;
    internal bool m_enableSent;
    internal bool m_started;

    public Component()
    {
        m_gameObject = Engine.s_constructingFor;
    }

    public GameObject gameObject => m_gameObject;
    public Transform transform => (object)m_gameObject == null ? null : m_gameObject.transform;
    public string tag { get => m_gameObject.tag; set => m_gameObject.tag = value; }

    public bool CompareTag(string tag)
    {
        return m_gameObject.CompareTag(tag);
    }

    internal override string GetNameCore()
    {
        return (object)m_gameObject == null ? base.GetNameCore() : m_gameObject.name;
    }

    internal override void SetNameCore(string value)
    {
        if ((object)m_gameObject == null)
        {
            base.SetNameCore(value);
        }
        else
        {
            m_gameObject.name = value;
        }
    }

    // Whether OnEnable is due while the object is live (Behaviours: their enabled flag).
    internal virtual bool IsEnabledForEngine => true;

    // Engine-side counterparts of OnEnable / OnDisable for the built-in components.
    internal virtual void OnEngineEnable()
    {
    }

    internal virtual void OnEngineDisable()
    {
    }

    public Rigidbody2D rigidbody2D => GetComponent<Rigidbody2D>();
    public Renderer renderer => GetComponent<Renderer>();
    public Camera camera => GetComponent<Camera>();
    public Collider2D collider2D => GetComponent<Collider2D>();
    public ParticleSystem particleSystem => GetComponent<ParticleSystem>();

    public Component GetComponent(Type type) => m_gameObject.GetComponent(type);
    public T GetComponent<T>() where T : Component { return m_gameObject.GetComponent<T>(); }
    public Component[] GetComponents(Type type) => m_gameObject.GetComponents(type);
    public T[] GetComponents<T>() where T : Component { return m_gameObject.GetComponents<T>(); }
    public T GetComponentInChildren<T>() where T : Component { return m_gameObject.GetComponentInChildren<T>(); }
    public T[] GetComponentsInChildren<T>() where T : Component { return m_gameObject.GetComponentsInChildren<T>(); }
    public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
}

public class Behaviour : Component
{
    [SerializeField] private bool m_enabled = true;

    public bool enabled
    {
        get { return m_enabled; }
        set
        {
            if (m_enabled != value)
            {
                m_enabled = value;
                Engine.RefreshComponent(this);
            }
        }
    }

    internal override bool IsEnabledForEngine => m_enabled;
}

public class MonoBehaviour : Behaviour
{
    public static void print(object message)
    {
        Debug.Log(message);
    }
}
