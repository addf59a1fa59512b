/*
 * Generates a random camera shake offset that swings between targets each period and fades out
 * over a total duration. StartShake sets the parameters, UpdateShake must be called every frame to
 * advance the timers, and Offset exposes the result. A nonzero m_time marks a shake as running,
 * and it returns to zero when the duration expires.
 */
using UnityEngine;

public class CameraShake {

    public enum ShakeMovement 
    {
        LINEAR,
        COS,
        STEPPED,
    }

    public enum ShakeFade
    {
        LINEAR,
        COS,
    }

    private ShakeMovement m_movement = ShakeMovement.COS;

    private float m_magnitude = 0f;
    private float m_period =  0f;
    private float m_time = 0f;
    private ShakeFade m_fade;

    private Vector2 m_offset = Vector2.zero;
    public Vector2 Offset { get { return m_offset; } }

    private float m_cycleTimer = 0;
    private float m_totalTimer = 0;

    private Vector2 m_prevOffset = Vector2.zero;
    private Vector2 m_targetOffset = Vector2.zero;
    private float m_targetAngle = 0;

    public void StartShake(float magnitude, float period, float time, ShakeFade fade = ShakeFade.LINEAR, ShakeMovement movement = ShakeMovement.COS)
    {
        m_totalTimer = 0;
        // A restart while a shake is running keeps the current target swing and only replaces the
        // parameters and resets the total timer.
        bool first = m_time == 0;
        m_movement = movement;
        m_period = period;
        m_time = time;
        m_fade = fade;
        m_magnitude = magnitude;

        if(first)
        {
            // Randomises the starting angle so that the first swing has no fixed direction.
            m_targetAngle += Random.Range(0f, 360f);
            DoCycle();
        }
    }

    public void UpdateShake()
    {
        if(m_time != 0)
        {
            if (m_totalTimer < m_time)
            {
                m_totalTimer += Time.deltaTime;

                m_cycleTimer += Time.deltaTime;
                // When a cycle completes, a new target is chosen and the offset is left unchanged
                // for that frame.
                if (m_cycleTimer >= m_period)
                {
                    DoCycle();
                }
                else
                {
                    switch(m_movement)
                    {
                        case ShakeMovement.LINEAR:
                        {
                            // Moves from the offset at the start of the cycle toward the target,
                            // scaled by the current fade multiplier.
                            m_offset = ExtensionsVector.Lerp(m_prevOffset, m_targetOffset, m_cycleTimer / m_period) * GetFadeMag();
                            break;
                        }
                        case ShakeMovement.STEPPED:
                        {
                            // STEPPED jumps straight to the target, and the fade multiplier is not
                            // applied.
                            m_offset = m_targetOffset;
                            break;
                        }
                        case ShakeMovement.COS:
                        default:
                        {
                            m_offset = ExtensionsVector.LerpHalfCos(m_prevOffset, m_targetOffset, m_cycleTimer / m_period) * GetFadeMag();
                            break;
                        }
                    }
                }
            }
            else
            {
                // Resetting m_time makes the next StartShake count as a fresh start.
                m_time = 0;
                m_prevOffset = m_offset = Vector2.zero;
            }
        }
    }

    private void DoCycle()
    {
        // The new swing starts from wherever the offset currently is, so the motion stays
        // continuous.
        m_prevOffset = m_offset;
        m_cycleTimer = 0;
        // Turning by 90 to 270 degrees keeps each target at least 90 degrees away from the last
        // one. For example, angle 30 becomes somewhere between 120 and 300.
        m_targetAngle += Random.Range(90f, 270f);
        // The target carries only the magnitude, and the fade is applied later in UpdateShake.
        m_targetOffset = m_targetAngle.DegreesToVector() * m_magnitude;
    }

    private float GetFadeMag()
    {
        // percent is the elapsed fraction of the duration, and the result decays from 1 to 0. For
        // example, LINEAR with time 2 and timer 0.5 gives 0.75.
        float percent = 0;
        switch (m_fade)
        {
            case ShakeFade.COS:
                percent = ExtensionsFloat.LerpHalfCos(0f, 1f, m_totalTimer / m_time);
                break;
            case ShakeFade.LINEAR:
            default:
                percent = m_totalTimer / m_time;
                break;
        }

        return 1f - percent.Clamp(0f, 1f);
    }
}
