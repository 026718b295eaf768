/// <summary>
/// Sound banks numbered implicitly from 0 to 8, so reordering members changes their values.
/// </summary>
public enum SoundBankID
{
	// GameModes
	GameMode_AirHockey,
	GameMode_Dodgeball,
	GameMode_MarbleThief,
	GameMode_PerfectStorm,
	GameMode_Snowball,
	Gamemode_Sportsball,

	// General
	Gameplay,
	Music,
	UI,
}
