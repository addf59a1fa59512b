using UnityEngine;

public abstract class SpawnControllerBase : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
	
	/// <summary>
	/// SpawnControllerGeneral returns null here while no wave is due.
	/// </summary>
	public abstract SpawnWaveBase GetWave();
}
