/*
 * Scores snowball hits. Each hit adds the ball value to the thrower's kill stat, feeds the
 * time-based score, extends a hit streak and advances hit achievements for the local player. The
 * longest streak is reported as the multi-kill stat at game over.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using TMPro;

public class PlayerSnowballScore : PlayerGameScore
{
    /// <summary>
    /// Seconds without a hit before the current streak drops to 0.
    /// </summary>
    private const float STREAK_TIME = 3.0f;

    private int m_SnowballsDestroyed;

    private List<int> m_OpponentsHitIDs = new List<int>();

    private int m_Hits;

    private int m_CurrentStreak;
    private int m_LongestStreak;
    private float m_StreakTimer;

    #region Properties

    public int CurrentStreak
    {
        get { return m_CurrentStreak; }
    }

    public int OpponentsHitIDsCount
    {
        get{ return m_OpponentsHitIDs.Count; }
    }

    #endregion

    protected override void Update()
    {
        // The timer runs only after a hit; when it expires the streak resets, but m_LongestStreak
        // keeps its value.
        if (m_StreakTimer > 0.0f)
        {
            m_StreakTimer -= Time.deltaTime;
            if (m_StreakTimer <= 0.0f)
            {
                m_CurrentStreak = 0;
            }
        }
    }

    #region KOProcess

    /// <summary>
    /// Called by the snowball to signify to check, yeahhh.
    /// </summary>
    /// <param name="i_BallValue"></param>
    /// <param name="i_ReceivingPlayerID"></param>
    public void OnHitOpponent(int i_BallValue, int i_ReceivingPlayerID)
    {
        if (SettingsManager.IsPointsBased)
        {
            // In points-based mode, a hit sends the receiving player through the respawn sequence.
            PlayerManager.GetPlayerByID(i_ReceivingPlayerID).PlayRespawnSequence(true);
        }

        StatsManager.Instance.AddToStat(m_PlayerID, StatsManager.StatsType.Kill, i_BallValue);
        if (SettingsManager.IsTimeBased)
        {
            ScoreManager.Instance.AddScoreFeedback(m_PlayerID, i_BallValue);
        }

        //now handling multikill shit
        m_StreakTimer = STREAK_TIME;
        m_CurrentStreak++;
        if (m_CurrentStreak > m_LongestStreak)
        {
            m_LongestStreak = m_CurrentStreak;
        }

        // m_Hits adds ball values, so the 25-hit achievement fires only when the running total
        // equals 25 exactly.
        m_Hits += i_BallValue;
        if (IsMine)
        {
            if (m_Hits == 25)
            {
                AchievementProcess.Process(AchievementID.Snowfight_25Hits);
            }

            // Unknown (-1) and self IDs are skipped; the achievement check runs for each new
            // distinct opponent from the seventh on.
            if (i_ReceivingPlayerID != -1 && i_ReceivingPlayerID != m_PlayerID && !m_OpponentsHitIDs.Contains(i_ReceivingPlayerID))
            {
                m_OpponentsHitIDs.Add(i_ReceivingPlayerID);
                if (m_OpponentsHitIDs.Count >= 7)
                {
                    AchievementProcess.Process(AchievementID.Snowfight_HitEveryPlayers);
                }
            }

            AchievementProcess.AddToCurrent(i_BallValue);
        }
    }

    #endregion

    public void OnDestroyedOtherSnowball()
    {
        m_SnowballsDestroyed++;
        // Achievement progress grows by 1 per destroyed snowball, but only for the local player.
        MenuPlayerInfo info = PlayerManager.GetMenuInfoByID(m_PlayerID);
        if (info != null && info.IsMine)
        {
            AchievementManager.Instance.Add(AchievementID.Snowfight_Destroy25Snowballs, 1);
        }
    }

    protected override void Death(int i_PlayerID)
    {
    }

    protected override void OnGameOver()
    {
        base.OnGameOver();
        StatsManager.Instance.AddToStat(m_PlayerID, StatsManager.StatsType.MultiKill, m_LongestStreak, true);
    }
}
