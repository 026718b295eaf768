/*
 * Online version of the tournament setup window, shared by the host and the clients. The current
 * page (0 participants, 1 settings, other values advanced settings) is stored in a static field.
 * Page changes are not applied locally: they are requested through OnlineManager.SetTournamentPage
 * and raise m_IsWaitingResponse, which blocks accept and back until UpdatePage clears it and steps
 * the local panels toward the online page. Option changes update the local settings managers, and
 * only the master copies each value into a room property. Clients cannot select buttons, and their
 * back press asks for quit confirmation through a popup.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class TournamentOnlineWindow : TournamentWindow 
{
    #region Private members
    /// <summary>
    /// Animator bool that Init clears when the window opens on a later page, so the participants
    /// panel is not shown.
    /// </summary>
    private readonly int m_ParticipantsHash = Animator.StringToHash("Participants");
    private const string SETTINGS_STATE = "PNL_CreateTournamentFlow_IdleSettings";

    /// <summary>
    /// Makes the first SetFirstSelected call return at once, so the selection Init chose is kept.
    /// </summary>
    private bool m_IsInitial = true;
    /// <summary>
    /// Raised by every page request from this window and cleared only in UpdatePage. While it is
    /// true, OnAccept and OnBackButtonPressed do nothing.
    /// </summary>
    private bool m_IsWaitingResponse;
    /// <summary>
    /// True only when Setup got a game mode other than -1. m_CurrentGameMode is written only in
    /// that case.
    /// </summary>
    private bool m_KeepCurrentOptions;
    private int m_CurrentGameMode;
    /// <summary>
    /// The page the local panels show. UpdatePage moves it to match m_CurrentOnlinePage.
    /// </summary>
    private int m_CurrentLocalPage;
    /// <summary>
    /// Static, so its value is shared by all instances and outlives a closed window. Init reads it
    /// to choose the opening page.
    /// </summary>
    private static int m_CurrentOnlinePage;

    private List<TextMeshProUGUI> m_LobbyNames = new List<TextMeshProUGUI>();
    #endregion

    #region Serialized fields
    [Header("Tournament Online Window")]
    [SerializeField] private Transform m_LobbyNamesContainer;
    [SerializeField] private GameObject m_LobbyNameGO;
    [SerializeField] private GameObject m_HostGO;
    [SerializeField] private TextMeshProUGUI m_HostLabel;
    [SerializeField] private GameObject m_ClientGO;
    [SerializeField] private TextMeshProUGUI m_ClientLabel;
    [SerializeField] private TextMeshProUGUI m_PasswordLabel;
    [SerializeField] private TextMeshProUGUI m_PlayersTitleLabel;
    #endregion

    #region Protected properties
    protected override bool ForceBackButton
    {
        get { return true; }
    }
    #endregion

    #region BaseWindow
    /// <summary>
    /// A game mode of -1 means there are no options to keep. A null or empty password hides the
    /// password label. Init runs last, so it sees both results.
    /// </summary>
    public void Setup(int i_ControllerID, int i_CurrentGameMode = -1, string i_Password = "")
    {
        base.Setup(i_ControllerID);
        m_KeepCurrentOptions = i_CurrentGameMode != -1;
        if (m_KeepCurrentOptions)
        {
            m_CurrentGameMode = i_CurrentGameMode;
        }
        m_PasswordLabel.enabled = !string.IsNullOrEmpty(i_Password);
        if (m_PasswordLabel.enabled)
        {
            LocalizationManager.Localize(m_PasswordLabel, LocID.Online_Password, i_Password);
        }
        Init();
    }

    private void Init()
    {
        m_CurrentOption = (int)Option.Participants;

        // Reopening on any non-zero page, including 2, lands on settings. The online, local and
        // base page are all set to 1. The participants flag is cleared and the animator jumps
        // straight to the settings state (zero fade, layer 0, time 0). The static field is written
        // directly here, without OnlineManager.SetTournamentPage as SetPage would do.
        if (m_CurrentOnlinePage != 0)
        {
            m_FirstSelected = null;
            m_CurrentOnlinePage = 1;
            m_CurrentLocalPage = 1;
            m_CurrentPage = 1;
            m_CurrentOption = 0;
            m_PanelFlowAnimator.SetBool(m_ParticipantsHash, false);
            m_PanelFlowAnimator.CrossFade(SETTINGS_STATE, 0.0f, 0, 0.0f);

            if (OnlineManager.IsMaster)
            {
                SetSelectedGameObject(m_SettingsFirstSelected, 0.25f);
            }
        }
        LocalizationManager.Localize(m_HostLabel, LocID.Text_YouAreTheHost);
        LocalizationManager.Localize(m_PlayersTitleLabel, LocID.UI_Players);

        LocalizeLabels();
        UpdateLabels();
        UpdateHostClient();

        // Clients get no usable selection. It stays disabled until SetFirstSelected sets the flag
        // back to false.
        if (!OnlineManager.IsMaster)
        {
            m_DisableButtonSelection = true;
            UnselectAllButtons();
        }
    }

    /// <summary>
    /// With i_UpdateNamesOnly true, the host and client panels and the focus are left as they are.
    /// The host name label and the player list are refreshed on every call. The list is rebuilt
    /// from scratch: old labels are destroyed and one new label is made per name.
    /// </summary>
    public void UpdateHostClient(bool i_UpdateNamesOnly = false)
    {
        if (!i_UpdateNamesOnly)
        {
            bool isHost = OnlineManager.IsMaster;
            m_HostGO.SetActive(isHost);
            m_ClientGO.SetActive(!isHost);
            // Only the host on the settings page gets focus, after the 0.25 delay.
            if (m_CurrentOnlinePage == 1 && isHost)
            {
                SetSelectedGameObject(m_SettingsFirstSelected, 0.25f);
            }
        }
        LocalizationManager.Localize(m_ClientLabel, LocID.Text_IsTheHost, OnlineManager.HostName);

        for (int i = 0; i < m_LobbyNames.Count; i++)
        {
            Destroy(m_LobbyNames[i].gameObject);
        }
        m_LobbyNames.Clear();

        var names = OnlineManager.GetAllPlayerNames;
        for (int i = 0; i < names.Count; i++)
        {
            var gameObject = Instantiate(m_LobbyNameGO);
            // A false worldPositionStays keeps the prefab's local layout inside the container.
            gameObject.transform.SetParent(m_LobbyNamesContainer, false);
            // The first child of each name entry is hidden.
            gameObject.transform.GetChild(0).gameObject.SetActive(false);
            var label = gameObject.GetComponent<TextMeshProUGUI>();
            label.text = names[i];
            m_LobbyNames.Add(label);
        }
    }

    /// <summary>
    /// After the first skipped call, this clears the EventSystem selection and picks the first
    /// control for the current online page. Page 0 uses m_FirstSelected, page 1 uses
    /// SettingsFirstSelected, and any other value uses the advanced settings control.
    /// </summary>
    public override void SetFirstSelected()
    {
        if (m_IsInitial)
        {
            m_IsInitial = false;
            return;
        }

        m_DisableButtonSelection = false;
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);

        if (m_CurrentOnlinePage == 0)
        {
            SetSelectedGameObject(m_FirstSelected);
        }
        else if (m_CurrentOnlinePage == 1)
        {
            SetSelectedGameObject(SettingsFirstSelected);
        }
        else
        {
            SetSelectedGameObject(m_AdvancedSettingsFirstSelected);
        }
    }

    /// <summary>
    /// Moves the panels one step toward the online page, then records that page as local. For
    /// example, local 1 and online 2 calls IncrementPage once, and local becomes 2. Equal pages
    /// only clear the waiting flag.
    /// </summary>
    public void UpdatePage()
    {
        m_IsWaitingResponse = false;
        if (m_CurrentLocalPage != m_CurrentOnlinePage)
        {
            if (m_CurrentLocalPage < m_CurrentOnlinePage)
            {
                IncrementPage();
            }
            else
            {
                DecrementPage();
            }
            m_CurrentLocalPage = m_CurrentOnlinePage;
        }
    }
    #endregion
    
    #region Private methods
    /// <summary>
    /// Each of these requests the neighbouring page and waits. The page and panels change only when
    /// UpdatePage runs.
    /// </summary>
    protected override void OnNeedToGoToSettings()
    {
        m_IsWaitingResponse = true;
        OnlineManager.SetTournamentPage(m_CurrentOnlinePage + 1);
    }

    protected override void OnNeedToGoToAdvancedSettings()
    {
        // Both option indices are set to -1 before moving to advanced settings.
        m_LastOption = -1;
        m_CurrentOption = -1;
        m_IsWaitingResponse = true;
        OnlineManager.SetTournamentPage(m_CurrentOnlinePage + 1);
    }

    protected override void FromAdvSettingsToSettings()
    {
        m_IsWaitingResponse = true;
        OnlineManager.SetTournamentPage(m_CurrentOnlinePage - 1);
    }

    protected override void OnStartTournamentClick()
    {
        // With one player instance or fewer, only a waiting message is shown and nothing is
        // locked. Otherwise the window is locked, and the master in online mode sends everyone to
        // character selection.
        if (OnlineManager.PlayerInstances <= 1)
        {
            MessageWindow.Show(m_MainControllerID, LocalizationManager.GetString(LocID.Online_WaitingForPlayers), null);
        }
        else
        {
            Lock(true ,true ,false);
        
            if (OnlineManager.IsInOnlineMode && OnlineManager.IsMaster)
            {
                OnlineManager.SendToCharacterSelection(true);
            }
        }
    }
    #endregion

    #region Static methods
    /// <summary>
    /// Both static methods contact OnlineManager only when the value actually changes, so a
    /// repeated call with the same page sends nothing.
    /// </summary>
    public static void ResetPage()
    {
        if (m_CurrentOnlinePage != 0)
        {
            OnlineManager.SetTournamentPage(0);
            m_CurrentOnlinePage = 0;
        }
    }

    public static void SetPage(int i_Page)
    {
        if (m_CurrentOnlinePage != i_Page)
        {
            OnlineManager.SetTournamentPage(i_Page);
            m_CurrentOnlinePage = i_Page;
        }
    }
    #endregion

    #region Override methods
    /// <summary>
    /// AdvancedSettings returns before the sound and changes nothing. Every other option changes
    /// the local setting first, then, on the master only, writes it under its room key. Most values
    /// go as a byte; "t", "p" and "pu" are sent as returned.
    /// </summary>
    protected override void ChangeOptionValue(Option i_Option, bool i_Increase)
    {
        if (i_Option == Option.AdvancedSettings)
        {
            return;
        }
        WwiseManager.Play(SoundID.ui_menu_arrow_small);

        switch (i_Option)
        {
            case Option.GameRules:
                SettingsManager.UpdateGameRules(i_Increase, true);
                // The type is read after UpdateGameRules. Switching rules resets that rule's own
                // value (time to 120.0f, initial first-to, or initial length) and sends it before
                // "gr".
                var type = SettingsManager.DisplayedGameType;
                switch (type)
                {
                    case SettingsManager.GameRules.Time:
                        SettingsManager.SetGameTime(120.0f);
                        if (OnlineManager.IsMaster)
                        {
                            OnlineManager.SetRoomProperty("t", SettingsManager.GameTimeOption);
                        }
                        break;
                    case SettingsManager.GameRules.Points:
                        SettingsManager.SetInitialFirstTo();
                        if (OnlineManager.IsMaster)
                        {
                            OnlineManager.SetRoomProperty("stk", (byte)SettingsManager.TargetStock);
                        }
                        break;
                    case SettingsManager.GameRules.Random:
                        SettingsManager.SetInitialLength();
                        if (OnlineManager.IsMaster)
                        {
                            OnlineManager.SetRoomProperty("gl", (byte)SettingsManager.GetGameLength);
                        }
                        break;
                }
                if (OnlineManager.IsMaster)
                {
                    OnlineManager.SetRoomProperty("gr", (byte)type);
                }
                break;
            case Option.NbOfGames:
                TournamentManager.SetNbOfGames(i_Increase);
                if (OnlineManager.IsMaster)
                {
                    OnlineManager.SetRoomProperty("tng", (byte)TournamentManager.NbOfGames);
                }
                break;
            case Option.GameLength:
                SettingsManager.IncrementGameLength(i_Increase);
                if (OnlineManager.IsMaster)
                {
                    OnlineManager.SetRoomProperty("gl", (byte)SettingsManager.GetGameLength);
                }
                break;
            case Option.Participants:
                TournamentManager.UpdateNbOfParticipants(i_Increase);
                if (OnlineManager.IsMaster)
                {
                    OnlineManager.SetRoomProperty("p", TournamentManager.NbOfParticipants);
                }
                break;
            case Option.CPUDifficulty:
                if (i_Increase)
                {
                    DifficultyManager.Instance.IncreaseDifficulty(true);
                }
                else
                {
                    DifficultyManager.Instance.DecreaseDifficulty(true);
                }
                if (OnlineManager.IsMaster)
                {
                    OnlineManager.SetRoomProperty("pd", (byte)DifficultyManager.Instance.GetCurrentDifficulty());
                }
                break;
            case Option.ChaosMode:
                SettingsManager.UpdateChaosMode(i_Increase);
                if (OnlineManager.IsMaster)
                {
                    OnlineManager.SetRoomProperty("cm", (byte)SettingsManager.GetChaosType);
                }
                break;
            case Option.Powerups:
                SettingsManager.UpdatePowerups(i_Increase);
                if (OnlineManager.IsMaster)
                {
                    OnlineManager.SetRoomProperty("pu", SettingsManager.PowerupsEnabled);
                }
                break;
        }

        // The left or right animation and the label refresh run on host and client alike.
        SetOptionTrigger((int)i_Option, i_Increase ? RIGHT_HASH : LEFT_HASH);

        UpdateLabels();
    }

    protected override void OnAccept(int i_ControllerID, string i_ActionName, bool i_PlaySound = true)
    {
        if (!m_IsWaitingResponse)
        {
            base.OnAccept(i_ControllerID, i_ActionName, i_PlaySound);
        }
    }

    /// <summary>
    /// On the master, only m_MainControllerID acts: on page 0 it closes the window, and on later
    /// pages it requests the previous page. On a client, only GameManager.MainControllerID acts: it
    /// locks the window and opens a quit confirmation popup wired to the two handlers below.
    /// </summary>
    protected override void OnBackButtonPressed(int i_ControllerID, bool i_PlaySound = true)
    {
        if(!m_IsWaitingResponse)
        {
            if(OnlineManager.IsMaster)
            {
                if(m_MainControllerID == i_ControllerID)
                {
                    if(m_CurrentOnlinePage == 0)
                    {
                        // Kept so that OnFadeOutDone can pass it to OnTournamentBackButton.
                        m_LastBackControllerID = i_ControllerID;
                        Close();
                        WwiseManager.Play(SoundID.ui_menu_navigation_back);
                    }
                    else
                    {
                        m_IsWaitingResponse = true;
                        OnlineManager.SetTournamentPage(m_CurrentOnlinePage - 1);
                    }
                }
            }
            else
            {
                if(GameManager.MainControllerID == i_ControllerID)
                {
                    Lock(true ,true, false);

                    WindowManager.Instance.AddWindow(WindowID.SelectSidesConfirmationPopup, -1 ,false);
                    var popup = WindowManager.Instance.GetWindow(WindowID.SelectSidesConfirmationPopup) as SelectSidesConfirmationWindow;
                    popup.Setup(m_MainControllerID);
                    popup.OverrideMessage(LocalizationManager.GetString(LocID.UI_SureYouWantToQuit));
                    popup.m_OnClickYes += OnConfirmationClientClickYes;
                    popup.m_OnFadeOutDone += OnConfirmationFadeOutDone;
                }
            }
        }
    }

    /// <summary>
    /// IsBacking picks between the back and start callbacks. Going back also resets the base page
    /// to 0. m_FadeOutDone is set before Close is called.
    /// </summary>
    protected override void OnFadeOutDone()
    {
        if(IsBacking)
        {
            m_CurrentPage = 0;
            OnlineManager.Instance.OnTournamentBackButton(m_LastBackControllerID);
        }
        else
        {
            OnlineManager.Instance.OnTournamentStartButton(m_LastAcceptControllerID);
        }
        m_FadeOutDone = true;
        Close();
    }

    /// <summary>
    /// Confirming closes the popup, then leaves the same way the master does from page 0.
    /// </summary>
    private void OnConfirmationClientClickYes()
    {
        WindowManager.Instance.CloseWindow(WindowID.SelectSidesConfirmationPopup, true);

        m_LastBackControllerID = m_MainControllerID;
        Close();
        WwiseManager.Play(SoundID.ui_menu_navigation_back);
    }

    /// <summary>
    /// Runs on every popup fade-out and releases the lock taken when the popup opened.
    /// </summary>
    private void OnConfirmationFadeOutDone()
    {
        Lock(false, false, false);
    }
    #endregion
}
