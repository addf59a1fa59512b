/*
 * Toggles a car's particle effects by speed level and stores the news message shown to the player.
 * Particle systems are started once in Awake with emission off; later calls only toggle emission,
 * using m_particlesAlive to skip systems already in the wanted state. NewsUpdate keeps the last
 * valid news array from the server, saves it through GameSave, and compares its sequence number
 * with the last one the player acknowledged.
 */
using UnityEngine;
using System;

public class DriftCarParticles : MonoBehaviour {
	
	[SerializeField] public ParticleSystem[] m_particleSpeeds;
	bool [] m_particlesAlive;
	[SerializeField] bool m_singleSpeed;

	public void Awake()
	{		
		m_particlesAlive = new bool[m_particleSpeeds.Length];
		for (int i = 0; i < m_particleSpeeds.Length; i++)
		{
			// Systems keep playing with emission off, so later speed changes only toggle emission.
			m_particleSpeeds[i].Play(true);
			m_particleSpeeds[i].EnableEmission( false);
			m_particlesAlive[i] = false;
		}
	}

	public void StopParticles()
	{
		for (int i = 0; i < m_particleSpeeds.Length; i++)
		{
			if (m_particlesAlive[i])
			{
				m_particleSpeeds[i].EnableEmission( false);
				m_particlesAlive[i] = false;
			}
		}
	}
	
	public void SetParticleSpeed(int speed)
	{
		if (m_singleSpeed)
		{
			// Single-speed mode ignores the speed value and only ever turns on the first system;
			// it is turned off only by StopParticles.
			if (!m_particlesAlive[0])
			{
				m_particleSpeeds [0].EnableEmission( true);
				m_particlesAlive [0] = true;
			}
			
		}
		else
		{
			// Turns on the system at index speed and turns off all others, e.g. speed 1 with three
			// systems enables 1 and disables 0 and 2; a speed outside the range turns every system
			// off.
			for (int i = 0; i < m_particleSpeeds.Length; i++)
			{
				if (speed == i)
				{
					if (!m_particlesAlive [i])
					{
						m_particleSpeeds [i].EnableEmission( true);
						m_particlesAlive [i] = true;
					}
				} 
				else if (m_particlesAlive [i]) {
					
					m_particleSpeeds[i].EnableEmission( false);
					m_particlesAlive[i] = false;
				}
			}
		}
	}
}

[System.Serializable]
internal class NewsUpdate
{
	/// <summary>
	/// Values are positional array indices; TOTAL is the minimum array length accepted.
	/// </summary>
	enum JsonKey
	{
		JSON_KEY_NEWS_SEQ,
		JSON_KEY_NEWS_TEXT,
		JSON_KEY_NEWS_URL,
		JSON_KEY_NEWS_URL2,
		TOTAL
	}
	
	private JSONObject m_info;	
	[SerializeField] private string m_defaultNewsText;
	[SerializeField] private string m_defaultURL;

	public void Load()
	{
		string news = GameSave.GetNewsData();
		if (!string.IsNullOrEmpty(news))
		{
			m_info = new JSONObject( news, false);			
		}
	}

	public void Update(JSONObject data)
	{
		// A shorter array is rejected and the previous news, if any, stays in place.
		if (data.list != null && data.list.Count >= (int)JsonKey.TOTAL)
		{
			m_info = data;
			GameSave.SetNewsData(data.ToString());
		}
	}

	public bool IsNewNews()
	{

		if (m_info != null)
		{
			// News is new while its sequence is above the last acknowledged one, which Acknowledge
			// stores.
			return (int) m_info[(int)JsonKey.JSON_KEY_NEWS_SEQ].n > GameSave.GetLastViewedNewsSeq();
		}
		return false;
	}

	public string GetNews()
	{
		if (m_info != null)
		{			
			return m_info[(int)JsonKey.JSON_KEY_NEWS_TEXT].str;
		}
		return m_defaultNewsText;
	}

	public string GetUrl()
	{
		if (m_info != null)
		{			
			return m_info[(int)JsonKey.JSON_KEY_NEWS_URL].str;
		}
		return m_defaultURL;
	}

	public string GetUrlFallback()
	{
		if (m_info != null)
		{			
			return m_info[(int)JsonKey.JSON_KEY_NEWS_URL2].str;
		}
		return m_defaultURL;
	}

	public void Acknowledge()
	{
		if (m_info != null)
		{
			GameSave.SetLastViewedNewsSeq( (int) m_info[(int)JsonKey.JSON_KEY_NEWS_SEQ].n);
		}
	}
}
