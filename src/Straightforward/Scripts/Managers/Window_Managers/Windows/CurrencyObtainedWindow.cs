/*
 * Tournament result window that awards coins and plays sounds as its text appears. Setup reads the
 * current difficulty, multiplies player one's tournament points by the matching modifier, adds the
 * result to the coins and fills in the labels. Accepting or auto-closing locks the window,
 * notifies TournamentManager and closes it, while the back action is ignored. Each frame,
 * CheckPanelSounds plays a sound the first time each watched label becomes visible.
 */
using UnityEngine.UI;
using TMPro;
using UnityEngine;

public class CurrencyObtainedWindow : BaseNavigationWindow
{
	[Header("Currency Obtained Window")]
	[SerializeField]
	private TextMeshProUGUI m_TitleLabel;
	[SerializeField]
	private TextMeshProUGUI m_PlayerGainedLabel;
	[SerializeField]
	private TextMeshProUGUI m_CoinsLabel;
	[SerializeField]
	private TextMeshProUGUI m_OtherDescriptionLabel;
	[SerializeField]
	private TextMeshProUGUI m_TournamentPointsValueLabel;
	[SerializeField]
	private TextMeshProUGUI m_TournamentPointsTextLabel;
	[SerializeField]
	private TextMeshProUGUI m_DifficultyMultiValueLabel;
	[SerializeField]
	private TextMeshProUGUI m_DifficultyMultiTextLabel;
    [Header("Sounds")]
    [SerializeField]
    private TextMeshProUGUI m_CurrencyObtainedMain;
    [SerializeField]
    private TextMeshProUGUI[] m_CurrencyObtainedSecondary;

    /// <summary>
    /// Both arrays are indexed by the difficulty cast to int, so the difficulty values must fall
    /// within 0-2.
    /// </summary>
    private readonly float[] m_DifficultyModifiers = { 1, 1.5f, 2 };
    private readonly LocID[] m_DifficultyLocID = { LocID.UI_EasyDifficulty, LocID.UI_MediumDifficulty, LocID.UI_HardDifficulty };
    private bool m_MainSoundPlayer;
    private bool[] m_SecondarySoundPlayed;
    /// <summary>
    /// Makes the first Update skip sound checks entirely.
    /// </summary>
    private bool m_SkipFirstSoundCheck = true;

	/// <summary>
	/// Auto-close applies only to the online master client.
	/// </summary>
	protected override bool CanAutoClose { get { return OnlineManager.IsConnected && OnlineManager.IsMaster; } }

	protected override void Awake()
	{
		base.Awake();
        m_SecondarySoundPlayed = new bool[m_CurrencyObtainedSecondary.Length];
	}

    protected override void Update()
    {
        base.Update();
        CheckPanelSounds();
    }

    public override void Setup(int i_ControllerID)
	{
		base.Setup(i_ControllerID);
		InitLayout();
	}

	private void InitLayout()
	{
		// Get Current Difficulty
		var difficulty = Singleton<DifficultyManager>.Instance.GetCurrentDifficulty();
		var mod = m_DifficultyModifiers[(int)difficulty];

		// Calculate Total Points
		var totalTournamentPoints = TournamentManager.P1Info.m_TotalPoints;
		// The cast truncates: 120 points on medium gives 180, and 75 points gives 112.5, which
		// becomes 112.
		var totalDifficultyPoints = (int)(totalTournamentPoints * mod);

		// Give Player Money
		Singleton<AchievementManager>.Instance.AddCoins(totalDifficultyPoints);

		// Title Related
		LocalizationManager.Localize(m_TitleLabel, LocID.Title_CurrencyObtained);

		// Player Gained Aeolis Coins Label
		string playerName = OnlineManager.GetNameByID(0);
		string playerGainedCoins = LocalizationManager.GetString(LocID.Text_GainedCoinsTournament, playerName);
		LocalizationManager.LocalizeCustom(m_PlayerGainedLabel, playerGainedCoins);

        // Amount of Aeolis Coins Label
		string aeolisCoins = LocalizationManager.GetString(LocID.Text_GainedAeolisCoins, totalDifficultyPoints.ToString());
		LocalizationManager.LocalizeCustom(m_CoinsLabel, aeolisCoins);
        
		// Other Description Label
		LocalizationManager.Localize(m_OtherDescriptionLabel, LocID.Text_GainedCoinsTournament_Other, totalDifficultyPoints.ToString());

		// Tournement Points Value Label
		LocalizationManager.LocalizeCustom(m_TournamentPointsValueLabel, totalTournamentPoints.ToString());

		// Tournement Points Text Label
		LocalizationManager.Localize(m_TournamentPointsTextLabel, LocID.UI_TournamentPoints);

		// Difficluty Modifier Value Label
        LocalizationManager.LocalizeCustom(m_DifficultyMultiValueLabel, "x" + mod.ToString());

		// Dificulty Modifier Text Label
		LocalizationManager.Localize(m_DifficultyMultiTextLabel, m_DifficultyLocID[(int)difficulty]);
	}

    protected override void OnAccept(int i_ControllerID, string i_ActionName, bool i_PlaySound = true)
    {
        // Ignored during a transition. Otherwise the window locks, tells TournamentManager the
        // result was confirmed and closes before the base handling runs.
        if (m_IsInTransition) return;

        Lock(true);

        TournamentManager.OnTournamentResultStartPressed();
        Close();

        base.OnAccept(i_ControllerID, i_ActionName);
    }

    protected override void OnBackButtonPressed(int i_ControllerID, bool i_PlaySound = true)
    {
        // The back action is swallowed, so this window can be left only by accepting or by
        // auto-close.
        return;
    }

    protected override void AutoClose()
    {
        if (m_IsInTransition) return;

        Lock(true);

        TournamentManager.OnTournamentResultStartPressed();
        Close();

        base.AutoClose();
    }

    private void CheckPanelSounds()
    {
        if (!m_SkipFirstSoundCheck)
        {
            // An alpha above 0.001 counts as visible, and each flag makes its sound play once.
            if (m_CurrencyObtainedMain.color.a > 0.001f && !m_MainSoundPlayer)
            {
                m_MainSoundPlayer = true;
                WwiseManager.Play(SoundID.ui_result_tournament_aeolis_coins_earned);
            }

            for (int i = 0; i < m_CurrencyObtainedSecondary.Length; i++)
            {
                if (m_CurrencyObtainedSecondary[i].color.a > 0.001f && !m_SecondarySoundPlayed[i])
                {
                    m_SecondarySoundPlayed[i] = true;
                    WwiseManager.Play(SoundID.ui_result_tournament_text_body_appears);
                }
            }
        }
        
        // Cleared after the first frame so checks begin on the next Update.
        if (m_SkipFirstSoundCheck) m_SkipFirstSoundCheck = false;
    }
}
