using UnityEngine;

/// <summary>
/// A mode's countdown clock. It runs from StartTimer until it reaches zero or is finalised or
/// cancelled; the tick sound plays on each of the last whole seconds and the time-up sound at zero.
/// </summary>
public class ModeTiming
{
	private const int TICK_SECONDS = 3;

	private float m_timeRemaining;
	private float m_timeElapsed;
	private bool m_active;
	private string m_soundTimeUp;
	private string m_soundTimeUpTick;
	private TimerString m_string = new TimerString();

	public ModeTiming()
	{
		m_string.SetAccuracy(TimerString.Accuracy.HUNDREDTHS);
	}

	public float TimeRemaining
	{
		get { return m_timeRemaining; }
	}

	public float TimeElapsed
	{
		get { return m_timeElapsed; }
	}

	/// <summary>
	/// The remaining time as minutes, seconds and hundredths, e.g. "0:09.25".
	/// </summary>
	public string String
	{
		get
		{
			m_string.SetTime(m_timeRemaining);
			return m_string.ToString();
		}
	}

	public void Init(float startTime, string soundTimeUp, string soundTimeUpTick)
	{
		m_timeRemaining = startTime;
		m_timeElapsed = 0f;
		m_active = false;
		m_soundTimeUp = soundTimeUp;
		m_soundTimeUpTick = soundTimeUpTick;
	}

	public void StartTimer()
	{
		m_active = true;
	}

	public void Cancel()
	{
		m_active = false;
	}

	public void Finalise()
	{
		m_active = false;
	}

	public bool IsActive()
	{
		return m_active;
	}

	public bool IsTimeUp()
	{
		return m_timeRemaining <= 0f;
	}

	public void AddTime(float seconds)
	{
		m_timeRemaining += seconds;
	}

	public void Update()
	{
		if (!m_active || IsTimeUp())
			return;

		int wholeSecondsBefore = Mathf.CeilToInt(m_timeRemaining);
		m_timeElapsed += Time.deltaTime;
		m_timeRemaining -= Time.deltaTime;
		if (m_timeRemaining <= 0f)
		{
			m_timeRemaining = 0f;
			SoundManager.PlaySound(m_soundTimeUp);
		}
		else if (wholeSecondsBefore <= TICK_SECONDS && Mathf.CeilToInt(m_timeRemaining) < wholeSecondsBefore)
		{
			SoundManager.PlaySound(m_soundTimeUpTick);
		}
	}
}
