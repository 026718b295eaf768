/*
 * Asks the collector level to spawn an orb, passing true only when the second value is 1.
 */
using UnityEngine;

public class SpawnOrbsEvent : WeatherEvent
{
    public override void Spawn(Vector3 i_Position, int i_Value1, int i_Value2)
    {
        if (LevelManager.Exists())
        {
            CollectorLevelManager.Instance.SpawnOrb(i_Value2 == 1);
        }
    }
}
