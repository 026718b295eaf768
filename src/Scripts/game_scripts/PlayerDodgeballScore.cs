/*
 * Handles knockouts in dodgeball. A dying player gives the opposing team a point in time-based
 * mode, credits the last opponent pusher through OnEnemyKOed, and records stats for any teammate
 * push and for the death itself.
 */
using TMPro;
using UnityEngine;

public class PlayerDodgeballScore : PlayerGameScore
{
    private int m_KOs;

    protected override void Death(int i_PlayerID)
    {
        // m_LastPushingPlayer may be -1; the looked-up player is only used after the null check
        // below.
        JALVIBEX.Player player = PlayerManager.GetPlayerByID(m_LastPushingPlayer);
        TeamID opposite = TeamIDHelper.GetOpposite(m_TeamID);
        if (SettingsManager.IsTimeBased)
        {
            DodgeballScoreManager.Instance.AddTeamScore(opposite, 1);
        }

        if (player != null)
        {
            ((PlayerDodgeballScore)player.GameScore).OnEnemyKOed(m_PlayerID, m_LastPushWasForceZone);

        }

        if (LastTeammatePush != -1)
        {
            StatsManager.Instance.AddToStat(LastTeammatePush, StatsManager.StatsType.Stat3, 1);
        }

        ResetLastTeammate();
        StatsManager.Instance.AddToStat(m_PlayerID, StatsManager.StatsType.Death, 1);
    }

    public void OnEnemyKOed(int i_KOPlayerID, bool i_LastPushWasForce)
    {
        if (SettingsManager.IsTimeBased)
        {
            //Then we give him score feedback
            Vector3 spawnPos = transform.position + 1.0f * Vector3.up;
            TextController.Create<TextMeshPro>(1.ToString(), spawnPos, -1.0f, AT.ColorScheme.GetTeamGlobalColor(m_TeamID), true);
        }

        // The kill stat is recorded only when this player has no pending teammate push.
        if (LastTeammatePush == -1)
        {
            StatsManager.Instance.AddToStat(m_PlayerID, StatsManager.StatsType.Kill, 1);
        }

        if (i_LastPushWasForce)
        {
            MenuPlayerInfo info = PlayerManager.GetMenuInfoByID(m_PlayerID);
            if (info != null && info.IsMine)
            {
                AchievementProcess.Process(AchievementID.Dodgeball_KOAirBlaster);
            }
        }

        // The post-increment compares the old count, so this holds only on the step from 14 to 15
        // and the achievement fires once.
        if (m_KOs++ < 15 && m_KOs >= 15)
        {
            MenuPlayerInfo info = PlayerManager.GetMenuInfoByID(m_PlayerID);
            if (info != null && info.IsMine)
            {
                AchievementProcess.Process(AchievementID.Dodgeball_15KOs);
            }
        }
    }
}
