/*
 * Runs the online join menu as a three-page navigation window: main options, a lobby listing
 * rooms, and room-creation settings. IncrementPage and DecrementPage move between pages, toggle
 * animator bools and restore each page's last selection. RefreshRooms rebuilds the room elements
 * from OnlineManager.RoomsList and sizes the scroll knob. While m_LockNavigation is set on the
 * lobby page, Update reads the vertical axis itself through CustomAxisCheck and scrolls the
 * container until the selected element fits inside the list's world bounds. Joining or creating a
 * public room closes the window, and OnFadeOutDone then connects using m_JoinRandomRoom, or
 * returns to the lobby when backing out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using JALVIBEX.Input;
using System;

public class OnlineJoinWindow : BaseNavigationWindow
{
	private enum Page { MainOptions, RoomsLobby, CreateRoom }

	private const int MAX_SCROLL_ELEMENTS_ON_SCREEN = 9;
	private const float MIN_KNOB_SIZE = 60;
	private const int MAX_ROOMS_DISPLAYED = 100;
	/// <summary>
	/// Delay passed to SetSelectedGameObject so selection is applied after the page animation has
	/// started.
	/// </summary>
	private const float DELAY_INIT_SELECT = 0.225f;
	/// <summary>
	/// Holding the axis selects one step at once, again after 0.5 s, then every 0.05 s while still
	/// held.
	/// </summary>
	private const float UPDATE_INPUT_DELAY = 0.5f;
	private const float SCROLL_UPDATE_INPUT = 0.05f;
	/// <summary>
	/// Container units per second that the room list slides while the selected element is outside
	/// the visible area.
	/// </summary>
	private const float SCROLL_SPEED = 2500;
	private const string DISCORD_LINK = "https://community.example/invite";
	private readonly int ROOMS_LOBBY_HASH = Animator.StringToHash("RoomsLobby");
	private readonly int CREATE_ROOM_HASH = Animator.StringToHash("CreateRoom");

	[Header("OnlineJoin Window")]
	[SerializeField] private Animator m_OptionsAnimator;
	[SerializeField] private GameObject m_CreateRoomFirstSelected;
	[SerializeField] private GameObject m_RoomsLobbyFirstSelected;
	[Header("Rooms")]
	[SerializeField] private RectTransform m_RoomsContainer;
	[SerializeField] private GameObject m_RoomElementPrefab;
	[Header("Scroll List")]
	[SerializeField] private RectTransform m_ScrollKnob;
	[SerializeField] private RectTransform m_ScrollBackground;
	[Header("Discord")]
	[SerializeField] private GameObject m_DiscordGO;
	[Header("Localization")]
	[SerializeField] private TextMeshProUGUI m_TitleLabel;
	[SerializeField] private MultiText m_JoinRandomLabels;
	[SerializeField] private MultiText m_FindRoomLabels;
	[SerializeField] private MultiText m_CreateRoomLabels;
	[SerializeField] private MultiText m_CreatePublicRoomLabels;
	[SerializeField] private MultiText m_CreatePrivateRoomLabels;
	[SerializeField] private TextMeshProUGUI m_PasswordProtectedLabel;
	[SerializeField] private TextMeshProUGUI m_SortByLabel;
	[SerializeField] private MultiText m_SortByNameLabels;
	[SerializeField] private MultiText m_SortByMostRecentLabels;
	[SerializeField] private MultiText m_RefreshLabels;
	[SerializeField] private TextMeshProUGUI m_VersionLabel;
	[SerializeField] private TextMeshProUGUI m_RegionLabel;
	[SerializeField] private TextMeshProUGUI m_TotalPlayersLabel;

	private float m_InputDelay = UPDATE_INPUT_DELAY;
	/// <summary>
	/// Upper clamp for the container's anchored y while scrolling. RefreshRooms resets it to 1, and
	/// Update recomputes it from the last element while it is positive.
	/// </summary>
	private float m_LowestScrollY = 1;
	private bool m_JoinRandomRoom;
	/// <summary>
	/// Page that IncrementPage opens; it is set just before IncrementPage is called.
	/// </summary>
	private int m_Selection;
	/// <summary>
	/// Index into m_RoomElements. Re-entering the list from the buttons returns to this room.
	/// </summary>
	private int m_SelectedRoom;
	/// <summary>
	/// Makes the first Select fire only once per press, until the axis returns inside the dead
	/// zone.
	/// </summary>
	private bool m_AxisIsHeld;
	/// <summary>
	/// False during the initial hold delay, true once the fast repeat phase has begun.
	/// </summary>
	private bool m_UpdateScrollInput;

	/// <summary>
	/// Filled by GetWorldCorners in Unity's order: bottom-left, top-left, top-right, bottom-right.
	/// Index 0 therefore gives the bottom y and index 1 the top y.
	/// </summary>
	private Vector3[] m_ScrollListCorners = new Vector3[4];
	private Vector3[] m_ElementCorners = new Vector3[4];

	private List<OnlineRoomElement> m_RoomElements = new List<OnlineRoomElement>();
	private RectTransform m_ScrollListParent;
	/// <summary>
	/// Rect of the selected room element, compared against the list bounds to decide scrolling.
	/// </summary>
	private RectTransform m_ElementRT;
	private Vector2 m_InitialScrollPosition;


	protected override bool NavigateWithMasterOnly => false;
	protected override int NbOfPages => 3;
	public bool CanJoinRoom { get { return !m_IsInTransition && !IsInPageTransition && !m_LockInput; } }
	private float ScrollListBottomY => m_ScrollListCorners[0].y;
	private float ScrollListTopY => m_ScrollListCorners[1].y;
	private float ElementBottomY => m_ElementCorners[0].y;
	private float ElementTopY => m_ElementCorners[1].y;
	/// <summary>
	/// Negative when the element's top rises above the list's top. For example, a list top of 3.0
	/// and an element top of 3.2 give -20, so the list scrolls.
	/// </summary>
	private float TopDiff => (ScrollListTopY - ElementTopY) * 100;
	private float BottomDiff => (ElementBottomY - ScrollListBottomY) * 100;

	/// <summary>
	/// Localizes every label once. The region and online-player texts are formatted strings, and
	/// the player count is formatted again on each RefreshRooms.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		LocalizationManager.Localize(m_TitleLabel, LocID.Title_OnlineJoin);
		m_JoinRandomLabels.Localize(LocID.Button_JoinRandomRoom);
		m_CreateRoomLabels.Localize(LocID.Button_CreateRoom);
		m_FindRoomLabels.Localize(LocID.Online_FindRoom);
		m_CreatePublicRoomLabels.Localize(LocID.Online_CreatePublicRoom);
		m_CreatePrivateRoomLabels.Localize(LocID.Online_CreatePrivateRoom);
		LocalizationManager.Localize(m_PasswordProtectedLabel, LocID.Online_PasswordProtected);
		LocalizationManager.Localize(m_SortByLabel, LocID.Online_SortBy);
		m_SortByNameLabels.Localize(LocID.Online_SortByName);
		m_SortByMostRecentLabels.Localize(LocID.Online_SortByMostRecent);
		m_RefreshLabels.Localize(LocID.Online_Refresh);
		LocalizationManager.LocalizeCustom(m_VersionLabel, "v" + Photon.Pun.PhotonNetwork.PhotonServerSettings.AppSettings.AppVersion);

		string regionString = LocalizationManager.GetString(LocID.Online_Region_Title, GeneralOptionsManager.GetRegionLoc());
		LocalizationManager.LocalizeCustom(m_RegionLabel, regionString);

		string onlinePlayers = LocalizationManager.GetString(LocID.Online_Region_OnlinePlayers, OnlineManager.TotalPlayersConnectedToMaster.ToString());
		LocalizationManager.LocalizeCustom(m_TotalPlayersLabel, onlinePlayers);
	}

	protected override void Update()
	{
		base.Update();

		if (m_LockNavigation && m_IsActiveWindow && !MessageWindow.IsDisplayed)
		{
			// During window or page transitions, the hold timers are reset so a held stick does
			// not carry a repeat into the new page.
			if (m_IsInTransition || IsInPageTransition)
			{
				m_InputDelay = UPDATE_INPUT_DELAY;
				m_UpdateScrollInput = false;
				return;
			}

			if (m_RoomElements.Count == 0 || m_CurrentPage != (int)Page.RoomsLobby)
				return;

			if (m_LowestScrollY > 0)
			{
				// Scroll limit from the last element. For example, y -1000, height 80 and a parent
				// height of 600 give |-1000 - 40 + 600| = 440.
				var lastElement = m_RoomElements[m_RoomElements.Count - 1].GetComponent<RectTransform>();
				m_LowestScrollY = Mathf.Abs(lastElement.anchoredPosition.y - lastElement.sizeDelta.y * 0.5f + m_ScrollListParent.sizeDelta.y);
			}

			float axisY = InputHelper.GetAxisY(m_MainControllerID);
			if (axisY > InputHelper.DEAD_ZONE_VALUE)
				CustomAxisCheck(InputDirection.Up);
			else if (axisY < -InputHelper.DEAD_ZONE_VALUE)
				CustomAxisCheck(InputDirection.Down);
			else
			{
				m_InputDelay = UPDATE_INPUT_DELAY;
				m_UpdateScrollInput = false;
				m_AxisIsHeld = false;
			}

			// Corners are re-read every frame because the container moves while scrolling.
			m_ScrollListParent.GetWorldCorners(m_ScrollListCorners);
			if (m_ElementRT != null)
			{
				m_ElementRT.GetWorldCorners(m_ElementCorners);
			}

			float topDiff = TopDiff;
			float botDiff = BottomDiff;

			// An element above the top moves the container down, and one below the bottom moves it
			// up. Both are clamped between the initial position and m_LowestScrollY, and this
			// repeats each frame until the element is in view.
			if (topDiff < 0)
			{
				Vector2 a = m_RoomsContainer.anchoredPosition;
				a.y -= SCROLL_SPEED * Time.deltaTime;
				a.y = Mathf.Clamp(a.y, m_InitialScrollPosition.y, m_LowestScrollY);
				m_RoomsContainer.anchoredPosition = a;
			}
			else if (botDiff < 0)
			{
				Vector2 a = m_RoomsContainer.anchoredPosition;
				a.y += SCROLL_SPEED * Time.deltaTime;
				a.y = Mathf.Clamp(a.y, m_InitialScrollPosition.y, m_LowestScrollY);
				m_RoomsContainer.anchoredPosition = a;
			}
		}
	}

	/// <summary>
	/// On reactivation with navigation locked and nothing selected, the list is rebuilt and the
	/// first room is auto-selected.
	/// </summary>
	public override void SetActive(bool i_Active)
	{
		base.SetActive(i_Active);
		if (i_Active && m_LockNavigation && CurrentSelectable == null)
		{
			RefreshRooms(true);
		}
	}

	public void JoinRandomRoom()
	{
		// Read by OnFadeOutDone to choose the kind of Connect call.
		m_JoinRandomRoom = true;
		Close();
		Lock(true, true);
	}

	public void FindRoom()
	{
		if (!m_IsInTransition && !IsInPageTransition)
		{
			m_Selection = (int)Page.RoomsLobby;
			IncrementPage();
		}
	}

	/// <summary>
	/// Ignored during window or page transitions, like the other page buttons.
	/// </summary>
	public void DiscordLink()
	{
		if (!m_IsInTransition && !IsInPageTransition)
		{
			SteamManager.GoToDiscordLink();
		}
	}

	public void GoToCreateRoomSettings()
	{
		if (!m_IsInTransition && !IsInPageTransition)
		{
			m_Selection = (int)Page.CreateRoom;
			IncrementPage();
		}
	}

	/// <summary>
	/// A private room is delegated to OnlineManager without closing. A public room closes the
	/// window, and OnFadeOutDone then calls Connect(false).
	/// </summary>
	public void CreateRoom(bool i_IsPrivate)
	{
		m_JoinRandomRoom = false;
		if (i_IsPrivate)
		{
			OnlineManager.CreatePrivateRoom();
		}
		else
		{
			Close();
			Lock(true, true);
		}
	}

	/// <summary>
	/// Caches the list's parent rect and the container's starting position. RefreshRooms and Update
	/// use both, so Setup must run before them.
	/// </summary>
	public override void Setup(int i_ControllerID)
	{
		base.Setup(i_ControllerID);

		m_ScrollListParent = m_RoomsContainer.parent.GetComponent<RectTransform>();
		m_InitialScrollPosition = m_RoomsContainer.anchoredPosition;
		UnselectAllButtons(m_FirstSelected);
		SetSelectedGameObject(m_FirstSelected, 0.25f);

		m_DiscordGO.SetActive(true);
	}

	protected override void OnAxisDown(InputDirection i_Direction, int i_ControllerID)
	{
		if (m_IsInTransition || IsInPageTransition)
			return;

		// Pressing Right while a room element is selected leaves the list: navigation is unlocked
		// and the room's highlight is cleared before the base class moves selection.
		if (m_LockNavigation && m_MainControllerID == i_ControllerID &&
			!MessageWindow.IsDisplayed && m_CurrentPage == (int)Page.RoomsLobby &&
			i_Direction == InputDirection.Right)
		{
			var currentSelectable = CurrentSelectable;
			// A selectable counts as a room element when its parent's name matches the container's
			// name.
			if (currentSelectable != null && currentSelectable.transform.parent.name.Equals(m_RoomsContainer.name))
			{
				Lock(false, false);
				m_RoomElements[m_SelectedRoom].Select(false);
			}
		}

		if (m_IsActiveWindow)
			base.OnAxisDown(i_Direction, i_ControllerID);
	}

	protected override void Select(int i_ControllerID, InputDirection i_Direction)
	{
		if (m_IsInTransition || IsInPageTransition)
			return;

		// Left from a button jumps back into the list at the remembered room, locks navigation and
		// repositions the knob.
		if (i_Direction == InputDirection.Left)
		{
			Selectable currentSelectable = CurrentSelectable;
			if (currentSelectable != null && !currentSelectable.transform.parent.name.Equals(m_RoomsContainer.name) && m_RoomElements.Count > 0)
			{
				Lock(true, false);
				PlayNavigateSound();
				SetSelectedGameObject(m_RoomElements[m_SelectedRoom].gameObject);
				m_ElementRT = m_RoomElements[m_SelectedRoom].RT;
				UpdateKnob();
				return;
			}
		}
		else if (i_Direction == InputDirection.Up || i_Direction == InputDirection.Down)
		{
			Selectable currentSelectable = CurrentSelectable;
			if (currentSelectable != null && currentSelectable.transform.parent.name.Equals(m_RoomsContainer.name))
			{
				int previousSelectedRoom = m_SelectedRoom;
				// Up decreases the index and Down increases it, clamped to the list. For example,
				// with 3 rooms at index 2, Down gives 3, which clamps to 2, so nothing changes.
				m_SelectedRoom += i_Direction == InputDirection.Up ? -1 : 1;
				m_SelectedRoom = Mathf.Clamp(m_SelectedRoom, 0, m_RoomElements.Count - 1);
				if (previousSelectedRoom != m_SelectedRoom)
				{
					m_RoomElements[previousSelectedRoom].Select(false);
					PlayNavigateSound();
					SetSelectedGameObject(m_RoomElements[m_SelectedRoom].gameObject);
					m_ElementRT = m_RoomElements[m_SelectedRoom].RT;
					UpdateKnob();
				}
				// Returning even when the index did not change keeps base navigation from leaving
				// the list at its ends.
				return;
			}
		}

		base.Select(i_ControllerID, i_Direction);
	}

	protected override void IncrementPage()
	{
		// Stores the current selectable as page 0's, so DecrementPage can restore it. This needs a
		// non-null CurrentSelectable.
		SetGOAtPage(0, CurrentSelectable.gameObject);

		base.IncrementPage();
		if (m_Selection == (int)Page.RoomsLobby)
		{
			m_OptionsAnimator.SetBool(ROOMS_LOBBY_HASH, true);

			// The room list is refreshed after a 0.2 s wait, through DelayRefresh.
			StartCoroutine(DelayRefresh());
		}
		else if (m_Selection == (int)Page.CreateRoom)
		{
			m_OptionsAnimator.SetBool(CREATE_ROOM_HASH, true);
			SetSelectedGameObject(m_CreateRoomFirstSelected, DELAY_INIT_SELECT);
		}
	}

	private IEnumerator DelayRefresh()
	{
		yield return new WaitForSeconds(0.2f);

		RefreshRooms(true);
	}

	protected override void DecrementPage()
	{
		base.DecrementPage();

		// Both bools are cleared because either sub-page returns straight to the main options.
		m_OptionsAnimator.SetBool(ROOMS_LOBBY_HASH, false);
		m_OptionsAnimator.SetBool(CREATE_ROOM_HASH, false);

		SetSelectedGameObject(m_LastSelectedGOPerPages[m_CurrentPage], DELAY_INIT_SELECT);
		Lock(false, false, true);
	}

	protected override void OnBackButtonPressed(int i_ControllerID, bool i_PlaySound = true)
	{
		// On a sub-page, Back steps back one page instead of closing the window.
		if (m_CurrentPage != (int)Page.MainOptions)
		{
			if (!m_IsInTransition && !IsInPageTransition)
			{
				DecrementPage();
			}
		}
		else
			base.OnBackButtonPressed(i_ControllerID, i_PlaySound);
	}

	protected override void OnFadeOutDone()
	{
		if (IsBacking)
			Singleton<OnlineManager>.Instance.OnLobbyBackButton(m_LastBackControllerID);
		else
			Singleton<OnlineManager>.Instance.Connect(m_JoinRandomRoom);

		base.OnFadeOutDone();
	}

	/// <summary>
	/// Resets the selection, scroll position and scroll limit, destroys the old elements, builds
	/// new ones, then optionally auto-selects and resizes the knob.
	/// </summary>
	public void RefreshRooms(bool i_AutoSelectRoom)
	{
		m_SelectedRoom = 0;
		m_RoomsContainer.anchoredPosition = m_InitialScrollPosition;
		m_LowestScrollY = 1;

		// Destroy is deferred until the end of the frame, so m_RoomElements is cleared explicitly
		// to drop the stale references.
		for (int i = m_RoomsContainer.childCount - 1; i >= 0; --i)
		{
			Destroy(m_RoomsContainer.GetChild(i).gameObject);
		}
		m_RoomElements.Clear();

		GameObject firstRoomElement = null;

		//ROOMS
		List<Photon.Realtime.RoomInfo> roomsList = OnlineManager.RoomsList;
		// At most 100 rooms are shown. Entries marked RemovedFromList are skipped, so fewer
		// elements can result.
		int roomsInLobby = Mathf.Min(roomsList.Count, MAX_ROOMS_DISPLAYED);
		for (int i = 0; i < roomsInLobby; ++i)
		{
			if (!roomsList[i].RemovedFromList)
			{
				GameObject element = Instantiate(m_RoomElementPrefab, m_RoomsContainer);
				// The custom properties are cast directly, so each listed room is expected to
				// carry these three keys with these types.
				string colour = (string)roomsList[i].CustomProperties["hnk"];
				string password = (string)roomsList[i].CustomProperties["pass"];
				int timeOfPlay = (int)roomsList[i].CustomProperties["totp"];

				OnlineRoomElement onlineRoom = element.GetComponent<OnlineRoomElement>();
				onlineRoom.Setup(colour, roomsList[i].Name, timeOfPlay, password, roomsList[i].IsOpen);

				m_RoomElements.Add(onlineRoom);
				if (i == 0)
					firstRoomElement = element;
			}
		}

		if (i_AutoSelectRoom)
		{
			// If a first room element exists, it is locked in and selected. Otherwise the lobby's
			// first button is selected.
			if (firstRoomElement != null)
			{
				Lock(true, false);
				SetGOAtPage((int)Page.RoomsLobby, firstRoomElement);
				SetSelectedGameObject(m_LastSelectedGOPerPages[(int)Page.RoomsLobby], DELAY_INIT_SELECT);
				m_ElementRT = firstRoomElement.GetComponent<RectTransform>();
			}
			else
			{
				Lock(false, false);
				SetGOAtPage((int)Page.RoomsLobby, m_RoomsLobbyFirstSelected);
				SetSelectedGameObject(m_LastSelectedGOPerPages[(int)Page.RoomsLobby], DELAY_INIT_SELECT);
			}
		}
		//SCROLL
		int numberOfElement = m_RoomElements.Count - 1;
		Vector2 knobSize = m_ScrollKnob.sizeDelta;
		knobSize.y = 1 - (numberOfElement - MAX_SCROLL_ELEMENTS_ON_SCREEN) / 100f;
		knobSize.y *= m_ScrollBackground.sizeDelta.y;
		knobSize.y = Mathf.Clamp(knobSize.y, MIN_KNOB_SIZE, m_ScrollBackground.sizeDelta.y);
		m_ScrollKnob.sizeDelta = knobSize;

		UpdateKnob();

		string onlinePlayers = LocalizationManager.GetString(LocID.Online_Region_OnlinePlayers, OnlineManager.TotalPlayersConnectedToMaster.ToString());
		LocalizationManager.LocalizeCustom(m_TotalPlayersLabel, onlinePlayers);
	}

	public void SortByName()
	{
		OnlineManager.SortRoomsByName();
		RefreshRooms(false);
	}

	public void SortByMostRecent()
	{
		OnlineManager.SortRoomsByMostRecent();
		RefreshRooms(false);
	}

	/// <summary>
	/// Knob position follows the selected index, not the container scroll. The ratio is 0 for the
	/// first room and 1 for the last, so index 5 of 11 rooms gives 0.5. Scale receives this
	/// together with the top and bottom limits inside the background.
	/// </summary>
	private void UpdateKnob()
	{
		int numberOfElement = (m_RoomElements.Count - 1);
		float ratio = numberOfElement > 0 ? m_SelectedRoom / (float)numberOfElement : 0f;
		float halfHeight = m_ScrollBackground.sizeDelta.y * 0.5f;
		float halfKnobHeight = m_ScrollKnob.sizeDelta.y * 0.5f;
		float top = halfHeight - halfKnobHeight;
		float bottom = -halfHeight + halfKnobHeight;
		Vector2 knobAnchoredPosition = m_ScrollKnob.anchoredPosition;
		knobAnchoredPosition.y = JALVIBEXUtils.Scale(ratio, 0.0f, 1.0f, top, bottom);
		m_ScrollKnob.anchoredPosition = knobAnchoredPosition;
	}

	/// <summary>
	/// Called each frame while the axis is held. The first frame selects once, m_InputDelay counts
	/// down 0.5 s to switch to repeat mode, and after that Select fires each time the 0.05 s
	/// interval runs out.
	/// </summary>
	private void CustomAxisCheck(InputDirection i_Direction)
	{
		if (m_IsInTransition || IsInPageTransition)
			return;

		if (!m_AxisIsHeld)
		{
			m_AxisIsHeld = true;
			Select(m_MainControllerID, i_Direction);
		}

		if (!m_UpdateScrollInput)
		{
			m_InputDelay -= Time.deltaTime;
			if (m_InputDelay <= 0)
			{
				m_UpdateScrollInput = true;
				m_InputDelay = SCROLL_UPDATE_INPUT;

				// Returning here makes the first repeat come one interval after the switch.
				return;
			}
		}
		else
		{
			m_InputDelay -= Time.deltaTime;
			if (m_InputDelay <= 0)
			{
				m_InputDelay = SCROLL_UPDATE_INPUT;

				Select(m_MainControllerID, i_Direction);
			}
		}
	}
}
