/*
 * Runs the game's top-level flow as a single state machine whose states are the GameState values,
 * stored in static fields so static properties can read the current state. Control starts in Idle,
 * moves to FirstLaunch in Start, then goes through the preloader and Init to the title screen or
 * main menu. From there it runs character and game selection, scene loading (StartGame, then
 * GameSceneLoaded), the intro, the match, game over and results, and comes back through
 * EndGameReturn, which re-enters Init. The title screen's idle timer can enter an attract-mode
 * Demo instead. Audio banks, the crowd ambience, pausing and callback lists for other systems are
 * also managed here.
 */
using JALVIBEX;
using JALVIBEX.Input;
using I2.Loc;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Video;

public class GameManager : Singleton<GameManager>
{
    public enum GameState
    {
        FirstLaunch,
        Idle,
        Init,
        TitleScreen,
        MainMenu,
        Demo,
        CharacterSelection,
        GameSelection,
        Tournament,
        TournamentCutscene,
        Achievements,
        GameIntro,
        Game,
        GameOver,
        Online,
    }

    public enum MainSelection
    {
        Local,
        Online,
        Options,
        Extras,
        Achievements,
    }

    public enum SubSelection
    {
        QuickGame,
        Tournament,
        Achievements,
        Shop,
        Content,
        HowToPlay,
        Credits,
        NONE,
    }

    #region constants
    /// <summary>
    /// Exposed read-only through TrophyScore, next to TrophyScoreInterval.
    /// </summary>
    [SerializeField] private int m_TrophyScore = 50;

    [SerializeField] private float m_TrophyScoreInterval = 0.5f;

    private const string TIMES_UP_PATH = "UI/FeedbackMessage_TimesUp";
    private const string GAME_OVER_PATH = "UI/FeedbackMessage_Victory";
    private const float TIMES_UP_TIME = 3f;
    private const float GO_TO_DEMO_IDLE_TIME = 7f;
    private const float DEMO_MAX_DURATION = 45f;
    #endregion constants

    #region fields
    /// <summary>
    /// Static state shared by the static properties and helpers. m_SM has to exist, from Awake,
    /// before most of them are read.
    /// </summary>
    private static bool m_IsRematch;
    private static bool m_IsInDemoState;
    private static int m_MainControllerID;
    private static StateMachine m_SM;
    private static bool m_IsGameTimerPaused;
    private static uint m_CrowdAmbienceID;
    /// <summary>
    /// Match length captured when Game is entered. Used as the base of NormalizedGameTime and to
    /// pick the 60 or 30 second threshold in UpdateGameTimer.
    /// </summary>
    private static float m_InitialGameTimer = 120f;
    /// <summary>
    /// Time left in the match. It counts down every frame, can go below zero, and is positive
    /// infinity in demo games.
    /// </summary>
    private static float m_GameTimer = 120f;
    public static bool m_ForceGameOver = false;

    private bool m_IsPaused;
    /// <summary>
    /// Set by EndGameReturn and cleared by SetMainMenu. Decides whether Init loads the main menu
    /// directly or the title screen.
    /// </summary>
    private bool m_SkipTitleScreen;
    /// <summary>
    /// Set from StartGame's argument. A game start is only reported to analytics when this is true
    /// and the game is not a demo.
    /// </summary>
    private bool m_IsNewSession = true;
    /// <summary>
    /// Lets OnInitEnter skip reloading music on the first pass, because OnFirstLaunchEnter already
    /// loaded the bank and started the menu music.
    /// </summary>
    private bool m_FirstLaunch = true;
    /// <summary>
    /// Three-second countdown on the game over screen before the results window appears.
    /// </summary>
    private float m_TimesUpTimer;
    /// <summary>
    /// Reused for two countdowns: title screen idle time before Demo, and how long a demo game may
    /// last.
    /// </summary>
    private float m_DemoTimer;
    /// <summary>
    /// Participant count saved on entering Demo and restored on leaving it, so demo bots don't
    /// change the player's own setup.
    /// </summary>
    private int m_PreviousBots;
    /// <summary>
    /// Mode soundbank and stop-music event, copied from GameModeManager when a game starts. They
    /// are used later to stop that music and unload the bank.
    /// </summary>
    private string m_SoundbankLoaded;
    private string m_StopMusicID;
    /// <summary>
    /// Menu state to reach after a finished game. GameSelection also tells OnGameSelectionEnter
    /// that the player is coming back rather than entering fresh.
    /// </summary>
    private GameState m_ReturnState;
    private MainSelection m_MainSelection;
    /// <summary>
    /// NONE means nothing picked yet. OnMainMenuStartButton ignores a NONE argument and keeps the
    /// previous value.
    /// </summary>
    private SubSelection m_SubSelection = SubSelection.NONE;
    private static Action<Player, bool, float> m_OnJoining;
    private static Action<Player, bool, float> m_OnLeaving;
    private Action m_OnGameStart;
    private Action m_OnGameExit;
    private Action m_OnGameOverBefore;
    private Action m_OnGameOver;
    private Action m_StatsWindowClose;
    private Action m_OnTutorialDone;
    /// <summary>
    /// When set, it replaces SetMainMenu as the callback run after the main menu scene loads.
    /// EndGameReturn sets it to OnEndGameReturned.
    /// </summary>
    private Action m_OnMainMenuLoaded;
    /// <summary>
    /// Nothing in this class adds to this list; it is passed as is to SetRandomGameMode for demo
    /// games.
    /// </summary>
    private List<int> m_DemoModes = new List<int>();
    #endregion fields

    #region properties
    public static bool IsPreloading { get { return m_SM.CurrentState == (int)GameState.FirstLaunch || m_SM.CurrentState == (int)GameState.Init; } }
    public static bool IsInIntroState { get { return m_SM.CurrentState == (int)GameState.GameIntro; } }
    /// <summary>
    /// Also true while the state machine doesn't exist yet, so callers before Awake are treated as
    /// being in a match.
    /// </summary>
    public static bool IsInGameState { get { return m_SM == null || m_SM.CurrentState == (int)GameState.Game; } }
    public static bool IsRematch { get { return m_IsRematch; } set { m_IsRematch = value; } }
    public static bool IsInDemoState { get { return m_IsInDemoState; } }
    /// <summary>
    /// Never negative. Mathf.Clamp(x, 0, x) raises a negative x to 0, so -0.3 reads as 0 and 42.5
    /// stays 42.5.
    /// </summary>
    public static float GameTimer { get { return Mathf.Clamp(m_GameTimer, 0, m_GameTimer); } }
    /// <summary>
    /// Fraction of the match elapsed: with 120 initial and 90 left, (120 - 90) / 120 = 0.25. Demo
    /// games use infinite timers, where the formula gives no finite value, so a fixed 0.1 is
    /// returned instead.
    /// </summary>
    public static float NormalizedGameTime { get { return IsInDemoState ? 0.1f : ((m_InitialGameTimer - m_GameTimer) / m_InitialGameTimer); } }
    /// <summary>
    /// Any online connection counts as a tournament, whatever sub-selection was made.
    /// </summary>
    public bool IsInTournament { get { return OnlineManager.IsConnected || m_SubSelection == SubSelection.Tournament; } }
    public bool IsPaused { get { return m_IsPaused; } }
    public string SoundbankLoaded { get { return m_SoundbankLoaded; } }
    public string StopMusicID { get { return m_StopMusicID; } }
    public float TrophyScoreInterval
    {
        get { return m_TrophyScoreInterval; }
    }
    public static int MainControllerID { get { return m_MainControllerID; } }
    public int TrophyScore
    {
        get { return m_TrophyScore; }
    }
    #endregion properties

    #region mono
    protected override void Awake()
    {
        base.Awake();
        // The machine is built in Awake so it already exists when Start, or any other object,
        // calls ChangeState.
        InitSM();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (Singleton<PlayerManager>.Exists())
        {
            // Checked with Exists so that destroying this object during shutdown does not touch a
            // PlayerManager that is already gone.
            Singleton<PlayerManager>.Instance.UnregisterOnAllPlayerKilled(OnAllPlayersDead);
        }
    }

    private void Start()
    {
        Singleton<PlayerManager>.Instance.RegisterOnAllPlayerKilled(OnAllPlayersDead);
        // Leaves the Idle state set by InitSM and starts the boot sequence.
        ChangeState(GameState.FirstLaunch);
    }

    private void Update()
    {
        m_SM.UpdateSM();
        UnlockableManager.UpdatePlaytime();
    }

    private void OnApplicationQuit()
    {
        UnlockableManager.SavePlaytime();
    }

    private void OnApplicationFocus(bool i_HasFocus)
    {
        // Focus handling is skipped while connected online and during teardown, when either
        // singleton may already be gone.
        if (OnlineManager.IsConnected || !Singleton<GameManager>.Exists() || !Singleton<WindowManager>.Exists())
            return;

        if (!i_HasFocus)
        {
            // Freezes gameplay and shows the focus-lost window at a depth of -900, compared with
            // -600 for the pause window. Any video is stopped by setting its playback speed to 0.
            Time.timeScale = 0;
            Singleton<WindowManager>.Instance.AddWindow(WindowID.FocusLostWindow, int.MaxValue, false);
            Singleton<WindowManager>.Instance.GetWindow(WindowID.FocusLostWindow).transform.localPosition = Vector3.forward * -900;
            VideoPlayer video = FindObjectOfType<VideoPlayer>();
            if (video != null)
            {
                video.playbackSpeed = 0;
            }
            // With the pause menu open, time is already stopped and only its animators need
            // freezing. Otherwise all audio is paused, with a flag that is true only outside the
            // intro and the match.
            if (m_IsPaused)
            {
                PauseMenuWindow pauseWindow = (PauseMenuWindow)Singleton<WindowManager>.Instance.GetWindow(WindowID.PauseMenuWindow);
                if (pauseWindow != null)
                {
                    pauseWindow.FreezeAnimators(true);
                }
            }
            else
            {
                WwiseManager.PauseAll(!IsInIntroState && !IsInGameState);
            }
        }
        else
        {
            // Time is restored only when no pause menu is open, because an open pause menu must
            // keep timeScale at 0.
            if (!m_IsPaused)
            {
                Time.timeScale = 1;
                WwiseManager.ResumeAll(!IsInIntroState && !IsInGameState);
            }
            else
            {
                PauseMenuWindow pauseWindow = (PauseMenuWindow)Singleton<WindowManager>.Instance.GetWindow(WindowID.PauseMenuWindow);
                if (pauseWindow != null)
                {
                    pauseWindow.FreezeAnimators(false);
                }
            }
            Singleton<WindowManager>.Instance.CloseWindow(WindowID.FocusLostWindow, false);
            VideoPlayer video = FindObjectOfType<VideoPlayer>();
            if (video != null)
            {
                video.playbackSpeed = 1;
            }
        }
    }
    #endregion mono

    #region SM
    /// <summary>
    /// Registers every state with its enter, update and exit callbacks. States without callbacks,
    /// such as Idle, just hold the machine. It starts in Idle until Start moves it on.
    /// </summary>
    private void InitSM()
    {
        m_SM = new StateMachine();

        // Idle
        m_SM.AddState((int)GameState.Idle);

        // First Launch
        m_SM.AddState((int)GameState.FirstLaunch);
        m_SM.OnEnter((int)GameState.FirstLaunch, OnFirstLaunchEnter);

        // Init
        m_SM.AddState((int)GameState.Init);
        m_SM.OnEnter((int)GameState.Init, OnInitEnter);

        #region MENUS
        // Title Screen
        m_SM.AddState((int)GameState.TitleScreen);
        m_SM.OnEnter((int)GameState.TitleScreen, OnTitleScreenEnter);
        m_SM.OnUpdate((int)GameState.TitleScreen, OnTitleScreenUpdate);

        // Main Menu
        m_SM.AddState((int)GameState.MainMenu);
        m_SM.OnEnter((int)GameState.MainMenu, OnMainMenuEnter);

        // Demo State
        m_SM.AddState((int)GameState.Demo);
        m_SM.OnEnter((int)GameState.Demo, OnDemoEnter);
        m_SM.OnExit((int)GameState.Demo, OnDemoExit);

        // Character Selection
        m_SM.AddState((int)GameState.CharacterSelection);
        m_SM.OnEnter((int)GameState.CharacterSelection, OnCharacterSelectionEnter);

        // Game Select Menu
        m_SM.AddState((int)GameState.GameSelection);
        m_SM.OnEnter((int)GameState.GameSelection, OnGameSelectionEnter);

        // Tournament Select Menu
        m_SM.AddState((int)GameState.Tournament);
        m_SM.OnEnter((int)GameState.Tournament, OnTournamentEnter);

        // Tournament Cutscene
        m_SM.AddState((int)GameState.TournamentCutscene);
        m_SM.OnEnter((int)GameState.TournamentCutscene, OnTournamentCutsceneEnter);
        m_SM.OnUpdate((int)GameState.TournamentCutscene, OnTournamentCutsceneUpdate);

        // Achievements
        m_SM.AddState((int)GameState.Achievements);
        m_SM.OnEnter((int)GameState.Achievements, OnAchievementsEnter);
        #endregion MENUS

        // Online
        m_SM.AddState((int)GameState.Online);
        m_SM.OnEnter((int)GameState.Online, OnOnlineEnter);

        // Game Intro
        m_SM.AddState((int)GameState.GameIntro);
        m_SM.OnEnter((int)GameState.GameIntro, OnGameIntroEnter);
        m_SM.OnUpdate((int)GameState.GameIntro, OnGameIntroUpdate);

        // Game
        m_SM.AddState((int)GameState.Game);
        m_SM.OnEnter((int)GameState.Game, OnGameEnter);
        m_SM.OnUpdate((int)GameState.Game, OnGameUpdate, true);
        m_SM.OnExit((int)GameState.Game, OnGameExit);

        // Game Over
        m_SM.AddState((int)GameState.GameOver);
        m_SM.OnEnter((int)GameState.GameOver, OnGameOverEnter);
        m_SM.OnUpdate((int)GameState.GameOver, OnGameOverUpdate);
        m_SM.OnExit((int)GameState.GameOver, OnGameOverExit);

        m_SM.Init((int)GameState.Idle);
    }

    public void ChangeState(GameState i_State)
    {
        m_SM.ChangeState((int)i_State);
    }
    #endregion SM

    #region first launch
    private void OnFirstLaunchEnter()
    {
        ShopManager.Init();
        UnlockableManager.Init();
        WwiseManager.LoadBank(SoundBankID.UI);
        WwiseManager.LoadBank(SoundBankID.Music);
        WwiseManager.Play(SoundID.MUSIC_MainMenu);
        // The preloader scene is expected to call OnAllResourcesLoaded when it finishes, which
        // moves the flow to Init.
        SceneManager.LoadScene(SceneID.Preloader.ToString());
    }
    public void OnAllResourcesLoaded()
    {
        ChangeState(GameState.Init);
    }
    #endregion first launch

    #region init
    private void OnInitEnter()
    {
        // Later passes come from finished games, so the music bank is reloaded and the menu music
        // started again.
        if (!m_FirstLaunch)
        {
            WwiseManager.LoadBank(SoundBankID.Music);
            WwiseManager.Play(SoundID.MUSIC_MainMenu);
        }
        else
        {
            m_FirstLaunch = false;
        }

        // Either way the MainMenu scene is loaded. Only the callback run after loading differs:
        // the title screen, or the main menu or m_OnMainMenuLoaded.
        if (m_SkipTitleScreen)
        {
            LoadMainMenu();
        }
        else
        {
            LoadTitleScreen();
        }
    }
    #endregion init

    #region title screen
    private void OnTitleScreenEnter()
    {
        // Returning to the title clears the last menu choice, the players and the loaded roster.
        // It also arms the 7-second idle countdown toward the demo.
        m_SubSelection = SubSelection.NONE;
        PlayerManager.ResetAllPlayers();
        CharacterSelector.UnloadRoster();
        Singleton<WindowManager>.Instance.AddWindow(WindowID.TitleScreen, -1);
        m_DemoTimer = GO_TO_DEMO_IDLE_TIME;
        // Keeps the menu music but stops game music and unloads gameplay and mode banks.
        StopAllSounds(false, true);
    }

    private void OnTitleScreenUpdate()
    {
        // Any button press, a running title transition or an open quit popup counts as activity.
        // Each one restarts the full 7 seconds, so the demo starts only after 7 seconds with none
        // of them.
        if (JALVIBEX.Input.InputHelper.AnyButtonDown(out _) || TitleScreen.IsInTitleTransition || Singleton<WindowManager>.Instance.GetWindow(WindowID.QuitPopup) != null)
        {
            m_DemoTimer = GO_TO_DEMO_IDLE_TIME;
        }

        m_DemoTimer -= Time.deltaTime;
        if (m_DemoTimer <= 0)
        {
            ChangeState(GameState.Demo);
            return;
        }
    }
    #endregion title screen

    #region main menu
    private void OnMainMenuEnter()
    {
        // Coming back from a demo clears the random game mode it picked, so the menus start
        // without a mode selected.
        if (m_IsInDemoState)
        {
            Singleton<GameModeManager>.Instance.SetGameMode(GameMode.UNKNOWN);
        }
        m_IsInDemoState = false;
        PlayerManager.ResetAllPlayers();
        WindowID windowID = WindowID.MainMenuWindow;
        Singleton<WindowManager>.Instance.AddWindow(windowID, 0);
        ((MainMenuWindow)Singleton<WindowManager>.Instance.GetWindow(windowID)).Setup(m_MainControllerID);
        CharacterSelector.UnloadRoster();
        // Any online flow is stopped, because the main menu is a local state.
        Singleton<OnlineManager>.Instance.StopFlow();
        StopAllSounds(false, true);
    }

    public void SetTitleScreen()
    {
        Resources.UnloadUnusedAssets();
        ChangeState(GameState.TitleScreen);
    }

    public void SetMainMenu()
    {
        // Clearing the callback makes the next LoadMainMenu fall back to SetMainMenu.
        m_SkipTitleScreen = false;
        m_OnMainMenuLoaded = null;
        Resources.UnloadUnusedAssets();
        ChangeState(GameState.MainMenu);
    }

    public void SetMainControllerID(int i_ControllerID)
    {
        m_MainControllerID = i_ControllerID;
    }

    public void OnMainMenuStartButton(int i_ControllerID, MainSelection i_MainSelection, SubSelection i_SubSelection)
    {
        m_MainControllerID = i_ControllerID;
        m_MainSelection = i_MainSelection;
        // A NONE sub-selection keeps the previous one, so re-entering from the main menu can still
        // route by the earlier choice.
        if (i_SubSelection != SubSelection.NONE) m_SubSelection = i_SubSelection;

        // Only Local and Online change state here. The other main selections leave the machine
        // where it is.
        switch (m_MainSelection)
        {
            case MainSelection.Local:
                CharacterSelector.LoadRoster();
                ChangeState(GameState.CharacterSelection);
                break;
            case MainSelection.Online:
                ChangeState(GameState.Online);
                break;
        }
    }
    #endregion main menu

    #region demo
    private void OnDemoEnter()
    {
        m_IsInDemoState = true;
        // The same timer now limits the demo game to 45 seconds. It is decremented in
        // OnGameUpdate.
        m_DemoTimer = DEMO_MAX_DURATION;
        m_PreviousBots = PlayerManager.Participants;
        StartGame(true);
    }

    private void OnDemoExit()
    {
        Singleton<PlayerManager>.Instance.ForceParticipants(m_PreviousBots);
    }
    #endregion demo

    #region char select
    private void OnCharacterSelectionEnter()
    {
        PlayerManager.ResetCPUMenuInfos();
        Singleton<WindowManager>.Instance.AddWindow(WindowID.CharacterSelectionWindow, -1);
        (Singleton<WindowManager>.Instance.GetWindow(WindowID.CharacterSelectionWindow) as CharacterSelectionWindow).Setup(m_MainControllerID);
    }

    private void OnCharacterSelectionExit()
    {
    }

    public void OnCharacterSelectionStartButton(int i_ControllerID)
    {
        // Routes by the sub-selection stored from the main menu. Other values, including NONE,
        // leave the state unchanged.
        switch (m_SubSelection)
        {
            case SubSelection.QuickGame:
                ChangeState(GameState.GameSelection);
                break;
            case SubSelection.Tournament:
                ChangeState(GameState.Tournament);
                break;
            case SubSelection.Achievements:
                ChangeState(GameState.Achievements);
                break;
        }
    }
    #endregion char select

    #region game select
    private void OnGameSelectionEnter()
    {
        // m_ReturnState equals GameSelection only when EndGameReturn routed a finished game back
        // here. Participants are then kept and the last game mode is preselected; a fresh entry
        // resets participants and passes -1.
        bool isNotReturning = m_ReturnState != GameState.GameSelection;
        if (isNotReturning)
        {
            Singleton<PlayerManager>.Instance.ResetParticipants();
        }
        Singleton<WindowManager>.Instance.AddWindow(WindowID.GameSelectionWindow, -1);
        GameSelectionWindow gameSelectionWindow = (GameSelectionWindow)Singleton<WindowManager>.Instance.GetWindow(WindowID.GameSelectionWindow);
        int selectedGameMode = isNotReturning ? -1 : (int)GameModeManager.CurrentGameMode;
        gameSelectionWindow.Setup(m_MainControllerID, selectedGameMode);
        // Reset to Init so the next entry counts as fresh unless EndGameReturn sets it again.
        m_ReturnState = GameState.Init;
    }

    public void OnGameSelectionBackButton(int i_ControllerID)
    {
        ChangeState(GameState.CharacterSelection);
    }
    #endregion game select

    #region tournament select
    private void OnTournamentEnter()
    {
        Singleton<PlayerManager>.Instance.ResetParticipants();
        TournamentManager.ResetNbOfParticipants();
        Singleton<WindowManager>.Instance.AddWindow(WindowID.TournamentWindow, -1);
        ((TournamentWindow)Singleton<WindowManager>.Instance.GetWindow(WindowID.TournamentWindow)).Setup(m_MainControllerID);
    }

    public void OnOnTournamentBackButton(int i_ControllerID)
    {
        ChangeState(GameState.CharacterSelection);
    }
    #endregion tournament select

    #region tournament cutscene
    private void OnTournamentCutsceneEnter()
    {
        // Online, the cutscene is driven by OnlineManager. Offline, its scene is loaded and the
        // winner overlay is added once loading completes.
        if (OnlineManager.IsConnected)
        {
            Singleton<OnlineManager>.Instance.OnGoToTournamentCutscene();
        }
        else
        {
            Singleton<LoadingManager>.Instance.LoadScene(SceneID.TournamentWinCutscene, false, OnTournamentCutsceneLoaded);
        }
    }

    private void OnTournamentCutsceneUpdate()
    {
        // Offline only, and not during a transition or while any window is fading in. Each
        // controller tied to a menu player can request a pause.
        if (!Transition.IsInTransition && !OnlineManager.IsConnected)
        {
            for (int i = 0; i < InputHelper.ControllersCount; i++)
            {
                if (InputHelper.GetStartDown(i) && PlayerManager.GetMenuPlayerInfoByControllerIndex(i) != null && !m_IsPaused && !Singleton<WindowManager>.Instance.OneWindowInFadeIn)
                {
                    Pause(i);
                }
            }
        }
    }

    private void OnTournamentCutsceneLoaded()
    {
        Singleton<WindowManager>.Instance.AddWindow(WindowID.TournamentWinnerCSOverlay, -1);
    }

    public void StartTournamentCutscene()
    {
        ChangeState(GameState.TournamentCutscene);
    }
    #endregion tournament cutscene

    #region achievements
    private void OnAchievementsEnter()
    {
    }
    #endregion achievements

    #region online
    private void OnOnlineEnter()
    {
        Singleton<OnlineManager>.Instance.StartFlow();
    }
    #endregion online

    #region game intro
    private void OnGameIntroEnter()
    {
        if (OnlineManager.IsConnected)
        {
            // When connected, the mode soundbank and stop-music event are read here from
            // GameModeManager.
            m_SoundbankLoaded = Singleton<GameModeManager>.Instance.Soundbank;
            m_StopMusicID = Singleton<GameModeManager>.Instance.StopMusicID;
        }
        AchievementProcess.SetBlasterUsed(false);

        if (!m_IsInDemoState && m_IsNewSession)
        {
            AnalyticsHandler.SendGameStart();
        }

        // Time-based settings use the configured duration and other settings use 120 seconds. Demo
        // games get infinity, so the timer never ends them.
        if (SettingsManager.IsTimeBased)
        {
            m_GameTimer = IsInDemoState ? float.PositiveInfinity : SettingsManager.GameTimeOption;
        }
        else
        {
            m_GameTimer = IsInDemoState ? float.PositiveInfinity : 120f;
        }

        // Demo games skip the intro at once, so they reach Game through the done callback without
        // waiting for it.
        IntroSequence.Play(OnTutorialDone, OnGameIntroDone);
        if (IsInDemoState)
        {
            IntroSequence.Skip();
        }
        // Players stay locked through the intro and are unlocked in OnGameEnter.
        PlayerManager.LockPlayers(true);
        // A short match, for example a 60-second option, starts straight in the last-minute music
        // state, because UpdateGameTimer only reacts to a crossing.
        if (m_GameTimer <= 60)
        {
            OnLastMinuteReached();
        }
        else
        {
            WwiseManager.SetState("GameTimer", "NotLastMinute");
        }
    }

    private void OnGameIntroUpdate()
    {
        if (!Transition.IsInTransition)
        {
            for (int i = 0; i < InputHelper.ControllersCount; i++)
            {
                if (InputHelper.GetStartDown(i) && PlayerManager.GetMenuPlayerInfoByControllerIndex(i) != null && !m_IsPaused)
                {
                    Pause(i);
                }
            }
        }
    }

    private void OnTutorialDone()
    {
        if (m_OnTutorialDone != null)
            m_OnTutorialDone();
    }

    private void OnGameIntroDone()
    {
        ChangeState(GameState.Game);
    }
    #endregion game intro

    #region game
    private void OnGameEnter()
    {
        if (IsInDemoState)
        {
            Singleton<WindowManager>.Instance.AddWindow(WindowID.AttractModeWindow, 0);
        }
        // Captures the starting duration, including any ForceTimer value set before the intro
        // ended.
        m_InitialGameTimer = m_GameTimer;
        // Input press times are reset, players are unlocked and the timer runs from here.
        InputHelper.ResetButtonPressTime();
        PlayerManager.LockPlayers(false);
        PauseGameTimer(false);
        if (m_OnGameStart != null)
            m_OnGameStart();
    }

    private void OnGameUpdate()
    {
        if (IsInDemoState)
        {
            // The demo countdown is frozen while a transition plays.
            if (Transition.IsInTransition)
            {
                return;
            }

            m_DemoTimer -= Time.deltaTime;
            if (m_DemoTimer <= DEMO_MAX_DURATION)
            {
                bool anyButtonPressed = InputHelper.AnyButtonDown(out _, false);
                // A button press ends the demo and skips the title screen, reaching the main menu.
                // Running out of time, with no press, returns to the title screen.
                bool shouldSkipDemo = m_DemoTimer <= 0 || anyButtonPressed;
                if (shouldSkipDemo)
                {
                    EndGameReturn(true, GameState.GameSelection, anyButtonPressed);
                    return;
                }
            }
        }
        else
        {
            if (!OnlineManager.IsConnected)
            {
                CheckJoinOrDrop();
            }

            // Any controller that owns an in-game player can toggle pause with Start.
            for (int i = 0; i < InputHelper.ControllersCount; i++)
            {
                if (InputHelper.GetStartDown(i) && PlayerManager.GetPlayerByController(i) != null && !m_IsPaused)
                {
                    Pause(i);
                }
            }

            if (IsInGameState)
            {
                CheckEndingConditions();
            }
        }
    }

    private void OnGameExit()
    {
        // Players are locked and listeners notified. Solo rankings are refreshed, the HUD is
        // removed and per-game achievement tracking is cleared.
        PlayerManager.LockPlayers(true);
        if (m_OnGameExit != null)
        {
            m_OnGameExit();
        }
        if (!Singleton<GameModeManager>.Instance.IsTeamMode)
        {
            SceneSingleton<ScoreManager>.Instance.UpdateUIRankings();
        }
        Singleton<WindowManager>.Instance.RemoveWindow(WindowID.HUDWindow, true);
        AchievementProcess.ResetCurrent();
        Singleton<AchievementManager>.Instance.Reset();
    }

    /// <summary>
    /// Overwrites the remaining time. If called before Game is entered, it also becomes the initial
    /// duration.
    /// </summary>
    public void ForceTimer(float i_Time)
    {
        m_GameTimer = i_Time;
    }

    private void CheckEndingConditions()
    {
        if (UpdateGameTimer())
        {
            ChangeState(GameState.GameOver);
        }
    }

    public void ForceGameOver()
    {
        ChangeState(GameState.GameOver);
    }

    public static void PauseGameTimer(bool i_Pause)
    {
        m_IsGameTimerPaused = i_Pause;
    }

    /// <summary>
    /// Returns true when the game should end, which is only in time-based mode once time reaches
    /// zero or below. In other modes the timer still counts down but never ends the match.
    /// </summary>
    private bool UpdateGameTimer()
    {
        if (!m_IsGameTimerPaused)
        {
            float lastGameTimer = m_GameTimer;
            m_GameTimer -= Time.deltaTime;
            if (SettingsManager.IsTimeBased)
            {
                // Matches over 60 seconds switch music at 60, shorter ones at 30. With 120
                // initial, a frame going from 60.01 to 59.99 triggers the switch exactly once.
                float timeToCheck = m_InitialGameTimer > 60f ? 60 : 30;
                if (lastGameTimer > timeToCheck && m_GameTimer <= timeToCheck)
                {
                    OnLastMinuteReached();
                }
            }
        }
        return m_GameTimer <= 0 && SettingsManager.IsTimeBased;
    }

    private void OnLastMinuteReached()
    {
        WwiseManager.SetState("GameTimer", "LastMinute");
    }
    #endregion game

    #region game over
    private void OnGameOverEnter()
    {
        // The before-callbacks run ahead of the main game over callbacks, so their listeners act
        // first.
        if (m_OnGameOverBefore != null)
            m_OnGameOverBefore();
        if (m_OnGameOver != null)
            m_OnGameOver();
        if (Singleton<AchievementManager>.Exists())
        {
            Singleton<AchievementManager>.Instance.Save();
        }

        WwiseManager.Play(Singleton<GameManager>.Instance.StopMusicID);

        // The count goes up for every game over, demo games included.
        UnlockableManager.TotalGamesPlayed++;

        Singleton<WindowManager>.Instance.CloseWindow(WindowID.PauseMenuWindow, false);
        m_IsRematch = false;
        // Arms the 3-second delay before results. The banner chosen from the timing setting is
        // destroyed after 5 seconds.
        m_TimesUpTimer = TIMES_UP_TIME;
        GameObject timesUp = Instantiate(Resources.Load<GameObject>(SettingsManager.IsTimeBased ? TIMES_UP_PATH : GAME_OVER_PATH));
        timesUp.GetComponentInChildren<TextMeshProUGUI>().Localize(SettingsManager.IsTimeBased ? LocID.Feedback_TimeUp : LocID.Feedback_GameOver);
        Singleton<WindowManager>.Instance.AddToUI(timesUp.transform, 0);
        WwiseManager.Play(SoundID.ui_timeup);
        Destroy(timesUp, 5.0f);
    }

    private void OnGameOverUpdate()
    {
        // The positive check makes the results block run once: on the frame the timer crosses
        // zero, rankings are ordered and the team or solo results window opens.
        if (m_TimesUpTimer > 0)
        {
            m_TimesUpTimer -= Time.deltaTime;
            if (m_TimesUpTimer <= 0)
            {
                WindowID resultsWindowID = Singleton<GameModeManager>.Instance.IsTeamMode ? WindowID.ResultWindow_Teams : WindowID.ResultWindow;

                SceneSingleton<ScoreManager>.Instance.OrderByRanking(false);
                Singleton<WindowManager>.Instance.AddWindow(resultsWindowID, -1);
                WwiseManager.Play(SoundID.mus_result);
            }
        }

        if (!OnlineManager.IsConnected)
        {
            for (int i = 0; i < InputHelper.ControllersCount; i++)
            {
                if (InputHelper.GetStartDown(i) && PlayerManager.GetPlayerByController(i) != null && !m_IsPaused)
                {
                    Pause(i);
                }
            }
        }
    }

    private void OnGameOverExit()
    {
        if (!m_IsInDemoState)
        {
            AnalyticsHandler.SendGameEnd();
        }
        // Rematches and tournaments keep the crowd and the gameplay and mode banks loaded for the
        // next game. Any other exit unloads them.
        if (!m_IsRematch && !IsInTournament)
        {
            StopCrowdAmbience();

            WwiseManager.UnloadBank(SoundBankID.Gameplay, 5);
            WwiseManager.UnloadBank(m_SoundbankLoaded, 5);
        }
    }

    /// <summary>
    /// The flags keep the gameplay bank or the menu music. The mode stop-music and result-music
    /// stops, crowd stop and mode bank unload always run, the unload only when a mode bank is
    /// known.
    /// </summary>
    public void StopAllSounds(bool i_ExcludeGameplay = false, bool i_ExcludeMainMenu = false)
    {
        if (!i_ExcludeMainMenu)
        {
            WwiseManager.Play(SoundID.stop_music_menu);
        }
        WwiseManager.Play(m_StopMusicID);
        WwiseManager.Play(SoundID.stop_music_result);

        if (!i_ExcludeGameplay)
        {
            WwiseManager.UnloadBank(SoundBankID.Gameplay, 5);
        }
        StopCrowdAmbience();
        if (!string.IsNullOrEmpty(m_SoundbankLoaded))
        {
            WwiseManager.UnloadBank(m_SoundbankLoaded, 5);
        }
    }
    #endregion game over

    #region other
    private void LoadTitleScreen()
    {
        Singleton<LoadingManager>.Instance.LoadScene(SceneID.MainMenu, false, SetTitleScreen, true);
    }

    private void LoadMainMenu()
    {
        // Uses the callback set by EndGameReturn when present, otherwise SetMainMenu.
        Singleton<LoadingManager>.Instance.LoadScene(SceneID.MainMenu, false, m_OnMainMenuLoaded ?? SetMainMenu, true);
    }

    public void StartGame(bool i_IsNewSession = true)
    {
        TournamentOnlineWindow.ResetPage();
        GameSelectionLobbyWindow.ResetPage();
        GameSelectionWindow.ResetPage();
        m_IsNewSession = i_IsNewSession;
        float overrideLoadingTime = -1;
        // Demo setup: Random.Range(4, 8) gives 4 to 7, and odd counts are raised by one, so 5
        // becomes 6 and 7 becomes 8. The result is 4, 6 or 8 bots. The roster is loaded only long
        // enough to build CPU infos, and a 2-second loading time is passed instead of -1.
        if (IsInDemoState)
        {
            overrideLoadingTime = 2;
            int participants = UnityEngine.Random.Range(4, 8);
            if (participants % 2 == 1)
            {
                participants++;
            }
            Singleton<PlayerManager>.Instance.ForceParticipants(participants);
            CharacterSelector.LoadRoster();
            Singleton<GameModeManager>.Instance.SetRandomGameMode(m_DemoModes);
            PlayerManager.CreateCPUInfos();
            CharacterSelector.UnloadRoster();
        }
        // Copied before loading so game over and exit code can still stop this mode's music and
        // unload its bank.
        m_SoundbankLoaded = Singleton<GameModeManager>.Instance.Soundbank;
        m_StopMusicID = Singleton<GameModeManager>.Instance.StopMusicID;
        SettingsManager.Setup();
        Singleton<LoadingManager>.Instance.LoadScene(Singleton<GameModeManager>.Instance.SceneToLoad, true, GameSceneLoaded, false, overrideLoadingTime);
    }

    public void Pause(int i_ControllerID = -1)
    {
        // Pause only toggles during the intro or a match, and never in demo games.
        if (!IsInGameState && !IsInIntroState)
            return;

        if (!IsInDemoState)
        {
            if (!m_IsPaused)
            {
                // Online, timeScale is left alone and only the menu is shown or hidden.
                if (!OnlineManager.IsConnected)
                {
                    Time.timeScale = 0;
                }
                Singleton<WindowManager>.Instance.AddWindow(WindowID.PauseMenuWindow, -1);
                PauseMenuWindow pauseWindow = (PauseMenuWindow)Singleton<WindowManager>.Instance.GetWindow(WindowID.PauseMenuWindow);
                pauseWindow.transform.localPosition = Vector3.forward * -600;
                pauseWindow.Setup(i_ControllerID);
            }
            else
            {
                if (!OnlineManager.IsConnected)
                {
                    Time.timeScale = 1;
                }
                Singleton<WindowManager>.Instance.RemoveWindow(WindowID.PauseMenuWindow);
            }
            m_IsPaused = !m_IsPaused;
        }
    }

    private void OnAllPlayersDead()
    {
        ChangeState(GameState.GameOver);
    }

    public void GameSceneLoaded()
    {
        ChangeState(GameState.GameIntro);
    }

    /// <summary>
    /// Ends a finished game. In a tournament that is not forced, the tournament decides what comes
    /// next: online only the master reports it, offline TournamentManager handles it. Otherwise
    /// Init reloads the menu scene and OnEndGameReturned routes to i_ReturnState.
    /// </summary>
    public void EndGameReturn(bool i_ForceMainMenu = false, GameState i_ReturnState = GameState.GameSelection, bool i_SkipTitleScreen = true)
    {
        m_ReturnState = i_ReturnState;
        if (IsInTournament && !i_ForceMainMenu)
        {
            if (OnlineManager.IsConnected)
            {
                if (OnlineManager.IsMaster)
                {
                    OnlineManager.RemoteTournamentGameEnd();
                }
            }
            else
            {
                TournamentManager.OnGameEnd();
            }
        }
        else
        {
            m_SkipTitleScreen = i_SkipTitleScreen;
            m_OnMainMenuLoaded = OnEndGameReturned;
            ChangeState(GameState.Init);
        }
        // Going to the main menu resets its page, stops all sound and restarts the menu music.
        if (i_ForceMainMenu || i_ReturnState == GameState.MainMenu)
        {
            MainMenuWindow.ResetPage();
            StopAllSounds();
            WwiseManager.Play(SoundID.MUSIC_MainMenu);
        }

        // Outside tournaments, result music, crowd and game banks are dropped. Asset bundles are
        // unloaded and the rematch flag is cleared in every case.
        if (!IsInTournament)
        {
            WwiseManager.Play(SoundID.stop_music_result);
            WwiseManager.UnloadBank(SoundBankID.Gameplay, 5);
            StopCrowdAmbience();
            if (!string.IsNullOrEmpty(m_SoundbankLoaded))
            {
                WwiseManager.UnloadBank(m_SoundbankLoaded, 5);
            }
        }
        Singleton<AssetBundleManager>.Instance.UnloadAllAssetBundles(true);
        m_IsRematch = false;
    }

    /// <summary>
    /// Replays the same mode without going through the menus. The rematch flag set first makes
    /// OnGameOverExit keep the crowd and audio banks loaded.
    /// </summary>
    public void Rematch()
    {
        m_IsRematch = true;
        Singleton<GameModeManager>.Instance.SetGameMode(GameModeManager.CurrentGameMode);
        PlayerManager.ResetInGamePlayers();
        m_OnMainMenuLoaded = null;
        Resources.UnloadUnusedAssets();
        WwiseManager.Play(SoundID.stop_music_result);
        SettingsManager.Setup();
        Singleton<LoadingManager>.Instance.LoadScene(Singleton<GameModeManager>.Instance.SceneToLoad, true, GameSceneLoaded);
    }

    private void OnEndGameReturned()
    {
        PlayerManager.ResetInGamePlayers();
        CharacterSelector.LoadRoster();
        m_OnMainMenuLoaded = null;
        Resources.UnloadUnusedAssets();
        // Outside tournaments and demos, each menu player's character and color are restored
        // before moving to the stored return state. Otherwise the tournament is reset and the main
        // menu opened; the sub-selection is cleared after that state is entered.
        if (!IsInTournament && !IsInDemoState)
        {
            List<MenuPlayerInfo> players = PlayerManager.MenuPlayerInfos;
            for (int i = 0; i < players.Count; ++i)
            {
                CharacterSelector.ForcePlayerIndex(players[i].PlayerID, players[i].m_SpawnData);
                CharacterSelector.ForceColorIndex(players[i].ColorScheme);
            }
            ChangeState(m_ReturnState);
        }
        else
        {
            TournamentManager.ResetAll();
            ChangeState(GameState.MainMenu);
            m_SubSelection = SubSelection.NONE;
        }
    }

    public static void CheckJoinOrDrop()
    {
    }

    public static void PlayCrowdAmbience()
    {
        // Any earlier instance is stopped first, so the one stored ID always refers to the latest
        // play. An ID of 0 means nothing is playing.
        StopCrowdAmbience();
        m_CrowdAmbienceID = WwiseManager.Play(SoundID.crowd_ambience);
    }

    public static void StopCrowdAmbience()
    {
        if (m_CrowdAmbienceID != 0)
        {
            WwiseManager.Stop(m_CrowdAmbienceID);
        }
    }

    /// <summary>
    /// Listeners are kept as multicast delegates. Removing a handler that was never added leaves
    /// the list unchanged.
    /// </summary>
    public static void RegisterOnJoining(Action<Player, bool, float> i_OnJoining)
    {
        m_OnJoining += i_OnJoining;
    }

    public static void UnregisterOnJoining(Action<Player, bool, float> i_OnJoining)
    {
        m_OnJoining -= i_OnJoining;
    }

    public static void RegisterOnLeaving(Action<Player, bool, float> i_OnLeaving)
    {
        m_OnLeaving += i_OnLeaving;
    }

    public static void UnregisterOnLeaving(Action<Player, bool, float> i_OnLeaving)
    {
        m_OnLeaving -= i_OnLeaving;
    }

    public void RegisterOnTutorialDone(Action i_OnTutorialDone)
    {
        m_OnTutorialDone += i_OnTutorialDone;
    }

    public void UnregisterOnTutorialDone(Action i_OnTutorialDone)
    {
        m_OnTutorialDone -= i_OnTutorialDone;
    }

    /// <summary>
    /// Invoked from OnGameEnter once players are unlocked and the timer runs.
    /// </summary>
    public void RegisterOnGameStart(Action i_OnGameStart)
    {
        m_OnGameStart += i_OnGameStart;
    }

    public void UnregisterOnGameStart(Action i_OnGameStart)
    {
        m_OnGameStart -= i_OnGameStart;
    }

    public void RegisterOnGameExit(Action i_OnGameExit)
    {
        m_OnGameExit += i_OnGameExit;
    }

    public void UnregisterOnGameExit(Action i_OnGameExit)
    {
        m_OnGameExit -= i_OnGameExit;
    }

    /// <summary>
    /// Called in OnGameOverEnter before the OnGameOver listeners and before achievements are saved.
    /// </summary>
    public void RegisterOnGameOverBefore(Action i_OnGameOverBefore)
    {
        m_OnGameOverBefore += i_OnGameOverBefore;
    }

    public void UnregisterOnGameOverBefore(Action i_OnGameOverBefore)
    {
        m_OnGameOverBefore -= i_OnGameOverBefore;
    }

    public void RegisterOnGameOver(Action i_OnGameOver)
    {
        m_OnGameOver += i_OnGameOver;
    }

    public void UnregisterOnGameOver(Action i_OnGameOver)
    {
        m_OnGameOver -= i_OnGameOver;
    }
    #endregion other
}
