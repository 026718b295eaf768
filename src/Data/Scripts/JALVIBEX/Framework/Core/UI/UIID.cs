/// <summary>
/// UI resource identifiers with explicit values that do not follow declaration order, so members
/// can move freely; COUNT at 1000 lies above every entry.
/// </summary>
public enum UIID
{

	Portait_Background = 12,

	//OTHERS
	LocalControllerIcons = 13,
	Controller = 4,
	CSControllerIcons = 15,
	CPUController = 9,
	OutlineMaterials = 14,
	FeedbackMaterials =16,
	DashMaterials = 17,
	Tournament_Player_Meter = 11,
	TournamentGameModes = 10,

	//WIDGETS
	CharacterSelection_Player = 1,
	HUDWindow_Team_Frame = 3,
	HUDWindow_Frame = 2,
	HUDWindow_Ring = 6,
	EndGameStatsWindow_Frame = 7,

	COUNT = 1000
}
