/*
 * Abstract base for a game mode's controller. Subclasses supply the score, event names,
 * leaderboard id and star times, while this class runs the shared per-frame flow. UpdateMode waits
 * for the camera to settle before starting the countdown. During play it advances the ModeTiming,
 * copies the remaining time to the HUD when one is set, and once time runs out it stops the player
 * and calls TimeUp after the car has halted. Star ratings, new-best flags and the daily-event flag
 * are kept here for the UI and for SubmitScore.
 */
using UnityEngine;

public abstract class ControlBase : MonoBehaviour 
{	
	/// <summary>
	/// Format string with one placeholder, filled in GetPlayMetaData with the score or time text;
	/// when it is empty the raw text is used instead.
	/// </summary>
	[SerializeField] protected string m_everyplayScoreString;
	[SerializeField] protected string m_everyplayScoreStringFail;
	[SerializeField] protected string m_screenshotScoreStringFail = "Not Quite";
	[SerializeField] protected DriftTargetTemplate m_targetTemplateDefault;
	[SoundGroup] public string m_soundFail;
	[SoundGroup] public string m_soundSuccess;
	[SoundGroup] public string m_soundCrowdUnsure;
	[SoundGroup] public string m_soundCrowdDisappointed;
	[SoundGroup] public string m_soundCrowdCheerStrong = "crowdCheerStrong";
	[SoundGroup] public string m_soundCrowdCheerMid = "crowdCheerMid";
	[SoundGroup] public string m_soundCrowdCheerWeak = "crowdCheerWeak";
	[SerializeField] [SoundGroup] protected string m_soundTimeUp = "explosion";
	[SerializeField] [SoundGroup] protected string m_soundTimeUpTick = "bleepBleep";
	protected ModeTiming m_time = new ModeTiming();
	protected UIHud.ModeHudBase m_baseHud;
	protected DriftTarget m_currentTarget;
	protected bool m_newBest = false;
	protected bool m_newBestAcknowledged = false;
	/// <summary>
	/// Snapshot of m_currentChallengeRating taken by UpdateStarRating, so callers can compare the
	/// two to see whether the rating changed since the last snapshot.
	/// </summary>
	protected StarRating m_currentChallengeRatingPrev = StarRating.NO_STARS;
	protected StarRating m_currentChallengeRating = StarRating.NO_STARS;
	protected StarRating m_lastGameRating = StarRating.NO_STARS;
	protected int m_numRetries = 0;
	private bool m_isDailyEvent = false;

	public string ScreenshotScoreStringFail{ get { return m_screenshotScoreStringFail;} }
	public abstract string GetStarTime(StarRating rating);
	public abstract string GetCurrendLeaderboardId();

	public bool IsDailyEvent
	{
		get { return m_isDailyEvent;}
	}

	public void SetAsDailyEvent(bool daily)
	{
		m_isDailyEvent = daily;
	}

	public StarRating GetEarnedStarRating()
	{
		return m_currentChallengeRating;
	}

	public StarRating GetRatingForLastGame()
	{
		return m_lastGameRating;
	}

	public StarRating GetPrevStarRating()
	{
		return m_currentChallengeRatingPrev;
	}

	public void UpdateStarRating()
	{
		m_currentChallengeRatingPrev = m_currentChallengeRating;
	}

	public bool IsNewBest
	{
		get{ return m_newBest;}
	}

	public bool IsNewBestAcknowledged
	{
		get{ return m_newBestAcknowledged;}
	}

	public void AcknowledgeNewBest()
	{
		m_newBestAcknowledged = true;
	}

	public abstract GameMode Mode{ get;}

	public ModeTiming ModeTiming
	{
		get { return m_time; }
	}

	public virtual void Init()
	{
	}

	public virtual void ClearCurrentGame()
	{
		m_time.Cancel();
	}

	protected void ClearCheckpoints()
	{
		Singleton<EntityManager>.Instance.DespawnAllOfType("checkpoint");
	}
	
	public virtual void StartMode()
	{
		// Both new-best flags are cleared at every start, so an acknowledgement from an earlier
		// run does not carry over.
		m_newBest = false;
		m_newBestAcknowledged = false;
		m_time.StartTimer();
		DriftGame.Instance.Player.StartGoing();
	}

	public virtual void UpdateMode()
	{
		// The countdown is only started once the camera reports it has settled, and this check
		// repeats each frame until it does.
		if (DriftGame.Instance.WaitingForStart)
		{
			if (DriftGame.Instance.Camera.IsSettled())
			{
				DriftGame.Instance.StartCountdown();
			}
		}		
		else if (DriftGame.Instance.InPlay)
		{
			// Read before m_time.Update so the crowd-unsure sound plays only on the frame the time
			// first runs out, not on every later frame.
			bool timeUpBefore = m_time.IsTimeUp();
			m_time.Update();
			if (m_baseHud != null)
			{
				m_baseHud.m_uiTime.SetTime(m_time.TimeRemaining);
			}
			if (m_time.IsActive() && m_time.IsTimeUp())
			{
				if (!timeUpBefore)
				{ 
					if (DriftGame.Instance.Player.IsNearFinalCheckpoint())
					{
						SoundManager.PlaySound(m_soundCrowdUnsure);
					}

				}

				// StopGoing is called on every time-up frame, and TimeUp waits until the car has
				// actually stopped, so the result is decided only after it comes to rest.
				DriftGame.Instance.Player.StopGoing();
				if (DriftGame.Instance.Player.IsStopped())
				{
					TimeUp();
				}
			}			
		}			
	}


	// submit the score to the leaderboard
	protected void SubmitScore(EventBase currentEvent, int scoreAndMeta, bool success)
	{
		GameServices gameServices = DriftGame.Instance.GameServices;
		// With no game services object the score is not submitted at all.
		if (gameServices != null)
		{
			// Daily plays go to the daily challenge's rotating leaderboard instead of the event's
			// own, so currentEvent is only read in the non-daily branch.
			if (IsDailyEvent)
			{
				gameServices.SubmitScore(scoreAndMeta, DriftGame.Instance.DailyChallenge.GetLeaderboardId(), success);

			}
			else
			{
				gameServices.SubmitScore(scoreAndMeta, currentEvent.LeaderboardId, success);

			}
		}
	}

	protected virtual void ForceTimeUp()
	{
		TimeUp();
	}

	protected virtual void TimeUp()
	{
		if (DriftGame.Instance.Player.IsNearFinalCheckpoint())
		{
			SoundManager.PlaySound(m_soundCrowdDisappointed);
		}

		m_time.Finalise();
	}

	protected void AddTime(float time)
	{
		m_time.AddTime(time);
	}

	internal System.Collections.Generic.Dictionary<string, object> GetPlayMetaData()
	{
		System.Collections.Generic.Dictionary<string, object> playMeta = new System.Collections.Generic.Dictionary<string, object>();
		
		playMeta["eventId"] = GetCurrentEventId();
		playMeta["event"] = DriftGame.Instance.StringTable.GetValue(GetCurrentEventName());

		// A failed play reports the fail text in place of any score or time.
		if(!DriftGame.Instance.PlayFailed)
		{
			if(!string.IsNullOrEmpty(m_everyplayScoreString))
			{
				playMeta["score"] = string.Format(m_everyplayScoreString, Mode == GameMode.ENDLESS ? GetScore().ToString() : m_time.String);
			}
			else
			{
				playMeta["score"] = Mode == GameMode.ENDLESS ? GetScore().ToString() : m_time.String;
			}
		}
		else
		{
			playMeta["score"] = m_everyplayScoreStringFail;
		}
		// Endless mode reports GetScore; timed modes report the remaining time in hundredths,
		// truncated, e.g. 12.345 s remaining gives 1234.
		playMeta["scoreVal"] = Mode == GameMode.ENDLESS ? GetScore() : (int)(m_time.TimeRemaining*100.0f);
		playMeta["starsVal"] = GetRatingForLastGame();		
		playMeta["car"] = DriftGame.Instance.StringTable.GetValue(DriftGame.Instance.Player.CarDefinition.DisplayName);
		playMeta["carId"] = DriftGame.Instance.Player.CarDefinition.Id;
		return playMeta;
	}

	public abstract int GetScore();
	public abstract string GetCurrentEventName();
	public abstract string GetCurrentEventId();
	public abstract void SetupForStart();
	public abstract void OnCheckpointTriggered(DriftTarget checkpoint);
}
