// Stand-in for GooglePlayManager of Stan's Assets Android Native (Google Play games: player,
// leaderboards, achievements). The service is not rebuilt: scores live in memory for the one local
// player, and the native UI is not shown but recorded.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GooglePlayManager : SA_Singleton<GooglePlayManager>
{
    // Boards the game asked to show; a null entry is the list of all boards.
    public static readonly List<string> ShownBoards = new List<string>();

    // Achievement ids unlocked, each once, in unlock order.
    public static readonly List<string> Achievements = new List<string>();

    // Spellings as the scripts use them.
    public static event Action<GooglePlayResult> ActionScoreRequestReceived;
    public static event Action<GP_GamesResult> ActionSoreUpdatedd;
    public static event Action<GooglePlayResult> ActionFriendsListLoaded;
    public static event Action<GP_GamesResult> ActionSoreSubmited;

    private GooglePlayerTemplate m_player;

    // Best score per board, then per player id.
    private readonly Dictionary<string, Dictionary<string, long>> m_bestScores = new Dictionary<string, Dictionary<string, long>>();
    private readonly Dictionary<string, GPLeaderBoard> m_boards = new Dictionary<string, GPLeaderBoard>();

    /// <summary>
    /// The signed-in local player, or null before GooglePlayConnection.connect.
    /// </summary>
    public GooglePlayerTemplate player
    {
        get { return m_player; }
    }

    /// <summary>
    /// Keeps the better of this and the player's earlier score for the board, then raises
    /// ActionSoreSubmited. Fails when the player is not connected.
    /// </summary>
    public void SubmitScoreById(string id, long score)
    {
        if (!IsConnected() || id == null)
        {
            Raise(ActionSoreSubmited, new GP_GamesResult(false));
            return;
        }

        Dictionary<string, long> board;
        if (!m_bestScores.TryGetValue(id, out board))
        {
            board = new Dictionary<string, long>();
            m_bestScores[id] = board;
        }

        long best;
        bool improved = !board.TryGetValue(m_player.playerId, out best) || score > best;
        if (improved)
        {
            board[m_player.playerId] = score;
        }

        Raise(ActionSoreSubmited, new GP_GamesResult(true));
        if (improved)
        {
            Raise(ActionSoreUpdatedd, new GP_GamesResult(true));
        }
    }

    /// <summary>
    /// Fills the board's list for this span and collection with the kept scores, highest first,
    /// ranked from 1, at most maxResults of them, then raises ActionScoreRequestReceived. Every kept
    /// score counts for every span and collection.
    /// </summary>
    public void LoadPlayerCenteredScores(string id, GPBoardTimeSpan span, GPCollectionType collection, int maxResults)
    {
        if (!IsConnected() || id == null)
        {
            Raise(ActionScoreRequestReceived, new GooglePlayResult(false));
            return;
        }

        Dictionary<string, long> board;
        m_bestScores.TryGetValue(id, out board);
        List<KeyValuePair<string, long>> entries = GPLeaderBoard.Rank(board);

        Dictionary<int, GPScore> ranked = new Dictionary<int, GPScore>();
        int playerRank = 0;
        for (int i = 0; i < entries.Count; i++)
        {
            if (i < maxResults)
            {
                ranked[i + 1] = new GPScore(entries[i].Key, i + 1, entries[i].Value);
            }
            if (entries[i].Key == m_player.playerId)
            {
                playerRank = i + 1;
            }
        }

        GPLeaderBoard leaderBoard;
        if (!m_boards.TryGetValue(id, out leaderBoard))
        {
            leaderBoard = new GPLeaderBoard();
            m_boards[id] = leaderBoard;
        }
        leaderBoard.SetScores(span, collection, ranked, playerRank);

        Raise(ActionScoreRequestReceived, new GooglePlayResult(true));
    }

    /// <summary>
    /// The board's loaded scores, or null for a board never loaded.
    /// </summary>
    public GPLeaderBoard GetLeaderBoard(string id)
    {
        GPLeaderBoard leaderBoard;
        if (id != null && m_boards.TryGetValue(id, out leaderBoard))
        {
            return leaderBoard;
        }
        return null;
    }

    /// <summary>
    /// The local player when the id is theirs; other players are unknown here.
    /// </summary>
    public GooglePlayerTemplate GetPlayerById(string playerId)
    {
        if (m_player != null && m_player.playerId == playerId)
        {
            return m_player;
        }
        return null;
    }

    public void ShowLeaderBoardById(string id)
    {
        ShownBoards.Add(id);
    }

    public void ShowLeaderBoardsUI()
    {
        ShownBoards.Add(null);
    }

    /// <summary>
    /// Unlocks the achievement for the connected player; ignored when not connected, as the game
    /// reports every unlock again after connecting.
    /// </summary>
    public void reportAchievementById(string achievementId)
    {
        if (IsConnected() && !string.IsNullOrEmpty(achievementId) && !Achievements.Contains(achievementId))
        {
            Achievements.Add(achievementId);
        }
    }

    /// <summary>
    /// Called by GooglePlayConnection.connect: the local player, named after the machine's user.
    /// </summary>
    internal void SignInLocalPlayer()
    {
        if (m_player == null)
        {
            string userName = Environment.UserName;
            if (string.IsNullOrWhiteSpace(userName))
            {
                userName = "Player";
            }
            m_player = new GooglePlayerTemplate("local:" + userName, userName, new Texture2D(1, 1));
        }
    }

    private bool IsConnected()
    {
        return m_player != null && GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED;
    }

    private static void Raise<TResult>(Action<TResult> handler, TResult result)
    {
        if (handler != null)
        {
            handler(result);
        }
    }
}
