/*
 * Formats a time in seconds as h:mm:ss.hh text at a chosen precision, caching the text in a reused
 * StringBuilder that ToString reads.
 */
using System.Text;

public class TimerString
{
	public enum Accuracy
	{
		MINUTES,
		SECONDS,
		HUNDREDTHS
	}
	
	StringBuilder m_timeBuilder = new StringBuilder(12);
	float m_seconds = 0.0f;
	
	Accuracy m_acc = Accuracy.SECONDS;
	
	public TimerString()
	{
		m_seconds = 0.0f;
		UpdateString();
	}
	
	public void SetAccuracy(Accuracy acc)
	{
		m_acc = acc;
		UpdateString();
	}
	
	public void SetTime(float seconds)
	{
		// Rebuilds only when the whole second changes, unless hundredths are shown, so calls
		// within the same second cost nothing.
		if((int)seconds != (int)m_seconds || m_acc == Accuracy.HUNDREDTHS)
		{
			m_seconds = seconds;
			UpdateString();
		}
	} 
	
	void UpdateString()
	{
		m_timeBuilder.Clear();
			
		int h = (int)(m_seconds / 3600.0f);
		int m = (int)(m_seconds / 60.0f);
		
		int min = m - h * 60;
		int sec = (int)m_seconds - m * 60;
		
		// For 83.5 seconds: m is 1, min is 1, sec is 23 and hun is 50. That gives "1:23" at
		// SECONDS and "1:23.50" at HUNDREDTHS.
		int hun = (int)(m_seconds * 100.0f) - (int)m_seconds * 100;
		
		if(h > 0)
		{
			m_timeBuilder.Append(h);
			m_timeBuilder.Append(':');
			if(min < 10) 
				m_timeBuilder.Append('0');
		}
		
		m_timeBuilder.Append(min);
				
		// Relies on the enum's declaration order, from coarsest to finest precision.
		if(m_acc > Accuracy.MINUTES)
		{
			m_timeBuilder.Append(':');
			if(sec < 10) m_timeBuilder.Append('0');
			m_timeBuilder.Append(sec);
			
			if(m_acc > Accuracy.SECONDS)
			{
				m_timeBuilder.Append('.');
				if(hun < 10) m_timeBuilder.Append('0');
				m_timeBuilder.Append(hun);
			}
		}
	}
	
	public override string ToString()
	{
		return m_timeBuilder.ToString();	
	}
	
}
