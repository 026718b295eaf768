/*
 * Builds and runs the end-of-match result screen. On Start it reads the score list and ranking
 * from ScoreManager and fills one panel per score entry. When the top two entries tie, it fills
 * two draw panels instead of spawning a 3D copy of the winner. The animator receives the entry
 * count and the draw flag. Each Update counts down a minimum display time before the main
 * controller's action button may close the window, and plays a sound the first time each panel is
 * shown or scaled in. Once the fade-out finishes, the end-game stats window is opened.
 */
using UnityEngine;
using TMPro;
using JALVIBEX;
using JALVIBEX.Attributes;
using UnityEngine.UI;
using JALVIBEX.Input;
using System.Collections.Generic;
using System.Linq;

public class ResultWindow : BaseWindow
{
    /// <summary>
    /// Slot i shows entry i of ScoreManager.AllScoreInfos, with slot 0 being the first-ranked
    /// entry. Setup indexes these slots up to the score count, so the array must hold at least that
    /// many.
    /// </summary>
    [SerializeField, FollowEnum("P1", "P2", "P3", "P4", "P5", "P6", "P7", "P8")]
    private ResultInfo[] m_ResultInfos = new ResultInfo[8];

    /// <summary>
    /// Filled only on a draw, from the first two score entries.
    /// </summary>
    [SerializeField, FollowEnum("Winner 1", "Winner 2")]
    private ResultInfo[] m_DrawResultInfos = new ResultInfo[2];

    //References
    [Header("References")]
    [SerializeField]
    private Transform m_CharacterHolder = null;

    [SerializeField]
    private MultiText m_TitleLabels = null;

    //Draw
    [Header("Draw")]
    [SerializeField]
    private Transform m_DrawTransform = null;

    //Consts
    private const float MIN_TIME = 3.5f;
    private const float PLAYER_ROTATION_Y = 180;
    private const float ACTIVE_STATE_DELAY = 0.5f;

    /// <summary>
    /// Panel sounds are suppressed while base layer 0 of the animator is in this state.
    /// </summary>
    private const string RESULT_IDLE_OUT_STATE = "ResultWindow_IDLEOUT";

    //Hash
    private readonly int PLAYERS_HASH = Animator.StringToHash("Result_Players");
    private readonly int DRAW_HASH = Animator.StringToHash("Draw");

    //Privates
    private Animator m_Animator;
    private UIResultCharacter m_WinningCharacter;
    /// <summary>
    /// Counts down from MIN_TIME in Update. Input can only close the window once it reaches zero,
    /// so a press during the first 3.5 seconds is ignored.
    /// </summary>
    private float m_Timer = MIN_TIME;

    // Sounds Events
    private bool m_SkipFirstSoundCheck = true;
    /// <summary>
    /// Each flag is set once its panel's sound has played, so every panel sounds at most once. The
    /// indices match m_DrawResultInfos and m_PanelActiveState matches m_ResultInfos.
    /// </summary>
    private bool[] m_DrawPanelActiveState = new bool[2];
    private bool[] m_PanelActiveState = new bool[8];
    private bool m_DrawTextActiveState = false;

    protected override bool CanAutoClose
    {
        get
        {
            // Auto-close is allowed only when connected online and acting as master.
            return (OnlineManager.IsConnected && OnlineManager.IsMaster);
        }
    }

    private void Start()
    {
        // The animator must be fetched before Setup, which writes its parameters.
        m_Animator = GetComponent<Animator>();
        Setup();
    }

    protected override void Update()
    {
        base.Update();

        m_Timer -= Time.deltaTime;

        int controllerID = GameManager.MainControllerID;
        // All conditions must hold: the timer has expired, the main controller pressed action, no
        // transition is running, and neither the pause menu nor the reward popup is open. This
        // keeps presses meant for those windows from closing this one.
        if (m_Timer <= 0 && 
            InputHelper.GetActionDown(controllerID) &&
            !m_IsInTransition &&
            WindowManager.Instance.GetWindow(WindowID.PauseMenuWindow) == null && WindowManager.Instance.GetWindow(WindowID.RewardUnlockedPopup) == null)
        {
            Close();
        }

        this.CheckPanelSounds();
    }
    private void Setup()
    {
            
        m_TitleLabels.Localize(GameModeManager.Instance.Title);
        int humans = PlayerManager.TotalPlayers;
         
        //Show the correct amount of infos
        for (int i = 0; i < 8; i++)
        {
            // Slots at or beyond PlayerManager.TotalPlayers are hidden.
            m_ResultInfos[i].m_GroupGO.SetActive(i < humans);
        }

        // All three sets are indexed by the player's ColorScheme and are released at the end of
        // Setup.
        UIData data_Controller_Frame = UIData.Load<UIData>(UIID.HUDWindow_Frame);
        UIData data_Controller = UIData.Load<UIData>(UIID.Controller);
        UIData data_Ranking_Frame = UIData.Load<UIData>(UIID.HUDWindow_Ring);

        List<ScoreManager.ScoreInfos> scoreInfos = ScoreManager.Instance.AllScoreInfos;
        int[] ranking = ScoreManager.Instance.OrderByRanking();
        // It is a draw when the first two ranking values are equal. For example, a ranking of {0,
        // 0, 2} means two entries share first place.
        bool isDraw = (ranking[0] == ranking[1]);

        AchievementProcess.ProcessFFAEndGame(scoreInfos);

        for (int i = 0; i < scoreInfos.Count; i++)
        {
            var player = PlayerManager.GetPlayerByID(scoreInfos[i].m_PlayerID);
            Color color = AT.ColorScheme.GetColor(player.ColorScheme);

            // Only the player matching the first score entry gets the 3D model, and only when
            // there is no draw.
            if (player.PlayerID == scoreInfos[0].m_PlayerID && !isDraw)
            {
                InstantiateWinner3D(player);
            }
            // The controller group, letter and icon are shown and set only for humans.
            m_ResultInfos[i].m_ControllerGroupGO.SetActive(player.IsHuman);

            if (player.IsHuman)
            {
                // The letter argument is the 1-based player number, so PlayerID 0 passes "1".
                LocalizationManager.Localize(m_ResultInfos[i].m_ControllerLabel, LocID.UI_PlayerLetter, (player.PlayerID + 1).ToString());
                m_ResultInfos[i].m_ControllerLabel.color = color;

                m_ResultInfos[i].m_ControllerImage.sprite = data_Controller.GetSpriteAt(player.ColorScheme);
            }

            m_ResultInfos[i].m_MainFrame.sprite = data_Controller_Frame.GetSpriteAt(player.ColorScheme);

            m_ResultInfos[i].m_ScoreLabel.text = scoreInfos[i].m_Score.ToString();

            // Online humans show their network name. AI players, or anyone while offline, show the
            // character's display name.
            if (OnlineManager.IsConnected && player.IsHuman)
            {
                string playerName = OnlineManager.GetNameByID(player.PlayerID,-1, false);
                LocalizationManager.LocalizeCustom(m_ResultInfos[i].m_NameLabel, playerName);
            }
            else
            {
                LocalizationManager.Localize(m_ResultInfos[i].m_NameLabel, player.CharacterData.DisplayedName);
            }

            // Entry 0 gets no portrait or rank badge. From index 1 on, the portrait, its frame and
            // a pooled rank badge chosen by ranking[i] are set.
            if (i > 0)
            {
                var visual = player.GetComponent<CharacterVisuals>();
                m_ResultInfos[i].m_PlayerImage.sprite = visual.UIIcon;
                m_ResultInfos[i].m_FramePortrait.sprite = data_Ranking_Frame.GetSpriteAt(player.ColorScheme);

                //Ranking
                Transform ranking_Instance = PoolManager.Instance.Spawn(ProjectUtils.GetRankPoolName(ranking[i]));
                // The badge is parented without keeping its world transform, then its local
                // position, rotation and scale are set explicitly. The result is a badge at the
                // root, tilted 20 degrees.
                ranking_Instance.SetParent(m_ResultInfos[i].m_RankingRoot, false);
                ranking_Instance.localPosition = Vector3.zero;
                ranking_Instance.localRotation = Quaternion.Euler(0, 0, 20);
                ranking_Instance.localScale = Vector3.one;

                // During a draw, entries past the first two that also share rank 0 get a half-size
                // badge. For example, in a three-way tie entry 2 shrinks.
                if (isDraw && i > 1 && ranking[i] == 0)
                    ranking_Instance.localScale = (Vector3.one * 0.5f);

                // Only ranks above 2 have their badge text localized through GetRankLocID.
                if(ranking[i] > 2)
                    ranking_Instance.GetComponent<LocalizedText>().Localize(ProjectUtils.GetRankLocID(ranking[i]));
            }
        }

        //Draw
        if (isDraw)
        {
            // Fills the draw panels the same way as the main loop, but without rank badges.
            for (int i = 0; i < m_DrawResultInfos.Length; i++)
            {
                var player = PlayerManager.GetPlayerByID(scoreInfos[i].m_PlayerID);
                Color color = AT.ColorScheme.GetColor(player.ColorScheme);

                m_DrawResultInfos[i].m_ControllerGroupGO.SetActive(player.IsHuman);

                if (player.IsHuman)
                {
                    LocalizationManager.Localize(m_DrawResultInfos[i].m_ControllerLabel, LocID.UI_PlayerLetter, (player.PlayerID + 1).ToString());
                    m_DrawResultInfos[i].m_ControllerLabel.color = color;

                    m_DrawResultInfos[i].m_ControllerImage.sprite = data_Controller.GetSpriteAt(player.ColorScheme);
                }

                m_DrawResultInfos[i].m_MainFrame.sprite = data_Controller_Frame.GetSpriteAt(player.ColorScheme);

                m_DrawResultInfos[i].m_ScoreLabel.text = scoreInfos[i].m_Score.ToString();

                if (OnlineManager.IsConnected && player.IsHuman)
                {
                    string playerName = OnlineManager.GetNameByID(player.PlayerID,-1, false);
                    LocalizationManager.LocalizeCustom(m_DrawResultInfos[i].m_NameLabel, playerName);
                }
                else
                {
                    LocalizationManager.Localize(m_DrawResultInfos[i].m_NameLabel, player.CharacterData.DisplayedName);
                }

                var visual = player.GetComponent<CharacterVisuals>();
                m_DrawResultInfos[i].m_PlayerImage.sprite = visual.UIIcon;
                m_DrawResultInfos[i].m_FramePortrait.sprite = data_Ranking_Frame.GetSpriteAt(player.ColorScheme);
            }
        }

        //Animator
        m_Animator.SetFloat(PLAYERS_HASH, scoreInfos.Count);
        // The animator chooses its layout from the entry count, passed as a float, and this draw
        // flag.
        m_Animator.SetBool(DRAW_HASH, isDraw);

        //Unload Data
        UIData.Unload(data_Controller_Frame);
        // Released only after every sprite has been read from the data.
        UIData.Unload(data_Controller);
        UIData.Unload(data_Ranking_Frame);
    }
    /// <summary>
    /// Instantiates the player's character prefab and adds UIResultCharacter to it. It then copies
    /// the materials of the live player's mesh renderers onto the copy, sets up accessories, and
    /// places the copy under m_CharacterHolder.
    /// </summary>
    private void InstantiateWinner3D(Player i_Player)
    {
        //Spawn 3D Character
        var characterGO = Instantiate(i_Player.CharacterData.Prefab);
        m_WinningCharacter = characterGO.AddComponent<UIResultCharacter>();

        var playerInfo = PlayerManager.GetMenuInfoByID(i_Player.PlayerID,true,true);
        // The win-result sounds come from the character data.
        m_WinningCharacter.SetSounds(i_Player.CharacterData.m_WinResult);

        //Get Player Renderers
        Renderer[] sourceRenderers = i_Player.GetComponentsInChildren<Renderer>();

        //Get Character Renderers
        Renderer[] targetRenderers = characterGO.GetComponentsInChildren<Renderer>();

        for (int i = 0; i < sourceRenderers.Length; i++)
        {
            if (sourceRenderers[i] is MeshRenderer || sourceRenderers[i] is SkinnedMeshRenderer)
            {
                // Renderers are matched by GameObject name, taking the first match. Renderers
                // without a matching name keep the prefab's materials, and only MeshRenderer and
                // SkinnedMeshRenderer sources are copied.
                Renderer targetRenderer = targetRenderers.FirstOrDefault(x => x.name.Equals(sourceRenderers[i].name));
                if (targetRenderer != null)
                {
                    targetRenderer.sharedMaterials = sourceRenderers[i].sharedMaterials;
                }
            }
        }

        bool disableFX = false;
        // Online, accessory effects are turned off for a winner whose menu info is not IsMine.
        // Offline they always stay on.
        if (OnlineManager.IsConnected && !playerInfo.IsMine)
        {
            disableFX = true;
        }

        //Setup the Accessories
        m_WinningCharacter.SetupAccessories(playerInfo.m_SpawnData, disableFX);

        //Transform
        characterGO.transform.SetParent(m_CharacterHolder, false);
        characterGO.transform.localPosition = Vector3.zero;
        // Turned PLAYER_ROTATION_Y degrees around the up axis within the holder.
        characterGO.transform.localRotation = Quaternion.Euler(Vector3.up * PLAYER_ROTATION_Y);
        characterGO.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// On its first call this only clears m_SkipFirstSoundCheck, so checks start on the following
    /// Update. Each panel then triggers once when its condition first becomes true.
    /// </summary>
    private void CheckPanelSounds()
    {
        if (!m_SkipFirstSoundCheck)
        {
            if (!m_Animator.GetCurrentAnimatorStateInfo(0).IsName(RESULT_IDLE_OUT_STATE))
            {
                //Infos
                if (m_ResultInfos[0].m_GroupGO.activeSelf && !m_PanelActiveState[0])
                {
                    // The winner panel sounds as soon as its group is active. The other panels
                    // wait until the animator has scaled them above 0.001 on x.
                    m_PanelActiveState[0] = true;
                    WwiseManager.Play(SoundID.ui_result_winner, null);
                }

                for (int i = 1; i < m_ResultInfos.Length; i++)
                {
                    if (m_ResultInfos[i].m_GroupGO.transform.localScale.x > 0.001f && !m_PanelActiveState[i])
                    {
                        m_PanelActiveState[i] = true;
                        WwiseManager.Play(SoundID.ui_result_runnerup, null);
                    }
                }

                //Draw
                for (int i = 0; i < m_DrawResultInfos.Length; i++)
                {
                    // Draw panels must be active in the hierarchy and scaled in before their sound
                    // plays.
                    if (m_DrawResultInfos[i].m_GroupGO.activeInHierarchy && m_DrawResultInfos[i].m_GroupGO.transform.localScale.x > 0.001f && !m_DrawPanelActiveState[i])
                    {
                        m_DrawPanelActiveState[i] = true;
                        WwiseManager.Play(SoundID.ui_result_runnerup, null);
                    }
                }

                //Draw Text
                if (m_DrawTransform.gameObject.activeInHierarchy && m_DrawTransform.localScale.x > 0.5f && !m_DrawTextActiveState)
                {
                    // The draw text's sound uses a higher threshold: its x scale must exceed 0.5.
                    m_DrawTextActiveState = true;
                    WwiseManager.Play(SoundID.ui_result_draw, null);
                }
            }
        }
        if (m_SkipFirstSoundCheck)
        {
            m_SkipFirstSoundCheck = false;
        }
    }

    public override void Close()
    {
        base.Close();
    }

    protected override void OnFadeOutStart()
    {
        // The transition sound plays when the fade-out begins.
        WwiseManager.Play(SoundID.ui_result_transition_to_stats);
    }
    protected override void OnFadeOutDone()
    {
        //Transition to the End Game Stats
        WindowManager.Instance.AddWindow(WindowID.EndGameStatsWindow);

        base.OnFadeOutDone();
    }

    //Animation Events
    private void CallWinAnimation()
    {
        // Called by an animation event. It requires m_WinningCharacter, which Setup spawns only
        // when there is no draw.
        m_WinningCharacter.CallWinAnimation();
    }

    //Info Class
    [System.Serializable]
    private class ResultInfo
    {
        /// <summary>
        /// These are inspector references for one result panel. m_GroupGO is the panel root, and
        /// its active state and scale drive both visibility and the sound triggers.
        /// </summary>
        [Header("GameObjects")]
        public GameObject m_GroupGO = null;
        public GameObject m_ControllerGroupGO = null;

        [Header("TMPro")]
        public TextMeshProUGUI m_NameLabel = null;
        public TextMeshProUGUI m_ScoreLabel= null;
        public TextMeshProUGUI m_ControllerLabel = null;

        [Header("Images")]
        public Image m_MainFrame = null;
        public Image m_ControllerImage = null;

        [Header("Player Portrait")]
        public Image m_PlayerImage = null;
        public Image m_FramePortrait = null;

        /// <summary>
        /// Parent for the spawned rank badge. It is not used for slot 0 or for the draw panels.
        /// </summary>
        [Header("Ranking")]
        public Transform m_RankingRoot = null;
    }
}
