// Stand-in for Unity's Transform: local position/rotation/scale in a parent-child hierarchy, with
// world values computed through the parents.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

public class Transform : Component, IEnumerable
{
    internal Transform m_parent;
    internal readonly List<Transform> m_children = new List<Transform>();
    private Vector3 m_localPosition = Vector3.zero;
    private Quaternion m_localRotation = Quaternion.identity;
    private Vector3 m_localScale = Vector3.one;

    public Vector3 localPosition { get => m_localPosition; set => m_localPosition = value; }
    public Quaternion localRotation { get => m_localRotation; set => m_localRotation = value; }
    public Vector3 localScale { get => m_localScale; set => m_localScale = value; }
    public Vector3 localEulerAngles { get => m_localRotation.eulerAngles; set => m_localRotation = Quaternion.Euler(value); }

    public Vector3 position
    {
        get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
        set { m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
    }

    public Quaternion rotation
    {
        get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
        set { m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
    }

    public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

    // Product of the local scales, ignoring rotation (approximate, as Unity's).
    public Vector3 lossyScale
    {
        get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); }
    }

    public Vector3 right => rotation * Vector3.right;
    public Vector3 up => rotation * Vector3.up;
    public Vector3 forward => rotation * Vector3.forward;

    public Transform parent
    {
        get { return m_parent; }
        set { SetParent(value, true); }
    }

    public Transform root
    {
        get
        {
            Transform t = this;
            while (t.m_parent != null)
            {
                t = t.m_parent;
            }
            return t;
        }
    }

    public int childCount => m_children.Count;

    public Transform GetChild(int index)
    {
        if (index < 0 || index >= m_children.Count)
        {
            // Out-of-range indexes throw ArgumentOutOfRangeException in this stub, unlike Unity,
            // which throws a UnityException with this message.
            throw new ArgumentOutOfRangeException("index", "Transform child out of bounds");
        }
        return m_children[index];
    }

    // A direct child by name; "a/b" walks down a path.
    public Transform Find(string name)
    {
        Transform current = this;
        foreach (string part in name.Split('/'))
        {
            Transform next = null;
            foreach (Transform child in current.m_children)
            {
                if (child.name == part)
                {
                    next = child;
                    break;
                }
            }
            if (next == null)
            {
                return null;
            }
            current = next;
        }
        return current;
    }

    public void SetParent(Transform parent)
    {
        SetParent(parent, true);
    }

    public void SetParent(Transform parent, bool worldPositionStays)
    {
        if ((object)parent == m_parent)
        {
            return;
        }
        for (Transform t = parent; t != null; t = t.m_parent)
        {
            if (t == this)
            {
                Debug.LogError("SetParent: a transform cannot be parented to itself or its children.");
                return;
            }
        }
        Vector3 worldPosition = position;
        Quaternion worldRotation = rotation;
        Vector3 worldScale = lossyScale;
        AttachTo(parent);
        if (worldPositionStays)
        {
            position = worldPosition;
            rotation = worldRotation;
            m_localScale = parent == null ? worldScale : Divide(worldScale, parent.lossyScale);
        }
        Engine.RefreshHierarchy(m_gameObject);
    }

    // Re-links without keeping the world pose and without activation messages.
    internal void AttachTo(Transform parent)
    {
        if (m_parent != null)
        {
            m_parent.m_children.Remove(this);
        }
        m_parent = parent;
        if (parent != null)
        {
            parent.m_children.Add(this);
        }
    }

    public Vector3 TransformPoint(Vector3 point)
    {
        Vector3 p = m_localPosition + m_localRotation * Vector3.Scale(m_localScale, point);
        return m_parent == null ? p : m_parent.TransformPoint(p);
    }

    public Vector3 InverseTransformPoint(Vector3 point)
    {
        Vector3 p = m_parent == null ? point : m_parent.InverseTransformPoint(point);
        return Divide(Quaternion.Inverse(m_localRotation) * (p - m_localPosition), m_localScale);
    }

    private static Vector3 Divide(Vector3 a, Vector3 b)
    {
        return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
    }

    public IEnumerator GetEnumerator()
    {
        // Enumerates a copy of the child list taken at this call, so children added, removed or
        // reparented during a foreach don't change the loop; Unity's enumerator instead reads the
        // live children by index at each step.
        return m_children.ToArray().GetEnumerator();
    }
}
