/*
 * Links the game to Game Center in the same way the Google Play service does, with the same
 * cache-or-request leaderboard flow and a single current board. Init subscribes handlers to
 * GameCenterManager events and then initialises it. Logging in opens the Game Center account page
 * instead of connecting in-app. A load requests ranks 1 to 100, and the result is applied only
 * when its leaderboard id matches the current board.
 */
using UnityEngine;
using UnionAssets.FLE;

public class GameServicesIOS : GameServices
{
	GameServicesIOSLeaderboard m_currentLeaderBoard;
	
	public GameServicesIOS () : base()
	{
		GameServices.s_type = GameServicesProvider.GAME_CENTER;
	}
	
	protected override GameServicesLeaderboardInternal GetCurrentLeaderboard ()
	{
		return m_currentLeaderBoard;
	}
	
	public override bool IsLoggedIn() {
		// Logged-in state comes only from GameCenterManager's player-authenticated flag.
		return GameCenterManager.IsPlayerAuthed;
	}

	public override string Username {
		get {
			if(IsLoggedIn() == true) {
				return GameCenterManager.player.alias;
			}
			else {
				return string.Empty;
			}
		}
	}

	public override string PlayerDisplayName {
		get {
			if(IsLoggedIn() == true) {
				return GameCenterManager.player.displayName;
			}
			else {
				return string.Empty;
			}
		}
	}

	public override Texture2D GetCurrentPlayerAvatar() {
		if(IsLoggedIn() == true) {
			return GameCenterManager.player.avatar;
		}

		return null;
	}

	public override string PlayerId {
		get {
			if(IsLoggedIn() == true) {
				return GameCenterManager.player.playerId;
			}
			
			return string.Empty;
		}
	}
	
	public override void Init() 
	{
		// Handlers are attached before init() so an auth result raised during it is still handled;
		// each call to Init subscribes again.
		GameCenterManager.OnAuthFinished += OnAuth;
		GameCenterManager.OnScoresListLoaded += OnScoreListLoaded;
		GameCenterManager.OnFriendsListLoaded += OnFriendsLoaded;
		GameCenterManager.OnUserInfoLoaded += OnUserInfoLoaded;
		GameCenterManager.OnScoreSubmited += OnScoreSubmited;
		GameCenterManager.init();
	}

	public void OnScoreSubmited(ISN_Result res, string info) {
		if(res.IsSucceeded) {
			Debug.Log("OnScoreSubmited Success: " + info);
		}
		else {
			Debug.Log("OnScoreSubmited Fail: " + info);
		}
	}
	
	public override void LogIn ()
	{
		
		// Does nothing when already logged in; otherwise it hands off to the Game Center account
		// page by URL.
		if(!IsLoggedIn()) {
			NativeUtils.OpenUrl("gamecenter://me/account", null);
		}
	}
	
	// LEADERBOARD

	
		public override GameServicesLeaderboard GetLeaderboard(){
			return new GameServicesIOSLeaderboard();
		}
	
	public override bool LoadLeaderboard(GameServicesLeaderboard leaderboard) {
		if(TestFailures(leaderboard as GameServicesLeaderboardInternal))
		{
			GameServicesIOSLeaderboard lead = (leaderboard as GameServicesIOSLeaderboard);
			GCLeaderBoard gCLeaderBoard = GameCenterManager.GetLeaderBoard(leaderboard.LeaderboardId);
			lead.SetLoadState(GameServicesLeaderboard.LoadState.NONE, false);

			// Cached scores are used only inside the request interval and only when at least one
			// score exists for this span and collection; otherwise a fresh load follows.
			if(!HasRequestIntervalPassed(leaderboard) && gCLeaderBoard != null) {
				int numScores = gCLeaderBoard.GetNumScores(leaderboard.TimeSpan, leaderboard.CollectionType);
				if(numScores > 0)
				{
					lead.SetData(gCLeaderBoard);
					return true;
				}
			}

			m_currentLeaderBoard = lead;
			m_currentLeaderBoard.SetLoadState(GameServicesLeaderboard.LoadState.LOADING, false);
			
			// Loads ranks 1 through 100, which GameServicesIOSLeaderboard reads as row 0 onward.
			GameCenterManager.loadScore(m_currentLeaderBoard.LeaderboardId, 1, 100, m_currentLeaderBoard.TimeSpan, m_currentLeaderBoard.CollectionType);
			RegisterRequest(m_currentLeaderBoard);
			
			return true;
		}
		
		return false;
	}
	
	protected override bool SubmitScoreInternal(int score, string boardId, bool passed){

		if(passed) {
			GameCenterManager.reportScore(score, boardId);
		}

		return true;
	}

	private void OnScoreListLoadFailed(CEvent e) {
	}
	
	private void OnScoreListLoaded(ISN_Result result, string lbId) 
	{
		if(result.IsSucceeded) {
			// Results for another leaderboard id are ignored, so only the board last requested is
			// filled.
			if(lbId != null && lbId == m_currentLeaderBoard.LeaderboardId) {
				m_currentLeaderBoard.SetData(GameCenterManager.GetLeaderBoard(m_currentLeaderBoard.LeaderboardId));
			}
			else {
			}
		}
		else {
			// Any failed load marks the current board FAILED, whichever board the failure was for.
			m_currentLeaderBoard.SetLoadState(GameServicesLeaderboard.LoadState.FAILED, false);
		}
	}
	
	private void OnFriendsLoaded(ISN_Result result) 
	{
		if(result.IsSucceeded) {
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
		// A null id opens the current board if there is one, otherwise the full leaderboard list.
		if(boardId == null) {
			if(m_currentLeaderBoard != null) {
				GameCenterManager.showLeaderBoard(m_currentLeaderBoard.LeaderboardId);
			}
			else {
				GameCenterManager.showLeaderBoards();
			}
		}
		else {
			GameCenterManager.showLeaderBoard(boardId);
		}
	}
}
