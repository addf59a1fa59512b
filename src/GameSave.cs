using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The game's save, on PlayerPrefs. Keys get a prefix per kind of value, so ids of different kinds
/// never collide.
/// </summary>
public static class GameSave
{
	private const string KEY_CAR = "car";
	private const string KEY_CAR_COLOUR = "carColour";
	private const string KEY_HIGH_SCORE = "highScore.";
	private const string KEY_HIGH_SCORE_META = "highScoreMeta.";
	private const string KEY_PERCENT_COMPLETE = "challengePercentComplete";
	private const string KEY_GROUP_PROGRESSION = "groupProgression.";
	private const string KEY_GROUP_LAST_PLAYED = "groupLastPlayed.";
	private const string KEY_AREA_LAST_GROUP = "areaLastGroup.";
	private const string KEY_NEWS = "news";
	private const string KEY_NEWS_SEQ = "newsSeq";
	private const string KEY_DAILY_PLAYS = "dailyPlays";
	private const string KEY_DAILY_UPDATE = "dailyUpdate";
	private const string KEY_DAILY_STARS = "dailyStars";
	private const string KEY_TUTORIAL = "tutorial.";
	private const string KEY_ACK_UNLOCKS = "ackUnlocks";
	private const string KEY_ACK_POINTS = "ackPoints";
	private const string KEY_UNLOCK = "unlock.";
	private const string KEY_DEV_DATA = "devData";

	public static void LoadCarSelection(ref int carIndex, ref int colourIndex)
	{
		carIndex = PlayerPrefs.GetInt(KEY_CAR, carIndex);
		colourIndex = PlayerPrefs.GetInt(KEY_CAR_COLOUR, colourIndex);
	}

	public static void SaveCarSelection(int carIndex, int colourIndex)
	{
		PlayerPrefs.SetInt(KEY_CAR, carIndex);
		PlayerPrefs.SetInt(KEY_CAR_COLOUR, colourIndex);
	}

	/// <summary>
	/// The plain score is kept under the id, for star ratings, and the score with car meta beside
	/// it. Only a score above the stored one is saved, so an unplayed id (0) needs more than 0.
	/// </summary>
	public static bool UpdateHighScore(int score, int scoreWithMeta, string id, ref bool newBest)
	{
		newBest = score > GetHighScore(id);
		if (newBest)
		{
			PlayerPrefs.SetInt(KEY_HIGH_SCORE + id, score);
			PlayerPrefs.SetInt(KEY_HIGH_SCORE_META + id, scoreWithMeta);
		}
		return newBest;
	}

	public static int GetHighScore(string id)
	{
		return PlayerPrefs.GetInt(KEY_HIGH_SCORE + id);
	}

	public static void SetChallengePecentComplete(int percent)
	{
		PlayerPrefs.SetInt(KEY_PERCENT_COMPLETE, percent);
	}

	public static int GetChallengeGroupProgression(string groupName)
	{
		return PlayerPrefs.GetInt(KEY_GROUP_PROGRESSION + groupName);
	}

	public static void SetChallengeGroupProgression(string groupName, int progression)
	{
		PlayerPrefs.SetInt(KEY_GROUP_PROGRESSION + groupName, progression);
	}

	public static int GetChallengeGroupLastPlayed(string groupName)
	{
		return PlayerPrefs.GetInt(KEY_GROUP_LAST_PLAYED + groupName);
	}

	public static void SetChallengeGroupLastPlayed(string groupName, int index)
	{
		PlayerPrefs.SetInt(KEY_GROUP_LAST_PLAYED + groupName, index);
	}

	public static int GetLastPlayedChallengeGroup(string areaId)
	{
		return PlayerPrefs.GetInt(KEY_AREA_LAST_GROUP + areaId);
	}

	public static void SetLastPlayedChallengeGroup(string areaId, int group)
	{
		PlayerPrefs.SetInt(KEY_AREA_LAST_GROUP + areaId, group);
	}

	/// <summary>
	/// Written as raw RGBA bytes to a file named after the map in the persistent data folder.
	/// </summary>
	public static void SaveSkids(Texture2D tex, string name)
	{
		Color32[] pixels = tex.GetPixels32();
		byte[] bytes = new byte[pixels.Length * 4];
		for (int i = 0; i < pixels.Length; ++i)
		{
			bytes[i * 4] = pixels[i].r;
			bytes[i * 4 + 1] = pixels[i].g;
			bytes[i * 4 + 2] = pixels[i].b;
			bytes[i * 4 + 3] = pixels[i].a;
		}
		File.WriteAllBytes(Path.Combine(Application.persistentDataPath, name + ".skids"), bytes);
	}

	public static string GetNewsData()
	{
		return PlayerPrefs.GetString(KEY_NEWS);
	}

	public static void SetNewsData(string json)
	{
		PlayerPrefs.SetString(KEY_NEWS, json);
	}

	public static int GetLastViewedNewsSeq()
	{
		return PlayerPrefs.GetInt(KEY_NEWS_SEQ);
	}

	public static void SetLastViewedNewsSeq(int seq)
	{
		PlayerPrefs.SetInt(KEY_NEWS_SEQ, seq);
	}

	public static void SaveDailyEventPlays(int plays)
	{
		PlayerPrefs.SetInt(KEY_DAILY_PLAYS, plays);
	}

	public static int LoadDailyEventPlays()
	{
		return PlayerPrefs.GetInt(KEY_DAILY_PLAYS);
	}

	public static void SaveDailyEventUpdate(string json)
	{
		PlayerPrefs.SetString(KEY_DAILY_UPDATE, json);
	}

	/// <summary>
	/// Null when no server update was ever saved.
	/// </summary>
	public static string LoadDailyEventUpdate()
	{
		return PlayerPrefs.HasKey(KEY_DAILY_UPDATE) ? PlayerPrefs.GetString(KEY_DAILY_UPDATE) : null;
	}

	public static int GetDailyEventStars()
	{
		return PlayerPrefs.GetInt(KEY_DAILY_STARS);
	}

	public static void SaveDailyEventStars(int stars)
	{
		PlayerPrefs.SetInt(KEY_DAILY_STARS, stars);
	}

	public static bool IsTutorialEventRegistered(string id)
	{
		return PlayerPrefs.GetInt(KEY_TUTORIAL + id) != 0;
	}

	public static void RegisterTutorialEvent(string id)
	{
		PlayerPrefs.SetInt(KEY_TUTORIAL + id, 1);
	}

	/// <summary>
	/// A JSON list of unlock ids awaiting acknowledgement, or null when none was saved.
	/// </summary>
	public static JSONObject GetAcknowledgeList()
	{
		return LoadJson(KEY_ACK_UNLOCKS);
	}

	/// <summary>
	/// A JSON list of acknowledgement points as numbers, or null when none was saved.
	/// </summary>
	public static JSONObject GetAcknowledgePointList()
	{
		return LoadJson(KEY_ACK_POINTS);
	}

	public static void SaveAcknowledgeLists(List<UnlockConditionBase> unlocks, List<UnlockAcknowledgementPoint> points)
	{
		JSONObject unlockList = new JSONObject(JSONObject.Type.ARRAY);
		for (int i = 0; i < unlocks.Count; ++i)
		{
			unlockList.Add(unlocks[i].Id);
		}
		JSONObject pointList = new JSONObject(JSONObject.Type.ARRAY);
		for (int i = 0; i < points.Count; ++i)
		{
			pointList.Add((float)(int)points[i]);
		}
		PlayerPrefs.SetString(KEY_ACK_UNLOCKS, unlockList.ToString());
		PlayerPrefs.SetString(KEY_ACK_POINTS, pointList.ToString());
	}

	/// <summary>
	/// 0 for an id never saved.
	/// </summary>
	public static float GetUnlocked(string id)
	{
		return PlayerPrefs.GetFloat(KEY_UNLOCK + id);
	}

	public static void SetUnlocked(string id, float value)
	{
		PlayerPrefs.SetFloat(KEY_UNLOCK + id, value);
	}

	/// <summary>
	/// An empty JSON object when no dev data was saved.
	/// </summary>
	public static string GetDevData()
	{
		return PlayerPrefs.GetString(KEY_DEV_DATA, "{}");
	}

	public static void SetDevData(string json)
	{
		PlayerPrefs.SetString(KEY_DEV_DATA, json);
	}

	private static JSONObject LoadJson(string key)
	{
		return PlayerPrefs.HasKey(key) ? new JSONObject(PlayerPrefs.GetString(key), false) : null;
	}
}
