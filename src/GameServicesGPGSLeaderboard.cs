using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Google Play leaderboard view. Rows come from the score list of the last SetData call, keyed by
/// rank.
/// </summary>
public class GameServicesGPGSLeaderboard : GameServicesLeaderboardInternal
{
	private const string STRING_ERROR = "Error";
	private const string STRING_LOADING = ""; //loading

	Dictionary<int,GPScore> m_scores;

	int m_playerIndex = -1;

	public GameServicesGPGSLeaderboard ()
	{
	}

	protected override GameServicesLeaderboard.GameServicesLeaderboardRow GetRowInternal (int index)
	{
		if(m_scores != null) {
			GPScore gps;
			// Score list keys start at 1, so row 0 is looked up as key 1.
			int humanIndex = index+1; //START AT 1 for GPGS
			if( m_scores.TryGetValue(humanIndex, out gps) && gps != null) { 
				GooglePlayerTemplate templa = GooglePlayManager.instance.GetPlayerById(gps.playerId);
				if(templa != null) {
					return new GameServicesLeaderboard.GameServicesLeaderboardRow(gps.rank, templa.name, gps.score, templa.icon);
				}
				else {
					return new GameServicesLeaderboard.GameServicesLeaderboardRow(gps.rank, string.Empty, gps.score, null);
				}
			}
			else {
				// A missing key or a null entry gives a placeholder row with rank 0, score 0 and
				// "Error" as the name.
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

	internal  void SetData(GPLeaderBoard gCLeaderBoard) {
		if(gCLeaderBoard != null) {
			m_scores = gCLeaderBoard.GetScoreList(GameServicesGPGS.TranslateCollectionType(m_collectionType), GameServicesGPGS.TranslateTimeSpan(m_collectionTimeSpan));

			m_playerIndex = gCLeaderBoard.GetCurrentPlayerRank(GameServicesGPGS.TranslateTimeSpan(m_collectionTimeSpan), GameServicesGPGS.TranslateCollectionType(m_collectionType));

			// Turns the 1-based rank into a 0-based row index, so rank 3 becomes index 2.
			m_playerIndex -= 1;
			BaseSetLoaded();
		}
		else {
			// A null board clears the rows but does not change the load state.
			m_scores = null;
		}
	}
}
