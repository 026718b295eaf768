/*
 * Scores knockouts in the trophy mode. A dying player credits the last opponent pusher's
 * OnKilledEnemy, which raises a kill streak, adds streak-scaled score in time-based mode and
 * advances KO achievements. The component also tracks time alive between game start and game over,
 * and drops the held trophy on stun. Kill and longest-streak totals go to StatsManager at game
 * over.
 */
using TMPro;
using System.Collections.Generic;
using UnityEngine;

public class PlayerTrophyScore : PlayerGameScore
{
    /// <summary>
    /// Seconds after the latest KO before the streak is lost.
    /// </summary>
    private const float STREAK_TIME = 4.0f;
    
    private bool m_HasGameStarted;
    #region Statistics
    private int m_KOs;
    private List<int> m_KilledIDs = new List<int>();

    /**MULTIKILLS */
    private int m_CurrentStreak;
    private int m_LongestStreak;
    private float m_StreakTimer;

    private float m_CurrentTimeAlive;
    private float m_LongestTimeAlive;

    #endregion

    protected override bool StopAnimatorOnPickup
    {
        get { return true; }
    }
    #region StatProperties

    private float StreakMultiplier
    {
        // Adds 0.1 per streak step, capped at double: a streak of 3 gives 1.3 and a streak of 12
        // gives 2.0.
        get { return 1.0f + Mathf.Clamp(m_CurrentStreak * 0.1f, 0.0f, 1.0f); }
    }


    #endregion

    private Trophy Trophy
    {
        get { return m_Item as Trophy; }
    }

    #region Behaviour

    protected override void Update()
    {
        base.Update();
        // Time alive accumulates only between OnGameStart and OnGameOver.
        if (m_HasGameStarted)
        {
            m_CurrentTimeAlive += Time.deltaTime;
        }
        
        if (m_CurrentStreak > 0) //If at time 0.0f we have currentstreak bigger than 0, then we lost the streak
        {
            m_StreakTimer -= Time.deltaTime;
            if (m_StreakTimer <= 0.0f)
            {
                m_CurrentStreak = 0;
            }
        }
    }

    protected override void OnStun(bool i_OnStun, int i_PlayerID)
    {
        // Stun matters only while holding the trophy: the trophy manager is told first, then the
        // base resets the item and the slot is cleared.
        if(i_OnStun && HasItem)
        {
            TrophyManager.Instance.OnTrophyReset(Trophy);
            base.OnStun(i_OnStun, i_PlayerID);
            SetItem(null);
        }
    }

    protected override void Death(int i_PlayerID)
    {
        // Same early return as the base, so out-of-game deaths neither credit the pusher nor break
        // the streak.
        if (Singleton<GameManager>.Exists() && !GameManager.IsInGameState)
        {
            return;
        }

        if (m_LastPushingPlayer != -1)
        {
            JALVIBEX.Player player = PlayerManager.GetPlayerByID(m_LastPushingPlayer);
            // The pusher's component is looked up as PlayerTrophyScore; other score types get no
            // credit.
            PlayerTrophyScore score = player.GetComponent<PlayerTrophyScore>();
            if(score != null)
            {
                score.OnKilledEnemy(i_PlayerID);
            }
        }


        // Dying ends this player's streak and closes the current life for the longest-time-alive
        // record.
        m_CurrentStreak = 0;
        m_StreakTimer = 0;
        ProcessTimeAlive();

        base.Death(i_PlayerID);
    }

    #endregion

    #region KOProcess

    public void OnKilledEnemy(int i_KilledID)
    {
        /***PERFECT STORM ***/
        m_StreakTimer = STREAK_TIME;

        if (SettingsManager.IsTimeBased)
        {
            // The multiplier uses the streak before this KO is counted, so the first KO of a
            // streak scores KillScore times 1.0 and the second KillScore times 1.1.
            int amount = Mathf.RoundToInt(PerfectStormManager.Instance.KillScore * StreakMultiplier);
            ScoreManager.Instance.AddScoreFeedback(m_PlayerID, amount);
        }

        m_CurrentStreak++;
        if (m_CurrentStreak > m_LongestStreak)
        {
            m_LongestStreak = m_CurrentStreak;
        }

        m_KOs++;
        if (IsMine)
        {
            // Fires only when the count equals 25, so once per component.
            if(m_KOs == 25)
            {
                AchievementProcess.Process(AchievementID.PS_25KOs);
            }

            if (i_KilledID != -1 && i_KilledID != m_PlayerID && !m_KilledIDs.Contains(i_KilledID))
            {
                m_KilledIDs.Add(i_KilledID);
                if (m_KilledIDs.Count >= 7)
                {
                    AchievementProcess.Process(AchievementID.PS_KOEveryPlayers);
                }
            }

            // Fires when the streak reaches exactly 10.
            if(m_CurrentStreak == 10)
            {
                AchievementProcess.Process(AchievementID.PS_Streak10KOs);
            }

            AchievementProcess.AddToCurrent(1);
        }
    }

    #endregion

    protected override void OnGameStart()
    {
        m_HasGameStarted = true;
        base.OnGameStart();
    }

    protected override void OnGameOver()
    {
        m_HasGameStarted = false;
        StatsManager.Instance.AddToStat(m_PlayerID, StatsManager.StatsType.Kill, m_KOs, true);
        StatsManager.Instance.AddToStat(m_PlayerID, StatsManager.StatsType.MultiKill, m_LongestStreak, true);

        base.OnGameOver();
    }

    private void ProcessTimeAlive()
    {
        // Keeps the longest life so far and restarts the current one at 0.
        if(m_CurrentTimeAlive > m_LongestTimeAlive)
        {
            m_LongestTimeAlive = m_CurrentTimeAlive;
        }
        m_CurrentTimeAlive = 0;
    }

    
}
