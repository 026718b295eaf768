/*
 * Keeps one score entry per player id and turns the scores into places for the HUD and the
 * results. Entries are made on first use, and for every player once the PlayerManager reports them
 * created. Offline, AddScoreFeedback calls AddScore directly; online, the master client or the
 * scoring client sends the points through OnlineManager.RemoteAddScore instead. AddScore adds the
 * points, shows a +N text over the player, refreshes HUD places outside team modes and can end a
 * points match. OrderByRanking reorders the entries in place, so list indexes hold only until the
 * next sort.
 */
global using ScoreInfo = ScoreManager.ScoreInfos;

using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

//The points of each player in a free-for-all match, and the ranking the HUD and the results read
public class ScoreManager : SceneSingleton<ScoreManager>
{
    [System.Serializable]
    public class ScoreInfos
    {
        public int m_PlayerID;
        public int m_Score;

        public ScoreInfos(int i_PlayerID)
        {
            m_PlayerID = i_PlayerID;
        }
    }

    private const float FEEDBACK_HEIGHT = 2f;

    protected List<ScoreInfos> m_ScoreInfos = new List<ScoreInfos>();
    /// <summary>
    /// m_Rankings[i] is the place of the entry at index i as of the last sort. It stays empty until
    /// then, so every GetRankingByPlayerID call before it returns -1.
    /// </summary>
    private int[] m_Rankings = new int[0];

    //Ordered by ranking once OrderByRanking ran, the best first
    public List<ScoreInfos> AllScoreInfos => m_ScoreInfos;

    protected virtual void Start()
    {
        if (PlayerManager.Exists())
        {
            PlayerManager.Instance.RegisterOnPlayersCreated(OnPlayersCreated);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (PlayerManager.Exists())
        {
            PlayerManager.Instance.UnregisterOnPlayersCreated(OnPlayersCreated);
        }
    }

    private void OnPlayersCreated()
    {
        List<InGamePlayerInfo> players = PlayerManager.InGamePlayers;
        for (int i = 0; i < players.Count; i++)
        {
            // Used only to create a zero entry for each player, so players who never score still
            // get a place.
            GetScoreInfo(players[i].PlayerID);
        }

        OrderByRanking(false);
    }

    /// <summary>
    /// Linear search by id. An unknown id is appended at the end with 0 points, out of ranked order
    /// until the next sort.
    /// </summary>
    protected ScoreInfos GetScoreInfo(int i_PlayerID)
    {
        for (int i = 0; i < m_ScoreInfos.Count; i++)
        {
            if (m_ScoreInfos[i].m_PlayerID == i_PlayerID)
            {
                return m_ScoreInfos[i];
            }
        }

        ScoreInfos info = new ScoreInfos(i_PlayerID);
        m_ScoreInfos.Add(info);
        return info;
    }

    //Gives the points where the match is simulated: here offline, through the room online
    public void AddScoreFeedback(int i_PlayerID, int i_Score, bool i_IsBonus = false, bool i_IsMine = false)
    {
        if (Singleton<GameManager>.Exists() && !GameManager.IsInGameState)
        {
            return;
        }

        if (OnlineManager.IsConnected)
        {
            // Online, only the master client or a caller passing i_IsMine forwards the points; any
            // other client drops them.
            if (OnlineManager.IsMaster || i_IsMine)
            {
                OnlineManager.RemoteAddScore(i_PlayerID, i_Score, i_IsBonus);
            }
        }
        else
        {
            AddScore(i_PlayerID, i_Score, i_IsBonus);
        }
    }

    public void AddScore(int i_PlayerID, int i_Score, bool i_IsBonus = false)
    {
        ScoreInfos info = GetScoreInfo(i_PlayerID);
        info.m_Score += i_Score;

        ShowFeedback(i_PlayerID, i_Score, i_IsBonus);

        if (!Singleton<GameModeManager>.Exists() || !Singleton<GameModeManager>.Instance.IsTeamMode)
        {
            UpdateUIRankings();
        }

        // Checked with the new total: with a TargetStock of 10, 9 plus 2 gives 11 and can end a
        // points match without rounds.
        CheckTargetReached(info.m_Score);
    }

    //A match to a number of points (without rounds) ends as soon as one reaches it
    protected void CheckTargetReached(int i_Score)
    {
        if (!SettingsManager.IsPointsBased || SettingsManager.HasRounds || i_Score < SettingsManager.TargetStock)
        {
            return;
        }

        if (Singleton<GameManager>.Exists() && GameManager.IsInGameState && OnlineManager.IsModifiable)
        {
            Singleton<GameManager>.Instance.ForceGameOver();
        }
    }

    protected virtual Vector3 GetFeedbackPosition(int i_PlayerID, out bool i_Found)
    {
        JALVIBEX.Player player = PlayerManager.GetPlayerByID(i_PlayerID);
        i_Found = player != null;
        return i_Found ? player.transform.position + Vector3.up * FEEDBACK_HEIGHT : Vector3.zero;
    }

    private void ShowFeedback(int i_PlayerID, int i_Score, bool i_IsBonus)
    {
        Vector3 position = GetFeedbackPosition(i_PlayerID, out bool found);
        MenuPlayerInfo info = PlayerManager.GetMenuInfoByID(i_PlayerID, true, true);
        if (!found || info == null)
        {
            return;
        }

        // Negative values already carry a minus: 3 gives "+3", 0 gives "+0" and -2 gives "-2".
        string text = (i_Score >= 0 ? "+" : "") + i_Score.ToString();
        TextController.Create<TextMeshPro>(text, position, -1.0f, AT.ColorScheme.GetGlobalColor(info.ColorScheme), i_IsBonus);
    }

    //Sorts the scores (best first) and returns each one's place: equal scores share a place
    public int[] OrderByRanking(bool i_UpdateUI = true)
    {
        // Ties on score are broken by ascending player id: scores id0 5, id1 7, id2 5 sort as id1,
        // id0, id2.
        List<ScoreInfos> ordered = m_ScoreInfos.OrderByDescending(info => info.m_Score).ThenBy(info => info.m_PlayerID).ToList();
        m_ScoreInfos.Clear();
        m_ScoreInfos.AddRange(ordered);

        m_Rankings = new int[m_ScoreInfos.Count];
        for (int i = 0; i < m_ScoreInfos.Count; i++)
        {
            // A tie copies the place above, and the next score takes its own index: scores 7, 5,
            // 5, 3 give places 0, 1, 1, 3.
            m_Rankings[i] = (i > 0 && m_ScoreInfos[i].m_Score == m_ScoreInfos[i - 1].m_Score) ? m_Rankings[i - 1] : i;
        }

        if (i_UpdateUI)
        {
            UpdateUIRankings();
        }

        return m_Rankings;
    }

    //Index of the player in AllScoreInfos
    public int GetRankingIDByPlayerID(int i_PlayerID)
    {
        for (int i = 0; i < m_ScoreInfos.Count; i++)
        {
            if (m_ScoreInfos[i].m_PlayerID == i_PlayerID)
            {
                return i;
            }
        }

        return -1;
    }

    //Place of the player (0 = first), -1 while nobody has scored
    public int GetRankingByPlayerID(int i_PlayerID)
    {
        int index = GetRankingIDByPlayerID(i_PlayerID);
        // An entry added after the last sort has no place yet. While every score is 0 nobody is
        // placed, though a single negative score ends that state.
        if (index < 0 || index >= m_Rankings.Length || !m_ScoreInfos.Any(info => info.m_Score != 0))
        {
            return -1;
        }

        return m_Rankings[index];
    }

    public void UpdateUIRankings()
    {
        OrderByRanking(false);

        HUDWindow hud = Singleton<WindowManager>.Exists() ? Singleton<WindowManager>.Instance.GetWindow(WindowID.HUDWindow) as HUDWindow : null;

        for (int i = 0; i < m_ScoreInfos.Count; i++)
        {
            int playerID = m_ScoreInfos[i].m_PlayerID;
            JALVIBEX.Player player = PlayerManager.GetPlayerByID(playerID);
            if (player == null)
            {
                continue;
            }

            if (hud != null)
            {
                hud.SetHUDPanelRanking(playerID, GetRankingByPlayerID(playerID));
            }

            player.SetRankingGO(true);
        }
    }
}
