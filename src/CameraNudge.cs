/*
 * Produces a one-shot camera offset along a fixed direction, shaped over time by an animation
 * curve. StartNudge stores the direction, parameters and strength, and UpdateNudge must then be
 * called each frame to advance the timer and refresh Offset. The nudge ends, and the offset
 * returns to zero, once the timer reaches the period.
 */
using UnityEngine;

[System.Serializable]
public class CameraNudgeParams {
    [SerializeField]
    public float m_magnitude = 0f;
    [SerializeField]
    public float m_period = 0f;
    [SerializeField]
    public AnimationCurve m_curve = null;
}

public class CameraNudge {

    private CameraNudgeParams m_params = null;
    private Vector2 m_direction = Vector2.zero;
    private float m_magModifier = 1f;

    private Vector2 m_offset = Vector2.zero;
    public Vector2 Offset { get { return m_offset; } }

    private float m_totalTimer = 0;

    public void StartNudge(Vector2 dir, CameraNudgeParams param, float magModifier = 1f)
    {
        // A null parameter set is ignored, so any nudge already running continues.
        if(param != null)
        {
            m_totalTimer = 0;
            // The direction is normalized so that only the magnitude and modifier set the length.
            // A zero direction yields a zero offset.
            m_direction = dir.normalized;
            m_params = param;
            m_magModifier = magModifier;
        }
    }

    public void UpdateNudge()
    {
        if(m_params != null)
        {
            m_totalTimer += Time.deltaTime;
            if(m_totalTimer < m_params.m_period)
            {
                // The curve is sampled on normalised time from 0 to 1. For example, period 0.2 and
                // timer 0.05 give curve(0.25) × magnitude × modifier.
                float mag = m_params.m_curve.Evaluate(m_totalTimer / m_params.m_period) * m_params.m_magnitude;
                m_offset = m_direction * mag * m_magModifier;
            }
            else
            {
                // Clearing the parameters stops further updates. A period of zero ends the nudge
                // on the first update.
                m_params = null;
                m_offset = Vector2.zero;
            }
        }
    }
}
