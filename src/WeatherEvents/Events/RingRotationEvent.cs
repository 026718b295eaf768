/*
 * Sets the collector level's ring rotation from both values scaled by 0.1, so 15 and 30 become 1.5
 * and 3.
 */
using UnityEngine;

public class RingRotationEvent : WeatherEvent
{
    private const float VALUE_MODIFIER = 0.1f;

    public override void Spawn(Vector3 i_Position, int i_Value1, int i_Value2)
    {
        if (LevelManager.Exists())
        {
            CollectorLevelManager.Instance.SetRingRotation(i_Value1 * VALUE_MODIFIER, i_Value2 * VALUE_MODIFIER);
        }
    }
}
