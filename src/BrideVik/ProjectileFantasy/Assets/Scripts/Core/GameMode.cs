/// <summary>
/// Game modes. Each mode but COUNT has its GameModeData in Resources/GameMode/ under its own name;
/// UNKNOWN stands for no mode (menus, demo end) and its data is never enabled.
/// </summary>
public enum GameMode
{
	PerfectStorm,
	Soccer,
	Dodgeball,
	SnowBallFight,
	Collector,
	Hockey,

	UNKNOWN,
	COUNT
}
