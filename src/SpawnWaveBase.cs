/*
 * A base for wave components that spawn at a world position and return a bool.
 */
using UnityEngine;

public abstract class SpawnWaveBase : MonoBehaviour 
{	
	public abstract bool Spawn(Vector3 pos);
}
