/*
 * A networked ball that keeps a per-team history of which players last touched it and runs a
 * delayed, hidden respawn. Touch events come from the AddBlowForce and PlayerTag callbacks wired
 * in Awake, and all of them pass through RegisterTouchInfo. Reposition freezes and hides the ball.
 * The SpawnWithFX coroutine then plays the spawn FX, runs a one-shot callback and later restores
 * physics and visibility. Subclasses change the FX name and the delays through the virtual
 * properties.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;
using System;
using DG.Tweening;
using JALVIBEX;

public class GenericBall : MonoBehaviourPunCallbacks, IPunObservable
{
	/// <summary>
	/// One touch record. The two-argument constructor marks it as ForceZone, so the -1 placeholders
	/// made by ResetTouchInfos carry that type.
	/// </summary>
	public struct TouchInfo
	{
		public int m_PlayerID;
		public float m_Time;
		public TouchType m_TouchType;

		public TouchInfo(int i_PlayerID, float i_Time)
		{
			m_PlayerID = i_PlayerID;
			m_Time = i_Time;
			m_TouchType = TouchType.ForceZone;
		}

		public TouchInfo(int i_PlayerID, float i_Time, TouchType i_TouchType)
		{
			m_PlayerID = i_PlayerID;
			m_Time = i_Time;
			m_TouchType = i_TouchType;
		}
	}

	public enum TouchType
	{
		PlayerCollision = 0,
		InteractableCollision = 1,
		ForceZone = 2,
		Hit = PlayerCollision
	};

	public TouchInfo LatestTouch
	{
		get
		{
			return m_LatestTouch;
		}
	}

	/// <summary>
	/// Any team other than Red, including the NONE default, reads the Blue history. Its head is the
	/// most recent toucher, or a placeholder with player -1.
	/// </summary>
	public TouchInfo GetLastTouch(TeamID i_TeamID = TeamID.NONE)
	{
		if (i_TeamID == TeamID.Red)
			return m_RedTouchInfos[0];
		else
			return m_BlueTouchInfos[0];
	}

	/// <summary>
	/// Anything but Blue returns the Red list. The list itself is returned, so a caller's changes
	/// alter this ball's history.
	/// </summary>
	public List<TouchInfo> GetTouchInfos(TeamID i_TeamID)
	{
		if (i_TeamID == TeamID.Blue)
			return m_BlueTouchInfos;
		else
			return m_RedTouchInfos;
	}

	protected const float SPAWN_FX_DELAY = 3f;

	protected Collider m_Collider;
	protected Renderer m_Renderer;
	protected Rigidbody m_Rigidbody;
	private List<TouchInfo> m_BlueTouchInfos = new List<TouchInfo>();
	private List<TouchInfo> m_RedTouchInfos = new List<TouchInfo>();
	private TouchInfo m_LatestTouch;

	/// <summary>
	/// Each history keeps exactly this length, because RegisterTouchInfo removes one entry for
	/// every entry it inserts.
	/// </summary>
	private const int MAX_ID_REGISTERED = 5;

	private float m_FreezeTimer = 0f;
	private float m_FreezeBlinkTimer = 0f;

	[SerializeField]
	private Vector3[] m_Vertices;
	[SerializeField]
	private Vector3[] m_CurrentVertices;

	public bool IsReachable
	{
		get
		{
			// False from Reposition until SpawnWithFX restores physics.
			return !m_Rigidbody.isKinematic;
		}
	}

	public Vector3[] Vertices
	{
		get
		{
			if (m_Renderer != null)
			{
				// Transforms the serialized local vertices to world space into the reused
				// m_CurrentVertices buffer, which must be at least as long. With no renderer, the
				// buffer is returned unchanged.
				for (int i = 0; i < m_Vertices.Length; i++)
				{
					m_CurrentVertices[i] = m_Renderer.transform.TransformPoint(m_Vertices[i]);
				}
			}
			return m_CurrentVertices;
		}
	}

	public Collider GetCollider
	{
		get
		{
			return m_Collider;
		}
	}

	public float Size
	{
		get
		{
			return m_Collider.bounds.size.x;
		}
	}

	protected virtual float SpawnFXDelay
	{
		get
		{
			return SPAWN_FX_DELAY;
		}
	}

	protected virtual string SpawnFX
	{
		get
		{
			return "fxSoccer_BallSpawn_Normal_Lava";
		}
	}

	protected virtual float SpawnDelay
	{
		get
		{
			return 1f;
		}
	}

	private System.Action m_OnSpawn;

	/// <summary>
	/// Seeds both histories with placeholder entries. RegisterTouchInfo reads index 0, so it relies
	/// on this having run first.
	/// </summary>
	protected virtual void Awake()
	{
		// Get Components
		m_Rigidbody = GetComponent<Rigidbody>();
		m_Collider = GetComponentInChildren<Collider>();
		m_Renderer = GetComponentInChildren<Renderer>();

		// Register Blow
		AddBlowForce addBlowForce = GetComponent<AddBlowForce>();
		if (addBlowForce != null)
		{
			addBlowForce.RegisterOnBlowUpdate(OnBlowUpdate);
		}

		// Register Player Collision
		PlayerTag playerTag = GetComponent<PlayerTag>();
		if (playerTag != null)
		{
			playerTag.m_OnPlayerTagged += OnPlayerCollision;
			playerTag.m_OnInteractableTagged += OnInteractableCollision;
		}

		// Reset Infos
		ResetTouchInfos();
	}

	public void Reposition(Vector3 i_Position, bool i_AddDelay = true, System.Action i_OnSpawn = null, bool i_IntroBall = false)
	{
		m_Rigidbody.velocity = Vector3.zero;
		m_Rigidbody.angularVelocity = Vector3.zero;

		Vector3 spawnPos = i_Position;
		transform.position = spawnPos;

		m_OnSpawn = i_OnSpawn;

		// Deactivate
		m_Rigidbody.collisionDetectionMode = CollisionDetectionMode.Discrete;
		m_Rigidbody.isKinematic = true;
		m_Renderer.enabled = false;
		m_Collider.enabled = false;

		// With the defaults, the ball stays hidden for SpawnDelay plus SpawnFXDelay, 1 + 3 = 4
		// seconds, or 3 seconds when i_AddDelay is false.
		StartCoroutine(SpawnWithFX(i_Position, i_AddDelay, i_IntroBall));
	}

	protected virtual IEnumerator SpawnWithFX(Vector3 i_SpawnPos, bool i_AddDelay, bool i_IsIntroBall = false)
	{
		if (i_AddDelay)
		{
			yield return new WaitForSeconds(SpawnDelay);
		}

		Spawn(i_SpawnPos, i_IsIntroBall);

		yield return new WaitForSeconds(SpawnFXDelay);

		// Reactivate
		m_Rigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
		m_Rigidbody.isKinematic = false;
		m_Renderer.enabled = true;
		m_Collider.enabled = true;
	}

	protected virtual GameObject Spawn(Vector3 i_SpawnPos, bool i_IsIntroBall = false)
	{
		Vector3 fxPos = i_SpawnPos;
		// The FX is placed at ground level, below the spawn point.
		fxPos.y = 0f;

		GameObject fx = (string.IsNullOrEmpty(SpawnFX)) ? null : Singleton<FXManager>.Instance.Spawn(SpawnFX, fxPos);

		if (m_OnSpawn != null)
		{
			m_OnSpawn();
			// Cleared after the call so the callback runs at most once per Reposition.
			m_OnSpawn = null;
		}

		return fx;
	}

	protected virtual void OnPlayerCollision(int i_LastPlayerID, bool i_IsPlayer, bool i_IsForceZone)
	{
		RegisterTouchInfo(i_LastPlayerID, (i_IsForceZone) ? TouchType.ForceZone : TouchType.PlayerCollision);
	}

	protected virtual void OnInteractableCollision(int i_LastPlayerID)
	{
		RegisterTouchInfo(i_LastPlayerID, TouchType.InteractableCollision);
	}

	protected virtual void OnBlowUpdate(int i_PlayerID, Vector3 i_Force, bool i_IsAspireZone, bool i_IsPlayerZone)
	{
		if (!i_IsAspireZone)
			RegisterTouchInfo(i_PlayerID, TouchType.ForceZone);
	}

	public void ResetTouchInfos()
	{
		m_BlueTouchInfos.Clear();
		m_RedTouchInfos.Clear();

		for (int i = 0; i < MAX_ID_REGISTERED; i++)
		{
			m_BlueTouchInfos.Add(new TouchInfo(-1, -1f));
			m_RedTouchInfos.Add(new TouchInfo(-1, -1f));
		}

		m_LatestTouch = new TouchInfo(-1, -1f);
	}

	protected virtual void RegisterTouchInfo(int i_PlayerID, TouchType i_TouchType)
	{
		if (i_PlayerID == -1)
			return;

		// Updated for every valid player, regardless of team.
		m_LatestTouch = new TouchInfo(i_PlayerID, Time.timeSinceLevelLoad, i_TouchType);

		TeamID team = TeamID.NONE;
		if (Singleton<GameModeManager>.Instance.IsTeamMode)
		{
			team = TeamLevelManager.Instance.GetTeamID(i_PlayerID);
		}
		else
		{
			// Outside team mode, every touch goes into the Blue history.
			team = TeamID.Blue;
		}

		if (team == TeamID.Blue)
		{
			// A new toucher is pushed to the front and the oldest entry is dropped. The same
			// player touching again only refreshes the head's time and type. Example: [A, B, -1,
			// -1, -1] becomes [B, A, B, -1, -1] when B touches, so a player can repeat but never
			// twice in a row.
			if (m_BlueTouchInfos[0].m_PlayerID != i_PlayerID)
			{
				m_BlueTouchInfos.Insert(0, new TouchInfo(i_PlayerID, Time.timeSinceLevelLoad, i_TouchType));
				m_BlueTouchInfos.RemoveAt(m_BlueTouchInfos.Count - 1);
			}
			else
			{
				m_BlueTouchInfos[0] = new TouchInfo(i_PlayerID, Time.timeSinceLevelLoad, i_TouchType);
			}
		}
		else
		{
			if (m_RedTouchInfos[0].m_PlayerID != i_PlayerID)
			{
				m_RedTouchInfos.Insert(0, new TouchInfo(i_PlayerID, Time.timeSinceLevelLoad, i_TouchType));
				m_RedTouchInfos.RemoveAt(m_RedTouchInfos.Count - 1);
			}
			else
			{
				m_RedTouchInfos[0] = new TouchInfo(i_PlayerID, Time.timeSinceLevelLoad, i_TouchType);
			}
		}
	}

	public virtual void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
	}
}
