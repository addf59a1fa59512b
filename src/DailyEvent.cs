/*
 * Tracks the daily event schedule fetched from a server and exposes it to the rest of the game.
 * Each frame EventServerUpdate advances its own clock, switching to the next event locally when
 * the rollover time passes, and reports when its data is missing, stale, or past a random delay
 * after rollover. DailyEvent then posts a form to a provider-specific URL, retries with
 * exponential backoff on failure, and feeds the JSON reply to EventServerUpdate and the news
 * store. Server data and play counts are saved through GameSave, and OnChallengeChanged fires when
 * the sequence changes or the event becomes invalid.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using HeavyDutyInspector;

/// <summary>
/// Holds one schedule entry as a positional JSON array; the KEY_ constants are array indices, and
/// KEY_TOTAL is the minimum length accepted.
/// </summary>
internal class EventServerUpdate
{
	private const int KEY_SEQ = 0;
	private const int KEY_CURRENT_CHAL = 1;
	private const int KEY_NEXT_CHAL = 2;
	private const int KEY_ROLLOVER = 3;
	private const int KEY_INTERVAL = 4;
	private const int KEY_PROTOCOL_VERSION = 5;
	private const int KEY_TOTAL = 6;

	/// <summary>
	/// Fraction of the interval used twice: as the grace period after rollover during which data
	/// still counts as valid, and as the upper bound of the random delay before a post-rollover
	/// refresh.
	/// </summary>
	private const float SERVER_UPDATE_TIME_RANGE = 0.1f;

	private string m_currentEvent;
	private string m_nextEvent;
	private int m_rolloverTime;
	private int m_seq;	
	
	private int m_timeTillUpdate;
	private int m_intervalLength;
	
	private JSONObject m_jsonData;
	private int m_numPlays;

	public EventServerUpdate()
	{
		m_timeTillUpdate = 0;
		// -1 marks that no data has been read yet; IsValid rejects negative sequence numbers.
		m_seq = -1;
	}

	public int NumPlays
	{
		get {return m_numPlays;}
	}

	public void IncNumPlays()
	{
		m_numPlays++;
		GameSave.SaveDailyEventPlays(m_numPlays);
	}

	public int Seq
	{
		get {return m_seq;}
	}

	public string CurrentEvent
	{
		get {return m_currentEvent;}
	}

	public string NextEvent
	{
		get {return m_nextEvent;}
	}

	public bool HasRolledOver()
	{
		return string.IsNullOrEmpty(m_nextEvent);
	}

	public void UpdateFromServer(JSONObject eventData)
	{
		if (eventData != null)
		{														
			if (eventData.list != null && eventData.list.Count >= KEY_TOTAL)
			{
				m_jsonData = eventData;												
				UpdateFromJson(m_jsonData, true);
				// Replaces the server's relative seconds-until-rollover with the absolute time
				// computed in UpdateFromJson, so the saved copy can be reloaded later with
				// fromServer false.
				m_jsonData[KEY_ROLLOVER].n = m_rolloverTime;
				GameSave.SaveDailyEventUpdate(m_jsonData.ToString());
				if(string.IsNullOrEmpty(m_jsonData[KEY_CURRENT_CHAL].str) || string.IsNullOrEmpty(m_jsonData[KEY_NEXT_CHAL].str))
				{
					Debug.LogError("Server Update has invalid data");
				}
			}
			else
			{				
				Debug.LogError("Server Update has invalid data");
			}
			
		}
	}

	private void UpdateFromJson(JSONObject json, bool fromServer)
	{
		m_currentEvent = json[KEY_CURRENT_CHAL].str;
		m_nextEvent = json[KEY_NEXT_CHAL].str;
		m_seq = (int) json[KEY_SEQ].n;
		m_intervalLength = (int) json[KEY_INTERVAL].n;

		if (fromServer)
		{
			// The server sends a countdown that is turned into an absolute epoch second, e.g. 3600
			// received at epoch 1000000 gives 1003600.
			int secondsUntilRollover = (int) json[KEY_ROLLOVER].n;
			m_rolloverTime = (int) Utils.GetSecondsSinceEpoch() + secondsUntilRollover;									
		}
		else
		{
			m_rolloverTime = (int) json[KEY_ROLLOVER].n;
		}
	}

	public void UpdateTimers()
	{
		// Rolls over at most once per server update: after Rollover clears m_nextEvent,
		// HasRolledOver stays true until new data arrives.
		if (!HasRolledOver() && IsValid())
		{
			int timeTillRollover = GetSecondsToRollover();
			
			if (timeTillRollover < 0 && m_jsonData != null)
			{			
				// rollover
				Rollover();			
			}			
		}	
	}

	// we ticked into next slot! Save this update to file
	private void Rollover()
	{		
		// The next event becomes current and the sequence is bumped locally, which DailyEvent
		// detects as an event change without waiting for the server.
		m_currentEvent = m_nextEvent;
		m_nextEvent = null;
		m_seq++;
		if (m_jsonData != null)
		{
			m_jsonData[KEY_CURRENT_CHAL].str = m_currentEvent;
			m_jsonData[KEY_NEXT_CHAL].str = string.Empty;
			m_jsonData[KEY_SEQ].n = m_seq;
			GameSave.SaveDailyEventUpdate(m_jsonData.ToString());

			// The play count resets so the first successful play of the new event can earn a star.
			m_numPlays = 0;
			GameSave.SaveDailyEventPlays(0);
		}
		else
		{
			Debug.LogError("EventServerUpdate:Rollover json is null");
		}
		// Random delay of up to a tenth of the interval before WantsUpdate asks for fresh data, so
		// clients spread their requests; e.g. an 86400 s interval gives 0 to 8640 s.
		m_timeTillUpdate = (int) (m_intervalLength * UnityEngine.Random.Range(0.0f, SERVER_UPDATE_TIME_RANGE));
	}

	public bool IsValid()
	{
		int timeTillRollover = GetSecondsToRollover();
		// Valid while a current event and sequence exist and the rollover lies between a tenth of
		// an interval in the past and one interval ahead; with 86400 s that is above -8640 and
		// below 86400 seconds.
		return !string.IsNullOrEmpty(m_currentEvent) && m_seq >= 0 && timeTillRollover > -(SERVER_UPDATE_TIME_RANGE * m_intervalLength) && timeTillRollover < m_intervalLength;
	}

	public bool WantsUpdate()
	{
		int timeTillRollover = GetSecondsToRollover();
		// A refresh is wanted when data is invalid, when the random post-rollover delay has
		// passed, or when the rollover is more than one interval away.
		return !IsValid() || timeTillRollover < -m_timeTillUpdate || timeTillRollover > m_intervalLength;
	}

	private int GetSecondsToRollover()
	{		
		int currentTime = (int) Utils.GetSecondsSinceEpoch();
		return m_rolloverTime - currentTime;
	}

	public int GetDisplaySecondsRemaining()
	{
		// if rollover hasnt happened get time left on current event
		if (!HasRolledOver())
		{
			return GetSecondsToRollover();
		}

		// else get remaining on current event plus length of next event
		return m_intervalLength + GetSecondsToRollover();
	}

	public void Load()
	{
		m_numPlays = GameSave.LoadDailyEventPlays();

		string eventString = GameSave.LoadDailyEventUpdate();
		if (eventString != null)
		{
		 	m_jsonData = new JSONObject(eventString, false);	
		 	if (m_jsonData.list != null && m_jsonData.list.Count >= KEY_TOTAL)
		 	{
		 		// Saved data already holds an absolute rollover time, hence fromServer false.
		 		UpdateFromJson(m_jsonData, false);
		 	}
		}

		// if we reached the end of save data without parsing
		// invalidate play count
		if (!IsValid())
		{
			m_numPlays = 0;
		}
	}

	internal int GetProtocolVersion ()
	{
		if (m_jsonData != null && m_jsonData.list != null && m_jsonData.list.Count >= KEY_TOTAL)
		{
			return (int)m_jsonData[KEY_PROTOCOL_VERSION].n;
		}
		// -1 signals that no complete data is loaded.
		return -1;
	}
}


/// <summary>
/// Unity component that owns the EventServerUpdate, drives server requests from Update and answers
/// the game's questions about the current daily event, its leaderboard, stars and status.
/// </summary>
public class DailyEvent : MonoBehaviour 
{
	public delegate void DailyChallengeEvent();
	#region private const

	private const float TOTAL_SECONDS_IN_DAY = 86400;
	private const int SUBMIT_THRESHOLD_SECONDS = 60;
	private const float FIVE_MINS = 300.0f;
	private const string DATAFIELD_PASSWORD = "password";
	private const float REQUEST_RETRY_TIME = 30.0f;
	private const string JSON_KEY_DAILY_EVENT = "event";
	private const string JSON_KEY_NEWS = "news";
	#endregion

	#region serialized data
	
	[SerializeField] private string m_eventServerUrl;
	[SerializeField] private string m_eventServerUrlGPGS;
	[SerializeField] private string m_eventServerUrlAmazon;
	[SerializeField] private string m_eventTestServerUrl;
	[SerializeField] private string m_eventServerPassword;	
	[SerializeField] private bool m_debugServer;

	[SerializeField] [ReorderableList(false, false)] private List<LeaderboardId> m_leaderboardIdsTimed;
	[SerializeField] [ReorderableList(false, false)] private List<LeaderboardId> m_leaderboardIdsScore;

	#endregion

	#region runtime members
	
	[System.Serializable] private class LeaderboardId
	{
		[SerializeField] private string m_leaderboardId;
		[SerializeField] private string m_leaderboardIdGooglePlay;

		public string Id
		{
			get
			{
				if (GameServices.Provider == GameServices.GameServicesProvider.GOOGLE_PLAY)
				{
					return m_leaderboardIdGooglePlay;
				}
				return m_leaderboardId;
			}
		}
	}

	private EventServerUpdate m_serverUpdate = new EventServerUpdate();
	private TimerString m_timeLeftString = new TimerString();
	
	/// <summary>
	/// Restored to REQUEST_RETRY_TIME after a valid reply and doubled after each failed or invalid
	/// one.
	/// </summary>
	private float m_requestRetryInterval = REQUEST_RETRY_TIME; // we set it to 30 seconds, and exponential backoff	
	private WWW m_serverReq;	
	private	EventBase m_currentEvent;
	/// <summary>
	/// -1 means no event has been announced; compared with the server sequence in Update to detect
	/// changes.
	/// </summary>
	private int m_currentSeq;	
	[SerializeField] private NewsUpdate m_news;
	private float m_requestRetryTimer;
	private bool m_gotStarInLastPlay = false;
	private int m_numStars;
	#endregion

	#region public accessors

	public event DailyChallengeEvent OnChallengeChanged;


	public bool GotStarInLastPlay
	{
		get { return m_gotStarInLastPlay;}
	}
	
	public bool HasPlayedCurrentDaily
	{
		get{return m_serverUpdate.NumPlays > 0;}
	}
	
	public void ClearGotStarInLastPlay ()
	{
		m_gotStarInLastPlay = false;
	}

	internal NewsUpdate News
	{
		get
		{
			return m_news;
		}
	}
	#endregion


	#region public interface

	public int GetStarsEarned()
	{
		return m_numStars;
	}
	
	public string GetTimeTillNextString()
	{		
		return m_timeLeftString.ToString();
	}
		
	public void Init()
	{
		m_numStars = GameSave.GetDailyEventStars();
		DriftGame.Instance.GameServices.OnLoginChanged += GameServices_OnLoginChanged;
		m_timeLeftString.SetAccuracy(TimerString.Accuracy.SECONDS);
		InitChallenges();
		m_currentSeq = -1;
		m_news.Load();
		m_serverUpdate.Load();
		// Runs one poll straight away so state loaded from save is reported before the first
		// frame.
		Update();
	}

	private void GameServices_OnLoginChanged()
	{
		if (OnChallengeChanged != null)
		{
			OnChallengeChanged.Invoke();
		}
	}

	public bool HasValidEvent()
	{
		return m_serverUpdate.IsValid();
	}

	private void InitChallenges()
	{
	}
	
	#endregion

	#region private functionality

	private void Update()
	{		
		m_serverUpdate.UpdateTimers();
	
		// do we need to get updates?
		if (m_serverUpdate.WantsUpdate())
		{			
			// request data from server
			if (m_serverReq == null)
			{
				// The retry timer only counts down while no request is in flight; it starts at
				// zero, so the first request goes out on the first eligible frame.
				m_requestRetryTimer -= Time.deltaTime;
				if (Application.internetReachability !=  NetworkReachability.NotReachable && m_requestRetryTimer <= 0.0f)
				{					
					RequestServerUpdate();	
				}
			}

			// check if server request is done
			else
			{
				if (m_serverReq.isDone)
				{
					OnServerUpdate();
				}			
			}
		}
				
		// Refreshed every frame; shows zero while the event data is invalid.
		m_timeLeftString.SetTime(GetSecondsRemaining());


		// report when event changes
		if(m_serverUpdate.IsValid())
		{
			// A new sequence, from the server or from a local rollover, looks up the event by name
			// and notifies listeners once.
			if (m_currentSeq != m_serverUpdate.Seq)
			{
				m_currentSeq = m_serverUpdate.Seq;
				m_currentEvent = GetEventByName(m_serverUpdate.CurrentEvent);
				if (OnChallengeChanged != null)
				{
					OnChallengeChanged.Invoke();
				}
			}
		}
		else
		{
			if (m_currentSeq >= 0)
			{
				// Resetting to -1 makes a later valid update announce itself even if it carries
				// the same sequence as before.
				m_currentSeq = -1;
				if (OnChallengeChanged != null)
				{
					OnChallengeChanged.Invoke();
				}
			}
		}
	}

	private EventBase GetEventByName(string name)
	{
		// Endless events are searched first, then challenges; the result can still be null if
		// neither list knows the name.
		EndlessInfo endless = DriftGame.Instance.GetEndlessControlData().FindEndlessByName(name);
		if(endless != null)
		{
			return endless;
		}
		else
		{
			return DriftGame.Instance.GetChallengeControlData().FindChallengeByName(name);
		}
		
	}

	private void OnServerUpdate()
	{
		if (m_debugServer)
		{
			Debug.Log("DailyEvent: OnServerUpdate: " + m_serverReq.text);
		}

		bool failed = false;
		if(!string.IsNullOrEmpty(m_serverReq.error))
		{
			Debug.LogError("DailyEvent: OnServerUpdate: " + m_serverReq.error);
			failed = true;
		}
		else
		{
			JSONObject data = new JSONObject(m_serverReq.text, false);		
			if (data && data.list != null)
			{
				// The event entry may be absent; UpdateFromServer ignores a null argument.
				m_serverUpdate.UpdateFromServer(data[JSON_KEY_DAILY_EVENT]);
				JSONObject newsData = data[JSON_KEY_NEWS];
				if (newsData != null)
				{
					m_news.Update(newsData);
				}
			}
		}

		// if its a valid event, retry quicker after rollover
		if(!failed && HasValidEvent())
		{		
			m_requestRetryInterval = REQUEST_RETRY_TIME;
		}
		// else exp backoff
		else
		{					
			// On failure the wait becomes the current interval, which then doubles: 30 s, then 60
			// s, then 120 s for repeated failures.
			m_requestRetryTimer = m_requestRetryInterval;
			m_requestRetryInterval *= 2.0f;			
		}

		// Cleared last so a new request can start once the retry timer allows it.
		m_serverReq = null;		
	}
			
	private void RequestServerUpdate()
	{		
		WWWForm form = new WWWForm();
		form.AddField(DATAFIELD_PASSWORD, m_eventServerPassword);

		// The request URL depends on the active game services provider, with m_eventServerUrl as
		// the default.
		if (GameServices.Provider == GameServices.GameServicesProvider.GOOGLE_PLAY)
		{
			m_serverReq = new WWW(m_eventServerUrlGPGS,form);
		}
		else if (GameServices.Provider == GameServices.GameServicesProvider.GAME_CIRCLE)
		{
			m_serverReq = new WWW(m_eventServerUrlAmazon,form);
		}
		else
		{
			m_serverReq = new WWW(m_eventServerUrl,form);
		}		
	}

	public bool IsUpdateRequired()
	{
		// A server protocol number above the game's version means this build cannot use the event
		// data; with no data the number is -1.
		return m_serverUpdate.GetProtocolVersion() > DriftGame.Instance.Version;
	}

	public int GetSecondsRemaining()
	{
		if (m_serverUpdate.IsValid())
		{
			return m_serverUpdate.GetDisplaySecondsRemaining();
		}		
		return 0;
	}

	public bool CanSubmit()
	{
		int seconds = GetSecondsRemaining();
		// Scores are only accepted with more than 60 seconds left: 61 s passes, 60 s does not.
		return seconds > SUBMIT_THRESHOLD_SECONDS;
	}
	
	public EventBase GetDailyEvent()
	{
		if (m_serverUpdate.IsValid())
		{
			return m_currentEvent;
		}
		return null;
	}

	public string GetNextEventName()
	{
		if (m_serverUpdate.IsValid())
		{
			return m_serverUpdate.NextEvent;
		}
		return string.Empty;
	}

	internal void StartEvent()
	{
		if (m_currentEvent)
		{
			m_gotStarInLastPlay = false;
			DriftGame.Instance.StartDailyEvent(m_currentEvent);		
		}
	}


	internal string GetLeaderboardId()
	{
			
		if (HasValidEvent() && m_currentEvent != null)
		{
			if (m_currentEvent.GetMode() == GameMode.CHALLENGE && m_leaderboardIdsTimed.Count > 0)
			{
				// The sequence picks a leaderboard in rotation, e.g. sequence 7 with three ids
				// uses index 1; timed and score lists rotate independently.
				return m_leaderboardIdsTimed[m_serverUpdate.Seq % m_leaderboardIdsTimed.Count].Id;	
			}
			else if (m_currentEvent.GetMode() == GameMode.ENDLESS && m_leaderboardIdsScore.Count > 0)
			{
				return m_leaderboardIdsScore[m_serverUpdate.Seq % m_leaderboardIdsScore.Count].Id;	
			}
			else
			{
				Debug.Log("Daily LB error, Unknown Mode. Or leaderboard Ids not set");
			}
		}
		return null;
	}

	internal void RegisterSuccessfulPlay()
	{
		// record if this is the first play of this daily event with a star
		if (m_serverUpdate.NumPlays == 0)
		{
			m_numStars++;
			GameSave.SaveDailyEventStars(m_numStars);
			DriftGame.Instance.OnStarEarned();
			DriftGame.Instance.ItemManager.Unlocks.ReportGrind(UnlockConditionGrindey.GrindType.DAILY_EVENT,1.0f,false);
			DriftGame.Instance.ItemManager.Unlocks.ReportStar(null, StarRating.NO_STARS);
			m_gotStarInLastPlay = true;
			// The notification permission request is made at most once, recorded as a tutorial
			// event, and only when the notification controller exists.
			if(!GameSave.IsTutorialEventRegistered("notificationRequest"))
			{
				if(IOSNotificationController.instance != null)
				{
					GameSave.RegisterTutorialEvent("notificationRequest");
					IOSNotificationController.instance.RequestNotificationPermitions();
				}

			}
		} 
		
		// Counted on every successful play, so only the first one per event adds a star; Rollover
		// resets the count.
		m_serverUpdate.IncNumPlays();
	}

	internal int GetNumPlays()
	{
		return m_serverUpdate.NumPlays;
	}
	#endregion
	internal bool IsDailyEvent(EventBase currentEvent)
	{
		// An event counts as the daily one only if its Id matches the current daily event, the
		// status is OK and more than 60 seconds remain.
		if (currentEvent.NotNull() 
			&& m_currentEvent.NotNull()
			&& currentEvent.Id == m_currentEvent.Id 
			&& GetEventStatus() == EventStatus.OK
			&& CanSubmit())
			return true;

		return false;
	}

	#region public subclasses
	public enum EventStatus
	{
		OK,
		NOT_CONNECTED,
		UPDATE_REQUIRED,
		ERROR
	}
	#endregion

	internal int GetDailyStars ()
	{
		return m_numStars;
	}
	
	public bool IsDailyEventAvailable()
	{
		return GetEventStatus() == EventStatus.OK;
	}

	internal EventStatus GetEventStatus()
	{
		// Checked in order: connectivity and login, then protocol version, then whether valid data
		// resolved to a known event.
		if (Application.internetReachability == NetworkReachability.NotReachable ||
			!DriftGame.Instance.GameServices.IsLoggedIn())
		{
			return EventStatus.NOT_CONNECTED;
		}
		else if (IsUpdateRequired () )
		{
			return EventStatus.UPDATE_REQUIRED;
		}
		else if (!(m_serverUpdate.IsValid () && m_currentEvent != null) )
		{
			return EventStatus.ERROR;
		}
		return EventStatus.OK;
	}
	
}
