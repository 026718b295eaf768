using UnityEngine;

/// <summary>
/// Timing of the rounds of the points games.
/// </summary>
public class RoundsSequenceData : ScriptableObject
{
    public float m_RoundOverDuration = 3f;  /// <summary>Time between the end of a round and the players' return.</summary>
}
