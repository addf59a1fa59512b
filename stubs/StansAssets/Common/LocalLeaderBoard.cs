// Shared part of the leaderboard stand-ins of Stan's Assets Android Native (GPLeaderBoard) and iOS
// Native (GCLeaderBoard): the scores last loaded for one board, kept per time span and collection.
using System.Collections.Generic;

/// <summary>
/// Holds one loaded score list per time span and collection. A list that was never loaded is
/// empty. Argument orders differ between the getters, as the scripts call them.
/// </summary>
public class LocalLeaderBoard<TSpan, TCollection, TScore>
{
    private readonly Dictionary<(TSpan, TCollection), Dictionary<int, TScore>> m_lists = new Dictionary<(TSpan, TCollection), Dictionary<int, TScore>>();
    private readonly Dictionary<(TSpan, TCollection), int> m_playerRanks = new Dictionary<(TSpan, TCollection), int>();

    public int GetNumScores(TSpan span, TCollection collection)
    {
        return GetScoreList(collection, span).Count;
    }

    /// <summary>
    /// Scores keyed by rank, starting at 1.
    /// </summary>
    public Dictionary<int, TScore> GetScoreList(TCollection collection, TSpan span)
    {
        Dictionary<int, TScore> list;
        if (m_lists.TryGetValue((span, collection), out list))
        {
            return list;
        }
        return new Dictionary<int, TScore>();
    }

    /// <summary>
    /// The local player's rank from 1, or 0 when the player has no score on it.
    /// </summary>
    public int GetCurrentPlayerRank(TSpan span, TCollection collection)
    {
        int rank;
        if (m_playerRanks.TryGetValue((span, collection), out rank))
        {
            return rank;
        }
        return 0;
    }

    /// <summary>
    /// Replaces one list with scores keyed by rank, and the local player's rank on the whole board
    /// (0 = no score).
    /// </summary>
    internal void SetScores(TSpan span, TCollection collection, Dictionary<int, TScore> byRank, int playerRank)
    {
        m_lists[(span, collection)] = byRank;
        m_playerRanks[(span, collection)] = playerRank;
    }

    /// <summary>
    /// A board's kept best scores per player, highest first; equal scores by player id.
    /// </summary>
    internal static List<KeyValuePair<string, long>> Rank(Dictionary<string, long> bestScores)
    {
        List<KeyValuePair<string, long>> entries = new List<KeyValuePair<string, long>>();
        if (bestScores != null)
        {
            entries.AddRange(bestScores);
        }
        entries.Sort((a, b) => b.Value != a.Value ? b.Value.CompareTo(a.Value) : string.CompareOrdinal(a.Key, b.Key));
        return entries;
    }
}
