/*
 * Links the game to Google Play Games, exposing login state, player details, score submission and
 * leaderboards through the GameServices base. Init subscribes handlers to GooglePlayManager and
 * GooglePlayConnection events, then starts connecting. LoadLeaderboard either fills a board
 * straight from scores GooglePlayManager already holds, or makes it the current board and requests
 * a player-centred page that OnScoreListLoaded fills later. m_currentLeaderBoard is the shared
 * state: reconnects and friend loads refresh it, and the native UI opens it when no id is given.
 * Only one board is tracked, so a newer request replaces the board waiting on a callback.
 */
using UnityEngine;
using UnionAssets.FLE;

using System;


public class GameServicesGPGS : GameServices
{
	/// <summary>
	/// Page size passed to LoadPlayerCenteredScores.
	/// </summary>
	const int SCORES_TO_LOAD = 25;

	/// <summary>
	/// Last board a load request was sent for; null until the first request, and the score and
	/// connection callbacks act on it.
	/// </summary>
	GameServicesGPGSLeaderboard m_currentLeaderBoard;
	
	public GameServicesGPGS () : base()
	{
		GameServices.s_type = GameServicesProvider.GOOGLE_PLAY;
	}
	
	protected override GameServicesLeaderboardInternal GetCurrentLeaderboard ()
	{
		return m_currentLeaderBoard;
	}
	
	public override bool IsLoggedIn() {
		// Only the connected state counts, so a connection still in progress reads as logged out.
		return GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED;
	}

	public override string Username {
		get {
			if(IsLoggedIn() == true) {
				return GooglePlayManager.instance.player.name;
			}
			else {
				return string.Empty;
			}
		}
	}

	public override string PlayerDisplayName {
		get {
			return Username;
		}
	}

	public override Texture2D GetCurrentPlayerAvatar() {
		if(IsLoggedIn() == true) {
			return GooglePlayManager.instance.player.icon;
		}

		return null;
	}

		public override string PlayerId {
			get {
				if(IsLoggedIn() == true) {
					return GooglePlayManager.instance.player.playerId;
				}
				
				return string.Empty;
			}
		}
	
	public override void Init() 
	{
		// Handlers are attached before connect() is called, so a result raised during the connect
		// call still reaches them; each call to Init adds another subscription.
		GooglePlayManager.ActionScoreRequestReceived += OnScoreListLoaded;
		GooglePlayManager.ActionSoreUpdatedd += OnScoreUpdated;
		GooglePlayManager.ActionFriendsListLoaded += OnFriendsLoaded;
		GooglePlayManager.ActionSoreSubmited += OnScoreSubmitted;

		GooglePlayConnection.ActionConnectionResultReceived += OnConnectionChanged;
		GooglePlayConnection.instance.connect();
	}

	private void OnScoreSubmitted(GP_GamesResult result) {
		if(result.isSuccess) {
		}
		else {
		}
	}

	private void OnConnectionChanged(GooglePlayConnectionResult res) {
		if(res.IsSuccess) {
			// After a successful connection the pending board reloads and achievements are
			// reconciled; a failed connection does nothing.
			if(m_currentLeaderBoard != null) {
				m_currentLeaderBoard.DoRefresh();
			}
			ReconcileAchievements();
		}
		else {
		}
	}
	
	public override void LogIn ()
	{
		if(!IsLoggedIn()) {
			GooglePlayConnection.instance.connect();
		}
	}
	
// LEADERBOARD

	public override GameServicesLeaderboard GetLeaderboard(){
		return new GameServicesGPGSLeaderboard();
	}
	
	/// <summary>
	/// Maps the Game Center enum onto Google Play's. TOTAL is cast by numeric value, and any other
	/// value logs an error and falls back to GLOBAL.
	/// </summary>
	public static GPCollectionType TranslateCollectionType(GCCollectionType colType) {
		switch(colType) {
		case GCCollectionType.GLOBAL:				return GPCollectionType.GLOBAL;
		case GCCollectionType.FRIENDS:				return GPCollectionType.FRIENDS;
		case GCCollectionType.TOTAL:				return (GPCollectionType)colType;
		default:
			Debug.LogError("Unrecognised enum "+colType);
			break;
		}
		return GPCollectionType.GLOBAL;
	}
	
	/// <summary>
	/// Same mapping for time spans; unrecognised values log an error and fall back to TODAY.
	/// </summary>
	public static GPBoardTimeSpan TranslateTimeSpan(GCBoardTimeSpan span) {
		switch(span) {
		case GCBoardTimeSpan.ALL_TIME:				return GPBoardTimeSpan.ALL_TIME;
		case GCBoardTimeSpan.WEEK:					return GPBoardTimeSpan.WEEK;
		case GCBoardTimeSpan.TODAY: 				return GPBoardTimeSpan.TODAY;
		case GCBoardTimeSpan.TOTAL:					return (GPBoardTimeSpan)span;
		default:
			Debug.LogError("Unrecognised enum "+span);
			break;
		}
		return GPBoardTimeSpan.TODAY;
	}
	
	public override bool LoadLeaderboard(GameServicesLeaderboard leaderboard) {
		// When TestFailures returns false nothing is requested and the method returns false.
		if(TestFailures(leaderboard as GameServicesLeaderboardInternal))
		{
			GameServicesGPGSLeaderboard lead = (leaderboard as GameServicesGPGSLeaderboard);
			GPLeaderBoard gpLeaderBoard = GooglePlayManager.instance.GetLeaderBoard(leaderboard.LeaderboardId);
			// The board is reset to NONE before the cache or request path sets its next state.
			lead.SetLoadState(GameServicesLeaderboard.LoadState.NONE, false);

			// Cached scores are reused only while the request interval has not passed and the
			// cache holds at least one score for this span and collection. For example, a board
			// loaded moments ago with 25 scores is filled at once, no request is sent and
			// m_currentLeaderBoard keeps its old value.
			if(!HasRequestIntervalPassed(leaderboard) && gpLeaderBoard != null) {
				int numScores = gpLeaderBoard.GetNumScores(TranslateTimeSpan(leaderboard.TimeSpan), TranslateCollectionType(leaderboard.CollectionType));
				if(numScores > 0)
				{
					lead.SetData(gpLeaderBoard);
					return true;
				}
			}

			// Only a board that goes to the network becomes current, because OnScoreListLoaded
			// writes its results into m_currentLeaderBoard.
			m_currentLeaderBoard = lead;
			m_currentLeaderBoard.SetLoadState(GameServicesLeaderboard.LoadState.LOADING, false);
			
			GooglePlayManager.instance.LoadPlayerCenteredScores(m_currentLeaderBoard.LeaderboardId, TranslateTimeSpan(m_currentLeaderBoard.TimeSpan), TranslateCollectionType(m_currentLeaderBoard.CollectionType), SCORES_TO_LOAD);
			RegisterRequest(m_currentLeaderBoard);

			return true;
		}

		return false;
	}

	protected override bool SubmitScoreInternal(int score, string boardId, bool passed){

		// The score is sent only when passed is true, yet true is returned either way.
		if(passed) {
			GooglePlayManager.instance.SubmitScoreById(boardId, score);
		}

		return true;
	}
	
	
	private void OnScoreListLoadFailed(CEvent e) {
	}

	private void OnScoreUpdated(GooglePlayResult result) {
	}
	
	private void OnScoreListLoaded(GooglePlayResult result) 
	{
		// A successful load re-reads the current board's scores from GooglePlayManager by id; a
		// failure marks it FAILED; with no current board the result is dropped.
		if(result.isSuccess) {
			if(m_currentLeaderBoard != null) {
				m_currentLeaderBoard.SetData(GooglePlayManager.instance.GetLeaderBoard(m_currentLeaderBoard.LeaderboardId));
			}
			else {
			}
		}
		else if(m_currentLeaderBoard != null) {
			m_currentLeaderBoard.SetLoadState(GameServicesLeaderboard.LoadState.FAILED, false);
		}
	}
	
	private void OnFriendsLoaded(GooglePlayResult result) 
	{
		if(result.isSuccess) {
			if(m_currentLeaderBoard != null) {
				m_currentLeaderBoard.DoRefresh();
			}
		}
		else {
		}
	}
	
	private void OnUserInfoLoaded(ISN_UserInfoLoadResult result) 
	{
		if(result.IsSucceeded) {
			if(m_currentLeaderBoard != null) {
				m_currentLeaderBoard.DoRefresh();
			}
		}
		else {
		}
	}
	
	private void OnAuth(ISN_Result result) {
		if(result.IsSucceeded) {
			if(m_currentLeaderBoard != null) {
				m_currentLeaderBoard.DoRefresh();
			}
		}
		else {
		}
	}

	public override void ShowNativeLeaderboardUI (string boardId)
	{
		// A null id opens the current board if there is one, otherwise the list of all
		// leaderboards.
		if(boardId == null) {
			if(m_currentLeaderBoard != null) {
				GooglePlayManager.instance.ShowLeaderBoardById(m_currentLeaderBoard.LeaderboardId);
			}
			else {
				GooglePlayManager.instance.ShowLeaderBoardsUI();
			}
		}
		else {
			GooglePlayManager.instance.ShowLeaderBoardById(boardId);
		}
	}
}
