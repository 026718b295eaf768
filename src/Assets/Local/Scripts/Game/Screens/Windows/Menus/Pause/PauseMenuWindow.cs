/*
 * Runs the in-game pause menu. On start it pauses all Wwise audio, localizes its labels and stops
 * the first video player found. In team modes it also builds one row per human and CPU player
 * under the blue or red team container. Setup fills the header for the controller that opened the
 * menu and passes that controller to every legend. Resume restarts the video and closes, while
 * Quit sets a flag and closes. When the close fade finishes, OnFadeOutDone resumes audio and
 * unpauses the game, and only after Quit does it leave the online room or end the game back to
 * game selection.
 */
using UnityEngine;
using UnityEngine.UI;
using JALVIBEX;
using TMPro;
using Rewired;
using System;
using System.Collections.Generic;
using JALVIBEX.Input;
using UnityEngine.Video;

public class PauseMenuWindow : BaseNavigationWindow
{
    //Header
    [SerializeField]
    private Image m_ControllerIMG = null;

    [SerializeField]
    private TextMeshProUGUI m_ControllerLabel = null;

    //Teams
    [Header("Team")]
    [SerializeField]
    private GameObject m_SidesGO = null;

    [SerializeField]
    private GameObject m_PlayerSelectionPrefab = null;

    [SerializeField]
    private GameObject m_CPUSelectionPrefab = null;

    [SerializeField]
    private Transform m_TeamAContainer = null;

    [SerializeField]
    private Transform m_TeamBContainer = null;

    //Footer
    [Header("Localization")]
    [SerializeField]
    private TextMeshProUGUI m_TitleLabel = null;

    [SerializeField]
    private TextMeshProUGUI m_GameObjectiveLabel = null;

    [SerializeField]
    private MultiText m_ResumeLabels = null;

    [SerializeField]
    private MultiText m_QuitLabels = null;

    [SerializeField]
    private TextMeshProUGUI m_BlueTeamLabel = null;

    [SerializeField]
    private TextMeshProUGUI m_RedTeamLabel = null;

    [SerializeField]
    private TextMeshProUGUI m_LegendBlowLabel = null;

    [SerializeField]
    private TextMeshProUGUI m_LegendTauntLabel = null;

    //Privates
    private bool m_IsQuitting;
    /// <summary>
    /// Collected once in Start from all children; FreezeAnimators does nothing before that.
    /// </summary>
    private Animator[] m_Animators = null;
    private UILegend[] m_UILegends;

    protected override bool NavigateWithMainOnly { get { return true; } }
    protected override bool NavigateWithMasterOnly { get { return false; } }
    protected override bool UseUnscaledTime { get { return true; } }

    protected override void Start()
    {
        base.Start();

        WwiseManager.PauseAll();

        //Localize
        LocalizationManager.Localize(m_TitleLabel, LocID.Title_Pause);
        LocalizationManager.Localize(m_GameObjectiveLabel, GameModeManager.Instance.MainDescription);
        m_ResumeLabels.Localize(LocID.Button_Resume);
        m_QuitLabels.Localize(LocID.Button_Quit);
        LocalizationManager.Localize(m_BlueTeamLabel, LocID.UI_BlueTeam);
        LocalizationManager.Localize(m_RedTeamLabel, LocID.UI_RedTeam);
        LocalizationManager.Localize(m_LegendBlowLabel, LocID.UI_Blow);

        //Taunt
        var taunt = LocalizationManager.GetString(LocID.UI_Show_Position) + " / " + LocalizationManager.GetString(LocID.UI_Taunt);
        taunt = taunt.Replace("\r", "");
        LocalizationManager.LocalizeCustom(m_LegendTauntLabel, taunt);

        //Animators
        m_Animators = GetComponentsInChildren<Animator>();

        //Stop all movies
        var video = FindObjectOfType<VideoPlayer>();
        // Only the first VideoPlayer found is paused, by setting its speed to zero; Resume looks
        // one up again and sets its speed back to 1.
        if (video != null)
        {
            video.playbackSpeed = 0;
        }

        //Teams
        var isTeamMode = GameModeManager.Instance.IsTeamMode;
        // The team panel is shown only in team modes, and its rows are built only then.
        m_SidesGO.SetActive(isTeamMode);

        //Team Mode Containers
        if(isTeamMode)
        {
            CreateTeamContainers();
        }
    }

    public void Resume()
    {
        var video = FindObjectOfType<VideoPlayer>();
        if (video != null)
        {
            video.playbackSpeed = 1;
        }

        Close();
    }

    public void Quit()
    {
        m_IsQuitting = true;
        Close();
    }

    public void FreezeAnimators(bool i_Freeze)
    {
        if (m_Animators != null)
        {
            for (int i = 0; i < m_Animators.Length; i++)
            {
                // Normal mode follows scaled time, so freezing stops the animators whenever scaled
                // time is stopped; unfreezing switches them to unscaled time so they keep playing
                // regardless.
                m_Animators[i].updateMode = i_Freeze ? AnimatorUpdateMode.Normal : AnimatorUpdateMode.UnscaledTime;
            }
        }
    }

    public override void Setup(int i_ControllerID)
    {
        base.Setup(i_ControllerID);

        //Controller
        var player = PlayerManager.GetPlayerByController(i_ControllerID);
        // With no player bound to this controller, the header image and label are left as they
        // were.
        if (player != null)
        {
            UIData data = UIData.Load<UIData>(UIID.Controller);
            m_ControllerIMG.sprite = data.GetSpriteAt(player.ColorScheme);

            // Shows the one-based player number, e.g. PlayerID 0 displays as 1, tinted with the
            // player's color scheme.
            LocalizationManager.Localize(m_ControllerLabel, LocID.UI_PlayerLetter, (player.PlayerID + 1).ToString());
            m_ControllerLabel.color = AT.ColorScheme.GetColor(player.ColorScheme);

            // The controller data is released as soon as the sprite has been read.
            UIData.Unload(data);
        }

        //Legend
        m_UILegends = GetComponentsInChildren<UILegend>();
        for (int i = 0; i < m_UILegends.Length; i++)
        {
            m_UILegends[i].Setup(i_ControllerID);
        }
    }

    protected override void OnAccept(int i_ControllerID, string i_ActionName, bool i_PlaySound = true)
    {
        // Only the "Action" input goes through the base accept, always with sound; any other
        // accepted action resumes the game.
        if(i_ActionName== "Action")
            base.OnAccept(i_ControllerID, i_ActionName, true);
        else
            Resume();
    }

    protected override void OnFadeOutDone()
    {
        WwiseManager.ResumeAll();
        GameManager.Instance.Pause(-1);

        base.OnFadeOutDone();

        // The quit path runs only after the fade-out and after the game is unpaused; when
        // connected online it leaves the room instead of ending the game locally.
        if (m_IsQuitting)
        {
            if (OnlineManager.IsConnected)
            {
                OnlineManager.Instance.LeaveRoom();

            }
            else
            {
                GameManager.Instance.EndGameReturn(true, GameManager.GameState.GameSelection, true);
            }
        }
    }

    private void CreateTeamContainers()
    {
        List<MenuPlayerInfo> players = PlayerManager.MenuPlayerInfos;
        // Both lists are sorted by PlayerID, ascending, so rows appear in player order inside each
        // team.
        players.Sort((info1, info2) => info1.PlayerID.CompareTo(info2.PlayerID));

        List<MenuPlayerInfo> CPUs = PlayerManager.MenuCPUInfos;
        CPUs.Sort((info1, info2) => info1.PlayerID.CompareTo(info2.PlayerID));

        UIData data = UIData.Load<UIData>(UIID.Controller);
        //Players
        for (int i = 0; i < players.Count; i++)
        {
            var go = Instantiate(m_PlayerSelectionPrefab);
            // TeamID 0 goes to team A and any other value to team B; passing false keeps the
            // prefab's local layout under the new parent.
            go.transform.SetParent(players[i].TeamID == 0 ? m_TeamAContainer : m_TeamBContainer, false);

            TeamSelectionContainer container = go.GetComponent<TeamSelectionContainer>();
            container.Setup(players[i].PlayerID, players[i].ColorScheme, true, data);

            // Arrows are turned off because teams are only shown here, not changed.
            container.DisableArrows();
        }

        //Cpus
        if (CPUs.Count > 0)
        {
            // CPU rows use a separate controller data set, loaded only when at least one CPU is
            // present.
            UIData CPUdata = UIData.Load<UIData>(UIID.CPUController);
            for (int i = 0; i < CPUs.Count; i++)
            {
                var go = Instantiate(m_CPUSelectionPrefab);
                go.transform.SetParent(CPUs[i].TeamID == 0 ? m_TeamAContainer : m_TeamBContainer, false);

                TeamSelectionContainer compCont = go.GetComponent<TeamSelectionContainer>();
                compCont.Setup(CPUs[i].PlayerID, CPUs[i].ColorScheme, false, CPUdata);
            }

            UIData.Unload(CPUdata);
        }

        UIData.Unload(data);
    }
}
