/*
 * Serializable sample storing a world position with a count and density.
 */
using UnityEngine;

[System.Serializable]
public class GA_DataPoint {
    public Vector3 position;
	public float count;
	public float density;
}
