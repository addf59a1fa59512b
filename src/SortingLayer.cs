using UnityEngine;

/// <summary>
/// Keeps its renderer on its own sorting layer; EntityParticle leaves children with one alone.
/// </summary>
public class SortingLayer : MonoBehaviour
{
	[SerializeField] private string m_sortingLayer = "Default";

	void Awake()
	{
		if (renderer != null)
		{
			renderer.sortingLayerName = m_sortingLayer;
		}
	}
}
