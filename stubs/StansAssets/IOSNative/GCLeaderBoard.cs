// Stand-in for GCLeaderBoard, GCScore, GCCollectionType and GCBoardTimeSpan of Stan's Assets iOS
// Native: the scores last loaded for one Game Center leaderboard.
using System.Collections.Generic;

// Same numeric order as GPCollectionType and GPBoardTimeSpan; TOTAL is last and is cast across by
// number.
public enum GCCollectionType
{
    GLOBAL,
    FRIENDS,
    TOTAL
}

public enum GCBoardTimeSpan
{
    TODAY,
    WEEK,
    ALL_TIME,
    TOTAL
}

public class GCScore
{
    private readonly long m_score;

    public GCScore(string playerId, int rank, long score)
    {
        this.playerId = playerId;
        this.rank = rank;
        m_score = score;
    }

    public string playerId { get; private set; }

    public int rank { get; private set; }

    public long GetLongScore()
    {
        return m_score;
    }
}

/// <summary>
/// Holds one loaded score list per time span and collection. A list that was never loaded is
/// empty. Argument orders differ between the getters, as the scripts call them.
/// </summary>
public class GCLeaderBoard
{
    private readonly Dictionary<(GCBoardTimeSpan, GCCollectionType), Dictionary<int, GCScore>> m_lists = new Dictionary<(GCBoardTimeSpan, GCCollectionType), Dictionary<int, GCScore>>();
    private readonly Dictionary<(GCBoardTimeSpan, GCCollectionType), int> m_playerRanks = new Dictionary<(GCBoardTimeSpan, GCCollectionType), int>();

    internal GCLeaderBoard()
    {
    }

    public int GetNumScores(GCBoardTimeSpan span, GCCollectionType collection)
    {
        return GetScoreList(collection, span).Count;
    }

    /// <summary>
    /// Scores keyed by rank, starting at 1.
    /// </summary>
    public Dictionary<int, GCScore> GetScoreList(GCCollectionType collection, GCBoardTimeSpan span)
    {
        Dictionary<int, GCScore> list;
        if (m_lists.TryGetValue((span, collection), out list))
        {
            return list;
        }
        return new Dictionary<int, GCScore>();
    }

    /// <summary>
    /// The local player's rank from 1, or 0 when the player has no score on it.
    /// </summary>
    public int GetCurrentPlayerRank(GCBoardTimeSpan span, GCCollectionType collection)
    {
        int rank;
        if (m_playerRanks.TryGetValue((span, collection), out rank))
        {
            return rank;
        }
        return 0;
    }

    /// <summary>
    /// Replaces one list with ranked scores, and the local player's rank on the whole board (0 =
    /// no score).
    /// </summary>
    internal void SetScores(GCBoardTimeSpan span, GCCollectionType collection, List<GCScore> ranked, int playerRank)
    {
        Dictionary<int, GCScore> list = new Dictionary<int, GCScore>();
        foreach (GCScore score in ranked)
        {
            list[score.rank] = score;
        }
        m_lists[(span, collection)] = list;
        m_playerRanks[(span, collection)] = playerRank;
    }
}
