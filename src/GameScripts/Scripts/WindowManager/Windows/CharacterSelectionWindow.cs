/*
 * Runs the screen where players join slots and pick characters and colors before a match, in one
 * of three modes: local selection, online selection, or choosing local players for an online
 * session. Setup builds eight PlayerJoin slots and subscribes to their remove, ready and start
 * events; in both character-selection modes it also links every slot to one shared
 * CSCustomizationModule, then refills slots from earlier roster or online info. Ready and remove
 * events keep the added and ready counters, and when they match, a one-second coroutine opens a
 * confirmation popup whose yes answer sets m_GoToNextWindow. OnFadeOutDone reads that flag and the
 * mode to pick the next screen. m_WindowType must be set before Setup, and the fade and activation
 * handlers iterate m_PlayerJoins, which only Setup creates.
 */
using JALVIBEX;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class CharacterSelectionWindow : BaseNavigationWindow
{
	/// <summary>
	/// Picks the branch taken by Setup and by every input and fade handler; SetAsOnline and
	/// SetAsOnlineLocal set it, and a window set up directly keeps the field default,
	/// CharacterSelection_Local.
	/// </summary>
	private enum WindowType
	{
		CharacterSelection_Local = 0,
		CharacterSelection_Online = 1,
		OnlineLocalPlayers = 2
	}

	private const float AUTO_CONFIRMATION_TIME = 1f;

	[Header("Local References")]
	[SerializeField]
	protected GameObject m_PressToStart;

	[SerializeField]
	protected GameObject m_PlayerJoinPrefab;

	[SerializeField]
	protected GameObject m_PlayerJoinPrefabController;

	[SerializeField]
	protected Transform m_PlayerJoinContainer;

	[SerializeField]
	protected GameObject m_SelectCharacterLegend;

	[SerializeField]
	protected GameObject m_SelectColorLegend;

	[Header("Localization")]
	[SerializeField]
	protected TextMeshProUGUI m_TitleLabel;

	[Header("Windows Only")]
	[SerializeField]
	private TextMeshProUGUI m_XInputLabel;

	/// <summary>
	/// Read by OnPlayerStart; written only through OnPlayerCanPressStart, which also starts or
	/// cancels the auto-confirmation countdown.
	/// </summary>
	protected bool m_CanPressToStart;

	/// <summary>
	/// Raised and lowered only in local mode, so in the other modes it stays at zero and the limit
	/// of eight in Update never stops joins.
	/// </summary>
	protected int m_PlayerAdded;

	protected int m_PlayerReady;

	protected PlayerJoin[] m_PlayerJoins;

	/// <summary>
	/// Static, so every instance shares it; loaded in Awake and unloaded in OnFadeOutDone, and
	/// GetOutlineMaterialAt reads it without an instance.
	/// </summary>
	private static UIData m_OutlineMaterialsUIData;

	/// <summary>
	/// Set only when an online client confirms quitting; handed to OnlineManager on the backward
	/// route in OnFadeOutDone.
	/// </summary>
	private bool m_IsIntentionallyLeaving;

	private bool m_IsSetup;

	/// <summary>
	/// Chooses the forward or backward route in OnFadeOutDone; set by the confirmation yes handler
	/// or GoToNext, cleared by the back handlers.
	/// </summary>
	private bool m_GoToNextWindow;

	/// <summary>
	/// Set when local Setup restores a roster; the next time start becomes allowed it is cleared
	/// instead of starting the countdown, so a restored, all-ready roster does not reopen the popup
	/// by itself.
	/// </summary>
	private bool m_ComingBackFromNextScreen;

	private CSCustomizationModule m_CustomizationModule;

	private Coroutine m_ConfirmationCoroutine;

	private WindowType m_WindowType;

	/// <summary>
	/// Cache of scene PlayerJoin_Online objects, refilled by a scene search when null or empty and
	/// dropped in OnFadeOutDone.
	/// </summary>
	private PlayerJoin_Online[] m_PlayerJoinOnlines;

	protected override bool NavigateWithMasterOnly => false;

	protected override float AutoCloseTime => 30f;

	public static Material GetOutlineMaterialAt(int i_ID)
	{
		return m_OutlineMaterialsUIData.GetMaterialAt(i_ID);
	}

	/// <summary>
	/// Scans the slots for one holding the candidate color; on a hit it moves the candidate up by
	/// one, wrapped within 0 to 7, and rescans from the first slot, stopping at the first candidate
	/// no slot holds. Example: start 2 with slots holding 2 and 3 gives 3, then 4, which is
	/// returned. After eight taken candidates the last one is returned as it is.
	/// </summary>
	public int GetNextUnselectedColor(int i_StartIndex)
	{
		int remainingTries = 8;
		int colorIndex = i_StartIndex;
		while (remainingTries > 0)
		{
			bool colorTaken = false;
			for (int i = 0; i < m_PlayerJoins.Length; i++)
			{
				if (m_PlayerJoins[i].SelectedColor == colorIndex)
				{
					colorIndex++;
					colorIndex = colorIndex.Wrap(0, 7);
					colorTaken = true;
					break;
				}
			}
			if (!colorTaken)
			{
				break;
			}
			remainingTries--;
		}
		return colorIndex;
	}

	public ShopAlternateColorData GetColorData(int i_DataID)
	{
		return m_CustomizationModule.GetColorData(i_DataID);
	}

	public AccessorySetData GetAccessorySetData(int i_DataID)
	{
		return m_CustomizationModule.GetAccessorySetData(i_DataID);
	}

	public List<int> AvailableSets => m_CustomizationModule.AvailableSets;

	public List<int> AvailableColorsForSpecific(int i_Color)
	{
		return m_CustomizationModule.AvailableColorsForSpecific(i_Color);
	}

	/// <summary>
	/// Also true when both counts are zero, which is why OnRemovePlayer only re-evaluates while
	/// players remain.
	/// </summary>
	private bool AreAllPlayersReady => m_PlayerReady == m_PlayerAdded;

	protected override void Awake()
	{
		base.Awake();
		m_OutlineMaterialsUIData = UIData.Load<UIData>(UIID.OutlineMaterials);
		LocalizationManager.Localize(m_TitleLabel, LocID.Title_SelectCharacters);
		m_XInputLabel.gameObject.SetActive(value: true);
		// The label shows whether input runs in XInput mode, using the gamepad or
		// keyboard-or-stick text.
		LocID lID = ((!JALVIBEX.Input.InputHelper.IsXInput) ? LocID.Setting_KeyboardOrStick : LocID.Setting_GamePad);
		string text = LocalizationManager.GetString(LocID.Setting_XInput) + " " + LocalizationManager.GetString(lID);
		LocalizationManager.LocalizeCustom(m_XInputLabel, text);
	}

	/// <summary>
	/// Creates all eight slots up front, each given its own index as ID, and stops their updates so
	/// they stay idle until OnFadeInDone resumes them. The prefab depends on m_WindowType, so the
	/// mode must already be set.
	/// </summary>
	protected void SetupPlayerJoins()
	{
		m_PlayerJoins = new PlayerJoin[8];
		for (int i = 0; i < 8; i++)
		{
			GameObject gameObject = ((m_WindowType != WindowType.OnlineLocalPlayers) ? m_PlayerJoinPrefab : m_PlayerJoinPrefabController);
			PlayerJoin playerJoin = Object.Instantiate(gameObject).GetComponent<PlayerJoin>();
			playerJoin.transform.SetParent(m_PlayerJoinContainer);
			playerJoin.transform.localScale = Vector3.one;
			playerJoin.StopUpdate();
			playerJoin.Setup(i);
			m_PlayerJoins[i] = playerJoin;
			m_PlayerJoins[i].m_OnPlayerRemove += new System.Action<int, SpawnData>(OnRemovePlayer);
			m_PlayerJoins[i].m_OnPlayerReady += new System.Action<int, SpawnData, bool>(OnPlayerReady);
			m_PlayerJoins[i].m_OnPlayerStart += new System.Action<int>(OnPlayerStart);
		}
	}

	protected override void Start()
	{
		m_PressToStart.SetActive(value: false);
	}

	protected override void Update()
	{
		base.Update();
		// Joining by button press only happens while the window is active, idle, unlocked and set
		// up, with fewer than eight added, and never in online selection, where slots come from
		// the network.
		if (!m_IsInTransition && m_IsActiveWindow && !m_LockInput && m_IsSetup && m_PlayerAdded < 8 && m_WindowType != WindowType.CharacterSelection_Online)
		{
			for (int i = 0; i < JALVIBEX.Input.InputHelper.ControllersCount; i++)
			{
				if (JALVIBEX.Input.InputHelper.GetActionDown(i) || JALVIBEX.Input.InputHelper.GetStartDown(i) || JALVIBEX.Input.InputHelper.GetTauntDown(i))
				{
					// Repeated presses from a controller that already joined are filtered inside
					// OnAddPlayer.
					OnAddPlayer(i);
				}
			}
		}
	}

	public override void Setup(int i_ControllerID)
	{
		base.Setup(i_ControllerID);
		// Set before the slots exist; Update then relies on both.
		m_IsSetup = true;
		SetupPlayerJoins();
		switch (m_WindowType)
		{
		case WindowType.CharacterSelection_Local:
		{
			m_CustomizationModule = new CSCustomizationModule();
			m_CustomizationModule.Init();
			for (int i = 0; i < 8; i++)
			{
				// Delegate fields are passed by ref so each side can subscribe to the other's
				// events: slots ask the module for set and color changes, and the module reports
				// changes back to every slot.
				m_PlayerJoins[i].SetCustomizationCallbacks(ref m_CustomizationModule.m_OnSetChanged, ref m_CustomizationModule.m_OnColorChanged);
				m_CustomizationModule.SetCallbacks(ref m_PlayerJoins[i].m_OnSetNeedChange, ref m_PlayerJoins[i].m_OnColorNeedChange);
			}
			List<int> selectedRosterIndices = CharacterSelector.GetSelectedRosterIndices();
			if (selectedRosterIndices.Count == 0)
			{
				// First visit: the opening controller takes the next free index and is registered
				// as a menu player.
				OnAddPlayer(i_ControllerID, i_ForceState: true, -1, default(SpawnData), -1);
				break;
			}
			// Returning from the next screen: each saved roster index is restored with its
			// controller and spawn data, and the forced index keeps OnAddPlayer from registering
			// them again.
			m_ComingBackFromNextScreen = true;
			for (int j = 0; j < selectedRosterIndices.Count; j++)
			{
				MenuPlayerInfo menuInfoByID = PlayerManager.GetMenuInfoByID(selectedRosterIndices[j], true, false);
				if (menuInfoByID != null)
				{
					OnAddPlayer(menuInfoByID.m_ControllerID, i_ForceState: true, selectedRosterIndices[j], menuInfoByID.m_SpawnData);
				}
			}
			break;
		}
		case WindowType.CharacterSelection_Online:
		{
			m_CustomizationModule = new CSCustomizationModule();
			m_CustomizationModule.Init();
			for (int k = 0; k < 8; k++)
			{
				m_PlayerJoins[k].SetCustomizationCallbacks(ref m_CustomizationModule.m_OnSetChanged, ref m_CustomizationModule.m_OnColorChanged);
				m_CustomizationModule.SetCallbacks(ref m_PlayerJoins[k].m_OnSetNeedChange, ref m_PlayerJoins[k].m_OnColorNeedChange);
			}
			List<OnlineManager.LocalPlayerInfo> allLocalInfos = OnlineManager.AllLocalInfos;
			for (int l = 0; l < allLocalInfos.Count; l++)
			{
				OnlineManager.LocalPlayerInfo localPlayerInfo = allLocalInfos[l];
				// In this mode OnAddPlayer only disables start and hides the prompt, so these IDs
				// do not fill slots here; SetPlayerJoinsOnline and UpdateAll fill them.
				OnAddPlayer(localPlayerInfo.m_ControllerID, i_ForceState: true, localPlayerInfo.m_PlayerID, default(SpawnData), localPlayerInfo.m_OnlineID);
			}
			break;
		}
		case WindowType.OnlineLocalPlayers:
		{
			LocalizationManager.Localize(m_TitleLabel, LocID.Online_LocalPlayers);
			m_SelectCharacterLegend.SetActive(value: false);
			m_SelectColorLegend.SetActive(value: false);
			// Start is allowed at once here, and OnPlayerCanPressStart starts no countdown in this
			// mode, so the main controller must press start itself.
			OnPlayerCanPressStart(i_CanPress: true);
			if (OnlineManager.LocalPlayerInfosCount == 0)
			{
				OnAddPlayer(i_ControllerID, i_ForceState: true, -1, default(SpawnData), -1);
				break;
			}
			List<OnlineManager.LocalPlayerInfo> localPlayerInfos = OnlineManager.LocalPlayerInfos;
			foreach (OnlineManager.LocalPlayerInfo item in localPlayerInfos)
			{
				OnAddPlayer(item.m_ControllerID, i_ForceState: true, item.m_PlayerID, default(SpawnData), -1);
			}
			break;
		}
		}
	}

	/// <summary>
	/// The mode is set before Setup because slot prefab and seeding both read it.
	/// </summary>
	public void SetAsOnlineLocal(int i_ControllerID)
	{
		TournamentOnlineWindow.ResetPage();
		m_WindowType = WindowType.OnlineLocalPlayers;
		Setup(i_ControllerID);
	}

	public void SetAsOnline(int i_ControllerID)
	{
		m_WindowType = WindowType.CharacterSelection_Online;
		Setup(i_ControllerID);
	}

	/// <summary>
	/// Only records who accepted; OnFadeOutDone passes this controller on when moving forward.
	/// </summary>
	protected override void OnAccept(int i_ControllerID, string i_ActionName, bool i_PlaySound = true)
	{
		m_LastAcceptControllerID = i_ControllerID;
	}

	/// <summary>
	/// Only the main controller can go back, and in both selection modes only while its own slot is
	/// still selecting rather than customizing or ready.
	/// </summary>
	protected override void OnBackButtonPressed(int i_ControllerID, bool i_PlaySound = true)
	{
		switch (m_WindowType)
		{
		case WindowType.CharacterSelection_Local:
			if (m_MainControllerID == i_ControllerID)
			{
				PlayerJoin playerJoinByID = GetPlayerJoinByID(i_ControllerID);
				if (playerJoinByID != null && playerJoinByID.InSelectionState)
				{
					Lock(true, true, false);
					m_GoToNextWindow = false;
					base.OnBackButtonPressed(i_ControllerID, i_PlaySound: false);
					WwiseManager.Play(SoundID.ui_menu_navigation_back);
				}
			}
			break;
		case WindowType.CharacterSelection_Online:
			if (m_MainControllerID == i_ControllerID)
			{
				PlayerJoin playerJoinByID2 = GetPlayerJoinByID(i_ControllerID);
				if (playerJoinByID2 != null && playerJoinByID2.InSelectionState)
				{
					if (OnlineManager.IsConnected)
					{
						// Back is ignored while the slot waits for a network reply.
						if (playerJoinByID2.IsWaitingResponse)
						{
							break;
						}
						if (OnlineManager.IsMaster)
						{
							// The master closes selection for the room through the RPC instead of
							// leaving alone.
							OnlineManager.CloseCSRPC(false, false, false);
						}
						else
						{
							// A connected client must confirm quitting; slots are disabled and
							// input locked until the popup fades out.
							for (int i = 0; i < m_PlayerJoins.Length; i++)
							{
								m_PlayerJoins[i].enabled = false;
							}
							Lock(true, true, false);
							Singleton<WindowManager>.Instance.AddWindow(WindowID.SelectSidesConfirmationPopup, -1, i_PlayForwardSound: false);
							SelectSidesConfirmationWindow confirmationWindow = (SelectSidesConfirmationWindow)Singleton<WindowManager>.Instance.GetWindow(WindowID.SelectSidesConfirmationPopup);
							confirmationWindow.Setup(m_MainControllerID);
							confirmationWindow.OverrideMessage(LocalizationManager.GetString(LocID.UI_SureYouWantToQuit));
							confirmationWindow.m_OnClickYes += OnConfirmationClientClickYes;
							confirmationWindow.m_OnFadeOutDone += OnConfirmationFadeOutDone;
							break;
						}
					}
					// Not connected: leave as in local mode.
					Lock(true, true, false);
					m_GoToNextWindow = false;
					base.OnBackButtonPressed(i_ControllerID);
				}
			}
			break;
		case WindowType.OnlineLocalPlayers:
			// Back is ignored while a message popup is open.
			if (m_MainControllerID == i_ControllerID && !(Singleton<WindowManager>.Instance.GetWindow(WindowID.MessagePopup) != null))
			{
				Lock(true, true, false);
				m_GoToNextWindow = false;
				base.OnBackButtonPressed(i_ControllerID);
			}
			break;
		}
	}

	/// <summary>
	/// Slots resume before the base handler runs, so they respond as soon as the window is live.
	/// </summary>
	protected override void OnFadeInDone()
	{
		for (int i = 0; i < m_PlayerJoins.Length; i++)
		{
			m_PlayerJoins[i].ResumeUpdate();
		}
		base.OnFadeInDone();
	}

	protected override void OnFadeOutStart()
	{
		for (int i = 0; i < m_PlayerJoins.Length; i++)
		{
			m_PlayerJoins[i].StopUpdate();
		}
		base.OnFadeOutStart();
	}

	/// <summary>
	/// Ignored mid-transition so it cannot undo the slot state set by the fade handlers.
	/// </summary>
	public override void SetActive(bool i_Active)
	{
		if (m_IsInTransition)
		{
			return;
		}
		for (int i = 0; i < m_PlayerJoins.Length; i++)
		{
			if (i_Active)
			{
				m_PlayerJoins[i].ResumeUpdate();
			}
			else
			{
				m_PlayerJoins[i].StopUpdate();
			}
		}
	}

	protected override void OnFadeOutDone()
	{
		// Forward routes by mode with the last accepting controller; backward goes to
		// OnlineManager in online selection and to the main menu otherwise.
		if (m_GoToNextWindow)
		{
			switch (m_WindowType)
			{
			case WindowType.CharacterSelection_Local:
				Singleton<GameManager>.Instance.OnCharacterSelectionStartButton(m_LastAcceptControllerID);
				break;
			case WindowType.CharacterSelection_Online:
				Singleton<OnlineManager>.Instance.OnCharacterSelectionFadeDone();
				break;
			case WindowType.OnlineLocalPlayers:
				Singleton<OnlineManager>.Instance.OnOnlineLocalStartPressed(m_LastAcceptControllerID);
				break;
			}
		}
		else if (m_WindowType == WindowType.CharacterSelection_Online)
		{
			Singleton<OnlineManager>.Instance.OnCharacterSelectionBackButton(m_LastBackControllerID, m_IsIntentionallyLeaving);
		}
		else
		{
			Singleton<GameManager>.Instance.SetMainMenu();
		}
		// The master copies each online slot's set and color into its menu player spawn data so
		// the choice carries over; objects this client owns are despawned.
		if (OnlineManager.IsConnected && m_PlayerJoinOnlines != null)
		{
			for (int i = 0; i < m_PlayerJoinOnlines.Length; i++)
			{
				if (!(m_PlayerJoinOnlines[i] != null))
				{
					continue;
				}
				if (OnlineManager.IsMaster)
				{
					MenuPlayerInfo menuInfoByID = PlayerManager.GetMenuInfoByID(m_PlayerJoinOnlines[i].PlayerID, true, false);
					if (menuInfoByID != null)
					{
						menuInfoByID.m_SpawnData.m_SetID = m_PlayerJoinOnlines[i].SetID;
						menuInfoByID.m_SpawnData.m_AlternateColorID = m_PlayerJoinOnlines[i].AlternateColorID;
					}
				}
				if (m_PlayerJoinOnlines[i].IsMine)
				{
					JALVIBEX.Spawner.Destroy(m_PlayerJoinOnlines[i].gameObject, -1f, true);
				}
			}
			m_PlayerJoinOnlines = null;
		}
		// Unloads the shared static material data loaded in Awake.
		UIData.Unload(m_OutlineMaterialsUIData);
		base.OnFadeOutDone();
	}

	protected virtual void OnAddPlayer(int i_ControllerID, bool i_ForceState = false, int i_ForcedIndex = -1, SpawnData i_SpawnData = default(SpawnData), int i_OnlineID = -1)
	{
		switch (m_WindowType)
		{
		case WindowType.OnlineLocalPlayers:
		{
			// A forced index is used as given; otherwise OnlineManager allocates one, and -1 means
			// none was given, so nothing is added.
			int playerIndex = ((i_ForcedIndex == -1) ? OnlineManager.AddLocalPlayerInfo(i_ControllerID) : i_ForcedIndex);
			if (playerIndex != -1)
			{
				m_PlayerJoins[playerIndex].AddOnlineLocalPlayer(playerIndex, i_ControllerID, i_ForceState);
			}
			break;
		}
		case WindowType.CharacterSelection_Local:
		{
			// An unforced join by a controller already among menu players is ignored.
			if (PlayerManager.MenuPlayerContains(i_ControllerID) && i_ForcedIndex == -1)
			{
				break;
			}
			int playerIndex = ((i_ForcedIndex != -1) ? i_ForcedIndex : CharacterSelector.GetNextAvailableIndex(force: false));
			// A slot whose selection input is locked takes no player, and the counter stays
			// unchanged.
			if (!m_PlayerJoins[playerIndex].IsSelectionInputLocked)
			{
				if (i_ForcedIndex == -1)
				{
					CharacterSelector.SetAvailableIndex(playerIndex);
					PlayerManager.AddPlayerReady(playerIndex, i_ControllerID, default(SpawnData), TeamID.NONE);
				}
				m_PlayerJoins[playerIndex].AddPlayer(playerIndex, i_ControllerID, i_ForceState, i_SpawnData);
				// A newcomer is not ready, so start is disabled; with two ready players a third
				// join gives added 3, ready 2.
				m_PlayerAdded++;
				OnPlayerCanPressStart(i_CanPress: false);
				m_PressToStart.SetActive(value: false);
			}
			break;
		}
		case WindowType.CharacterSelection_Online:
			OnPlayerCanPressStart(i_CanPress: false);
			m_PressToStart.SetActive(value: false);
			break;
		}
	}

	protected virtual void OnRemovePlayer(int i_PlayerID, SpawnData i_SpawnData)
	{
		switch (m_WindowType)
		{
		case WindowType.CharacterSelection_Local:
			// Counters change only when PlayerManager actually removed the player; ResetIndexAt
			// then frees the index.
			if (!PlayerManager.RemovePlayerReady(i_PlayerID))
			{
				break;
			}
			m_PlayerAdded--;
			CharacterSelector.ResetIndexAt(i_PlayerID, i_SpawnData);
			if (m_PlayerAdded > 0)
			{
				OnPlayerCanPressStart(AreAllPlayersReady);
			}
			break;
		case WindowType.OnlineLocalPlayers:
			OnlineManager.RemoveLocalPlayerInfo(i_PlayerID);
			break;
		case WindowType.CharacterSelection_Online:
			break;
		}
	}

	protected virtual void OnPlayerReady(int i_PlayerID, SpawnData i_SpawnData, bool i_Ready)
	{
		switch (m_WindowType)
		{
		case WindowType.CharacterSelection_Local:
			Singleton<PlayerManager>.Instance.SetPlayerReadyData(i_PlayerID, i_SpawnData);
			// Example: with three added, ready going from 2 to 3 makes the counts equal, which
			// allows start and begins the one-second countdown.
			m_PlayerReady = (i_Ready ? (m_PlayerReady + 1) : (m_PlayerReady - 1));
			OnPlayerCanPressStart(AreAllPlayersReady);
			break;
		case WindowType.CharacterSelection_Online:
		case WindowType.OnlineLocalPlayers:
			break;
		}
	}

	protected virtual void OnPlayerStart(int i_ControllerID)
	{
		// Only the main controller can start; in connected online selection only the master can.
		if ((m_WindowType != WindowType.CharacterSelection_Online || !OnlineManager.IsConnected || OnlineManager.IsMaster) && m_MainControllerID == i_ControllerID && m_CanPressToStart)
		{
			ShowConfirmation();
		}
	}

	/// <summary>
	/// A pending countdown is stopped first so the popup is opened once. Input and slots stay off
	/// until OnConfirmationFadeOutDone turns them back on.
	/// </summary>
	private void ShowConfirmation()
	{
		if (m_ConfirmationCoroutine != null)
		{
			StopCoroutine(m_ConfirmationCoroutine);
			m_ConfirmationCoroutine = null;
		}
		Singleton<WindowManager>.Instance.AddWindow(WindowID.SelectSidesConfirmationPopup);
		SelectSidesConfirmationWindow confirmationWindow = (SelectSidesConfirmationWindow)Singleton<WindowManager>.Instance.GetWindow(WindowID.SelectSidesConfirmationPopup);
		confirmationWindow.Setup(m_MainControllerID);
		confirmationWindow.m_OnClickYes += OnConfirmationClickYes;
		confirmationWindow.m_OnFadeOutDone += OnConfirmationFadeOutDone;
		Lock(true, true, false);
		for (int i = 0; i < m_PlayerJoins.Length; i++)
		{
			m_PlayerJoins[i].enabled = false;
		}
		if (!OnlineManager.IsConnected || m_PlayerJoinOnlines == null || !OnlineManager.IsMaster)
		{
			return;
		}
		// The online master writes each online slot's character and color into the room arrays at
		// that slot's player ID and sends them with SetupRoom.
		byte[] roomCharacterIDs = OnlineManager.RoomCharacterIDs;
		byte[] roomColorIDs = OnlineManager.RoomColorIDs;
		for (int j = 0; j < m_PlayerJoinOnlines.Length; j++)
		{
			int playerID = m_PlayerJoinOnlines[j].PlayerID;
			roomCharacterIDs[playerID] = (byte)m_PlayerJoinOnlines[j].CharacterID;
			roomColorIDs[playerID] = (byte)m_PlayerJoinOnlines[j].ColorScheme;
		}
		OnlineManager.SetupRoom(roomCharacterIDs, roomColorIDs);
	}

	/// <summary>
	/// Uses the base back handler directly, skipping the checks in this class's override, and marks
	/// the exit as intended.
	/// </summary>
	private void OnConfirmationClientClickYes()
	{
		Singleton<WindowManager>.Instance.CloseWindow(WindowID.SelectSidesConfirmationPopup);
		m_IsIntentionallyLeaving = true;
		m_GoToNextWindow = false;
		base.OnBackButtonPressed(m_MainControllerID);
	}

	private void OnConfirmationClickYes()
	{
		WwiseManager.Play(SoundID.ui_menu_navigation_forward);
		m_GoToNextWindow = true;
		BaseWindow window = Singleton<WindowManager>.Instance.GetWindow(WindowID.SelectSidesConfirmationPopup);
		if (window != null)
		{
			window.Close();
		}
		// On the master in team mode the window stays open after notifying OnlineManager;
		// otherwise Close leads to OnFadeOutDone, which goes forward.
		if (OnlineManager.IsMaster)
		{
			Singleton<OnlineManager>.Instance.OnCharacterSelectionStart();
			if (Singleton<GameModeManager>.Instance.IsTeamMode)
			{
				return;
			}
		}
		Close();
	}

	/// <summary>
	/// Tied to the popup's fade-out, so it unlocks the window after yes and no alike.
	/// </summary>
	private void OnConfirmationFadeOutDone()
	{
		Lock(false, false, false);
		for (int i = 0; i < m_PlayerJoins.Length; i++)
		{
			m_PlayerJoins[i].enabled = true;
		}
	}

	private void OnPlayerCanPressStart(bool i_CanPress)
	{
		m_CanPressToStart = i_CanPress;
		// Every call cancels a pending countdown, so a player unreadying during the second stops
		// the popup.
		if (m_ConfirmationCoroutine != null)
		{
			StopCoroutine(m_ConfirmationCoroutine);
			m_ConfirmationCoroutine = null;
		}
		if (!m_CanPressToStart)
		{
			return;
		}
		if (m_ComingBackFromNextScreen)
		{
			m_ComingBackFromNextScreen = false;
		}
		else if (m_WindowType != WindowType.OnlineLocalPlayers && OnlineManager.IsModifiable)
		{
			m_ConfirmationCoroutine = StartCoroutine(ShowConfirmationDelayed());
		}
	}

	/// <summary>
	/// Waits one second, then opens the confirmation popup and clears the handle.
	/// </summary>
	private IEnumerator ShowConfirmationDelayed()
	{
		yield return new WaitForSeconds(1f);
		ShowConfirmation();
		m_ConfirmationCoroutine = null;
	}

	public PlayerJoin GetPlayerJoinByPlayerID(int i_PlayerID)
	{
		for (int i = 0; i < m_PlayerJoins.Length; i++)
		{
			if (m_PlayerJoins[i].PlayerID == i_PlayerID)
			{
				return m_PlayerJoins[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Matches by controller; while connected only locally owned slots count, so a remote slot with
	/// the same controller number is not matched.
	/// </summary>
	private PlayerJoin GetPlayerJoinByID(int i_ControllerID)
	{
		for (int i = 0; i < m_PlayerJoins.Length; i++)
		{
			if (!OnlineManager.IsConnected || m_PlayerJoins[i].IsMineOnline)
			{
				if (m_PlayerJoins[i].ControllerID == i_ControllerID)
				{
					return m_PlayerJoins[i];
				}
			}
		}
		return null;
	}

	/// <summary>
	/// The popup is removed without destroying it before the base auto-close runs.
	/// </summary>
	protected override void AutoClose()
	{
		Singleton<WindowManager>.Instance.RemoveWindow(WindowID.SelectSidesConfirmationPopup, i_DestroyWindow: false);
		base.AutoClose();
	}

	public void UpdatePlayerJoinsOnline()
	{
		m_PlayerJoinOnlines = Object.FindObjectsOfType<PlayerJoin_Online>();
	}

	public PlayerJoin_Online GetPlayerJoinOnline(int i_PlayerID)
	{
		if (m_PlayerJoinOnlines == null || m_PlayerJoinOnlines.Length == 0)
		{
			m_PlayerJoinOnlines = Object.FindObjectsOfType<PlayerJoin_Online>();
		}
		for (int i = 0; i < m_PlayerJoinOnlines.Length; i++)
		{
			if (m_PlayerJoinOnlines[i].PlayerID == i_PlayerID)
			{
				return m_PlayerJoinOnlines[i];
			}
		}
		return null;
	}

	public void GoToNext()
	{
		m_GoToNextWindow = true;
	}

	/// <summary>
	/// Start is allowed only if every online slot is ready; an empty cache allows it.
	/// </summary>
	public void UpdateOnlineReadyPlayers()
	{
		if (m_PlayerJoinOnlines == null || m_PlayerJoinOnlines.Length == 0)
		{
			m_PlayerJoinOnlines = Object.FindObjectsOfType<PlayerJoin_Online>();
		}
		bool i_CanPress = true;
		for (int i = 0; i < m_PlayerJoinOnlines.Length; i++)
		{
			if (!m_PlayerJoinOnlines[i].IsReady)
			{
				i_CanPress = false;
				break;
			}
		}
		OnPlayerCanPressStart(i_CanPress);
	}

	/// <summary>
	/// Both arrays are read for all eight slots; byte.MaxValue marks an empty slot and becomes -1.
	/// </summary>
	public void UpdateAll(byte[] i_CharacterIDs, byte[] i_SkinIDs, bool i_SkipIntro = false)
	{
		for (int i = 0; i < m_PlayerJoins.Length; i++)
		{
			int characterIndex = i_CharacterIDs[i];
			if (i_CharacterIDs[i] == byte.MaxValue)
			{
				characterIndex = -1;
			}
			m_PlayerJoins[i].ForceCharacter(characterIndex, i_SkinIDs[i], false, i_SkipIntro);
		}
	}

	/// <summary>
	/// Room arrays are cloned before use. Each non-255 entry is a slot index: i_PlayerIDs of {2,
	/// 255} sets only slot 2, using room character and color at 2 and i_ControllerIDs[0].
	/// </summary>
	public void SetPlayerJoinsOnline(int i_OnlineID, byte[] i_PlayerIDs, byte[] i_ControllerIDs)
	{
		byte[] characterIDs = (byte[])OnlineManager.RoomCharacterIDs.Clone();
		byte[] colorIDs = (byte[])OnlineManager.RoomColorIDs.Clone();
		if (i_PlayerIDs == null)
		{
			return;
		}
		for (int i = 0; i < i_PlayerIDs.Length; i++)
		{
			if (i_PlayerIDs[i] != byte.MaxValue)
			{
				int playerIndex = i_PlayerIDs[i];
				m_PlayerJoins[playerIndex].SetOnlineSelection(i_OnlineID, characterIDs[playerIndex], colorIDs[playerIndex], i_ControllerIDs[i]);
			}
		}
	}

	/// <summary>
	/// Only slots not ignored, not customizing and not ready whose color is locked are moved; each
	/// goes to the next free color upward, and its owner is asked to switch only when one was
	/// found.
	/// </summary>
	public void OnlineProcessColorLock(List<int> i_IgnoreIDs, byte[] i_LockedColors)
	{
		if (m_PlayerJoinOnlines == null || m_PlayerJoinOnlines.Length == 0)
		{
			m_PlayerJoinOnlines = Object.FindObjectsOfType<PlayerJoin_Online>();
		}
		byte[] lockedColors = i_LockedColors;
		for (int i = 0; i < m_PlayerJoinOnlines.Length; i++)
		{
			if (i_IgnoreIDs != null && i_IgnoreIDs.Contains(m_PlayerJoinOnlines[i].PlayerID))
			{
				continue;
			}
			int colorScheme = m_PlayerJoinOnlines[i].ColorScheme;
			if (!m_PlayerJoinOnlines[i].IsCustomizing && !m_PlayerJoinOnlines[i].IsReady && IsColorLocked(colorScheme, lockedColors))
			{
				bool i_Success;
				int nextAvailableColor = GetNextAvailableColor(out i_Success, colorScheme, i_Next: true, lockedColors);
				if (i_Success)
				{
					m_PlayerJoinOnlines[i].SendColorChangeToOwner(nextAvailableColor, false);
				}
			}
		}
	}

	private bool IsColorLocked(int i_ColorID, byte[] i_LockedColors)
	{
		for (int i = 0; i < i_LockedColors.Length; i++)
		{
			if (i_LockedColors[i] == i_ColorID)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Steps the color by one up or down, wrapped within 0 to 7, until it is not in the locked
	/// list, which defaults to the room's. Example: color 3 with 3 and 4 locked, going up, returns
	/// 5. i_Success turns false once the try counter drops below zero.
	/// </summary>
	public int GetNextAvailableColor(out bool i_Success, int i_ColorID, bool i_Next = true, byte[] i_ColorsLocked = null)
	{
		i_Success = true;
		byte[] lockedColors = ((i_ColorsLocked != null) ? i_ColorsLocked : OnlineManager.RoomColorsLocked);
		bool keepSearching = true;
		int remainingTries = 8;
		while (keepSearching)
		{
			bool colorFree = true;
			for (int i = 0; i < lockedColors.Length; i++)
			{
				if (lockedColors[i] == i_ColorID)
				{
					colorFree = false;
					break;
				}
			}
			if (colorFree)
			{
				break;
			}
			i_ColorID += (i_Next ? 1 : (-1));
			i_ColorID = i_ColorID.Wrap(0, 7);
			if (remainingTries < 0)
			{
				i_Success = false;
				break;
			}
			remainingTries--;
		}
		return i_ColorID;
	}
}
