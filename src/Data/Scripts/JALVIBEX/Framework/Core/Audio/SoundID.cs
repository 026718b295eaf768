public enum SoundID
{
	// Gameplay
	airblaster_blast_base = 0,
	airblaster_blast_layer_fullcharge = 1,
	airblaster_blast_layer_fullcharge_powerup_range = 2,
	airblaster_blast_layer_fullcharge_powerup_strenght = 3,
	airblaster_blast_layer_partialcharge_powerup_range = 4,
	airblaster_blast_layer_partialcharge_powerup_strenght = 5,
	airblaster_charge_mothgirl = 6,
	airblaster_charge_pirategirl = 7,
	airblaster_charge_techboy = 8,
	airblaster_charge_wolfman = 9,
	airblaster_chargemax = 10,
	characters_in_hole = 11,
	character_catgirl_bodycheck = 12,
	character_catgirl_fallscream = 13,
	character_catgirl_fire_reaction = 14,
	character_catgirl_goal = 15,
	character_catgirl_save = 16,
	character_catgirl_stun = 17,
	character_catgirl_taunt = 18,
	character_mothgirl_bodycheck = 19,
	character_mothgirl_fallscream = 20,
	character_mothgirl_fire_reaction = 21,
	character_mothgirl_goal = 22,
	character_mothgirl_save = 23,
	character_mothgirl_stun = 24,
	character_mothgirl_taunt = 25,
	character_pirategirl_bodycheck = 26,
	character_pirategirl_fallscream = 27,
	character_pirategirl_fire_reaction = 28,
	character_pirategirl_goal = 29,
	character_pirategirl_save = 30,
	character_pirategirl_stun = 31,
	character_pirategirl_taunt = 32,
	character_sharky_bodycheck = 33,
	character_sharky_fallscream = 34,
	character_sharky_fire_reaction = 35,
	character_sharky_goal = 36,
	character_sharky_save = 37,
	character_sharky_stun = 38,
	character_sharky_taunt = 39,
	character_techboy_bodycheck = 40,
	character_techboy_fallscream = 41,
	character_techboy_fire_reaction = 42,
	character_techboy_goal = 43,
	character_techboy_save = 44,
	character_techboy_stun = 45,
	character_techboy_taunt = 46,
	character_wolfman_bodycheck = 47,
	character_wolfman_fallscream = 48,
	character_wolfman_fire_reaction = 49,
	character_wolfman_goal = 50,
	character_wolfman_save = 51,
	character_wolfman_stun = 52,
	character_wolfman_taunt = 53,
	character_catgirl_selected = 54,
	character_catgirl_win = 55,
	character_mothgirl_selected = 56,
	character_mothgirl_win = 57,
	character_pirategirl_selected = 58,
	character_pirategirl_win = 59,
	character_sharky_selected = 60,
	character_sharky_win = 61,
	character_techboy_selected = 62,
	character_techboy_win = 63,
	character_wolfman_selected = 64,
	character_wolfman_win = 65,
	crowd_ambience = 66,
	crowd_save = 67,
	rotating_platform_start = 68,
	rotating_platform_stop = 69,
	ui_gameplay_countdown_1 = 70,
	ui_gameplay_countdown_2 = 71,
	ui_gameplay_countdown_3 = 72,
	ui_gameplay_countdown_go = 73,
	ui_golden_double_appears = 74,
	ui_timeup = 75,
	ui_tutorial_in = 76,
	ui_tutorial_out = 77,
	ui_tutorial_skip = 78,
	ui_tutorial_step_in = 79,
	ui_tutorial_step_out = 80,
	marbles_big_collision = 81,
	marbles_big_hole = 82,
	marbles_big_roll_loop = 83,
	marbles_big_roll_loop_stop = 84,
	marbles_golden_hole = 85,
	marbles_golden_spawn = 86,
	marbles_small_collision = 87,
	marbles_small_hole = 88,
	marbles_small_roll_loop = 89,
	marbles_small_roll_loop_stop = 90,

	// UI
	ui_intro_transition = 91,
	ui_menu_arrow_big = 92,
	ui_menu_arrow_small = 93,
	ui_menu_button_cancel = 94,
	ui_menu_button_change_selection = 95,
	ui_menu_button_confirm = 96,
	ui_menu_navigation_back = 97,
	ui_menu_navigation_forward = 98,
	ui_menu_navigation_forward_important = 99,
	ui_menu_popup_in = 100,
	ui_menu_popup_out = 101,
	ui_result_draw = 102,
	ui_result_runnerup = 103,
	ui_result_team_score = 104,
	ui_result_tournament_aeolis_coins_earned = 105,
	ui_result_tournament_final_draw = 106,
	ui_result_tournament_final_runnerup = 107,
	ui_result_tournament_final_winner = 108,
	ui_result_tournament_round_complete = 109,
	ui_result_tournament_round_next_text = 110,
	ui_result_tournament_round_next_thumbnail = 111,
	ui_result_tournament_score_bar_fill_up = 112,
	ui_result_tournament_score_bar_fill_up_stop = 113,
	ui_result_tournament_score_bar_increase = 114,
	ui_result_tournament_score_bar_increase_stop = 115,
	ui_result_tournament_score_digit_increase = 116,
	ui_result_tournament_score_digit_increase_last = 117,
	ui_result_tournament_score_mvp_tag = 118,
	ui_result_tournament_score_standing = 119,
	ui_result_tournament_text_body_appears = 120,
	ui_result_transition_out_of_stats = 121,
	ui_result_transition_to_stats = 122,
	ui_result_winner = 123,

	/// <summary> Event to play the collision sound for Air Hockey board panels. Unique thud sounds produced by each board panel, as it flashes. Data Input: puck collision force = upperleftstruct.internalΔv.abs() + upperrighstruct.internalΔv.abs() (scaled to 0-1) </summary>
	airhockey_character_bodycheck = 124,

	/// <summary> Turns on and off ambient steam FX in the ice frozen stadium. Data Input: Volume of FX: Collision counter / 15 from Unity </summary>
	airhockey_frozen_steamy_spawn = 125,

	/// <summary> Event to play the sound for any given player's goal in an Air Hockey match, where the score is cumulative and unique per player color. </summary>
	airhockey_goal = 126,

	/// <summary> Event to play the Golden Goal sound for any given player's goal in an Air Hockey match, where the score is the unique sound for the respective team cumulative and unique per player color. </summary>
	airhockey_goal_golden = 127,

	/// <summary> Event to play the Goal Message teh respond to a goal. Flavourful voice responses for when a player scores a goal in air hockey. </summary>
	airhockey_goal_message = 128,

	/// <summary> Event to play the sound for the puck colliding with the Air Hockey boards </summary>
	airhockey_puck_board = 129,

	/// <summary> Event to play the bounce sound when the puck hits panels on the board. The bounce echoes, with varying pitches on the same octave of the piano in a major key. This is restarted everytime a new panel is hit before the timer ends. The timer of difference between each bounce shall be 0.4s. Data Input: Puck's Horinzontal velocity in range [-1.0, 1.0].</summary>
	airhockey_puck_bounce = 130,

	/// <summary> Event to play the musical chime when the puck crosses the new global collider underneath the board, but within the back hole of the puck </summary>
	airhockey_puck_crossbar = 131,

	/// <summary> Event to play the puck's acceleration when they are fired at moderate speeds. The sound decreases in frequency as the puck slows from its peak charge speed. This is restarted everytime the puck is hit with the Air Blaster when the puck is not moving yet, else instantaneously stops when puck comes to a stop. Data Input: Clampeed Px, if Px <= speedMedium then 1 else 0.3..  </summary>
	airhockey_puck_faceoff = 132,

	/// <summary> Event to play the hit sound when the puck hits the players. The pitch changes with the speed of the player, so this is to be restarted on the moment the player hits the puck and stopped when the puck stops moving. Data Input: Pz, clamped from [0.5,3] and mapped to [0, 1]</summary>
	airhockey_puck_hit = 133,

	/// <summary> Dodgeball : Bomb explosion, Event to play when any one of the four bombs explodes during the run time, over-layed over short and long version. The intensities of the sounds increase progressively with every next bomb explosion. Use both short and long versions of the sound for the First and Second bomb respectively. The third and forth bomb explosion sound shall involved directional burn sound and isntensified version of the sound to give crowd coming together effect. pitch shif the countdown sound with each progressive round of the fourth bomb. </summary>
	bomb_explosion = 134,

	/// <summary>Event to play when the cannon is fired sound with an optiona directional component. The sound is played when meteors are randomly fired from the right or left cannons based on their custom positioning when a new round begins. As these meteors fly the sounds of incoming projectiles will begin increasing in pitch to indicate it is getting closer until it collides with the characters or drops off by a distance, -10 apart on x from the 0 axis.</summary>
	cannon_firing = 135,

	/// <summary> Event to play the Ace musical medley based on the Intensity. The Medley includes, three base musical medleys when players have 1-2 falls. For player # that dodger falls two, switch to the more intense falls medley and lasts until the end of the game. This is triggered each time the meteors have been fired onto the field. As the falls increase, start intensifying the music based on the local falls for a given round.</summary>
	dodgeball_ace = 136,

	/// <summary> Dodgeball : Bamboo breaking in 3 stage, Event to play when a bamboo is hit during the dodgeball mini-game. RTPC Goal attribution, determines if it was a direct KO will turns from 0 to 100, and when it is attributed, all will be muted except indirect hit. Data Input: goal attribution bool, clamped from 0-1 as a float for the WWise RTPC. </summary>
	dodgeball_bamboo_break = 137,

	/// <summary> Event to play the barrel breaking sound with a musical component in three unique pitches for three rounds. This is triggered when a meteor has impacted with the barrel. The pitch is increased based on the level of the pitch of the barrels that has already hit, by using WWise RTPC pitch shifting.</summary>
	dodgeball_barrel_break = 138,

	/// <summary> Event to play the crate breaking sounds with a musical component of three unique pitches chords. This is triggered when a meteor has impacted with the crate.  The pitch is increased based on the level of the pitch of the crates that has already hit, by using with the WWise RTPC pitch shifting. </summary>
	dodgeball_crate_break = 139,

	/// <summary> Dodgeball : Landslide anticipation, Event to play when the ground is about to collapse during the dodgeball mini-game, as a spatial sound which follows and extends from the area of the incoming collapse. RTPC Goal attribution, determines if it was a direct KO will turns from 0 to 100, and when it is attributed, all will be muted except indirect hit. Data Input: goal attribution bool, clamped from 0-1 as a float for the WWise RTPC. </summary>
	landslide_anticipation = 140,

	/// <summary> Dodgeball : Landslide, Event to play when the ground collapses during the dodgeball mini-game, as a spatial sound which follows and extends from the area of collapse. RTPC Goal attribution, determines if it was a direct KO will turns from 0 to 100, and when it is attributed, all will be muted except indirect hit. Data Input: goal attribution bool, clamped from 0-1 as a float for the WWise RTPC. </summary>
	landslide_collapse = 141,

	Thunder = 142,

	/// <summary> Snowball : Event to play slightly before the game starts for the atmosphere. High intensity, with a gradual increase in the tuba's use over time with the combined instruments of the ambient identity. Used during games and when a snowball respawns. layered over with the words: “Get ready for a snowball fight”.</summary>
	snowball_ambiance_start = 143,

	/// <summary> Event to play when the games ends, to stop the looping ambience. Over the result music.</summary>
	snowball_ambiance_stop = 144,

	/// <summary> Dodgeball : Meteor anticipation, Event to play when a meteor is falling during the dodgeball mini-game, as a spatial sound that begins and extends from the area of the soon to be incoming meteor. RTPC Goal attribution, determines if it was a direct KO will turns from 0 to 100, and when it is attributed, all will be muted except indirect hit. Data Input: goal attribution bool, clamped from 0-1 as a float for the WWise RTPC. </summary>
	meteor_anticipation = 145,

	/// <summary> Dodgeball : Meteor, Event to play when a meteor impacts during the dodgeball mini-game, as a spatial sound that follows and extends from the area of impact. RTPC Goal attribution, determines if it was a direct KO will turns from 0 to 100, and when it is attributed, all will be muted except indirect hit. Data Input: goal attribution bool, clamped from 0-1 as a float for the WWise RTPC. </summary>
	meteor_hit = 146,

	/// <summary> WWISE RTPC: Sports Ball : Sound of the ball hitting the cross bar. Timer in between: 1s per sound. </summary>
	sportsball_ball_crossbar = 147,

	/// <summary> WWISE RTPC: Sports Ball : Sound of the beachbal when they bounce against the ground / walls. Data input: Force of the impact clamped per velocity, from 0.1 to 1. </summary>
	sportsball_beachball_bounce = 148,

	/// <summary> WWISE RTPC: Sports Ball : Sound of the beachbal when they are hit by another player. Data input: Speed of the player hitting it. Clamped between 2 to 40. </summary>
	sportsball_beachball_hit = 149,

	/// <summary> SportsBall: Event to play the bounce sound for footballs bouncing on the floor and whether they are different or just one sound per ball appropriate to each ball color and sport. This is to loop for every football clip played. The frequency should the rate at which they are played decreases with the distance traveled. Data Input: velocity of the football from 0 is no sound and then increases to a loop of one bounce per second based on the deceleration. Eventually stopping when the velocity is less than 1.</summary>
	sportsball_football_bounce = 150,

	/// <summary> Football, jingles played in response to footballs hitting the players by type of sport ball.  The pitch is increased based on the level of the pitch of the footballs that has already scored and object per round. This resets between new rounds.</summary>
	sportsball_football_hit = 151,

	/// <summary> Sports Ball : Event to play the goal sound for any given player 1, 2, 3, 4 ... which can be added to a list of goals scored as a melody in their respective sport ball color. Cumulative Addition of Player 1, 2, 3, 4... player x with their respectively coloured goals. This will be unique depending on the sport as a peicre of the sportsball score. Pitch is increased the more goals a player scores up to 15. and the pitch drops the noticeable pitches down to zero when an additional enemy team scores.</summary>
	sportsball_goal = 152,

	/// <summary> SportsBall Event to play the goal sound for a goal during a golden goal period. Community play the goal sound for any given player 1, 2, 3, 4 ... which can be added to a list of goals scored as a melody in their respective sport ball color and sport. Cumulative Addition of Player 1, 2, 3, 4... player x with their respectively coloured goals. pitch of the message is increased the more the team in particular scores up to 15 after the first team to 15 = winner.  </summary>
	sportsball_goal_golden = 153,

	/// <summary> SportsBall: Event to play the goal message for any given player 1, 2, 3, 4 ... which can be added to a list of goals scored as a melody in their respective sport ball color. Cumulative Addition of Player 1, 2, 3, 4... player x with their respectively coloured goals. etc. This will be unique depending on the sport as a peice of the sport’s ball score.</summary>
	sportsball_goal_message = 154,

	/// <summary> Sports Ball : Sound of the puck when they bounce against the ground / walls / other balls. Data input: Velocity of the collider clamped between 0.1 to 40.</summary>
	sportsball_puck_bounce = 155,

	/// <summary> SportsBall: Event to play the a note representing the hit force of the puck hitting the players, goals, or walls, for any given sportsball character. Jingles played in response to footballs hitting the players by type of sport ball.  The pitch is increased based on the level of the pitch of the footballs that has already scored and object per round. This resets between new rounds. Data Input: Hit velocity as percentage.</summary>
	sportsball_puck_hit = 156,

	/// <summary> SportsBall: Event to play the bounce sounds for soccer balls bouncing on the floor and whether they are different or just one sound per ball appropriate to each ball color and sport. This is to loop for every football clip played per art style. The frequency should the rate at which they are played decreases with the distance traveled.  Data Input: velocity of the football from 0 is no sound and then increases to a loop of one bounce per second based on the deceleration.  Eventually stopping when the velocity is less than 1. This should be the same velocity of the segments of the player ball to provide the appropriate direction of travel depending on the direction the ball hit the player. Down can be a bit softer than the other so it doesn’t completely obsrc the map or feel too overbearing.</summary>
	sportsball_soccer_bounce = 157,

	/// <summary> Soccer ball hits the different players to provide and indication of who was hit by which ball for example one minor for ball and one Major voice tone for the player. Mapped to the colour of the ball themselves. to distinguish uniquely when hit on the character</summary>
	sportsball_soccer_hit = 158,

	/// <summary> Event to play the bounce sounds for tennis balls bouncing on the floor and the player ball and whether they are different or just one sound per ball appropriate to each ball color and sport. This is to loop for every football clip played per art style. The frequency should the rate at which they are played decreases with the distance traveled.  Data Input: velocity of the football from 0 is no sound and then increases to a loop of one bounce per second based on the deceleration.  Eventually stopping when the velocity is less than 1. This should be the same velocity of the segments of the player ball to provide the appropriate direction of travel depending on the direction the ball hit the player. Down can be a bit softer than the other so it doesn’t completely obsrc the map or feel too overbearing.</summary>
	sportsball_tennis_bounce = 159,

	/// <summary> Event to play the hit sounds tennis balls bouncing on the player ball and whether they are different or just one sound per ball appropriate to each ball color and sport. This is to loop for every football clip played per art style. The frequency should the rate at which they are played decreases with the distance traveled. Data Input: Magnitude of Velocity = Math.Sqrt(Px * Px + Pz * Pz) and then clamp between 0.1 and 40.0. </summary>
	sportsball_tennis_hit = 160,

	/// <summary> Event to play the bounce sounds volleyball bouncing on the floor and whether they are different or just one sound per ball appropriate to each ball color and sport. This is to loop for every football clip played per art style. The frequency should the rate at which they are played decreases with the distance traveled.  Data Input: velocity of the football from 0 is no sound and then increases to a loop of one bounce per second based on the deceleration.  Eventually stopping when the velocity is less than 1. This should be the same velocity of the segments of the player ball to provide the appropriate direction of travel depending on the direction the ball hit the player. Down can be a bit softer than the other so it doesn’t completely obsrc the map or feel too overbearing.  Data input: Velocity clamped between 0.1 and 1.</summary>
	sportsball_volleyball_bounce = 161,

	/// <summary> Event to play the hit sounds tennis balls bouncing on the player ball and whether they are different or just one sound per ball appropriate to each ball color and sport. This is to loop for every football clip played per art style. The frequency should the rate at which they are played decreases with the distance traveled.  Data Input: Magnitude of Velocit = Math.Sqrt(Px * Px + Pz * Pz) and then clamp between 0.1 and 40.0</summary>
	sportsball_volleyball_hit = 162,

	/// <summary> Event to play the impact of meteors on the toxic substance. Overlay a fire sound with the toucing of the toxic waste begins increasing with intensity as it increases on the page.</summary>
	volcano_burst = 163,

	// Gameplay

	/// <summary> Event to play when a character spawns. Crystal reveal Idle Loop. Please try to use a jingle? Can be narration to identify character.</summary>
	gameplay_character_spawn = 164,

	/// <summary> Event to play the pickup sound when a charcter touches the powerup anchor. No game state Data on it.</summary>
	gameplay_powerup_anchor_collected = 165,

	/// <summary> Event to play the pickup sound when players pick up the Air Blaster power up. Depending on the PowerUp type Break! Main idea.</summary>
	gameplay_powerup_blaster_collected = 166,

	/// <summary> Event to play the powerup spawning sound for when a powerup in game appears with low. Crystal idle break loop clicking. </summary>
	gameplay_powerup_spawn = 167,

	/// <summary> Event to play the pickup sound when players pick up the Speed Up power up. Depending on the PowerUp type Break! Main idea.</summary>
	gameplay_powerup_speed_collected = 168,

	/// <summary> Event for the generic bounce sound of a snowball</summary>
	global_object_snowball_bounce = 169,

	/// <summary> Event for the sound of a snowball breaking, with a transient high intensity. Data input: Time since spawned</summary>
	global_object_snowball_destroyed_big = 170,

	/// <summary> Event for the sound of a snowball breaking, with a clear high intensity . Data input: Time since spawned</summary>
	global_object_snowball_destroyed_medium = 171,

	/// <summary> Event for the sound of a snowball breaking, with a clear low intensity as it's small. Data input: Time since spawned</summary>
	global_object_snowball_destroyed_small = 172,

	/// <summary> Event that plays when a snowball gets taller than a certain threshold. This can be darker voice pitched as it grows. Data input: Time since spawned</summary>
	global_object_snowball_gets_bigger = 173,

	/// <summary> Event for the sound of  a snowball hitting a character. Generic && layered to RTPC. The surprise, the launch, then approach, then bonk versions. Data input: Time since spawned</summary>
	global_object_snowball_hit_character_big = 174,

	/// <summary> Event for the sound of  a snowball hitting a character. Generic && layered to RTPC.  The surprise, the launch, then approach, then bonk versions. Data input: Time since spawned</summary>
	global_object_snowball_hit_character_medium = 175,

	/// <summary> Event for the sound of  a snowball hitting a character. Generic && layered to RTPC.  The surprise, the launch, then approach, then bonk versions. Data input: Time since spawned</summary>
	global_object_snowball_hit_character_small = 176,

	/// <summary> Snowball being picked up on the ground by a player and then thrown. </summary>
	global_object_snowball_pickup = 177,

	/// <summary> Event when a snowman is destroyed, with a clear satisfind cute break sound. This is just the single unique symphony hit.</summary>
	global_object_snowman_destroyed = 178,

	/// <summary> EVent when a snowman is spawned, meant to give a height sense of increase. The pitch increases as the clock ticks later in the game. Between rounds it some what fuzzed out, and then continues on the next round where it will be picked up.</summary>
	global_object_snowman_spawn = 179,

	/// <summary> Event to play a non transrent sound when a character hit an obstacle while jumping or dashing.</summary>
	object_impact = 180,

	
	/// <summary> Event to play when player falls into the holes in snowball fight. Always the same sound.  No major symphony with wide effect.. Technical cue to play.</summary>
	splash = 181,

	
	/// <summary> Event to play when player falls into the holes in marbles thief. Always the same sound.  No major symphony with wide effect.. Technical cue to play.</summary>
	splash_objects = 182,

	// Music

	/// <summary> Air Hockey Gameplay Music Intensity: 2 for iceberg, 3 for frozen. Will loop until the match ends and stops the music. All intro played simultaneosly, toms enter at bar 5 after 4 bars of each</summary>
	mus_gameplay_airhockey = 183,

	/// <summary> Gameplay Music b-section. a simpler version of the b-section to give a faster change over. Air Hockey Gameplaye Music At 36 sec when there are 30 seconds left before the end of the match, sound stops on beat and buildup are played between</summary>
	mus_gameplay_airhockey_attract = 184,

	/// <summary> Dodgeball Gameplay Music Intensity 2 for roof, 3 for everywhere else The sound needs to loop seamlessly into itself so please have silence for the entire length is fine.</summary>
	mus_gameplay_dodgeball = 185,

	/// <summary> Dodgeball Gameplay Music, this is the version which start in the drop before the introduction of the falls. :04.864 so last time picked up at the end of the first main theme.</summary>
	mus_gameplay_dodgeball_1minute = 186,

	/// <summary> Dodgeball Gameplay Music, this is the version which starts applies to the end of the attract mode. The woodwinds are here, at 0:39.770, 2 bars before the beginning of the attract mode. the attract  thing needs to seamlessly segway into the games “to make it build loop version” with woodwinds and it ends seamlessly within 12 seconds into the attact mode sound.</summary>
	mus_gameplay_dodgeball_attract = 187,

	/// <summary> MarbleThief music Intensity 0 for towers, sound enters at bar -7 of 0:26..	</summary>
	mus_gameplay_marblethief = 188,

	/// <summary> MarbleThief music Intensity 0 for towers, this is the last person version which enters at :04.864, for the first main theme. </summary>
	mus_gameplay_marblethief_1minute = 189,

	/// <summary> MarbleThief gameplay attract mode, which begins at 0:39.774 and lasts until 1:04.838. Incorportes the 1 minute fast version of marblethief into this gameplay attract mode version, so when things start at 39.774 they head right into minute version wtih the issue being that the beginning might not be synchorinized so it has a little extra bit where it combines the three sounds, and then it says "wait until 1 minute to team" soinitiated, then it transitions into the 1:04 at bar 6 with the flute incating the transition with the timelimit is about to come to occur. Result Music start after the DUMUM.</summary>
	mus_gameplay_marblethief_attract = 190,

	/// <summary> Snowball Gameplay Music Intensity: 0 for the cave, different for the main land, and blizzard will layer in wind below the track after a few moments if the players don’t collide with snowman. The sound needs to loop seamlessly into itself so please have silence for the entire length is fine.</summary>
	mus_gameplay_snowball = 191,

	/// <summary> Snowball Gameplay Music for the Attract Mode. Intensity: 0 cave, 1 main land. Doesn't loop uses the attract mode jingle at the end. This one crossfades into it when there's 30 seconds left.</summary>
	mus_gameplay_snowball_attract = 192,

	/// <summary> SportsBall Gameplay Music Intensity: 0 on upper level, and the main is played in the rollercoaster stadium levels, with intensities of 1 and above 2 until the effect actually increases the intensity+n. Played from the beginning of the attract to the end of the gameplay at each match. Stops with the normal queue through normal ending sequence music and result. </summary>
	mus_gameplay_sportsball = 193,

	/// <summary> SportsBall Gameplay Music Attract B Section Notes On 1 Minute mark will always be 8 bars + 25 seconds left so the second intro is 7s and overlays what the player will hear in the game up untill bar 8, and then continues into the standard playlist saturday of the game. Played in the remaining 30 seconds, ideally looping!  so it loops with 0 intensity at the end of the game. Transitions into the end of the game queue sequence sound. TThe sound needs to loop seamlessly into itself so please have silence for the entire length is fine. Sound of Trails building up to where the fast part is the “tv ad” but they it becomes more dramatic new lows for the tension of the clock.</summary>
	mus_gameplay_sportsball_attract = 194,

	/// <summary> Result Fanfare, Result the result music intro. Applied at the end of all games but averaged to eliminate the character designation. This is the win loop version which at the end of it resolves all sounds and epriehpe for the fanfare 2n portion of th sound. Each ending <30 songs of the calendar vs-mood in the landscape visjl.</summary>
	mus_result = 195,

	/// <summary> Event for playing the gameplay music loop sound for any given character color, health, music intensity and time remaining</summary>
	MUSIC_Gameplay = 196,

	/// <summary> Event for playing the music of the gameplay in the final 30 seconds for any given character color, health, music intensity and time remaining</summary>
	MUSIC_Gameplay_attract = 197,

	/// <summary> Event for playing the music of the main menu loop for any character or color attract mode unique platforming intensity and player pick</summary>
	MUSIC_MainMenu = 198,

	/// <summary> Event for the stop for mus_gameplay_airhockey and mus_gameplay_airhockey_attract</summary>
	stop_music_airhockey = 199,

	/// <summary> Event for the stop for mus_gameplay_dodgeball</summary>
	stop_music_dodgeball = 200,

	/// <summary> Event for the stop for MUSIC_Gameplay and MUSIC_Gameplay_attract</summary>
	stop_music_gameplay = 201,

	/// <summary> Event for the stop for mus_gameplay_marblethief and mus_gameplay_marblethief_attract</summary>
	stop_music_marblethief = 202,

	/// <summary> Event for the stop for MUSIC_MainMenu</summary>
	stop_music_menu = 203,

	/// <summary> Event for the stop for mus_result</summary>
	stop_music_result = 204,

	/// <summary> Event for the stop for mus_gameplay_snowball and mus_gameplay_snowball_attract</summary>
	stop_music_snowball = 205,

	/// <summary> Event for the stop for mus_gameplay_sportsball and mus_gameplay_sportsball_attract</summary>
	stop_music_sportsball = 206,

	/// <summary> Triggers Pausing The Music and SFX </summary>
	PauseMaster = 207,

	/// <summary> Triggers Resuming The Music and SFX </summary>
	ResumeMaster = 208,

	/// <summary> Marble Thief : a big marble hit by a blow. </summary>
	MarbleThief_Marble_Collision = 209,

	/// <summary> Marble Thief : a small marble hit by a blow. </summary>
	Marble_Thief_Chariot = 210,

	/// <summary> Air Hockey : the puck hits a post. RTPC object_hit_post_Hockey_Intensity. </summary>
	global_object_hockey_post_play = 211,

	/// <summary> Snowball Fight : a ball hits a post. RTPC object_hit_post_SnowballFight_Intensity. </summary>
	global_object_snowballfight_post_play = 212,

	/// <summary> Snowball Fight : a small snowball hits a player or a ball. </summary>
	global_object_snowball_hit_ball_lvl0_play = 213,

	/// <summary> Snowball Fight : a medium snowball hits a player or a ball. </summary>
	global_object_snowball_hit_ball_lvl1_play = 214,

	/// <summary> Snowball Fight : a big snowball hits a player or a ball. </summary>
	global_object_snowball_hit_ball_lvl2_play = 215,

	/// <summary> Snowball Fight : a small snowball hits the environment. </summary>
	global_object_snowball_hit_environment_lvl0_play = 216,

	/// <summary> Snowball Fight : a medium snowball hits the environment. </summary>
	global_object_snowball_hit_environment_lvl1_play = 217,

	/// <summary> Snowball Fight : a big snowball hits the environment. </summary>
	global_object_snowball_hit_environment_lvl2_play = 218,

	/// <summary> UI : a setting changed on the game page. </summary>
	ui_menu_navigation = 219,

	/// <summary> UI : a setting slid on the settings page. </summary>
	ui_menu_slider = 220,

	/// <summary> UI : a value changed on the game page of the lobby. </summary>
	ui_menu_value_change = 221,

	/// <summary> UI : a value changed on the settings page of the lobby. </summary>
	ui_menu_settings_value_change = 222,

	COUNT = 1000,
}
