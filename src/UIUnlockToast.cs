/*
 * Shows a toast for an unlock condition. It moves the control away from its starting position
 * along m_popinCurve over m_totalTime seconds, then hides it. A negative ticker means idle, and
 * IsActive reports whether a toast is running.
 */
using UnityEngine;

[RequireComponent(typeof(dfControl))]
public class UIUnlockToast : MonoBehaviour {

    [SerializeField]
    private AnimationCurve m_popinCurve;

    [SerializeField]
    private float m_totalTime;

    private dfControl m_control;

    [SerializeField]
    private dfLabel m_text;

    [SerializeField]
    private dfSprite m_sprite;

    /// <summary>
    /// -1 is the idle marker; DoToast resets it to 0 to start.
    /// </summary>
    private float m_ticker = -1.0f;

    private Vector3 m_basePos = Vector3.zero;

    public void Start()
    {
        m_control = gameObject.GetComponentSafe<dfControl>();

        // The position is captured once, so each frame's offset is measured from the same base.
        m_basePos = m_control.Position;

        m_control.Hide();
    }

    public void DoToast( UnlockConditionBase unlock )
    {
        m_control.Show();

        if (m_text != null)
        {
            m_text.Text = unlock.UnlockText;
        }

        if (m_sprite != null)
        {
            m_sprite.SpriteName = unlock.UnlockIcon;
        }

        // Calling this during a toast restarts the motion from zero with the new text and icon.
        m_ticker = 0.0f;
    }

    public bool IsActive
    {
        get
        {
            return m_ticker >= 0.0f;
        }
    }

    void Update()
    {
        if (m_ticker >= 0.0f)
        {
            m_ticker += Time.deltaTime;

            if (m_ticker < m_totalTime)
            {
                float t = m_ticker / m_totalTime;

                float value = m_popinCurve.Evaluate(t);

                // Offset is the curve value times the control height. Example: a value of 0.5 on a
                // 100-high control sets y to the base minus 50.
                m_control.Position = m_basePos + new Vector3(0, -m_control.Height * value, 0);
            }
            else
            {
                m_ticker = -1.0f;

                m_control.Hide();
            }
        }
    }
}
