/*
 * Counts goals, assists and saves for soccer and hockey. It shows floating feedback text and plays
 * sounds for goals and saves, checks achievements after every change, and reports the three totals
 * to StatsManager at game over.
 */
using TMPro;
using UnityEngine;

public class PlayerSoccerScore : PlayerGameScore
{
    private int m_Goals;
    private int m_Assists;
    private int m_Saves;

    private int m_PreviousGoals;
    private int m_PreviousAssists;

    protected override float LastOpponentCheck
    {
        get
        {
            // In hockey the last opponent push stays recorded for 3 s after landing, instead of
            // the base value.
            if (GameModeManager.CurrentGameMode == GameMode.Hockey)
            {
                //If it's hockey, we love the assist so we need to increase the time
                return 3.0f;
            }
            else
            {
                return base.LastOpponentCheck;
            }
        }
    }

    public void OnGoalScored(bool i_IsDoublePoints)
    {
        // A double-points goal adds 2; e.g. going from 2 goals to 4 passes 3 and triggers the
        // hat-trick check.
        int value = i_IsDoublePoints ? 2 : 1;
        Vector3 spawnPos = transform.position + 2.0f * Vector3.up;

        TextController.Create<TextMeshPro>("", spawnPos, -1.0f, AT.ColorScheme.GetGlobalColor(m_ColorScheme), false).Localize(LocID.Feedback_Goal);

        // The previous value is saved before each increment so CheckAchievements can tell when a
        // count crosses 3.
        m_PreviousGoals = m_Goals;
        m_Goals += value;
        if (IsMine)
        {
            AchievementProcess.AddToCurrent(value);
        }
        CheckAchievements();

    }

    public void OnAssist()
    {
        m_PreviousAssists = m_Assists;
        m_Assists++;
        CheckAchievements();
    }

    public void OnSave()
    {
        Vector3 spawnPos = transform.position + 2.0f * Vector3.up;

        TextController.Create<TextMeshPro>("", spawnPos, -1.0f, AT.ColorScheme.GetGlobalColor(m_ColorScheme), false).Localize(LocID.Feedback_Save);

        WwiseManager.Play(SoundID.crowd_save);
        
        // The save sound comes from the character data in the player's menu info and is skipped
        // when none is found.
        MenuPlayerInfo info = PlayerManager.GetMenuInfoByID(m_PlayerID, true, true);
        if (info != null)
        {
            WwiseManager.Play(info.m_SpawnData.m_CharacterData.m_SaveSound, gameObject);
        }

        m_Saves++;
        CheckAchievements();
    }

    private void CheckAchievements()
    {
        if (IsMine)
        {
            if(GameModeManager.CurrentGameMode == GameMode.Soccer)
            {
                // Passes when all three counts are at least 1 and at least one of them is exactly
                // 1; e.g. 1 goal, 2 assists and 3 saves pass through result1.
                bool result1 = (m_Goals == 1 && m_Assists >= 1 && m_Saves >= 1);
                bool result2 = (m_Goals >= 1 && m_Assists == 1 && m_Saves >= 1);
                bool result3 = (m_Goals >= 1 && m_Assists >= 1 && m_Saves == 1);
                if (result1 || result2 || result3)
                {
                    AchievementProcess.Process(AchievementID.Soccer_GoalAssistSave);
                }
            }

            else 
            {
                // Any mode other than soccer is handled as hockey here.
                if (m_PreviousAssists < 3 && m_Assists >= 3)
                {
                    AchievementProcess.Process(AchievementID.Hockey_Playmaker);
                }

                if (m_PreviousGoals < 3 && m_Goals >= 3)
                {
                    AchievementProcess.Process(AchievementID.Hockey_HatTrick);
                }
            }
        }
    }

    protected override void OnGameOver()
    {
        // The totals are sent before base.OnGameOver resets the item.
        StatsManager.Instance.AddToStat(m_PlayerID, StatsManager.StatsType.Goal, m_Goals, true);
        StatsManager.Instance.AddToStat(m_PlayerID, StatsManager.StatsType.Assist, m_Assists, true);
        StatsManager.Instance.AddToStat(m_PlayerID, StatsManager.StatsType.Save, m_Saves, true);

        base.OnGameOver();
    }

}
