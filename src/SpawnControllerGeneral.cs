/*
 * Hands out spawn waves on a timer. Update accumulates frame time, and GetWave returns null until
 * that time passes the current interval scaled by m_spawnIntervalMod. Each ready call resets the
 * timer and rolls a new interval. It then returns the start waves once each, in order, before
 * drawing from m_waves through a RegrowthSelector.
 */
using UnityEngine;

public class SpawnControllerGeneral : SpawnControllerBase 
{
	[SerializeField]
	private SpawnWaveGeneral[] m_startWaves;
	private int m_startSequence = 0;
	
	[SerializeField]
	private SpawnWaveGeneral[] m_waves;
	
	[SerializeField]
	private AnimationCurve[] m_chanceCurves;
	
	[SerializeField]
	private float m_baseSpawnInterval = 4.0f;
	private float m_spawnIntervalMod = 1.0f;
	
	[SerializeField]
	private float m_baseSpawnIntervalRand = 0.0f;
	/// <summary>
	/// Starts at 0, so GetWave is ready as soon as any frame time has accumulated.
	/// </summary>
	private float m_spawnInterval;
	private float m_spawnIntervalTimer = 0.0f;
	
	private RegrowthSelector m_selector;
	
	// Use this for initialization
	void Awake () 
	{	
		// One selection per wave, each with a max chance of 1 that regrows over one second and no
		// lockout.
		m_selector = new RegrowthSelector(m_waves.Length, new RegrowthSelectionParams(1.0f, 1.0f, 0.0f));
	}
	
	// Update is called once per frame
	void Update () 
	{
		m_spawnIntervalTimer += Time.deltaTime;
	}
	
	public bool IsWaveReady()
	{
		return m_spawnIntervalTimer > m_spawnInterval * m_spawnIntervalMod;
	}
	
	public override SpawnWaveBase GetWave()
	{
		if(IsWaveReady())
		{
			m_spawnIntervalTimer = 0.0f;
			// With a base of 4 and a rand of 0.5, the next interval falls between 4 and 6 seconds.
			m_spawnInterval = Random.Range(m_baseSpawnInterval, m_baseSpawnInterval + (m_baseSpawnIntervalRand * m_baseSpawnInterval)); 
			
			if(m_startWaves != null)
			{
				if(m_startSequence < m_startWaves.Length)
				{
					SpawnWaveBase wave = m_startWaves[m_startSequence];
					m_startSequence++;
					return wave;
				}
			}
			
			m_selector.Update();
			return m_waves[m_selector.Select()];
		}
		return null;
	}
	
	public void SetIntevalMod(float rampMod)
	{
		m_spawnIntervalMod = rampMod;	
	}
	
}
