/*
 * Builds short-lived trigger boxes that carry push parameters for physics objects. Create makes a
 * parent object at the given pose and a child "Collider" object with the force-zone tag and layer,
 * a ForceZone component and a trigger box. The box is sized from Data and moved forward by half
 * its depth, so it starts at the parent's origin. Setup stores the data and direction and starts a
 * countdown that FixedUpdate uses to destroy the collider object. Callers record pushed instance
 * IDs through SetObjectPushedID and check them with CanPush. GetVelocityMode picks a
 * velocity-handling code from the zone's owner and charge.
 */
using JALVIBEX;
using JALVIBEX.CharacterSystem;
using JALVIBEX.UI;
using Cinemachine.Utility;
using DG.Tweening;
using Hub.Store.Helpers;
using Photon.Pun;
using System.Collections.Generic;
using UnityEngine;

public class ForceZone : MonoBehaviourPun
{
	public const float ZONE_HEIGHT = 2.75f;
	private const string ZONE_LAYER_NAME = "ForceZone";

	#region Data Structure

	/// <summary>
	/// Setup keeps a reference to the Data it is given and writes m_Direction into it, so zones
	/// built from one shared instance change each other's direction unless the copy constructor is
	/// used.
	/// </summary>
	[System.Serializable]
	public class Data
	{
		/// <summary>
		/// The parameter default of 0 overrides the 0.25 field initializer. So new Data() starts a
		/// timer of 0, and FixedUpdate never counts that down or destroys the zone.
		/// </summary>
		public Data(float i_Duration = 0f)
		{
			m_Duration = i_Duration;
		}

		/// <summary>
		/// Keeps the 0.25 duration and the -1 last player ID from the field initializers.
		/// </summary>
		public Data(float i_Force, float i_Width)
		{
			m_Force = i_Force;
			m_Width = i_Width;
		}

		public Data(Data i_Copy)
		{
			m_Force = i_Copy.m_Force;
			m_Delay = i_Copy.m_Delay;
			m_Duration = i_Copy.m_Duration;
			m_Width = i_Copy.m_Width;
			m_Distance = i_Copy.m_Distance;
			m_NormalizedThreshold = i_Copy.m_NormalizedThreshold;
			m_CanStun = i_Copy.m_CanStun;
			m_LockDirection = i_Copy.m_LockDirection;
			m_RelativeToTarget = i_Copy.m_RelativeToTarget;
			m_UseForwardOnly = i_Copy.m_UseForwardOnly;
			m_Direction = i_Copy.m_Direction;
			m_IsPlayerZone = i_Copy.m_IsPlayerZone;
			m_LastPlayerID = i_Copy.m_LastPlayerID;
		}

		[Header("Parameters")]
		public float m_Force;
		public float m_Delay;
		public float m_Duration = 0.25f;
		public float m_Width;
		public float m_Distance;
		[Tooltip("When it can spawn according to the Charge's normalized time")]
		public float m_NormalizedThreshold;
		public bool m_CanStun;

		[Tooltip("If true, the 'UseRelativePosition' from AddBlowForce won't work. Example: Whirlwind must have this set to true")]
		public bool m_LockDirection;

		[Tooltip("If true, the direction will depend of the target position when entering the zone")]
		public bool m_RelativeToTarget;
		public bool m_UseForwardOnly;
		public Vector3 m_Direction;

		[HideInInspector]
		public bool m_IsPlayerZone;
		[HideInInspector]
		public int m_LastPlayerID = -1;
	}

	#endregion

	private bool m_IsAspireZone;
	private List<int> m_ObjectPushed = new List<int>();

	/// <summary>
	/// Used only until Setup replaces it with the data's duration.
	/// </summary>
	private float m_DestroyTimer = 100f;
	private float m_NormalizedHit;
	private float m_InputTime;
	private float m_InputChargeNormalize;

	[Tooltip("If true, the force will be applied every frame the object is in the zone")]
	[SerializeField]
	private bool m_IsContinuous;
	public bool IsContinuous
	{
		get
		{
			return m_IsContinuous;
		}
		set
		{
			m_IsContinuous = value;
		}
	}

	public Data m_Data;

	/// <summary>
	/// The first matching case wins: target-relative, then the transform's forward, then the stored
	/// direction. For example, a target at (3,0,4) from a zone at the origin gives (0.6,0,0.8). The
	/// position used is the collider child's, which Create places half the box depth ahead of the
	/// parent.
	/// </summary>
	public virtual Vector3 GetRealDirection(Vector3 i_Target)
	{
		if (m_Data.m_RelativeToTarget)
		{
			return (i_Target - transform.position).normalized;
		}
		else if (m_Data.m_UseForwardOnly)
		{
			return transform.forward;
		}
		else
		{
			return m_Data.m_Direction;
		}
	}

	/// <summary>
	/// Reads the parent object that Create builds at the spawn point, not the collider's centre.
	/// </summary>
	public virtual Vector3 SourcePosition
	{
		get
		{
			return transform.parent.position;
		}
	}

	public float InputTime
	{
		get
		{
			return m_InputTime;
		}
	}

	public float InputChargeNormalize
	{
		get
		{
			return m_InputChargeNormalize;
		}
	}

	public float NormalizedHit
	{
		get
		{
			return m_NormalizedHit;
		}
	}

	public bool IsAspireZone
	{
		get
		{
			return m_IsAspireZone;
		}
	}

	public bool CanPush(int i_InstanceID)
	{
		return !(m_ObjectPushed.Contains(i_InstanceID));
	}

	public void SetObjectPushedID(int i_InstanceID)
	{
		if (!(m_ObjectPushed.Contains(i_InstanceID)))
		{
			m_ObjectPushed.Add(i_InstanceID);
		}
	}

	/// <summary>
	/// Counts down only while the timer is positive, then destroys this collider object once it
	/// reaches zero or below.
	/// </summary>
	protected virtual void FixedUpdate()
	{
		if (m_DestroyTimer > 0f)
		{
			m_DestroyTimer -= Time.fixedDeltaTime;

			if (m_DestroyTimer <= 0f)
			{
				Destroy(gameObject);
			}
		}
	}

	public void Setup(Data i_Data, Vector3 i_Direction)
	{
		m_Data = i_Data;
		m_Data.m_Direction = i_Direction;
		m_DestroyTimer = i_Data.m_Duration;
	}

	public void SetInputTime(float i_InputTime)
	{
		m_InputTime = i_InputTime;
	}

	public void SetInputChargeNormalize(float i_InputChargeNormalize)
	{
		m_InputChargeNormalize = i_InputChargeNormalize;
	}

	public void SetNormalizedHit(float i_NormalizedHit)
	{
		m_NormalizedHit = i_NormalizedHit;
	}

	/// <summary>
	/// Returns 0 unless the zone belongs to a player, is not an aspiration zone, and the given
	/// player is not the zone's last player. For example, velocity (1,0,0) against force (-1,0,0)
	/// has a dot product of -1. With a charge of 0.8 this gives 2, and with 0.5 it gives 1. A zero
	/// velocity normalizes to zero, so the dot product is 0 and the result is 1.
	/// </summary>
	public static byte GetVelocityMode(int i_PlayerID, ForceZone i_ForceZone, Vector3 i_RigidbodyVel, Vector3 i_Force, string i_Tag = null)
	{
		byte mode = 0;

		if (i_ForceZone.m_Data.m_IsPlayerZone && !(i_ForceZone.IsAspireZone) && i_ForceZone.m_Data.m_LastPlayerID != i_PlayerID)
		{
			if (Vector3.Dot(i_RigidbodyVel.normalized, i_Force.normalized) < 0f && i_ForceZone.InputChargeNormalize > 0.6f)
			{
				// The player used a charged shot in the opposite direction so we fully stop him before applying the new force 
				mode = 2;
			}
			else
			{
				// The player isn't in the opposite direction, so we simply add the force
				mode = 1;
			}
		}

		return mode;
	}

	public static void SetVelocityByMode(byte i_Mode, Rigidbody i_Rigidbody)
	{
	}

	/// <summary>
	/// Returns the parent transform. With i_ForceZ the depth is 1 whatever the distance is. Width 2
	/// and distance 4 give a box of (2, 2.75, 4) at local z 2, spanning 0 to 4 ahead of the parent.
	/// </summary>
	public static Transform Create(Data i_Data, Vector3 i_Position, Quaternion i_Rotation, Vector3 i_Direction, string i_ZoneName = "Zone", bool i_ForceZ = false, params Collider[] i_CollidersToIgnore)
	{
		GameObject parentObj = new GameObject(i_ZoneName);
		parentObj.transform.rotation = i_Rotation;
		parentObj.transform.position = i_Position;

		// Create Zone GameObject
		GameObject newZone = new GameObject("Collider");
		newZone.tag = ZONE_LAYER_NAME;
		newZone.layer = LayerMask.NameToLayer(ZONE_LAYER_NAME);
		newZone.transform.SetParent(parentObj.transform);
		newZone.transform.localRotation = Quaternion.identity;

		// Add Setup
		ForceZone zoneScript = newZone.AddComponent<ForceZone>();
		zoneScript.Setup(i_Data, i_Direction);
		// The aspiration flag comes only from an exact match on the zone name.
		zoneScript.m_IsAspireZone = i_ZoneName.Equals("AspirationZone");

		// Add Collider
		BoxCollider boxCollider = newZone.AddComponent<BoxCollider>();
		boxCollider.isTrigger = true;
		boxCollider.size = new Vector3(i_Data.m_Width, ZONE_HEIGHT, (i_ForceZ) ? 1f : i_Data.m_Distance);

		// Position Zone
		float boxDistance = boxCollider.size.z * 0.5f;
		newZone.transform.localPosition = Vector3.forward * boxDistance;

		// Ignore Player Collider
		if (i_CollidersToIgnore != null)
		{
			for (int i = 0; i < i_CollidersToIgnore.Length; i++)
			{
				Physics.IgnoreCollision(i_CollidersToIgnore[i], boxCollider);
			}
		}

		return parentObj.transform;
	}
}
