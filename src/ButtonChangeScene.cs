using UnityEngine;

public class ButtonChangeScene : MonoBehaviour {

	void Start () {
	}

    /// <summary>
    /// proto is a scene name and must be listed in the build settings.
    /// </summary>
    public void ChangeScene(string proto)
    {
        Application.LoadLevel(proto);
    }
}
