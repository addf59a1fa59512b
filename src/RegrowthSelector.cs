/*
 * Picks an index at random, weighted by each item's current chance; a picked item's chance drops
 * to zero and regrows linearly back to its maximum. RegrowthSelector.Update must run before
 * Select. It advances every Selection by the time since the previous Update and sums m_totalChance
 * over the selectable items, which Select then uses as the range of its roll. An item is skipped
 * while masked or within m_nonSelectTime seconds of its last pick.
 */
using UnityEngine;

[System.Serializable]
public class RegrowthSelectionParams
{
	public RegrowthSelectionParams()
	{
		m_maxChance = 1.0f;
		m_regrowth = 1.0f;
		m_nonSelectTime = 0.0f;
	}
	
	public RegrowthSelectionParams(float maxChance, float regrowth, float nonSelectTime)
	{
		m_maxChance = maxChance;
		m_regrowth = regrowth;
		m_nonSelectTime = nonSelectTime;
	}
	
	[SerializeField] public float m_maxChance = 1.0f;
	[SerializeField] public float m_regrowth = 1.0f;
	[SerializeField] public float m_nonSelectTime;	
}

public class RegrowthSelector
{	
	public class Selection
	{
		private RegrowthSelectionParams m_params;
		
		private float m_currentChance;
		public float CurrentChance {get {return m_currentChance;}}
		
		private bool m_masked;
		
		public Selection(RegrowthSelectionParams param)
		{
			Init(param);
		}
		
		public bool IsSelectable()
		{
			return !m_masked && (Time.time - m_lastSelectionTime > m_params.m_nonSelectTime);
		}
		
		public void Init(RegrowthSelectionParams param)
		{
			m_params = param;
			
			m_masked = false;
			m_currentChance = m_params.m_maxChance;
		}
		
		public void Update(float dt)
		{
			// Full recovery takes m_regrowth seconds: with a max of 1, a regrowth of 2 and a dt of
			// 0.5, the chance rises by 0.25.
			m_currentChance += (m_params.m_maxChance * dt) / m_params.m_regrowth;
		
			if(m_currentChance > m_params.m_maxChance) 
				m_currentChance = m_params.m_maxChance;
		}
		
		private float m_lastSelectionTime;
		public void Selected()
		{
			m_lastSelectionTime = Time.time;
			m_currentChance = 0.0f;
		}
	}
	
	private Selection[] m_selections;
	
	private float m_totalChance;
	private float m_lastUpdateTime;
	
	
	public RegrowthSelector()
	{
		m_selections = new Selection[0];	
	}
	
	public RegrowthSelector(int numItems, RegrowthSelectionParams defaultParams)
	{
		m_selections = new Selection[numItems];
		
		for(int i = 0; i < m_selections.Length; i++)
		{
			m_selections[i] = new Selection(defaultParams);
		}
	}
	
	public void Update()
	{
		// m_lastUpdateTime starts at 0, so the first dt spans all the time since the game started.
		float dt = Time.time - m_lastUpdateTime;
		m_lastUpdateTime = Time.time;
		
		m_totalChance = 0.0f;
		for(int i = 0; i < m_selections.Length; i++)
		{
			Selection sel = m_selections[i];
			sel.Update(dt);
			m_totalChance += sel.IsSelectable() ? sel.CurrentChance : 0.0f;
		}
	}
	
	public int Select()
	{
		float r = Random.Range(0.0f, m_totalChance);
		float current = 0.0f;
		
		for(int i = 0; i < m_selections.Length; i++)
		{
			Selection sel = m_selections[i];
			
			current += sel.IsSelectable() ? sel.CurrentChance : 0.0f;
			// Walks the running sum of chances. For example, with chances 0.5 and 1 and a roll of
			// 0.7, index 0 reaches 0.5 and fails, while index 1 reaches 1.5 and is picked.
			if(r < current)
			{
				sel.Selected();
				return i;
			}	
		}
		// Reached when no chance is positive, for example when the total is zero. Index 0 is then
		// returned without being marked as selected.
		return 0;
	}
}
