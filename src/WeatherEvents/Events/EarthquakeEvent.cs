/*
 * Spawns an earthquake prefab, caches its child Animator, and forwards crumble requests to the
 * Earthquake component on it.
 */
using System.Collections.Generic;
using UnityEngine;

public class EarthquakeEvent : WeatherEvent
{
	[SerializeField] private GameObject m_Earthquake;

	private GameObject m_CurrentGO;

	public override void Spawn(Vector3 i_Position, int i_Value1, int i_Value2)
	{
		m_CurrentGO = JALVIBEX.Spawner.Spawn(m_Earthquake, i_Position);
		
		if (m_CurrentGO != null)
			m_Animator = m_CurrentGO.GetComponentInChildren<Animator>();
	}

	public override void Crumble(List<Crumble> i_Animators)
	{
		// Needs Spawn to have run first so that m_CurrentGO is set.
		var earthquake = m_CurrentGO.GetComponent<Earthquake>();
		
		if (earthquake != null)
			earthquake.StartCrumble(i_Animators);
	}
}
