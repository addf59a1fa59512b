using UnityEngine;

public class ButtonChangeScene : MonoBehaviour {

	void Start () {
	}

    /// <summary>
    /// sceneName must be listed in the build settings.
    /// </summary>
    public void ChangeScene(string sceneName)
    {
        Application.LoadLevel(sceneName);
    }
}
