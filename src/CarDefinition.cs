using UnityEngine;

/// <summary>
/// A car the player can pick: its paint jobs, shadow, physics per terrain, turbo particle and
/// sounds. Its unlock is acknowledged in the garage.
/// </summary>
public class CarDefinition : ItemBase
{
	/// <summary>
	/// One paint job: the car sprite at each tilt, 0 full right, 2 level, 4 full left, and the
	/// resource name of its UI texture.
	/// </summary>
	[System.Serializable]
	public class CarColour
	{
		public Sprite[] m_tiltSprites;
		public string m_uiSpriteResource;
	}

	private const int TILT_LEVEL = 2;

	[SerializeField] private CarColour[] m_colours;
	[SerializeField] private Sprite m_shadowSprite;
	/// <summary>
	/// Indexed by TerrainType; a missing entry leaves the car without a model on that terrain.
	/// </summary>
	[SerializeField] private DriftCarPhysicsBase[] m_physicsPrefabs;
	[SerializeField] private int m_leaderboardMetaIndex;
	public ParticleSystem m_turboParticle;
	[SoundGroup] public string m_soundStart;
	[SoundGroup] public string m_soundCoast;
	[SoundGroup] public string m_soundTurbo;

	private int m_index;
	private int m_selectedColour;

	public int Index
	{
		get { return m_index; }
	}

	public int LeaderboardMetaIndex
	{
		get { return m_leaderboardMetaIndex; }
	}

	public Sprite ShadowSprite
	{
		get { return m_shadowSprite; }
	}

	public override UnlockAcknowledgementPoint AcknowlegePoint
	{
		get { return UnlockAcknowledgementPoint.GARAGE; }
	}

	public void Init(int index)
	{
		m_index = index;
		InitItem();
	}

	/// <summary>
	/// Out-of-range colours are clamped to the nearest paint job.
	/// </summary>
	public void UISetSelectedColour(int colourIndex)
	{
		m_selectedColour = m_colours.ClampRange(colourIndex);
	}

	public int GetSelectedColour()
	{
		return m_selectedColour;
	}

	public Sprite GetSelectedSprite()
	{
		return GetTiltSprite(TILT_LEVEL);
	}

	public Sprite GetTiltSprite(int index)
	{
		return m_colours[m_selectedColour].m_tiltSprites[index];
	}

	public string GetSelectedUISpriteResource()
	{
		return m_colours[m_selectedColour].m_uiSpriteResource;
	}

	public DriftCarPhysicsBase GetPhysicsPrefab(TerrainType terrain)
	{
		return m_physicsPrefabs.InRange((int)terrain) ? m_physicsPrefabs[(int)terrain] : null;
	}
}
