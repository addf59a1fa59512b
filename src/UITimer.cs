/*
 * Writes a seconds value into the label as whole seconds, a dot and two-digit hundredths, reusing
 * one StringBuilder.
 */
using UnityEngine;
using System.Text;


[RequireComponent(typeof(dfLabel))]
public class UITimer : MonoBehaviour
{
    private dfLabel m_label;

    private StringBuilder m_timeBuilder = new StringBuilder(8);

    private float m_lastTime = float.MaxValue;

    void Awake( )
    {
        m_label = gameObject.GetComponentSafe<dfLabel>();
    }

    public void SetTime(float seconds)
    {
        if (seconds != m_lastTime)
        {
            m_timeBuilder.Clear();

            int wholeSeconds = (int)seconds;
            // Truncates instead of rounding: 7.5 seconds gives 7 and 50, shown as "7.50".
            int centiSeconds = (int)((seconds - wholeSeconds)*100);

            m_timeBuilder.AppendPositiveInt(wholeSeconds);
            m_timeBuilder.Append('.');

            // Hundredths below 10 get a leading zero, so 5 shows as ".05" and not ".5".
            if(centiSeconds < 10)
            {
                m_timeBuilder.Append('0');
            }
            m_timeBuilder.AppendPositiveInt(centiSeconds);

            m_label.SetTextSimple(m_timeBuilder.ToString());
        }
    }
}
