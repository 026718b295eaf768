/*
 * Runs the side-selection screen where each local player or CPU moves their tile left to the blue
 * team, right to the red team, or back to the middle. Offline, team changes are written straight
 * to each MenuPlayerInfo and its TeamSelectionContainer; online, they are sent through
 * OnlineManager, and OnlineUpdate later copies any differing team values back onto the menu infos
 * and tiles. Accepting locks the window, auto-assigns anyone still unassigned offline, and opens a
 * confirmation popup whose Yes starts the game. The players placed by auto-assignment are
 * remembered so they can be put back to no team if this window is shown again.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JALVIBEX;
using JALVIBEX.Input;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <inheritdoc/>
public class TeamSelectionWindow : BaseNavigationWindow
{
	#region Data Members

	[Header("References")]
	[SerializeField]
	private GameObject m_PlayerSelectionPrefab = null;

	[SerializeField]
	private GameObject m_CPUSelectionPrefab = null;

	[SerializeField]
	private RectTransform m_BlueTeamTarget = null;

	[SerializeField]
	private RectTransform m_RedTeamTarget = null;

	[SerializeField]
	private RectTransform m_UnselectedTarget = null;

	[SerializeField]
	private RectTransform m_TeamSelectionGroup = null;

	[Header("References")]
	[SerializeField]
	private TextMeshProUGUI m_TitleLabel = null;

	[SerializeField]
	private TextMeshProUGUI m_BlueTeamLabel = null;

	[SerializeField]
	private TextMeshProUGUI m_RedTeamLabel = null;

	/// <summary>
	/// Players and CPUs placed by AutoTeamSelectionSequence, kept so SetActive can return them to
	/// TeamID.NONE when this window is shown again.
	/// </summary>
	private List<MenuPlayerInfo> m_AutoAssignedTeamPlayers = new List<MenuPlayerInfo>();
	private List<TeamSelectionContainer> m_TeamSelectionContainers = new List<TeamSelectionContainer>();
	/// <summary>
	/// Set once Yes is confirmed offline, so a later SetActive(true) leaves the auto-assigned teams
	/// as they are.
	/// </summary>
	private bool m_IsGameStarting = false;

	/// <summary>
	/// Lets SetActive skip the auto-assignment reset the first time the window is shown.
	/// </summary>
	private bool m_IsInitialActivation = true;

	protected override bool NavigateWithMainOnly { get { return false; } }
	protected override bool NavigateWithMasterOnly { get { return false; } }

	#endregion

	#region Methods

	/// <summary>
	/// Refuses a join that would leave no one outside the team. With 4 players and 2 already on the
	/// team, 4 - 2 = 2 and the join is allowed; with 3 already there, 4 - 3 = 1 and it is refused.
	/// </summary>
	private bool CanAssignTeam(TeamID i_TeamID)
	{
		int currentTeamCount = TeamLevelManager.GetTeamPlayersCount(i_TeamID);

		// Need to have at least one player on the other team.
		if (PlayerManager.TotalPlayers - currentTeamCount <= 1)
		{
			return false;
		}

		return true;
	}

	protected override void Start()
	{
		// Init runs before base.Start so the tiles and reset menu infos exist before the base
		// window starts.
		Init();

		base.Start();
	}

	private void Init()
	{
		LocalizationManager.Localize(m_TitleLabel, LocID.Title_SelectSides);

		LocalizationManager.Localize(m_BlueTeamLabel, LocID.UI_BlueTeam);
		LocalizationManager.Localize(m_RedTeamLabel, LocID.UI_RedTeam);

		// Resetting the menu infos before CreateContainers makes the tiles start from the reset
		// team state.
		PlayerManager.ResetCurrentMenuInfos();

		if (OnlineManager.IsConnected && OnlineManager.IsMaster)
		{
			OnlineManager.ResetTeams();
		}

		CreateContainers();
	}

	/// <summary>
	/// Passes false to both Lock arguments, where OnAccept passes true; it runs when the
	/// confirmation popup finishes fading out.
	/// </summary>
	public void Refresh()
	{
		Lock(false, false);
	}


	public override void SetActive(bool i_Active)
	{
		base.SetActive(i_Active);

		// On a later reactivation, players that auto-assignment placed are sent back to the
		// middle; this is skipped once the game is starting.
		if (i_Active && !m_IsGameStarting)
		{
			if (!m_IsInitialActivation)
			{
				// Will need to reset the players' team if they had auto assigned
				// and the team selection has been called back.
				for (int i = 0; i < m_AutoAssignedTeamPlayers.Count; ++i)
				{
					if (OnlineManager.IsConnected)
					{
						OnlineManager.SetPlayerTeam(m_AutoAssignedTeamPlayers[i].m_PlayerID, TeamID.NONE);
					}
					else
					{
						// Offline reset moves the tile instantly with no sound; assigning NONE
						// skips the capacity check.
						AssignTeam(m_AutoAssignedTeamPlayers[i], TeamID.NONE, false, false);
					}
				}

				m_AutoAssignedTeamPlayers.Clear();
			}
			else
			{
				m_IsInitialActivation = false;
			}
		}
	}

	/// <summary>
	/// Moving toward the middle always works; moving out of the middle needs CanAssignTeam. Online
	/// this check happens here, while offline AssignTeam makes it itself. Input toward an outer
	/// edge does nothing.
	/// </summary>
	protected override void Select(int i_ControllerID, InputDirection i_Direction)
	{
		MenuPlayerInfo playerInfo = PlayerManager.GetMenuPlayerInfoByControllerIndex(i_ControllerID);
		if (playerInfo != null)
		{
			// Each controller acts only on its own player's info, and a controller with no menu
			// player is still passed to the base Select.
			switch (playerInfo.m_TeamID)
			{
				case TeamID.Blue:
					if (i_Direction == InputDirection.Right)
					{
						if (OnlineManager.IsConnected)
						{
							// Online requests go through OnlineManager; the tile changes later
							// when OnlineUpdate sees the new team value.
							OnlineManager.SetPlayerTeam(playerInfo.m_PlayerID, TeamID.NONE);
						}
						else
						{
							AssignTeam(playerInfo, TeamID.NONE, false, true);
						}
					}

					break;

				case TeamID.Red:
					if (i_Direction == InputDirection.Left)
					{
						if (OnlineManager.IsConnected)
						{
							OnlineManager.SetPlayerTeam(playerInfo.m_PlayerID, TeamID.NONE);
						}
						else
						{
							AssignTeam(playerInfo, TeamID.NONE, false, true);
						}
					}

					break;

				case TeamID.NONE:
					if (i_Direction == InputDirection.Left)
					{
						if (OnlineManager.IsConnected)
						{
							if (CanAssignTeam(TeamID.Blue))
							{
								OnlineManager.SetPlayerTeam(playerInfo.m_PlayerID, TeamID.Blue);
							}
						}
						else
						{
							AssignTeam(playerInfo, TeamID.Blue, false, true);
						}

					}
					else if (i_Direction == InputDirection.Right)
					{
						if (OnlineManager.IsConnected)
						{
							if (CanAssignTeam(TeamID.Red))
							{
								OnlineManager.SetPlayerTeam(playerInfo.m_PlayerID, TeamID.Red);
							}
						}
						else
						{
							AssignTeam(playerInfo, TeamID.Red, false, true);
						}
					}

					break;
			}
		}

		base.Select(i_ControllerID, i_Direction);
	}

	/// <summary>
	/// Rebuilds every tile: old tiles are destroyed first, then one tile is created per human and
	/// then one per CPU, each list sorted by PlayerID. This gives an order such as P1, P2, CPU3,
	/// CPU4.
	/// </summary>
	public void CreateContainers()
	{
		for (int i = 0; i < m_TeamSelectionContainers.Count; ++i)
		{
			Destroy(m_TeamSelectionContainers[i].gameObject);
		}
		m_TeamSelectionContainers.Clear();

		List<MenuPlayerInfo> playerList = PlayerManager.MenuPlayerInfos;
		// IDs may not be ordered by the time they get here.
		playerList.Sort(delegate (MenuPlayerInfo info1, MenuPlayerInfo info2)
		{
			return info1.PlayerID.CompareTo(info2.PlayerID);
		});

		List<MenuPlayerInfo> cpuList = PlayerManager.MenuCPUInfos;
		cpuList.Sort(delegate (MenuPlayerInfo info1, MenuPlayerInfo info2)
		{
			return info1.PlayerID.CompareTo(info2.PlayerID);
		});


		UIData controllerData = UIData.Load<UIData>(UIID.Controller);
		for (int i = 0; i < playerList.Count; i++)
		{
			GameObject playerGO = Instantiate(m_PlayerSelectionPrefab);

			playerGO.transform.SetParent(m_TeamSelectionGroup, false);

			TeamSelectionContainer cont = playerGO.GetComponent<TeamSelectionContainer>();
			cont.Setup(playerList[i].PlayerID, playerList[i].ColorScheme, true, controllerData);

			m_TeamSelectionContainers.Add(cont);
		}

		// The CPU controller sprites are loaded only when there are CPUs, and unloaded right after
		// use.
		if (cpuList.Count > 0)
		{
			UIData CPUData = UIData.Load<UIData>(UIID.CPUController);

			for (int i = 0; i < cpuList.Count; ++i)
			{
				GameObject cpuGO = Instantiate(m_CPUSelectionPrefab);

				cpuGO.transform.SetParent(m_TeamSelectionGroup, false);

				TeamSelectionContainer cont = cpuGO.GetComponent<TeamSelectionContainer>();
				cont.Setup(cpuList[i].PlayerID, cpuList[i].ColorScheme, false, CPUData);

				m_TeamSelectionContainers.Add(cont);
			}

			UIData.Unload(CPUData);
		}

		UIData.Unload(controllerData);
	}

	/// <summary>
	/// Changes the player's team and moves their tile to the X position of the team's target.
	/// Animated calls come from auto-assignment and skip the capacity check; other calls return
	/// early, before anything changes, when the team is full. Moving to NONE is never refused.
	/// </summary>
	private void AssignTeam(MenuPlayerInfo i_PlayerInfo, TeamID i_TeamID, bool i_PlayAnim = false, bool i_PlaySound = true)
	{
		if (i_TeamID != TeamID.NONE)
		{
			if (!i_PlayAnim)
			{
				// We also won't let a player be assigned a team
				// if there is alrady has a full team of players.
				if (!CanAssignTeam(i_TeamID))
				{
					return;
				}
			}
		}

		// The team value is written before the tile lookup, so it changes even when no tile is
		// found.
		i_PlayerInfo.m_TeamID = i_TeamID;

		// First throws when no tile has this PlayerID, so CreateContainers must have built a tile
		// for every menu player.
		TeamSelectionContainer container = m_TeamSelectionContainers.First(x => x.PlayerIndex == i_PlayerInfo.m_PlayerID);
		if (container != null)
		{
			float posX = 0;
			switch (i_TeamID)
			{
				case TeamID.Blue:
					// Only the target's world X is used; the tile keeps its own Y and Z.
					posX = m_BlueTeamTarget.position.x;

					break;

				case TeamID.Red:
					posX = m_RedTeamTarget.position.x;

					break;

				case TeamID.NONE:
					posX = m_UnselectedTarget.position.x;

					break;
			}

			container.AssignTeam(i_TeamID, posX, i_PlayAnim, i_PlaySound);
		}
	}

	/// <summary>
	/// Online, leaving for the lobby and going back both call OnTeamSelectionBackButton. Offline,
	/// going back reopens GameSelectionWindow for the controller that pressed back, keeping the
	/// current game mode.
	/// </summary>
	protected override void OnFadeOutDone()
	{
		if (OnlineManager.IsConnected)
		{
			if (OnlineManager.IsGoingToLobby)
			{
				Singleton<OnlineManager>.Instance.OnTeamSelectionBackButton(m_MainControllerID);
			}
			else if (IsBacking)
			{
				Singleton<OnlineManager>.Instance.OnTeamSelectionBackButton(m_MainControllerID);
			}
		}
		else
		{
			if (IsBacking)
			{
				Singleton<WindowManager>.Instance.AddWindow(WindowID.GameSelectionWindow, -1);

				GameSelectionWindow window = Singleton<WindowManager>.Instance.GetWindow(WindowID.GameSelectionWindow) as GameSelectionWindow;
				window.Setup(m_LastBackControllerID, (int)GameModeManager.CurrentGameMode);
			}
		}

		base.OnFadeOutDone();
	}

	protected override void OnAccept(int i_ControllerID, string i_ActionName, bool i_PlaySound = true)
	{
		// Online, only the master can accept, and only once all players are in a team; offline,
		// unassigned players are filled in before confirmation.
		if (OnlineManager.IsConnected && !OnlineManager.IsMaster)
		{
			return;
		}

		if (!m_IsInTransition &&
			m_MainControllerID == i_ControllerID)
		{
			if (OnlineManager.IsConnected)
			{
				if (OnlineManager.AllPlayersInTeams)
				{
					Lock(true, true);

					ShowConfirmation();
				}
				else
				{
					Debug.LogError("Not all players are in a team!");
				}
			}
			else
			{
				Lock(true, true);

				// If not all players selected a team, start the auto-assign sequence.
				StartCoroutine(AutoTeamSelectionSequence());
			}
			base.OnAccept(i_ControllerID, i_ActionName, true);
		}
	}

	/// <summary>
	/// Online back is sent to OnlineManager: the master returns everyone to character selection,
	/// and other clients use the tournament back path. Offline, the base runs with its sound off
	/// and the back sound is played here.
	/// </summary>
	protected override void OnBackButtonPressed(int i_ControllerID, bool i_PlaySound = true)
	{
		if (m_MainControllerID == i_ControllerID)
		{
			if (OnlineManager.IsConnected)
			{
				if (OnlineManager.IsMaster)
				{
					OnlineManager.SendToCharacterSelection(false);
				}
				else
				{
					Singleton<OnlineManager>.Instance.OnTournamentBackButton(m_LastBackControllerID);
				}
			}
			else
			{
				base.OnBackButtonPressed(i_ControllerID, false);
				WwiseManager.Play(SoundID.ui_menu_navigation_back);
			}
		}
	}

	/// <summary>
	/// Puts every unassigned human, then every unassigned CPU, into m_AutoAssignedTeamPlayers, lets
	/// TeamLevelManager.AutoAssignTeam choose their TeamID, then slides each tile in 0.1 s apart.
	/// For example, 2 unassigned players wait 0.2 s plus a final 0.15 s before the confirmation
	/// opens. With none, it opens at once.
	/// </summary>
	private IEnumerator AutoTeamSelectionSequence()
	{
		List<MenuPlayerInfo> playerList = PlayerManager.MenuPlayerInfos;
		playerList.Sort(delegate (MenuPlayerInfo info1, MenuPlayerInfo info2)
		{
			return info1.PlayerID.CompareTo(info2.PlayerID);
		});

		List<MenuPlayerInfo> cpuList = PlayerManager.MenuCPUInfos;
		cpuList.Sort(delegate (MenuPlayerInfo info1, MenuPlayerInfo info2)
		{
			return info1.PlayerID.CompareTo(info2.PlayerID);
		});

		m_AutoAssignedTeamPlayers.Clear();

		bool addDelay = false;
		for (int i = 0; i < playerList.Count; ++i)
		{
			if (playerList[i].TeamID == TeamID.NONE)
			{
				m_AutoAssignedTeamPlayers.Add(playerList[i]);
				addDelay = true;
			}
		}

		for (int i = 0; i < cpuList.Count; ++i)
		{
			if (cpuList[i].TeamID == TeamID.NONE)
			{
				m_AutoAssignedTeamPlayers.Add(cpuList[i]);
				addDelay = true;
			}
		}

		TeamLevelManager.AutoAssignTeam(false);

		for (int i = 0; i < m_AutoAssignedTeamPlayers.Count; ++i)
		{
			if (OnlineManager.IsConnected)
			{
				OnlineManager.SetPlayerTeam(m_AutoAssignedTeamPlayers[i].m_PlayerID, m_AutoAssignedTeamPlayers[i].TeamID);
			}
			else
			{
				// Passing true for the animation flag makes AssignTeam skip the capacity check, so
				// the team chosen by TeamLevelManager is always applied.
				AssignTeam(m_AutoAssignedTeamPlayers[i], m_AutoAssignedTeamPlayers[i].TeamID, true, true);
			}

			yield return new WaitForSeconds(0.1f);
		}

		if (addDelay)
		{
			yield return new WaitForSeconds(0.15f);
		}

		ShowConfirmation();
	}

	/// <summary>
	/// The popup is fetched again after AddWindow, and this window's Yes and fade-out handlers are
	/// added to it each time it opens.
	/// </summary>
	private void ShowConfirmation()
	{
		// Show window
		Singleton<WindowManager>.Instance.AddWindow(WindowID.SelectSidesConfirmationPopup, -1, true);

		SelectSidesConfirmationWindow window = (SelectSidesConfirmationWindow)Singleton<WindowManager>.Instance.GetWindow(WindowID.SelectSidesConfirmationPopup);
		window.Setup(GameManager.MainControllerID);

		window.m_OnClickYes += OnConfirmationClickYes;
		window.m_OnFadeOutDone += OnConfirmationFadeOutDone;
	}

	private void OnConfirmationClickYes()
	{
		// Online, only the master starts the load through OnlineManager; otherwise
		// m_IsGameStarting is set first so SetActive won't undo the auto-assignment.
		if (OnlineManager.IsConnected && OnlineManager.IsMaster)
		{
			OnlineManager.StartLoadGame();
		}
		else
		{
			m_IsGameStarting = true;

			Singleton<GameManager>.Instance.StartGame(true);

			WwiseManager.Play(SoundID.ui_menu_navigation_forward_important);
		}
	}

	private void OnConfirmationFadeOutDone()
	{
		Refresh();
	}

	/// <summary>
	/// Each local info whose team differs from its menu info is applied without animation, so the
	/// capacity check in AssignTeam still applies. The stored int is cast straight to TeamID.
	/// </summary>
	public void OnlineUpdate()
	{
		List<OnlineManager.LocalPlayerInfo> infos = OnlineManager.AllLocalInfos;
		for (int i = 0; i < infos.Count; ++i)
		{
			MenuPlayerInfo menuInfo = PlayerManager.GetMenuInfoByID(infos[i].m_PlayerID, true, true);

			if ((TeamID)infos[i].m_TeamID != menuInfo.m_TeamID)
			{
				AssignTeam(menuInfo, (TeamID)infos[i].m_TeamID, false, true);
			}
		}
	}

	#endregion
}
