/*
 * Spawns its object through WeatherEventSequence with an optional shadow warning; when there is no
 * object, the sequence spawns an effect chosen by the event type.
 */
using JALVIBEX.Attributes;
using UnityEngine;

public class GenericWeatherEvent : WeatherEvent
{
	[SerializeField] protected bool m_AddShadowWarning;

	[SerializeField, ShowIf("m_AddShadowWarning")]
	protected float m_WarningTime = 1.5f;

	[SerializeField, ShowIf("m_AddShadowWarning")]
	protected float m_DespawnDelay = -1f;

	protected virtual GameObject ObjectToSpawn => null;

	public override void Spawn(Vector3 i_Position, int i_Value1, int i_Value2)
	{
		WeatherEventSequence.SpawnAt(ObjectToSpawn, m_Type, i_Position, OnObjectSpawned, m_AddShadowWarning ? m_WarningTime : -1f,
		                             m_AddShadowWarning ? m_DespawnDelay : -1f);
	}

	protected virtual void OnObjectSpawned(GameObject i_SpawnedObj, RaycastHit i_Hit)
	{
		var type = m_Type;
		// The hit has a collider only when the warning raycast ran and struck ground, so lightning
		// without a shadow warning skips this.
		if (type == Type.Lightning && i_Hit.collider != null)
		{
			var lightning = i_SpawnedObj.GetComponent<LightningExplosion>();
			// Needed to magically align the sound and the raycasthit location of the explosion
			lightning.HitPoint(i_Hit);
		}
	}
}
