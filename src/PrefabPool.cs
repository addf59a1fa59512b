using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Preallocated copies of one PoolObject prefab for pelrinexPoolManager. Spawn reuses an idle copy
/// or makes a new one; each Poll destroys one idle copy above m_cullAbove.
/// </summary>
[System.Serializable]
public class PrefabPool
{
	[SerializeField] private PoolObject m_prefab;
	[SerializeField] private int m_preAlloc = 4;
	[SerializeField] private int m_cullAbove = 8;

	private Stack<GameObject> m_idle;

	public PoolObject Prefab
	{
		get { return m_prefab; }
	}

	/// <summary>
	/// Called by the pool manager when it registers the pool.
	/// </summary>
	public void Awake()
	{
		m_idle = new Stack<GameObject>();
		for (int i = 0; i < m_preAlloc; ++i)
		{
			Despawn(Object.Instantiate(m_prefab.gameObject) as GameObject);
		}
	}

	public GameObject Spawn()
	{
		GameObject go = m_idle.Count > 0 ? m_idle.Pop() : Object.Instantiate(m_prefab.gameObject) as GameObject;
		go.SetActive(true);
		return go;
	}

	public void Despawn(GameObject go)
	{
		go.SetActive(false);
		m_idle.Push(go);
	}

	public void Poll()
	{
		if (m_idle != null && m_idle.Count > m_cullAbove)
		{
			Object.Destroy(m_idle.Pop());
		}
	}
}
