/*
 * A three-page window (participants, settings, advanced settings) where players set up a
 * tournament before starting it. Left and right input on the selected option changes that setting
 * through the settings, tournament and difficulty managers, then UpdateLabels rewrites every value
 * label from those managers. m_CurrentOption follows the selected Selectable's
 * SelectableIdentifier, and m_LastOption remembers which option last got the selected animation,
 * so UpdateOptions can swap the selected and unselected triggers and the advanced setting
 * descriptions. Page changes set the next page's first selection before the base page change, then
 * move the panel flow animator through its two bools.
 */
using System;
using JALVIBEX.Attributes;
using JALVIBEX.Input;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TournamentWindow : BaseNavigationWindow
{
    /// <summary>
    /// Each value is an index into m_OptionInfos and is compared with the m_ID of the selected
    /// SelectableIdentifier, so a change in this order must be matched in both.
    /// </summary>
    protected enum Option { GameRules, GameLength, NbOfGames, CPUDifficulty, AdvancedSettings, ChaosMode, Powerups, Participants }

    /// <summary>
    /// Compared with m_CurrentPage; NbOfPages counts these names, so there are three pages.
    /// </summary>
    private enum Page { Participants, Settings, AdvancedSettings }

    /// <summary>
    /// Reuses the Option numbers of the two advanced options, so subtracting ChaosMode gives the
    /// index into m_AdvSettingsInfos: ChaosMode (5) gives 0 and Powerups (6) gives 1.
    /// </summary>
    private enum AdvSettings { ChaosMode = (int)Option.ChaosMode, Powerups = (int)Option.Powerups }

    [Header("Tournament Window")]
    [SerializeField] protected Animator m_PanelFlowAnimator = null;
    [SerializeField] protected GameObject m_SettingsFirstSelected = null;
    [SerializeField] protected GameObject m_SettingsSecondSelected = null;
    [SerializeField] protected GameObject m_AdvancedSettingsFirstSelected = null;
    [SerializeField] private Button m_StartTournamentButton = null;
    [FollowEnum(typeof(Option))]
    [SerializeField] private OptionInfo[] m_OptionInfos = new OptionInfo[0];
    [FollowEnum(typeof(AdvSettings))]
    [SerializeField] private AdvSettingsInfo[] m_AdvSettingsInfos = new AdvSettingsInfo[0];

    [Header("Localization")]
    [SerializeField] private TextMeshProUGUI m_TitleLabel = null;
    [SerializeField] private MultiText m_StartTournamentLabels = null;

    private readonly int PARTICIPANTS_HASH = Animator.StringToHash("Participants");
    private readonly int ADVANCED_SETTINGS_HASH = Animator.StringToHash("AdvancedSettings");

    /// <summary>
    /// -1 means the selection is not an option. The start button has no SelectableIdentifier, so
    /// selecting it gives -1.
    /// </summary>
    protected int m_CurrentOption = -1;
    /// <summary>
    /// The option that last got the selected trigger. Setting it to -1 makes the next UpdateOptions
    /// treat the current option as newly selected.
    /// </summary>
    protected int m_LastOption = -1;

    [Serializable]
    private class OptionInfo
    {
        public Animator m_Animator = null;
        public MultiText m_TitleLabels = null;
        public TextMeshProUGUI[] m_Labels = new TextMeshProUGUI[0];
        public TextMeshProUGUI m_AlternativeLabel = null;

        public void Localize(string i_LocID)
        {
            for (int i = 0; i < m_Labels.Length; i++)
                LocalizationManager.Localize(m_Labels[i], i_LocID);
        }

        public void SetText(string i_Text)
        {
            for (int i = 0; i < m_Labels.Length; i++)
                m_Labels[i].text = i_Text;
        }
    }

    [Serializable]
    private class AdvSettingsInfo
    {
        public GameObject m_DescriptionGO = null;
        public TextMeshProUGUI m_DescriptionLabel = null;
    }

    /// <summary>
    /// When no points rules are unlocked, Setup disables the game rules button, so the settings
    /// page starts on the second selectable instead.
    /// </summary>
    protected GameObject SettingsFirstSelected
    {
        get
        {
            if (!UnlockableManager.IsAnyPointsUnlocked())
                return m_SettingsSecondSelected;
            return m_SettingsFirstSelected;
        }
    }

    protected override int NbOfPages => Enum.GetNames(typeof(Page)).Length;
    protected override bool ForceBackButton => true;

    public override void Setup(int i_ControllerID)
    {
        base.Setup(i_ControllerID);

        m_CurrentOption = (int)Option.Participants;

        // The online window sets its options from the room
        if (OnlineManager.IsConnected)
        {
            // Returning here also skips LocalizeLabels and UpdateLabels for the online window.
            TournamentManager.ForceSetNbOfParticipants(OnlineManager.RoomParticipants);
            return;
        }

        // A count of zero or below is raised with one increase step of the tournament manager.
        if (TournamentManager.NbOfParticipants <= 0)
            TournamentManager.UpdateNbOfParticipants(true);

        SettingsManager.SetInitialFirstTo();
        SettingsManager.SetInitialLength();

        // With no points rules unlocked, the rules are forced to time. The rules button is made
        // non-interactable and plays its disabled animation.
        if (!UnlockableManager.IsAnyPointsUnlocked())
        {
            SettingsManager.ForceTimeGameRules();

            Button gameRulesButton = m_SettingsFirstSelected != null ? m_SettingsFirstSelected.GetComponent<Button>() : null;
            if (gameRulesButton != null)
            {
                gameRulesButton.interactable = false;
                Animator animator = gameRulesButton.GetComponent<Animator>();
                if (animator != null)
                    animator.SetTrigger(DISABLED_HASH);
            }
        }

        LocalizeLabels();
        UpdateLabels();
    }

    /// <summary>
    /// Cleared so the first option selected after this gets its selected trigger, even if it was
    /// the last one selected before.
    /// </summary>
    public override void SetFirstSelected()
    {
        m_LastOption = -1;

        base.SetFirstSelected();
    }

    protected void LocalizeLabels()
    {
        LocalizationManager.Localize(m_TitleLabel, LocID.Title_CreateTournament);
        if (m_StartTournamentLabels != null)
            m_StartTournamentLabels.Localize(LocID.Legend_StartGame);

        for (int i = 0; i < m_OptionInfos.Length; i++)
        {
            // Stays COUNT for any entry of m_OptionInfos beyond the Option values.
            LocID locID = LocID.COUNT;
            switch ((Option)i)
            {
                case Option.GameRules: locID = LocID.Setting_GameRules; break;
                case Option.GameLength: locID = LocID.Setting_GameLength; break;
                case Option.NbOfGames: locID = LocID.Setting_NumberGames; break;
                case Option.CPUDifficulty: locID = LocID.Setting_CPUDifficulty; break;
                case Option.AdvancedSettings: locID = LocID.Setting_AdvancedSettings; break;
                case Option.ChaosMode: locID = LocID.Setting_ChaosMode; break;
                case Option.Powerups: locID = LocID.Setting_Powerups; break;
                case Option.Participants: locID = LocID.Setting_Participants; break;
            }

            if (m_OptionInfos[i].m_TitleLabels != null)
                m_OptionInfos[i].m_TitleLabels.Localize(locID);
        }

        // Every description starts hidden and is shown only while its option is selected. Index 0
        // gets the chaos description and every other index gets the powerups description.
        for (int i = 0; i < m_AdvSettingsInfos.Length; i++)
        {
            m_AdvSettingsInfos[i].m_DescriptionGO.SetActive(false);
            LocID descriptionLoc = (i == 0) ? LocID.Setting_ChaosMode_Description : LocID.Setting_Powerups_Description;
            LocalizationManager.Localize(m_AdvSettingsInfos[i].m_DescriptionLabel, descriptionLoc);
        }
    }

    /// <summary>
    /// Options with a plain value (rules, length, number of games, participants) go through
    /// SetText. Difficulty, chaos and powerups localize their labels from a LocID name instead and
    /// leave text empty, so SetText is skipped for them. AdvancedSettings has no value.
    /// </summary>
    public void UpdateLabels()
    {
        for (int i = 0; i < m_OptionInfos.Length; i++)
        {
            string text = "";
            switch ((Option)i)
            {
                case Option.GameRules:
                    text = SettingsManager.DisplayedGameRulesText;
                    break;
                case Option.GameLength:
                    text = SettingsManager.DisplayedGameLengthText;
                    break;
                case Option.NbOfGames:
                    text = TournamentManager.NbOfGames.ToString();
                    break;
                case Option.CPUDifficulty:
                    m_OptionInfos[i].Localize(Singleton<DifficultyManager>.Instance.GetCurrentDifficultyLocID().ToString());
                    break;
                case Option.ChaosMode:
                    LocID chaosLoc = SettingsManager.IsChaosOn ? (SettingsManager.IsChaosExtreme ? LocID.Setting_Extreme : LocID.Setting_ON) : LocID.Setting_OFF;
                    m_OptionInfos[i].Localize(chaosLoc.ToString());
                    break;
                case Option.Powerups:
                    LocID powerupsLoc = SettingsManager.PowerupsEnabled ? LocID.Setting_ON : LocID.Setting_OFF;
                    m_OptionInfos[i].Localize(powerupsLoc.ToString());
                    break;
                case Option.Participants:
                    text = TournamentManager.NbOfParticipants.ToString();

                    // Example: 8 participants with 3 humans gives "3 " plus the UI_Players string,
                    // then " + 5 " plus the UI_CPU string. With 8 humans the CPU part is left out.
                    int humans = OnlineManager.IsConnected ? OnlineManager.TotalPlayers : PlayerManager.GetPlayersReadyCount();
                    // Clamped so more humans than participants never shows a negative CPU count.
                    int cpus = Mathf.Max(0, TournamentManager.NbOfParticipants - humans);
                    string humansText = humans + " " + LocalizationManager.GetString(humans == 1 ? LocID.UI_Player : LocID.UI_Players);
                    string cpusText = cpus == 0 ? "" : " + " + cpus + " " + LocalizationManager.GetString(LocID.UI_CPU);
                    // Carriage returns in the localized strings are removed before the combined
                    // text goes to the alternative label.
                    LocalizationManager.LocalizeCustom(m_OptionInfos[i].m_AlternativeLabel, (humansText + cpusText).Replace("\r", ""));
                    break;
            }

            if (!string.IsNullOrEmpty(text))
                m_OptionInfos[i].SetText(text);
        }
    }

    protected void SetOptionTrigger(int i_Option, int i_Hash)
    {
        // Ignores -1 and any index past m_OptionInfos, so callers can pass m_LastOption or
        // m_CurrentOption without checking them first.
        if (i_Option >= 0 && i_Option < m_OptionInfos.Length && m_OptionInfos[i_Option].m_Animator != null)
            m_OptionInfos[i_Option].m_Animator.SetTrigger(i_Hash);
    }

    #region Buttons
    /// <summary>
    /// Every button handler below acts only outside transitions and locks, and only on the page the
    /// button belongs to.
    /// </summary>
    private bool CanClick => !m_IsInTransition && !IsInPageTransition && !m_LockInput;

    public void GoToSettings()
    {
        if (CanClick && m_CurrentPage == (int)Page.Participants)
            OnNeedToGoToSettings();
    }

    public void GoToAdvancedSettings()
    {
        if (CanClick && m_CurrentPage == (int)Page.Settings)
            OnNeedToGoToAdvancedSettings();
    }

    public void BackToSettings()
    {
        if (CanClick && m_CurrentPage == (int)Page.AdvancedSettings)
            FromAdvSettingsToSettings();
    }

    public void StartTournament()
    {
        if (CanClick && m_CurrentPage == (int)Page.Settings)
            OnStartTournamentClick();
    }
    #endregion

    protected virtual void OnNeedToGoToSettings()
    {
        IncrementPage();
    }

    protected virtual void OnNeedToGoToAdvancedSettings()
    {
        // Both are cleared because the advanced page has its own options. The next selection sets
        // m_CurrentOption again.
        m_LastOption = -1;
        m_CurrentOption = -1;
        IncrementPage();
    }

    protected virtual void FromAdvSettingsToSettings()
    {
        DecrementPage();
    }

    protected virtual void OnStartTournamentClick()
    {
        // Input is locked before the tournament starts.
        Lock(true, true);
        WwiseManager.Play(SoundID.ui_menu_navigation_forward_important);
        TournamentManager.StartTournament();
    }

    protected virtual void ChangeOptionValue(Option i_Option, bool i_Increase)
    {
        // AdvancedSettings opens a page and has no value, so left and right do nothing here, not
        // even the arrow sound.
        if (i_Option == Option.AdvancedSettings)
            return;

        WwiseManager.Play(SoundID.ui_menu_arrow_small);

        switch (i_Option)
        {
            case Option.GameRules:
                SettingsManager.UpdateGameRules(i_Increase, true);
                // After the rule type changes, its length is reset: time rules get a game time of
                // 120, points and random rules get their initial values.
                switch (SettingsManager.DisplayedGameType)
                {
                    case SettingsManager.GameRules.Time:
                        SettingsManager.SetGameTime(120.0f);
                        break;
                    case SettingsManager.GameRules.Points:
                        SettingsManager.SetInitialFirstTo();
                        break;
                    case SettingsManager.GameRules.Random:
                        SettingsManager.SetInitialLength();
                        break;
                }
                break;
            case Option.GameLength:
                SettingsManager.IncrementGameLength(i_Increase);
                break;
            case Option.NbOfGames:
                TournamentManager.SetNbOfGames(i_Increase);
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
            case Option.Participants:
                TournamentManager.UpdateNbOfParticipants(i_Increase);
                break;
        }

        // Plays the right or left arrow animation on the changed option, then refreshes every
        // label.
        SetOptionTrigger((int)i_Option, i_Increase ? RIGHT_HASH : LEFT_HASH);

        UpdateLabels();
    }

    protected override void Select(int i_ControllerID, InputDirection i_Direction)
    {
        // The value changes before base navigation runs, and only for left and right; other
        // directions only navigate.
        if (m_IsActiveWindow && m_CurrentOption >= 0 && !IsInPageTransition)
        {
            if (i_Direction == InputDirection.Left)
                ChangeOptionValue((Option)m_CurrentOption, false);
            else if (i_Direction == InputDirection.Right)
                ChangeOptionValue((Option)m_CurrentOption, true);
        }

        base.Select(i_ControllerID, i_Direction);
    }

    protected override void OnSelectableChanged(Selectable i_NextSelectable)
    {
        if (i_NextSelectable != null)
        {
            SelectableIdentifier identifier = i_NextSelectable.GetComponent<SelectableIdentifier>();
            // A selectable without a SelectableIdentifier counts as no option, so no option
            // animates for it.
            m_CurrentOption = identifier != null ? identifier.m_ID : -1;

            UpdateOptions();
        }

        base.OnSelectableChanged(i_NextSelectable);
    }

    /// <summary>
    /// Example: moving from GameLength (1) to NbOfGames (2) fires unselected on 1 and selected on
    /// 2, then stores 2. Moving from ChaosMode to Powerups also hides description 0 and shows
    /// description 1.
    /// </summary>
    private void UpdateOptions()
    {
        if (m_LastOption == m_CurrentOption)
            return;

        if (m_LastOption >= 0)
        {
            SetOptionTrigger(m_LastOption, UNSELECTED_HASH);
            ShowAdvSettingsDescription(m_LastOption, false);
        }

        if (m_CurrentOption >= 0)
        {
            SetOptionTrigger(m_CurrentOption, SELECTED_HASH);
            ShowAdvSettingsDescription(m_CurrentOption, true);
        }

        m_LastOption = m_CurrentOption;
    }

    private void ShowAdvSettingsDescription(int i_Option, bool i_Show)
    {
        int index = i_Option - (int)AdvSettings.ChaosMode;
        // Only ChaosMode and Powerups pass both checks. Every other option, and -1, leaves the
        // descriptions as they are.
        if (i_Option <= (int)AdvSettings.Powerups && index >= 0 && index < m_AdvSettingsInfos.Length)
            m_AdvSettingsInfos[index].m_DescriptionGO.SetActive(i_Show);
    }

    protected override void OnAccept(int i_ControllerID, string i_ActionName, bool i_PlaySound = true)
    {
        if (m_IsInTransition || IsInPageTransition || m_MainControllerID != i_ControllerID)
            return;

        // Taken before base.OnAccept runs, so the start button check below uses the selectable
        // that was pressed.
        Selectable current = CurrentSelectable;
        base.OnAccept(i_ControllerID, i_ActionName, i_PlaySound);

        switch ((Page)m_CurrentPage)
        {
            case Page.Participants:
                OnNeedToGoToSettings();
                break;
            case Page.Settings:
                if (m_CurrentOption == (int)Option.AdvancedSettings)
                {
                    OnNeedToGoToAdvancedSettings();
                }
                else if (current != null && m_StartTournamentButton != null && current.gameObject == m_StartTournamentButton.gameObject)
                {
                    OnStartTournamentClick();
                }
                else if (m_StartTournamentButton != null)
                {
                    // Accepting any other settings option moves the selection to the start button.
                    PlayNavigateSound();
                    SetSelectedGameObject(m_StartTournamentButton.gameObject);
                    m_LastOption = -1;
                }
                break;
            case Page.AdvancedSettings:
                FromAdvSettingsToSettings();
                break;
        }
    }

    protected override void OnBackButtonPressed(int i_ControllerID, bool i_PlaySound = true)
    {
        // Only the main controller can go back, and never during a page change.
        if (m_MainControllerID != i_ControllerID || IsInPageTransition)
            return;

        // On the first page, back closes the window through the base without its sound and plays
        // the back sound instead. On the other pages, back goes one page back.
        if (m_CurrentPage == (int)Page.Participants)
        {
            base.OnBackButtonPressed(i_ControllerID, false);
            WwiseManager.Play(SoundID.ui_menu_navigation_back);
        }
        else
        {
            DecrementPage();
        }
    }

    protected override void OnFadeOutDone()
    {
        // Only a close started by the back button tells the game manager, with the controller that
        // pressed back.
        if (IsBacking)
            Singleton<GameManager>.Instance.OnOnTournamentBackButton(m_LastBackControllerID);

        base.OnFadeOutDone();
    }

    protected override void IncrementPage()
    {
        bool isGoingToSettings = m_CurrentPage == (int)Page.Participants;

        // The next page's first selection is set before the base page change. From Participants
        // the next page is Settings, otherwise it is the advanced page.
        SetGOAtPage(m_CurrentPage + 1, isGoingToSettings ? SettingsFirstSelected : m_AdvancedSettingsFirstSelected);
        m_LastOption = -1;

        base.IncrementPage();

        // Leaving Participants sets its bool to false; any other step forward turns the advanced
        // bool on.
        if (isGoingToSettings)
            m_PanelFlowAnimator.SetBool(PARTICIPANTS_HASH, false);
        else
            m_PanelFlowAnimator.SetBool(ADVANCED_SETTINGS_HASH, true);
    }

    protected override void DecrementPage()
    {
        bool isGoingToParticipants = m_CurrentPage == (int)Page.Settings;

        // The selected animation and description of the page being left are cleared first, since
        // its option will not get an unselected trigger once the page changes.
        if (m_LastOption >= 0)
        {
            SetOptionTrigger(m_LastOption, UNSELECTED_HASH);
            ShowAdvSettingsDescription(m_LastOption, false);
        }
        m_LastOption = -1;

        base.DecrementPage();

        if (isGoingToParticipants)
        {
            m_PanelFlowAnimator.SetBool(PARTICIPANTS_HASH, true);
            // Back on the first page, the current option is the participants option again, as in
            // Setup.
            m_CurrentOption = (int)Option.Participants;
        }
        else
            m_PanelFlowAnimator.SetBool(ADVANCED_SETTINGS_HASH, false);
    }
}
