using UnityEngine;

/// <summary>
/// Timing of a player's respawn after a fall.
/// </summary>
public class RespawnSequenceData : ScriptableObject
{
    public float m_RespawnDelay = 1.5f;             /// <summary>Time between the fall and the return.</summary>
    public float m_PlayerInvulnerability = 2f;      /// <summary>Time the player cannot be pushed after returning.</summary>
}
