// Stand-in for GameCenterManager of Stan's Assets iOS Native (Game Center: sign-in, player,
// leaderboards), in the version with lower-case statics that the scripts call. The service is not
// rebuilt: the local player is signed in at once, scores live in memory, and the native UI is not
// shown but recorded.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GameCenterManager
{
    // Boards the game asked to show; a null entry is the list of all boards.
    public static readonly List<string> ShownBoards = new List<string>();

    public static event Action<ISN_Result> OnAuthFinished;
    public static event Action<ISN_Result, string> OnScoresListLoaded;
    public static event Action<ISN_Result> OnFriendsListLoaded;
    public static event Action<ISN_UserInfoLoadResult> OnUserInfoLoaded;
    public static event Action<ISN_Result, string> OnScoreSubmited;

    private static GameCenterPlayerTemplate m_player;

    // Best score per board, then per player id.
    private static readonly Dictionary<string, Dictionary<string, long>> m_bestScores = new Dictionary<string, Dictionary<string, long>>();
    private static readonly Dictionary<string, GCLeaderBoard> m_boards = new Dictionary<string, GCLeaderBoard>();

    public static bool IsPlayerAuthed
    {
        get { return m_player != null; }
    }

    /// <summary>
    /// The signed-in local player, or null before init.
    /// </summary>
    public static GameCenterPlayerTemplate player
    {
        get { return m_player; }
    }

    /// <summary>
    /// Signs the local player in, named after the machine's user, and raises OnAuthFinished with
    /// success.
    /// </summary>
    public static void init()
    {
        if (m_player == null)
        {
            string userName = Environment.UserName;
            if (string.IsNullOrWhiteSpace(userName))
            {
                userName = "Player";
            }
            m_player = new GameCenterPlayerTemplate("G:" + userName, userName, userName, new Texture2D(1, 1));
        }

        Action<ISN_Result> handler = OnAuthFinished;
        if (handler != null)
        {
            handler(new ISN_Result(true));
        }
    }

    /// <summary>
    /// Keeps the better of this and the player's earlier score for the board, then raises
    /// OnScoreSubmited with the board id. Fails when the player is not signed in.
    /// </summary>
    public static void reportScore(long score, string id)
    {
        bool success = IsPlayerAuthed && id != null;
        if (success)
        {
            Dictionary<string, long> board;
            if (!m_bestScores.TryGetValue(id, out board))
            {
                board = new Dictionary<string, long>();
                m_bestScores[id] = board;
            }

            long best;
            if (!board.TryGetValue(m_player.playerId, out best) || score > best)
            {
                board[m_player.playerId] = score;
            }
        }

        Action<ISN_Result, string> handler = OnScoreSubmited;
        if (handler != null)
        {
            handler(new ISN_Result(success), id);
        }
    }

    /// <summary>
    /// Fills the board's list for this span and collection with the kept scores ranked from..to
    /// (highest first, rank 1 the best), then raises OnScoresListLoaded with the board id. Every
    /// kept score counts for every span and collection. Fails when the player is not signed in.
    /// </summary>
    public static void loadScore(string id, int from, int to, GCBoardTimeSpan span, GCCollectionType collection)
    {
        bool success = IsPlayerAuthed && id != null;
        if (success)
        {
            Dictionary<string, long> board;
            m_bestScores.TryGetValue(id, out board);
            List<KeyValuePair<string, long>> entries = GCLeaderBoard.Rank(board);

            Dictionary<int, GCScore> ranked = new Dictionary<int, GCScore>();
            int playerRank = 0;
            for (int i = 0; i < entries.Count; i++)
            {
                int rank = i + 1;
                if (rank >= from && rank <= to)
                {
                    ranked[rank] = new GCScore(entries[i].Key, rank, entries[i].Value);
                }
                if (entries[i].Key == m_player.playerId)
                {
                    playerRank = rank;
                }
            }

            GCLeaderBoard leaderBoard;
            if (!m_boards.TryGetValue(id, out leaderBoard))
            {
                leaderBoard = new GCLeaderBoard();
                m_boards[id] = leaderBoard;
            }
            leaderBoard.SetScores(span, collection, ranked, playerRank);
        }

        Action<ISN_Result, string> handler = OnScoresListLoaded;
        if (handler != null)
        {
            handler(new ISN_Result(success), id);
        }
    }

    /// <summary>
    /// The board's loaded scores, or null for a board never loaded.
    /// </summary>
    public static GCLeaderBoard GetLeaderBoard(string id)
    {
        GCLeaderBoard leaderBoard;
        if (id != null && m_boards.TryGetValue(id, out leaderBoard))
        {
            return leaderBoard;
        }
        return null;
    }

    /// <summary>
    /// The local player when the id is theirs; other players are unknown here.
    /// </summary>
    public static GameCenterPlayerTemplate GetPlayerById(string playerId)
    {
        if (m_player != null && m_player.playerId == playerId)
        {
            return m_player;
        }
        return null;
    }

    public static void showLeaderBoard(string id)
    {
        ShownBoards.Add(id);
    }

    public static void showLeaderBoards()
    {
        ShownBoards.Add(null);
    }
}
