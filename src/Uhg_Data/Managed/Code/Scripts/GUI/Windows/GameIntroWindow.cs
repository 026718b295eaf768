/*
 * Runs the intro window shown before a game. It has four panels: tutorial, tournament intro, team
 * reveal and countdown. Each Show method turns one panel on and the others off. While the tutorial
 * is running, Update watches the tutorial animator for state changes, counts them as steps and
 * reports each one to one registered callback, until the animator reaches its OUT state. The team
 * reveal is a coroutine: it builds one container per tournament participant, slides each to its
 * team side in turn, plays the out animation and then calls the given callback. Start fills the
 * game rules label from the settings.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TMPro;
using UnityEngine.Video;

public class GameIntroWindow : BaseWindow
{
	#region PRIVATE #############################################################################

	[Header("GameIntroWindow")]
	[SerializeField] private MultiText m_TitleTexts = null;

	[SerializeField] private Animator m_TutorialAnim = null;
	[SerializeField] private Animator m_TutoV2Anim = null;
	[SerializeField] private Animator m_CountdownAnim = null;
	[SerializeField] private Animator m_ShowTeamsAnimator = null;

	[SerializeField] private TextMeshProUGUI m_ObjectiveLabel = null;
	[SerializeField] private TextMeshProUGUI m_ObjectivePart2Label = null;
	[SerializeField] private VideoPlayer m_TutoVideoPlayer = null;
	[SerializeField] private VideoPlayer m_GameVideoPlayer = null;

	[Header("References")]
	[SerializeField] private TextMeshProUGUI m_GOLabel = null;
	[SerializeField] private TextMeshProUGUI m_LegendSkipLabel = null;
	[SerializeField] private TextMeshProUGUI m_LegendControl1Label = null;
	[SerializeField] private TextMeshProUGUI m_LegendControl2Label = null;
	[SerializeField] private TextMeshProUGUI m_GameRulesLabel = null;

	[Header("Tournament")]
	[SerializeField] private Animator m_TournamentAnimator = null;
	[SerializeField] private TextMeshProUGUI m_TournamentGamesLabel = null;

	[Header("Show Teams Sequence")]
	[SerializeField] private GameObject m_PlayerSelectionPrefab = null;
	[SerializeField] private GameObject m_CPUSelectionPrefab = null;
	[SerializeField] private RectTransform m_BlueTeamTarget = null;
	[SerializeField] private RectTransform m_RedTeamTarget = null;
	[SerializeField] private RectTransform m_TeamSelectionGroup = null;
	[SerializeField] private TextMeshProUGUI m_BlueTeamLabel = null;
	[SerializeField] private TextMeshProUGUI m_RedTeamLabel = null;

	/// <summary>
	/// Animator parameter hashes are computed once for use with SetTrigger and SetBool.
	/// </summary>
	private readonly int OUT_HASH = Animator.StringToHash("OUT");
	private readonly int SKIP_HASH = Animator.StringToHash("Skip");
	private readonly int OBJECTIVE_HASH = Animator.StringToHash("Obj");
	private const string OUT_TUTO_STATE_NAME = "PNL_TutoVideoV2_OUT";

	/// <summary>
	/// -1 means no state has been recorded yet, so the first Update only stores the hash and
	/// doesn't count a step.
	/// </summary>
	private int m_PreviousNameHash = -1;

	private bool m_IsTutoOver = false;
	private int m_TutoCurrentStep = 0;

	private System.Action m_OnTeamSequenceDone = null;
	private System.Action<int, bool> m_OnTutoStateChanged = null;
	private List<TeamSelectionContainer> m_TeamSelectionContainers = new List<TeamSelectionContainer>();

	#endregion

	#region METHODS #############################################################################

	private void Start()
	{
		UpdateGameRulesLabel();
	}

	protected override void Update()
	{
		base.Update();
		if(!m_IsTutoOver)
		{
			int scn = m_TutoV2Anim.GetCurrentAnimatorStateInfo(0).shortNameHash;
			// Counts a step only when the short name hash differs from the last frame's, so each
			// state change is reported once.
			if(m_PreviousNameHash != -1 && m_PreviousNameHash != scn)
			{
				m_IsTutoOver = m_TutoV2Anim.GetCurrentAnimatorStateInfo(0).IsName(OUT_TUTO_STATE_NAME);
				// The step sound is skipped for the first two changes (steps 0 and 1) and for the
				// change into the OUT state.
				if(m_TutoCurrentStep > 1 && !m_IsTutoOver)
				{
					WwiseManager.Play(SoundID.ui_tutorial_step_in);
				}
				// The callback gets the step index before the increment, so the first change
				// reports 0.
				m_OnTutoStateChanged?.Invoke(m_TutoCurrentStep, m_IsTutoOver);
				m_TutoCurrentStep++;
			}
			// Once m_IsTutoOver is true, the whole block stops running and no more steps are
			// counted.
			m_PreviousNameHash = scn;
		}
	}

	public void HideSkipLegend()
	{
		// Hides the label's parent, so the whole skip legend entry disappears.
		m_LegendSkipLabel.transform.parent.gameObject.SetActive(false);
	}

	//------------------------------------------------------
	// Tutorial
	//------------------------------------------------------
	public void ShowTutorial(VideoClip i_TutoClip)
	{
		m_TitleTexts.Localize(GameModeManager.Instance.Title);
		LocalizationManager.Localize(m_GOLabel, LocID.UI_Go);
		LocalizationManager.Localize(m_LegendControl1Label, LocID.UI_Vacuum);
		LocalizationManager.Localize(m_LegendControl2Label, LocID.UI_Blow);
		LocalizationManager.Localize(m_ObjectiveLabel, GameModeManager.Instance.MainDescription);
		m_TutoVideoPlayer.clip = i_TutoClip;
		// The objective video starts with the game mode's clip; SetTutoClip can replace it later.
		m_GameVideoPlayer.clip = GameModeManager.Instance.GameObjectiveClip;
		m_TutorialAnim.gameObject.SetActive(true);
		m_ShowTeamsAnimator.gameObject.SetActive(false);
		m_TournamentAnimator.gameObject.SetActive(false);
		m_CountdownAnim.gameObject.SetActive(false);
	}

	public void SetTutoClip(VideoClip i_Clip)
	{
		m_GameVideoPlayer.clip = i_Clip;
	}

	public void SetHasSecondObjective(bool i_SecondObjective)
	{
		m_TutoV2Anim.SetBool(OBJECTIVE_HASH, i_SecondObjective);
	}

	public void SetSecondObjectiveText(string i_LocID)
	{
		LocalizationManager.Localize(m_ObjectivePart2Label, i_LocID);
	}

	public void NextTuto()
	{
		WwiseManager.Play(SoundID.ui_tutorial_skip);
		// Advancing the animator causes a state change, which Update then counts as the next step.
		m_TutoV2Anim.SetTrigger(SKIP_HASH);
	}

	public void RegisterOnTutoStateChanged(System.Action<int, bool> i_OnTutoStateChanged)
	{
		// Replaces any earlier listener; only one callback is kept.
		m_OnTutoStateChanged = i_OnTutoStateChanged;
	}

	//------------------------------------------------------
	// Tournament
	//------------------------------------------------------
	public void ShowTournament()
	{
		LocalizationManager.Localize(m_TournamentGamesLabel, LocID.UI_IntroTournament, TournamentManager.NbOfGames.ToString());
		m_TutorialAnim.gameObject.SetActive(false);
		m_ShowTeamsAnimator.gameObject.SetActive(false);
		m_TournamentAnimator.gameObject.SetActive(true);
		m_CountdownAnim.gameObject.SetActive(false);
	}

	public void PlayTournamentOut()
	{
		m_TournamentAnimator.SetTrigger(OUT_HASH);
	}

	//------------------------------------------------------
	// Countdown
	//------------------------------------------------------
	public void ShowCountdown(bool i_ShowGameRules = true)
	{
		m_TutorialAnim.gameObject.SetActive(false);
		m_ShowTeamsAnimator.gameObject.SetActive(false);
		m_TournamentAnimator.gameObject.SetActive(false);
		m_CountdownAnim.gameObject.SetActive(true);

		if(!i_ShowGameRules)
		{
			// Only ever disables the label. Passing true doesn't enable it again, so once hidden
			// it stays hidden for this window.
			m_GameRulesLabel.enabled = false;
		}
	}

	public void PlayTutoOut()
	{
		// Cleared before the out trigger, so later tutorial state changes are no longer reported
		// to the listener.
		m_OnTutoStateChanged = null;
		m_TutorialAnim.SetTrigger(OUT_HASH);
	}

	//------------------------------------------------------
	// Teams Selection Sequence
	//------------------------------------------------------
	public void ShowTeamSelectionSequence(System.Action i_OnSequenceDone, float i_InitialDelay, float i_DelaySequenceDone)
	{
		m_TutorialAnim.gameObject.SetActive(false);
		m_ShowTeamsAnimator.gameObject.SetActive(true);
		m_TournamentAnimator.gameObject.SetActive(false);
		m_CountdownAnim.gameObject.SetActive(false);

		LocalizationManager.Localize(m_BlueTeamLabel, LocID.UI_BlueTeam);
		LocalizationManager.Localize(m_RedTeamLabel, LocID.UI_RedTeam);

		m_OnTeamSequenceDone = i_OnSequenceDone;

		StartCoroutine(TeamSelectionSequence(i_InitialDelay, i_DelaySequenceDone));
	}

	//------------------------------------------------------
	// Game Rules
	//------------------------------------------------------
	private void UpdateGameRulesLabel()
	{
		// In time mode, GameTimeOption is taken as seconds and shown as m:ss. For example, 150
		// gives minutes Floor(2.5)=2 and seconds 150%60=30, so "2:30"; 65 gives "1:05". In stock
		// mode, TargetStock is shown as a plain number.
		LocID gameRulesLocID = SettingsManager.IsTimeBased ? LocID.UI_GameRules_Time : LocID.UI_GameRules_Stock;
		float locValue = SettingsManager.IsTimeBased ? SettingsManager.GameTimeOption : SettingsManager.TargetStock;

		string suffix = locValue.ToString();
		if(SettingsManager.IsTimeBased)
		{
			float minutes = Mathf.Floor(locValue / 60f);
			float seconds = Mathf.Floor(locValue % 60f);
			suffix = minutes.ToString() + ":" + seconds.ToString("00");
		}
		LocalizationManager.Localize(m_GameRulesLabel, gameRulesLocID, suffix);
	}

	//------------------------------------------------------
	// Sequence
	//------------------------------------------------------
	private IEnumerator TeamSelectionSequence(float i_InitialDelay, float i_DelaySequenceDone)
	{
		//--Create TeamSelectionContainer-----------------
		UIData controllerData = UIData.Load<UIData>(UIID.Controller);
		UIData cpuData = UIData.Load<UIData>(UIID.CPUController);
		TournamentManager.ParticipantInfo[] infos = TeamLevelManager.TournamentParticipants;
		foreach(TournamentManager.ParticipantInfo info in infos)
		{
			bool isHuman = info.m_IsHuman;
			// Humans and CPUs get different prefabs and different controller UI data.
			GameObject playerSelection = Instantiate(isHuman ? m_PlayerSelectionPrefab : m_CPUSelectionPrefab);
			// Passing false keeps the prefab's local layout under the group instead of its world
			// position.
			playerSelection.transform.SetParent(m_TeamSelectionGroup, false);
			TeamSelectionContainer container = playerSelection.GetComponent<TeamSelectionContainer>();
			container.Setup(info.m_PlayerID, info.m_ColorScheme, isHuman, isHuman ? controllerData : cpuData);
			if(isHuman)
			{
				// Arrows are turned off on human containers only.
				container.DisableArrows();
			}
			m_TeamSelectionContainers.Add(container);
		}
		// Every container is set up before this point, which comes before the first yield, so the
		// UI data is unloaded before the sequence waits.
		UIData.Unload(cpuData);
		UIData.Unload(controllerData);
		//-------------------------------------------------

		yield return new WaitForSeconds(i_InitialDelay);


		// Teams are assigned one participant at a time, 0.1 seconds apart, in the order of the
		// participants array.
		for(int i = 0; i < infos.Length; i++)
		{
			// Each participant's team is read from their menu info.
			AssignTeam(infos[i].m_PlayerID, PlayerManager.GetMenuInfoByID(infos[i].m_PlayerID, true, true).m_TeamID);
			yield return new WaitForSeconds(0.1f);
		}

		yield return new WaitForSeconds(i_DelaySequenceDone);
		// After the final delay the panel plays its OUT animation; the callback fires 0.3 seconds
		// later.
		m_ShowTeamsAnimator.SetTrigger(OUT_HASH);

		yield return new WaitForSeconds(0.3f);
		m_OnTeamSequenceDone?.Invoke();
	}

	private void AssignTeam(int i_PlayerID, TeamID i_TeamID)
	{
		// First needs a container with this player ID to exist; it throws rather than returning
		// null when none matches.
		TeamSelectionContainer container = m_TeamSelectionContainers.First(x => x.PlayerIndex == i_PlayerID);
		if(container != null)
		{
			float targetPos = 0f;
			// Any TeamID other than Blue or Red keeps a target of 0.
			switch(i_TeamID)
			{
				// The target is the world-space x of the team's marker transform.
				case TeamID.Blue: targetPos = m_BlueTeamTarget.position.x; break;
				case TeamID.Red: targetPos = m_RedTeamTarget.position.x; break;
			}

			container.AssignTeam(i_TeamID, targetPos);
		}
	}

	#endregion
}
