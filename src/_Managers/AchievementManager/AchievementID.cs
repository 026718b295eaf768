/// <summary>
/// Achievements, by category in the order of the achievements list.
/// </summary>
public enum AchievementID
{
	// General
	General_WinQuickGame,
	/// <summary>
	/// Members number from 0 in this order, with no set values: General_WinQuickGame is 0 and this
	/// one is 1. Inserting or moving a member changes the number of every later one.
	/// </summary>
	General_WinFreeForAllHumans,
	General_WinTeamHumans,
	General_WinEachMode,
	General_MVPEachMode,
	General_LoseAgainstAI,
	General_WinMVPAllTournament,
	General_Play30Games,
	General_ParticipateOnlineTournament,
	General_WinWithoutAirBlaster,
	General_WinTournament8Characters,
	General_WinOnlineTournament,
	General_BuyAllRewards,
	General_Earn10kCoins,

	// Perfect Storm
	PS_25KOs,
	PS_KOEveryPlayers,
	PS_0Falls,
	PS_Streak10KOs,
	PS_WinEveryRound,
	PS_500KOs,

	// Sportsball
	Soccer_10Goals,
	/// <summary>
	/// Soccer_10Goals above is 20: the general group holds 14 members, and each group after it
	/// holds 6.
	/// </summary>
	Soccer_GoalAssistSave,
	Soccer_ScoreEveryBall,
	Soccer_WinTrailBy5,
	Soccer_10MVP,
	Soccer_100Goals,

	// Dodgeball
	Dodgeball_Ace,
	Dodgeball_KOAirBlaster,
	Dodgeball_0Falls,
	Dodgeball_Win5FriendlyKOs,
	Dodgeball_10MVP,
	Dodgeball_15KOs,

	// Snowball fight
	Snowfight_25Hits,
	Snowfight_HitEveryPlayers,
	Snowfight_Destroy25Snowballs,
	Snowfight_Hit5TimesOrLess,
	Snowfight_WinEveryRound,
	Snowfight_500Hits,

	// Marble thief
	Marbles_ScoreFromFarAway,
	Marbles_LastWith20Saves,
	Marbles_WinWith0Saves,
	Marbles_Dunk15Orbs,
	Marbles_PushOpponentsHole,
	Marbles_500Points,

	// Air hockey
	Hockey_HatTrick,
	Hockey_3Saves,
	Hockey_CurlingGoal,
	Hockey_Playmaker,
	Hockey_HitThePost,
	/// <summary>
	/// Hockey_99Goals is 49, the last of 50 members.
	/// </summary>
	Hockey_99Goals,
}
