/*
 * Shows the final tournament standings and plays their reveal sounds. Setup fills up to eight
 * player panels from the participants sorted by points and gives tied totals the same rank. It
 * spawns the leader's 3D character, fills two extra panels when the top two ranks tie, and passes
 * the participant count and draw flag to the Animator. Each Update then polls panel visibility and
 * scale, playing each panel's sound once as the animation reveals it. Accepting locks and closes
 * the window, and the currency popup follows the fade-out only when P1 scored points.
 */
using TMPro;
using UnityEngine;
using Cinemachine;
using System.Linq;
using JALVIBEX.Ranking;
using UnityEngine.UI;

public class TournamentResultWindow : BaseNavigationWindow
{
	#region Enums
	#endregion

	#region Structs
	[System.Serializable]
	private class ResultInfo
	{
		[Header("GameObjects")]
		public GameObject m_GroupGO;
		public GameObject m_ControllerGroupGO;

		[Header("TMPro")]
		public TextMeshProUGUI m_NameLabel;
		public TextMeshProUGUI m_ScoreLabel;
		public TextMeshProUGUI m_ControllerLabel;

		[Header("Images")]
		public Image m_MainFrame;
		public Image m_ControllerImage;

		[Header("Player Portrait")]
		public Image m_PlayerImage;
		public Image m_FramePortrait;

		[Header("Ranking")]
		public Transform m_RankingRoot;
	}
	#endregion

	#region Public Static Functions
	#endregion

	#region Private / Protected Static Functions
	#endregion

	#region Private / Protected Constants
	/// <summary>
	/// Yaw in degrees, turning the winning character half a turn around the holder's up axis.
	/// </summary>
	private const float PLAYER_ROTATION_Y = 180f;
	/// <summary>
	/// While animator layer 0 is in this state, CheckPanelSounds plays nothing.
	/// </summary>
	private const string RESULT_IDLE_OUT_STATE = "ResultWindow_IDLEOUT";
	#endregion

	#region Serialized Private / Protected Fields
	[Header("References")]
	[SerializeField] private Transform m_CharacterHolder = null;
	[SerializeField] private MultiText m_TitleLabels = null;

	[SerializeField, JALVIBEX.Attributes.FollowEnum("P1", "P2", "P3", "P4", "P5", "P6", "P7", "P8")]
	private ResultInfo[] m_ResultInfos = new ResultInfo[8];

	[SerializeField, JALVIBEX.Attributes.FollowEnum("Winner 1", "Winner 2")]
	private ResultInfo[] m_DrawResultInfos = new ResultInfo[2];

	[Header("Draw")]
	[SerializeField] private Transform m_DrawTransform = null;
	#endregion

	#region Private / Protected Constant Fields
	/// <summary>
	/// Animator parameter hashes, computed once per instance rather than on every call.
	/// </summary>
	private readonly int PLAYERS_HASH = Animator.StringToHash("Result_Players");
	private readonly int DRAW_HASH = Animator.StringToHash("Draw");
	#endregion

	#region Private / Protected Fields
	private Animator m_Animator = null;
	/// <summary>
	/// Set by OnAccept when P1 has points and read in OnFadeOutDone to decide whether the currency
	/// popup opens.
	/// </summary>
	private bool m_GoToCurrencyWindow = false;
	#endregion

	#region Private / Protected Static Fields
	#endregion

	#region Unity Functions
	/// <summary>
	/// Makes CheckPanelSounds do nothing on its first call, so no sound fires on the first Update
	/// frame.
	/// </summary>
	private bool m_SkipFirstSoundCheck = true;
	private UIResultCharacter m_WinningCharacter = null;
	private bool m_DrawTextActiveState = false;
	/// <summary>
	/// Latches, one per panel; once set, that panel's sound is not played again.
	/// </summary>
	private bool[] m_DrawPanelActiveState = new bool[2];
	private bool[] m_PanelActiveState = new bool[8];

	//-------------------------------------------------------------
	protected override bool CanAutoClose
	{
		get
		{
			// Auto-closing applies only to the master client of a connected online session.
			return OnlineManager.IsConnected && OnlineManager.IsMaster;
		}
	}
	//-------------------------------------------------------------
	protected override void Start()
	{
		base.Start();

		// Cached here for CheckPanelSounds, which runs from Update.
		m_Animator = GetComponent<Animator>();
	}
	//-------------------------------------------------------------
	protected override void Update()
	{
		base.Update();
		CheckPanelSounds();
	}
	#endregion

	#region Public Methods
	//-------------------------------------------------------------
	public override void Setup(int i_ControllerID)
	{
		base.Setup(i_ControllerID);

		m_TitleLabels.Localize(LocID.Title_TournamentResults);

		int playerIdx = 0;
		int players = PlayerManager.TotalPlayers;

		// Shows a panel for each player slot in use. For example, 3 players shows P1 to P3 and
		// hides P4 to P8.
		while (playerIdx < 8)
		{
			m_ResultInfos[playerIdx].m_GroupGO.SetActive(playerIdx < players);

			++playerIdx;
		}

		// Sprite sets indexed by colour scheme; all three are unloaded once every panel is filled.
		UIData mainFrameUI = UIData.Load<UIData>(UIID.HUDWindow_Frame);
		UIData controllerUI = UIData.Load<UIData>(UIID.Controller);
		UIData portraitFrameUI = UIData.Load<UIData>(UIID.HUDWindow_Ring);

		var infosOrderedByPoints = TournamentManager.SortedParticipantInfos;

		// ranking[i] is the rank of the i-th sorted participant. Equal totals share a rank, and
		// rank 0 is first place, which the draw tests below rely on.
		var ranking = RankingOrder.GetRanking(
			infosOrderedByPoints.Select(info => info.m_TotalPoints).ToArray()
		);

		// A draw means the top two share a rank. For example, totals 12, 12, 7 give ranking[0] ==
		// ranking[1].
		bool draw = ranking[0] == ranking[1];
		for (int i = 0; i < infosOrderedByPoints.Length; ++i)
		{
			MenuPlayerInfo menuInfo = PlayerManager.GetMenuInfoByID(
				infosOrderedByPoints[i].m_PlayerID, true, true);

			Color color = AT.ColorScheme.GetColor(menuInfo.ColorScheme);

			// Only the first sorted participant gets a 3D model.
			if (menuInfo.PlayerID == infosOrderedByPoints[0].m_PlayerID)
			{
				bool forceLoad = false;
				// Remote players in an online session get forced loading of their accessories;
				// local or offline players do not.
				if (OnlineManager.IsConnected && !menuInfo.IsMine)
				{
					forceLoad = true;
				}

				InstantiateWinner3D(menuInfo.m_SpawnData, forceLoad);
			}

			m_ResultInfos[i].m_ControllerGroupGO.SetActive(menuInfo.m_IsHuman);
			if (menuInfo.m_IsHuman)
			{
				// Player numbers are shown 1-based, so PlayerID 0 is passed as "1".
				LocalizationManager.Localize(
			m_ResultInfos[i].m_ControllerLabel, LocID.UI_PlayerLetter, (menuInfo.PlayerID + 1).ToString());
				m_ResultInfos[i].m_ControllerLabel.color = color;
				m_ResultInfos[i].m_ControllerImage.sprite =
					controllerUI.GetSpriteAt(menuInfo.ColorScheme);
			}

			m_ResultInfos[i].m_MainFrame.sprite =
				mainFrameUI.GetSpriteAt(menuInfo.ColorScheme);
			m_ResultInfos[i].m_ScoreLabel.text =
				infosOrderedByPoints[i].m_TotalPoints.ToString();

			string name = "";
			// Online humans show their network name unlocalized; everyone else shows the localized
			// character name.
			if (OnlineManager.IsConnected && menuInfo.m_IsHuman)
			{
				name = OnlineManager.GetNameByID(menuInfo.PlayerID);
				LocalizationManager.LocalizeCustom(m_ResultInfos[i].m_NameLabel, name);
			}
			else
			{
				name = menuInfo.m_SpawnData.m_CharacterData.DisplayedName;
				LocalizationManager.Localize(m_ResultInfos[i].m_NameLabel,
					menuInfo.m_SpawnData.m_CharacterData.DisplayedName);
			}

			// Panel 0 gets no portrait or rank badge; the leader is shown by the 3D character
			// instead.
			if (i > 0)
			{
				PlayerData skin = menuInfo.m_SpawnData.GetAlternateSkin();
				m_ResultInfos[i].m_PlayerImage.sprite = skin.m_Icon;

				m_ResultInfos[i].m_FramePortrait.sprite =
					portraitFrameUI.GetSpriteAt(menuInfo.ColorScheme);

				// The badge object comes from a pool whose name depends on the rank.
				Transform rankGO = Singleton<JALVIBEX.PoolManager>.Instance.Spawn(
					ProjectUtils.GetRankPoolName(ranking[i]));
				rankGO.SetParent(m_ResultInfos[i].m_RankingRoot, false);

				rankGO.localPosition = Vector3.zero;
				// The badge is tilted 20 degrees around z.
				rankGO.localRotation = Quaternion.Euler(0f, 0f, 20f);
				rankGO.localScale = Vector3.one;

				// In a draw, participants from index 2 onward who also tie for first get half-size
				// badges. For example, three players on 12 points gives the third badge a scale of
				// 0.5.
				if (draw && i > 1 && ranking[i] == 0)
				{
					rankGO.localScale = Vector3.one * 0.5f;
				}

				// Only badges for ranks above 2 get localized text by rank ID.
				if (ranking[i] > 2)
				{
					rankGO.GetComponent<LocalizedText>().Localize(
						ProjectUtils.GetRankLocID(ranking[i]));
				}
			}
		}

		if (draw)
		{
			// Fills the draw panels from the first two sorted participants, the same way as the
			// main panels but without rank badges.
			for (int i = 0; i < m_DrawResultInfos.Length; ++i)
			{
				MenuPlayerInfo menuInfo = PlayerManager.GetMenuInfoByID(
					infosOrderedByPoints[i].m_PlayerID, true, true);

				Color color = AT.ColorScheme.GetColor(menuInfo.ColorScheme);

				m_DrawResultInfos[i].m_ControllerGroupGO.SetActive(menuInfo.m_IsHuman);
				if (menuInfo.m_IsHuman)
				{
					LocalizationManager.Localize(
				m_DrawResultInfos[i].m_ControllerLabel, LocID.UI_PlayerLetter, (menuInfo.PlayerID + 1).ToString());
					m_DrawResultInfos[i].m_ControllerLabel.color = color;
					m_DrawResultInfos[i].m_ControllerImage.sprite =
						controllerUI.GetSpriteAt(menuInfo.ColorScheme);
				}

				m_DrawResultInfos[i].m_MainFrame.sprite =
					mainFrameUI.GetSpriteAt(menuInfo.ColorScheme);
				m_DrawResultInfos[i].m_ScoreLabel.text =
					infosOrderedByPoints[i].m_TotalPoints.ToString();

				string name = "";
				if (OnlineManager.IsConnected && menuInfo.m_IsHuman)
				{
					name = OnlineManager.GetNameByID(menuInfo.PlayerID);
					LocalizationManager.LocalizeCustom(m_DrawResultInfos[i].m_NameLabel, name);
				}
				else
				{
					name = menuInfo.m_SpawnData.m_CharacterData.DisplayedName;
					LocalizationManager.Localize(m_DrawResultInfos[i].m_NameLabel,
						menuInfo.m_SpawnData.m_CharacterData.DisplayedName);
				}

				PlayerData skin = menuInfo.m_SpawnData.GetAlternateSkin();
				m_DrawResultInfos[i].m_PlayerImage.sprite = skin.m_Icon;

				m_DrawResultInfos[i].m_FramePortrait.sprite =
					portraitFrameUI.GetSpriteAt(menuInfo.ColorScheme);
			}
		}

		Animator anim = GetComponent<Animator>();
		// Passes the participant count as a float along with the draw flag, so the animation can
		// choose the layout.
		anim.SetFloat(PLAYERS_HASH, infosOrderedByPoints.Length);
		anim.SetBool(DRAW_HASH, draw);

		UIData.Unload(mainFrameUI);
		UIData.Unload(controllerUI);
		UIData.Unload(portraitFrameUI);
	}
	//-------------------------------------------------------------
	void InstantiateWinner3D(SpawnData i_SpawnData, bool i_ForceLoad = false)
	{
		// Adds UIResultCharacter to the new instance to set up its accessories and win sounds.
		GameObject charGO = GameObject.Instantiate(
					i_SpawnData.m_CharacterData.Prefab);
		m_WinningCharacter = charGO.AddComponent<UIResultCharacter>();
		m_WinningCharacter.SetupAccessories(i_SpawnData, i_ForceLoad);
		m_WinningCharacter.SetSounds(i_SpawnData.m_CharacterData.m_WinResult);

		charGO.transform.SetParent(m_CharacterHolder, false);

		charGO.transform.localPosition = Vector3.zero;
		charGO.transform.localRotation = Quaternion.Euler(Vector3.up * PLAYER_ROTATION_Y);
		charGO.transform.localScale = Vector3.one;
	}
	#endregion

	#region Private / Protected Methods	
	//-------------------------------------------------------------
	private void CheckPanelSounds()
	{
		if (!m_SkipFirstSoundCheck)
		{	
			// While the idle-out state plays, no panel sounds fire.
			if (!m_Animator.GetCurrentAnimatorStateInfo(0).IsName(RESULT_IDLE_OUT_STATE))
			{
				// The winner's panel sounds when it becomes active. The other panels are activated
				// in Setup, so they sound instead when their x scale passes 0.001.
				if (m_ResultInfos[0].m_GroupGO.activeSelf && !m_PanelActiveState[0])
				{
					m_PanelActiveState[0] = true;
					WwiseManager.Play(SoundID.ui_result_tournament_final_winner);
				}

				for (int i = 1; i < m_ResultInfos.Length; i++)
				{
					if (m_ResultInfos[i].m_GroupGO.transform.localScale.x > 0.001f && !m_PanelActiveState[i])
					{
						m_PanelActiveState[i] = true;
						WwiseManager.Play(SoundID.ui_result_tournament_final_runnerup);
					}
				}

				for (int i = 0; i < m_DrawResultInfos.Length; i++)
				{
					// Draw panels also have to be active in the hierarchy, since their parent is
					// only shown in a draw.
					if (m_DrawResultInfos[i].m_GroupGO.activeInHierarchy && m_DrawResultInfos[i].m_GroupGO.transform.localScale.x > 0.001f && !m_DrawPanelActiveState[i])
					{
						m_DrawPanelActiveState[i] = true;
						WwiseManager.Play(SoundID.ui_result_tournament_final_runnerup);
					}
				}

				// The draw text sounds once its x scale passes half size.
				if (m_DrawTransform.gameObject.activeInHierarchy && m_DrawTransform.localScale.x > 0.5f && !m_DrawTextActiveState)
				{						
					m_DrawTextActiveState = true;
					WwiseManager.Play(SoundID.ui_result_tournament_final_draw);	
				}
			}
		}

		// Cleared after the check, so the skip covers exactly one call.
		if (m_SkipFirstSoundCheck)
			m_SkipFirstSoundCheck = false;
	}
	//-------------------------------------------------------------
	protected override void OnAccept(int i_ControllerID, string i_ActionName, bool i_PlaySound = true)
	{
		// Input is ignored during a transition and while a pause menu or reward popup is open.
		if (!m_IsInTransition)
		{
			if (Singleton<WindowManager>.Instance.GetWindow(WindowID.PauseMenuWindow) != null
				|| Singleton<WindowManager>.Instance.GetWindow(WindowID.RewardUnlockedPopup) != null) return;

			// Locks before closing so that no further input is handled during the fade.
			Lock(true);

			// If P1 scored, the currency popup opens after the fade-out. Otherwise the tournament
			// manager is told right away.
			if (TournamentManager.P1Info.m_TotalPoints > 0)
			{
				m_GoToCurrencyWindow = true;
			}
			else
			{
				TournamentManager.OnTournamentResultStartPressed();
			}

			Close();

			base.OnAccept(i_ControllerID, i_ActionName);
		}
	}
	//-------------------------------------------------------------
	protected override void OnBackButtonPressed(int i_ControllerID, bool i_PlaySound = true)
	{
	}
	//-------------------------------------------------------------
	protected override void OnFadeOutDone()
	{
		base.OnFadeOutDone();

		if (m_GoToCurrencyWindow)
		{
			// The popup is added first and then fetched by ID, so that it can be set up for the
			// main controller.
			WindowManager.Instance.AddWindow(WindowID.CurrencyObtainedPopup, -1, true);
			((BaseNavigationWindow)WindowManager.Instance.GetWindow(WindowID.CurrencyObtainedPopup)).Setup(GameManager.MainControllerID);
		}
	}
	//-------------------------------------------------------------
	protected override void AutoClose()
	{
		// Auto-closing behaves like an accept from the main controller.
		OnAccept(GameManager.MainControllerID, "Action");
	}
	//-------------------------------------------------------------
	private void CallWinAnimation()
	{
		m_WinningCharacter.CallWinAnimation();
	}
	#endregion
}
