using UnityEngine;

public class SpawnWaveGeneral : SpawnWaveBase 
{
	/// <summary>
	/// Public and serialized, so the inspector sets it; Spawn walks it by index.
	/// </summary>
	public string[] m_enemies;
	
	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
	
	public override bool Spawn(Vector3 pos)
	{
		for(int i = 0; i < m_enemies.Length; i++)
		{
		}
		return true;
	}
}
