// Stand-in for Unity's GameObject: a named, tagged, layered holder of components in a transform
// hierarchy, with Unity 4's shortcut properties.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public sealed class GameObject : Object
{
    internal readonly List<Component> m_components = new List<Component>();
    private readonly Transform m_transform;
    internal bool m_activeSelf = true;
    internal bool m_prefab;
    internal bool m_dontDestroyOnLoad;
    private string m_tag = "Untagged";
    private int m_layer;

    public GameObject() : this("New Game Object")
    {
    }

    public GameObject(string name)
    {
        this.name = name;
        m_transform = (Transform)Engine.CreateComponent(this, typeof(Transform));
        Engine.Register(this);
    }

    public Transform transform => m_transform;
    public GameObject gameObject => this;
    /// <summary>
    /// Any string is kept as the tag here, while Unity rejects a tag that is not defined in its tag
    /// manager.
    /// </summary>
    public string tag { get => m_tag; set => m_tag = value ?? "Untagged"; }
    /// <summary>
    /// Any int is stored here, while Unity rejects a layer outside 0 to 31 with an error.
    /// </summary>
    public int layer { get => m_layer; set => m_layer = value; }
    public bool activeSelf => m_activeSelf;

    public bool activeInHierarchy
    {
        get
        {
            for (Transform t = m_transform; t != null; t = t.m_parent)
            {
                if (!t.m_gameObject.m_activeSelf)
                {
                    return false;
                }
            }
            return true;
        }
    }

    // True for objects in a hierarchy marked with Engine.MakePrefab.
    internal bool IsPrefab
    {
        get
        {
            for (Transform t = m_transform; t != null; t = t.m_parent)
            {
                if (t.m_gameObject.m_prefab)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public void SetActive(bool value)
    {
        if (m_activeSelf == value)
        {
            return;
        }
        m_activeSelf = value;
        Engine.RefreshHierarchy(this);
    }

    public bool CompareTag(string tag)
    {
        return m_tag == tag;
    }

    public Rigidbody2D rigidbody2D => GetComponent<Rigidbody2D>();
    public Renderer renderer => GetComponent<Renderer>();
    public Camera camera => GetComponent<Camera>();
    public Collider2D collider2D => GetComponent<Collider2D>();
    public ParticleSystem particleSystem => GetComponent<ParticleSystem>();

    public T AddComponent<T>() where T : Component
    {
        return (T)AddComponent(typeof(T));
    }

    // Components named by [RequireComponent] are added first. Field nulls are filled as Unity's
    // serializer would, then Awake and OnEnable run if the object is live.
    public Component AddComponent(Type componentType)
    {
        if (m_destroyed || componentType == null || !typeof(Component).IsAssignableFrom(componentType)
            || componentType.IsAbstract || componentType == typeof(Transform))
        {
            Debug.LogError("AddComponent failed: cannot add " + componentType + " to " + name);
            return null;
        }
        foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
        {
            foreach (Type required in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
            {
                if (required != null && !required.IsAbstract && GetComponent(required) == null)
                {
                    AddComponent(required);
                }
            }
        }
        Component component = Engine.CreateComponent(this, componentType);
        Serializer.FillNulls(component);
        Engine.RefreshComponent(component);
        return component;
    }

    public Component GetComponent(Type type)
    {
        foreach (Component c in m_components)
        {
            if (!c.m_destroyed && type.IsInstanceOfType(c))
            {
                return c;
            }
        }
        return null;
    }

    public T GetComponent<T>() where T : Component
    {
        return (T)GetComponent(typeof(T));
    }

    public Component[] GetComponents(Type type)
    {
        List<Component> found = new List<Component>();
        foreach (Component c in m_components)
        {
            if (!c.m_destroyed && type.IsInstanceOfType(c))
            {
                found.Add(c);
            }
        }
        return found.ToArray();
    }

    public T[] GetComponents<T>() where T : Component
    {
        return Array.ConvertAll(GetComponents(typeof(T)), c => (T)c);
    }

    public T GetComponentInChildren<T>() where T : Component
    {
        T[] all = GetComponentsInChildren<T>(false);
        return all.Length > 0 ? all[0] : null;
    }

    public T[] GetComponentsInChildren<T>() where T : Component
    {
        return GetComponentsInChildren<T>(false);
    }

    // Self included, depth first.
    public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
    {
        List<T> found = new List<T>();
        CollectInChildren(this, includeInactive, found);
        return found.ToArray();
    }

    private static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> found) where T : Component
    {
        if (go.m_destroyed || (!includeInactive && !go.activeInHierarchy))
        {
            return;
        }
        foreach (Component c in go.m_components)
        {
            T t = c as T;
            if ((object)t != null && !c.m_destroyed)
            {
                found.Add(t);
            }
        }
        foreach (Transform child in go.m_transform.m_children.ToArray())
        {
            CollectInChildren(child.m_gameObject, includeInactive, found);
        }
    }
}
