/*
 * Runs one player slot of the character selection lobby. A state machine moves the slot through
 * Available, Selection, Customization, Ready and an online local player state, and Update polls
 * the current state every frame. In local play the slot reads its own controller and changes state
 * at once. When connected, it sends a request through OnlineManager, sets m_IsWaitingResponse, and
 * continues only when a public reply method runs, such as OnCharacterChanged, OnSkinChanged,
 * SetupOnlineCustomization or OnOnlineReady. The current choice is held in m_SpawnData and
 * m_SelectedColor; SpawnCharacter rebuilds the 3D preview from them, and UpdateSet and
 * UpdateAlternateColor attach outfit pieces and effects that are tracked in m_AccessoriesGO. Setup
 * must run first, and the owner learns about joins, leaves, readiness and start presses through
 * the public Action fields.
 */
using JALVIBEX;
using JALVIBEX.Input;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Expects an Animator on the same object; state changes mostly drive its Joined, Customize and
/// Ready bools and its Left and Right triggers.
/// </summary>
public class PlayerJoin : MonoBehaviour
{
    /// <summary>
    /// Yaw in degrees given to every spawned preview model, relative to m_CharacterContainer.
    /// </summary>
    private const float PLAYER_ROTATION_Y = 0f;
    /// <summary>
    /// Seconds of input lockout after a character step or after leaving, while
    /// IsSelectionInputLocked is true.
    /// </summary>
    private const float SELECTION_INPUT_DELAY = 0.25f;
    /// <summary>
    /// A shorter lockout after a color step, so stepping through colors repeats faster than
    /// stepping through characters.
    /// </summary>
    private const float COLOR_INPUT_DELAY = 0.1f;
    /// <summary>
    /// Key passed to Spawner.Spawn by the master when an online selection starts for this slot.
    /// </summary>
    private const string PLAYER_JOIN_ONLINE = "PlayerJoin_Online";
    /// <summary>
    /// Animator state names used with CrossFade and a zero transition time, to jump straight into a
    /// pose without playing the intro animations.
    /// </summary>
    private const string ONLINE_LOCAL_STATE = "PNL_OnlineLocal_JOINED";
    private const string CHARACTER_SELECT_STATE = "PNL_CharacterSelect_JOINED";
    private const string CHARACTER_READY_STATE = "PNL_CharacterSelect_READY";
    /// <summary>
    /// Parameter hashes are computed once per instance, so SetBool and SetTrigger avoid a string
    /// lookup on every call.
    /// </summary>
    private readonly int JOINED_HASH = Animator.StringToHash("Joined");
    private readonly int ONLINE_LOCAL_JOINED_HASH = Animator.StringToHash("Online_Local_Joined");
    private readonly int SELECTED_HASH = Animator.StringToHash("Selected");
    private readonly int CUSTOMIZE_HASH = Animator.StringToHash("Customize");
    private readonly int READY_HASH = Animator.StringToHash("Ready");
    private readonly int LEFT_HASH = Animator.StringToHash("Left");
    private readonly int RIGHT_HASH = Animator.StringToHash("Right");
    private readonly int m_CustomizationCategoryCount = Enum.GetNames(typeof(CustomizationType)).Length;
    private const SoundID m_NavigateSoundID = SoundID.COUNT;
    private const int ACCESSORY_PER_COLUMN = 4;
    private const float SCROLL_SPEED = 500f;
    private const float MAX_SCROLL_DELTA = 50f;

    //Select, Remove, Ready
    public Action<int> m_OnPlayerSelection = null;
    /// <summary>
    /// Raised with the player ID and the current spawn data when the slot is left, either from
    /// Selection or from the online local player state.
    /// </summary>
    public Action<int, SpawnData> m_OnPlayerRemove = null;
    /// <summary>
    /// Raised with true and the chosen data on entering Ready, and with false and a fresh SpawnData
    /// when readiness is withdrawn.
    /// </summary>
    public Action<int, SpawnData, bool> m_OnPlayerReady = null;
    /// <summary>
    /// Raised with the controller ID when start or confirm is pressed in Ready or in the online
    /// local player state.
    /// </summary>
    public Action<int> m_OnPlayerStart = null;

    public Action<bool, int, int> m_OnSetNeedChange = null;
    public Action<bool, int, int, int> m_OnColorNeedChange = null;

    public int ControllerID { get { return m_ControllerID; } }
    public bool IsWaitingResponse { get { return m_IsWaitingResponse; } }
    public int PlayerID { get { return m_PlayerID; } }
    public bool InSelectionState { get { return m_SM.CurrentState == (int)State.Selection; } }
    /// <summary>
    /// Always true when not connected, so every local slot counts as owned. When connected, true
    /// only for the slot whose online ID matches the local one.
    /// </summary>
    public bool IsMineOnline { get { return OnlineManager.IsConnected == false || m_OnlineID == OnlineManager.OnlineID; } }
    public int SelectedColor  { get { return m_SelectedColor; } }
    /// <summary>
    /// Input stays locked while the countdown is positive. SELECTION_INPUT_DELAY or
    /// COLOR_INPUT_DELAY sets it, and it runs down by deltaTime each frame.
    /// </summary>
    public bool IsSelectionInputLocked { get { return m_SelectionTimer > 0.0f; } }

    //--------------------------------------
    //Local
    [Header("Local References")]

    [SerializeField]
    private Transform m_CharacterContainer = null;

    [SerializeField]
    private GameObject m_LeftArrow = null;
    [SerializeField]
    private GameObject m_RightArrow = null;

    [SerializeField]
    private TextMeshProUGUI m_Info = null;
    [SerializeField]
    private TextMeshProUGUI m_CharacterName = null;
    /// <summary>
    /// Localized by index in Awake: the first three labels become speed, power and weight.
    /// </summary>
    [SerializeField]
    private List<TextMeshProUGUI> m_StatsLabels = new List<TextMeshProUGUI>();
    /// <summary>
    /// One entry per stat row. Entry i is filled from NormalizedStats[i] in UpdateStats, so the
    /// stats array must be at least as long as this list.
    /// </summary>
    [SerializeField]
    private List<StarsInfo> m_StarsImages = new List<StarsInfo>();
    [SerializeField]
    private MultiText m_PlayerNumberLabels = null;
    [SerializeField]
    private TextMeshProUGUI m_PlayerOutlineLabel = null;
    [SerializeField]
    private TextMeshProUGUI m_HoldToJoinLabel = null;
    [SerializeField]
    private Image m_Background = null;
    [SerializeField]
    private Image m_CustomizeBackground = null;
    [SerializeField]
    private TextMeshProUGUI m_CustomizeLabel = null;
    [SerializeField]
    private TextMeshProUGUI m_Customize2Label = null;
    [SerializeField]
    private Image m_ReadyBackground = null;
    [SerializeField]
    private TextMeshProUGUI m_ReadyLabel = null;
    [SerializeField]
    private TextMeshProUGUI m_LeaveLabel = null;
    [SerializeField]
    private Image m_CharacterBackground = null;
    [SerializeField]
    private TextMeshProUGUI m_CharacterLabel = null;
    [SerializeField]
    private Image m_PlayerNumberBG = null;
    [SerializeField]
    private Image m_ControllerImage = null;

    //--------------------------------------
    //Customization

    [Header("Customization")]
    [SerializeField]
    private Sprite m_NoAccessorySprite = null;
    /// <summary>
    /// Instantiated once per grid entry in CreateAccessoryElements, under
    /// m_AccessoryIconElementContainer.
    /// </summary>
    [SerializeField]
    private GameObject m_AccessoryIconElementPrefab = null;
    /// <summary>
    /// Moved vertically to scroll the grid. Its parent RectTransform is the visible area that
    /// UpdateCustomizationScroll compares against.
    /// </summary>
    [SerializeField]
    private RectTransform m_AccessoryIconElementContainer = null;
    [SerializeField]
    private TextMeshProUGUI m_AccessoryLabel = null;

    //--------------------------------------
    //Stats UI

    [Header("Stats")]
    [SerializeField]
    private Sprite m_FullStar = null;
    [SerializeField]
    private Sprite m_HalfStar = null;
    [SerializeField]
    private Sprite m_EmptyStar = null;

    //--------------------------------------
    //Lobby

    [Header("Online Local References")]

    [SerializeField]
    private Image m_OnlineLocalControllerImage = null;

    //--------------------------------------
    //Nintendo

    [Header("NAP")]
    [SerializeField]
    private TMP_SpriteAsset m_NAPSpriteAsset = null;
    [SerializeField]
    private Image m_GoToCustomizationIMG = null;
    [SerializeField]
    private Image m_ReadyIMG = null;
    [SerializeField]
    private Image m_LeaveIMG = null;
    [SerializeField]
    private Sprite m_NAPConfirmSprite = null;
    [SerializeField]
    private Sprite m_NAPCancelSprite = null;

    /// <summary>
    /// True once SpawnCharacter has built a preview, and false again after DestroyCharacter.
    /// OnSkinChanged recolors only while it is set.
    /// </summary>
    private bool m_IsInit = false;
    /// <summary>
    /// Set once by SetOnlineSelection and never cleared in this class. It switches color steps and
    /// respawns to the networked path.
    /// </summary>
    private bool m_IsOnlineSelection = false;
    /// <summary>
    /// Set when this slot's online ID is not the local one. Only OnReadyUpdate reads it.
    /// </summary>
    private bool m_LockInput = false;
    private bool m_IsWaitingResponse = false;
    /// <summary>
    /// The last horizontal direction. It is read later, when the swap animation hides the model and
    /// the next or previous character is spawned.
    /// </summary>
    private bool m_WasGoingRight = false;
    /// <summary>
    /// Set by StopUpdate. It freezes both the state machine and the lockout countdown.
    /// </summary>
    private bool m_StopUpdate = false;
    /// <summary>
    /// Set when the slot joins with spawn data that is already set up, or by ForceCharacter. The
    /// Selection and Customization updates then jump to Ready, and OnReadyEnter clears it.
    /// </summary>
    private bool m_SkipToReady = false;

    private int m_PlayerID = -1;
    /// <summary>
    /// An index into m_AccIconElements for the equipped grid entry, not an accessory or set ID.
    /// </summary>
    private int m_SelectedAccessory = 0;
    /// <summary>
    /// Color scheme index, or -1 while no color is chosen. SpawnCharacter copies it into
    /// m_SpawnData.m_ColorScheme.
    /// </summary>
    private int m_SelectedColor = -1;
    private int m_OnlineID = -1;

    private float m_SelectionTimer = 0.0f;

    private int m_ControllerID = -1;
    /// <summary>
    /// Handle of the character's ready voice; 0 means none is playing. It is stopped before a new
    /// one starts and in OnDestroy.
    /// </summary>
    private uint m_SelectedSoundID = 0;

    private StateMachine m_SM = null;
    private Animator m_Animator = null;

    /// <summary>
    /// Reused buffers for GetWorldCorners, which fills four corners in the order bottom-left,
    /// top-left, top-right, bottom-right.
    /// </summary>
    private Vector3[] m_ScrollListCorners = new Vector3[4];
    private Vector3[] m_ElementCorners = new Vector3[4];
    private RectTransform m_ScrollListParent = null;
    /// <summary>
    /// RectTransform of the equipped grid entry, which the scroll logic keeps inside the visible
    /// area.
    /// </summary>
    private RectTransform m_ElementRT = null;

    private GameObject m_CharacterGO = null;
    private UICharacterSelector m_UICharacterSelector = null;
    private SpawnData m_SpawnData = new SpawnData();

    /// <summary>
    /// Instances owned by this slot: set models, plus an alternate color effect if one exists. They
    /// are destroyed when the set or color changes.
    /// </summary>
    private List<GameObject> m_AccessoriesGO = new List<GameObject>();
    private List<AccessoryIconElement> m_AccIconElements = new List<AccessoryIconElement>();

    /// <summary>
    /// Starts at -2 rather than -1, so a first ForceCharacter call with -1 (deselect) is not
    /// dropped as a repeat of the stored values.
    /// </summary>
    private int m_ForcedCharacterID = -2;
    private int m_ForcedSkinID = -2;

    //-------------------------------------------------------------------------
    private enum State
    {
        Available,
        Selection,
        Customization,
        Ready,
        /// <summary>
        /// Used for a controller added through AddOnlineLocalPlayer. This state only handles start
        /// and leave.
        /// </summary>
        OnlineLocalPlayer,
    }

    //-------------------------------------------------------------------------
    private enum CustomizationType
    {
        Accessory,
        Color,
    }

    //-------------------------------------------------------------------------
    private void Awake()
    {
        // The state machine is built in Awake so that it exists before any outside call, such as
        // AddPlayer, changes state.
        InitSM();

        m_Animator = GetComponent<Animator>();
        // A static event, unsubscribed in OnDestroy so a destroyed slot is no longer called. The
        // handler moves this slot off a color that CharacterSelector reports through it.
        CharacterSelector.m_OnColorLocked += OnColorLocked;

        LocalizationManager.Localize(m_HoldToJoinLabel, LocID.UI_PressAnyButtonToJoin);
        if (m_CharacterLabel != null)
        {
            LocalizationManager.Localize(m_CharacterLabel, LocID.UI_Character);
            LocalizationManager.Localize(m_CustomizeLabel, LocID.UI_Customize);
            LocalizationManager.Localize(m_Customize2Label, LocID.UI_Customize);
            LocalizationManager.Localize(m_ReadyLabel, LocID.UI_Ready);
            LocalizationManager.Localize(m_LeaveLabel, LocID.UI_Leave);
        }
        // Only indices 0 to 2 have a label key. Any further label is localized with LocID.COUNT.
        for (int i = 0; i < m_StatsLabels.Count; ++i)
        {
            LocID loc = LocID.COUNT;
            switch (i)
            {
                case 0:
                    loc = LocID.UI_Speed;
                    break;
                case 1:
                    loc = LocID.UI_Power;
                    break;
                case 2:
                    loc = LocID.UI_Weight;
                    break;
            }
            LocalizationManager.Localize(m_StatsLabels[i], loc);
        }
    }

    //-------------------------------------------------------------------------
    private void Update()
    {
        // While stopped, neither the state machine nor the lockout timer advances.
        if (!m_StopUpdate)
        {
            m_SM.UpdateSM();
            // During online selection the timer also runs down here. The Available, Selection and
            // Customization updates subtract deltaTime themselves as well, so in those states it
            // drops by twice the frame time each frame.
            if(m_IsOnlineSelection == true)
            {
                m_SelectionTimer -= Time.deltaTime;
            }
        }
    }

    //-------------------------------------------------------------------------
    private void OnDestroy()
    {
        // The handler is removed from the static event before teardown.
        CharacterSelector.m_OnColorLocked -= OnColorLocked;
        if (m_SelectedSoundID != 0)
        {
            WwiseManager.Stop(m_SelectedSoundID);
        }
    }

    //-------------------------------------------------------------------------
    public void Setup(int i_Index)
    {
        m_PlayerID = i_Index;
        // The label shows the one-based index, so slot 0 shows 1.
        m_PlayerNumberLabels.Localize(LocID.UI_PlayerLetter, (i_Index + 1).ToString());

        if (m_AccessoryIconElementContainer != null)
        {
            // The container's parent is the viewport whose corners bound scrolling in
            // Customization. Without it, UpdateCustomizationScroll has no area to compare against.
            m_ScrollListParent = m_AccessoryIconElementContainer.parent.GetComponent<RectTransform>();
        }
    }

    //-------------------------------------------------------------------------
    public void SetCustomizationCallbacks(ref Action<int, int> i_OnSetChanged, ref Action<int, int, int> i_OnColorChanged)
    {
        // Both are passed by ref so the handlers are added to the caller's own delegate variables.
        // Delegates are immutable, so adding to a copy would not reach the caller.
        i_OnSetChanged += OnSetChanged;
        i_OnColorChanged += OnColorChanged;
    }

    //-------------------------------------------------------------------------
    private void InitSM()
    {
        m_SM = new StateMachine();

        m_SM.AddState((int)State.Available);
        m_SM.OnEnter((int)State.Available, OnAvailableEnter);
        m_SM.OnUpdate((int)State.Available, OnAvailableUpdate);

        m_SM.AddState((int)State.Selection);
        m_SM.OnEnter((int)State.Selection, OnSelectionEnter);
        m_SM.OnUpdate((int)State.Selection, OnSelectionUpdate, true);

        m_SM.AddState((int)State.Customization);
        m_SM.OnEnter((int)State.Customization, OnCustomizationEnter);
        m_SM.OnUpdate((int)State.Customization, OnCustomizationUpdate, true);
        m_SM.OnExit((int)State.Customization, OnCustomizationExit);

        m_SM.AddState((int)State.Ready);
        m_SM.OnEnter((int)State.Ready, OnReadyEnter);
        m_SM.OnUpdate((int)State.Ready, OnReadyUpdate);
        m_SM.OnExit((int)State.Ready, OnReadyExit);

        m_SM.AddState((int)State.OnlineLocalPlayer);
        m_SM.OnEnter((int)State.OnlineLocalPlayer, OnOnlineLocalPlayerEnter);
        m_SM.OnUpdate((int)State.OnlineLocalPlayer, OnOnlineLocalPlayerUpdate);

        // Every slot starts in Available, unjoined.
        m_SM.Init((int)State.Available);
    }

    //-------------------------------------------------------------------------
    private void ChangeState(State i_State)
    {
        m_SM.ChangeState((int)i_State);
    }

    //-------------------------------------------------------------------------
    private void OnAvailableEnter()
    {
        // The Animator is optional here, so it is checked before use.
        if (m_Animator != null)
        {
            m_Animator.SetBool(ONLINE_LOCAL_JOINED_HASH, false);
        }
        ShowCharacter(false);
        // Connected lobbies leave the info line empty. Locally it shows the load prompt or the
        // readiness question, depending on m_SkipToReady.
        if (OnlineManager.IsConnected)
        {
            m_Info.text = "";
        }
        else
        {
            LocalizationManager.Localize(m_Info, m_SkipToReady == true ? LocID.UI_CharacterSelect_LoadCharacter : LocID.UI_CharacterSelect_ArePlayersReady);
        }
        m_CharacterName.enabled = false;
        m_Background.color = AT.ColorScheme.UIUnselectedColor;
        if (m_CustomizeBackground != null)
        {
            m_CustomizeBackground.color = AT.ColorScheme.UIUnselectedColor;
            m_ReadyBackground.color = AT.ColorScheme.UIUnselectedColor;
            m_CharacterBackground.color = AT.ColorScheme.UIUnselectedColor;
        }

        //Fixes potential issue if player selects a character but has no custom outfit
        EnableArrow(false);
        // Grid icons left from an earlier Customization visit are removed, so a new join starts
        // with an empty grid.
        DestroyAccessoryElements();
    }

    //-------------------------------------------------------------------------
    private void OnAvailableUpdate()
    {
        // The lockout keeps running down while unjoined, so the delay set on leaving also blocks
        // an immediate rejoin from the same press.
        m_SelectionTimer -= Time.deltaTime;
        // While connected, joining is handled by the online flow and not by polling here.
        if (OnlineManager.IsConnected)
        {
            return;
        }
        // Only a slot with an assigned player index listens. ResetIndices sets it back to -1.
        if (m_PlayerID != -1)
        {
            if (InputHelper.GetActionDown(m_ControllerID) || InputHelper.GetStartDown(m_ControllerID))
            {
                if (IsSelectionInputLocked == false && m_OnPlayerSelection != null)
                {
                    // The slot stays in Available. Leaving this state has to come from outside,
                    // for example through AddPlayer.
                    m_OnPlayerSelection(m_ControllerID);
                }
            }
        }
    }

    //-------------------------------------------------------------------------
    private void OnSelectionEnter()
    {
        // A preview is spawned only outside online selection and only if none exists. Passing
        // IsSetup == false as the override flag means prepared data is respawned as it is, not
        // replaced.
        if (m_IsOnlineSelection == false && m_CharacterGO == null)
        {
            SpawnAvailableCharacter(true, m_SpawnData.IsSetup == false);
        }
        m_CharacterName.enabled = true;
        ShowCharacter(true);
        EnableArrow(true);
    }

    //-------------------------------------------------------------------------
    private void OnSelectionUpdate()
    {
        // While a server reply is pending, all input is ignored, so a second request cannot be
        // sent.
        if (m_IsWaitingResponse)
        {
            return;
        }
        // Prepared data goes straight to Ready without waiting for input.
        if (m_SkipToReady)
        {
            ChangeState(State.Ready);
            return;
        }
        // The local controller is ignored for a slot owned by another online player.
        if (OnlineManager.IsConnected && IsMineOnline == false)
        {
            return;
        }
        m_SelectionTimer -= Time.deltaTime;
        if (IsSelectionInputLocked == false)
        {
            if (InputHelper.GetActionDown(m_ControllerID) || InputHelper.GetStartDown(m_ControllerID))
            {
                WwiseManager.Play(SoundID.ui_menu_button_confirm);
                // Online, the state change waits for the reply, which arrives as
                // SetupOnlineCustomization or ResetCustomization.
                if (OnlineManager.IsConnected)
                {
                    m_IsWaitingResponse = true;
                    OnlineManager.OnPlayerCustomization(m_PlayerID, true);
                }
                else
                {
                    ChangeState(State.Customization);
                }
            }
            else if (InputHelper.GetCancelDown(m_ControllerID))
            {
                // Leaving from Selection is not possible while connected.
                if (OnlineManager.IsConnected)
                {
                    return;
                }
                // The lockout is set before leaving, so the same press cannot rejoin through
                // OnAvailableUpdate on the next frame.
                m_SelectionTimer = SELECTION_INPUT_DELAY;

                WwiseManager.Play(SoundID.ui_menu_button_cancel);
                m_Animator.SetBool(JOINED_HASH, false);
                if (m_OnPlayerRemove != null)
                {
                    m_OnPlayerRemove(m_PlayerID, m_SpawnData);
                }
                // The color is released to -1, so the next join picks a fresh one.
                m_SelectedColor = -1;
                ChangeState(State.Available);
            }
            else if (InputHelper.GetAxisDown(InputDirection.Left, m_ControllerID))
            {
                // Locally only the Left trigger plays. The model swap happens when the animation
                // raises OnCharacterHidden, which reads m_WasGoingRight.
                m_WasGoingRight = false;
                m_SelectionTimer = SELECTION_INPUT_DELAY;
                if (OnlineManager.IsConnected)
                {
                    m_IsWaitingResponse = true;
                    // The reply comes back through OnCharacterChanged, which clears the waiting
                    // flag.
                    OnlineManager.SelectNextCharacter(m_PlayerID, m_SpawnData, false);
                }
                else
                {
                    m_Animator.SetTrigger(LEFT_HASH);
                    WwiseManager.Play(SoundID.ui_menu_arrow_small);
                }
            }
            else if (InputHelper.GetAxisDown(InputDirection.Right, m_ControllerID))
            {
                m_WasGoingRight = true;
                m_SelectionTimer = SELECTION_INPUT_DELAY;
                if (OnlineManager.IsConnected)
                {
                    m_IsWaitingResponse = true;
                    OnlineManager.SelectNextCharacter(m_PlayerID, m_SpawnData, true);
                }
                else
                {
                    m_Animator.SetTrigger(RIGHT_HASH);
                    WwiseManager.Play(SoundID.ui_menu_arrow_small);
                }
            }
            else if (InputHelper.GetAxisDown(InputDirection.Up, m_ControllerID))
            {
                WwiseManager.Play(SoundID.ui_menu_arrow_small);
                // Up steps to the next color and Down to the previous one. Each step plays the
                // arrow sound even when no color changes.
                SelectAvailableColor(true, true, true);
            }
            else if (InputHelper.GetAxisDown(InputDirection.Down, m_ControllerID))
            {
                WwiseManager.Play(SoundID.ui_menu_arrow_small);
                SelectAvailableColor(false, true, true);
            }
        }
    }

    //-------------------------------------------------------------------------
    private void SpawnAvailableCharacter(bool i_GetNext, bool i_OverrideData = true)
    {
        // With the override, the data is rebuilt from CharacterSelector. Without it, the current
        // m_SpawnData is reused and only respawned.
        SpawnData newCharacterData = i_OverrideData == true ? new SpawnData() : m_SpawnData;
        //Super dirty but simplest fix for online
        if (i_OverrideData == true)
        {
            newCharacterData.m_SetID = -1;
            newCharacterData.m_AlternateColorID = -1;
        }
        // Having no preview means this is the slot's first spawn. It starts from the initial
        // available data, and the color comes from the window's GetNextUnselectedColor for that
        // data's scheme.
        bool initAvailableData = m_CharacterGO == null;
        if (i_OverrideData == true)
        {
            if (initAvailableData)
            {
                newCharacterData = CharacterSelector.GetInitialAvailableData();
                newCharacterData.m_ColorScheme = (Singleton<WindowManager>.Instance.GetWindow(WindowID.CharacterSelectionWindow) as CharacterSelectionWindow).GetNextUnselectedColor(newCharacterData.m_ColorScheme);
            }
            else
            {
                // Later spawns step forward or backward from the current data.
                if (i_GetNext)
                {
                    newCharacterData = CharacterSelector.GetNextAvailableData(m_SpawnData);
                }
                else
                {
                    newCharacterData = CharacterSelector.GetPreviousAvailableData(m_SpawnData);
                }
            }
        }

        // Only the first spawn passes a color, which SpawnCharacter treats as a new player. Later
        // spawns pass -1 and keep m_SelectedColor.
        SpawnCharacter(newCharacterData, initAvailableData ? newCharacterData.m_ColorScheme : -1);
    }

    //-------------------------------------------------------------------------
    private void SpawnCharacter(SpawnData i_NewData, int i_SelectedColor = -1)
    {
        // The old preview is removed first, and m_IsInit stays false until the new one is built.
        DestroyCharacter();
        if(OnlineManager.IsConnected == false)
        {
            // Offline, a new player searches forward from the given color, for example
            // GetNextAvailableColor from 3. When skipping to Ready, m_SelectedColor already holds
            // the prepared scheme from AddPlayer and is kept.
            if (i_SelectedColor != -1) //New player
            {
                if (m_SkipToReady == false)
                {
                    m_SelectedColor = CharacterSelector.GetNextAvailableColor(true, false, i_SelectedColor, false);
                }
            }
            else if (m_SpawnData.IsSetup == false)
            {
                // A respawn with unprepared data searches from 0, or from -1 during online
                // selection.
                m_SelectedColor = CharacterSelector.GetNextAvailableColor(true, false, m_IsOnlineSelection == true ? -1 : 0, false);
            }
        }
        // The slot's color always overrides whatever the data carried. The data becomes the
        // current choice before UpdateSet and UpdateAlternateColor write into it.
        i_NewData.m_ColorScheme = m_SelectedColor;
        m_SpawnData = i_NewData;
        m_CharacterGO = Instantiate(m_SpawnData.m_CharacterData.Prefab) as GameObject;
        // A UICharacterSelector is added to every new preview. Prepared data shows it as already
        // selected.
        m_UICharacterSelector = m_CharacterGO.AddComponent<UICharacterSelector>();
        if (m_SkipToReady)
        {
            m_UICharacterSelector.SetSelected(true, true);
        }
        // The model is parented without keeping its world position, then reset so it sits at the
        // container origin at unit scale.
        m_CharacterGO.transform.SetParent(m_CharacterContainer, false);
        m_CharacterGO.transform.localPosition = Vector3.zero;
        m_CharacterGO.transform.localRotation = Quaternion.Euler(Vector3.up * PLAYER_ROTATION_Y);
        m_CharacterGO.transform.localScale = Vector3.one;
        // Connected lobbies show the player's name; locally the label shows the character's
        // display name.
        if (OnlineManager.IsConnected)
        {
            LocalizationManager.LocalizeCustom(m_CharacterName, OnlineManager.GetNameByID(m_PlayerID));
        }
        else
        {
            LocalizationManager.Localize(m_CharacterName, m_SpawnData.m_CharacterData.DisplayedName);
        }
        // Color, stats, then the saved set and alternate color are reapplied. The slot's own
        // online player sends the set and color through OnlineManager instead of applying them
        // directly.
        UpdateCharacterColor();
        UpdateStats(m_SpawnData.m_CharacterData);
        if(m_SpawnData.m_SetID != -1)
        {
            if(OnlineManager.IsConnected && IsMineOnline)
            {
                OnlineManager.SelectSet(m_PlayerID, m_SpawnData.m_SetID);
            }
            else
            {
                UpdateSet(m_SpawnData.m_SetID);
            }
        }
        if (m_SpawnData.m_AlternateColorID != -1)
        {
            if (OnlineManager.IsConnected && IsMineOnline)
            {
                OnlineManager.SelectAlternateColor(m_PlayerID, m_SpawnData.m_AlternateColorID);
            }
            else
            {
                UpdateAlternateColor(m_SpawnData.m_AlternateColorID);
            }
        }
        m_IsInit = true;
    }

    //-------------------------------------------------------------------------
    private void DestroyCharacter()
    {
        // Clearing the references and m_IsInit together keeps later null checks consistent with
        // the destroyed object.
        if (m_CharacterGO != null)
        {
            Destroy(m_CharacterGO);
            m_UICharacterSelector = null;
            m_CharacterGO = null;
            m_IsInit = false;
        }
    }

    //-------------------------------------------------------------------------
    private void OnCustomizationEnter()
    {
        // SetColorAt is called with true here and with false in OnCustomizationExit unless the
        // next state is Ready, so the mark stays while the slot is ready.
        if (m_IsOnlineSelection == false)
        {
            CharacterSelector.SetColorAt(m_SelectedColor, true, true);
        }
        m_Animator.SetBool(CUSTOMIZE_HASH, true);
        // The grid is built before the label, because the label reads the data that the grid's
        // equipped entry reflects.
        CreateAccessoryElements();
        UpdateCustomizationLabels();
    }

    //-------------------------------------------------------------------------
    private void OnCustomizationUpdate()
    {
        if (m_IsWaitingResponse)
        {
            return;
        }
        if (m_SkipToReady)
        {
            ChangeState(State.Ready);
            return;
        }
        if (OnlineManager.IsConnected && IsMineOnline == false)
        {
            return;
        }

        // The timer counts down only for input this slot actually handles; remote and waiting
        // slots returned above.
        m_SelectionTimer -= Time.deltaTime;
        if (IsSelectionInputLocked == false)
        {
            if (InputHelper.GetActionDown(m_ControllerID) || InputHelper.GetStartDown(m_ControllerID))
            {
                WwiseManager.Play(SoundID.ui_menu_button_confirm);
                if (OnlineManager.IsConnected)
                {
                    m_IsWaitingResponse = true;
                    // Online, Ready is entered only when OnOnlineReady reports true.
                    OnlineManager.OnPlayerReady(m_PlayerID, m_SpawnData.m_ColorScheme, true);
                }
                else
                {
                    ChangeState(State.Ready);
                }
                // Returning here skips the scroll update, since the state has already changed this
                // frame.
                return;
            }
            else if (InputHelper.GetCancelDown(m_ControllerID))
            {
                if (OnlineManager.IsConnected)
                {
                    // The server is told that the slot is leaving customization, but the slot does
                    // not wait for a reply.
                    OnlineManager.OnPlayerCustomization(m_PlayerID, false);
                }
                WwiseManager.Play(SoundID.ui_menu_button_cancel);
                ChangeState(State.Selection);
                return;
            }
            else if (InputHelper.GetAxisDown(InputDirection.Left, m_ControllerID))
            {
                // Arrows move through the grid instead of changing state. SelectNextAIE ignores
                // moves that fall outside it.
                SelectNextAIE(InputDirection.Left);
            }
            else if (InputHelper.GetAxisDown(InputDirection.Right, m_ControllerID))
            {
                SelectNextAIE(InputDirection.Right);
            }
            else if (InputHelper.GetAxisDown(InputDirection.Up, m_ControllerID))
            {
                SelectNextAIE(InputDirection.Up);
            }
            else if (InputHelper.GetAxisDown(InputDirection.Down, m_ControllerID))
            {
                SelectNextAIE(InputDirection.Down);
            }
        }
        // Scrolling runs every frame, even while input is locked, so the grid keeps following the
        // equipped entry.
        UpdateCustomizationScroll();
    }

    //-------------------------------------------------------------------------
    private void OnCustomizationExit()
    {
        m_Animator.SetBool(CUSTOMIZE_HASH, false);
        // Exit sees the target state. Moving to Ready keeps the outfit. Any other target undoes
        // the color mark, unequips the icon and clears both set and alternate color.
        if (m_SM.NextState != (int)State.Ready)
        {
            if (!m_IsOnlineSelection)
            {
                CharacterSelector.SetColorAt(m_SelectedColor, false, true);
            }
            if (m_SelectedAccessory != -1)
            {
                m_AccIconElements[m_SelectedAccessory].SetEquipped(false);
            }
            if (OnlineManager.IsConnected && IsMineOnline)
            {
                OnlineManager.SelectSet(m_PlayerID, -1);
                OnlineManager.SelectAlternateColor(m_PlayerID, -1);
            }
            else
            {
                UpdateSet(-1);
                UpdateAlternateColor(-1);
            }
        }
    }

    //-------------------------------------------------------------------------
    public void ResetCustomization()
    {
        // Clears the pending wait and, if the slot is in Customization, returns it to Selection.
        m_IsWaitingResponse = false;
        if (m_SM.CurrentState == (int)State.Customization)
        {
            ChangeState(State.Selection);
        }
    }

    //-------------------------------------------------------------------------
    public void SetupOnlineCustomization(bool i_ChangeState = true)
    {
        // Passing false only clears the wait, without entering Customization.
        if(i_ChangeState == true)
        {
            ChangeState(State.Customization);
        }
        m_IsWaitingResponse = false;
    }

    //-------------------------------------------------------------------------
    private bool SelectNextAIE(InputDirection i_Direction)
    {
        // The grid has four entries per row. Example with 6 entries and entry 3 equipped: Down
        // gives 7, which is clamped to 5. Up from entry 2 gives -2 and the move is rejected. Left
        // at 0 and Right at the last entry leave the index unchanged, so false is returned.
        int nextSelectAccessoryID = m_SelectedAccessory;
        switch (i_Direction)
        {
            case InputDirection.Down:
                nextSelectAccessoryID += ACCESSORY_PER_COLUMN;
                nextSelectAccessoryID = Mathf.Clamp(nextSelectAccessoryID, 0, m_AccIconElements.Count - 1);
                break;
            case InputDirection.Left:
                if(nextSelectAccessoryID > 0)
                {
                    --nextSelectAccessoryID;
                }
                break;
            case InputDirection.Right:
                if (nextSelectAccessoryID < m_AccIconElements.Count - 1)
                {
                    ++nextSelectAccessoryID;
                }
                break;
            case InputDirection.Up:
                nextSelectAccessoryID -= ACCESSORY_PER_COLUMN;
                break;
        }

        if (nextSelectAccessoryID != m_SelectedAccessory)
        {
            if(nextSelectAccessoryID < 0 || nextSelectAccessoryID >= m_AccIconElements.Count)
            {
                return false;
            }
            // The previous entry is unequipped before the new one, so only one icon shows as
            // equipped.
            m_AccIconElements[m_SelectedAccessory].SetEquipped(false);
            m_AccIconElements[nextSelectAccessoryID].SetEquipped(true);
            m_SelectedAccessory = nextSelectAccessoryID;
            m_ElementRT = m_AccIconElements[m_SelectedAccessory].GetComponent<RectTransform>();
            // ID -1 is the no-accessory entry, which clears both set and alternate color.
            if (m_AccIconElements[nextSelectAccessoryID].ID == -1)
            {
                if (OnlineManager.IsConnected && IsMineOnline)
                {
                    OnlineManager.SelectSet(m_PlayerID, -1);
                    OnlineManager.SelectAlternateColor(m_PlayerID, -1);
                }
                else
                {
                    UpdateSet(-1);
                    UpdateAlternateColor(-1);
                }
            }
            else
            {
                // Alternate colors and sets exclude each other, so choosing a color clears the
                // set.
                if(m_AccIconElements[nextSelectAccessoryID].IsAlternateColor == true)
                {
                    if (OnlineManager.IsConnected && IsMineOnline)
                    {
                        OnlineManager.SelectSet(m_PlayerID, -1);
                        OnlineManager.SelectAlternateColor(m_PlayerID, m_AccIconElements[nextSelectAccessoryID].ID);
                    }
                    else
                    {
                        UpdateSet(-1);
                        UpdateAlternateColor(m_AccIconElements[nextSelectAccessoryID].ID);
                    }
                }
                else
                {
                    // Choosing a set clears any alternate color before the set is applied.
                    if (m_SpawnData.m_AlternateColorID != -1)
                    {
                        if (OnlineManager.IsConnected && IsMineOnline)
                        {
                            OnlineManager.SelectAlternateColor(m_PlayerID, -1);
                        }
                        else
                        {
                            UpdateAlternateColor(-1);
                        }
                    }

                    if(OnlineManager.IsConnected && IsMineOnline)
                    {
                        OnlineManager.SelectSet(m_PlayerID, m_AccIconElements[nextSelectAccessoryID].ID);
                    }
                    else
                    {
                        UpdateSet(m_AccIconElements[nextSelectAccessoryID].ID);
                    }
                }
            }
            UpdateCustomizationLabels();
            return true;
        }
        return false;
    }

    //-------------------------------------------------------------------------
    private void UpdateCustomizationScroll()
    {
        // Corner 1 is the top-left and corner 0 the bottom-left. bottomDelta is therefore the gap
        // from the entry's top up to the viewport's top, and topDelta the gap from the viewport's
        // bottom up to the entry's bottom, both scaled by 100.
        m_ScrollListParent.GetWorldCorners(m_ScrollListCorners);
        if(m_ElementRT != null)
        {
            m_ElementRT.GetWorldCorners(m_ElementCorners);
        }
        float topParentPosY = m_ScrollListCorners[0].y;
        float bottomParentPosY = m_ScrollListCorners[1].y;
        float topElementPosY = m_ElementCorners[0].y;
        float bottomElementPosY = m_ElementCorners[1].y;

        float bottomDelta = (bottomParentPosY - bottomElementPosY) * 100.0f;
        float topDelta = (topElementPosY - topParentPosY) * 100.0f;
        // When the entry reaches or passes the top edge, the container moves down; when it reaches
        // the bottom edge, it moves up. Each frame moves at most 50 units; at 60 fps, 500 * 0.0167
        // gives about 8.3.
        if (bottomDelta < 0.01f)
        {
            float delta = Mathf.Min(MAX_SCROLL_DELTA, SCROLL_SPEED * Time.deltaTime);
            Vector2 newPos = m_AccessoryIconElementContainer.anchoredPosition;
            newPos.y -= delta;
            m_AccessoryIconElementContainer.anchoredPosition = newPos;
        }
        else if (topDelta < 0.01f)
        {
            float delta = Mathf.Min(MAX_SCROLL_DELTA, SCROLL_SPEED * Time.deltaTime);
            Vector2 newPos = m_AccessoryIconElementContainer.anchoredPosition;
            newPos.y += delta;
            m_AccessoryIconElementContainer.anchoredPosition = newPos;
        }
    }

    //-------------------------------------------------------------------------
    private void UpdateCustomizationLabels()
    {
        // A set uses its name as a localization key. An alternate color uses its description as
        // literal text. With neither, the label shows the key string of UI_None.
        string accName = LocID.UI_None.ToString();
        if(m_SpawnData.m_SetID != -1)
        {
            accName = ShopManager.GetSetName(m_SpawnData.m_SetID);
            LocalizationManager.Localize(m_AccessoryLabel, accName);
        }
        else if(m_SpawnData.m_AlternateColorID != -1)
        {
            AssetBundle bundle = null;
            accName = ShopManager.GetColorDataAt(m_SpawnData.m_AlternateColorID, ref bundle).LocDescriptionNoColor;
            LocalizationManager.LocalizeCustom(m_AccessoryLabel, accName);
            // Unload(false) releases the bundle itself but keeps the assets already loaded from
            // it.
            bundle.Unload(false);
        }
        else
        {
            LocalizationManager.Localize(m_AccessoryLabel, accName);
        }
    }

    //-------------------------------------------------------------------------
    public void UpdateSet(int i_SetID)
    {
        // Every tracked instance, alternate color effects included, is destroyed before the new
        // set ID is stored.
        for (int i = 0; i < m_AccessoriesGO.Count; ++i)
        {
            Destroy(m_AccessoriesGO[i]);
        }
        m_AccessoriesGO.Clear();
        m_SpawnData.m_SetID = i_SetID;
        if (i_SetID != -1)
        {
            // The second argument is true for slots not owned by the local player.
            List<GameObject> prefabs = ShopManager.GetSetModels(i_SetID, !IsMineOnline);
            for (int i = 0; i < prefabs.Count; ++i)
            {
                GameObject go = Instantiate(prefabs[i]);
                Renderer[] renderers = go.GetComponentsInChildren<Renderer>();
                foreach (Renderer r in renderers)
                {
                    // Renderers move to the UI 3D layer so the pieces render together with the
                    // preview.
                    r.gameObject.layer = ProjectUtils.UI_3D;
                }
                // Needs a spawned preview that has CharacterBones; each piece attaches itself to
                // those bones.
                go.GetComponent<CustomizationItem>().AttachToBone(m_CharacterGO.GetComponent<CharacterBones>());

                m_AccessoriesGO.Add(go);
            }
        }
    }

    //-------------------------------------------------------------------------
    public void UpdateAlternateColor(int i_AlternateColorID)
    {
        // Cancels a pending EnableFX from an earlier call.
        StopAllCoroutines();

        // Set pieces are kept while a set is active; otherwise any leftover instances, such as an
        // old effect, are removed.
        if (m_SpawnData.m_SetID == -1)
        {
            for (int i = 0; i < m_AccessoriesGO.Count; ++i)
            {
                Destroy(m_AccessoriesGO[i]);
            }
            m_AccessoriesGO.Clear();
        }
        m_SpawnData.m_AlternateColorID = i_AlternateColorID;
        CharacterVisuals visuals = m_CharacterGO.GetComponent<CharacterVisuals>();
        // For -1, default materials are restored before SetupCharacter runs with the same ID.
        if (i_AlternateColorID == -1)
        {
            visuals.ResetMaterials();
        }
        AssetBundle bundle = null;
        // Any bundle loaded while fetching the color data comes back through the ref argument and
        // is unloaded right after setup.
        GameObject psGO = ShopAlternateColorData.SetupCharacter(visuals, m_SpawnData.GetAlternateSkin(), ShopManager.GetColorDataAt(m_SpawnData.m_AlternateColorID, ref bundle), m_CharacterGO.GetComponent<CharacterBones>().GetBoneData(BoneID.Spine).m_Transform, ProjectUtils.UI_3D);
        if(bundle != null)
        {
            bundle.Unload(false);
        }
        // An effect object is hidden, shown again one frame later by EnableFX, and tracked so the
        // next set or color change destroys it.
        if (psGO != null)
        {
            psGO.SetActive(false);
            StartCoroutine(EnableFX(psGO));
            m_AccessoriesGO.Add(psGO);
        }
    }

    //--------------------------------------------------------------------------
    private IEnumerator EnableFX(GameObject i_FX)
    {
        // The null check also catches an object destroyed during the wait, since destroyed Unity
        // objects compare equal to null.
        yield return ProjectUtils.WaitFrame;
        if(i_FX != null)
        {
            i_FX.SetActive(true);
        }
    }

    //-------------------------------------------------------------------------
    private void SelectAvailableColor(bool i_GetNext, bool i_RemovePrevious = true, bool i_PlayAnimation = true)
    {
        // Online, the step becomes a request, and OnSkinChanged applies the result and clears the
        // wait.
        if (m_IsOnlineSelection)
        {
            m_WasGoingRight = i_GetNext;
            m_IsWaitingResponse = true;
            m_SelectionTimer = COLOR_INPUT_DELAY;
            OnlineManager.SelectNextColorScheme(m_PlayerID, m_SpawnData.m_ColorScheme, i_GetNext);
        }
        else
        {
            // The lockout starts only when input is free, so a call made during a lockout does not
            // extend it.
            if (i_PlayAnimation && IsSelectionInputLocked == false)
            {
                m_SelectionTimer = COLOR_INPUT_DELAY;
            }

            // Example: color 7 stepping up gives 8. Wrap(0, 7) is then applied, and
            // GetNextAvailableColor searches from that result in the same direction.
            m_SelectedColor = i_GetNext ? m_SelectedColor + 1 : m_SelectedColor - 1;
            m_SelectedColor = m_SelectedColor.Wrap(0, 7);
            m_SelectedColor = CharacterSelector.GetNextAvailableColor(i_GetNext, false, m_SelectedColor, false);
            // Only a found color, not -1, is written into the spawn data and shown.
            if (m_SelectedColor != -1)
            {
                m_SpawnData.m_ColorScheme = m_SelectedColor;
                UpdateCharacterColor();
            }
        }
    }

    //-------------------------------------------------------------------------
    private void UpdateCharacterSelection()
    {
        // Respawns with new data in the direction of the last horizontal input.
        SpawnAvailableCharacter(m_WasGoingRight);
    }

    //-------------------------------------------------------------------------
    private void UpdateCharacterColor()
    {
        // The skin is applied only when a preview with CharacterVisuals exists. The panel colors
        // below are updated in every case.
        if (m_CharacterGO != null)
        {
            CharacterVisuals visuals = m_CharacterGO.GetComponent<CharacterVisuals>();
            if (visuals != null)
            {
                visuals.SetCharacterSkin(m_SpawnData.GetAlternateSkin(), false);
            }
        }

        // All panel backgrounds and the player number backing share the scheme color, and the
        // outline label takes the matching material.
        Color bgColor = AT.ColorScheme.GetColor(m_SelectedColor);
        m_Background.color = bgColor;
        if (m_CustomizeBackground != null)
        {
            m_CustomizeBackground.color = bgColor;
            m_ReadyBackground.color = bgColor;
            m_CharacterBackground.color = bgColor;
        }
        m_PlayerNumberBG.color = bgColor;
        m_PlayerOutlineLabel.fontSharedMaterial = CharacterSelectionWindow.GetOutlineMaterialAt(m_SelectedColor);
        LocalizationManager.UpdateFont(m_PlayerOutlineLabel, true);
    }

    //-------------------------------------------------------------------------
    private void OnColorLocked(int i_ColorIndex, bool i_Set)
    {
        // Reacts only offline, in Selection, when i_Set is true and the reported index is this
        // slot's color.
        if (i_Set && i_ColorIndex == m_SelectedColor && m_SM.CurrentState == (int)State.Selection && OnlineManager.IsConnected == false)
        {
            // Steps upward through colors until CharacterSelector reports one that is not locked,
            // then shows it.
            while (CharacterSelector.IsLocked(m_SelectedColor))
            {
                ++m_SelectedColor;
                m_SelectedColor = m_SelectedColor.Wrap(0, 7);
            }
            m_SpawnData.m_ColorScheme = m_SelectedColor;
            UpdateCharacterColor();
        }
    }

    //-------------------------------------------------------------------------
    public void AddOnlineLocalPlayer(int i_PlayerID, int i_ControllerID, bool i_ForceState = false)
    {
        // Forcing jumps the animator straight into the online local joined state, without a
        // transition.
        if (i_ForceState)
        {
            m_Animator.CrossFade(ONLINE_LOCAL_STATE, 0.0f, (int)AnimatorLayer.Base);
        }
        m_PlayerID = i_PlayerID;
        m_ControllerID = i_ControllerID;
        // The main controller icon is hidden; OnOnlineLocalPlayerEnter fills the online local
        // image instead.
        m_ControllerImage.enabled = false;
        ChangeState(State.OnlineLocalPlayer);
    }

    //-------------------------------------------------------------------------
    private void OnOnlineLocalPlayerEnter()
    {
        bool usingPS4Controller;
        // The joystick name and the out flag together pick the controller icon sprite.
        string controllerName = InputHelper.GetJoystickNameByID(m_ControllerID, out usingPS4Controller);
        m_OnlineLocalControllerImage.sprite = OnlineManager.ControllerIconsData.GetSpriteByName(controllerName, usingPS4Controller);
        m_CharacterName.enabled = true;
        LocalizationManager.LocalizeCustom(m_CharacterName, OnlineManager.GetNameByID(m_PlayerID, -1, true));
        m_Animator.SetBool(ONLINE_LOCAL_JOINED_HASH, true);
    }

    //-------------------------------------------------------------------------
    private void OnOnlineLocalPlayerUpdate()
    {
        if (InputHelper.GetStartDown(m_ControllerID) || InputHelper.GetActionDown(m_ControllerID))
        {
            // Presses are ignored while a message popup window is open, so they do not act on the
            // lobby underneath.
            if(Singleton<WindowManager>.Instance.GetWindow(WindowID.MessagePopup) != null)
            {
                return;
            }
            WwiseManager.Play(SoundID.ui_menu_button_confirm);
            if (m_OnPlayerStart != null)
            {
                m_OnPlayerStart(m_ControllerID);
            }
        }
        else if (InputHelper.GetCancelDown(m_ControllerID))
        {
            if (Singleton<WindowManager>.Instance.GetWindow(WindowID.MessagePopup) != null)
            {
                return;
            }
            // Leaving reports the slot to the owner and returns it to Available.
            if (m_OnPlayerRemove != null)
            {
                m_OnPlayerRemove(m_PlayerID, m_SpawnData);
            }
            ChangeState(State.Available);
        }
    }

    //-------------------------------------------------------------------------
    public void SetOnlineSelection(int i_OnlineID, int i_CharacterID, int i_ColorID, int i_ControllerID = -1)
    {
        // Only the first call has any effect, because m_IsOnlineSelection is never reset here.
        if (m_IsOnlineSelection == false)
        {
            // A slot without a color starts online selection at color 0.
            if(m_SelectedColor == -1)
            {
                m_SelectedColor = 0;
            }
            m_IsOnlineSelection = true;
            m_OnlineID = i_OnlineID;
            // Input is locked for slots owned by another online player.
            m_LockInput = i_OnlineID != OnlineManager.OnlineID;
            if (i_ControllerID != -1)
            {
                m_ControllerID = i_ControllerID;
                // Only the local player's slot shows a controller icon. The icon data is loaded,
                // used and unloaded right away.
                if (m_OnlineID == OnlineManager.OnlineID)
                {
                    UISpriteControllerData uiData = UIData.Load<UISpriteControllerData>(UIID.CSControllerIcons);
                    bool usingPS4;
                    string controllerName = InputHelper.GetJoystickNameByID(i_ControllerID, out usingPS4);
                    m_ControllerImage.sprite = uiData.GetSpriteByName(controllerName, usingPS4);
                    Resources.UnloadAsset(uiData);
                }
                else
                {
                    m_ControllerImage.enabled = false;
                }
            }

            // Only the master spawns the networked object, passing the player, online ID,
            // character, color and skip flag.
            if (OnlineManager.IsConnected && OnlineManager.IsMaster)
            {
                Spawner.Spawn(PLAYER_JOIN_ONLINE, Vector3.zero, default(Quaternion), m_PlayerID, i_OnlineID, i_CharacterID, i_ColorID, m_SkipToReady, -1, -1);
            }

        }
    }

    //-------------------------------------------------------------------------
    public void AddPlayer(int i_PlayerID, int i_ControllerID, bool i_ForceState = false, SpawnData i_SpawnData = default)
    {
        m_PlayerID = i_PlayerID;
        if (m_IsOnlineSelection == false)
        {
            m_ControllerID = i_ControllerID;
            if (m_IsOnlineSelection == false && m_SM.CurrentState != (int)State.OnlineLocalPlayer)
            {
                UISpriteControllerData uiData = UIData.Load<UISpriteControllerData>(UIID.CSControllerIcons);
                bool usingPS4;
                string controllerName = InputHelper.GetJoystickNameByID(i_ControllerID, out usingPS4);
                m_ControllerImage.sprite = uiData.GetSpriteByName(controllerName, usingPS4);
                Resources.UnloadAsset(uiData);
            }
        }
        // Prepared data (IsSetup) marks the slot to skip to Ready.
        m_SpawnData = i_SpawnData;
        m_SkipToReady = m_SpawnData.IsSetup;

        if (m_Animator != null)
        {
            m_Animator.SetBool(JOINED_HASH, true);
            // A forced join jumps the animator into the ready or select pose instead of playing
            // the join intro.
            if (i_ForceState)
            {
                if (m_SkipToReady)
                {
                    m_Animator.SetBool(CUSTOMIZE_HASH, true);
                    m_Animator.SetBool(READY_HASH, true);
                    LocalizationManager.Localize(m_Info, LocID.UI_Ready);
                }
                m_Animator.CrossFade(m_SkipToReady ? CHARACTER_READY_STATE : CHARACTER_SELECT_STATE, 0.0f, (int)AnimatorLayer.Base);
            }
        }
        // Prepared data brings its own color, which SpawnCharacter keeps while skipping.
        if (m_SkipToReady)
        {
            m_SelectedColor = i_SpawnData.m_ColorScheme;
        }
        // The confirm sound plays only for a normal, unforced, unprepared join.
        if (!i_ForceState && m_SkipToReady == false)
        {
            WwiseManager.Play(SoundID.ui_menu_button_confirm);
        }
        // Selection is entered in every case. OnSelectionEnter spawns the preview, and
        // OnSelectionUpdate moves on to Ready when skipping.
        ChangeState(State.Selection);
    }

    //-------------------------------------------------------------------------
    public void ResetIndices()
    {
        m_ControllerID = -1;
        m_PlayerID = -1;
    }

    //-------------------------------------------------------------------------
    private void OnSetChanged(int i_PlayerID, int i_Current)
    {
        // The callbacks are shared by all slots, so each slot filters by its own player ID.
        if (m_PlayerID == i_PlayerID)
        {
            if (m_SpawnData.m_AlternateColorID != -1)
            {
                if (OnlineManager.IsConnected && IsMineOnline)
                {
                    OnlineManager.SelectAlternateColor(m_PlayerID, -1);
                }
                else
                {
                    UpdateAlternateColor(-1);
                }
            }
            // Clears any alternate color, refreshes the label, then applies the new set.
            UpdateCustomizationLabels();
            UpdateSet(i_Current);
        }
    }

    //-------------------------------------------------------------------------
    private void OnColorChanged(int i_PlayerID, int GlobalColorID, int i_Current)
    {
        // The own online player sends the change; others clear the set and apply the color
        // locally.
        if (m_PlayerID == i_PlayerID)
        {
            if (OnlineManager.IsConnected && IsMineOnline)
            {
                OnlineManager.SelectSet(m_PlayerID, -1);
                OnlineManager.SelectAlternateColor(m_PlayerID, i_Current);
            }
            else
            {
                UpdateSet(-1);
                UpdateCustomizationLabels();
                UpdateAlternateColor(i_Current);
            }
        }
    }

    //-------------------------------------------------------------------------
    private void OnReadyEnter()
    {
        // A previous ready voice is stopped so two never overlap.
        if (m_SelectedSoundID != 0)
        {
            WwiseManager.Stop(m_SelectedSoundID);
        }
        if(!m_SkipToReady)
        {
            m_SelectedSoundID = WwiseManager.Play(m_SpawnData.m_CharacterData.m_CharacterReady, m_CharacterGO);
        }

        // Requires a spawned preview, since m_UICharacterSelector is used without a check.
        m_UICharacterSelector.SetSelected(true, false);
        // The skip flag is cleared here, so a later return to Selection or Customization does not
        // bounce back to Ready.
        m_SkipToReady = false;
        LocalizationManager.Localize(m_Info, LocID.UI_Ready);
        EnableArrow(false);

        if (m_Animator != null)
        {
            m_Animator.SetBool(READY_HASH, true);
        }
        if (m_OnPlayerReady != null)
        {
            // The owner receives the final spawn data with true.
            m_OnPlayerReady(m_PlayerID, m_SpawnData, true);
        }
    }

    //-------------------------------------------------------------------------
    public void AddOnlinePlayer(int i_PlayerID, int i_ControllerID, bool i_ForceState = false)
    {
    }

    //-------------------------------------------------------------------------
    private void OnReadyUpdate()
    {
        // Remote slots and input-locked slots ignore the local controller in Ready.
        if (m_LockInput || (OnlineManager.IsConnected && IsMineOnline == false))
        {
            return;
        }

        // Confirm or start in Ready only notifies the owner and does not change state.
        if(InputHelper.GetActionDown(m_ControllerID) || InputHelper.GetStartDown(m_ControllerID))
        {
            if(m_OnPlayerStart != null)
            {
                m_OnPlayerStart(m_ControllerID);
            }
        }
        else if (InputHelper.GetCancelDown(m_ControllerID))
        {
            if (OnlineManager.IsConnected)
            {
                // A client that is not the master cannot withdraw readiness while OnlineManager is
                // confirming.
                if(OnlineManager.IsMaster == false && OnlineManager.Confirming == true)
                {
                    return;
                }
                m_IsWaitingResponse = true;
                OnlineManager.OnPlayerReady(m_PlayerID, m_SpawnData.m_ColorScheme, false);
            }
            else
            {
                // Locally, the owner is told with false and an empty SpawnData, and the slot
                // returns to Customization.
                if (m_OnPlayerReady != null)
                {
                    m_OnPlayerReady(m_PlayerID, new SpawnData(), false);
                }
                WwiseManager.Play(SoundID.ui_menu_button_cancel);
                ChangeState(State.Customization);
            }
        }
    }

    //-------------------------------------------------------------------------
    private void OnReadyExit()
    {
        // The preview may already be destroyed when Ready is left, hence the check.
        if (m_UICharacterSelector != null)
        {
            m_UICharacterSelector.SetSelected(false, false);
        }
        if (m_Animator != null)
        {
            m_Animator.SetBool(READY_HASH, false);
        }
    }

    //-------------------------------------------------------------------------
    private void UpdateStats(CharacterData i_Data)
    {
        // Each normalized stat is clamped to at least 0.2 and scaled to 5 stars. Example 0.5: raw
        // 2.5 gives full, full, half, empty, empty. At the 0.2 floor, raw 1.0 gives exactly one
        // full star.
        float[] stats = i_Data.NormalizedStats;

        for(int i = 0; i < m_StarsImages.Count; ++i)
        {
            stats[i] = Mathf.Clamp(stats[i], 0.2f, stats[i]);
            float rawStarFilling = stats[i] * 5.0f;
            for (int j = 0; j < m_StarsImages[i].m_Images.Length; ++j)
            {
                // Star j is full when more than 0.9 of it is covered, half when more than 0.15,
                // otherwise empty.
                if(rawStarFilling - j > 0.9f)
                {
                    m_StarsImages[i].m_Images[j].sprite = m_FullStar;
                }
                else if (rawStarFilling - j > 0.15f)
                {
                    m_StarsImages[i].m_Images[j].sprite = m_HalfStar;
                }
                else
                {
                    m_StarsImages[i].m_Images[j].sprite = m_EmptyStar;
                }
            }
        }
    }

    //-------------------------------------------------------------------------
    private void CreateAccessoryElements()
    {
        // The grid is rebuilt from scratch on every call.
        DestroyAccessoryElements();
        CharacterSelectionWindow csw = (Singleton<WindowManager>.Instance.GetWindow(WindowID.CharacterSelectionWindow) as CharacterSelectionWindow);
        // Base user option
        AccessoryIconElement accessoryElement = Instantiate(m_AccessoryIconElementPrefab, m_AccessoryIconElementContainer).GetComponent<AccessoryIconElement>();
        // The first entry is the no-accessory choice with ID -1, so index 0 always clears the
        // outfit.
        accessoryElement.Setup(m_NoAccessorySprite, -1, false);
        m_AccIconElements.Add(accessoryElement);
        
        // Alt Colors (Dynamic)
        List<int> availableColors = csw.AvailableColorsForSpecific(m_SelectedColor);
        // Alternate colors depend on the slot's current color, which is why OnSkinChanged rebuilds
        // the grid when the color changes.
        if (availableColors != null)
        {
            for (int i = 0; i < availableColors.Count; ++i)
            {
                accessoryElement = Instantiate(m_AccessoryIconElementPrefab, m_AccessoryIconElementContainer).GetComponent<AccessoryIconElement>();
                ShopAlternateColorData colorData = csw.GetColorData(availableColors[i]);
                accessoryElement.Setup(colorData.m_Icon, availableColors[i], true);
                m_AccIconElements.Add(accessoryElement);
            }
        }

        // Full sets
        availableColors = csw.AvailableSets;
        if (availableColors != null)
        {
            for (int i = 0; i < availableColors.Count; ++i)
            {
                // Set ID -1 is skipped, since index 0 already covers having no set.
                if (availableColors[i] != -1)
                {
                    accessoryElement = Instantiate(m_AccessoryIconElementPrefab, m_AccessoryIconElementContainer).GetComponent<AccessoryIconElement>();
                    AccessorySetData accessoryData = csw.GetAccessorySetData(availableColors[i]);
                    accessoryElement.Setup(accessoryData.m_Icon, availableColors[i], false);
                    m_AccIconElements.Add(accessoryElement);
                }
            }
        }

        // The equipped entry is found by both entry type and ID, so a color and a set with the
        // same ID number are told apart.
        if (m_SpawnData.m_SetID != -1)
        {
            for (int i = 0; i < m_AccIconElements.Count; ++i)
            {
                if (m_AccIconElements[i].IsAlternateColor == false && m_AccIconElements[i].ID == m_SpawnData.m_SetID)
                {
                    m_SelectedAccessory = i;
                    m_ElementRT = m_AccIconElements[i].GetComponent<RectTransform>();
                    m_AccIconElements[i].SetEquipped(true);
                    break;
                }
            }
        }
        else if (m_SpawnData.m_AlternateColorID != -1)
        {
            for (int i = 0; i < m_AccIconElements.Count; ++i)
            {
                if (m_AccIconElements[i].IsAlternateColor == true && m_AccIconElements[i].ID == m_SpawnData.m_AlternateColorID)
                {
                    m_SelectedAccessory = i;
                    m_ElementRT = m_AccIconElements[i].GetComponent<RectTransform>();
                    m_AccIconElements[i].SetEquipped(true);
                    break;
                }
            }
        }
        else
        {
            // With neither set nor color, the no-accessory entry is equipped.
            m_SelectedAccessory = 0;
            m_ElementRT = m_AccIconElements[m_SelectedAccessory].GetComponent<RectTransform>();
            m_AccIconElements[m_SelectedAccessory].SetEquipped(true);
        }

        // Deep selections are scrolled into view at once. Example: index 9 gives 9 / 4 = 2 rows,
        // so the container's y becomes 124. Indices up to 4 leave it unchanged.
        if(m_SelectedAccessory > ACCESSORY_PER_COLUMN)
        {
            Vector2 newAnchoredPos = m_AccessoryIconElementContainer.anchoredPosition;
            int accessoryRows = Mathf.FloorToInt(m_SelectedAccessory / ACCESSORY_PER_COLUMN);
            newAnchoredPos.y = accessoryRows * 62.0f;
            m_AccessoryIconElementContainer.anchoredPosition = newAnchoredPos;
        }
    }

    //-------------------------------------------------------------------------
    private void DestroyAccessoryElements()
    {
        // Icon objects are destroyed and the list is cleared, so indices into it are no longer
        // valid afterwards.
        if (m_AccIconElements.Count > 0)
        {
            for (int i = 0; i < m_AccIconElements.Count; ++i)
            {
                Destroy(m_AccIconElements[i].gameObject);
            }
            m_AccIconElements.Clear();
        }
    }

    //-------------------------------------------------------------------------
    public void StopUpdate()
    {
        // Freezes the state machine and the lockout timer until ResumeUpdate.
        m_StopUpdate = true;
    }

    //-------------------------------------------------------------------------
    public void ResumeUpdate()
    {
        m_StopUpdate = false;
    }

    //-------------------------------------------------------------------------
    private void EnableArrow(bool i_Enable)
    {
        // Both arrows are shown or hidden together.
        m_LeftArrow.SetActive(i_Enable);
        m_RightArrow.SetActive(i_Enable);
    }

    //-------------------------------------------------------------------------
    private void ShowCharacter(bool i_Show)
    {
        // Hiding destroys the preview instead of deactivating it, so the next Selection enter
        // spawns a fresh one.
        if (m_CharacterGO != null)
        {
            if (i_Show == false)
            {
                DestroyCharacter();
            }
            else
            {
                m_CharacterGO.SetActive(i_Show);
            }
        }
    }

    //-------------------------------------------------------------------------
    public void ForceCharacter(int i_CharacterID, int i_SkinID, bool i_IsReady = false, bool i_SkipIntro = false)
    {
        // Repeated calls with the same character and skin are ignored.
        if(m_ForcedCharacterID == i_CharacterID && m_ForcedSkinID == i_SkinID)
        {
            return;
        }
        m_ForcedCharacterID = i_CharacterID;
        m_ForcedSkinID = i_SkinID;

        // Deselect
        if (i_CharacterID == -1)
        {
            // Deselecting clears online, controller and color state, resets the panel colors and
            // returns to Available.
            m_OnlineID = -1;
            m_ControllerID = -1;
            m_SelectedColor = -1;
            m_Animator.SetBool(JOINED_HASH, false);
            m_Animator.SetBool(CUSTOMIZE_HASH, false);
            m_Background.color = AT.ColorScheme.UIUnselectedColor;
            if (m_CustomizeBackground != null)
            {
                m_CustomizeBackground.color = AT.ColorScheme.UIUnselectedColor;
                m_ReadyBackground.color = AT.ColorScheme.UIUnselectedColor;
                m_CharacterBackground.color = AT.ColorScheme.UIUnselectedColor;
            }
            DestroyCharacter();
            ChangeState(State.Available);
        }
        else
        {
            // Only a different character causes a respawn. The same character with a new skin is
            // not respawned here, though the skin is still stored in m_ForcedSkinID.
            if (CharacterSelector.GetDataIndex(m_SpawnData) != i_CharacterID)
            {
                m_SelectedColor = i_SkinID;
                SpawnCharacter(CharacterSelector.GetDataAt(i_CharacterID, i_SkinID), i_SkinID);
                m_Animator.SetBool(JOINED_HASH, true);
                if (i_SkipIntro)
                {
                    m_Animator.CrossFade(CHARACTER_SELECT_STATE, 0.0f, (int)AnimatorLayer.Base);
                }
                ChangeState(State.Selection);
                // The offline ready flag is set after entering Selection; the next Selection
                // update sees it and moves to Ready.
                if (OnlineManager.IsConnected == false && i_IsReady)
                {
                    m_SkipToReady = true;
                }
            }
        }
    }

    //-------------------------------------------------------------------------
    public void OnCharacterChanged(int i_PlayerID, int i_CharacterID, bool i_JustJoined = false)
    {
        // Character -1 means the slot was vacated: the preview is removed and the slot returns to
        // Available.
        if (i_CharacterID == -1)
        {
            DestroyCharacter();
            ChangeState(State.Available);
            m_Animator.SetBool(JOINED_HASH, false);
        }
        else if (i_JustJoined)
        {
            // A fresh joiner is forced onto the character, with the first available color searched
            // from 0.
            ForceCharacter(i_CharacterID, CharacterSelector.GetNextAvailableColor(true, false, 0, false), false, false);
        }
        else if (m_CharacterGO != null)
        {
            int logicCurrentID = i_CharacterID;
            int currentID = CharacterSelector.GetDataIndex(m_SpawnData);
        }
        // Otherwise the new data is stored and the left or right swap animation plays. The model
        // itself is respawned from that data in OnCharacterHidden.
        if(!i_JustJoined)
        {
            m_SpawnData = CharacterSelector.GetDataAt(i_CharacterID);
            m_Animator.SetTrigger(m_WasGoingRight == true ? RIGHT_HASH : LEFT_HASH);
            WwiseManager.Play(SoundID.ui_menu_arrow_small);
        }
        m_IsWaitingResponse = false;
    }

    //-------------------------------------------------------------------------
    public void OnSkinChanged(int i_PlayerID, int i_SkinID)
    {
        int currentColor = m_SelectedColor;
        m_SelectedColor = i_SkinID;
        // The grid is rebuilt in Customization only when the color actually changed, since the
        // alternate colors depend on it.
        if (m_SM.CurrentState == (int)State.Customization && currentColor != m_SelectedColor)
        {
            CreateAccessoryElements();
            UpdateCustomizationLabels();
        }

        // The preview is recolored only after a character has been built, and only for a new
        // scheme.
        if (m_SpawnData.m_ColorScheme != i_SkinID && m_IsInit)
        {
            m_SpawnData.m_ColorScheme = i_SkinID;
            UpdateCharacterColor();
        }
        m_IsWaitingResponse = false;
    }

    //-------------------------------------------------------------------------
    public void OnOnlineReady(int i_PlayerID, bool i_Ready)
    {
        // Every readiness reply clears the pending wait first.
        m_IsWaitingResponse = false;

        if (i_Ready)
        {
            // The own slot enters Ready normally; a remote slot first snaps the animator into the
            // ready pose.
            if (IsMineOnline)
            {
                ChangeState(State.Ready);
            }
            else
            {
                m_Animator.CrossFade(CHARACTER_READY_STATE, 0.0f, (int)AnimatorLayer.Base);
                m_Animator.SetBool(CUSTOMIZE_HASH, true);
                ChangeState(State.Ready);
            }
        }
        else
        {
            // Withdrawn readiness matters only in Ready. The own slot goes back to Customization,
            // and a remote slot snaps back to Selection.
            if (m_SM.CurrentState == (int)State.Ready)
            {
                if (m_OnPlayerReady != null)
                {
                    m_OnPlayerReady(m_PlayerID, new SpawnData(), false);
                }
                if (IsMineOnline)
                {
                    ChangeState(State.Customization);
                }
                else
                {
                    m_Animator.SetBool(CUSTOMIZE_HASH, false);
                    m_Animator.CrossFade(CHARACTER_SELECT_STATE, 0.0f, (int)AnimatorLayer.Base);
                    ChangeState(State.Selection);
                }
            }
        }
    }

    //-------------------------------------------------------------------------
    [AnimatorEvent]
    private void OnCharacterHidden()
    {
        // Ignored if the slot left before the animation finished.
        if (m_SM.CurrentState == (int)State.Available)
        {
            return;
        }
        m_IsWaitingResponse = false;
        // Locally the next or previous character is chosen. Online, the data set by
        // OnCharacterChanged is respawned as it is.
        if (m_IsOnlineSelection == false)
        {
            UpdateCharacterSelection();
        }
        else
        {
            SpawnCharacter(m_SpawnData,-1);
        }
    }

    //-------------------------------------------------------------------------
    [Serializable]
    private class StarsInfo
    {
        /// <summary>
        /// One image per star in a stat row, filled in order by UpdateStats.
        /// </summary>
        public Image[] m_Images;
    }
}
