/*
 * Drives a three-page game setup menu: choose a game mode with a preview video, then adjust rules,
 * length, participants and CPU difficulty, and on a third page chaos mode and powerups. Left or
 * right input on the focused row goes through ChangeOptionValue to SettingsManager, PlayerManager,
 * DifficultyManager or the game mode cycle, and UpdateLabels then rewrites every row's text. Page
 * changes go through IncrementPage and DecrementPage, which copy the page into the static
 * m_CurrentGSPage, so Setup and Init reopen on the settings page until ResetPage is called.
 * Accepting the entry after the Powerups row either closes toward team selection in team modes or
 * opens a side-selection popup whose Yes starts the game.
 */
using JALVIBEX.Events;
using JALVIBEX;
using JALVIBEX.Input;
using JALVIBEX.Attributes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.Video;
using System;
using System.Linq;


public class GameSelectionWindow : BaseNavigationWindow
{
    [Header("Game Selection Params")]
    [SerializeField] private MultiText m_MainDescriptionLabels = default;
    [SerializeField] private MultiText m_GameTypeLabel = default;
    [SerializeField] private GameObject m_GameSelectFirstSelected = default;
    /// <summary>
    /// Focus target for the settings page when Points rules are unlocked; m_SettingsSecondSelected
    /// is used instead when they are not (see SettingsFirstSelected).
    /// </summary>
    [SerializeField] private GameObject m_SettingsFirstSelected = default;
    [SerializeField] private GameObject m_SettingsSecondSelected = default;
    [SerializeField] private GameObject m_AdvancedSettingsFirstSelected = default;
    [SerializeField] private Animator m_GameSelectAnimator = default;
    [SerializeField] private VideoPlayer m_GameVideoPlayer = default;
    [SerializeField] private Animator m_VideoPanelAnimator = default;
    [SerializeField] private Button m_GameRulesButton = default;
    [SerializeField] private Button m_StartGameButton = default;
    /// <summary>
    /// Indexed by Option value, so entries must follow the Option order; UpdateLabels indexes every
    /// Option value into this array.
    /// </summary>
    [FollowEnum(typeof(Option))]
    [SerializeField] private OptionInfo[] m_OptionInfos = default;
    /// <summary>
    /// Indexed by option minus Option.ChaosMode: entry 0 is ChaosMode, entry 1 is Powerups.
    /// </summary>
    [FollowEnum(typeof(AdvSettings))]
    [SerializeField] private AdvSettingsInfo[] m_AdvSettingsInfos = default;

    [Header("Localization")]
    [SerializeField] private TextMeshProUGUI m_TitleLabel = default;
    [SerializeField] private MultiText m_AdvancedSettingsButtonLabels = default;
    [SerializeField] private MultiText m_StartGameBtnLabels = default;

    [Header("Demo")]
    [SerializeField] private TextMeshProUGUI m_LockedLabel = default;
    /// <summary>
    /// Tinted grey while the selected game mode is locked.
    /// </summary>
    [SerializeField] private SpriteRenderer m_VideoRenderTexture = default;

    /// <summary>
    /// Values double as SelectableIdentifier IDs and indices into m_OptionInfos; ChaosMode (5) and
    /// Powerups (6) are reused by AdvSettings, so reordering changes page boundaries.
    /// </summary>
    private enum Option { GameSelection, GameType, Time, CPU, CPUDifficulty, ChaosMode, Powerups }
    private readonly int m_NbOfOptions = Enum.GetNames(typeof(Option)).Length;
    /// <summary>
    /// The last GameMode value is left out, so IncreaseGameMode cycles from 0 to Length - 2.
    /// </summary>
    private readonly int m_NbOfGameMode = Enum.GetNames(typeof(GameMode)).Length - 1;
    private readonly int m_SettingsHash = Animator.StringToHash("Settings");
    private readonly int m_AdvancedSettingsHash = Animator.StringToHash("AdvancedSettings");
    private readonly int m_VideoLoadedHash = Animator.StringToHash("VideoLoaded");
    /// <summary>
    /// Cleared on each game mode change and set again by OnVideoPrepared; game mode switching is
    /// ignored while it is false.
    /// </summary>
    private bool m_IsVideoPrepared = false;
    /// <summary>
    /// The first prepared clip only marks the video ready and does not fire the VideoLoaded
    /// trigger.
    /// </summary>
    private bool m_IsFirstVideo = true;
    private bool m_KeepCurrentOptions = false;

    private int m_PreviousCPU = -1;

    /// <summary>
    /// Option row under focus, taken from the focused selectable's SelectableIdentifier ID.
    /// </summary>
    private int m_CurrentOption = 0;
    /// <summary>
    /// Row whose animator last received the Selected trigger; -1 means none, so the next
    /// UpdateOptions triggers the current row even if unchanged.
    /// </summary>
    private int m_LastOption = -1;
    /// <summary>
    /// -1 blocks left and right value changes in Select; page changes set it to the page's first
    /// row.
    /// </summary>
    private int m_SelectedOption = -1;
    /// <summary>
    /// ID of the focused selectable; negative for entries that are not option rows, which also
    /// blocks value changes.
    /// </summary>
    private int m_DisplayedOptionID = -1;

    private int m_CurrentGameMode = 0;

    /// <summary>
    /// Animator state entered directly when Init reopens the window on the settings page.
    /// </summary>
    private const string SETTINGS_STATE = "PNL_GameSelectFlow_IdleSettings";
    /// <summary>
    /// Static, so the page survives between window instances until ResetPage sets it back to the
    /// game select page.
    /// </summary>
    private static int m_CurrentGSPage; 

    /// <summary>
    /// Init and ChangeOptionValue make the rules button non-interactable when Points rules are
    /// locked for the mode, and focus then starts on the second settings control instead.
    /// </summary>
    private GameObject SettingsFirstSelected
    {
        get
        {
            if (!UnlockableManager.IsPointsUnlocked(GameModeManager.CurrentGameMode))
                return m_SettingsSecondSelected;
            return m_SettingsFirstSelected;
        }
    }

    /// <summary>
    /// One option row: its animator takes Selected, Unselected, Left and Right triggers, and every
    /// label in m_Labels receives the same value text; m_AlternativeLabel is only written for the
    /// CPU row.
    /// </summary>
    [Serializable]
    private class OptionInfo
    {
        public Animator m_Animator = default;
        public MultiText m_TitleLabels = default;
        public TextMeshProUGUI[] m_Labels = default;
        public TextMeshProUGUI m_AlternativeLabel = default;

        public void Localize(string i_LocID)
        {
            for (int i = 0; i < m_Labels.Length; i++)
                LocalizationManager.Localize(m_Labels[i], i_LocID);
        }

        public void LocalizeCustom(string i_Loc)
        {
            for (int i = 0; i < m_Labels.Length; i++)
                LocalizationManager.LocalizeCustom(m_Labels[i], i_Loc);
        }

        public void SetText(string i_Text)
        {
            for (int i = 0; i < m_Labels.Length; i++)
                m_Labels[i].text = i_Text;
        }
    }

    /// <summary>
    /// One page per GSState value, so three pages.
    /// </summary>
    protected override int NbOfPages => Enum.GetNames(typeof(GSState)).Length;
    protected override bool ForceBackButton => true;
    private enum GSState { GameSelect, Settings, AdvancedSettings }

    /// <summary>
    /// Description panel for an advanced setting, shown only while its row has focus.
    /// </summary>
    [Serializable]
    private class AdvSettingsInfo
    {
        public GameObject m_DescriptionGO = default;
        public TextMeshProUGUI m_DescriptionLabel = default;
        /// <summary>
        /// Holds a LocID name as a string, passed straight to LocalizationManager.Localize.
        /// </summary>
        [Enum(typeof(LocID), true)]
        public string m_DescriptionLoc = default;
    }

    /// <summary>
    /// Equal to Option values 5 and 6, so subtracting ChaosMode gives an m_AdvSettingsInfos index,
    /// and OnAccept uses them to split the settings page by sibling index.
    /// </summary>
    private enum AdvSettings { ChaosMode = Option.ChaosMode, Powerups = Option.Powerups }


    /// <summary>
    /// Random rules are not kept when the window opens: they are replaced by Time rules at 120
    /// seconds and the Time row is retitled to match.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        if (SettingsManager.DisplayedGameType == SettingsManager.GameRules.Random)
        {
            SettingsManager.SetGameRules(SettingsManager.GameRules.Time);
            SettingsManager.SetGameTime(120f);
            m_OptionInfos[(int)Option.Time].m_TitleLabels.Localize(LocID.Setting_Time);
        }

        LocalizationManager.Localize(m_LockedLabel, LocID.UI_Locked);


        // Subscribed once here; UpdateSelectionVisuals relies on this callback to mark each newly
        // assigned clip as ready.
        m_GameVideoPlayer.prepareCompleted += OnVideoPrepared;
    }

    protected override void Update()
    {
        base.Update();
    }



    /// <summary>
    /// A game mode of -1 means a fresh open: first-to and length settings go back to their initial
    /// values and m_CurrentGameMode keeps its current value; any other value restores that mode and
    /// keeps the current settings.
    /// </summary>
    public void Setup(int i_ControllerID, int i_CurrentGameMode = -1)
    {
        base.Setup(i_ControllerID);

        m_KeepCurrentOptions = (i_CurrentGameMode != -1);

        if (m_KeepCurrentOptions)
            m_CurrentGameMode = i_CurrentGameMode;
        else
        {
            SettingsManager.SetInitialFirstTo();
            SettingsManager.SetInitialLength();
        }

        Init();
    }

    /// <summary>
    /// Rebuilds the window state for the page stored in m_CurrentGSPage, applies the game mode,
    /// localizes static labels and row titles, then refreshes visuals and value labels.
    /// </summary>
    private void Init()
    {
        m_SelectedOption = 0;

        // Reopening on a settings page: the animator jumps to the settings state with a
        // zero-length crossfade so no transition plays, and focus goes to the settings page's
        // first control.
        if (m_CurrentGSPage != 0)
        {
            m_FirstSelected = null;
            m_CurrentPage = 1;

            m_SelectedOption = Singleton<GameModeManager>.Instance.IsGameModeEnabled(GameModeManager.CurrentGameMode) ? 1 : 2;
            m_GameSelectAnimator.SetBool(m_SettingsHash, true);
            m_GameSelectAnimator.CrossFade(SETTINGS_STATE, 0f, 0);
            SetSelectedGameObject(SettingsFirstSelected);
        }

        Singleton<PlayerManager>.Instance.UpdateParticipants(true, true);

        // Resets focus tracking to the GameSelection row, so that row's animator object is the one
        // passed to UnselectAllButtons.
        m_CurrentOption = 0;

        Singleton<GameModeManager>.Instance.SetGameMode(m_CurrentGameMode);

        // When Points rules are locked for this mode, the rules button is disabled and rules are
        // forced to Time with 120 seconds.
        m_GameRulesButton.interactable = UnlockableManager.IsPointsUnlocked((GameMode)m_CurrentGameMode);
        if (!m_GameRulesButton.interactable)
        {
            SettingsManager.SetGameTime(120f);
            SettingsManager.ForceTimeGameRules();
            m_GameRulesButton.GetComponent<Animator>().SetTrigger(DISABLED_HASH);
        }

        UnselectAllButtons(m_OptionInfos[m_CurrentOption].m_Animator.gameObject);

        LocalizationManager.Localize(m_TitleLabel, LocID.Title_SelectGame);
        m_AdvancedSettingsButtonLabels.Localize(LocID.Setting_AdvancedSettings);
        m_StartGameBtnLabels.Localize(LocID.Legend_StartGame);

        // Sets each row title; GameSelection is skipped, and the Time row's title depends on which
        // rules are displayed.
        for (int i = 0; i < m_OptionInfos.Length; i++)
        {
            Option option = (Option)i;
            if (option == Option.GameSelection)
                continue;

            LocID locID = LocID.COUNT;
            switch (option)
            {
                case Option.GameType:
                    locID = LocID.Setting_GameRules;
                    break;
                case Option.Time:
                    switch (SettingsManager.DisplayedGameType)
                    {
                        case SettingsManager.GameRules.Time: locID = LocID.Setting_Time; break;
                        case SettingsManager.GameRules.Points: locID = LocID.Setting_GameRules_Points; break;
                        case SettingsManager.GameRules.Random: locID = LocID.Setting_GameLength; break;
                    }
                    break;
                case Option.CPU:
                    locID = LocID.Setting_Participants;
                    break;
                case Option.CPUDifficulty:
                    locID = LocID.Setting_CPUDifficulty;
                    break;

                case Option.ChaosMode:
                    locID = LocID.Setting_ChaosMode;
                    break;
                case Option.Powerups:
                    locID = LocID.Setting_Powerups;
                    break;
            }

            m_OptionInfos[i].m_TitleLabels.Localize(locID);
        }

        // Every description starts hidden; UpdateOptions shows only the one for the focused row.
        for (int i = 0; i < m_AdvSettingsInfos.Length; i++)
        {
            m_AdvSettingsInfos[i].m_DescriptionGO.SetActive(false);
            LocalizationManager.Localize(m_AdvSettingsInfos[i].m_DescriptionLabel, m_AdvSettingsInfos[i].m_DescriptionLoc);
        }

        UpdateSelectionVisuals();
        UpdateLabels();
    }

    /// <summary>
    /// Makes the next Init open on the game select page.
    /// </summary>
    public static void ResetPage()
    {
        m_CurrentGSPage = 0;
    }

    /// <summary>
    /// Clearing m_LastOption makes UpdateOptions fire the Selected trigger again, even on the same
    /// row.
    /// </summary>
    public override void SetFirstSelected()
    {
        m_LastOption = -1;

        base.SetFirstSelected();
    }


    /// <summary>
    /// Left and right change the focused row's value only while this window is active, a row is
    /// focused and no page transition runs; the base class still receives the direction in every
    /// case.
    /// </summary>
    protected override void Select(int i_ControllerID, InputDirection i_Direction)
    {
        if (m_IsActiveWindow && m_SelectedOption != -1 && m_DisplayedOptionID >= 0 && !IsInPageTransition)
        {
            if (i_Direction == InputDirection.Left)
                ChangeOptionValue((Option)m_CurrentOption, false);
            else if (i_Direction == InputDirection.Right)
                ChangeOptionValue((Option)m_CurrentOption, true);
        }

        base.Select(i_ControllerID, i_Direction);
    }

    /// <summary>
    /// Moves the selection highlight. For example, moving from Powerups (6) to CPU (3) sends
    /// Unselected to row 6, hides description 1 (6 - 5), then sends Selected to row 3.
    /// </summary>
    private void UpdateOptions()
    {
        if (m_LastOption == m_CurrentOption)
            return;

        if (m_LastOption != -1)
        {
            m_OptionInfos[m_LastOption].m_Animator.SetTrigger(UNSELECTED_HASH);

            if (m_LastOption >= (int)AdvSettings.ChaosMode)
            {
                int i = m_LastOption - (int)AdvSettings.ChaosMode;
                m_AdvSettingsInfos[i].m_DescriptionGO.SetActive(false);
            }
        }

        m_OptionInfos[m_CurrentOption].m_Animator.SetTrigger(SELECTED_HASH);

        if (m_CurrentOption >= (int)AdvSettings.ChaosMode)
        {
            int i = m_CurrentOption - (int)AdvSettings.ChaosMode;
            m_AdvSettingsInfos[i].m_DescriptionGO.SetActive(true);
        }

        m_LastOption = m_CurrentOption;
    }

    /// <summary>
    /// Applies one left or right step to a setting, then plays a sound, fires the row's Left or
    /// Right trigger and refreshes all labels, unless the step was ignored.
    /// </summary>
    private void ChangeOptionValue(Option i_Option, bool i_Increase)
    {
        bool updateSound = true;

        switch (i_Option)
        {
            case Option.GameSelection:
                // Game modes change only once the current clip is prepared and the first clip has
                // loaded; otherwise the input is ignored with no sound or label refresh.
                if (m_IsVideoPrepared && !m_IsFirstVideo)
                {
                    if (i_Increase)
                    {
                        // Steps past disabled modes; for example, with four modes, going up from 2
                        // when 3 is disabled wraps and stops at 0 if that mode is enabled.
                        IncreaseGameMode(true);
                        while (!Singleton<GameModeManager>.Instance.IsGameModeEnabled((GameMode)m_CurrentGameMode))
                            IncreaseGameMode(true);
                    }
                    else
                    {
                        IncreaseGameMode(false);
                        while (!Singleton<GameModeManager>.Instance.IsGameModeEnabled((GameMode)m_CurrentGameMode))
                            IncreaseGameMode(false);
                    }

                    // Blocks further mode changes until UpdateSelectionVisuals leads to
                    // OnVideoPrepared for the new mode's clip.
                    m_IsVideoPrepared = false;
                    Singleton<GameModeManager>.Instance.SetGameMode(m_CurrentGameMode);

                    m_GameRulesButton.interactable = UnlockableManager.IsPointsUnlocked((GameMode)m_CurrentGameMode);
                    if (!m_GameRulesButton.interactable)
                    {
                        m_GameRulesButton.GetComponent<Animator>().SetTrigger(DISABLED_HASH);
                        SettingsManager.ForceTimeGameRules();
                    }

                    SettingsManager.SetInitialFirstTo();

                    UpdateSelectionVisuals();
                }
                else
                {
                    updateSound = false;
                }
                break;
            case Option.GameType:
                // Changing rules also resets the Time row to that rule's default value and
                // retitles the row.
                SettingsManager.UpdateGameRules(i_Increase);
                switch (SettingsManager.DisplayedGameType)
                {
                    case SettingsManager.GameRules.Time:
                        SettingsManager.SetGameTime(120f);
                        m_OptionInfos[(int)Option.Time].m_TitleLabels.Localize(LocID.Setting_Time);
                        break;
                    case SettingsManager.GameRules.Points:
                        SettingsManager.SetInitialFirstTo();
                        m_OptionInfos[(int)Option.Time].m_TitleLabels.Localize(LocID.Setting_GameRules_Points);
                        break;
                    case SettingsManager.GameRules.Random:
                        SettingsManager.SetInitialLength();
                        m_OptionInfos[(int)Option.Time].m_TitleLabels.Localize(LocID.Setting_GameLength);
                        break;
                }
                
                break;
            case Option.Time:
                switch (SettingsManager.DisplayedGameType)
                {
                    case SettingsManager.GameRules.Time:
                        float gameTime = SettingsManager.GameTimeOption;
                        // Steps of 30 seconds; for example, 120 becomes 150, shown as 2:30 by
                        // UpdateLabels.
                        gameTime = i_Increase ? gameTime + 30f : gameTime - 30f;

                        SettingsManager.SetGameTime(gameTime);
                        break;
                    case SettingsManager.GameRules.Points:
                        SettingsManager.IncrementStockOrFirstTo(i_Increase);
                        break;
                    case SettingsManager.GameRules.Random:
                        SettingsManager.IncrementGameLength(i_Increase);
                        break;
                }
                
                break;
            case Option.CPU:
                Singleton<PlayerManager>.Instance.UpdateParticipants(i_Increase);
                break;
            case Option.CPUDifficulty:
                if (i_Increase)
                    Singleton<DifficultyManager>.Instance.IncreaseDifficulty(true);
                else
                    Singleton<DifficultyManager>.Instance.DecreaseDifficulty(true);
                break;
            case Option.ChaosMode:
                SettingsManager.UpdateChaosMode(i_Increase);
                break;
            case Option.Powerups:
                SettingsManager.UpdatePowerups(i_Increase);
                break;
        }

        if (updateSound)
        {
            // Slider sound on the settings page, navigation sound on the other pages.
            WwiseManager.Play(m_CurrentGSPage == (int)GSState.Settings ? SoundID.ui_menu_slider : SoundID.ui_menu_navigation, null);
            m_OptionInfos[(int)i_Option].m_Animator.SetTrigger(i_Increase ? RIGHT_HASH : LEFT_HASH);
            UpdateLabels();
        }
    }

    /// <summary>
    /// Steps the game mode index with wraparound; for example, with m_NbOfGameMode = 4, going up
    /// from 3 gives 0 and going down from 0 gives 3.
    /// </summary>
    private void IncreaseGameMode(bool i_Increase)
    {
        if (i_Increase)
        {
            m_CurrentGameMode++;
            if (m_CurrentGameMode >= m_NbOfGameMode)
                m_CurrentGameMode = 0;
        }
        else
        {
            m_CurrentGameMode--;
            if (m_CurrentGameMode < 0)
                m_CurrentGameMode = m_NbOfGameMode - 1;
        }
    }


    /// <summary>
    /// Shows the current mode's description, or UI_Locked when the mode is disabled, in which case
    /// the video is dimmed to 0.6 grey and the locked label appears.
    /// </summary>
    private void UpdateSelectionVisuals()
    {
        bool isUnlocked = Singleton<GameModeManager>.Instance.IsGameModeEnabled((GameMode)m_CurrentGameMode);

        string desc = isUnlocked ? Singleton<GameModeManager>.Instance.MainDescription : LocID.UI_Locked.ToString();
        m_MainDescriptionLabels.Localize(desc);

        m_VideoRenderTexture.color = isUnlocked ? Color.white : new Color(0.6f, 0.6f, 0.6f);
        m_LockedLabel.gameObject.SetActive(!isUnlocked);

        LocID teamLoc = Singleton<GameModeManager>.Instance.IsTeamMode ? LocID.UI_1v1or2v2 : LocID.UI_1v1;
        m_GameTypeLabel.Localize(teamLoc);

        // If the mode's clip is already assigned, OnVideoPrepared is called directly so switching
        // is allowed again; otherwise the new clip is assigned and stays not ready until
        // prepareCompleted fires.
        if (m_GameVideoPlayer.clip == Singleton<GameModeManager>.Instance.GameplayVideoClip)
            OnVideoPrepared(m_GameVideoPlayer);
        else
            m_GameVideoPlayer.clip = Singleton<GameModeManager>.Instance.GameplayVideoClip;
    }

    /// <summary>
    /// Rewrites every row's value text from current settings; rows that localize their own value
    /// set text to empty so SetText does not overwrite them.
    /// </summary>
    private void UpdateLabels()
    {
        string text = "";
        for (int i = 0; i < m_NbOfOptions; i++)
        {
            Option option = (Option)i;
            switch (option)
            {
                case Option.GameSelection:
                    text = "";
                    m_OptionInfos[i].Localize(Singleton<GameModeManager>.Instance.Title);
                    break;

                case Option.GameType:
                    text = SettingsManager.DisplayedGameRulesText;
                    break;
                case Option.Time:
                    switch (SettingsManager.DisplayedGameType)
                    {
                        case SettingsManager.GameRules.Time:
                            float officialGameTime = SettingsManager.GameTimeOption;
                            // Minutes and zero-padded seconds; for example, 90 seconds gives 1:30.
                            text = string.Format("{0}:{1:00}", (int)(officialGameTime / 60), (int)(officialGameTime % 60));
                            break;
                        case SettingsManager.GameRules.Points:
                            text = SettingsManager.TargetStock.ToString();
                            break;

                        case SettingsManager.GameRules.Random:
                            text = SettingsManager.DisplayedGameLengthText;
                            break;
                    }

                    break;
                case Option.CPU:
                    // Main value is the participant count; the alternative label spells it out,
                    // for example 2 ready humans out of 4 participants gives "2 <humans> + 2
                    // <CPU>", with no CPU part when the count is 0.
                    text = PlayerManager.Participants.ToString();

                    int nbOfPlayers = PlayerManager.GetPlayersReadyCount();
                    LocID lID = nbOfPlayers == 1 ? LocID.UI_HumanPlayer : LocID.UI_HumanPlayers;
                    string baseText = nbOfPlayers.ToString() + " " + LocalizationManager.GetString(lID);
                    // Carriage returns in localized strings are removed so the joined text stays
                    // on one line.
                    baseText = baseText.Replace("\r", "");

                    int count = PlayerManager.Participants - nbOfPlayers;
                    string plusText = count == 0 ? "" : " + " + count + " " + LocalizationManager.GetString(LocID.UI_CPU);
                    plusText = plusText.Replace("\r", "");
                    LocalizationManager.LocalizeCustom(m_OptionInfos[i].m_AlternativeLabel, baseText + plusText);

                    m_PreviousCPU = count;
                    break;
                case Option.CPUDifficulty:
                    text = "";
                    m_OptionInfos[i].Localize(Singleton<DifficultyManager>.Instance.GetCurrentDifficultyLocID().ToString());
                    break;
                case Option.ChaosMode:
                    text = "";

                    LocID l = SettingsManager.IsChaosOn ? (SettingsManager.IsChaosExtreme ? LocID.Setting_Extreme : LocID.Setting_ON) : LocID.Setting_OFF;
                    m_OptionInfos[i].Localize(l.ToString());
                    break;
                case Option.Powerups:
                    text = "";

                    LocID m = SettingsManager.PowerupsEnabled ? LocID.Setting_ON : LocID.Setting_OFF;
                    m_OptionInfos[i].Localize(m.ToString());
                    break;
            }

            if (!string.IsNullOrEmpty(text))
                m_OptionInfos[i].SetText(text);
        }
    }

    /// <summary>
    /// Every selectable reaching this must carry a SelectableIdentifier; a negative ID updates
    /// m_DisplayedOptionID but leaves m_CurrentOption and the highlight unchanged.
    /// </summary>
    protected override void OnSelectableChanged(Selectable i_NextSelectable)
    {
        if (i_NextSelectable != null)
        {
            int ID = i_NextSelectable.GetComponent<SelectableIdentifier>().m_ID;
            m_DisplayedOptionID = ID;

            if (ID >= 0)
            {
                m_CurrentOption = ID;

                UpdateOptions();
            }
        }


        base.OnSelectableChanged(i_NextSelectable);
    }

    /// <summary>
    /// Only the main controller outside transitions is handled. Game select advances only for an
    /// enabled mode, the advanced page steps back, and on the settings page the focused sibling
    /// index decides: rows 0 to 4 move focus to the start button, index 7 starts, any other index
    /// returns without calling the base.
    /// </summary>
    protected override void OnAccept(int i_ControllerID, string i_ActionName, bool i_PlaySound = true)
    {
        if (m_IsInTransition || m_MainControllerID != i_ControllerID) return;

        if (m_CurrentGSPage == (int)GSState.GameSelect)
        {
            if (Singleton<GameModeManager>.Instance.IsGameModeEnabled((GameMode)m_CurrentGameMode))
                IncrementPage();
        }
        else if (m_CurrentGSPage == (int)GSState.AdvancedSettings)
            DecrementPage();
        else
        {
            if (Singleton<GameModeManager>.Instance.IsGameEnabled)
            {
                int index = CurrentSelectable.transform.GetSiblingIndex();

                if (index < (int)AdvSettings.ChaosMode)
                {
                    PlayNavigateSound();
                    SetSelectedGameObject(m_StartGameButton.gameObject, -1);
                    m_LastOption = -1;
                }
                else if (index == (int)AdvSettings.Powerups + 1)
                {
                    Lock(true, true);

                    PlayerManager.CreateCPUInfos(-1); // HACK: Since officiel player are created when the first player presses a button...

                    if (Singleton<GameModeManager>.Instance.IsTeamMode)
                    {
                        // Base accept runs with its sound muted and this window plays its own
                        // forward sound; Close leads to OnFadeOutDone, which opens team selection.
                        base.OnAccept(i_ControllerID, i_ActionName, false); // Small hack 
                        WwiseManager.Play(SoundID.ui_menu_navigation_forward);
                        Close();
                        return;
                    }
                    else
                    {
                        Lock(true, true);
                        // Yes on the popup starts the game; its fade-out unlocks this window
                        // again.
                        Singleton<WindowManager>.Instance.AddWindow(WindowID.SelectSidesConfirmationPopup);
                        SelectSidesConfirmationWindow window = (SelectSidesConfirmationWindow)Singleton<WindowManager>.Instance.GetWindow(WindowID.SelectSidesConfirmationPopup);
                        window.Setup(GameManager.MainControllerID);
                        window.m_OnClickYes += OnConfirmationClickYes;
                        window.m_OnFadeOutDone += OnConfirmationFadeOutDone;
                        base.OnAccept(i_ControllerID, i_ActionName);
                    }

                }
                else
                    return;
            }
        }
        base.OnAccept(i_ControllerID, i_ActionName);
    }

    private void OnConfirmationClickYes()
    {
        WwiseManager.Play(SoundID.ui_menu_navigation_forward_important, null);
        Singleton<GameManager>.Instance.StartGame(true);
    }

    private void OnConfirmationFadeOutDone()
    {
        Lock(false, false);
    }

    /// <summary>
    /// Backing out hands control to GameManager; otherwise, in team mode, the team selection window
    /// opens after this one fades.
    /// </summary>
    protected override void OnFadeOutDone()
    {
        if (IsBacking)
            Singleton<GameManager>.Instance.OnGameSelectionBackButton(m_LastBackControllerID);
        else if (Singleton<GameModeManager>.Instance.IsTeamMode)
        {
            Singleton<WindowManager>.Instance.AddWindow(WindowID.TeamSelectionWindow);
            ((TeamSelectionWindow)Singleton<WindowManager>.Instance.GetWindow(WindowID.TeamSelectionWindow)).Setup(GameManager.MainControllerID);
        }
        base.OnFadeOutDone();
    }

    /// <summary>
    /// Only the main controller counts; on the game select page the base back runs muted and this
    /// window plays its own back sound, and on other pages it steps back one page.
    /// </summary>
    protected override void OnBackButtonPressed(int i_ControllerID, bool i_PlaySound = true)
    {
        if (m_MainControllerID == i_ControllerID)
        {
            if (m_CurrentGSPage == (int)GSState.GameSelect)
            {
                base.OnBackButtonPressed(i_ControllerID, false);
                WwiseManager.Play(SoundID.ui_menu_navigation_back, null);
            }
            else
                DecrementPage();
        }
    }

    /// <summary>
    /// Focus for the target page is set before the base call, then the static page is synced and
    /// the animator flags are set for the page reached: Settings to GameSelect clears Settings,
    /// AdvancedSettings to Settings sets Settings and clears AdvancedSettings.
    /// </summary>
    protected override void DecrementPage()
    {
        bool isGoingBackToGameSelect = (m_CurrentGSPage == (int)GSState.Settings);

        if (isGoingBackToGameSelect)
            SetGOAtPage((int)GSState.GameSelect, m_GameSelectFirstSelected);
        else
        {
            SetGOAtPage((int)GSState.Settings, SettingsFirstSelected);
            InitButtonsState();
        }

        base.DecrementPage();

        // Keeps the static page equal to the base page so OnAccept, ChangeOptionValue and the next
        // Init read the same page.
        m_CurrentGSPage = m_CurrentPage;

        if (isGoingBackToGameSelect)
        {
            m_SelectedOption = 0;
            m_GameSelectAnimator.SetBool(m_SettingsHash, false);
        }
        else
        {
            m_SelectedOption = 1;
            m_GameSelectAnimator.SetBool(m_SettingsHash, true);
            m_GameSelectAnimator.SetBool(m_AdvancedSettingsHash, false);
        }


        // Restores the focus remembered for the page just entered.
        SetSelectedGameObject(m_LastSelectedGOPerPages[m_CurrentPage], 0.15f);
    }

    /// <summary>
    /// Sets the target page's first focus before the base call, then syncs the static page and
    /// raises the animator flag for the settings or advanced settings view.
    /// </summary>
    protected override void IncrementPage()
    {
        bool isSettingsDisplayed = (m_CurrentGSPage == (int)GSState.GameSelect);

        if (isSettingsDisplayed)
            SetGOAtPage((int)GSState.Settings, SettingsFirstSelected);
        else
            SetGOAtPage((int)GSState.AdvancedSettings, m_AdvancedSettingsFirstSelected);

        base.IncrementPage();

        m_CurrentGSPage = m_CurrentPage;

        if (isSettingsDisplayed)
        {
            m_SelectedOption = 1;
            m_GameSelectAnimator.SetBool(m_SettingsHash, true);
        }
        else
        {
            // The advanced page starts on the ChaosMode row (5).
            m_SelectedOption = (int)AdvSettings.ChaosMode;
            m_GameSelectAnimator.SetBool(m_AdvancedSettingsHash, true);
        }

        SetSelectedGameObject(m_LastSelectedGOPerPages[m_CurrentPage], 0.15f);
    }

    /// <summary>
    /// Marks the clip ready; the first clip only clears m_IsFirstVideo, while later ones also fire
    /// the VideoLoaded trigger on the video panel.
    /// </summary>
    private void OnVideoPrepared(VideoPlayer i_Source)
    {
        m_IsVideoPrepared = true;

        if (m_IsFirstVideo)
        {
            m_IsFirstVideo = false;
            return;
        }
        m_VideoPanelAnimator.SetTrigger(m_VideoLoadedHash);
    }
}
