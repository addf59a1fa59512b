using UnityEngine;

/// <summary>
/// Loads a map area into the game's map; loading the area already shown does nothing.
/// </summary>
public class MapControl : MonoBehaviour
{
	[SerializeField] private Map m_map;

	private MapAreaInfo m_currentArea;

	public Map Map
	{
		get { return m_map; }
	}

	public MapAreaInfo CurrentArea
	{
		get { return m_currentArea; }
	}

	public void LoadMap(MapAreaInfo area)
	{
		if (area != m_currentArea)
		{
			m_currentArea = area;
			m_map.Init(area);
		}
	}
}
