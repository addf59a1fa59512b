using UnityEngine;

/// <summary>
/// Developer settings behind DriftGame.Debug; all off unless set in the scene. With dev data in
/// the game, its button mails the reference scores (DriftGame.EndRun saves them).
/// </summary>
public class DebugMenu : DebugMenuBase
{
	/// <summary>
	/// TOTAL means no override.
	/// </summary>
	public DriveStateType m_driveOverride = DriveStateType.TOTAL;
	public bool m_freeDrive = false;
	public bool m_unlockEveryThing = false;

	void OnGUI()
	{
		DevData devData = DriftGame.Instance.DevData;
		if (devData != null)
		{
			if (GUI.Button(new Rect(160, Screen.height - 40, 160, 40), "MAIL DEV DATA"))
			{
				devData.EmailData();
			}
		}
	}
}
