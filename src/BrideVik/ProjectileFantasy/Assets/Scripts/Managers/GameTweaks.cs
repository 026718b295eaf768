using UnityEngine;

/// <summary>
/// Game tweaker class.
/// </summary>
public class GameTweaks : Singleton<GameTweaks>
{
#region Fields - Modifiable

	/// <summary>Force Zone Power.</summary>
	public float m_ForceZoneForce		= 5.0f;						
	/// <summary>Whirl Wind Power.</summary>
	public float m_WhirlwindForce		= 1.0f;						
	/// <summary>Wind Zone Power.</summary>
	public float m_WindZoneForce			= 0.02f;							

#endregion
}
