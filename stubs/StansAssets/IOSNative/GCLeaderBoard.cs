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

public class GCLeaderBoard : LocalLeaderBoard<GCBoardTimeSpan, GCCollectionType, GCScore>
{
    internal GCLeaderBoard()
    {
    }
}
