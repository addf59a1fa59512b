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

public class GPLeaderBoard : LocalLeaderBoard<GPBoardTimeSpan, GPCollectionType, GPScore>
{
    internal GPLeaderBoard()
    {
    }
}
