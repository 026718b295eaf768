/*
 * Keeps a tournament's state in static fields: the ordered list of game modes, the participants
 * with their points, the index of the next game and win/MVP streaks. StartTournament resets the
 * index and seeds the streaks. It may fill random rules, then builds the participant and CPU
 * lists, and SetGameModes builds the mode and participant tables from them. Then it starts the
 * first game locally or, online, through the master. After each game, OnGameEnd advances the
 * index. Past the last mode, it scores with ProcessScores. Otherwise it opens the progress window,
 * whose ProgressEnd calls are counted until m_OnAllProgressDone fires.
 */
using System.Collections.Generic;
using System.Linq;
using JALVIBEX;
using UnityEngine;

public static class TournamentManager
{
	public enum GameSelection { Random, Custom };
	public enum GameTypes { Mixed, FreeForAll_Only, Team_Only };
	
	/// <summary>
	/// Bounds for the game count that SetNbOfGames passes to Wrap; m_RandomRules below has room for
	/// the maximum of 8.
	/// </summary>
	private const int MIN_NB_OF_GAMES = 3;
	private const int MAX_NB_OF_GAMES = 8;
	private const int INITIAL_NB_OF_GAMES = 3;

	/// <summary>
	/// Score record per participant: m_TotalPoints accumulates over the tournament, while m_Gains
	/// and m_MVPGains are overwritten with the amounts awarded by the latest ProcessScores.
	/// </summary>
	public struct ParticipantInfo
	{
		public bool m_IsHuman;
		public int m_PlayerID;
		public int m_ColorScheme;
		public int m_TotalPoints;
		public int m_Gains;
		public int m_MVPGains;

		public ParticipantInfo(bool i_IsHuman, int i_PlayerID, int i_ColorScheme)
		{
			m_IsHuman = i_IsHuman;
			m_PlayerID = i_PlayerID;
			m_ColorScheme = i_ColorScheme;
			m_TotalPoints = 0;
			m_Gains = 0;
			m_MVPGains = 0;
		}

		/// <summary>
		/// Total as it stood before the latest award, e.g. total 12 with gains 5 and MVP gains 3
		/// gives 4.
		/// </summary>
		public int PointsBeforeGains => m_TotalPoints - m_Gains - m_MVPGains;
	}
	
	/// <summary>
	/// Invoked by ProgressEnd once every participant has reported.
	/// </summary>
	public static System.Action m_OnAllProgressDone;

	private static int m_NbOfGames = INITIAL_NB_OF_GAMES;
	
	/// <summary>
	/// Index into m_TournamentModes of the game to play next; it equals the array length once the
	/// tournament is over.
	/// </summary>
	private static int m_CurrentModeIndex;

	/// <summary>
	/// Zero means no count has been chosen yet; UpdateNbOfParticipants then starts from 6.
	/// </summary>
	private static int m_NbOfParticipants = 0;

	/// <summary>
	/// Reset by OnGameEnd before each progress window so ProgressEnd can count up to the
	/// participant total again.
	/// </summary>
	private static int m_ProgressDoneCount;

	private static GameSelection m_GameSelection = GameSelection.Random;
	private static GameTypes m_GameTypes = GameTypes.Mixed;
	
	private static GameMode[] m_TournamentModes;

	private static ParticipantInfo[] m_ParticipantInfos;

	/// <summary>
	/// Slot 0 is blue and slot 1 is red; -2 means not yet set (seeded by StartTournament), -1 means
	/// broken, and any other value is a player ID.
	/// </summary>
	private static int[] m_WinOrMVPStreaks = new int[2];
	
	/// <summary>
	/// Enum sizes let the Update methods cycle through every value.
	/// </summary>
	private static readonly int NB_OF_GAME_SELECTION = System.Enum.GetNames(typeof(GameSelection)).Length;
	private static readonly int NB_OF_GAME_TYPES = System.Enum.GetNames(typeof(GameTypes)).Length;

	public static bool TournamentCompleted => m_CurrentModeIndex >= m_TournamentModes.Length;

	public static int NbOfGames => m_NbOfGames;
	
	/// <summary>
	/// Is -1 before the first game has ended.
	/// </summary>
	public static int PreviousModeIndex => m_CurrentModeIndex - 1;

	public static int CurrentModeIndex => m_CurrentModeIndex;

	public static int BlueWinOrMVPStreak => m_WinOrMVPStreaks[0];

	public static int RedWinOrMVPStreak => m_WinOrMVPStreaks[1];

	// Random rules
	static int[] m_RandomRules = new int[8];

	/// <summary>
	/// Reads the rule that ProcessRandomRules assigned to the upcoming game; for an index beyond
	/// the table, the int overload of Random.Range excludes 2, so it yields rule 0 or 1.
	/// </summary>
	public static SettingsManager.GameRules NextRandomRules
	{
		get
		{
			if (m_CurrentModeIndex >= m_RandomRules.Length)
			{
				return (SettingsManager.GameRules) Random.Range(0, 2);
			}
			
			return (SettingsManager.GameRules) m_RandomRules[m_CurrentModeIndex];
		}
	}

	public static GameSelection CurrentGameSelection => m_GameSelection;
	public static GameTypes CurrentGameTypes => m_GameTypes;
	public static GameMode[] SelectedGameModes => m_TournamentModes;
	/// <summary>
	/// GameMode.COUNT stands for "no previous game" while the index is still 0.
	/// </summary>
	public static GameMode PreviousGameMode => m_CurrentModeIndex <= 0 ? GameMode.COUNT : m_TournamentModes[m_CurrentModeIndex - 1];
	public static GameMode NextGameMode => m_TournamentModes[m_CurrentModeIndex];

	public static int NbOfParticipants => m_NbOfParticipants;

	/// <summary>
	/// OrderByDescending is a stable sort, so tied totals keep array order, with humans before CPUs
	/// as SetGameModes builds it; the next property breaks ties by ascending player ID instead.
	/// </summary>
	public static ParticipantInfo[] SortedParticipantInfos => m_ParticipantInfos.OrderByDescending(info => info.m_TotalPoints).ToArray();
	public static ParticipantInfo[] SortedParticipantInfosWithIDs => m_ParticipantInfos.OrderByDescending(info => info.m_TotalPoints).ThenBy(info => info.m_PlayerID).ToArray();

	public static ParticipantInfo[] ParticipantInfos => m_ParticipantInfos;
	
	/// <summary>
	/// Looks for player ID 0; when none exists, the default struct is returned, which also reports
	/// ID 0 and zero points.
	/// </summary>
	public static ParticipantInfo P1Info
	{
		get
		{
			for (int i = 0; i < m_ParticipantInfos.Length; i++)
			{
				if (m_ParticipantInfos[i].m_PlayerID == 0)
				{
					return m_ParticipantInfos[i];
				}
			}
			
			return new ParticipantInfo();
		}
	}

	public static int GetParticipantTotalPoints(int i_PlayerID)
	{
		return GetParticipantInfoByID(i_PlayerID).m_TotalPoints;
	}
	
	/// <summary>
	/// Gives the last award only, not the total, with the MVP bonus added unless the caller asks
	/// otherwise; an unknown ID yields 0.
	/// </summary>
	public static int GetParticipantGains(int i_PlayerID, bool i_IncludeMVP = true)
	{
		int gains = GetParticipantInfoByID(i_PlayerID).m_Gains;

		if (i_IncludeMVP) { gains += GetParticipantMVPGains(i_PlayerID); }

		return gains;
	}

	public static int GetParticipantMVPGains(int i_PlayerID)
	{
		return GetParticipantInfoByID(i_PlayerID).m_MVPGains;
	}

	/// <summary>
	/// ParticipantInfo is a struct, so this returns a copy; code that writes scores uses
	/// GetParticipantInfoIndexByID and indexes the array instead.
	/// </summary>
	private static ParticipantInfo GetParticipantInfoByID(int i_PlayerID)
	{
		for (int i = 0; i < m_ParticipantInfos.Length; i++)
		{
			if (m_ParticipantInfos[i].m_PlayerID == i_PlayerID)
			{
				return m_ParticipantInfos[i];
			}
		}

		return new ParticipantInfo();
	}

	/// <summary>
	/// Returns -1 when the ID is absent; ProcessScores logs an error and skips that player.
	/// </summary>
	private static int GetParticipantInfoIndexByID(int i_PlayerID)
	{
		for (int i = 0; i < m_ParticipantInfos.Length; i++)
		{
			if (m_ParticipantInfos[i].m_PlayerID == i_PlayerID)
			{
				return i;
			}
		}

		return -1;
	}

	/// <summary>
	/// With Custom selection this does not call SetGameModes, so an earlier call with explicit
	/// modes must already have set the modes and participants.
	/// </summary>
	public static void StartTournament()
	{
		ResetAll();

		for (int i = 0; i < m_WinOrMVPStreaks.Length; ++i)
		{
			// -2 marks each streak as unset so the first scored game can claim it.
			m_WinOrMVPStreaks[i] = -2;
		}

		if (SettingsManager.IsDisplayedRandom)
		{
			ProcessRandomRules();
		}
		
		// Participant and CPU lists are built before SetGameModes, which copies them into
		// m_ParticipantInfos.
		PlayerManager.Instance.ForceParticipants(m_NbOfParticipants);
		PlayerManager.CreateCPUInfos();

		if (m_GameSelection == GameSelection.Random)
		{
			SetGameModes();
		}

		// Online, only the master triggers the start; other clients do nothing here.
		if (OnlineManager.IsConnected)
		{
			if (OnlineManager.IsMaster)
			{
				OnlineManager.RemoteStartTournament();
			}
		}
		else
		{
			GameModeManager.Instance.SetGameMode(NextGameMode);
			GameManager.Instance.StartGame(true);
			WwiseManager.Play(SoundID.ui_menu_navigation_forward_important);
		}
	}

	/// <summary>
	/// Only rewinds the game index; participants and streaks are rebuilt by StartTournament and
	/// SetGameModes.
	/// </summary>
	public static void ResetAll()
	{
		m_CurrentModeIndex = 0;
	}
	
	/// <summary>
	/// Starts the next game after the progress screen, using false where the first game in
	/// StartTournament passes true.
	/// </summary>
	public static void OnProgressStartPressed()
	{
		PlayerManager.ResetInGamePlayers();
		
		WwiseManager.Play(SoundID.stop_music_result);
		WwiseManager.UnloadBank(GameManager.Instance.SoundbankLoaded);
		
		GameModeManager.Instance.SetGameMode(NextGameMode);

		if (OnlineManager.IsConnected)
		{
			if (OnlineManager.IsMaster)
			{
				OnlineManager.StartLoadGame();
			}

		}
		else
		{
			GameManager.Instance.StartGame(false);
		}
	}

	public static void OnTournamentResultStartPressed()
	{
		if (OnlineManager.IsConnected)
		{
			OnlineManager.ReturnToLobby(false);
		}
		else
		{
			GameManager.Instance.EndGameReturn(true, GameManager.GameState.GameSelection, true);
		}
	}

	/// <summary>
	/// Sets the count directly, without the Wrap bounds that SetNbOfGames applies.
	/// </summary>
	public static void ForceNbOfGames(int i_NbOfGames)
	{
		m_NbOfGames = i_NbOfGames;
	}
	
	public static void SetNbOfGames(bool i_Increase)
	{
		m_NbOfGames = m_NbOfGames + (i_Increase ? 1 : -1);
		m_NbOfGames = m_NbOfGames.Wrap(MIN_NB_OF_GAMES, MAX_NB_OF_GAMES);
	}
	
	/// <summary>
	/// The index is advanced before the completion check, e.g. with 3 games the third end raises it
	/// to 3, which equals the array length.
	/// </summary>
	public static void OnGameEnd()
	{
		WindowManager.Instance.CloseWindow(WindowID.EndGameStatsWindow, true);
		m_CurrentModeIndex++;

		if (TournamentCompleted)
		{
			ProcessScores();
			GameManager.Instance.StartTournamentCutscene();

			AnalyticsHandler.SendTournamentEnd();
		}
		else
		{
			if (OnlineManager.IsConnected)
			{
				WindowManager.Instance.RemoveAllExcept();
			}
			
			m_ProgressDoneCount = 0;

			WindowManager.Instance.AddWindow(WindowID.TournamentProgressWindow);
			((TournamentProgressWindow)WindowManager.Instance.GetWindow(WindowID.TournamentProgressWindow)).Setup(GameManager.Exists() ? GameManager.MainControllerID : 0);
		}
	}

	/// <summary>
	/// Called with no modes, it draws a random list of m_NbOfGames modes filled from the last slot
	/// backwards; either way it rebuilds the participant table with zero points.
	/// </summary>
	public static void SetGameModes(params GameMode[] i_GameModes)
	{
		if (i_GameModes.Length == 0)
		{
			m_TournamentModes = new GameMode[m_NbOfGames];
			
			bool showFFAModes = m_GameTypes == GameTypes.FreeForAll_Only || m_GameTypes == GameTypes.Mixed;
			bool showTeamModes = m_GameTypes == GameTypes.Team_Only || m_GameTypes == GameTypes.Mixed;
			List<GameMode> enabledModes = GameModeManager.GetGameModes(true, showFFAModes, showTeamModes);
			// Pool of unused indices shared across the loop, so modes do not repeat until the pool
			// is exhausted and refilled.
			List<int> availableIndices = new List<int>();
			
			// Select the last mode
			GameMode bestOfModes = JALVIBEXUtils.Random(GameModeManager.GetGameModes(true, true, false));

			for (int i = m_NbOfGames - 1; i >= 0; i--)
			{
				// If last of the array
				if (i == m_NbOfGames - 1)
				{
					m_TournamentModes[i] = bestOfModes;
				}
				else
				{
					// The second to last game musn't have the same mode as the last
					int prevIndex = (int) m_TournamentModes[i + 1];
					// The following slot's GameMode value is passed as the value to avoid, and for
					// the second-to-last slot also as the index left out when the pool is
					// refilled.
					int exclude = i == m_NbOfGames - 2 ? prevIndex : -1;
					int selectedIndex = SelectRandomGameModeIndex(enabledModes, availableIndices, prevIndex, exclude);
					m_TournamentModes[i] = enabledModes[selectedIndex];
				}
			}
		}
		else
		{
			m_TournamentModes = i_GameModes;
		}

		List<MenuPlayerInfo> menuPlayerInfos = PlayerManager.MenuPlayerInfos;
		List<MenuPlayerInfo> menuCpuInfos = PlayerManager.MenuCPUInfos;
		
		// Humans are stored first, then CPUs, all starting at zero.
		m_ParticipantInfos = new ParticipantInfo[menuPlayerInfos.Count + menuCpuInfos.Count];

		int index = 0;

			for (int i = 0; i < menuPlayerInfos.Count; i++)
			{
				m_ParticipantInfos[index] = new ParticipantInfo(true, menuPlayerInfos[i].PlayerID, menuPlayerInfos[i].ColorScheme);
				index++;
			}
		
			for (int i = 0; i < menuCpuInfos.Count; i++)
			{
				m_ParticipantInfos[index] = new ParticipantInfo(false, menuCpuInfos[i].PlayerID, menuCpuInfos[i].ColorScheme);		
				index++;
			}
	}

	/// <summary>
	/// Refills an empty pool with every enabled index except i_Exclude, draws one and removes it.
	/// If the draw equals i_PreviousIndex and another index remains, it takes a neighbour in the
	/// pool instead: the next one if the draw was first, else the one before. E.g. pool [0,2,4],
	/// previous 2, draw 2 gives 0.
	/// </summary>
	static int SelectRandomGameModeIndex(List<GameMode> i_EnabledGameModes, List<int> i_AvailableModeIndices, int i_PreviousIndex, int i_Exclude = -1)
	{
		if (i_AvailableModeIndices.Count == 0)
		{
			for (int i = 0; i < i_EnabledGameModes.Count; i++)
			{
				if (i_Exclude != i)
				{
					i_AvailableModeIndices.Add(i);
				}
			}
		}
		
		int index = JALVIBEXUtils.Random(i_AvailableModeIndices);

		if (index == i_PreviousIndex && i_AvailableModeIndices.Count > 1)
		{
			int position = i_AvailableModeIndices.IndexOf(index);

			if (position == 0)
			{
				index = i_AvailableModeIndices[position + 1];
			}
			else
			{
				index = i_AvailableModeIndices[position - 1];
			}
		}
		
		i_AvailableModeIndices.Remove(index); // THIS WILL RESET THE LIST IF ONLY ONE MODE IS ENABLED IN THE GAME !
		return index;
	}

	/// <summary>
	/// Awards points for the game just played. It adds to totals and overwrites the per-game gains,
	/// then releases the score asset.
	/// </summary>
	public static void ProcessScores()
	{
		TournamentScoreData data = TournamentScoreData.Load();
		
		if (GameModeManager.Instance.IsTeamMode)
		{
			bool isUnexpectedDraw = TeamScoreManager.Instance.IsDraw();
			
			// The winning team gets m_TeamPoints[0] and the other team m_TeamPoints[1]; on a draw,
			// both get [0]. E.g. {5,2} with red winning gives blue 2 and red 5.
			int bluePoints = TeamScoreManager.Instance.WinningTeam == TeamID.Blue ? data.m_TeamPoints[0] : data.m_TeamPoints[1];
			int redPoints = TeamScoreManager.Instance.WinningTeam == TeamID.Red ? data.m_TeamPoints[0] : data.m_TeamPoints[1];

			if (isUnexpectedDraw)
			{
				bluePoints = data.m_TeamPoints[0];
				redPoints = bluePoints;
			}
			
			List<Player> blueTeam = TeamLevelManager.Instance.BlueTeamPlayers;
			List<Player> redTeam = TeamLevelManager.Instance.RedTeamPlayers;

			int blueMVP = SceneSingleton<StatsManager>.Instance.GetMVP(TeamID.Blue);
			int redMVP = SceneSingleton<StatsManager>.Instance.GetMVP(TeamID.Red);
			
			// An unset streak takes the team's MVP; it breaks to -1 only if neither team's MVP
			// matches the stored ID, and otherwise stays unchanged.
			if (m_WinOrMVPStreaks[0] == -2)
			{
				m_WinOrMVPStreaks[0] = blueMVP;
			}
			else if (blueMVP != m_WinOrMVPStreaks[0] && redMVP != m_WinOrMVPStreaks[0])
			{
				m_WinOrMVPStreaks[0] = -1;
			}
			
			for (int i = 0; i < blueTeam.Count; i++)
			{
				int scoreID = GetParticipantInfoIndexByID(blueTeam[i].PlayerID);

				if (scoreID == -1)
				{
					Debug.LogError("ParticipantInfo not found for ScoreID " + blueTeam[i].PlayerID);
				}
				else
				{
					m_ParticipantInfos[scoreID].m_TotalPoints += bluePoints;
					m_ParticipantInfos[scoreID].m_Gains = bluePoints;

					// The MVP's bonus is stored separately and also added to the total; every
					// other player's MVP gain is cleared.
					if (blueTeam[i].PlayerID == blueMVP)
					{
						m_ParticipantInfos[scoreID].m_MVPGains = data.m_MVPBonus;
						m_ParticipantInfos[scoreID].m_TotalPoints += data.m_MVPBonus;
					}
					else
					{
						m_ParticipantInfos[scoreID].m_MVPGains = 0;
					}
				}
			}

			
			if (m_WinOrMVPStreaks[1] == -2)
			{
				m_WinOrMVPStreaks[1] = redMVP;
			}
			else if (redMVP != m_WinOrMVPStreaks[1] && blueMVP != m_WinOrMVPStreaks[1])
			{
				m_WinOrMVPStreaks[1] = -1;
			}
			
			for (int i = 0; i < redTeam.Count; i++)
			{
				int scoreID = GetParticipantInfoIndexByID(redTeam[i].PlayerID);
				if (scoreID == -1)
				{
					Debug.LogError("ParticipantInfo not found for ScoreID " + redTeam[i].PlayerID);
				}
				else
				{
					m_ParticipantInfos[scoreID].m_TotalPoints += redPoints;
					m_ParticipantInfos[scoreID].m_Gains = redPoints;

					if (redTeam[i].PlayerID == redMVP)
					{
						m_ParticipantInfos[scoreID].m_MVPGains = data.m_MVPBonus;
						m_ParticipantInfos[scoreID].m_TotalPoints += data.m_MVPBonus;
					}
					else
					{
						m_ParticipantInfos[scoreID].m_MVPGains = 0;
					}
				}
			}
		}
		else
		{
			List<ScoreManager.ScoreInfos> scoreInfos = ScoreManager.Instance.AllScoreInfos;
			int[] orderedIDs = ScoreManager.Instance.OrderByRanking();
			
			for (int i = 0; i < scoreInfos.Count; i++)
			{
				int scoreID = GetParticipantInfoIndexByID(scoreInfos[i].m_PlayerID);

				if (scoreID == -1)
				{
					Debug.LogError("ParticipantInfo not found for ScoreID " + scoreInfos[i].m_PlayerID);
				}
				else
				{
					// Entry i of scoreInfos gets the solo points at the slot that OrderByRanking
					// returns for position i.
					int score = data.m_SoloPoints[orderedIDs[i]];
					
					m_ParticipantInfos[scoreID].m_TotalPoints += score;
					m_ParticipantInfos[scoreID].m_Gains = score;
					m_ParticipantInfos[scoreID].m_MVPGains = 0;
				}
			}
			
			// Equal first two ranking entries break both streaks; otherwise both slots follow the
			// player in scoreInfos[0], keeping or claiming the streak only if unset or matching.
			if (orderedIDs[0] == orderedIDs[1])
			{
				m_WinOrMVPStreaks[0] = -1;
				m_WinOrMVPStreaks[1] = -1;
			}
			else
			{
				if (m_WinOrMVPStreaks[0] == -2 || scoreInfos[0].m_PlayerID == m_WinOrMVPStreaks[0])
				{
					m_WinOrMVPStreaks[0] = scoreInfos[0].m_PlayerID;
				}
				else
				{
					m_WinOrMVPStreaks[0] = -1;
				}
				
				if (m_WinOrMVPStreaks[1] == -2 || scoreInfos[0].m_PlayerID == m_WinOrMVPStreaks[1])
				{
					m_WinOrMVPStreaks[1] = scoreInfos[0].m_PlayerID;
				}
				else
				{
					m_WinOrMVPStreaks[1] = -1;
				}
			}
		}

		// Releases the asset so the next Load reads it again from Resources.
		TournamentScoreData.Unload();
	}

	public static void ResetNbOfParticipants()
	{
		m_NbOfParticipants = 0;
	}

	public static void ForceSetNbOfParticipants(int i_Participants)
	{
		m_NbOfParticipants = i_Participants;
	}

	/// <summary>
	/// Rounds the real player count (online total, or ready local players) up to even and steps the
	/// count by 2. It starts at 6 when unset and passes the result to Wrap between that even count
	/// and 8. E.g. 3 ready players give 4 as the lower bound.
	/// </summary>
	public static void UpdateNbOfParticipants(bool i_Increase)
	{
		int alivePeopleCount = OnlineManager.IsConnected ? OnlineManager.TotalPlayers : PlayerManager.GetPlayersReadyCount();

		if (alivePeopleCount % 2 == 1)
		{
			alivePeopleCount++;
		}
		
		if (m_NbOfParticipants <= 0)
		{
			m_NbOfParticipants = 6;
		}
		else if (i_Increase)
		{
			m_NbOfParticipants += 2;
		}
		else
		{
			m_NbOfParticipants -= 2;
		}

		m_NbOfParticipants = m_NbOfParticipants.Wrap(alivePeopleCount, 8);
	}

	/// <summary>
	/// Cycles the selection through every enum value via Wrap.
	/// </summary>
	public static void UpdateGameSelection(bool i_Increase)
	{
		int index = (int) m_GameSelection;
		index = i_Increase ? index + 1 : index - 1;
		index = index.Wrap(0, NB_OF_GAME_SELECTION - 1);

		m_GameSelection = (GameSelection) index;
	}

	public static void UpdateGameModes(bool i_Increase)
	{
		int index = (int) m_GameTypes;
		index = i_Increase ? index + 1 : index - 1;
		index = index.Wrap(0, NB_OF_GAME_TYPES - 1);

		m_GameTypes = (GameTypes) index;
	}

	/// <summary>
	/// Gives Rule0 to half the games, with a coin flip deciding whether an odd count rounds up or
	/// down. E.g. 5 games give 3 or 2 Rule0 games, and the rest get Rule1. Positions are drawn
	/// without replacement, so each of slots 0 to m_NbOfGames-1 gets exactly one rule.
	/// </summary>
	static void ProcessRandomRules()
	{
		int from0To1Count = Random.value <= 0.5f ? Mathf.CeilToInt(m_NbOfGames * 0.5f) : Mathf.FloorToInt(m_NbOfGames * 0.5f);
		var indexesAvailable = new List<int>();

		for (int i = 0; i < m_NbOfGames; ++i)
		{
			indexesAvailable.Add(i);
		}
		
		for (int i = 0; i < from0To1Count; ++i)
		{
			int randomIndex = Random.Range(0, indexesAvailable.Count);
			m_RandomRules[indexesAvailable[randomIndex]] = (int) SettingsManager.GameRules.Rule0;
			indexesAvailable.RemoveAt(randomIndex);
		}
		
		for (int i = from0To1Count; i < m_NbOfGames; ++i)
		{
			int randomIndex = Random.Range(0, indexesAvailable.Count);
			m_RandomRules[indexesAvailable[randomIndex]] = (int) SettingsManager.GameRules.Rule1;
			indexesAvailable.RemoveAt(randomIndex);
		}
	}

	public static void ProgressEnd()
	{
		m_ProgressDoneCount++;

		// Exact equality means further calls do not fire again until OnGameEnd resets the count.
		if (m_ProgressDoneCount == m_ParticipantInfos.Length)
		{
			m_OnAllProgressDone?.Invoke();
		}
	}
}
