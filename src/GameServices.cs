using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game services back end in use (Google Play or Game Center): sign-in, scores and
/// leaderboards. DriftGame creates one and calls Update each frame, which raises OnLoginChanged
/// when the sign-in state changes.
/// </summary>
public abstract class GameServices
{
	public enum GameServicesProvider
	{
		GOOGLE_PLAY,
		GAME_CIRCLE,
		GAME_CENTER
	}

	public delegate void GameServicesEvent();

	/// <summary>
	/// Within this many seconds of a request, a board is answered from scores already held.
	/// </summary>
	private const float REQUEST_INTERVAL = 60f;

	protected static GameServicesProvider s_type;

	public event GameServicesEvent OnLoginChanged;
	public event GameServicesEvent OnReconcileAchievements;

	private bool m_wasLoggedIn;
	private Dictionary<string, float> m_requestTimes = new Dictionary<string, float>();

	public static GameServicesProvider Provider
	{
		get { return s_type; }
	}

	public abstract string Username { get; }
	public abstract string PlayerDisplayName { get; }
	public abstract string PlayerId { get; }
	public abstract Texture2D GetCurrentPlayerAvatar();
	public abstract bool IsLoggedIn();
	public abstract void Init();
	public abstract void LogIn();
	public abstract GameServicesLeaderboard GetLeaderboard();
	public abstract bool LoadLeaderboard(GameServicesLeaderboard leaderboard);
	public abstract void ShowNativeLeaderboardUI(string boardId);
	protected abstract GameServicesLeaderboardInternal GetCurrentLeaderboard();
	protected abstract bool SubmitScoreInternal(int score, string boardId, bool passed);

	/// <summary>
	/// Nothing is sent while signed out or without a board id.
	/// </summary>
	public void SubmitScore(int scoreAndMeta, string leaderboardId, bool success)
	{
		if (IsLoggedIn() && !string.IsNullOrEmpty(leaderboardId))
		{
			SubmitScoreInternal(scoreAndMeta, leaderboardId, success);
		}
	}

	/// <summary>
	/// On a sign-in change the board waiting for scores is loaded again.
	/// </summary>
	public void Update()
	{
		bool loggedIn = IsLoggedIn();
		if (loggedIn != m_wasLoggedIn)
		{
			m_wasLoggedIn = loggedIn;
			if (OnLoginChanged != null)
			{
				OnLoginChanged();
			}
			if (loggedIn && GetCurrentLeaderboard() != null)
			{
				GetCurrentLeaderboard().DoRefresh();
			}
		}
	}

	protected void ReconcileAchievements()
	{
		if (OnReconcileAchievements != null)
		{
			OnReconcileAchievements();
		}
	}

	/// <summary>
	/// False for a missing board, and for any board while signed out, which then fails to load.
	/// </summary>
	protected bool TestFailures(GameServicesLeaderboardInternal leaderboard)
	{
		if (leaderboard == null)
		{
			return false;
		}
		if (!IsLoggedIn())
		{
			leaderboard.SetLoadState(GameServicesLeaderboard.LoadState.FAILED, false);
			return false;
		}
		return true;
	}

	protected bool HasRequestIntervalPassed(GameServicesLeaderboard leaderboard)
	{
		float requestTime;
		return !m_requestTimes.TryGetValue(RequestKey(leaderboard), out requestTime)
			|| Time.time - requestTime > REQUEST_INTERVAL;
	}

	protected void RegisterRequest(GameServicesLeaderboardInternal leaderboard)
	{
		m_requestTimes[RequestKey(leaderboard)] = Time.time;
	}

	private static string RequestKey(GameServicesLeaderboard leaderboard)
	{
		return leaderboard.LeaderboardId + "/" + leaderboard.TimeSpan + "/" + leaderboard.CollectionType;
	}
}
