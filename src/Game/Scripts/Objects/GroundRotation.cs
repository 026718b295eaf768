/*
 * A platform that spins about its vertical axis and eases toward a target speed set by an RPC on
 * every client. It carries touching rigidbodies along by parenting them to itself while contact
 * lasts. SetRotation starts and stops the rotation sounds, and Update drives an audio speed
 * parameter.
 */
using Photon.Pun;
using System.Collections.Generic;
using UnityEngine;

public class GroundRotation : MonoBehaviourPun
{
	private const string REMOTE_SET_ROTATION = "SetRotation";

	[SerializeField]
	private float m_RotationSpeed = 5f;

	private float m_CurrentRotationSpeed = 0f;
	private float m_Acceleration = 0f;
	private Dictionary<int, Transform> m_PreviousParents = new Dictionary<int, Transform>();

	private uint m_MovingSoundID = 0u;

	private void Update()
    {
		if (m_CurrentRotationSpeed != m_RotationSpeed)
		{
			// Eases toward the target at m_Acceleration degrees per second squared. While
			// m_Acceleration is still 0, the speed does not change.
			m_CurrentRotationSpeed = Mathf.MoveTowards(m_CurrentRotationSpeed, m_RotationSpeed, m_Acceleration * Time.deltaTime);

			// RTPC Platform Rotation Speed
			float normalizeSpeed = Mathf.Abs(m_CurrentRotationSpeed * 0.1f);
			// Example: speed 5 gives 0.5, and speed 2 gives 0.2, which is raised to 0.4.
			normalizeSpeed = Mathf.Clamp(normalizeSpeed, 0.4f, 1f);
			WwiseManager.SetRTPC(RTPCID.MarbleThief_Platform_Rotation_Speed, normalizeSpeed, uint.MaxValue, gameObject);
		}

		float deltaRotation = m_CurrentRotationSpeed * Time.deltaTime;
		transform.rotation *= Quaternion.Euler(0f, deltaRotation, 0f);
    }

	private void OnCollisionEnter(Collision i_Collision)
	{
		Rigidbody rb = i_Collision.gameObject.GetComponentInParent<Rigidbody>();
		if (rb != null)
		{
			int instanceID = rb.gameObject.GetInstanceID();
			// Only the first contact stores the parent, so further colliders under the same
			// rigidbody keep the original one.
			if (!m_PreviousParents.ContainsKey(instanceID))
			{
				m_PreviousParents.Add(instanceID, rb.transform.parent);

				rb.transform.SetParent(transform);
			}
		}
	}

	private void OnCollisionExit(Collision i_Collision)
	{
		Rigidbody rb = i_Collision.gameObject.GetComponentInParent<Rigidbody>();
		if (rb != null)
		{
			int instanceID = rb.gameObject.GetInstanceID();
			if (m_PreviousParents.ContainsKey(instanceID))
			{
				rb.transform.SetParent(m_PreviousParents[instanceID]);
				m_PreviousParents.Remove(instanceID);
			}
		}
	}

	private void OnDestroy()
	{
		if (m_MovingSoundID != 0u)
		{
			WwiseManager.Stop(m_MovingSoundID);
		}
	}

	#region Multiplayer

	public void RemoteSetRotation(float i_MaxSpeed, float i_Acceleration)
	{
		photonView.RPC(REMOTE_SET_ROTATION, RpcTarget.All, new object[] { i_MaxSpeed, i_Acceleration });
	}

	[PunRPC]
	public void SetRotation(float i_MaxSpeed, float i_Acceleration)
	{
		float currentSpeed = Mathf.Abs(m_RotationSpeed);
		float newSpeed = Mathf.Abs(i_MaxSpeed);
		// The 0.01 threshold treats near-zero speeds as stopped. The start sound's ID is kept so
		// that OnDestroy can stop it.
		if (currentSpeed <= 0.01f && newSpeed >= 0.01f)
		{
			m_MovingSoundID = WwiseManager.Play(SoundID.rotating_platform_start);
		}
		else if (currentSpeed >= 0.01f && newSpeed <= 0.01f)
		{
			WwiseManager.Play(SoundID.rotating_platform_stop);
		}

		m_RotationSpeed = i_MaxSpeed;
		m_Acceleration = i_Acceleration;

		// A non-positive acceleration makes the speed change at once.
		if (i_Acceleration <= 0f)
		{
			m_CurrentRotationSpeed = i_MaxSpeed;
		}
	}

	#endregion
}
