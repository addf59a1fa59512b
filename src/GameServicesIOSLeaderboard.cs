/*
 * Game Center leaderboard view built on a score dictionary keyed by rank. Row index i reads rank i
 * + 1, and the player's index is their rank minus one, so both count from the top of the board.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameServicesIOSLeaderboard : GameServicesLeaderboardInternal
{
	private const string STRING_ERROR = "Error";
	private const string STRING_LOADING = ""; //loading
	
	/// <summary>
	/// Keyed by rank; null until SetData receives a board.
	/// </summary>
	Dictionary<int,GCScore> m_scores;
	
	/// <summary>
	/// Stays -1 until SetData sets it from the player's rank.
	/// </summary>
	int m_playerIndex = -1;
	
	public GameServicesIOSLeaderboard ()
	{
	}
	
	protected override GameServicesLeaderboard.GameServicesLeaderboardRow GetRowInternal (int index)
	{
		if(m_scores != null) {
			GCScore gcs;
			// For example, row 4 looks up rank 5.
			int humanIndex = index+1; //START AT 1
			if( m_scores.TryGetValue(humanIndex, out gcs) && gcs != null) { 
				GameCenterPlayerTemplate player = GameCenterManager.GetPlayerById(gcs.playerId);
				if(player != null) {
					return new GameServicesLeaderboard.GameServicesLeaderboardRow(gcs.rank, player.displayName, gcs.GetLongScore(), player.avatar);
				}
				else {
					return new GameServicesLeaderboard.GameServicesLeaderboardRow(gcs.rank, string.Empty, gcs.GetLongScore(), null);
					
				}
			}
			else {
				// A missing rank returns an Error row with rank and score 0 rather than throwing.
				return new GameServicesLeaderboard.GameServicesLeaderboardRow(0, STRING_ERROR, 0, null);
			}
		}
		else {
			return new GameServicesLeaderboard.GameServicesLeaderboardRow(0, STRING_ERROR, 0, null);
		}
	}

	protected override int GetNumRowsInternal () 	
	{
		if(m_scores != null) {
			// This is the count of loaded entries, so if the ranks have gaps, some rows below this
			// count return Error rows.
			return m_scores.Count;
		}
		else {
			return 0;
		}
	}

	protected override int GetPlayerIndexInternal () 
	{
		return m_playerIndex;
	}
	
	internal  void SetData(GCLeaderBoard gCLeaderBoard) {
		if(gCLeaderBoard != null) {
			m_scores = gCLeaderBoard.GetScoreList(m_collectionType, m_collectionTimeSpan);

			m_playerIndex = gCLeaderBoard.GetCurrentPlayerRank(m_collectionTimeSpan, m_collectionType);
			// Rank 7 becomes index 6, in line with the row lookup.
			m_playerIndex -= 1;
			BaseSetLoaded();
		}
		else {
			// A null board clears the scores but leaves the player index and load state unchanged.
			m_scores = null;
		}
	}
}
