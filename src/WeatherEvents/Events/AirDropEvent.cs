/*
 * Spawns an air drop prefab through the shared spawn sequence, using a networked prefab when
 * connected, and locks the landed object's shattering for a short time.
 */
using UnityEngine;

public class AirDropEvent : GenericWeatherEvent
{
	[SerializeField] private GameObject m_AirDropGO;
	[SerializeField] private GameObject m_AirDropGOOnline;

	[SerializeField, Tooltip("How long will the object be unshatterable/collider trigger to true. Should fit with the time it takes for the object to touch the ground in the animation")]
	private float m_LockShatterTime = 0.5f;

	protected override GameObject ObjectToSpawn => OnlineManager.IsConnected ? m_AirDropGOOnline : m_AirDropGO;

	public override void Spawn(Vector3 i_Position, int i_Value1, int i_Value2)
    {
        if(!OnlineManager.IsModifiable)
            return;

		// A warning time of -1 when no shadow warning is set skips the sequence's raycast, shadow
		// and wait.
		WeatherEventSequence.SpawnAt(ObjectToSpawn, m_Type, i_Position, OnObjectSpawned, m_AddShadowWarning ? m_WarningTime : -1f,
	                                 m_AddShadowWarning ? m_DespawnDelay : -1f, OnlineManager.IsConnected);
	}

	protected override void OnObjectSpawned(GameObject i_SpawnedObj, RaycastHit i_Hit)
	{
		var env = i_SpawnedObj.GetComponent<BaseEnvironment>();
		if (env != null)
			env.LockShatter(m_LockShatterTime, true);
	}
}
