/*
 * Builds and drives the in-match HUD: one status entry per player, or one per team in team mode, a
 * shared timer readout and an optional mode-specific panel. Awake loads the frame and ring sprite
 * sheets into static fields so other code can fetch sprites through the static getters until Close
 * unloads them. Start builds the layout and then subscribes to the join, leave and joined events;
 * OnDestroy removes those same three handlers. Every event handler and SetHUDPanelRanking look
 * entries up in m_HUDPlayers, so they expect InitLayout to have filled that list first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public class HUDWindow : BaseWindow
{
	/// <summary>
	/// Threshold in seconds inside the final minute; the timer animation's warning state turns on
	/// when the countdown crosses it.
	/// </summary>
	private const float WARNING_TIMER = 10f;

	/// <summary>
	/// The animator parameter hash is computed once per instance instead of hashing the string on
	/// every SetBool call.
	/// </summary>
	private readonly int WARNING_HASH = Animator.StringToHash("WARNING");

    [SerializeField] private TextMeshProUGUI[] m_TimerLabels = null;
    [SerializeField] private GameObject m_HUDPlayerPrefab = null;
    [SerializeField] private GameObject m_LeftTeamHUDPrefab = null;
    [SerializeField] private GameObject m_RightTeamHUDPrefab = null;
    [SerializeField] private Transform m_LeftLayoutTR = null;
    [SerializeField] private Transform m_RightLayoutTR = null;
    [SerializeField] private Transform m_PanelParent = null;
	[SerializeField] private Animator m_TimerAnimator = null;
	[Header("Join In/Drop Out")]
	[SerializeField] private GameObject m_JoinPanelGO = null;
	[Header("Localization")]
	[SerializeField] private TextMeshProUGUI m_HoldLabel = null;
    [SerializeField] private TMPro.TMP_SpriteAsset m_NAPSpriteAsset = null;

	public static Action OnWindowAdded = null;

	private List<HUDPlayer> m_HUDPlayers = new List<HUDPlayer>();
	/// <summary>
	/// Static so that GetFrameSpriteAt and GetRingSpriteAt work without an instance; they hold
	/// whatever the most recent Awake loaded and are unloaded in Close.
	/// </summary>
	private static UIData m_FrameData = null;
	private static UIData m_RingData = null;
	/// <summary>
	/// Seconds part shown on the previous frame; it is only updated during the last minute and is
	/// compared against WARNING_TIMER to detect the crossing.
	/// </summary>
	private float m_PreviousSeconds = 0;
	private BaseHUDPanel m_BaseHUDPanel = null;

	public static Sprite GetFrameSpriteAt(int i_ID)
	{
		return m_FrameData.GetSpriteAt(i_ID);
	}
	
	public static Sprite GetRingSpriteAt(int i_ID)
	{
		return m_RingData.GetSpriteAt(i_ID);
	}

	public BaseHUDPanel HUDPanel
	{
		get { return m_BaseHUDPanel; }
	}

	protected override void Awake()
	{
		base.Awake();

		// Team mode uses its own frame sheet, so the sprites returned by GetFrameSpriteAt depend
		// on the mode active when the window woke.
		m_FrameData = UIData.Load<UIData>((Singleton<GameModeManager>.Instance.IsTeamMode) ? UIID.HUDWindow_Team_Frame : UIID.HUDWindow_Frame);
		m_RingData = UIData.Load<UIData>(UIID.HUDWindow_Ring);

		// Join In/Drop
		m_HoldLabel.color = AT.ColorScheme.UINeutralColor;

        LocalizationManager.Localize(m_HoldLabel, LocID.UI_HoldButtonToJoin);
	}

	private void Start()
	{
		InitLayout();

        GameManager.RegisterOnJoining(OnPlayerJoining);
        GameManager.RegisterOnLeaving(OnPlayerLeaving);
        PlayerManager.RegisterOnPlayerJoined(OnPlayerJoined);
    }

	private void OnDestroy()
	{
        GameManager.UnregisterOnJoining(OnPlayerJoining);
        GameManager.UnregisterOnLeaving(OnPlayerLeaving);
        PlayerManager.UnregisterOnPlayerJoined(OnPlayerJoined);
    }

	protected override void Update()
	{
		base.Update();

		if (SettingsManager.IsTimeBased)
		{
			// Example: 125.7 seconds gives minutes = 2 and newSeconds = 5, so the label reads
			// "2:05"; 9.4 gives "0:09".
			var seconds = GameManager.GameTimer;
			var minutes = Mathf.Floor(seconds / 60f);
			var newSeconds = Mathf.Floor(seconds % 60f);

			string text = string.Concat(minutes, ":", newSeconds.ToString("00"));
			SetTimer(text);

			if (minutes <= 0)
			{
				// Fires once, on the frame the display goes from above 10 to 10 or below (e.g.
				// 0:11 then 0:10). Because m_PreviousSeconds is updated after the check, later
				// frames no longer satisfy the condition.
				if (m_PreviousSeconds > WARNING_TIMER && newSeconds <= WARNING_TIMER)
				{
                    // activate Warning
                    m_TimerAnimator.SetBool(WARNING_HASH, true);
				}
				m_PreviousSeconds = newSeconds;
			}
		}
	}

	public override void Close()
	{
		// Releases the two sheets that Awake loaded; after this the static sprite getters have
		// nothing valid to read from.
		UIData.Unload(m_FrameData);
		UIData.Unload(m_RingData);

		base.Close();
	}

	/// <summary>
	/// The default ranking of -1 is passed straight through to the entry; the entry is found by
	/// player ID.
	/// </summary>
	public void SetHUDPanelRanking(int i_PlayerID, int i_Ranking = -1)
	{
		GetHUDPlayerByID(i_PlayerID).SetPanelRanking(i_Ranking);
	}
	#region Layout
	/// <summary>
	/// Linear search over the built entries; returns null when no entry has that player ID.
	/// </summary>
	private HUDPlayer GetHUDPlayerByID(int i_PlayerID)
	{
		for (int i = 0; i < m_HUDPlayers.Count; i++)
		{
			if (m_HUDPlayers[i].PlayerID == i_PlayerID)
			{
				return m_HUDPlayers[i];
			}
		}

		return null;
	}

	/// <summary>
	/// In a score-based match the text is the localized "first to N" string and goes through
	/// LocalizeCustom. In a timed match the raw clock text is assigned directly every frame.
	/// </summary>
	private void SetTimer(string i_Text)
	{
		if (SettingsManager.IsTimeBased == false)
		{
			for (int i = 0; i < m_TimerLabels.Length; i++)
			{
				LocalizationManager.LocalizeCustom(m_TimerLabels[i], i_Text);
			}
		}
		else
		{
			for (int i = 0; i < m_TimerLabels.Length; i++)
			{
				m_TimerLabels[i].text = i_Text;
			}
		}
	}

	private void InitLayout()
	{
		if (SettingsManager.IsTimeBased == false)
		{
			// Score-based matches show the stock target in place of a clock, set once here because
			// Update only writes the timer in timed matches.
			string text = LocalizationManager.GetString(LocID.UI_FirstTo, SettingsManager.TargetStock.ToString());
			SetTimer(text);
		}

		// Loading players UIs
		UIData controllerData = UIData.Load<UIData>(UIID.Controller);
		UIData cpuControllerData = UIData.Load<UIData>(UIID.CPUController);

		// Adding HUD Players depending on the game mode
		if (Singleton<GameModeManager>.Instance.IsTeamMode)
		{
			List<TeamID> teamIDs = TeamScoreManager.Instance.GetTeamIDs();
			for (int i = 0; i < teamIDs.Count; i++)
			{
				AddHUDTeam(teamIDs[i], controllerData, cpuControllerData);
			}
		}
		else
		{
			// Sorting by PlayerID fixes the slot order, so the left/right split in AddHUDPlayer
			// always places the lowest IDs on the left.
			List<int> playersID = PlayerManager.InGamePlayers
				.OrderBy(player => player.PlayerID)
				.Select(player => player.PlayerID).ToList();

			for (int i = 0; i < playersID.Count; i++)
			{
				AddHUDPlayer(playersID[i], controllerData, cpuControllerData);
			}
		}

		for (int i = 0; i < m_TimerLabels.Length; i++)
		{
            m_TimerLabels[i].gameObject.SetActive(true);
        }

		// Panel addition
		GameObject panelGO = Singleton<GameModeManager>.Instance.PanelInHUD;
		// The mode may supply no panel, in which case HUDPanel stays null.
		if (panelGO != null)
		{
			panelGO = Instantiate(panelGO);
			m_BaseHUDPanel = panelGO.GetComponent<BaseHUDPanel>();
			panelGO.transform.SetParent(m_PanelParent, false);
		}

		// Join In/Drop Out
		m_JoinPanelGO.SetActive(false);

		// Raised only after every entry and the panel exist, so listeners can query the finished
		// HUD.
		if (OnWindowAdded != null)
		{
			OnWindowAdded();
		}

		// Clean up
		UIData.Unload(controllerData);
		UIData.Unload(cpuControllerData);
	}

	private void AddHUDPlayer(int i_PlayerID, UIData i_ControllerData, UIData i_CPUControllerData)
	{
		int totalPlayers = PlayerManager.TotalPlayers;
		GameObject hudPlayerGO = Instantiate(m_HUDPlayerPrefab);
		// The first ceil(total / 2) entries go left and the rest go right. For example, 3 players
		// gives ceil(1.5) = 2, so two go left and one goes right; 4 players splits 2 and 2.
		Transform layoutTR = (m_HUDPlayers.Count < Mathf.CeilToInt(totalPlayers * 0.5f)) ? m_LeftLayoutTR : m_RightLayoutTR;

		hudPlayerGO.transform.SetParent(layoutTR, false);

		HUDPlayer hudPlayer = hudPlayerGO.GetComponent<HUDPlayer>();
		JALVIBEX.Player player = PlayerManager.GetPlayerByID(i_PlayerID);

		CharacterVisuals characterVisuals = player.GetComponent<CharacterVisuals>();

		hudPlayer.SetIconAt(0, characterVisuals.UIIcon, i_PlayerID, player.ColorScheme);
		// Humans get the controller sprite and CPUs the CPU sprite, both indexed by the player's
		// color scheme.
		hudPlayer.SetControllerAt(player.IsHuman, 0, (player.IsHuman == true) ? i_ControllerData.GetSpriteAt(player.ColorScheme) : i_CPUControllerData.GetSpriteAt(player.ColorScheme), i_PlayerID, player.ColorScheme);
		hudPlayer.Setup(i_PlayerID, player.ColorScheme, player.IsHuman, TeamID.NONE, i_ControllerData, i_CPUControllerData);
		m_HUDPlayers.Add(hudPlayer);
	}
	
	private void AddHUDTeam(TeamID i_TeamID, UIData i_ControllerData, UIData i_CPUControllerData)
	{
		// Blue always uses the left-team prefab; any other team uses the right-team prefab.
		GameObject hudTeamGO = Instantiate((i_TeamID == TeamID.Blue) ? m_LeftTeamHUDPrefab : m_RightTeamHUDPrefab);
		// Entries alternate by count parity: the first team added goes left, the second goes
		// right.
		Transform layoutTR = ((m_HUDPlayers.Count % 2) == 0) ? m_LeftLayoutTR : m_RightLayoutTR;

		hudTeamGO.transform.SetParent(layoutTR, false);

		HUDPlayer hudTeam = hudTeamGO.GetComponent<HUDPlayer>();
		// Member icons and controllers are filled only when a TeamLevelManager exists; otherwise
		// the team entry is set up without them.
		if (TeamLevelManager.Exists() == true)
		{
			List<JALVIBEX.Player> playersInTeam = (i_TeamID == TeamID.Blue) ? TeamLevelManager.Instance.BlueTeamPlayers : TeamLevelManager.Instance.RedTeamPlayers;
			for (int i = 0; i < playersInTeam.Count; i++)
			{
				CharacterVisuals characterVisuals = playersInTeam[i].GetComponent<CharacterVisuals>();
				hudTeam.SetIconAt(i, characterVisuals.UIIcon, playersInTeam[i].PlayerID, playersInTeam[i].ColorScheme);
				hudTeam.SetControllerAt(playersInTeam[i].IsHuman, i, (playersInTeam[i].IsHuman == true) ? i_ControllerData.GetSpriteAt(playersInTeam[i].ColorScheme) : i_CPUControllerData.GetSpriteAt(playersInTeam[i].ColorScheme), playersInTeam[i].PlayerID, playersInTeam[i].ColorScheme);
			}
		}

		// A team entry carries no single player, so it gets -1 for the ID and color, is marked
		// non-human and receives no controller sheets.
		hudTeam.Setup(-1, -1, false, i_TeamID, null, null);
		m_HUDPlayers.Add(hudTeam);
	}
	#endregion
	#region Join In/Drop Out
	private void OnPlayerJoining(JALVIBEX.Player i_Player, bool i_IsPressing, float i_NormTime)
	{
		HUDPlayer hudPlayer = null;
		if (Singleton<GameModeManager>.Instance.IsTeamMode)
		{
			// Team entries are looked up by position: blue is taken as index 0 and any other team
			// as index 1, matching the order in which InitLayout added the teams.
			int index = (TeamLevelManager.Instance.GetTeamID(i_Player.PlayerID) == TeamID.Blue) ? 0 : 1;
			hudPlayer = m_HUDPlayers[index];
		}
		else
		{
			// Returns null if the player has no entry, so the AddJoinPanel call below needs the
			// player to be in the layout.
			hudPlayer = GetHUDPlayerByID(i_Player.PlayerID);
		}

		hudPlayer.AddJoinPanel(i_IsPressing, i_NormTime, i_Player.PlayerID, i_Player.ColorScheme);
	}

	private void OnPlayerLeaving(JALVIBEX.Player i_Player, bool i_IsPressing, float i_NormTime)
	{
		HUDPlayer hudPlayer = null;
		if (Singleton<GameModeManager>.Instance.IsTeamMode)
		{
			int index = (TeamLevelManager.Instance.GetTeamID(i_Player.PlayerID) == TeamID.Blue) ? 0 : 1;
			hudPlayer = m_HUDPlayers[index];
		}
		else
		{
			hudPlayer = GetHUDPlayerByID(i_Player.PlayerID);
		}

		hudPlayer.AddLeavePanel(i_IsPressing, i_NormTime, i_Player.PlayerID, i_Player.ColorScheme);
	}
	#endregion

	private void OnPlayerJoined(bool i_HasJoined, int i_PlayerID)
	{
        if (OnlineManager.IsConnected == false)
        {
            // Only offline: the join prompt shows when a player has dropped out, or when at least
            // one slot is still not human.
            m_JoinPanelGO.SetActive((!i_HasJoined || !PlayerManager.AreAllPlayersHuman));
        }

        MenuPlayerInfo info = PlayerManager.GetMenuInfoByID(i_PlayerID, true, true);
		if (info != null)
		{
			HUDPlayer hudPlayer = null;
			int index = 0;
			if (Singleton<GameModeManager>.Instance.IsTeamMode)
			{
				TeamID teamID = TeamLevelManager.Instance.GetTeamID(i_PlayerID);
				// In team mode the controller slot is the player's position inside the team entry;
				// outside team mode it stays 0, the single slot of a per-player entry.
				index = TeamLevelManager.Instance.GetPlayerIDInTeam(i_PlayerID, teamID);
				int teamIndex = (teamID == TeamID.Blue) ? 0 : 1;
				hudPlayer = m_HUDPlayers[teamIndex];
			}
			else
			{
				hudPlayer = GetHUDPlayerByID(i_PlayerID);
			}

			if (hudPlayer != null)
			{
				// Only the sheet that matches the player's human or CPU state is loaded, used for
				// one sprite and released immediately.
				UIData controllerData = UIData.Load<UIData>((info.m_IsHuman == true) ? UIID.Controller : UIID.CPUController);
				hudPlayer.SetControllerAt(info.m_IsHuman, index, controllerData.GetSpriteAt(info.ColorScheme), i_PlayerID, info.ColorScheme);
				UIData.Unload(controllerData);
			}
		}
	}
}
