/*
 * Builds the between-rounds tournament screen. It shows one thumbnail per selected game mode and
 * one progress panel per human or CPU player, then moves on to the next mode once accept is given.
 * Setup fills both rows. SetupGameModes stores the upcoming mode and its panel in fields that
 * GoToNextGame later reads for the title message and the thumbnail animation. Accept input is
 * acted on only when OnlineManager.IsModifiable. Connected sessions go through
 * OnlineManager.RemoteGoToNextTournamentGame, and offline sessions call GoToNextGameSequence
 * directly.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using TeamUtility.IO;
using TMPro;

public class TournamentProgressWindow : BaseNavigationWindow
{
    [Header("Tournament Progress Window")]
    [Header("Data")]
    [SerializeField]
    private TournamentProgressSequenceData m_Data;
    [Header("Progress")]
    [SerializeField]
    private GameObject m_GameModesPanelPrefab;
    [SerializeField]
    private Transform m_GameModesPanelContainer;
    [Header("Players")]
    [SerializeField]
    private GameObject m_PlayersPanelPrefab;
    [SerializeField]
    private Transform m_PlayersPanelContainer;
    [Header("Feedback")]
    [SerializeField]
    private GameObject m_NextGameFeedbackPrefab;

    /// <summary>
    /// Set when the next-game sequence starts, so OnAccept ignores later presses and the coroutine
    /// cannot start twice.
    /// </summary>
    private bool m_GoToNext = false;
    /// <summary>
    /// Filled by SetupGameModes only when a mode follows PreviousModeIndex; if the previous mode
    /// was the last, this field and m_NextGamePanel stay unset.
    /// </summary>
    private GameMode m_NextGameMode;
    private TournamentMGProgressPanel m_NextGamePanel;
    
    /// <summary>
    /// Auto-close runs only for the master of a connected session; AutoClose then simulates an
    /// accept from the main controller.
    /// </summary>
    protected override bool CanAutoClose => OnlineManager.IsConnected && OnlineManager.IsMaster;
    protected override float AutoCloseTime => 20;

    protected override void Start()
    {
        base.Start();

        // Connected clients that are not the master have the input legend hidden.
        if (OnlineManager.IsConnected && !OnlineManager.IsMaster)
        {
            UILegend l = GetComponentInChildren<UILegend>();
            if (l != null)
                l.gameObject.SetActive(false);
        }
    }

    public override void Setup(int i_ControllerID)
    {
        base.Setup(i_ControllerID);

        SetupGameModes();
        SetupPlayersProgress();
    }

    private void SetupGameModes()
    {
        UIData gameModeData = UIData.Load<UIData>(UIID.TournamentGameModes);

        GameMode[] selectedModes = TournamentManager.SelectedGameModes;
        int currentGameModeIndex = TournamentManager.PreviousModeIndex;

        // Each panel is classified against PreviousModeIndex. For example, with 4 modes and index
        // 1, panel 0 plays done instantly, panel 1 plays active and then done after
        // m_CurrentMinigameTriggerDelay, panel 2 is stored as the next game, and panel 3 gets no
        // animation.
        for (int i = 0; i < selectedModes.Length; ++i)
        {
            GameObject panelGO = Instantiate(m_GameModesPanelPrefab);
            panelGO.transform.SetParent(m_GameModesPanelContainer, false);
            
            TournamentMGProgressPanel panel = panelGO.GetComponent<TournamentMGProgressPanel>();
            // The sprite index is the GameMode enum's integer value, so the sprite order in that
            // UIData must follow the enum.
            panel.Setup(gameModeData.GetSpriteAt((int)selectedModes[i]));

            if (i == currentGameModeIndex)
            {
                panel.PlayActive(true, 0);
                panel.PlayDone(false, m_Data.m_CurrentMinigameTriggerDelay);
            }
            else if (currentGameModeIndex + 1 < selectedModes.Length && i == currentGameModeIndex + 1)
            {
                m_NextGameMode = selectedModes[i];
                m_NextGamePanel = panel;
            }
            else if (i < currentGameModeIndex)
            {
                panel.PlayDone(true, 0);
            }
        }

        UIData.Unload(gameModeData);
    }

    private void SetupPlayersProgress()
    {
        // Scores are processed before any of the participant values below are read.
        TournamentManager.ProcessScores();

        // Sort playerinfos by ID
        System.Collections.Generic.List<MenuPlayerInfo> l_MenuPlayerInfos = new System.Collections.Generic.List<MenuPlayerInfo>(PlayerManager.MenuPlayerInfos);
        l_MenuPlayerInfos.AddRange(PlayerManager.MenuCPUInfos);
        l_MenuPlayerInfos = l_MenuPlayerInfos.OrderBy(info => info.PlayerID).ToList();

        // Get the UI data
        UIData portraitFrameData = UIData.Load<UIData>(UIID.HUDWindow_Ring);
        UIData portraitBGData = UIData.Load<UIData>(UIID.Portait_Background);
        UIData meterData = UIData.Load<UIData>(UIID.Tournament_Player_Meter);
        UIData controllerIconData = UIData.Load<UIData>(UIID.Controller);
        UIData cpuIconData = UIData.Load<UIData>(UIID.CPUController);

        // Store these variables since we don't want to call it every loop
        TournamentManager.ParticipantInfo[] sortedInfos = TournamentManager.SortedParticipantInfos;
        // ranking[j] belongs to sortedInfos[j]; each panel finds its own j through the
        // rankingIndex search below.
        int[] ranking = JALVIBEX.Ranking.RankingOrder.GetRanking(sortedInfos.Select(info => info.m_TotalPoints).ToArray());
        int mostGainsPlayerID = -1, mostGainsAmount = -1;
        int mostMVPModePlayerID = -1;

        // Because the comparison is strict, the earliest entry in sorted order wins a gains tie.
        // Starting at -1 means the first participant is picked even when every gain is zero. The
        // MVP is the first sorted entry with positive m_MVPGains.
        for (int i = 0; i < sortedInfos.Length; ++i)
        {
            // Get the most gains amount + Player ID
            if (sortedInfos[i].m_Gains > mostGainsAmount)
            {
                mostGainsAmount = sortedInfos[i].m_Gains;
                mostGainsPlayerID = sortedInfos[i].m_PlayerID;
            }

            // Get the MVP Player ID
            if (mostMVPModePlayerID == -1 && sortedInfos[i].m_MVPGains > 0)
            {
                mostMVPModePlayerID = sortedInfos[i].m_PlayerID;
            }
        }

        // Setup Panels
        int highestScore = sortedInfos[0].m_TotalPoints;
        bool playerHasMVP = false;
        for (int i = 0; i < l_MenuPlayerInfos.Count; ++i)
        {
            GameObject panelGO = Instantiate(m_PlayersPanelPrefab);
            panelGO.transform.SetParent(m_PlayersPanelContainer, false);

            TournamentPlayerProgressPanel panel = panelGO.GetComponent<TournamentPlayerProgressPanel>();
            Sprite controllerSprite = l_MenuPlayerInfos[i].m_IsHuman ? controllerIconData.GetSpriteAt(l_MenuPlayerInfos[i].ColorScheme) : cpuIconData.GetSpriteAt(l_MenuPlayerInfos[i].ColorScheme);
            // Linear search that maps this player's ID to its position in sortedInfos.
            int rankingIndex = -1;
            for (int j = 0; j < sortedInfos.Length; ++j)
                if (sortedInfos[j].m_PlayerID == l_MenuPlayerInfos[i].m_PlayerID)
                {
                    rankingIndex = j;
                    break;
                }

            panel.Setup(l_MenuPlayerInfos[i].m_IsHuman, l_MenuPlayerInfos[i].m_PlayerID, l_MenuPlayerInfos[i].ColorScheme, ranking[rankingIndex],
                l_MenuPlayerInfos[i].m_SpawnData.GetAlternateSkin().m_Icon, portraitFrameData.GetSpriteAt(l_MenuPlayerInfos[i].ColorScheme), portraitBGData.GetSpriteAt(l_MenuPlayerInfos[i].ColorScheme),
                meterData.GetSpriteAt(l_MenuPlayerInfos[i].ColorScheme), controllerSprite, m_Data, i == mostGainsPlayerID, i == mostMVPModePlayerID);

            // Setup Meter
            int totalScore = TournamentManager.GetParticipantTotalPoints(l_MenuPlayerInfos[i].PlayerID);
            int gains = TournamentManager.GetParticipantGains(l_MenuPlayerInfos[i].PlayerID, false);
            int mvpGains = TournamentManager.GetParticipantMVPGains(l_MenuPlayerInfos[i].PlayerID);
            panel.SetupMeter(totalScore, gains, mvpGains, highestScore);

            // Tracks whether any displayed player earned MVP gains this round.
            if (!playerHasMVP && mvpGains > 0)
                playerHasMVP = true;
        }

        if (!playerHasMVP)
        {
            Debug.LogError("No MVP");
            // With no MVP, the window's fade timer is reduced by m_NoMVPTimeSubtract.
            m_FadeTimer -= m_Data.m_NoMVPTimeSubtract;
        }
        
        // Unload
        UIData.Unload(portraitFrameData);
        UIData.Unload(portraitBGData);
        UIData.Unload(meterData);
        UIData.Unload(controllerIconData);
        UIData.Unload(cpuIconData);
    }

    private IEnumerator GoToNextGame()
    {
        // Shows the next mode's title as a UI message, which is destroyed after 3 seconds no
        // matter how long the waits below take.
        GameObject feedbackGO = Instantiate(m_NextGameFeedbackPrefab);
        feedbackGO.GetComponent<FeedbackMessage>().SetMessage(Singleton<GameModeManager>.Instance.GetGameTitle(m_NextGameMode));
        Singleton<WindowManager>.Instance.AddToUI(feedbackGO.transform);
        Destroy(feedbackGO, 3);

        WwiseManager.Play(SoundID.ui_result_tournament_round_next_text);

        yield return new WaitForSeconds(m_Data.m_OutroFeedbackTime);

        WwiseManager.Play(SoundID.ui_result_tournament_round_next_thumbnail);

        // The next thumbnail plays its active animation only after the text feedback has had
        // m_OutroFeedbackTime to show.
        m_NextGamePanel.PlayActive(false, 0);
        yield return new WaitForSeconds(m_Data.m_NextGamePanelTime);

        Lock(true, true);

        // Only a session allowed to modify tournament state reports the progress start; any other
        // session just locks and closes.
        if (OnlineManager.IsModifiable)
        {
            TournamentManager.OnProgressStartPressed();
        }

        Close();
    }

    public void GoToNextGameSequence()
    {
        WwiseManager.Play(SoundID.ui_menu_navigation_forward);

        // The flag is set before the coroutine starts, so the guard in OnAccept already applies
        // during the first frame of the sequence.
        m_GoToNext = true;
        StartCoroutine(GoToNextGame());
    }

    #region Input
    /// <summary>
    /// Accept counts only when the session is modifiable, no transition is running, the press comes
    /// from the main controller and no sequence has begun.
    /// </summary>
    protected override void OnAccept(int i_ControllerID, string i_ActionName, bool i_PlaySound = true)
    {
        if (!OnlineManager.IsModifiable)
            return;

        if (!m_IsInTransition && m_MainControllerID == i_ControllerID && !m_GoToNext)
        {
            m_LastAcceptControllerID = i_ControllerID;
            if (OnlineManager.IsConnected)
                OnlineManager.RemoteGoToNextTournamentGame();
            else
                GoToNextGameSequence();
        }
    }

    /// <summary>
    /// Left empty, so the back button does nothing on this window.
    /// </summary>
    protected override void OnBackButtonPressed(int i_ControllerID, bool i_PlaySound = true)
    {
        
    }

    protected override void AutoClose()
    {
        // Runs through OnAccept, so auto-close is subject to the same guards as a real press.
        OnAccept(GameManager.MainControllerID, "Action");
    }
    #endregion
}
