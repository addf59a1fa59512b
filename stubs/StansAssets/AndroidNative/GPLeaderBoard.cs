// Stand-in for GPLeaderBoard, GPScore, GPCollectionType and GPBoardTimeSpan of Stan's Assets
// Android Native: the scores last loaded for one Google Play leaderboard.
using System.Collections.Generic;

// Same numeric order as GCCollectionType and GCBoardTimeSpan; the scripts cast across by number.
public enum GPCollectionType
{
    GLOBAL,
    FRIENDS
}

public enum GPBoardTimeSpan
{
    TODAY,
    WEEK,
    ALL_TIME
}

public class GPScore
{
    public GPScore(string playerId, int rank, long score)
    {
        this.playerId = playerId;
        this.rank = rank;
        this.score = score;
    }

    public string playerId { get; private set; }

    public int rank { get; private set; }

    public long score { get; private set; }
}

/// <summary>
/// Holds one loaded score list per time span and collection. A list that was never loaded is
/// empty. Argument orders differ between the getters, as the scripts call them.
/// </summary>
public class GPLeaderBoard
{
    private readonly Dictionary<(GPBoardTimeSpan, GPCollectionType), Dictionary<int, GPScore>> m_lists = new Dictionary<(GPBoardTimeSpan, GPCollectionType), Dictionary<int, GPScore>>();
    private readonly Dictionary<(GPBoardTimeSpan, GPCollectionType), int> m_playerRanks = new Dictionary<(GPBoardTimeSpan, GPCollectionType), int>();

    internal GPLeaderBoard()
    {
    }

    public int GetNumScores(GPBoardTimeSpan span, GPCollectionType collection)
    {
        return GetScoreList(collection, span).Count;
    }

    /// <summary>
    /// Scores keyed by rank, starting at 1.
    /// </summary>
    public Dictionary<int, GPScore> GetScoreList(GPCollectionType collection, GPBoardTimeSpan span)
    {
        Dictionary<int, GPScore> list;
        if (m_lists.TryGetValue((span, collection), out list))
        {
            return list;
        }
        return new Dictionary<int, GPScore>();
    }

    /// <summary>
    /// The local player's rank from 1, or 0 when the player has no score on it.
    /// </summary>
    public int GetCurrentPlayerRank(GPBoardTimeSpan span, GPCollectionType collection)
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
    internal void SetScores(GPBoardTimeSpan span, GPCollectionType collection, List<GPScore> ranked, int playerRank)
    {
        Dictionary<int, GPScore> list = new Dictionary<int, GPScore>();
        foreach (GPScore score in ranked)
        {
            list[score.rank] = score;
        }
        m_lists[(span, collection)] = list;
        m_playerRanks[(span, collection)] = playerRank;
    }
}
