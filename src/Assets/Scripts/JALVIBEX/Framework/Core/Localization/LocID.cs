public enum LocID
{
	//MESSAGE POPUP
	UI_ReadyQuestion,
	UI_SureYouWantToQuit,
	UI_ClearProgressWarning,
	Text_GameProgressErased,

	//PUSH START
	UI_Demo, // Demo
	UI_PressAnyButtonToPlay, // Press any button to play

	//CS Join
	UI_Hold, // Hold
	UI_HoldButtonToJoin,// button to join
	UI_PressAnyButtonToJoin,
	UI_Ready, // Ready
	UI_Character, // Character
	UI_Leave, // Leave
	UI_Press_Start, // Press START

	//TEAMS
	UI_BlueTeam,
	UI_RedTeam,

	//POWERUP
	UI_Release, // Release
	UI_Vacuum, // Vacuum
	UI_Blow, // Blow
	UI_Show_Position, // Show position
	UI_Taunt, // Taunt
	UI_Speed, // Speed
	UI_Weight, // Weight
	UI_Power, // Power

	//CHARACTER
	UI_Customize, // Customize
	UI_Joining, //Joining...
	UI_Joined, //Joined!
	UI_Leaving, //Leaving...
	UI_Left, // Left

	//STATUS
	UI_AlternateColors,
	UI_Accessories,
	UI_UnlockedRewards,
	UI_None, // None
	UI_Locked, // Locked

	//TOURNAMENT PROGRESSION BOARD
	UI_TournamentPoints, //Tournament points
	UI_EasyDifficulty,
	UI_MediumDifficulty,
	UI_HardDifficulty,
	UI_PlayerLetter, // Player letter
	UI_Player, // Player
	UI_Players, // Players
	UI_CPU, // CPU

	//BOOT SCREEN
	UI_Go,

	//RESULT
	UI_FreeForAll,
	UI_Teams,
	UI_Rank_1st, // 1st
	UI_Rank_2nd, // 2nd
	UI_Rank_3rd, // 3rd
	UI_Rank_4th, // 4th
	UI_Rank_5th, // 5th
	UI_Rank_6th, // 6th
	UI_Rank_7th, // 7th
	UI_Rank_8th, // 8th
	UI_Win, // WIN
	UI_Draw, // DRAW
	UI_StartTournament, // NEXT
	UI_TournamentWinner, // Wins the tournament,
	UI_FirstTo,

	//INTRO
	UI_IntroFirstTo, // First to x points
	UI_IntroTimeLimit, // X minutes
	UI_IntroTournament, // Tournament X

	UI_TotalPlaytime, // Total playtime
	UI_TotalGames, // Total games

	//FEEDBACK
	UI_Saving,

	//COLOR
	Color_Purple,
	Color_Orange,
	Color_Green,
	Color_Blue,
	Color_Red,
	Color_Yellow,
	Color_Light,
	Color_Dark,

	//LEGEND
	Legend_StartGame,
	Legend_Confirm, //Confirm
	Legend_Select, // Select
	Legend_Back, // Back
	Legend_Continue, // Continue
	Legend_SelectCharacter, // Select Character
	Legend_SelectColor, // Select color
	Legend_SelectSides, //Select sides
	Legend_Skip, // Skip
	Legend_Start, // Start
	Legend_Navigate, // Navigate
	Legend_Move, // Move
	Legend_JoinInDropOut, // Join / Drop out

	//BUTTONS
	//PauseMenuWindow
	Button_ReturnToGameSelection, // Return to Game Selection
	Button_ReturnToCharacterSelection, // Return to Character Selection
	Button_ReturnToMainMenu, // Return to Main Menu
	Button_Rematch, // Rematch

	//MainMenuWindow
	Button_LocalGame, // LOCAL GAME
	Button_OnlineGame, // ONLINE GAME
	Button_QuickGame, // QUICK GAME
	Button_Extras, // EXTRAS
	Button_Shop, // SHOP
	Button_UnlockedContent, // UNLOCKED CONTENT
	Button_Status, // STATUS

	//ExtrasWindow
	Button_Progression, // Progression
	Button_HowToPlay, // How to Play
	Button_Options, // Options
	Button_Tournament, // Tournament
	Button_Achievements, // Achievements
	Button_Credits, // Credits

	//OnlineLobbyWindow
	Button_CreateRoom,
	Button_JoinRandomRoom,

	//PauseMenuWindow
	Button_Resume, // Resume
	//PauseMenuWindow / MainMenu
	Button_Quit, // Quit

	//QuitPopup
	Button_Yes,
	Button_No,

	//OptionsWindow
	Button_ResetToDefault, // Reset to Default

	//CONTROLLER FEEDBACKS
	Feedback_Ace, // ACE!
	Feedback_Goal, // Goal!
	Feedback_Multiplier, // Multiplier
	Feedback_NextGame, // NEXT GAME:
	Feedback_TimeUp,
	Feedback_Save,
	Feedback_WinsRound,
	Feedback_GameOver,
    
	//OPTIONS
	Setting_ChaosMode, // CHAOS MODE
	Setting_ChaosMode_Description, // Randomly switch up the rules, characters and stage as the tournament progresses
	Setting_Time, // Time
	Setting_SFXVolume, // SFX Volume
	Setting_MusicVolume, // Music Volume
	Setting_XInput, // XInput emulation
	Setting_Resolution, // Resolution
	Setting_Vibration, // Vibration
	Setting_VSync, // VSync
	Setting_Quality, // Quality
	Setting_ImageEffects, // Image effects
	Setting_Monitor, // Monitor
	Setting_Region, // Region
	Setting_ClearProgress, // Clear Progress
	Setting_Unavailable, // Unavailable during multiplayer
	Setting_GameRules, // GAME RULES
	Setting_GameRules_Time, //TIME LIMIT
	Setting_GameRules_Points, // POINTS LIMIT
	Setting_GameLength, // GAME LENGHT
	Setting_GameLength_Short, // GAME LENGTH: SHORT
	Setting_GameLength_Average, // GAME LENGTH: AVERAGE
	Setting_GameLength_Long, // GAME LENGTH: LONG
	Setting_Random, // Random
	Setting_Participants, // PARTICIPANTS
	Setting_CPUDifficulty, // CPU DIFFICULTY
	Setting_AdvancedSettings, // ADVANCED SETTINGS
	Setting_Easy, // EASY
	Setting_Medium, // MEDIUM
	Setting_Hard, // HARD
	Setting_Powerups, // POWER-UPS
	Setting_Powerups_Description, //  Disable Power-ups for a Skill Check Challenge!
	Setting_ON, // ON
	Setting_OFF, // OFF
	Setting_High, // HIGH
	Setting_Low, // LOW
	Setting_Points, // Points
	Setting_NumberGames, // NUMBER OF GAMES
	Setting_Language,
	Setting_Extreme, // EXTREME: ON!

	//TITLES
	Title_CreateTournament, // CREATE TOURNAMENT
	Title_SelectGame, // SELECT GAME
	Title_TournamentResults, // TOURNAMENT RESULTS
	Title_SelectCharacters, // SELECT CHARACTERS
	Title_OnlineJoin, // ONLINE GAME
	Title_Options, // OPTIONS
	Title_Pause, // PAUSED
	Title_SelectSides, // SELECT SIDES
	Title_AchievementCompleted, // ACHIEVEMENT COMPLETED
	Title_Achievements,
	Title_Rewards, // REWARDS
	Title_CurrencyObtained, // CURRENCY OBTAINED
	Title_RewardUnlocked, // REWARD UNLOCKED
	Title_Settings, // SETTINGS REQUIRED

	//REWARDS
	Reward_NewGameMode, // New Game Mode
	Reward_NewGameMode_Description, // Unlock Snowball Fight by reaching tournament point 3 in the Snowball Fight field!
	Reward_NewGameRules, // New Game Rules
	Reward_NewGameRules_Description, // Unlock Long Game by playing 3 games or more in a tournament!
	Reward_ExtremeChaos, // Extreme Chaos Mode
	Reward_ExtremeChaos_Description, // Unlock Extreme Chaos Mode by collecting all of the rewards!

	//CREDITS
	Credits_Programmer, // Programmers
	Credits_Artist, // Artist
	Credits_AdditionalArtist, // Additional Artist
	Credits_Partners, // Development Partners
	Credits_Backers, // Our Backers
	Credits_Supporter, // Supporters
	Credits_Cheerleader, // Cheerleaders
	Credits_Athlete, // Athletes
	Credits_ThanksMessage, // Thank you to all of our playtesters, friends, and family who have supported the development of this game!
	Credits_VoiceActors, // Japanese Voice Actors
	Credits_PublishedInAsia, // Published in all of Asia

	//ONLINE
	Online_NeedOnlineMermbership, // Online Membership is required for playing online!
	Online_PoorConnection, // Poor network connection
	Online_RoomName, // Room name
	Online_FindRoom, // FIND A ROOM
	Online_CreatePublicRoom, // CREATE A PUBLIC ROOM
	Online_CreatePrivateRoom, // CREATE A PRIVATE ROOM
	Online_Password, // Password Protected
	Online_PasswordProtected,
	Online_IncorrectPassword,
	Online_RoomJoinFailed, // ROOM COULDN'T BE JOINED
	Online_LocalPlayers, // Local Players
	Online_SortBy, // Sort by
	Online_SortByName, // Name
	Online_SortByMostRecent, // Recent
	Online_WaitingForPlayers, // Waiting for players
	Online_Refresh, // Refresh
	Online_CreatePassword, // Create a password
	Online_CreatePassword_Description, // Create a password so other players can join your game
	Online_EnterPassword, // Enter the password
	Online_EnterPassword_Description, // Enter password in order to join this private room
	Online_Region_Asia, // Asia
	Online_Region_Australia, // Australia
	Online_Region_CanadaEast, // Canada East
	Online_Region_ChineseMainland, // Chinese Mainland
	Online_Region_Europe, // Europe
	Online_Region_India, // India
	Online_Region_Japan, // Japan
	Online_Region_Russia, // Russia
	Online_Region_RussiaEast, // Russia East
	Online_Region_SouthAmerica, // South America
	Online_Region_SouthKorea, // South Korea
	Online_Region_USAEast, // USA East
	Online_Region_USAWest, // USA West
	Online_Region_Unknown, // Unknown
	Online_Region_Auto, // Use best connection
	Online_Region_Title, // Title
    Online_Region_OnlinePlayers, // Players
	Online_Error_NoAccount, // You don't have a Nintendo Switch Online account
	Online_Error_OpenAccount, // Please open an account.\nYou can try again after opening the account.
	Online_Error_NoMembership_Nintendo, // You don't have Nintendo Switch Online membership.
	Online_Error_Authentification_Nintendo, // Account information failed to authenticate.\nPlease try again later.
	Online_Error_TryAgain, // Can't login.\nPlease try again later.
	Online_ErrorCode, // Error code
	Online_ConnectionLost, // Connection Lost
	Online_Disconnected, // You have been disconnected
	Online_Error_Generic, // A connection error has occured

	//RESULT
	Text_YouUnlocked, // You Unlocked
	Text_GainedCoinsTournament, // You gained x coins  chip by winning the tournament
	Text_GainedAeolisCoins, // You gained x Aeolis Coins by playing games
	Text_GainedCoinsTournament_Other, // You gained x coins chip from other tournaments
	Text_CompletedAchievement, // Achievement:
	Text_YouAreTheHost,
	Text_IsTheHost,

	//STATUS
	//CHARACTER
	Character_Wolfman, // Tom
	Character_Mothgirl, // Sunny
	Character_Techboy, // Mac
	Character_PirateGirl, // Dallas
	Character_Sharky, // Bill
	Character_Catgirl, // Chi Chi

	//STATS
	Stat_PerfectStorm1,
	Stat_PerfectStorm2,
	Stat_PerfectStorm3,
	Stat_Sportsball1,
	Stat_Sportsball2,
	Stat_Sportsball3,
	Stat_Dodgeball1,
	Stat_Dodgeball2,
	Stat_Dodgeball3,
	Stat_SnowballFight1,
	Stat_SnowballFight2,
	Stat_SnowballFight3,
	Stat_Collector1,
	Stat_Collector2,
	Stat_Collector3,
	Stat_AirHockey1,
	Stat_AirHockey2,
	Stat_AirHockey3,

	//MODELSETS
	AccessorySet_Kickstarter,
	AccessorySet_01Winter,
	AccessorySet_02Gentleman,
	AccessorySet_0380sFresh,
	AccessorySet_04Pirate,
	AccessorySet_05Firefighter,
	AccessorySet_06Cowboy,
	AccessorySet_07Cute,
	AccessorySet_08Football,
	AccessorySet_09Disco,
	AccessorySet_10Summer,
	AccessorySet_11Shogun,
	AccessorySet_12Birthday,

	Skin_Elemental,
	Skin_Gem,
	Skin_ComicBook,
	Skin_DiscoFlakes,
	
	
	//MINIGAMES
	PerfectStorm_Title, // Perfect Storm
	PerfectStorm_Description, // Hit the other characters with your wind blast.

	Sportsball_Title, // SPORTSBALL
	Sportsball_Description, // Put the sportsballs into the goal of your team's color.

	Dodgeball_Title, // DODGEBALL
	Dodgeball_Description, // The last person standing wins.

	SnowballFight_Title, // SNOWBALL FIGHT
	SnowballFight_Description, // Hit the enemy players and destroy snowmen to be the MVP and win the game!

	Collector_Title, // COLLECTOR
	Collector_Description, // Push the balls into the holes in the system architecture.

	Hockey_Title, // HOCKEY
	Hockey_Description, // Use your Air Blaster to control the puck and shoot it into the opponent's goal.

	//PowerUpTutorial
	SnowballFight_Description2, // Catch or hit the snowball to throw it back.
	Hockey_Description2, // Get the power-ups to use them.
	Dodgeball_Description2, // Catch the balls that fall from the sky.
   	Collector_Description2, // Blow and vacuum to keep balls out of the holes!

	//HELP
	//Joycons
	JoyconsControllers_HorizontalMode, // The game will not detect the left Joycon reserved for the other player. Please use another controller or set Joycons to horizontal mode.
	JoyconsControllers_Information1, // Switch Joycon Mode from Vertical to Horizontal. To use two Joycons, they must be connected to the Switch but in special mode,
	JoyconsControllers_Information2, // connect Left Joycon to Controller Section, connect the Right Joycon to the Joycon Holder, to get Section like in the picture below. Left Joycon will be reserved for the other player.
	JoyconsControllers_SetInformation, // To play with two players using two Joycons, it needs to be set up with some settings.

	//ACHIEVEMENT
	Ach_Aeolis_Coins,

	//Category
	Ach_Category_General, //General Achievements

	//GENERAL
	Ach_General_WinQuickGame_Name,
	Ach_General_WinQuickGame,
	Ach_General_WinFreeForAllHumans_Name,
	Ach_General_WinFreeForAllHumans,
	Ach_General_WinTeamHumans_Name,
	Ach_General_WinTeamHumans,
	Ach_General_WinEachMode_Name,
	Ach_General_WinEachMode,
	Ach_General_MVPEachMode_Name,
	Ach_General_MVPEachMode,
	Ach_General_LoseAgainstAI_Name,
	Ach_General_LoseAgainstAI,
	Ach_General_WinMVPAllTournament_Name,
	Ach_General_WinMVPAllTournament,
	Ach_General_Play30Games_Name,
	Ach_General_Play30Games,
	Ach_General_ParticipateOnlineTournament_Name,
	Ach_General_ParticipateOnlineTournament,
	Ach_General_WinWithoutAirBlaster_Name,
	Ach_General_WinWithoutAirBlaster,
	Ach_General_WinTournament8Characters_Name,
	Ach_General_WinTournament8Characters,
	Ach_General_WinOnlineTournament_Name,
	Ach_General_WinOnlineTournament,
	Ach_General_BuyAllRewards_Name,
	Ach_General_BuyAllRewards,
	Ach_General_Earn10kCoins_Name,
	Ach_General_Earn10kCoins,

	//PS
	Ach_PS_25KOs_Name,
	Ach_PS_25KOs,
	Ach_PS_KOEveryPlayers_Name,
	Ach_PS_KOEveryPlayers,
	Ach_PS_0Falls_Name,
	Ach_PS_0Falls,
	Ach_PS_Streak10KOs_Name,
	Ach_PS_Streak10KOs,
	Ach_PS_WinEveryRound_Name,
	Ach_PS_WinEveryRound,
	Ach_PS_500KOs_Name,
	Ach_PS_500KOs,

	//SOCCER
	Ach_Soccer_10Goals_Name,
	Ach_Soccer_10Goals,
	Ach_Soccer_GoalAssistSave_Name,
	Ach_Soccer_GoalAssistSave,
	Ach_Soccer_ScoreEveryBall_Name,
	Ach_Soccer_ScoreEveryBall,
	Ach_Soccer_WinTrailBy5_Name,
	Ach_Soccer_WinTrailBy5,
	Ach_Soccer_10MVP_Name,
	Ach_Soccer_10MVP,
	Ach_Soccer_100Goals_Name,
	Ach_Soccer_100Goals,

	//DODGEBALL
	Ach_Dodgeball_Ace_Name,
	Ach_Dodgeball_Ace,
	Ach_Dodgeball_KOAirBlaster_Name,
	Ach_Dodgeball_KOAirBlaster,
	Ach_Dodgeball_0Falls_Name,
	Ach_Dodgeball_0Falls,
	Ach_Dodgeball_Win5FriendlyKOs_Name,
	Ach_Dodgeball_Win5FriendlyKOs,
	Ach_Dodgeball_10MVP_Name,
	Ach_Dodgeball_10MVP,
	Ach_Dodgeball_15KOs_Name,
	Ach_Dodgeball_15KOs,

	//Snowball
	Ach_Snowfight_25Hits_Name,
	Ach_Snowfight_25Hits,
	Ach_Snowfight_HitEveryPlayers_Name,
	Ach_Snowfight_HitEveryPlayers,
	Ach_Snowfight_Destroy25Snowballs_Name,
	Ach_Snowfight_Destroy25Snowballs,
	Ach_Snowfight_Hit5TimesOrLess_Name,
	Ach_Snowfight_Hit5TimesOrLess,
	Ach_Snowfight_WinEveryRound_Name,
	Ach_Snowfight_WinEveryRound,
	Ach_Snowfight_500Hits_Name,
	Ach_Snowfight_500Hits,

	//Marbles
	Ach_Marbles_ScoreFromFarAway_Name,
	Ach_Marbles_ScoreFromFarAway,
	Ach_Marbles_LastWith20Saves_Name,
	Ach_Marbles_LastWith20Saves,
	Ach_Marbles_WinWith0Saves_Name,
	Ach_Marbles_WinWith0Saves,
	Ach_Marbles_Dunk15Orbs_Name,
	Ach_Marbles_Dunk15Orbs,
	Ach_Marbles_PushOpponentsHole_Name,
	Ach_Marbles_PushOpponentsHole,
	Ach_Marbles_500Points_Name,
	Ach_Marbles_500Points,

	//Hockey
	Ach_Hockey_HatTrick_Name,
	Ach_Hockey_HatTrick,
	Ach_Hockey_3Saves_Name,
	Ach_Hockey_3Saves,
	Ach_Hockey_CurlingGoal_Name,
	Ach_Hockey_CurlingGoal,
	Ach_Hockey_Playmaker_Name,
	Ach_Hockey_Playmaker,
	Ach_Hockey_HitThePost_Name,
	Ach_Hockey_HitThePost,
	Ach_Hockey_99Goals_Name,
	Ach_Hockey_99Goals,

	Store_SearchKeywords,

	Store_CopyrightInfo2,
	Store_Tagline, // Jump in to fast-paced action with new mechanics, wind-x-splosive, sports, and extreme mini-games. Play locally with hooligans or online, to get your battle on! Demo available now! Add it to your wishlist and pre-load the game. Play the demo now!
	Steam_IncompatibleControllerSupport,
	Nintendo_eShop,

	
	//DEMO
	Demo_Title,
	Demo_BuyFullGameSteam, //BUY ON STEAM
	Demo_BuyFullGameSwitch,//BUY ON THE NINTENDO eSHOP
	Demo_WishlistSteam, // WISHLIST ON STEAM 
	Demo_ButtonExit, // GO BACK TO TITLE
	Demo_FeatureModes, // Try out unique MODES and RULES including MINI-GAMES!
	Demo_FeatureItems, //  Interact with ITEMS like ice blocks that feel and sound different!
	Demo_FeatureOnline, // Switch gives you the chance to play the BIGGEST tournament ever with 7 players online!
	Demo_FeatureProgression,//  Unlock rewards, cosmetics AND play as the Arena Admin!
	Demo_FeatureAchievements, // Complete challenges and unlock AEOLIS COIN chips to spend in the STORE!


	AccessorySet_13Olympian,
	AccessorySet_14Astronaut,
	AccessorySet_15Pool,
	AccessorySet_16Hockey,

	Setting_GamePad, // Gamepad
	Setting_KeyboardOrStick, // Keyboard or stick
	Text_JoinedSinglePlayerSingular, // {0} player joined
	Text_JoinedSinglePlayerMultiple, // {0} players joined
	Text_OptionGameTypeIndividual, // Free for all
	Text_OptionGameTypeTeams, // Teams
	UI_1v1, // 1 vs 1
	UI_1v1or2v2, // 1 vs 1 or 2 vs 2
	UI_HumanPlayer, // Human player
	UI_HumanPlayers, // Human players
	UI_CharacterSelect_ArePlayersReady, // Are all players ready?
	UI_CharacterSelect_LoadCharacter, // Loading character
	UI_GameRules_Time, // Most points before time runs out
	UI_GameRules_Stock, // Last one standing
	COUNT = 1000
}
