/*
 * Holds tunable delays and durations for the tournament progress sequence, grouped into intro,
 * gains, MVP, outro and misc settings. It is a ScriptableObject with public float fields only and
 * no logic, so the values are edited as an asset and read by whatever code plays the sequence.
 */
using UnityEngine;

public class TournamentProgressSequenceData : ScriptableObject
{
    [Header("Intro")]
    [Tooltip("Initial delay before starting the sequence")]
    public float m_InitialDelay = 2;
    [Tooltip("When the current minigame is stamped has done!")]
    public float m_CurrentMinigameTriggerDelay = 2;

    [Header("Gains Intro")]
    [Tooltip("Time it takes to show the gains for each players")]
    public float m_GainsIntroTime = 2;
    [Tooltip("Time before the meter starts being filled")]
    public float m_FillMeterDelay = 0.25f;
    
    [Header("Give MVP")]
    [Tooltip("Time Before going to the Give MVP points state")]
    public float m_GoToMVPDelay = 1;
    
    [Header("Outro")]
    [Tooltip("How long is the feedback message where the next game is displayed lasts")]
    public float m_OutroFeedbackTime = 2;
    [Tooltip("How long before the animation of the MG panel lasts. Then, the window closes")]
    public float m_NextGamePanelTime = 1.5f;

    [Header("Misc")]
    [Tooltip("How many seconds do we subtract to the Fade In Transition")]
    public float m_NoMVPTimeSubtract = 4f;
}
