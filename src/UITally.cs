/*
 * Counts a label one unit per m_tallyTime seconds from a TallyController's previous value to its
 * target value. StartTally copies both values and arms the ticker, and Update steps whenever the
 * ticker runs out. Middle steps fire OnTallyIncrement and the increment sound. The last step fires
 * OnTallyComplete, plays the completion sound and calls TallyComplete on the controller.
 * SetInitialValue can show the start value before the count begins.
 */
using UnityEngine;
using System.Text;

public class UITally : MonoBehaviour
{
    public delegate void UIEvent();
    public event UIEvent OnTallyComplete;
    public event UIEvent OnTallyIncrement;
    public dfLabel m_text;
    public TallyController m_tallyControl;
    public float m_tallyTime = 1.0f;
    private int m_prevValue;
    private int m_targetValue;
    private int m_currentValue;
    private float m_ticker;
    private StringBuilder m_stringBuilder = new StringBuilder(5);

    [SoundGroup]
    public string m_soundIncrement;

    [SoundGroup]
    public string m_soundComplete;

    void Start()
    {
    }

    void Update()
    {
        // A positive ticker means a count is running; zero means idle.
        if (m_ticker > 0)
        {
            m_ticker -= Time.deltaTime;
            if (m_ticker <= 0)
            {
                // Steps by the sign of the remaining gap, so the count can also run down toward a
                // lower target.
                m_currentValue += (m_targetValue - m_currentValue).Sign();
                UpdateText();

                if (m_currentValue == m_targetValue)
                {
                    if (OnTallyComplete != null)
                        OnTallyComplete();

                    SoundManager.PlaySound(m_soundComplete);
                    m_ticker = 0;
                    m_tallyControl.TallyComplete();
                }
                else
                {
                    if (OnTallyIncrement != null)
                        OnTallyIncrement();

                    m_ticker = m_tallyTime;

                    SoundManager.PlaySound(m_soundIncrement);
                }
            }
        }
    }

    private void UpdateText()
    {
        if (m_text != null)
        {
            m_stringBuilder.Clear();
            m_stringBuilder.AppendPositiveInt(m_currentValue);
            m_text.Text = m_stringBuilder.ToString();
        }
    }

    public void SetInitialValue()
    {
        if( m_tallyControl != null )
        {
            // The label is only rewritten when the shown value differs from the controller's.
            if( m_tallyControl.PrevValue != m_currentValue)
            {
                m_currentValue = m_prevValue = m_tallyControl.PrevValue;
                UpdateText();
            }
        }
    }

    public void StartTally()
    {
        // With no controller, or nothing to count, OnTallyComplete fires at once, but no sound
        // plays and the controller's TallyComplete is not called.
        if( m_tallyControl != null && m_tallyControl.PrevValue != m_tallyControl.TargetValue )
        {
            m_currentValue = m_prevValue = m_tallyControl.PrevValue;
            m_targetValue = m_tallyControl.TargetValue;

            m_ticker = m_tallyTime;
        }
        else if (OnTallyComplete != null)
        {
            OnTallyComplete();
        }
    }
}
