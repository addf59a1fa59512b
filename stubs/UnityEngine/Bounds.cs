// Stand-in for Unity's Bounds: an axis-aligned box given by its centre and extents.
using System;

namespace UnityEngine;

public struct Bounds : IEquatable<Bounds>
{
    private Vector3 m_center;
    private Vector3 m_extents;

    public Bounds(Vector3 center, Vector3 size)
    {
        m_center = center;
        m_extents = size * 0.5f;
    }

    public Vector3 center { get => m_center; set => m_center = value; }
    public Vector3 extents { get => m_extents; set => m_extents = value; }
    public Vector3 size { get => m_extents * 2f; set => m_extents = value * 0.5f; }
    public Vector3 min { get => m_center - m_extents; set => SetMinMax(value, max); }
    public Vector3 max { get => m_center + m_extents; set => SetMinMax(min, value); }

    public void SetMinMax(Vector3 min, Vector3 max)
    {
        m_extents = (max - min) * 0.5f;
        m_center = min + m_extents;
    }

    public bool Contains(Vector3 point)
    {
        Vector3 lo = min;
        Vector3 hi = max;
        return point.x >= lo.x && point.x <= hi.x && point.y >= lo.y && point.y <= hi.y && point.z >= lo.z && point.z <= hi.z;
    }

    public void Expand(float amount)
    {
        amount *= 0.5f;
        m_extents += new Vector3(amount, amount, amount);
    }

    public void Expand(Vector3 amount)
    {
        m_extents += amount * 0.5f;
    }

    public void Encapsulate(Vector3 point)
    {
        Vector3 lo = min;
        Vector3 hi = max;
        SetMinMax(
            new Vector3(Math.Min(lo.x, point.x), Math.Min(lo.y, point.y), Math.Min(lo.z, point.z)),
            new Vector3(Math.Max(hi.x, point.x), Math.Max(hi.y, point.y), Math.Max(hi.z, point.z)));
    }

    public void Encapsulate(Bounds bounds)
    {
        Encapsulate(bounds.center - bounds.extents);
        Encapsulate(bounds.center + bounds.extents);
    }

    public bool Intersects(Bounds bounds)
    {
        Vector3 lo = min;
        Vector3 hi = max;
        Vector3 olo = bounds.min;
        Vector3 ohi = bounds.max;
        return lo.x <= ohi.x && hi.x >= olo.x && lo.y <= ohi.y && hi.y >= olo.y && lo.z <= ohi.z && hi.z >= olo.z;
    }

    public static bool operator ==(Bounds a, Bounds b) => a.m_center == b.m_center && a.m_extents == b.m_extents;
    public static bool operator !=(Bounds a, Bounds b) => !(a == b);

    public bool Equals(Bounds other) => m_center.Equals(other.m_center) && m_extents.Equals(other.m_extents);
    public override bool Equals(object other) => other is Bounds && Equals((Bounds)other);
    public override int GetHashCode() => m_center.GetHashCode() ^ (m_extents.GetHashCode() << 2);

    public override string ToString()
    {
        return string.Format("Center: {0}, Extents: {1}", m_center, m_extents);
    }
}
