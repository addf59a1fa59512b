/*
 * Base for game events that turns a score into a star rating and reads the saved high score, keyed
 * by the object's name.
 */
using UnityEngine;
using AssemblyCSharp;

public abstract class EventBase : ItemBase
{
	[SerializeField]
	string m_GPGSLeaderboardId;

		public abstract GameMode GetMode();

		public abstract StarRating GetStarRating(int score);

		public string LeaderboardId {
				get {
						// Google Play uses the serialized id; any other provider uses the object's
						// name as the leaderboard id.
						if (GameServices.Provider == GameServices.GameServicesProvider.GOOGLE_PLAY) {
								return m_GPGSLeaderboardId;
						} else {
								return name;
						}
				}
		}

	public StarRating GetSavedStarRating () {
		return GetStarRating (GameSave.GetHighScore (Id));
	}

	public int GetSavedScore () {
		return GameSave.GetHighScore (name);
	}

	
}
