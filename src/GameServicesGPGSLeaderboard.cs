using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Google Play leaderboard view. Rows come from the score list of the last SetData call, keyed by
/// rank from the first rank loaded.
/// </summary>
public class GameServicesGPGSLeaderboard : GameServicesLeaderboardInternal
{
	private const string STRING_ERROR = "Error";
	private const string STRING_LOADING = ""; //loading

	Dictionary<int,GPScore> m_scores;

	int m_playerIndex = -1;
	int m_firstRank = 1;

	public GameServicesGPGSLeaderboard ()
	{
	}

	protected override GameServicesLeaderboard.GameServicesLeaderboardRow GetRowInternal (int index)
	{
		if(m_scores != null) {
			GPScore gps;
			// Score list keys are ranks, so row 0 is looked up as the first loaded rank.
			int humanIndex = index+m_firstRank;
			if( m_scores.TryGetValue(humanIndex, out gps) && gps != null) { 
				GooglePlayerTemplate player = GooglePlayManager.instance.GetPlayerById(gps.playerId);
				if(player != null) {
					return new GameServicesLeaderboard.GameServicesLeaderboardRow(gps.rank, player.name, gps.score, player.icon);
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

	internal  void SetData(GPLeaderBoard gpLeaderBoard) {
		if(gpLeaderBoard != null) {
			m_scores = gpLeaderBoard.GetScoreList(GameServicesGPGS.TranslateCollectionType(m_collectionType), GameServicesGPGS.TranslateTimeSpan(m_collectionTimeSpan));

			m_playerIndex = gpLeaderBoard.GetCurrentPlayerRank(GameServicesGPGS.TranslateTimeSpan(m_collectionTimeSpan), GameServicesGPGS.TranslateCollectionType(m_collectionType));

			// The list is centred on the player, so its lowest rank is row 0: with ranks 30 to 54,
			// rank 42 becomes index 12.
			m_firstRank = m_scores.Count > 0 ? m_scores.Keys.Min() : 1;
			m_playerIndex -= m_firstRank;
			BaseSetLoaded();
		}
		else {
			// A null board clears the rows but does not change the load state.
			m_scores = null;
		}
	}
}
