/*
 * Creates the DriftGame prefab only when no instance exists, then destroys its own object.
 */
using UnityEngine;
using AssemblyCSharp;




public class Main : MonoBehaviour {
	
	public DriftGame m_game;

	// Use this for initialization
	void Awake () {
		if(DriftGame.Instance == null) {
			GameObject.Instantiate(m_game);
		}

		GameObject.Destroy(gameObject);
	}

}
