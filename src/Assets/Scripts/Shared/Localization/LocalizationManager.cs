/*
 * Static front for the active language's LocalizationData. Setup loads each AvailableLanguage's
 * bundle in turn and records the languages whose data is marked available. SetLanguage loads the
 * chosen bundle, keeps it alive through AssetBundleManager, swaps m_Data and raises
 * m_OnLanguageChanged when the language changed. Every lookup forwards to m_Data, so SetLanguage
 * must run before any of them, and IsInitialized reports whether it has.
 */
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;

public static class LocalizationManager
{
    public static System.Action m_OnLanguageChanged;

    private const SystemLanguage DEFAULT_LANGUAGE = SystemLanguage.English;
    private const string PREFIX_BUNDLE = "localization/";

    private static AssetBundle m_CurrentBundle;
    private static LocalizationData m_Data;
    private static SystemLanguage m_CurrentLanguage = SystemLanguage.English;
    private static List<SystemLanguage> m_AvailableLanguages;

    public static bool IsInitialized => m_Data != null;
    public static List<SystemLanguage> AvailableLanguages => m_AvailableLanguages;
    public static SystemLanguage CurrentLanguage => m_CurrentLanguage;

    /// <summary>
    /// Names must match SystemLanguage members, because Setup parses them into that enum. Their
    /// lowercase forms name the bundles and assets.
    /// </summary>
    enum AvailableLanguage
    {
        ChineseSimplified,
        English,
        French,
        German,
        Italian,
        Japanese,
        Korean,
        Portuguese,
        Russian,
        Spanish,
    }

    public static string GetString(LocID i_Key, params string[] i_Formats)
    {
        return GetString(i_Key.ToString(), i_Formats);
    }
    public static string GetString(string i_Key, params string[] i_Formats)
    {
        return m_Data.GetString(i_Key, i_Formats);
    }

    public static void Localize(TMP_Text i_TMPText, LocID i_Key, params string[] i_Formats)
    {
        Localize(i_TMPText, i_Key.ToString(), i_Formats);
    }
    public static void Localize(TMP_Text i_TMPText, string i_Key, params string[] i_Formats)
    {
        m_Data.Localize(i_TMPText, i_Key, i_Formats);
    }

    public static void LocalizeCustom(TMP_Text i_TMPText, string i_CustomText, params string[] i_Formats)
    {
        m_Data.LocalizeCustom(i_TMPText, i_CustomText, i_Formats);
    }

    public static void UpdateFont(TMP_Text i_TMPText, bool i_OnlyMaterial = false)
    {
        m_Data.UpdateFont(i_TMPText, i_OnlyMaterial);
    }

    public static void Setup()
    {
        if (m_AvailableLanguages == null)
        {
            m_AvailableLanguages = new List<SystemLanguage>();
            var availableLanguages = System.Enum.GetNames(typeof(AvailableLanguage));

            AssetBundle bundle = null;

            // Get only available localization data
            for (int i = 0; i < availableLanguages.Length; i++)
            {
                // Example: ChineseSimplified probes bundle localization/chinesesimplified for an
                // asset named chinesesimplified.
                string lang = availableLanguages[i].ToLower();
                string bundlePath = Path.Combine(PREFIX_BUNDLE, lang);
                string assetName = lang;
                LocalizationData locData = AssetBundleManager.LoadAsset<LocalizationData>(ref bundle, bundlePath, assetName);
                if (locData != null && locData.IsAvailable)
                {
                    m_AvailableLanguages.Add((SystemLanguage)System.Enum.Parse(typeof(SystemLanguage), availableLanguages[i]));
                }

                // Each probed bundle is unloaded with its assets before the next language is
                // tried. Only SetLanguage keeps a bundle loaded.
                bundle.Unload(true);
            }
        }
    }

    public static void SetLanguage(SystemLanguage i_Language)
    {
        if (m_AvailableLanguages == null) Setup();

        // Unknown means follow the device language when data exists for it, and English otherwise.
        if(i_Language == SystemLanguage.Unknown)
        {
            SystemLanguage appLang = Application.systemLanguage;
            if (m_AvailableLanguages.Contains(appLang)) i_Language = appLang;
            else i_Language = DEFAULT_LANGUAGE;
        }

        // Computed before the swap. The bundle is reloaded on every call, but the event fires only
        // when the language differs.
        bool wasLanguageRefreshed = m_CurrentLanguage != i_Language;
        m_CurrentLanguage = i_Language;

        // The previous bundle leaves keep-alive and is unloaded with its assets, so the old m_Data
        // becomes invalid until the new one is assigned.
        if (m_CurrentBundle != null)
        {
            Singleton<AssetBundleManager>.Instance.RemoveBundleKeepAlive(m_CurrentBundle);
            m_CurrentBundle.Unload(true);
        }

        string assetName = i_Language.ToString().ToLower();
        m_CurrentBundle = AssetBundleManager.LoadBundle(Path.Combine(PREFIX_BUNDLE, assetName));

        Singleton<AssetBundleManager>.Instance.KeepBundleAlive(m_CurrentBundle);

        m_Data = m_CurrentBundle.LoadAsset<LocalizationData>(assetName);

        if (wasLanguageRefreshed) m_OnLanguageChanged?.Invoke();
    }

    /// <summary>
    /// Steps one place forward or back through the available list, bounded by Wrap between 0 and
    /// Count-1. If the current language is not in the list, IndexOf gives -1, so stepping forward
    /// starts at 0.
    /// </summary>
    public static void SelectNextLanguage(bool i_SelectNext)
    {
        int index = m_AvailableLanguages.IndexOf(m_CurrentLanguage);
        index += i_SelectNext ? 1 : -1;
        index = index.Wrap(0, m_AvailableLanguages.Count - 1);
        SetLanguage(m_AvailableLanguages[index]);
    }
}
