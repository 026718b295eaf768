/*
 * Shows total playtime, games played and one row per unlockable from UnlockableManager, each drawn
 * with the achievement row prefab; when the window's fade out ends, the main menu opens again.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class UnlockedContentWindow : BaseNavigationWindow
{
    [Header("Unlocked Content Window")]
    [SerializeField] private AchievementElement m_ElementPrefab = null;
    [SerializeField] private Transform m_ElementContainer = null;

    [Header("Localization")]
    [SerializeField] private TextMeshProUGUI m_TitleLabel = null;
    [SerializeField] private TextMeshProUGUI m_PlaytimeLabel = null;
    [SerializeField] private TextMeshProUGUI m_PlaytimeValueLabel = null;
    [SerializeField] private TextMeshProUGUI m_GamesLabel = null;
    [SerializeField] private TextMeshProUGUI m_GamesValueLabel = null;

    public override void Setup(int i_ControllerID)
    {
        base.Setup(i_ControllerID);

        UILegend legend = GetComponentInChildren<UILegend>();
        if (legend != null)
            legend.Setup(i_ControllerID);

        LocalizationManager.Localize(m_TitleLabel, LocID.Button_UnlockedContent);

        // Saved playtime plus the running session's, in seconds.
        TimeSpan playtime = TimeSpan.FromSeconds(UnlockableManager.TotalPlaytime + UnlockableManager.CurrentPlaytimeValue);
        LocalizationManager.Localize(m_PlaytimeLabel, LocID.UI_TotalPlaytime);
        // Hours are not wrapped at 24: 90,000 seconds give 25 hours and 0 minutes, shown as 25:00;
        // minutes always take two digits.
        LocalizationManager.LocalizeCustom(m_PlaytimeValueLabel, string.Format("{0}:{1:00}", (int)playtime.TotalHours, playtime.Minutes));

        LocalizationManager.Localize(m_GamesLabel, LocID.UI_TotalGames);
        LocalizationManager.LocalizeCustom(m_GamesValueLabel, UnlockableManager.TotalGamesPlayed.ToString());

        List<UnlockableManager.UnlockDisplayInfo> infos = UnlockableManager.GetDisplayInfos;
        // The rows are created here and the window keeps no list of them.
        for (int i = 0; i < infos.Count; i++)
        {
            AchievementElement element = Instantiate(m_ElementPrefab, m_ElementContainer);
            // The main text becomes the name and the secondary text goes in the value column.
            element.Setup(infos[i].m_Main, infos[i].m_Description, infos[i].m_Secondary, infos[i].m_IsUnlocked);
        }
    }

    protected override void OnFadeOutDone()
    {
        base.OnFadeOutDone();

        // Same return as from the achievements window: the main menu on top, deactivating the
        // windows under it.
        Singleton<WindowManager>.Instance.AddWindow(WindowID.MainMenuWindow, -1, true);
    }
}
