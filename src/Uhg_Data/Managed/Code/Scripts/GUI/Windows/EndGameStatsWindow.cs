/*
 * Builds the end-of-game stats screen and lets the player leave it. On Start it adds one stats row
 * per player in solo modes, or one panel per team in team modes, and it gives every row the same
 * list of players best at each stat. Update waits for a controller press after a minimum delay,
 * then OnClose picks the exit path. In a tournament the game returns to game selection; an online
 * non-master client only logs and waits; otherwise the window closes. After the fade-out,
 * OnFadeOutDone opens the Continue popup when not in a tournament.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EndGameStatsWindow : BaseWindow
{
	#region PRIVATE #############################################################################

	/// <summary>
	/// Seconds before a press can close the window. m_Timer starts here and Update counts it down,
	/// so any press in the first 2.5 seconds is ignored.
	/// </summary>
	private const float MIN_TIME = 2.5f;

	/// <summary>
	/// Set by OnClose so that later presses don't start a second close. It is reset when a
	/// non-master client has to wait, so the next press can try again.
	/// </summary>
	private bool m_ReturnToInit = false;

	[SerializeField] private GameObject m_StatsLayoutPrefab = null;
	[SerializeField] private GameObject m_StatsLayoutPrefab_Team = null;
	[SerializeField] private Transform m_LayoutParent = null;

	[Header("Localization")]
	[SerializeField] private MultiText m_GameNameLabels = null;

	#endregion

	private float m_Timer = MIN_TIME;

	#region PROPERTIES ##########################################################################

	/// <summary>
	/// True only for the online master; when offline, IsConnected is false, so this is false too.
	/// </summary>
	protected override bool CanAutoClose { get { return OnlineManager.IsConnected && OnlineManager.IsMaster; } }

	#endregion

	#region METHODS #############################################################################

	// Start is called before the first frame update
	private void Start()
	{
		if(GameModeManager.Exists())
		{
			m_GameNameLabels.Localize(GameModeManager.Instance.Title);
			if(GameModeManager.Instance.IsTeamMode)
			{
				SetupTeam();
			}
			else
			{
				SetupSolo();
			}
		}

		// Non-master online clients can't close this window, since OnClose only logs for them, so
		// the input legend is hidden.
		if(OnlineManager.IsConnected && !OnlineManager.IsMaster)
		{
			UILegend legend = GetComponentInChildren<UILegend>();
			if(legend != null)
			{
				legend.gameObject.SetActive(false);
			}
		}
	}

	protected override void Update()
	{
		base.Update();

		m_Timer -= Time.deltaTime;

		int controllerID = GameManager.MainControllerID;
		// Closes only when no close is already running, the timer has run out, the main controller
		// pressed the action, no transition is playing, and no pause menu or reward popup is open
		// on top.
		if(!m_ReturnToInit && m_Timer <= 0f && JALVIBEX.Input.InputHelper.GetActionDown(controllerID) &&
		   !m_IsInTransition && WindowManager.Instance.GetWindow(WindowID.PauseMenuWindow) == null &&
		   WindowManager.Instance.GetWindow(WindowID.RewardUnlockedPopup) == null)
		{
			OnClose();
		}
	}

	protected override void OnFadeOutStart()
	{
		WwiseManager.Play(SoundID.ui_result_transition_out_of_stats);
	}

	protected override void OnFadeOutDone()
	{
		base.OnFadeOutDone();

		// Tournament games leave through EndGameReturn in OnClose, so the Continue popup is only
		// for games outside a tournament.
		if(!GameManager.Instance.IsInTournament)
		{
			int mainControllerID = GameManager.MainControllerID;
			// The popup is fetched right after being added and cast to ContinueWindow so it can be
			// bound to the main controller.
			WindowManager.Instance.AddWindow(WindowID.ContinuePopup, -1);
			((ContinueWindow)WindowManager.Instance.GetWindow(WindowID.ContinuePopup)).Setup(mainControllerID);
		}
	}

	protected override void AutoClose()
	{
		OnClose();
	}

	private void OnClose()
	{
		m_ReturnToInit = true;
		if(GameManager.Instance.IsInTournament)
		{
			GameManager.Instance.EndGameReturn(false, GameManager.GameState.GameSelection, true);
		}
		else if(OnlineManager.IsConnected && !OnlineManager.IsMaster)
		{
			m_ReturnToInit = false;
			Debug.LogError("Waiting For Master!");
		}
		else
		{
			Close();
		}
	}

	private void SetupSolo()
	{
		List<ScoreInfo> scoreInfos = ScoreManager.Instance.AllScoreInfos;
		// Indexed by the ranking ID that GetRankingIDByPlayerID returns for each player.
		int[] ranking = ScoreManager.Instance.OrderByRanking(true);

		UIData controllerData = UIData.Load<UIData>(UIID.Controller);
		UIData frameData = UIData.Load<UIData>(UIID.HUDWindow_Frame);
		UIData ringData = UIData.Load<UIData>(UIID.HUDWindow_Ring);

		List<List<int>> bestPlayersAtStat = new List<List<int>>();
		// Collects three stats; the position in bestPlayersAtStat matches the stat index passed to
		// GetPlayersBestAtStat.
		for(int statIndex = 0; statIndex < 3; statIndex++)
		{
			bestPlayersAtStat.Add(StatsManager.Instance.GetPlayersBestAtStat(statIndex, false));
		}

		// Sorting by PlayerID sets the row order by player ID, not by ranking.
		List<InGamePlayerInfo> m_PlayerLayouts = PlayerManager.InGamePlayers.OrderBy(info => info.PlayerID).ToList();

		for(int i = 0; i < m_PlayerLayouts.Count; i++)
		{
			GameObject t_Layout = Instantiate(m_StatsLayoutPrefab);
			// SetParent keeps the world transform by default, which can change the local scale, so
			// the scale is set back to one.
			t_Layout.transform.SetParent(m_LayoutParent);
			t_Layout.transform.localScale = Vector3.one;

			int playerID = m_PlayerLayouts[i].PlayerID;
			int rankingID = ScoreManager.Instance.GetRankingIDByPlayerID(playerID);
			t_Layout.GetComponent<StatsResultLayout>().Setup(playerID, m_PlayerLayouts[i].ColorScheme, ranking[rankingID], bestPlayersAtStat, controllerData, frameData, ringData);
		}

		// The UI data is loaded once, shared by every row, and unloaded after all Setup calls.
		UIData.Unload(controllerData);
		UIData.Unload(frameData);
		UIData.Unload(ringData);
	}

	private void SetupTeam()
	{
		UIData frameData = UIData.Load<UIData>(UIID.EndGameStatsWindow_Frame);
		UIData controllerData = UIData.Load<UIData>(UIID.Controller);
		UIData ringData = UIData.Load<UIData>(UIID.HUDWindow_Ring);

		List<List<int>> bestPlayersAtStat = new List<List<int>>();
		for(int statIndex = 0; statIndex < 3; statIndex++)
		{
			bestPlayersAtStat.Add(StatsManager.Instance.GetPlayersBestAtStat(statIndex, false));
		}

		// One panel per team: indices 0 and 1 are cast straight to TeamID.
		for(int teamIndex = 0; teamIndex < 2; teamIndex++)
		{
			GameObject t_Layout = Instantiate(m_StatsLayoutPrefab_Team);
			t_Layout.transform.SetParent(m_LayoutParent);
			t_Layout.transform.localScale = Vector3.one;

			t_Layout.GetComponent<StatsResultLayout_Team>().Setup((TeamID)teamIndex, bestPlayersAtStat, frameData, controllerData, ringData);
		}

		UIData.Unload(frameData);
		UIData.Unload(controllerData);
		UIData.Unload(ringData);
	}

	#endregion
}
