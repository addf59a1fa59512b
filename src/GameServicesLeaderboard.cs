using UnityEngine;

/// <summary>
/// A page of one leaderboard. Choose the board with Init, hand it to GameServices.LoadLeaderboard,
/// and read the rows once State is LOADED.
/// </summary>
public abstract class GameServicesLeaderboard
{
	public enum LoadState
	{
		NONE,
		LOADING,
		LOADED,
		FAILED
	}

	/// <summary>
	/// One score. Scores carry car meta (Car.AddScoreMeta), read back here into the car and colour
	/// the score was set with.
	/// </summary>
	public class GameServicesLeaderboardRow
	{
		private int m_rank;
		private string m_name;
		private int m_score;
		private CarDefinition m_carDefinition;
		private int m_colour;
		private Texture2D m_avatar;

		public GameServicesLeaderboardRow(int rank, string name, long score, Texture2D avatar)
		{
			m_rank = rank;
			m_name = name;
			m_avatar = avatar;
			int carIndex;
			Car.InterpretScoreMeta((int)score, out m_score, out carIndex, out m_colour);
			m_carDefinition = DriftGame.Instance.ItemManager.GetCarDefinitionByLeaderboardIndex(carIndex);
		}

		public int Rank { get { return m_rank; } }
		public string Name { get { return m_name; } }
		public int Score { get { return m_score; } }
		public CarDefinition CarDefinition { get { return m_carDefinition; } }
		public int Colour { get { return m_colour; } }
		public Texture2D Avatar { get { return m_avatar; } }
	}

	protected GCCollectionType m_collectionType;
	protected GCBoardTimeSpan m_collectionTimeSpan;
	protected LoadState m_loadState = LoadState.NONE;
	private string m_leaderboardId;

	public string LeaderboardId
	{
		get { return m_leaderboardId; }
	}

	public GCBoardTimeSpan TimeSpan
	{
		get { return m_collectionTimeSpan; }
	}

	public GCCollectionType CollectionType
	{
		get { return m_collectionType; }
	}

	public LoadState State
	{
		get { return m_loadState; }
	}

	public void Init(string leaderboardId, GCBoardTimeSpan timeSpan, GCCollectionType collectionType)
	{
		m_leaderboardId = leaderboardId;
		m_collectionTimeSpan = timeSpan;
		m_collectionType = collectionType;
	}

	/// <summary>
	/// 0 until loaded.
	/// </summary>
	public abstract int NumRows { get; }

	/// <summary>
	/// The player's row, or -1 when the player is not on the page or it is not loaded.
	/// </summary>
	public abstract int PlayerIndex { get; }

	public abstract GameServicesLeaderboardRow GetRow(int index);
}
