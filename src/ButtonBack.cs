/*
 * Provides a GoBack method that loads the scene named mainMenu.
 */
using UnityEngine;

public class ButtonBack : MonoBehaviour {

	void Start () {
	}

    public void GoBack()
    {
        Application.LoadLevel("mainMenu");
    }
}
