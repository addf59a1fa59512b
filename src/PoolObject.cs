using UnityEngine;

/// <summary>
/// Marks a pooled object with its prefab's name, which clones keep, so pelrinexPoolManager can find
/// its pool.
/// </summary>
public class PoolObject : MonoBehaviour
{
	[SerializeField] private string m_prefabName;

	public string PrefabName
	{
		get { return m_prefabName; }
	}
}
