using UnityEngine;

/// <summary>
/// Timing of a level's intro: the mode's tutorial, then the countdown.
/// </summary>
public class IntroSequenceData : ScriptableObject
{
    public float m_TutorialDuration = 5f;   /// <summary>Time the tutorial shows before it can be skipped by all.</summary>
    public float m_CountdownStepDuration = 1f;  /// <summary>Time of each countdown number (3, 2, 1, GO).</summary>
    public int m_CountdownFrom = 3;         /// <summary>First number of the countdown.</summary>
}
