/*
 * Turns end-of-match and end-of-tournament results into achievement unlocks and progress,
 * forwarding every change to an AchievementManager. Init must run before any method that looks up
 * or updates achievements, because those methods use the stored manager without a null check.
 * ProcessFFAEndGame and ProcessTeamsEndGame first run the general checks, then hand off to a
 * per-mode method chosen from the current game mode. Unlocks go through Process, which first asks
 * CanBeTriggered whether the match setup allows the achievement. Separately, SetCurrent and
 * AddToCurrent feed in-game progress into one tracked achievement, and SetBlasterUsed records a
 * flag that is read only at game end.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class AchievementProcess
{
	/// <summary>
	/// Written only by SetBlasterUsed and read by both end-game paths, so it keeps its value until
	/// SetBlasterUsed is called again.
	/// </summary>
	static bool m_BlasterWasUsed;

	/// <summary>
	/// Scratch slot shared by every end-game check; each check reloads it with GetSaveInfoByID
	/// before reading it, so no value carries over from one check to the next.
	/// </summary>
	static AchievementManager.AchievementSaveInfo m_TempInfo;
	/// <summary>
	/// Save info that AddToCurrent adds progress to; null means nothing is tracked.
	/// </summary>
	static AchievementManager.AchievementSaveInfo m_CurrentInGameInfo;

	/// <summary>
	/// Set by Init; every method that looks up or changes achievements dereferences it directly.
	/// </summary>
	static AchievementManager m_AM;

	public static void Init(AchievementManager i_AchievementManager)
	{
		m_AM = i_AchievementManager;
	}

	public static void SetBlasterUsed(bool i_WasUsed)
	{
		m_BlasterWasUsed = i_WasUsed;
	}

	public static void ResetCurrent()
	{
		m_CurrentInGameInfo = null;
	}

	public static void SetCurrent(AchievementID i_ID)
	{
		// The save info is looked up once here so that later AddToCurrent calls can skip the
		// lookup by ID.
		m_CurrentInGameInfo = m_AM.GetSaveInfoByID(i_ID);
	}

	public static void AddToCurrent(int i_Value)
	{
		// Ignored when nothing is tracked or the tracked achievement is already unlocked; this
		// path passes false as the third argument, while the end-game calls pass true.
		if (m_CurrentInGameInfo != null && !m_CurrentInGameInfo.m_IsUnlocked)
			m_AM.Add(m_CurrentInGameInfo, i_Value, false);
	}

	public static void AddToCurrent(float i_Value)
	{
		// Same guard as the int overload, forwarding a float amount to the matching Add overload.
		if (m_CurrentInGameInfo != null && !m_CurrentInGameInfo.m_IsUnlocked)
			m_AM.Add(m_CurrentInGameInfo, i_Value, false);
	}

	public static void Process(AchievementID i_ID)
	{
		// Unlocks only when CanBeTriggered accepts the current match setup; any ID not listed
		// there passes unconditionally.
		if (CanBeTriggered(i_ID))
			m_AM.Unlock(i_ID);
	}

	static void Process(AchievementManager.AchievementSaveInfo i_SaveInfo)
	{
		// The save info's string m_ID is parsed back into an AchievementID for the gate, and
		// Enum.Parse throws if the string names no member.
		if (CanBeTriggered((AchievementID)System.Enum.Parse(typeof(AchievementID), i_SaveInfo.m_ID)))
			m_AM.Unlock(i_SaveInfo);
	}

	/// <summary>
	/// Gates achievements on the match setup, not on the result, by reading player counts, the time
	/// or points rule and the difficulty.
	/// </summary>
	static bool CanBeTriggered(AchievementID i_ID)
	{
		switch (i_ID)
		{
			case AchievementID.General_WinFreeForAllHumans:
				return PlayerManager.OnlyHumans && PlayerManager.TotalPlayers >= 4;
			case AchievementID.General_LoseAgainstAI:
				return PlayerManager.OnlyOneHuman && PlayerManager.TotalPlayers == 8;
			case AchievementID.PS_25KOs:
			case AchievementID.Snowfight_25Hits:
			case AchievementID.Soccer_10Goals:
			case AchievementID.Soccer_GoalAssistSave:
				// Timed games with GameTimeOption at or below 2 * 60 = 120, so a value of 90
				// passes and 180 fails.
				return SettingsManager.IsTimeBased && SettingsManager.GameTimeOption <= 2 * 60f;
			case AchievementID.PS_0Falls:
			case AchievementID.Dodgeball_0Falls:
			case AchievementID.Dodgeball_15KOs:
			case AchievementID.Snowfight_Hit5TimesOrLess:
				// The opposite bound, at least 120, so a value of exactly 120 satisfies both this
				// case and the one above.
				return SettingsManager.IsTimeBased && SettingsManager.GameTimeOption >= 2 * 60f;
			case AchievementID.PS_KOEveryPlayers:
			case AchievementID.Snowfight_HitEveryPlayers:
				return PlayerManager.TotalPlayers == 8;
			case AchievementID.PS_WinEveryRound:
			case AchievementID.Snowfight_WinEveryRound:
				// Needs a points-based match, a TargetStock of at least 3 and six or more players;
				// for example, 3 with 6 players passes, while 2 with 8 players fails.
				return SettingsManager.IsPointsBased && SettingsManager.TargetStock >= 3 && PlayerManager.TotalPlayers >= 6;
			case AchievementID.Soccer_WinTrailBy5:
				return Singleton<DifficultyManager>.Instance.IsHard;
			case AchievementID.Dodgeball_Ace:
				return Singleton<DifficultyManager>.Instance.IsHard && PlayerManager.TotalPlayers == 8;
			case AchievementID.Hockey_3Saves:
				return PlayerManager.TotalPlayers >= 6 && SettingsManager.IsTimeBased && SettingsManager.GameTimeOption <= 2 * 60f;
			case AchievementID.Hockey_HatTrick:
			case AchievementID.Hockey_Playmaker:
				return PlayerManager.TotalPlayers >= 6 && SettingsManager.IsTimeBased && SettingsManager.GameTimeOption <= 2 * 60f && Singleton<DifficultyManager>.Instance.IsHard;
			case AchievementID.Dodgeball_Win5FriendlyKOs:
			case AchievementID.Marbles_WinWith0Saves:
				return SettingsManager.IsTimeBased;
			default:
				return true;
		}
	}

	/// <summary>
	/// Treats entry 0 as the winner and reads entry 1 to detect a tie, so the list needs at least
	/// two entries.
	/// </summary>
	public static void ProcessFFAEndGame(List<ScoreManager.ScoreInfos> i_ScoreInfos)
	{
		// AUX ACHIEVEMENTS //

		// Play 30 games (Interested in party games)
		m_TempInfo = m_AM.GetSaveInfoByID(AchievementID.General_Play30Games);
		// Counted on every finished game, win or lose, while the achievement is still locked, here
		// through the AchievementManager singleton rather than m_AM.
		if (!m_TempInfo.m_IsUnlocked)
			Singleton<AchievementManager>.Instance.Add(m_TempInfo, 1, true);

		// -------------------------------------

		bool tie = i_ScoreInfos[0].m_Score == i_ScoreInfos[1].m_Score;

		MenuPlayerInfo firstPlayer = PlayerManager.GetMenuInfoByID(i_ScoreInfos[0].m_PlayerID);
		if (firstPlayer != null && firstPlayer.IsMine)
		{
			// On a tie no mode win is recorded and none of the win achievements below are checked.
			if (!tie)
			{
				UnlockableManager.AddWinToGameMode(GameModeManager.CurrentGameMode);

				// Win one game (Beginning of Something New)
				if (!Singleton<GameManager>.Instance.IsInTournament)
					Process(AchievementID.General_WinQuickGame);

				// Win 1 game in each mode (Collector)
				if (i_ScoreInfos.Count >= 4)
				{
					// Only hard difficulty or all-human lobbies qualify, and the current game
					// mode's integer value is passed as the amount.
					if (Singleton<DifficultyManager>.Instance.IsHard || PlayerManager.OnlyHumans)
						m_AM.Add(AchievementID.General_WinEachMode, (int)GameModeManager.CurrentGameMode, true);
				}

				// General_WinFreeForAllHumans
				m_TempInfo = m_AM.GetSaveInfoByID(AchievementID.General_WinFreeForAllHumans);
				// Goes through the save-info overload so that CanBeTriggered can demand only
				// humans and at least four players.
				Process(m_TempInfo);

				// Win 1 normal mode game without air blaster (The Reject)
				if (!m_BlasterWasUsed)
					Process(AchievementID.General_WinWithoutAirBlaster);
			}
		}

		// Lose against the AI (Helpful, mostly for FFA games)
		m_TempInfo = m_AM.GetSaveInfoByID(AchievementID.General_LoseAgainstAI);
		// Fires when the top entry has no menu info; the gate in Process also requires exactly one
		// human and eight players.
		if (!tie && !m_TempInfo.m_IsUnlocked && PlayerManager.GetMenuInfoByID(i_ScoreInfos[0].m_PlayerID) == null)
			Process(m_TempInfo);

		// Mode checks run after the general ones; modes not listed get only the general checks.
		switch (GameModeManager.CurrentGameMode)
		{
			case GameMode.PerfectStorm:
				ProcessPerfectStormEndGame(i_ScoreInfos);
				break;
			case GameMode.SnowBallFight:
				ProcessSnowballEndGame(i_ScoreInfos);
				break;
			case GameMode.Collector:
				ProcessMarbleEndGame(i_ScoreInfos);
				break;
		}
	}

	/// <summary>
	/// Team version of the end-game checks; i_IsDraw blocks every win-based check, either directly
	/// or by leaving winners false.
	/// </summary>
	public static void ProcessTeamsEndGame(List<JALVIBEX.Player> i_Winners, List<JALVIBEX.Player> i_Losers, bool i_IsDraw)
	{
		// AUX ACHIEVEMENTS //

		// Play 30 games (Interested in party games)
		m_TempInfo = m_AM.GetSaveInfoByID(AchievementID.General_Play30Games);
		if (!m_TempInfo.m_IsUnlocked)
			Singleton<AchievementManager>.Instance.Add(m_TempInfo, 1, true);

		// -------------------------------------

		bool winners = false;

		if (!i_IsDraw)
		{
			for (int i = 0; i < i_Winners.Count; i++)
			{
				MenuPlayerInfo winner = PlayerManager.GetMenuInfoByID(i_Winners[i].PlayerID);
				if (winner != null && winner.IsMine)
				{
					winners = true;
					break;
				}
			}

			if (winners)
			{
				UnlockableManager.AddWinToGameMode(GameModeManager.CurrentGameMode);
			}
		}

		// General_WinQuickGame
		m_TempInfo = m_AM.GetSaveInfoByID(AchievementID.General_WinQuickGame);
		if (!m_TempInfo.m_IsUnlocked)
		{
			bool isInTournament = Singleton<GameManager>.Instance.IsInTournament;

			if (winners && !isInTournament)
				Process(m_TempInfo);
		}

		// General_WinEachMode
		m_TempInfo = m_AM.GetSaveInfoByID(AchievementID.General_WinEachMode);
		// Four or more players are required, the same threshold the FFA path takes from the length
		// of the score list.
		if (!m_TempInfo.m_IsUnlocked && PlayerManager.TotalPlayers >= 4)
		{
			if (Singleton<DifficultyManager>.Instance.IsHard || PlayerManager.OnlyHumans)
			{
				if (!i_IsDraw)
				{
					if (winners)
						m_AM.Add(m_TempInfo, (int)GameModeManager.CurrentGameMode, true);
				}
			}
		}

		// General_WinTeamHumans
		m_TempInfo = m_AM.GetSaveInfoByID(AchievementID.General_WinTeamHumans);
		// Needs eight players, and every winner must have menu info and be IsMine; a single winner
		// failing either test cancels it.
		if (!m_TempInfo.m_IsUnlocked && !i_IsDraw && PlayerManager.TotalPlayers >= 8)
		{
			bool onlyHumanWinner = true;

			for (int i = 0; i < i_Winners.Count; i++)
			{
				MenuPlayerInfo winner = PlayerManager.GetMenuInfoByID(i_Winners[i].PlayerID);
				if (winner == null || !winner.IsMine)
				{
					onlyHumanWinner = false;
					break;
				}
			}

			if (onlyHumanWinner)
				Process(m_TempInfo);
		}

		// General_LoseAgainstAI
		m_TempInfo = m_AM.GetSaveInfoByID(AchievementID.General_LoseAgainstAI);
		if (!m_TempInfo.m_IsUnlocked && !i_IsDraw)
		{
			// Any loser that is a local menu player triggers it, subject to the one-human,
			// eight-player gate.
			for (int i = 0; i < i_Losers.Count; i++)
			{
				MenuPlayerInfo loser = PlayerManager.GetMenuInfoByID(i_Losers[i].PlayerID);
				if (loser != null && loser.IsMine)
					Process(m_TempInfo);
			}
		}

		// General_MVPEachMode
		m_TempInfo = m_AM.GetSaveInfoByID(AchievementID.General_MVPEachMode);
		if (!m_TempInfo.m_IsUnlocked && PlayerManager.TotalPlayers >= 6)
		{
			// Tries team values 0 and 1 and stops at the first team whose MVP is local, so
			// progress is added at most once per game.
			for (int i = 0; i < 2; i++)
			{
				MenuPlayerInfo mvp = PlayerManager.GetMenuInfoByID(SceneSingleton<StatsManager>.Instance.GetMVP((TeamID)i));
				if (mvp != null && mvp.IsMine)
				{
					m_AM.Add(m_TempInfo, (int)GameModeManager.CurrentGameMode, true);
					break;
				}
			}
		}

		// General_WinWithoutAirBlaster
		m_TempInfo = m_AM.GetSaveInfoByID(AchievementID.General_WinWithoutAirBlaster);
		if (!m_TempInfo.m_IsUnlocked && !m_BlasterWasUsed && !i_IsDraw)
		{
			if (winners)
				Process(m_TempInfo);
		}

		// -1 marks a draw for the mode methods; otherwise the first winner's team stands for the
		// winning team, so i_Winners must not be empty unless the game is a draw.
		int winningTeam = i_IsDraw ? -1 : (int)i_Winners[0].TeamID;

		switch (GameModeManager.CurrentGameMode)
		{
			case GameMode.Soccer:
			{
				ProcessSportsballEndGame(winningTeam);
				break;
			}
			case GameMode.Dodgeball:
			{
				ProcessDodgeballEndGame(winningTeam);
				break;
			}
			case GameMode.Hockey:
			{
				ProcessHockeyEndGame(winningTeam);
				break;
			}
		}
	}

	/// <summary>
	/// Treats participant 0 as the winner, and equal points between the first two entries mean
	/// there is no winner.
	/// </summary>
	public static void ProcessTournamentEnd(TournamentManager.ParticipantInfo[] i_ParticipantInfos)
	{
		// AUX ACHIEVEMENTS

		// If in online mode
		if (OnlineManager.IsConnected)
		{
			// Being connected at the end is enough for this one.
			Process(AchievementID.General_ParticipateOnlineTournament);

			// General_WinOnlineTournament (Hard to win when falling asleep)
			m_TempInfo = m_AM.GetSaveInfoByID(AchievementID.General_WinOnlineTournament);
			if (!m_TempInfo.m_IsUnlocked)
			{
				if (i_ParticipantInfos[0].m_TotalPoints != i_ParticipantInfos[1].m_TotalPoints)
				{
					MenuPlayerInfo winner = PlayerManager.GetMenuInfoByID(i_ParticipantInfos[0].m_PlayerID);
					if (winner != null && winner.IsMine)
						Process(m_TempInfo);
				}
			}

			// General_WinTournament8Characters
			m_TempInfo = m_AM.GetSaveInfoByID(AchievementID.General_WinTournament8Characters);
			if (!m_TempInfo.m_IsUnlocked)
			{
				if (i_ParticipantInfos[0].m_TotalPoints != i_ParticipantInfos[1].m_TotalPoints)
				{
					MenuPlayerInfo winner = PlayerManager.GetMenuInfoByID(i_ParticipantInfos[0].m_PlayerID);
					if (winner != null && winner.IsMine)
					{
						// Passes the index of the winner's character data as the amount.
						int spawnIndex = CharacterSelector.GetDataIndex(winner.m_SpawnData);
						m_AM.Add(m_TempInfo, spawnIndex, true);
					}
				}
			}

			// General_WinMVPAllTournament
			m_TempInfo = m_AM.GetSaveInfoByID(AchievementID.General_WinMVPAllTournament);
			// Needs at least five tournament games; a negative streak value means nobody holds it,
			// otherwise the value is used as a player ID.
			if (!m_TempInfo.m_IsUnlocked && TournamentManager.NbOfGames >= 5)
			{
				if (TournamentManager.BlueWinOrMVPStreak >= 0)
				{
					MenuPlayerInfo bluePlayer = PlayerManager.GetMenuInfoByID(TournamentManager.BlueWinOrMVPStreak);
					if (bluePlayer != null && bluePlayer.IsMine)
						Process(m_TempInfo);
				}

				if (TournamentManager.RedWinOrMVPStreak >= 0)
				{
					MenuPlayerInfo redPlayer = PlayerManager.GetMenuInfoByID(TournamentManager.RedWinOrMVPStreak);
					if (redPlayer != null)
					{
						// The red side is matched by comparing the player's online ID with the
						// local one instead of using IsMine.
						if (redPlayer.m_OnlineID == OnlineManager.OnlineID)
							Process(m_TempInfo);
					}
				}
			}
		}
		// If offline
		else
		{
			// General_WinTournament8Characters
			m_TempInfo = m_AM.GetSaveInfoByID(AchievementID.General_WinTournament8Characters);
			// Offline, the winner only needs menu info; IsMine is not checked.
			if (!m_TempInfo.m_IsUnlocked && i_ParticipantInfos[0].m_TotalPoints != i_ParticipantInfos[1].m_TotalPoints)
			{
				MenuPlayerInfo winner = PlayerManager.GetMenuInfoByID(i_ParticipantInfos[0].m_PlayerID);
				if (winner != null)
				{
					int spawnIndex = CharacterSelector.GetDataIndex(winner.m_SpawnData);
					m_AM.Add(m_TempInfo, spawnIndex, true);
				}
			}

			// General_WinMVPAllTournament
			m_TempInfo = m_AM.GetSaveInfoByID(AchievementID.General_WinMVPAllTournament);
			if (!m_TempInfo.m_IsUnlocked && TournamentManager.NbOfGames >= 5)
			{
				// Offline, either team's streak qualifies, whichever player holds it.
				if (TournamentManager.BlueWinOrMVPStreak >= 0 || TournamentManager.RedWinOrMVPStreak >= 0)
					Process(m_TempInfo);
			}
		}
	}

	/// <summary>
	/// Also run from ProcessFFAEndGame when the mode is PerfectStorm.
	/// </summary>
	public static void ProcessPerfectStormEndGame(List<ScoreManager.ScoreInfos> i_ScoreInfos)
	{
		// Win the game without any falls
		m_TempInfo = m_AM.GetSaveInfoByID(AchievementID.PS_0Falls);
		if (!m_TempInfo.m_IsUnlocked)
		{
			for (int i = 0; i < i_ScoreInfos.Count; i++)
			{
				// Stats are fetched by player ID, and stat 1 must be exactly 0 for a local player.
				if ((int)SceneSingleton<StatsManager>.Instance.GetStatsInfosByIndex(i_ScoreInfos[i].m_PlayerID).GetStatAt(1).Value == 0)
				{
					MenuPlayerInfo player = PlayerManager.GetMenuInfoByID(i_ScoreInfos[i].m_PlayerID);
					if (player != null && player.IsMine)
					{
						Process(m_TempInfo);
						break;
					}
				}
			}
		}

		// Win every round
		m_TempInfo = m_AM.GetSaveInfoByID(AchievementID.PS_WinEveryRound);
		if (!m_TempInfo.m_IsUnlocked)
		{
			int truePlayerCount = 0;

			// Count active players
			for (int i = 0; i < i_ScoreInfos.Count; i++)
			{
				// Counts only entries that scored above 0: with eight players where only the
				// winner scored, the count is 1 and it fires, and if nobody scored the count is 0
				// and it also fires.
				if (i_ScoreInfos[i].m_Score > 0)
				{
					truePlayerCount++;
				}
			}

			// If only one player is remaining, then the player with the most points has completed the accomplishment
			if (truePlayerCount <= 1)
			{
				Process(m_TempInfo);
			}
		}
	}

	/// <summary>
	/// Same pattern as the Perfect Storm checks: a stat limit for a local player, then the
	/// single-scorer count.
	/// </summary>
	public static void ProcessSnowballEndGame(List<ScoreManager.ScoreInfos> i_ScoreInfos)
	{
		//Destroy 25 snowballs (A little mischief)
		m_TempInfo = m_AM.GetSaveInfoByID(AchievementID.Snowfight_Destroy25Snowballs);

		// Win without being Hit (~Untouchable)
		m_TempInfo = m_AM.GetSaveInfoByID(AchievementID.Snowfight_Hit5TimesOrLess);
		if (!m_TempInfo.m_IsUnlocked)
		{
			for (int i = 0; i < i_ScoreInfos.Count; i++)
			{
				// Stat 1 at 5 or less qualifies, so any value from 0 to 5 passes.
				if ((int)SceneSingleton<StatsManager>.Instance.GetStatsInfosByIndex(i_ScoreInfos[i].m_PlayerID).GetStatAt(1).Value <= 5)
				{
					MenuPlayerInfo player = PlayerManager.GetMenuInfoByID(i_ScoreInfos[i].m_PlayerID);
					if (player != null && player.IsMine)
					{
						Process(m_TempInfo);
						break;
					}
				}
			}
		}

		// Win every round
		m_TempInfo = m_AM.GetSaveInfoByID(AchievementID.Snowfight_WinEveryRound);
		if (!m_TempInfo.m_IsUnlocked)
		{
			int truePlayerCount = 0;

			// Count active players
			for (int i = 0; i < i_ScoreInfos.Count; i++)
			{
				if (i_ScoreInfos[i].m_Score > 0)
				{
					truePlayerCount++;
				}
			}

			// If only one player is remaining, then the player with the most points has completed the accomplishment
			if (truePlayerCount <= 1)
			{
				Process(m_TempInfo);
			}
		}
	}

	/// <summary>
	/// Reads entry 0 as first place and the last entry as last place, so the list must not be
	/// empty.
	/// </summary>
	public static void ProcessMarbleEndGame(List<ScoreManager.ScoreInfos> i_ScoreInfos)
	{
		// Last with many saves (RUN!)
		m_TempInfo = m_AM.GetSaveInfoByID(AchievementID.Marbles_LastWith20Saves);
		if (!m_TempInfo.m_IsUnlocked)
		{
			int lastPlayerID = i_ScoreInfos[i_ScoreInfos.Count - 1].m_PlayerID;
			MenuPlayerInfo lastPlayer = PlayerManager.GetMenuInfoByID(lastPlayerID);
			if (lastPlayer != null && lastPlayer.IsMine)
			{
				// Stat 2 of the last-place player must be at least 10.
				if ((int)SceneSingleton<StatsManager>.Instance.GetStatsInfosByIndex(lastPlayerID).GetStatAt(2).Value >= 10)
					Process(m_TempInfo);
			}
		}

		// Win a game with 0 saves (No miss)
		m_TempInfo = m_AM.GetSaveInfoByID(AchievementID.Marbles_WinWith0Saves);
		if (!m_TempInfo.m_IsUnlocked)
		{
			int firstPlayerID = i_ScoreInfos[0].m_PlayerID;
			MenuPlayerInfo firstPlayer = PlayerManager.GetMenuInfoByID(firstPlayerID);
			if (firstPlayer != null && firstPlayer.IsMine)
			{
				// Stat 2 of the first-place player must be 0 or less.
				if ((int)SceneSingleton<StatsManager>.Instance.GetStatsInfosByIndex(firstPlayerID).GetStatAt(2).Value <= 0)
					Process(m_TempInfo);
			}
		}

		// Get 500 points
		m_TempInfo = m_AM.GetSaveInfoByID(AchievementID.Marbles_500Points);
		if (!m_TempInfo.m_IsUnlocked)
		{
			for (int i = 0; i < i_ScoreInfos.Count; i++)
			{
				int points = i_ScoreInfos[i].m_Score;

				if (points > 0)
				{
					MenuPlayerInfo player = PlayerManager.GetMenuInfoByID(i_ScoreInfos[i].m_PlayerID);
					if (player != null && player.IsMine)
					{
						// Each local player's positive score is added separately, so two local
						// players scoring 120 and 80 add 200 in one game.
						m_AM.Add(m_TempInfo, points, true);
					}
				}
			}
		}
	}

	public static void ProcessSportsballEndGame(int i_WinnerTeamID)
	{
		// A draw (-1) skips the trail test, but the MVP count below still runs.
		if (i_WinnerTeamID != -1)
		{
			//Win by half the score (Here we come, Russia!)
			m_TempInfo = m_AM.GetSaveInfoByID(AchievementID.Soccer_WinTrailBy5);
			if (!m_TempInfo.m_IsUnlocked)
			{
				// Fires when the team stored in LosingTrailBy5 is the team that won.
				if (SoccerLevelManager.Instance.LosingTrailBy5 == i_WinnerTeamID)
					Process(m_TempInfo);
			}
		}

		// 10MVP
		m_TempInfo = m_AM.GetSaveInfoByID(AchievementID.Soccer_10MVP);
		if (!m_TempInfo.m_IsUnlocked)
		{
			// Adds 1 at most once per game, even when both team MVPs are local.
			for (int i = 0; i < 2; i++)
			{
				MenuPlayerInfo mvp = PlayerManager.GetMenuInfoByID(SceneSingleton<StatsManager>.Instance.GetMVP((TeamID)i));
				if (mvp != null && mvp.IsMine)
				{
					m_AM.Add(m_TempInfo, 1, true);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Scans every menu player rather than the score list and keeps only the ones that are IsMine.
	/// </summary>
	public static void ProcessDodgeballEndGame(int i_WinnerTeamID)
	{
		// Win 0 falls games
		m_TempInfo = m_AM.GetSaveInfoByID(AchievementID.Dodgeball_0Falls);
		if (!m_TempInfo.m_IsUnlocked)
		{
			List<MenuPlayerInfo> players = PlayerManager.MenuPlayerInfos;
			for (int i = 0; i < players.Count; i++)
			{
				if (players[i].IsMine)
				{
					int falls = (int)SceneSingleton<StatsManager>.Instance.GetStatsInfosByIndex(players[i].PlayerID).GetStatAt(1).Value;
					if (falls == 0)
					{
						Process(m_TempInfo);
						break;
					}
				}
			}
		}

		// Friendly Kos
		if (i_WinnerTeamID != -1)
		{
			m_TempInfo = m_AM.GetSaveInfoByID(AchievementID.Dodgeball_Win5FriendlyKOs);
			if (!m_TempInfo.m_IsUnlocked)
			{
				List<MenuPlayerInfo> players = PlayerManager.MenuPlayerInfos;
				for (int i = 0; i < players.Count; i++)
				{
					// The local player's team, cast to int, must equal the winning team ID.
					if (players[i].IsMine && (int)players[i].TeamID == i_WinnerTeamID)
					{
						int kos = (int)SceneSingleton<StatsManager>.Instance.GetStatsInfosByIndex(players[i].PlayerID).GetStatAt(2).Value;
						if (kos >= 5)
						{
							Process(m_TempInfo);
							break;
						}
					}
				}
			}
		}

		// 10MVP
		m_TempInfo = m_AM.GetSaveInfoByID(AchievementID.Dodgeball_10MVP);
		if (!m_TempInfo.m_IsUnlocked)
		{
			for (int i = 0; i < 2; i++)
			{
				MenuPlayerInfo mvp = PlayerManager.GetMenuInfoByID(SceneSingleton<StatsManager>.Instance.GetMVP((TeamID)i));
				if (mvp != null && mvp.IsMine)
				{
					m_AM.Add(m_TempInfo, 1, true);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Needs a local player with stat 2 at 3 or more while the opposing team's score in
	/// TeamScoreManager is still 0.
	/// </summary>
	public static void ProcessHockeyEndGame(int i_WinnerTeamID)
	{
		m_TempInfo = m_AM.GetSaveInfoByID(AchievementID.Hockey_3Saves);
		if (!m_TempInfo.m_IsUnlocked)
		{
			List<MenuPlayerInfo> players = PlayerManager.MenuPlayerInfos;
			for (int i = 0; i < players.Count; i++)
			{
				if (players[i].IsMine)
				{
					MenuPlayerInfo player = players[i];
					int saves = (int)SceneSingleton<StatsManager>.Instance.GetStatsInfosByIndex(player.PlayerID).GetStatAt(2).Value;
					int blockedGoal = TeamScoreManager.Instance.GetTeamScore(TeamIDHelper.GetOpposite(player.TeamID));

					if (saves >= 3 && blockedGoal == 0)
					{
						Process(m_TempInfo);
						break;
					}
				}
			}
		}
	}
}
