// Stand-in for Unity's Keyframe and AnimationCurve: keys evaluated as cubic Hermite segments,
// clamped before the first and after the last key.
using System;
using System.Collections.Generic;

namespace UnityEngine;

/// <summary>
/// Has no inWeight, outWeight or weightedMode, so curves in this stub are never weighted, unlike
/// Unity's Keyframe.
/// </summary>
public struct Keyframe
{
    private float m_time;
    private float m_value;
    private float m_inTangent;
    private float m_outTangent;

    public Keyframe(float time, float value) : this(time, value, 0f, 0f)
    {
    }

    public Keyframe(float time, float value, float inTangent, float outTangent)
    {
        m_time = time;
        m_value = value;
        m_inTangent = inTangent;
        m_outTangent = outTangent;
    }

    public float time { get => m_time; set => m_time = value; }
    public float value { get => m_value; set => m_value = value; }
    public float inTangent { get => m_inTangent; set => m_inTangent = value; }
    public float outTangent { get => m_outTangent; set => m_outTangent = value; }
}

[Serializable]
public class AnimationCurve
{
    [SerializeField] private Keyframe[] m_keys;

    public AnimationCurve()
    {
        m_keys = new Keyframe[0];
    }

    public AnimationCurve(params Keyframe[] keys)
    {
        this.keys = keys;
    }

    public Keyframe[] keys
    {
        get { return (Keyframe[])m_keys.Clone(); }
        set
        {
            List<Keyframe> sorted = new List<Keyframe>(value ?? new Keyframe[0]);
            sorted.Sort((a, b) => a.time.CompareTo(b.time));
            m_keys = sorted.ToArray();
        }
    }

    public int length => m_keys.Length;

    public Keyframe this[int index] => m_keys[index];

    public int AddKey(float time, float value)
    {
        int index = AddKey(new Keyframe(time, value));
        if (index >= 0)
        {
            // Smooth tangent from the neighbouring keys, as Unity computes for AddKey(time, value).
            Keyframe prev = m_keys[Math.Max(index - 1, 0)];
            Keyframe next = m_keys[Math.Min(index + 1, m_keys.Length - 1)];
            float slope = next.time > prev.time ? (next.value - prev.value) / (next.time - prev.time) : 0f;
            m_keys[index].inTangent = slope;
            m_keys[index].outTangent = slope;
        }
        return index;
    }

    public int AddKey(Keyframe key)
    {
        int index = 0;
        while (index < m_keys.Length && m_keys[index].time < key.time)
        {
            index++;
        }
        if (index < m_keys.Length && m_keys[index].time == key.time)
        {
            return -1;
        }
        List<Keyframe> list = new List<Keyframe>(m_keys);
        list.Insert(index, key);
        m_keys = list.ToArray();
        return index;
    }

    /// <summary>
    /// Always clamps outside the keys; this stub has no preWrapMode or postWrapMode, unlike Unity,
    /// whose curves can also loop or ping-pong there.
    /// </summary>
    public float Evaluate(float time)
    {
        int n = m_keys.Length;
        if (n == 0)
        {
            return 0f;
        }
        if (time <= m_keys[0].time)
        {
            return m_keys[0].value;
        }
        if (time >= m_keys[n - 1].time)
        {
            return m_keys[n - 1].value;
        }
        int i = 1;
        while (m_keys[i].time < time)
        {
            i++;
        }
        Keyframe k0 = m_keys[i - 1];
        Keyframe k1 = m_keys[i];
        float dt = k1.time - k0.time;
        if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent) || dt <= 0f)
        {
            return k0.value;
        }
        float s = (time - k0.time) / dt;
        float s2 = s * s;
        float s3 = s2 * s;
        return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * k0.outTangent * dt
            + (-2f * s3 + 3f * s2) * k1.value + (s3 - s2) * k1.inTangent * dt;
    }

    public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
    {
        float slope = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
        return new AnimationCurve(new Keyframe(timeStart, valueStart, slope, slope), new Keyframe(timeEnd, valueEnd, slope, slope));
    }

    public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
    {
        return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
    }

    public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
    {
        return new AnimationCurve(new Keyframe(timeStart, value, 0f, 0f), new Keyframe(timeEnd, value, 0f, 0f));
    }
}
