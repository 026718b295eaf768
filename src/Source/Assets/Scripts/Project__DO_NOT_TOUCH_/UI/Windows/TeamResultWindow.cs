/*
 * Shows the end-of-match team result: winners fill one side's slots and losers the other's, along
 * with names, portraits, controller icons and team scores. Unless the match is a draw, 3D copies
 * of the winning characters are also placed. Setup runs once from Start and reads the outcome from
 * TeamScoreManager and StatsManager. Update counts down a minimum display time before the main
 * controller may close the window, and plays one sound as each animated panel first grows past a
 * tiny scale. When the fade-out ends, EndGameStatsWindow is opened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JALVIBEX;
using JALVIBEX.Input;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <inheritdoc/>
public class TeamResultWindow : BaseWindow
{
	#region Data Structures

	[Serializable]
	private class ResultInfo
	{
		[Header("GameObjects")]
		public GameObject m_NameGroupGO;
		public GameObject m_PortraitGroupGO;
		public GameObject m_ControllerGroupGO;

		[Header("TMPro")]
		public TextMeshProUGUI m_NameLabel;
		public TextMeshProUGUI m_ControllerLabel;

		[Header("Images")]
		public Image m_ControllerImage;

		[Header("Player Portrait")]
		public Image m_PlayerImage;
		public Image m_FramePortrait;
	}

	[Serializable]
	private class TeamInfo
	{
		[Header("GameObjects")]
		public GameObject m_WinGO;

		[Header("TMPro")]
		public TextMeshProUGUI m_ScoreLabel;
	}

	#endregion

	#region Data Members

	/// <summary>
	/// Seconds the window must be shown before input can close it.
	/// </summary>
	private const float MIN_TIME = 6;
	private const float PLAYER_ROTATION_Y = 180f;
	private const float PLAYER_SCALE = 2f;

	#region Anim

	/// <summary>
	/// Hashed once, so the draw animation can be started by CrossFade without re-hashing the
	/// string.
	/// </summary>
	private readonly int DRAW_IN_HASH = Animator.StringToHash("ResultWindow_IN_Draw");
	private readonly int FIRST_HASH = Animator.StringToHash("1st");

	#endregion

	[Header("Window References")]
	[SerializeField]
	private MultiText m_TitleLabels = null;

	#region References

	[Header("Player References")]
	[SerializeField]
	private Transform[] m_CharacterHolders = new Transform[4];

	[SerializeField]
	[JALVIBEX.Attributes.FollowEnum(new string[] { "Blue P1", "Blue P2", "Blue P3", " Blue P4" })]
	private ResultInfo[] m_BlueTeamInfos = new ResultInfo[4];

	[SerializeField]
	[JALVIBEX.Attributes.FollowEnum(new string[] { "Red P1", "Red P2", "Red P3", " Red P4" })]
	private ResultInfo[] m_RedTeamInfos = new ResultInfo[4];

	[Header("Team References")]
	[SerializeField]
	private Transform m_WinnerGroup = null;

	[SerializeField]
	private Transform[] m_TeamsGroup = new Transform[2];

	[SerializeField]
	private TeamInfo[] m_TeamInfos = new TeamInfo[2];

	[Header("Draw")]
	[SerializeField]
	private Transform m_DrawTransform = null;

	[Header("Localization")]
	[SerializeField]
	private TextMeshProUGUI m_BlueTeamLabel = null;

	[SerializeField]
	private TextMeshProUGUI m_RedTeamLabel = null;

	#endregion

	/// <summary>
	/// Counts down from MIN_TIME in Update; the window can close once it reaches zero.
	/// </summary>
	private float m_Timer = MIN_TIME;
	/// <summary>
	/// Makes the first CheckPanelSounds call do nothing, so panels that already have scale on the
	/// first frame don't play a sound then.
	/// </summary>
	private bool m_SkipFirstSoundCheck = true;
	private bool m_WinnerActiveState = false;
	/// <summary>
	/// One flag per team panel, so each panel's score sound plays only once.
	/// </summary>
	private bool[] m_TeamPanelActiveState = new bool[2] { false, false };
	private bool m_DrawTextActiveState = false;

	private TeamID m_WinningTeam = TeamID.NONE;

	private List<UIResultCharacter> m_WinningCharacters = new List<UIResultCharacter>();

	#endregion

	#region Methods

	protected override bool CanAutoClose
	{
		get { return OnlineManager.IsConnected && OnlineManager.IsMaster; }
	}

	private void Start()
	{
		Setup();
	}

	protected override void Update()
	{
		base.Update();

		m_Timer -= Time.deltaTime;

		int controllerId = GameManager.MainControllerID;
		// Closing needs all of these: the timer has expired, the main controller pressed an
		// action, no transition is running, and neither the pause menu nor a reward popup is open.
		if (m_Timer <= 0 &&
			InputHelper.GetActionDown(controllerId) &&
			!m_IsInTransition &&
			Singleton<WindowManager>.Instance.GetWindow(WindowID.PauseMenuWindow) == null &&
			Singleton<WindowManager>.Instance.GetWindow(WindowID.RewardUnlockedPopup) == null)
		{
			Close();
		}

		CheckPanelSounds();
	}

	/// <summary>
	/// Fills the winner slots and then the loser slots, four each, from the players reported by
	/// TeamScoreManager. Slot i takes its player from the i-th StatsInfo for that team, so each
	/// stats list must be at least as long as the matching player list. The controller group is
	/// shown for humans, or when no player was found.
	/// </summary>
	private void Setup()
	{
		m_WinningTeam = TeamScoreManager.Instance.WinningTeam;

		m_TitleLabels.Localize(Singleton<GameModeManager>.Instance.Title);

		LocalizationManager.Localize(m_BlueTeamLabel, LocID.UI_BlueTeam);
		LocalizationManager.Localize(m_RedTeamLabel, LocID.UI_RedTeam);

		UIData controllerData = UIData.Load<UIData>(UIID.Controller);
		UIData ringData = UIData.Load<UIData>(UIID.HUDWindow_Ring);

		List<JALVIBEX.Player> winningPlayer = TeamScoreManager.Instance.WinningPlayers;
		List<JALVIBEX.Player> losingPlayer = TeamScoreManager.Instance.LosingPlayers;

		for (int i = 0; i < m_CharacterHolders.Length; ++i)
		{
			m_CharacterHolders[i].gameObject.SetActive(i < winningPlayer.Count);
			// Scale is reset to one because the 3D models put into the holders are scaled
			// separately.
			m_CharacterHolders[i].transform.localScale = Vector3.one;
		}

		bool isDraw = TeamScoreManager.Instance.IsDraw();

		List<StatsManager.StatsInfo> winningPlayersInfo = SceneSingleton<StatsManager>.Instance.GetStatsInfosByTeam(m_WinningTeam);

		for (int i = 0; i < 4; i++)
		{
			bool isActive = i < winningPlayer.Count;

			ResultInfo info = GetResultInfoAt(i, true);

			info.m_NameGroupGO.SetActive(isActive);
			info.m_PortraitGroupGO.SetActive(isActive);

			Player player = isActive ? PlayerManager.GetPlayerByID(winningPlayersInfo[i].m_PlayerID) : null;
			info.m_ControllerGroupGO.SetActive(isActive && (player == null || player.IsHuman));

			if (isActive)
			{
				if (!isDraw)
				{
					InstantiateWinner3D(player, i);
				}
				SetupPlayerInfo(player, info, controllerData, ringData);
			}
		}

		List<StatsManager.StatsInfo> losingPlayersInfo = SceneSingleton<StatsManager>.Instance.GetStatsInfosByTeam(TeamIDHelper.GetOpposite(m_WinningTeam));

		for (int i = 0; i < 4; i++)
		{
			bool isActive = i < losingPlayer.Count;

			ResultInfo info = GetResultInfoAt(i, false);

			info.m_NameGroupGO.SetActive(isActive);
			info.m_PortraitGroupGO.SetActive(isActive);

			Player player = isActive ? PlayerManager.GetPlayerByID(losingPlayersInfo[i].m_PlayerID) : null;
			info.m_ControllerGroupGO.SetActive(isActive && (player == null || player.IsHuman));

			if (isActive)
			{
				SetupPlayerInfo(player, info, controllerData, ringData);
			}
		}

		for (int i = 0; i < m_TeamInfos.Length; i++)
		{
			// Index i is cast straight to TeamID. During a draw, showWin is true for both teams,
			// but the win marker is hidden for both; otherwise only the winning team's marker
			// shows.
			bool showWin = m_WinningTeam == (TeamID)i || isDraw;

			m_TeamInfos[i].m_WinGO.SetActive(showWin && !isDraw);

			m_TeamInfos[i].m_ScoreLabel.text = TeamScoreManager.Instance.GetTeamScore((TeamID)i).ToString();
		}

		if (isDraw)
		{
			// Jumps to the draw animation state at once, with no blend, on layer 0.
			GetComponent<Animator>().CrossFade(DRAW_IN_HASH, 0, 0);
		}

		UIData.Unload(controllerData);
		UIData.Unload(ringData);

		// Achievements are processed once the result UI is filled, with the same winner, loser and
		// draw values.
		AchievementProcess.ProcessTeamsEndGame(winningPlayer, losingPlayer, isDraw);
	}

	/// <summary>
	/// Clones the winner's character prefab into holder i_Index, facing 180 degrees and at double
	/// scale. It copies the live player's mesh materials onto the clone and adds UIResultCharacter,
	/// so animation events can play its win animation.
	/// </summary>
	private void InstantiateWinner3D(JALVIBEX.Player i_Player, int i_Index)
	{
		GameObject go = Instantiate(i_Player.CharacterData.Prefab);
		UIResultCharacter result = go.AddComponent<UIResultCharacter>();
		MenuPlayerInfo info = PlayerManager.GetMenuInfoByID(i_Player.PlayerID, true, true);

		result.SetSounds(i_Player.CharacterData.m_WinResult);

		m_WinningCharacters.Add(result);

		Renderer[] sourceRenderers = i_Player.GetComponentsInChildren<Renderer>();
		Renderer[] targetRenderers = go.GetComponentsInChildren<Renderer>();

		// The Nth source mesh renderer whose name appears in the clone gives its materials to the
		// clone's Nth renderer by position, not to the renderer that matched. For example, source
		// [mesh A, particle, skinned B] sends A to target 0 and B to target 1.
		int sourceRendererIdx = 0;
		for (int nSourceRendererIdx = 0; nSourceRendererIdx < sourceRenderers.Length; ++nSourceRendererIdx)
		{
			if ((sourceRenderers[nSourceRendererIdx] is MeshRenderer) || (sourceRenderers[nSourceRendererIdx] is SkinnedMeshRenderer))
			{
				if (targetRenderers.Any(x => x.name.Equals(sourceRenderers[nSourceRendererIdx].name)))
				{
					targetRenderers[sourceRendererIdx].sharedMaterials = sourceRenderers[nSourceRendererIdx].sharedMaterials;
					++sourceRendererIdx;
				}
			}
		}

		bool diffColorScheme = false;
		// Online, players that aren't local get the different-colour-scheme accessory setup.
		if (OnlineManager.IsConnected && !info.IsMine)
		{
			diffColorScheme = true;
		}

		result.SetupAccessories(info.m_SpawnData, diffColorScheme);

		go.transform.SetParent(m_CharacterHolders[i_Index], false);
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.Euler(Vector3.up * PLAYER_ROTATION_Y);
		go.transform.localScale = Vector3.one * PLAYER_SCALE;
	}

	/// <summary>
	/// Maps a slot to the side of the screen: if Red wins, winners use the red slots and losers the
	/// blue ones; for Blue or NONE, it is the other way round.
	/// </summary>
	private ResultInfo GetResultInfoAt(int i_Index, bool i_WinningTeam)
	{
		if (i_WinningTeam)
		{
			return m_WinningTeam == TeamID.Red ? m_RedTeamInfos[i_Index] : m_BlueTeamInfos[i_Index];
		}
		else
		{
			return m_WinningTeam == TeamID.Red ? m_BlueTeamInfos[i_Index] : m_RedTeamInfos[i_Index];
		}
	}

	private void SetupPlayerInfo(JALVIBEX.Player i_Player, ResultInfo i_Info, UIData i_ControllerData, UIData i_RingData)
	{
		Color tint = AT.ColorScheme.GetColor(i_Player.ColorScheme);

		if (i_Player.IsHuman)
		{
			// The player label shows PlayerID + 1, so PlayerID 0 shows as 1, tinted in the
			// player's colour scheme.
			LocalizationManager.Localize(i_Info.m_ControllerLabel, LocID.UI_PlayerLetter, (i_Player.PlayerID + 1).ToString());
			i_Info.m_ControllerLabel.color = tint;
			i_Info.m_ControllerImage.sprite = i_ControllerData.GetSpriteAt(i_Player.ColorScheme);
		}

		// Online, humans show their network name; CPUs, and everyone offline, show the character's
		// localized name.
		if (OnlineManager.IsConnected && i_Player.IsHuman)
		{
			// Display Name
			string name = OnlineManager.GetNameByID(i_Player.PlayerID);
			LocalizationManager.LocalizeCustom(i_Info.m_NameLabel, name);
		}
		else
		{
			// Display Name
			LocalizationManager.Localize(i_Info.m_NameLabel, i_Player.CharacterData.DisplayedName);
		}

		// Player Image
		CharacterVisuals data = i_Player.GetComponent<CharacterVisuals>();
		i_Info.m_PlayerImage.sprite = data.UIIcon;

		// Ring
		i_Info.m_FramePortrait.sprite = i_RingData.GetSpriteAt(i_Player.ColorScheme);
	}

	/// <summary>
	/// Each panel's sound plays on the first frame its X scale goes above 0.001, the point where
	/// its animation starts to show it. The winner and draw panels must also be active in the
	/// hierarchy, but the team panels need not.
	/// </summary>
	private void CheckPanelSounds()
	{
		if (!m_SkipFirstSoundCheck)
		{
			if (m_WinnerGroup.gameObject.activeInHierarchy &&
				m_WinnerGroup.localScale.x > 0.001f &&
				!m_WinnerActiveState)
			{
				m_WinnerActiveState = true;
				WwiseManager.Play(SoundID.ui_result_winner);
			}

			for (int i = 0; i < m_TeamsGroup.Length; ++i)
			{
				if (m_TeamsGroup[i].localScale.x > 0.001f &&
					!m_TeamPanelActiveState[i])
				{
					m_TeamPanelActiveState[i] = true;
					WwiseManager.Play(SoundID.ui_result_team_score);
				}
			}

			if (m_DrawTransform.gameObject.activeInHierarchy &&
				m_DrawTransform.localScale.x > 0.001f &&
				!m_DrawTextActiveState)
			{
				m_DrawTextActiveState = true;
				WwiseManager.Play(SoundID.ui_result_draw);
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
		WwiseManager.Play(SoundID.ui_result_transition_to_stats);
	}

	protected override void OnFadeOutDone()
	{
		// The stats window is added before base.OnFadeOutDone runs.
		Singleton<WindowManager>.Instance.AddWindow(WindowID.EndGameStatsWindow, -1, true);

		base.OnFadeOutDone();
	}

	#endregion

	#region Anim Events

	/// <summary>
	/// Called by an animation event with a winner slot index. Slots match m_WinningCharacters
	/// because models are added in slot order; out-of-range indices, including every index during a
	/// draw, are ignored.
	/// </summary>
	private void CallWinAnimation(int i_PlayerID)
	{
		if (i_PlayerID < m_WinningCharacters.Count)
		{
			m_WinningCharacters[i_PlayerID].CallWinAnimation();
		}
	}

	#endregion
}
