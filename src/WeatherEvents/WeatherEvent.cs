/*
 * Base ScriptableObject for each weather event type: subclasses implement Spawn with a position
 * and two integer values, and may override Crumble, which does nothing by default.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class WeatherEvent : ScriptableObject
{
    public enum Type
    {
        EarthQuake,
        Lightning,
        Meteor,
        Geyser,
        AirDrop,
        RingRotation,
        SpawnOrbs,
		Snowman,

		NONE
    }

    public Type m_Type;

    [Tooltip("Used to check if something is at the spawn position. If so, a new position will be assigned. Set to Nothing if you don't need it")]
    public LayerMask m_SpawnLayerCheck;

    [Tooltip("It represents the radius to check if something is at the spawn position. Linked with the 'Spawn Layer Check' variable'")]
    public float m_SpawnCheckRadius = 0.5f;
    
    /// <summary>
    /// Set by subclasses that find an animator on their spawned object, as the earthquake does.
    /// </summary>
    protected Animator m_Animator;

    public abstract void Spawn(Vector3 i_Position, int i_Value1, int i_Value2);

    public virtual void Crumble(List<Crumble> i_Animators)
    {
    }
}
