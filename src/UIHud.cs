using UnityEngine;

/// <summary>
/// The in-play HUD. Each mode gets its part through its SetHud.
/// </summary>
public class UIHud : MonoBehaviour
{
	[System.Serializable]
	public class ModeHudBase
	{
		public UITimer m_uiTime;
	}

	[System.Serializable]
	public class EndlessHud : ModeHudBase
	{
		public dfLabel m_uiScore;
	}

	[System.Serializable]
	public class ChallengeHud : ModeHudBase
	{
	}

	public EndlessHud m_endlessHud;
	public ChallengeHud m_challengeHud;
}
