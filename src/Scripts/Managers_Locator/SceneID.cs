/// <summary>
/// Scenes with explicit values 0 to 10; COUNT at 1000 lies above every scene.
/// </summary>
public enum SceneID
{
	Preloader = 0,
	SceneLauncher = 1,
	Empty = 2,
	MainMenu = 3,
	Island01 = 4,
	Soccer = 5,
	Dodgeball = 6,
	SnowballFight = 7,
	Collector = 8,
	Hockey = 9,
	TournamentWinCutscene = 10,

	COUNT = 1000
}
