using UnityEngine;

/// <summary>
/// Behaviour of the CPU players at one difficulty.
/// </summary>
public class BaseAIData : ScriptableObject
{
    /// <summary>
    /// Each decision waits a random time in [min, max], both ends included. By default that is 0.5
    /// to 1.5, drawn anew on every read of DecisionTime.
    /// </summary>
    [Header("Decisions")]
    [SerializeField] private float m_MinDecisionTime = 0.5f;        /// <summary>Shortest time between two decisions.</summary>
    [SerializeField] private float m_MaxDecisionTime = 1.5f;        /// <summary>Longest time between two decisions.</summary>
    /// <summary>
    /// Range clamps these only in the inspector. Code may still set them outside 0 to 1.
    /// </summary>
    [Range(0f, 1f)] public float m_FollowChance = 0.5f;             /// <summary>Chance to follow a player.</summary>
    [Range(0f, 1f)] public float m_AttackChance = 0.5f;             /// <summary>Chance to attack a player.</summary>
    [Range(0f, 1f)] public float m_GetPowerupChance = 0.3f;         /// <summary>Chance to go for a power-up.</summary>
    [Range(0f, 1f)] public float m_GetPowerupChanceWhenIdle = 0.5f; /// <summary>Chance to go for a power-up when idle.</summary>

    /// <summary>
    /// BlowChargeTime draws anew on each read, by default from 0.3 to 1, so two reads for one blow
    /// give two values.
    /// </summary>
    [Header("Blow")]
    [SerializeField] private float m_MinBlowChargeTime = 0.3f;      /// <summary>Shortest charge of a blow.</summary>
    [SerializeField] private float m_MaxBlowChargeTime = 1f;        /// <summary>Longest charge of a blow.</summary>

    /// <summary>Time before the next decision.</summary>
    public float DecisionTime { get { return Random.Range(m_MinDecisionTime, m_MaxDecisionTime); } }
    /// <summary>Charge time of the next blow.</summary>
    public float BlowChargeTime { get { return Random.Range(m_MinBlowChargeTime, m_MaxBlowChargeTime); } }
}
