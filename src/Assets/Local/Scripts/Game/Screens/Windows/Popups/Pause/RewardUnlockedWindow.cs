/*
 * Pops up after something is unlocked. Setup fills the title, main, description and optional
 * secondary labels, then spawns one reward preview under the reward container. The game-mode
 * unlock gets the video preview, and every other unlock type gets the setting preview. The window
 * ignores input for its first two seconds; after that any action or start press closes it. Once
 * its fade-out finishes it tells UnlockableManager the popup has closed.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using JALVIBEX;
using JALVIBEX.Attributes;
using JALVIBEX.Input;
using JALVIBEX.SocialPlatforms.DataContract;
using System;
using UnityEngine.Video;

public class RewardUnlockedWindow : BaseWindow
{
    [Header("Reward Unlocked Window")]
    [SerializeField]
    private TextMeshProUGUI m_TitleLabel = null;

    [SerializeField]
    private TextMeshProUGUI m_MainLabel = null;

    [SerializeField]
    private TextMeshProUGUI m_SecondaryLabel = null;

    [SerializeField]
    private TextMeshProUGUI m_DescriptionLabel = null;

    [SerializeField]
    private Transform m_RewardContainer = null;

    /// <summary>
    /// Indexed by RewardType, so the array order must match Setting, GameMode, Stage.
    /// </summary>
    [SerializeField, FollowEnum(typeof(RewardType))]
    private GameObject[] m_RewardPrefabs = null;

    private enum RewardType
    {
        Setting,
        GameMode,
        Stage
    }

    private const float MIN_TIME = 2f;
    /// <summary>
    /// Counts down with scaled time; closing input is checked only once it reaches zero, so presses
    /// in the first two seconds are ignored.
    /// </summary>
    private float m_Timer = MIN_TIME;
    
    protected override void Update()
    {
        base.Update();

        m_Timer -= Time.deltaTime;

        if(m_Timer <= 0)
        {
            int inputID;
            if(InputHelper.AnyActionDown(out inputID) || InputHelper.AnyStartDown(out inputID))
            {
                Close();
            }
        }
    }

    public void Setup(UnlockableManager.UnlockType i_UnlockTpe, string i_Main, string i_Description, string i_Secondary = null)
    {
        LocalizationManager.Localize(m_TitleLabel, LocID.Title_RewardUnlocked);
        LocalizationManager.LocalizeCustom(m_MainLabel, i_Main);
        LocalizationManager.LocalizeCustom(m_DescriptionLabel, i_Description);

        // A null or empty secondary text hides that label rather than showing it blank.
        if (!string.IsNullOrEmpty(i_Secondary))
        {
            m_SecondaryLabel.enabled = true;
            LocalizationManager.LocalizeCustom(m_SecondaryLabel, i_Secondary);
        }
        else
        {
            m_SecondaryLabel.enabled = false;
        }

        CreateReward(i_UnlockTpe);
    }

    private void CreateReward(UnlockableManager.UnlockType i_UnlockTpe)
    {
        GameObject rewardPrefab = GetRewardPrefab(i_UnlockTpe);
        rewardPrefab = Instantiate(rewardPrefab,m_RewardContainer);

        GameMode mode;
        switch (i_UnlockTpe)
        {
            case UnlockableManager.UnlockType.GameMode_Hockey:
                // Strips the nine-character "GameMode_" prefix, so GameMode_Hockey parses as the
                // GameMode value Hockey.
                mode = (GameMode)Enum.Parse(typeof(GameMode), i_UnlockTpe.ToString().Remove(0,9));
                rewardPrefab.GetComponent<RewardUnlockedGameMode>().Setup(mode);
                break;

            case UnlockableManager.UnlockType.ExtremeChaos:
                rewardPrefab.GetComponent<RewardUnlockedSetting>().Setup(LocalizationManager.GetString(LocID.Setting_ChaosMode), LocalizationManager.GetString(LocID.Setting_Extreme));
                break;

            default:
                mode = (GameMode)Enum.Parse(typeof(GameMode), i_UnlockTpe.ToString().Remove(0, 7));
                rewardPrefab.GetComponent<RewardUnlockedSetting>().Setup(LocalizationManager.GetString(LocID.Setting_GameRules), LocalizationManager.GetString(LocID.Setting_Points));
                break;
        }
    }

    private GameObject GetRewardPrefab(UnlockableManager.UnlockType i_UnlockTpe)
    {
        //Video
        if(i_UnlockTpe == UnlockableManager.UnlockType.GameMode_Hockey)
        {
            return m_RewardPrefabs[(int)RewardType.GameMode];
        }

        //Setting
        return m_RewardPrefabs[(int)RewardType.Setting];
    }
    protected override void OnFadeOutDone()
    {
        base.OnFadeOutDone();

        // Called only after the base fade-out handling has run.
        UnlockableManager.OnPopupClosed();
    }
}
