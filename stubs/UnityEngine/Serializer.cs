// Stand-in for Unity's serialization as seen by scripts: which fields are serialized, the empty
// values AddComponent gives them, and Instantiate's deep copy of a GameObject hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine;

internal static class Serializer
{
    private enum Kind
    {
        None,
        Value,
        Reference,
        Array,
        List,
        Class,
        Struct
    }

    // Unity's serializer stops nesting serializable classes at this depth.
    private const int MaxDepth = 7;

    private static readonly HashSet<Type> s_unityStructs = new HashSet<Type>
    {
        typeof(Vector2), typeof(Vector3), typeof(Vector4), typeof(Quaternion), typeof(Color), typeof(Color32),
        typeof(Rect), typeof(Bounds), typeof(Keyframe), typeof(LayerMask)
    };
    private static readonly Dictionary<Type, Kind> s_kinds = new Dictionary<Type, Kind>();
    private static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

    private static Kind KindOf(Type t)
    {
        Kind kind;
        if (s_kinds.TryGetValue(t, out kind))
        {
            return kind;
        }
        s_kinds[t] = Kind.None;
        if (t.IsPrimitive || t.IsEnum || t == typeof(string) || s_unityStructs.Contains(t))
        {
            kind = Kind.Value;
        }
        else if (typeof(Object).IsAssignableFrom(t))
        {
            kind = Kind.Reference;
        }
        else if (t.IsArray)
        {
            kind = t.GetArrayRank() == 1 && IsElement(t.GetElementType()) ? Kind.Array : Kind.None;
        }
        else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
        {
            kind = IsElement(t.GetGenericArguments()[0]) ? Kind.List : Kind.None;
        }
#pragma warning disable SYSLIB0050 // The [Serializable] / [NonSerialized] flags are what Unity reads.
        else if ((t.Attributes & TypeAttributes.Serializable) != 0 && !t.IsAbstract && !t.IsInterface && !t.IsGenericType
            && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly)
        {
            kind = t.IsValueType ? Kind.Struct : Kind.Class;
        }
#pragma warning restore SYSLIB0050
        s_kinds[t] = kind;
        return kind;
    }

    private static bool IsElement(Type t)
    {
        Kind kind = KindOf(t);
        return kind != Kind.None && kind != Kind.Array && kind != Kind.List;
    }

    // Instance fields, not readonly/const, public without [NonSerialized] or with [SerializeField],
    // of a serializable type; base classes included.
    private static FieldInfo[] SerializedFields(Type type)
    {
        FieldInfo[] fields;
        if (s_fields.TryGetValue(type, out fields))
        {
            return fields;
        }
        List<FieldInfo> list = new List<FieldInfo>();
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(flags))
            {
#pragma warning disable SYSLIB0050
                if (f.IsInitOnly || f.IsLiteral || (f.Attributes & FieldAttributes.NotSerialized) != 0)
#pragma warning restore SYSLIB0050
                {
                    continue;
                }
                if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && KindOf(f.FieldType) != Kind.None)
                {
                    list.Add(f);
                }
            }
        }
        fields = list.ToArray();
        s_fields[type] = fields;
        return fields;
    }

    // Gives null strings, arrays, Lists and serializable classes an empty value, as Unity does.
    internal static void FillNulls(Component component)
    {
        CopyFields(component, component, null, 0);
    }

    private static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
    {
        foreach (FieldInfo f in SerializedFields(target.GetType()))
        {
            f.SetValue(target, Copy(f.GetValue(source), f.FieldType, map, depth));
        }
    }

    // A deep copy by declared type (no polymorphism, as Unity's serializer); Object references
    // found in the map are redirected to their clones.
    private static object Copy(object value, Type type, Dictionary<Object, Object> map, int depth)
    {
        switch (KindOf(type))
        {
            case Kind.Value:
                return type == typeof(string) && value == null ? "" : value;
            case Kind.Reference:
            {
                Object reference = value as Object;
                Object clone;
                if ((object)reference != null && map != null && map.TryGetValue(reference, out clone))
                {
                    return clone;
                }
                return value;
            }
            case Kind.Array:
            {
                Type element = type.GetElementType();
                Array source = value as Array;
                Array copy = Array.CreateInstance(element, source == null ? 0 : source.Length);
                for (int i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(Copy(source.GetValue(i), element, map, depth), i);
                }
                return copy;
            }
            case Kind.List:
            {
                Type element = type.GetGenericArguments()[0];
                IList copy = (IList)Activator.CreateInstance(type);
                if (value != null)
                {
                    foreach (object item in (IList)value)
                    {
                        copy.Add(Copy(item, element, map, depth));
                    }
                }
                return copy;
            }
            case Kind.Class:
            case Kind.Struct:
            {
                // Nesting is cut off after 7 class levels, where classes come back null and
                // structs keep the source value; Unity's limit is 10 levels, so data at depths 8
                // to 10 survives there but is lost here.
                if (depth >= MaxDepth)
                {
                    return type.IsValueType ? value : null;
                }
                object copy = type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(type, true)
                    : RuntimeHelpers.GetUninitializedObject(type);
                CopyFields(value ?? copy, copy, map, depth + 1);
                return copy;
            }
            default:
                return value;
        }
    }

    // ---- Instantiate ------------------------------------------------------------------------

    internal static Object Instantiate(Object original, bool placed, Vector3 position, Quaternion rotation)
    {
        if ((object)original == null || original.m_destroyed)
        {
            throw new ArgumentException("The Object you want to instantiate is null.");
        }
        GameObject source = original as GameObject;
        if ((object)source == null && original is Component)
        {
            source = ((Component)original).m_gameObject;
        }
        if ((object)source == null)
        {
            Object asset = original.CloneAsset();
            asset.name = original.name + "(Clone)";
            return asset;
        }
        Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
        GameObject root = CloneObject(source, null, map);
        root.name = source.name + "(Clone)";
        root.transform.position = placed ? position : source.transform.position;
        root.transform.rotation = placed ? rotation : source.transform.rotation;
        foreach (KeyValuePair<Object, Object> pair in map)
        {
            if (pair.Key is Component && !(pair.Key is Transform))
            {
                CopyFields(pair.Key, pair.Value, map, 0);
            }
        }
        Engine.RefreshHierarchy(root);
        return map[original];
    }

    // The GameObject with its local transform values, component shells (built by their
    // constructors) and children; fields are copied once the whole map is known.
    private static GameObject CloneObject(GameObject source, Transform parent, Dictionary<Object, Object> map)
    {
        GameObject clone = new GameObject(source.name);
        clone.m_activeSelf = source.m_activeSelf;
        clone.tag = source.tag;
        clone.layer = source.layer;
        Transform from = source.transform;
        Transform to = clone.transform;
        to.AttachTo(parent);
        to.localPosition = from.localPosition;
        to.localRotation = from.localRotation;
        to.localScale = from.localScale;
        map[source] = clone;
        map[from] = to;
        foreach (Component c in source.m_components)
        {
            if (!c.m_destroyed && !(c is Transform))
            {
                map[c] = Engine.CreateComponent(clone, c.GetType());
            }
        }
        foreach (Transform child in from.m_children)
        {
            if (!child.m_gameObject.m_destroyed)
            {
                CloneObject(child.m_gameObject, to, map);
            }
        }
        return clone;
    }
}
