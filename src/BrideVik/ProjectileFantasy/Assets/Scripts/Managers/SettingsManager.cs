using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Rules of the next game: time or points limit, game length of the random rules, chaos, power-ups,
/// and the rounds of the points games where the last one standing wins the round.
/// </summary>
public static class SettingsManager
{
#region Types

	/// <summary>Game rules. Rule0 and Rule1 are the two rules that the random rules draw from.</summary>
	public enum GameRules
	{
		Time,
		Points,
		Random,

		Rule0 = Time,
		Rule1 = Points,
	}

	public enum GameLength { Short, Average, Long }

	public enum ChaosType { Off, On, Extreme }

#endregion
#region Fields

	private const float		DEFAULT_GAME_TIME		= 120f;					/// <summary>Default time limit.</summary>
	private const float		MIN_GAME_TIME			= 60f;					/// <summary>Shortest time limit.</summary>
	private const float		MAX_GAME_TIME			= 300f;					/// <summary>Longest time limit.</summary>
	private const float		DEFAULT_ROUND_OVER_TIME	= 3f;					/// <summary>Time between the end of a round and the next one without rounds data.</summary>

	private static readonly float[]	LENGTH_GAME_TIMES	= { 90f, 120f, 180f };		/// <summary>Time limit of each game length.</summary>
	private static readonly LocID[]	LENGTH_LOC_IDS		= { LocID.Setting_GameLength_Short, LocID.Setting_GameLength_Average, LocID.Setting_GameLength_Long };
	private static readonly GameMode[] ROUNDS_MODES		= { GameMode.PerfectStorm, GameMode.Dodgeball, GameMode.SnowBallFight };	/// <summary>Modes played in rounds when points based.</summary>

	private static GameRules	m_DisplayedGameRules	= GameRules.Time;		/// <summary>Rules chosen in the menus.</summary>
	private static GameRules	m_CurrentGameRules		= GameRules.Time;		/// <summary>Rules of the game played.</summary>
	private static float		m_GameTime				= DEFAULT_GAME_TIME;	/// <summary>Time limit.</summary>
	private static int			m_TargetStock			= 3;					/// <summary>Points to reach.</summary>
	private static GameLength	m_GameLength			= GameLength.Average;	/// <summary>Length of the random rules games.</summary>
	private static ChaosType	m_ChaosType				= ChaosType.On;			/// <summary>Chaos mode.</summary>
	private static bool			m_PowerupsEnabled		= true;					/// <summary>If power-ups appear.</summary>

	private static bool			m_RoundOver;									/// <summary>If the current round is over.</summary>
	private static bool			m_GameCompleted;								/// <summary>If a round winner reached the points to reach.</summary>
	private static Dictionary<int, int> m_RoundsWon = new Dictionary<int, int>();	/// <summary>Rounds won by player or by team.</summary>

	/// <summary>Raised when a round ends.</summary>
	public static Action m_OnRoundOver;
	/// <summary>Raised when the players are sent back for a new round.</summary>
	public static Action m_OnNewRoundStart;

#endregion
#region Properties

	public static GameRules	CurrentGameRules	{ get { return m_CurrentGameRules; } }
	public static GameRules	DisplayedGameType	{ get { return m_DisplayedGameRules; } }
	public static bool		IsDisplayedRandom	{ get { return m_DisplayedGameRules == GameRules.Random; } }
	public static bool		IsTimeBased			{ get { return m_CurrentGameRules == GameRules.Time; } }
	public static bool		IsPointsBased		{ get { return m_CurrentGameRules == GameRules.Points; } }
	public static float		GameTimeOption		{ get { return m_GameTime; } }
	public static int		TargetStock			{ get { return m_TargetStock; } }
	public static GameLength GetGameLength		{ get { return m_GameLength; } }
	public static ChaosType	GetChaosType		{ get { return m_ChaosType; } }
	public static bool		IsChaosOn			{ get { return m_ChaosType != ChaosType.Off; } }
	public static bool		IsChaosExtreme		{ get { return m_ChaosType == ChaosType.Extreme; } }
	public static bool		PowerupsEnabled		{ get { return m_PowerupsEnabled; } }

	/// <summary>If the game is played in rounds: a points game of a mode where the fallen wait for the next round.</summary>
	public static bool		HasRounds			{ get { return IsPointsBased && Array.IndexOf(ROUNDS_MODES, GameModeManager.CurrentGameMode) != -1; } }
	public static bool		RoundOver			{ get { return m_RoundOver; } }
	public static bool		GameCompleted		{ get { return m_GameCompleted; } }

	public static string DisplayedGameRulesText
	{
		get
		{
			switch (m_DisplayedGameRules)
			{
				case GameRules.Points: return LocalizationManager.GetString(LocID.Setting_GameRules_Points);
				case GameRules.Random: return LocalizationManager.GetString(LocID.Setting_Random);
				default: return LocalizationManager.GetString(LocID.Setting_GameRules_Time);
			}
		}
	}

	public static string DisplayedGameLengthText { get { return LocalizationManager.GetString(LENGTH_LOC_IDS[(int)m_GameLength]); } }

#endregion
#region Methods - Rules

	/// <summary>
	/// Prepares the rules of the game about to be loaded: the random rules draw the rules of this game
	/// and take their time or points from the game length.
	/// </summary>
	public static void Setup()
	{
		m_RoundOver = false;
		m_GameCompleted = false;
		m_RoundsWon.Clear();

		if (IsDisplayedRandom)
		{
			m_CurrentGameRules = TournamentManager.NextRandomRules;
			if (m_CurrentGameRules == GameRules.Time)
			{
				m_GameTime = LENGTH_GAME_TIMES[(int)m_GameLength];
			}
			else
			{
				int defaultFirstTo;
				int[] values = GetFirstToValues(out defaultFirstTo);
				int index = Mathf.Max(0, Array.IndexOf(values, defaultFirstTo)) + (int)m_GameLength - (int)GameLength.Average;
				m_TargetStock = values.Length > 0 ? values[Mathf.Clamp(index, 0, values.Length - 1)] : defaultFirstTo;
			}
		}
		else
		{
			m_CurrentGameRules = m_DisplayedGameRules;
		}
	}

	public static void SetGameRules(GameRules i_GameRules)
	{
		m_DisplayedGameRules = i_GameRules;
		if (i_GameRules != GameRules.Random)
		{
			m_CurrentGameRules = i_GameRules;
		}
	}

	public static void ForceTimeGameRules()
	{
		SetGameRules(GameRules.Time);
	}

	/// <summary>
	/// Changes the rules shown in the menus.
	/// </summary>
	/// <param name="i_Increase">Next or previous rules.</param>
	/// <param name="i_AllowRandom">If the random rules are offered (tournaments).</param>
	public static void UpdateGameRules(bool i_Increase, bool i_AllowRandom = false)
	{
		int count = i_AllowRandom ? 3 : 2;
		int rules = ((int)m_DisplayedGameRules + (i_Increase ? 1 : count - 1)) % count;
		SetGameRules((GameRules)rules);
	}

	public static void SetGameTime(float i_GameTime)
	{
		if (i_GameTime > MAX_GAME_TIME)
		{
			i_GameTime = MIN_GAME_TIME;
		}
		else if (i_GameTime < MIN_GAME_TIME)
		{
			i_GameTime = MAX_GAME_TIME;
		}

		m_GameTime = i_GameTime;
	}

	public static void SetStockOrFirstTo(int i_Stock)
	{
		m_TargetStock = i_Stock;
	}

	/// <summary>Sets the points to reach to the default of the current mode.</summary>
	public static void SetInitialFirstTo()
	{
		int defaultFirstTo;
		GetFirstToValues(out defaultFirstTo);
		m_TargetStock = defaultFirstTo;
	}

	/// <summary>Goes to the next or previous points to reach of the current mode.</summary>
	public static void IncrementStockOrFirstTo(bool i_Increase)
	{
		int defaultFirstTo;
		int[] values = GetFirstToValues(out defaultFirstTo);
		if (values.Length == 0)
		{
			return;
		}

		int index = Array.IndexOf(values, m_TargetStock);
		if (index == -1)
		{
			index = Mathf.Max(0, Array.IndexOf(values, defaultFirstTo));
		}
		else
		{
			index = (index + (i_Increase ? 1 : values.Length - 1)) % values.Length;
		}

		m_TargetStock = values[index];
	}

	public static void SetInitialLength()
	{
		m_GameLength = GameLength.Average;
	}

	public static void SetGameLength(GameLength i_GameLength)
	{
		m_GameLength = i_GameLength;
	}

	public static void IncrementGameLength(bool i_Increase)
	{
		int count = LENGTH_LOC_IDS.Length;
		m_GameLength = (GameLength)(((int)m_GameLength + (i_Increase ? 1 : count - 1)) % count);
	}

	public static void SetChaosType(ChaosType i_ChaosType)
	{
		m_ChaosType = i_ChaosType;
	}

	/// <summary>Goes to the next or previous chaos mode; extreme only once unlocked.</summary>
	public static void UpdateChaosMode(bool i_Increase)
	{
		int count = UnlockableManager.IsChaosExtremeUnlocked ? 3 : 2;
		int chaos = Mathf.Min((int)m_ChaosType, count - 1);
		m_ChaosType = (ChaosType)((chaos + (i_Increase ? 1 : count - 1)) % count);
	}

	public static void SetPowerups(bool i_Enabled)
	{
		m_PowerupsEnabled = i_Enabled;
	}

	public static void UpdatePowerups(bool i_Increase)
	{
		m_PowerupsEnabled = !m_PowerupsEnabled;
	}

	private static int[] GetFirstToValues(out int i_Default)
	{
		int[] values = Singleton<GameModeManager>.Instance.GetFirstToValues(GameModeManager.CurrentGameMode, out i_Default);
		return values ?? new int[0];
	}

#endregion
#region Methods - Rounds

	/// <summary>
	/// A player fell in a game played in rounds: the round ends when one player (or one team) is left standing.
	/// </summary>
	public static void OnPlayerDeath(int i_PlayerID)
	{
		if (m_RoundOver || m_GameCompleted || (OnlineManager.IsConnected && !OnlineManager.IsMaster))
		{
			return;
		}

		int winningPlayerID = -1;
		TeamID winningTeam = TeamID.NONE;
		bool isRoundOver;

		List<InGamePlayerInfo> players = PlayerManager.InGamePlayers;
		if (Singleton<GameModeManager>.Instance.IsTeamMode)
		{
			int blueAlive = 0;
			int redAlive = 0;
			for (int i = 0; i < players.Count; i++)
			{
				if (players[i].m_Player != null && players[i].m_Player.IsAlive)
				{
					if (players[i].TeamID == TeamID.Blue)
					{
						blueAlive++;
					}
					else if (players[i].TeamID == TeamID.Red)
					{
						redAlive++;
					}
				}
			}

			isRoundOver = blueAlive == 0 || redAlive == 0;
			if (blueAlive > 0)
			{
				winningTeam = TeamID.Blue;
			}
			else if (redAlive > 0)
			{
				winningTeam = TeamID.Red;
			}
		}
		else
		{
			int alive = 0;
			for (int i = 0; i < players.Count; i++)
			{
				if (players[i].m_Player != null && players[i].m_Player.IsAlive)
				{
					alive++;
					winningPlayerID = players[i].PlayerID;
				}
			}

			isRoundOver = alive <= 1;
			if (alive == 0)
			{
				winningPlayerID = -1;
			}
		}

		if (!isRoundOver)
		{
			return;
		}

		if (OnlineManager.IsConnected)
		{
			OnlineManager.RemoteRoundOver(winningPlayerID, winningTeam);
		}
		else
		{
			SetupEndRound(winningPlayerID, winningTeam);
		}
	}

	/// <summary>
	/// Ends the round: its winner (a player, or a team) scores a point; the game is completed when the points
	/// to reach are reached, else a new round starts after the rounds data's delay.
	/// </summary>
	/// <param name="i_WinningPlayerID">Winner of the round, -1 for none.</param>
	/// <param name="i_TeamID">Winning team in team modes, NONE otherwise.</param>
	public static void SetupEndRound(int i_WinningPlayerID, TeamID i_TeamID)
	{
		if (m_RoundOver || m_GameCompleted)
		{
			return;
		}

		m_RoundOver = true;

		int winnerKey = i_TeamID != TeamID.NONE ? (int)i_TeamID : i_WinningPlayerID;
		bool isTeamWin = i_TeamID != TeamID.NONE;
		if (isTeamWin || i_WinningPlayerID >= 0)
		{
			int roundsWon;
			m_RoundsWon.TryGetValue(winnerKey, out roundsWon);
			m_RoundsWon[winnerKey] = ++roundsWon;
			m_GameCompleted = roundsWon >= m_TargetStock;

			if (isTeamWin)
			{
				TeamScoreManager.Instance.AddScore(i_TeamID, 1);
			}
			else
			{
				ScoreManager.Instance.AddScore(i_WinningPlayerID, 1, false);
			}
		}

		if (m_OnRoundOver != null)
		{
			m_OnRoundOver();
		}

		if (m_GameCompleted)
		{
			if (Singleton<GameManager>.Exists() && GameManager.IsInGameState && OnlineManager.IsModifiable)
			{
				Singleton<GameManager>.Instance.ForceGameOver();
			}
		}
		else if (SceneSingleton<LevelManager>.Exists())
		{
			LevelManager levelManager = SceneSingleton<LevelManager>.Instance;
			float delay = levelManager.RoundsData != null ? levelManager.RoundsData.m_RoundOverDuration : DEFAULT_ROUND_OVER_TIME;
			levelManager.StartCoroutine(StartNewRound(delay));
		}
	}

	private static IEnumerator StartNewRound(float i_Delay)
	{
		yield return new WaitForSeconds(i_Delay);

		if (m_GameCompleted)
		{
			yield break;
		}

		m_RoundOver = false;

		List<InGamePlayerInfo> players = PlayerManager.InGamePlayers;
		for (int i = 0; i < players.Count; i++)
		{
			JALVIBEX.Player player = players[i].m_Player;
			if (player != null && (!OnlineManager.IsConnected || player.photonView.IsMine))
			{
				player.StartRespawn();
			}
		}

		if (m_OnNewRoundStart != null)
		{
			m_OnNewRoundStart();
		}
	}

#endregion
}
