/// <summary> WWISE: Real-Time Parameter Control. We only need to provide the unique ID as an int, but maintaining an enum list allows easier management in the code. </summary>
public enum RTPCID
{
	/// <summary> Swell of the Rollers of the Deep : Force applied to players when they collide with the rollers.  Induces rumble and SFX variation. Always between 1 and 10. </summary>
	AirHockey_Character_Bodycheck_Force = 0,

	/// <summary> Air Hockey : Force applied to the puck colliding with air hockey boards.  Induces SFX variation   Always between 1 and 10. </summary>
	AirHockey_Puck_Collision_Force = 1,

	/// <summary> Air Hockey : Force applied to the puck by the air blaster.  Induces SFX variation. Always between 1 and 10. </summary>
	AirHockey_Puck_Push_Force = 2,

	/// <summary> FX For the steam hockey goal : Volume of the steam fx, 1 when enough snoball or aspiration to activate. otherwise 0. </summary>
	Aspiration = 3,

	/// <summary> Dodgeball : Was the attracted attributed. 0 false 100 true </summary>
	Goal_Attribution_Bool = 4,

	/// <summary> For the timer, lerps between 0 and the value of the timer at 30ms intervals. </summary>
	MiniGame_Timer_RTCP = 5,

	/// <summary> Marble Thief : Force applied to the marble when colliding with walls, marbles, or holes. Induces rumble and SFX variation </summary>
	MarbleThief_Marble_Collision_Force = 6,

	/// <summary> Marble Thief : Speed of the marble rolling on the board. Induces SFX variation </summary>
	MarbleThief_Marble_Roll_Speed = 7,

	/// <summary> Marble Thief : Speed of the movable board. Induces SFX pitch and rumble variations </summary>
	MarbleThief_Platform_Rotation_Speed = 8,

	/// <summary> When a projectile is hit 1 for yes 0 for no </summary>
	mix_sidechain_sfx = 9,

	mix_sidechain_voice = 10,

	/// <summary> Sports Ball : Atmospheric : amount of ball in the arena from 0 to 14 </summary>
	Sportsball_Ball_Collision_Force = 11,

	/// <summary> Sports Ball : Amount of force applied when a player body check another one </summary>
	Sportsball_PushForce = 12,

	// Global

	/// <summary> Master Volume RTPC. This RTPC is dependent on the sound setting in the option explicitly. It is not the WWIse sound engine's volume. Start at 100.</summary>
	MasterVolume = 13,

	/// <summary> Music Volume RTPC. This RTPC is dependent on the sound setting in the option explicitly. It is not the WWIse sound engine's volume. Start at 100.</summary>
	MusicVolume =	14,

	/// <summary> SFX Volume RTPC. This RTPC is dependent on the sound setting in the option explicitly. It is not the WWIse sound engine's volume. Start at 100.</summary>
	SFXVolume = 15,

	/// <summary> Force of a blow on an object, outside Air Hockey. Induces SFX variation. </summary>
	Global_Parameter_Player_Force_Hit = 16,

	/// <summary> Air Hockey : Force of a blow on the puck. Induces SFX variation. </summary>
	Global_Parameter_Player_Stick_Hit = 17,

	/// <summary> Air Hockey : Intensity of the puck hitting a post. </summary>
	object_hit_post_Hockey_Intensity = 18,

	/// <summary> Snowball Fight : Intensity of a ball hitting a post. </summary>
	object_hit_post_SnowballFight_Intensity = 19,
}
