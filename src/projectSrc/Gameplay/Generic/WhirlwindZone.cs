/*
 * Makes a force zone push in a random horizontal direction, rerolled every m_RandomDelay seconds
 * and returned for every target.
 */
using UnityEngine;

public class WhirlwindZone : ForceZone
{
	[SerializeField]
	private float m_RandomDelay = 0.5f;

	private float m_RandomTimer;

	public override Vector3 GetRealDirection(Vector3 i_Target)
	{
		return m_Data.m_Direction;
	}

	// Use this for initialization
	private void Awake()
	{
		m_RandomTimer = m_RandomDelay;
		SetRandomDirection();
	}

	private void Update()
	{
		m_RandomTimer -= Time.deltaTime;
		if (m_RandomTimer <= 0f)
		{
			m_RandomTimer = m_RandomDelay;
			SetRandomDirection();
		}
	}

	private void SetRandomDirection()
	{
		Vector3 zero = new Vector3(UnityEngine.Random.Range(-1f, 1f), 0f, UnityEngine.Random.Range(-1f, 1f));
		// Both random components can come out zero, so fall back to right to keep the direction
		// nonzero.
		if (zero.sqrMagnitude == 0f)
		{
			zero = Vector3.right;
		}
		m_Data.m_Direction = zero;
	}
}
