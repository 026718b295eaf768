using UnityEngine;

/// <summary>
/// Slow motion after a goal of sportsball and hockey.
/// </summary>
public class SoccerGoalSequenceData : ScriptableObject
{
    public float m_SlowMotionDuration = 1f;     /// <summary>Time of the slow motion after a goal.</summary>
    public float m_SlowMotionTimeScale = 0.3f;  /// <summary>Time scale of the slow motion.</summary>
}
