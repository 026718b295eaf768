using JALVIBEX.Attributes;
using UnityEngine;

/// <summary>
/// A power-up: what it boosts, by how much and for how long. Its asset name is the one sent online.
/// </summary>
public class PowerUpData : ScriptableObject
{
    public enum PowerUpType { SpeedUp, ForceUp, RangeUp }

    public PowerUpType m_Type;                                  /// <summary>What the power-up boosts.</summary>
    public float m_Duration = 10f;                              /// <summary>Time it lasts.</summary>
    public float m_Multiplier = 1.5f;                           /// <summary>Multiplier of the boosted value.</summary>
    public Sprite m_Icon;                                       /// <summary>Icon shown above the player.</summary>
    [Enum(typeof(SoundID), true)] public string m_PickupSound;  /// <summary>Sound when picked up.</summary>
}
