/*
 * Popup announcing one achievement. SetupAchievement fills the title, name, description and coin
 * reward from the achievement's info, and starts a countdown that closes the window on its own.
 * The countdown runs on unscaled time and only outside the window's transitions.
 */
using TMPro;
using UnityEngine;

public class AchievementUnlockedWindow : BaseWindow
{
    [Header("Achievement Unlocked Window")]
    [SerializeField] private TextMeshProUGUI m_TitleLabel = null;
    [SerializeField] private TextMeshProUGUI m_NameLabel = null;
    [SerializeField] private TextMeshProUGUI m_DescriptionLabel = null;
    [SerializeField] private TextMeshProUGUI m_CoinsLabel = null;

    private const float MIN_DISPLAY_TIME = 0.5f;

    private float m_DisplayTimer;

    // Shown over the pause too
    protected override bool UseUnscaledTime { get { return true; } }

    protected override void Update()
    {
        base.Update();

        // A timer of 0, as before SetupAchievement, never counts down or closes the window.
        if (m_DisplayTimer > 0f && !m_IsInTransition)
        {
            m_DisplayTimer -= Time.unscaledDeltaTime;
            if (m_DisplayTimer <= 0f)
            {
                Close();
            }
        }
    }

    public void SetupAchievement(string i_ID)
    {
        AchievementManager.Info info = Singleton<AchievementManager>.Instance.GetInfoByID(i_ID);

        LocalizationManager.Localize(m_TitleLabel, LocID.Title_AchievementCompleted);
        LocalizationManager.LocalizeCustom(m_NameLabel, info.RealDisplayName);
        LocalizationManager.LocalizeCustom(m_DescriptionLabel, info.RealDescription);
        LocalizationManager.LocalizeCustom(m_CoinsLabel, "+" + info.Coins + " " + LocalizationManager.GetString(LocID.Ach_Aeolis_Coins));

        // Gone when the manager shows the next one
        m_DisplayTimer = Mathf.Max(MIN_DISPLAY_TIME, AchievementManager.DISPLAY_TIME - m_FadeInTime - m_FadeOutTime);
    }
}
