/*
 * Lists achievements one category at a time. Setup fills the header labels, collects the
 * categories that hold at least one achievement and shows the first. Left or right input then
 * moves between categories with wrap-around. Each shown category rebuilds its rows from
 * AchievementManager, destroying the previous ones. When the window's fade out ends, the main menu
 * opens again.
 */
using System.Collections.Generic;
using JALVIBEX.Input;
using TMPro;
using UnityEngine;

public class AchievementsWindow : BaseNavigationWindow
{
    [Header("Achievements Window")]
    [SerializeField] private AchievementElement m_ElementPrefab = null;
    [SerializeField] private Transform m_ElementContainer = null;

    [Header("Localization")]
    [SerializeField] private TextMeshProUGUI m_TitleLabel = null;
    [SerializeField] private TextMeshProUGUI m_CategoryLabel = null;
    [SerializeField] private TextMeshProUGUI m_CategoryProgressLabel = null;
    [SerializeField] private TextMeshProUGUI m_TotalProgressLabel = null;
    [SerializeField] private TextMeshProUGUI m_CoinsLabel = null;
    [SerializeField] private TextMeshProUGUI m_CoinsValueLabel = null;

    private List<AchievementManager.Category> m_Categories = new List<AchievementManager.Category>();
    private List<AchievementElement> m_Elements = new List<AchievementElement>();
    /// <summary>
    /// Index into m_Categories, not a Category value.
    /// </summary>
    private int m_CurrentCategory = 0;

    public override void Setup(int i_ControllerID)
    {
        base.Setup(i_ControllerID);

        UILegend legend = GetComponentInChildren<UILegend>();
        if (legend != null)
            legend.Setup(i_ControllerID);

        AchievementManager manager = Singleton<AchievementManager>.Instance;

        LocalizationManager.Localize(m_TitleLabel, LocID.Title_Achievements);
        LocalizationManager.LocalizeCustom(m_TotalProgressLabel, manager.Unlocked + "/" + manager.Total);
        LocalizationManager.Localize(m_CoinsLabel, LocID.Ach_Aeolis_Coins);
        // Four digits with leading zeros: 37 coins show as 0037.
        LocalizationManager.LocalizeCustom(m_CoinsValueLabel, manager.Coins.ToString("0000"));

        // Only the categories that hold achievements
        m_Categories.Clear();
        for (int i = 0; i < manager.Total; i++)
        {
            // Each info's category string must be a name of the Category enum, or Enum.Parse
            // throws.
            AchievementManager.Category category = (AchievementManager.Category)System.Enum.Parse(typeof(AchievementManager.Category), manager.GetInfoByIndex(i).Category);
            if (!m_Categories.Contains(category))
                m_Categories.Add(category);
        }
        // Sorted by enum value, so the lowest declared category that has achievements comes first.
        m_Categories.Sort();

        ShowCategory(0);
    }

    public void ChangeCategory(bool i_Next)
    {
        if (m_Categories.Count == 0)
            return;

        PlayNavigateSound();
        // With three categories, next from index 2 gives 0 and previous from 0 gives 2.
        ShowCategory((m_CurrentCategory + (i_Next ? 1 : -1)).Wrap(0, m_Categories.Count - 1));
    }

    private void ShowCategory(int i_Index)
    {
        m_CurrentCategory = i_Index;

        // Rows of the previous category are destroyed first; Destroy takes effect at the end of
        // the frame, so for that frame both sets are children of the container.
        for (int i = 0; i < m_Elements.Count; i++)
            Destroy(m_Elements[i].gameObject);
        m_Elements.Clear();

        // With no category the list stays empty and the category labels keep their last text.
        if (m_Categories.Count == 0)
            return;

        AchievementManager manager = Singleton<AchievementManager>.Instance;
        AchievementManager.Category category = m_Categories[i_Index];

        int unlocked, total;
        manager.GetUnlockedAndTotalByCategory(category, out unlocked, out total);
        LocalizationManager.Localize(m_CategoryLabel, GetCategoryLocID(category));
        LocalizationManager.LocalizeCustom(m_CategoryProgressLabel, unlocked + "/" + total);

        List<AchievementManager.Info> infos = manager.GetInfosByCategory(category.ToString());
        for (int i = 0; i < infos.Count; i++)
        {
            AchievementManager.Info info = infos[i];
            AchievementManager.AchievementSaveInfo saveInfo = manager.GetSaveInfoByID(info.m_ID);

            // Stays empty when the achievement has no target, so the row shows no value.
            string progress = "";
            if (info.HasTarget)
            {
                // Progress never shows above the target: 12 of 10 shows as 10/10. Bitwise
                // achievements count from CurrentBitwise instead of m_Current.
                float current = Mathf.Min(info.IsBitwise ? saveInfo.CurrentBitwise() : saveInfo.m_Current, info.Target);
                // Float targets show one optional decimal, as in 2.5/3; other values are cast to
                // int, which drops any fraction.
                progress = info.IsFloatType ? current.ToString("0.#") + "/" + info.Target.ToString("0.#") : (int)current + "/" + (int)info.Target;
            }

            string description = info.RealDescription;

            AchievementElement element = Instantiate(m_ElementPrefab, m_ElementContainer);
            element.Setup(info.RealDisplayName, description, progress, saveInfo.m_IsUnlocked);
            m_Elements.Add(element);
        }
    }

    private static LocID GetCategoryLocID(AchievementManager.Category i_Category)
    {
        switch (i_Category)
        {
            case AchievementManager.Category.PerfectStorm: return LocID.PerfectStorm_Title;
            case AchievementManager.Category.Sportsball: return LocID.Sportsball_Title;
            case AchievementManager.Category.Dodgeball: return LocID.Dodgeball_Title;
            case AchievementManager.Category.SnowBall: return LocID.SnowballFight_Title;
            case AchievementManager.Category.Marble: return LocID.Collector_Title;
            case AchievementManager.Category.AirHockey: return LocID.Hockey_Title;
            default: return LocID.Ach_Category_General;
        }
    }

    protected override void Select(int i_ControllerID, InputDirection i_Direction)
    {
        // Left and right switch categories and stop here; other directions go to the base
        // navigation.
        if (i_Direction == InputDirection.Left || i_Direction == InputDirection.Right)
        {
            ChangeCategory(i_Direction == InputDirection.Right);
            return;
        }

        base.Select(i_ControllerID, i_Direction);
    }

    protected override void OnFadeOutDone()
    {
        base.OnFadeOutDone();

        // Back to the main menu, added on top with order -1 and deactivating the windows under it.
        Singleton<WindowManager>.Instance.AddWindow(WindowID.MainMenuWindow, -1, true);
    }
}
