/*
 * Tracks progression unlocks in a static store that is read from and written to the save system
 * under one key. Init must run first. It loads the SaveInfo and pads its per-mode lists, and most
 * other members dereference that object, so they throw if called before Init. Each unlock method
 * changes SaveInfo once, appends the UnlockType to the unlock order, raises a reward popup and
 * saves. Popups are queued: a new one is set up only when no reward window exists, and
 * OnPopupClosed drops the shown entry and displays the next. Session playtime builds up in memory
 * until SavePlaytime adds it to the saved total.
 */
using JALVIBEX.Save;
using Games;
using System;
using System.Collections.Generic;
using UnityEngine;
public static class UnlockableManager {
    /// <summary>
    /// Points_ and GameMode_ members are looked up by name from a GameMode name, so each mode that
    /// can unlock needs a member spelled Points_&lt;mode&gt; or GameMode_&lt;mode&gt;, or
    /// Enum.Parse throws. Values count up from 0 after Generic = -1, so Points_Soccer is 1 and
    /// ExtremeChaos is 7. These ints are what m_UnlockOrder saves, so reordering members changes
    /// the meaning of stored data.
    /// </summary>
    public enum UnlockType {
        Generic = -1,
        Points_PerfectStorm,
        Points_Soccer,
        Points_Dodgeball,
        Points_SnowBallFight,
        Points_Collector,
        Points_Hockey,
        GameMode_Hockey,
        ExtremeChaos,
    }
    /// <summary>
    /// Modes that need UnlockGameMode before they count as unlocked. The array is empty, so
    /// GetDisplayInfos adds no GameMode rows and SetupInfo marks every padded mode entry as
    /// unlocked.
    /// </summary>
    private static readonly GameMode[] MODES_TO_UNLOCK = { };
    /// <summary>
    /// Wins a mode needs before its points rules unlock; with 1, the first win unlocks them.
    /// </summary>
    private const int GAMES_TO_WIN = 1;
    private const int PUCK_SCORED_NEEDED = 25;
    private const string UNLOCKABLES_SAVE_KEY = "Unlockables";
    /// <summary>
    /// Serialized whole by SaveGame. The two per-mode lists are indexed by (int)GameMode; SetupInfo
    /// pads them to GameMode.COUNT entries but never shrinks them.
    /// </summary>
    [Serializable]
    public class SaveInfo {
        public bool m_IsChaosExtremeUnlocked = false;
        public int m_PuckScored = 0;
        /// <summary>
        /// Win count per mode; AddWinToGameMode stops raising it once it reaches GAMES_TO_WIN.
        /// </summary>
        public List<int> m_UnlockedGameRulesPerMode = new List<int>();
        public List<bool> m_UnlockedGameMode = new List<bool>();
        public float m_TotalPlaytime;
        public int m_TotalGamesPlayed;
        /// <summary>
        /// UnlockType values stored as ints, in the order they were unlocked. Each unlock method's
        /// guard keeps an entry from being added twice.
        /// </summary>
        public List<int> m_UnlockOrder = new List<int>();
    }
    /// <summary>
    /// Seconds of unscaled time in the current session not yet added to m_TotalPlaytime. This value
    /// is not saved by itself, so it is lost unless SavePlaytime runs.
    /// </summary>
    private static float m_CurrentPlaytime = 0.0f;
    private static SaveInfo m_SaveInfo;
    /// <summary>
    /// Pending reward popups. Index 0 is the one on screen, because Unlock queues the entry it
    /// shows and OnPopupClosed removes the head.
    /// </summary>
    private static List<UnlockDisplayInfo> m_QueuedUnlocked = new List<UnlockDisplayInfo>();
    public struct UnlockDisplayInfo {
        public UnlockType m_UnlockType;
        public string m_Main;
        public string m_Description;
        public string m_Secondary;
        public bool m_IsUnlocked;
        /// <summary>
        /// m_IsUnlocked always starts false; GetDisplayInfos sets it after construction.
        /// </summary>
        public UnlockDisplayInfo(UnlockType i_UnlockType, string i_Main, string i_Description, string i_Secondary = null) {
            m_UnlockType = i_UnlockType;
            m_Main = i_Main;
            m_Description = i_Description;
            m_Secondary = i_Secondary;
            m_IsUnlocked = false;
        }
    }
    /// <summary>
    /// Gives the same answer as AtLeastOnePointsUnlocked, but goes through IsPointsUnlocked for
    /// each mode below GameMode.COUNT.
    /// </summary>
    public static bool IsAnyPointsUnlocked() {
        int l_Count = (int)GameMode.COUNT;
        for (int m = 0; m < l_Count; m++) {
            if (IsPointsUnlocked((GameMode)m))
                return true;
        }
        return false;
    }
    /// <summary>
    /// GameMode.COUNT is a sentinel default meaning the mode currently being played, so a call with
    /// no argument checks the active mode's entry.
    /// </summary>
    public static bool IsPointsUnlocked(GameMode i_Mode = GameMode.COUNT) {
        i_Mode = i_Mode == GameMode.COUNT ? GameModeManager.CurrentGameMode : i_Mode;
        int l_Index = (int)i_Mode;
        // True once that mode's win count reaches GAMES_TO_WIN. An index beyond the padded list
        // throws.
        return m_SaveInfo.m_UnlockedGameRulesPerMode[l_Index] >= GAMES_TO_WIN;
    }
    public static bool IsGameModeUnlocked(GameMode i_Mode = GameMode.COUNT) {
        i_Mode = i_Mode == GameMode.COUNT ? GameModeManager.CurrentGameMode : i_Mode;
        int l_Index = (int)i_Mode;
        return m_SaveInfo.m_UnlockedGameMode[l_Index];
    }
    public static bool AtLeastOnePointsUnlocked {
        get {
            int l_Count = (int)GameMode.COUNT;
            for (int m = 0; m < l_Count; m++) {
                if (m_SaveInfo.m_UnlockedGameRulesPerMode[m] >= GAMES_TO_WIN) {
                    return true;
                }
            }
            return false;
        }
    }
    public static bool IsChaosExtremeUnlocked { get { return m_SaveInfo.m_IsChaosExtremeUnlocked; } }
    public static float TotalPlaytime { get { return m_SaveInfo.m_TotalPlaytime; } }
    public static float CurrentPlaytimeValue { get { return m_CurrentPlaytime; } }
    public static int TotalGamesPlayed {
        get { return m_SaveInfo.m_TotalGamesPlayed; }
        set {
            m_SaveInfo.m_TotalGamesPlayed = value;
            // Each assignment is written through Save at once, which also shows the saving overlay
            // on success.
            Save();
        }
    }
    public static List<int> UnlockOrder { get { return m_SaveInfo.m_UnlockOrder; } }
    /// <summary>
    /// Builds the rows of the unlock list afresh on every read, in this order: one per mode in
    /// MODES_TO_UNLOCK, one points row per mode below GameMode.UNKNOWN, Extreme Chaos, then
    /// accessory and alternate-color progress from ShopManager.
    /// </summary>
    public static List<UnlockDisplayInfo> GetDisplayInfos {
        get {
            var result = new List<UnlockDisplayInfo>();
            var prefix = string.Empty;
            var suffix = string.Empty;
            var description = string.Empty;
            UnlockDisplayInfo displayInfo = new UnlockDisplayInfo();
            for (int i = 0; i < MODES_TO_UNLOCK.Length; i++) {
                prefix = LocalizationManager.GetString(LocID.Reward_NewGameMode);
                suffix = LocalizationManager.GetString(Singleton<GameModeManager>.Instance.GetGameTitle(MODES_TO_UNLOCK[i]));
                description = LocalizationManager.GetString(LocID.Reward_NewGameMode_Description);
                // Any {0} in the localized description is replaced with the mode title.
                description = string.Format(description, suffix);
                UnlockType l_UnlockType = (UnlockType)Enum.Parse(typeof(UnlockType), $"GameMode_{MODES_TO_UNLOCK[i].ToString()}");
                displayInfo = new UnlockDisplayInfo(l_UnlockType, prefix, description, suffix);
                displayInfo.m_IsUnlocked = IsGameModeUnlocked(MODES_TO_UNLOCK[i]);
                result.Add(displayInfo);
            }
            int l_Count = (int)GameMode.UNKNOWN;
            for (int i = 0; i < l_Count; ++i) {
                GameMode l_Mode = (GameMode)i;
                prefix = LocalizationManager.GetString(LocID.Reward_NewGameRules);
                suffix = LocalizationManager.GetString(Singleton<GameModeManager>.Instance.GetGameTitle(l_Mode));
                description = LocalizationManager.GetString(LocID.Reward_NewGameRules_Description);
                description = string.Format(description, suffix);
                // Maps the mode to its points UnlockType by name; for example, a mode named Hockey
                // gives Points_Hockey.
                UnlockType l_UnlockType = (UnlockType)Enum.Parse(typeof(UnlockType), $"Points_{l_Mode.ToString()}");
                displayInfo = new UnlockDisplayInfo(l_UnlockType, prefix, description, suffix);
                displayInfo.m_IsUnlocked = IsPointsUnlocked(l_Mode);
                result.Add(displayInfo);
            }
            prefix = LocalizationManager.GetString(LocID.Reward_ExtremeChaos);
            description = LocalizationManager.GetString(LocID.Reward_ExtremeChaos_Description);
            displayInfo = new UnlockDisplayInfo(UnlockType.ExtremeChaos, prefix, description);
            displayInfo.m_IsUnlocked = IsChaosExtremeUnlocked;
            result.Add(displayInfo);
            prefix = LocalizationManager.GetString(LocID.UI_Accessories);
            // Shows progress as bought/total, for example 3/10. The row counts as unlocked only
            // when every accessory is bought.
            suffix = $"{ShopManager.BoughtAccessories}/{ShopManager.AccessoriesCount}";
            displayInfo = new UnlockDisplayInfo(UnlockType.Generic, prefix, string.Empty, suffix);
            displayInfo.m_IsUnlocked = ShopManager.BoughtAccessories == ShopManager.AccessoriesCount;
            result.Add(displayInfo);
            prefix = LocalizationManager.GetString(LocID.UI_AlternateColors);
            suffix = $"{ShopManager.BoughtAlternateColors}/{ShopManager.AlternateColorsCount}";
            displayInfo = new UnlockDisplayInfo(UnlockType.Generic, prefix, string.Empty, suffix);
            displayInfo.m_IsUnlocked = ShopManager.BoughtAlternateColors == ShopManager.AlternateColorsCount;
            result.Add(displayInfo);
            return result;
        }
    }
    /// <summary>
    /// Must run before any member that reads the save data.
    /// </summary>
    public static void Init() {
        Load();
    }
    //---------------------------- Game Mode Points ------------------------------------
    public static void AddWinToGameMode(GameMode i_Mode) {
        // Once the count reaches GAMES_TO_WIN, the guard skips the body, so later wins neither
        // save nor unlock again. With GAMES_TO_WIN at 1, a first win moves the count from 0 to 1,
        // records the unlock, queues the popup and saves.
        int l_Index = (int)i_Mode;
        if (m_SaveInfo.m_UnlockedGameRulesPerMode[l_Index] < GAMES_TO_WIN) {
            m_SaveInfo.m_UnlockedGameRulesPerMode[l_Index]++;
            if (m_SaveInfo.m_UnlockedGameRulesPerMode[l_Index] >= GAMES_TO_WIN) {
                // The reward heading becomes the popup's main text. The mode title becomes its
                // secondary text and the {0} value in the description.
                string l_Suffix = LocalizationManager.GetString(LocID.Reward_NewGameRules);
                string l_Prefix = LocalizationManager.GetString(Singleton<GameModeManager>.Instance.GetGameTitle(i_Mode));
                string l_Desc = LocalizationManager.GetString(LocID.Reward_NewGameRules_Description);
                l_Desc = string.Format(l_Desc, l_Prefix);
                // If UnlockType has no matching Points_ member, this throws after the win was
                // counted in memory but before Save runs.
                int l_UnlockType = (int)Enum.Parse(typeof(UnlockType), $"Points_{i_Mode.ToString()}");
                m_SaveInfo.m_UnlockOrder.Add(l_UnlockType);
                Unlock((UnlockType)l_UnlockType, l_Suffix, l_Desc, l_Prefix, true);
            }
            Save();
        }
    }
    //----------------------------- Chaos Extreme ------------------------------------
    public static void UnlockChaosExtreme() {
        // The flag guard makes repeat calls do nothing, so the unlock order and the popup each get
        // one entry.
        if (m_SaveInfo.m_IsChaosExtremeUnlocked == false) {
            string suffix = LocalizationManager.GetString(LocID.Reward_ExtremeChaos);
            string prefix = LocalizationManager.GetString(LocID.Reward_ExtremeChaos_Description);
            m_SaveInfo.m_IsChaosExtremeUnlocked = true;
            m_SaveInfo.m_UnlockOrder.Add((int)UnlockType.ExtremeChaos);
            Unlock(UnlockType.ExtremeChaos, suffix, prefix, null, true);
            Save();
        }
    }
    //------------------------------ Game Mode -------------------------------------
    public static void UnlockGameMode(GameMode i_Mode) {
        int l_Index = (int)i_Mode;
        // Already-unlocked modes return at once. A first unlock flips the flag, records
        // GameMode_<mode> in the unlock order, queues the popup and saves.
        if (!m_SaveInfo.m_UnlockedGameMode[l_Index]) {
            m_SaveInfo.m_UnlockedGameMode[l_Index] = true;
            string l_Suffix = LocalizationManager.GetString(LocID.Reward_NewGameMode);
            string l_Prefix = LocalizationManager.GetString(Singleton<GameModeManager>.Instance.GetGameTitle(i_Mode));
            string l_Desc = LocalizationManager.GetString(LocID.Reward_NewGameMode_Description);
            l_Desc = string.Format(l_Desc, l_Prefix);
            int l_UnlockType = (int)Enum.Parse(typeof(UnlockType), $"GameMode_{i_Mode.ToString()}");
            m_SaveInfo.m_UnlockOrder.Add(l_UnlockType);
            Unlock((UnlockType)l_UnlockType, l_Suffix, l_Desc, l_Prefix, true);
            Save();
        }
    }
    //------------------------------ Unlock -------------------------------------
    public static void OnPopupClosed() {
        // Drops the popup that just closed, then shows the next queued one. It passes i_Queue
        // false because that entry already sits at the head of the queue.
        m_QueuedUnlocked.RemoveAt(0);
        if (m_QueuedUnlocked.Count > 0) {
            Unlock(m_QueuedUnlocked[0].m_UnlockType, m_QueuedUnlocked[0].m_Main, m_QueuedUnlocked[0].m_Description, m_QueuedUnlocked[0].m_Secondary, false);
        }
    }
    /// <summary>
    /// Sets up the reward popup only when GetWindow returns none. Otherwise the info waits in the
    /// queue until OnPopupClosed reaches it.
    /// </summary>
    private static void Unlock(UnlockType i_UnlockType, string i_Main, string i_Description, string i_Secondary = null, bool i_Queue = true) {
        // Used to crash in tests if window is null
        if (Singleton<WindowManager>.Instance.GetWindow(WindowID.RewardUnlockedPopup) == null) {
            Singleton<WindowManager>.Instance.AddWindow(WindowID.RewardUnlockedPopup);
            RewardUnlockedWindow l_RewardUnlockedWindow = (RewardUnlockedWindow)Singleton<WindowManager>.Instance.GetWindow(WindowID.RewardUnlockedPopup);
            l_RewardUnlockedWindow.transform.localPosition = Vector3.forward * -700;
            l_RewardUnlockedWindow.Setup(i_UnlockType, i_Main, i_Description, i_Secondary);
        }
        // New unlocks pass true, so the queue holds the shown popup as well as later ones.
        // OnPopupClosed passes false so its entry is not added twice.
        if (i_Queue) {
            m_QueuedUnlocked.Add(new UnlockDisplayInfo(i_UnlockType, i_Main, i_Description, i_Secondary));
        }
    }
    public static bool CanUnlockHockey() {
        return false;
    }
    //------------------------------ Puck -------------------------------------
    public static void AddToPuckScored() {
    }
    //------------------------------ Save -------------------------------------
    public static void UpdatePlaytime() {
        // Unscaled time keeps counting while Time.timeScale is 0, for example during a pause.
        m_CurrentPlaytime += Time.unscaledDeltaTime;
    }
    public static void SavePlaytime() {
        // Adds the session time to the total and zeroes it, so the same seconds are not added
        // again on the next call.
        if (m_SaveInfo != null) {
            m_SaveInfo.m_TotalPlaytime += m_CurrentPlaytime;
            m_CurrentPlaytime = 0;
            Save();
        } else
            Debug.LogError("Couldn't save playtime since SaveInfo is null!");
    }
    /// <summary>
    /// Resets all progress, including unsaved session playtime, and writes the reset data.
    /// </summary>
    public static void ClearSave() {
        m_CurrentPlaytime = 0;
        m_SaveInfo = new SaveInfo();
        SetupInfo();
        Save();
    }
    private static void Save() {
        // A failed write is logged, and the saving overlay is not shown.
        try {
            SaveGame.Save(UNLOCKABLES_SAVE_KEY, m_SaveInfo);
        } catch (Exception e) {
            Debug.LogException(e);
            return;
        }
        SavingOverlayWindow.Show();
    }
    private static void Load() {
        try {
            // If loading throws, the error is logged and m_SaveInfo keeps its previous value; that
            // is null on first load, and SetupInfo then replaces it with defaults.
            m_SaveInfo = SaveGame.Load<SaveInfo>(UNLOCKABLES_SAVE_KEY);
        } catch (Exception e) {
            Debug.LogError(e);
        }
        SetupInfo();
    }
    /// <summary>
    /// Creates defaults when nothing was loaded and pads both per-mode lists up to GameMode.COUNT,
    /// so every mode index is valid; for example, a list of 4 with a COUNT of 6 gets two entries
    /// appended. It saves only if something changed.
    /// </summary>
    private static void SetupInfo() {
        bool l_IsDirty = false;
        if (m_SaveInfo == null) {
            m_SaveInfo = new SaveInfo();
            l_IsDirty = true;
        }
        int l_AmountOfGameModes = (int)GameMode.COUNT;
        if (m_SaveInfo.m_UnlockedGameRulesPerMode.Count < l_AmountOfGameModes) {
            int l_Count = l_AmountOfGameModes - m_SaveInfo.m_UnlockedGameRulesPerMode.Count;
            for (int i = 0; i < l_Count; i++) {
                m_SaveInfo.m_UnlockedGameRulesPerMode.Add(0);
                l_IsDirty = true;
            }
        }
        if (m_SaveInfo.m_UnlockedGameMode.Count < l_AmountOfGameModes) {
            int l_Count = l_AmountOfGameModes - m_SaveInfo.m_UnlockedGameMode.Count;
            for (int i = 0; i < l_Count; i++) {
                // An entry not matched in MODES_TO_UNLOCK is stored as true, so that mode counts
                // as unlocked from the start. With the empty array, every added entry is true.
                bool l_IsLocked = Array.IndexOf<GameMode>(MODES_TO_UNLOCK, (GameMode)i) == -1;
                m_SaveInfo.m_UnlockedGameMode.Add(l_IsLocked);
                l_IsDirty = true;
            }
        }
        if (l_IsDirty) {
            Save();
        }
    }
}
