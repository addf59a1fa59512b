// Stand-in for Unity's Object: names, instance ids, Unity's "fake null" (a destroyed object
// compares equal to null), Instantiate, Destroy, DontDestroyOnLoad and FindObjectOfType.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public class Object
{
    private static int s_nextInstanceId;

    private int m_instanceId;
    private string m_name = "";
    internal bool m_destroyed;

    public Object()
    {
        m_instanceId = ++s_nextInstanceId;
    }

    public string name
    {
        get { return GetNameCore(); }
        set { SetNameCore(value); }
    }

    internal virtual string GetNameCore()
    {
        return m_name;
    }

    internal virtual void SetNameCore(string value)
    {
        m_name = value ?? "";
    }

    public int GetInstanceID()
    {
        return m_instanceId;
    }

    // Assets (textures, materials, ...) are cloned with this; GameObjects and Components by Serializer.
    internal virtual Object CloneAsset()
    {
        Object copy = (Object)MemberwiseClone();
        copy.m_instanceId = ++s_nextInstanceId;
        copy.m_destroyed = false;
        return copy;
    }

    public static Object Instantiate(Object original)
    {
        return Serializer.Instantiate(original, false, Vector3.zero, Quaternion.identity);
    }

    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
    {
        return Serializer.Instantiate(original, true, position, rotation);
    }

    // The object is destroyed at the end of the current frame (or of the next Engine.Frame when
    // called outside a frame).
    public static void Destroy(Object obj)
    {
        Engine.DestroyLater(obj);
    }

    public static void DestroyImmediate(Object obj)
    {
        Engine.DestroyNow(obj);
    }

    // Marks the root of the object's hierarchy, which then survives level loads.
    public static void DontDestroyOnLoad(Object target)
    {
        GameObject go = target as GameObject;
        if ((object)go == null && target is Component)
        {
            go = ((Component)target).m_gameObject;
        }
        if ((object)go != null)
        {
            go.transform.root.gameObject.m_dontDestroyOnLoad = true;
        }
    }

    // Scene objects only (no prefabs), active ones only.
    public static Object FindObjectOfType(Type type)
    {
        Object[] found = FindObjectsOfType(type);
        return found.Length > 0 ? found[0] : null;
    }

    public static T FindObjectOfType<T>() where T : Object
    {
        return (T)FindObjectOfType(typeof(T));
    }

    public static Object[] FindObjectsOfType(Type type)
    {
        List<Object> found = new List<Object>();
        foreach (GameObject go in Engine.s_objects.ToArray())
        {
            if (!Engine.IsLive(go))
            {
                continue;
            }
            if (type.IsInstanceOfType(go))
            {
                found.Add(go);
            }
            foreach (Component c in go.m_components)
            {
                if (!c.m_destroyed && type.IsInstanceOfType(c))
                {
                    found.Add(c);
                }
            }
        }
        return found.ToArray();
    }

    public static T[] FindObjectsOfType<T>() where T : Object
    {
        return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o);
    }

    public override string ToString()
    {
        return name + " (" + GetType().FullName + ")";
    }

    public override bool Equals(object other)
    {
        Object o = other as Object;
        if ((object)o == null && other != null)
        {
            return false;
        }
        return CompareObjects(this, o);
    }

    public override int GetHashCode()
    {
        return m_instanceId;
    }

    public static bool operator ==(Object x, Object y)
    {
        return CompareObjects(x, y);
    }

    public static bool operator !=(Object x, Object y)
    {
        return !CompareObjects(x, y);
    }

    public static implicit operator bool(Object exists)
    {
        return !CompareObjects(exists, null);
    }

    private static bool CompareObjects(Object a, Object b)
    {
        bool aNull = (object)a == null;
        bool bNull = (object)b == null;
        if (aNull && bNull)
        {
            return true;
        }
        if (bNull)
        {
            return a.m_destroyed;
        }
        if (aNull)
        {
            return b.m_destroyed;
        }
        return ReferenceEquals(a, b);
    }
}
