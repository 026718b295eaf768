/*
 * Base for equipable items that fall off and are sent back into play. Awake caches the colliders,
 * rigidbody, animator and projector, plus the local pose under the original parent. ResetAll snaps
 * the item back to that pose. ReturnInGame instead launches it on an arc toward a point near the
 * play area, keeping its colliders off until it rises above surface height. Update resets the item
 * when it drops below the water level and kicks it upward when it sits still with no ground below.
 * Subclasses react to player contact through OnPlayerCollision, and listeners added with
 * RegisterOnReset run after either reset path.
 */
using System.Collections;

using UnityEngine;

public abstract class BaseEquipable : MonoBehaviour
{
    /// <summary>
    /// Scales the computed launch velocity down to 85%.
    /// </summary>
    private const float RETURN_MULTIPLIER = 0.85f;

    private const float RETURN_MIN_DISTANCE = 3f; // inner-circle radius for randomly placing Objects in the level when they fall off
    private const float RETURN_MAX_DISTANCE = 6f; // outer-circle radius for randomly placing Objects in the level when they fall off

    private const float STUCK_IN_ENVIRONMENT = 0.005f; // veocity threshold for detecting in which the gameObject is basically staying still
    private const float STUCK_ENVIRONMENT_TIME = 0.5f; // amount of time in seconds to wait to find out if we should start applying force to the gameObject, so it starts moving again

    private const float SURFACE_LEVEL = 1.5f; // total Y hight thrat the balloons take to reach the surface level of the water

    [Header("Base Equipable")]
    [SerializeField] private string m_InitialFX = string.Empty;

    /// <summary>
    /// Radius of the circle around the world origin. Items beyond it are sent back onto the
    /// circle's edge.
    /// </summary>
    [SerializeField] private float m_ReturnInGameRadius = 11f;
    /// <summary>
    /// Arc height passed to the trajectory calculation.
    /// </summary>
    [SerializeField] private float m_ReturnInGameHeight = 3f;

    [SerializeField] private Vector3 m_EquippedOffset = Vector3.zero;
    public Vector3 EquippedOffset { get { return m_EquippedOffset; } }

    protected abstract void OnPlayerCollision(Collider i_Collider);

    protected Transform m_InitialParent = null;
    /// <summary>
    /// Copied from a GravityModifier, if there is one, and multiplied into the return launch
    /// velocity.
    /// </summary>
    private float m_GravityScale = 1f;
    private float m_StuckEnvironmentTimer = 0f;

    private Collider[] m_Colliders = null;
    private Rigidbody m_Rigidbody = null;

    private Vector3 m_InitialPosition = Vector3.zero;
    private Quaternion m_InitialRotation = Quaternion.identity;

    private Animator m_Animator = null;

    private GameObject m_InitialFXGO = null;
    private Projector m_Projector = null;

    /// <summary>
    /// Kept so that a new return can cancel a pending collider re-enable.
    /// </summary>
    private Coroutine m_ReEnableColliderCoroutine = null;

    private System.Action m_OnReset = null;

    protected virtual void Awake()
    {
        m_Colliders = GetComponentsInChildren<Collider>();
        m_Rigidbody = GetComponent<Rigidbody>();
        m_Animator = GetComponent<Animator>();
        m_Projector = GetComponentInChildren<Projector>(true);

        // The pose is stored in local space, so ResetAll restores it relative to the initial
        // parent.
        m_InitialParent = transform.parent;
        m_InitialPosition = transform.localPosition;
        m_InitialRotation = transform.localRotation;

        EnableProjector(true);

        GravityModifier t_GM = GetComponent<GravityModifier>();
        if (t_GM != null)
        {
            m_GravityScale = t_GM.GravityScale;
        }
    }

    protected virtual void Start()
    {
        if (!string.IsNullOrEmpty(m_InitialFX))
        {
            m_InitialFXGO = Singleton<FXManager>.Instance.Spawn(m_InitialFX, transform);
        }
    }

    protected virtual void Update()
    {
        if (transform.position.y < LevelManager.WaterLevelPlayerOffset)
        {
            ResetAll();
        }

        Vector3 t_Velocity = m_Rigidbody.velocity;
        // A squared speed of 0.005 or less is about 0.07 units per second. The timer counts down
        // only while the item is this still, so a check runs every 0.5 s.
        if (t_Velocity.sqrMagnitude <= STUCK_IN_ENVIRONMENT)
        {
            m_StuckEnvironmentTimer -= Time.deltaTime;

            if (m_StuckEnvironmentTimer <= 0f)
            {
                m_StuckEnvironmentTimer = STUCK_ENVIRONMENT_TIME;

                if (Physics.Raycast(transform.position, Vector3.down, SURFACE_LEVEL, ProjectUtils.GROUND) == false)
                {
                    // With no ground within 1.5 below, the item gets an impulse of 5 in a random
                    // horizontal direction plus 15 upward. If both random components are 0, only
                    // the upward part remains.
                    t_Velocity = new Vector3(Random.Range(-5f, 5f), 0f, Random.Range(-5f, 5f));
                    Vector3 t_Force = t_Velocity.normalized * 5f;
                    t_Force.y = 15f;
                    m_Rigidbody.AddForceAtPosition(t_Force, transform.position, ForceMode.Impulse);
                }
            }
        }
    }

    private void OnTriggerEnter(Collider i_Collider)
    {
        // Contacts on layers 9 and 16 are forwarded to the subclass.
        if (i_Collider.gameObject.layer == 9 || i_Collider.gameObject.layer == 16)
        {
            OnPlayerCollision(i_Collider);
        }
    }

    public virtual void Enable(bool i_Enable, bool i_EnableColliders = true)
    {
        enabled = i_Enable;
        if (m_Rigidbody != null)
        {
            // A disabled item becomes kinematic, so physics stops moving it. The initial FX
            // follows the enabled state.
            m_Rigidbody.isKinematic = !i_Enable;
        }

        if (i_EnableColliders == true)
        {
            EnableColliders(i_Enable);
        }

        if (m_InitialFXGO != null)
        {
            m_InitialFXGO.SetActive(enabled);
        }
    }

    public virtual void ResetAll()
    {
        Enable(true);
        PlayAnimation();

        transform.SetParent(m_InitialParent);
        transform.localPosition = m_InitialPosition;
        transform.localRotation = m_InitialRotation;

        if (m_OnReset != null)
        {
            m_OnReset.Invoke();
        }
    }

    public void EnableColliders(bool i_Enable)
    {
        for (int i = 0; i < m_Colliders.Length; i++)
        {
            m_Colliders[i].enabled = i_Enable;
        }
    }

    public void EnableProjector(bool i_Enable)
    {
        if (m_Projector != null)
        {
            m_Projector.gameObject.SetActive(i_Enable);
        }
    }

    public virtual void ReturnInGame()
    {
        // Colliders stay off during the flight so that the item passes through obstacles. The
        // position axes are unfrozen so the launch velocity can move it.
        Enable(true, false);
        EnableColliders(false);
        PlayAnimation();

        transform.SetParent(m_InitialParent);
        m_Rigidbody.constraints &= ~(RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ);

        Vector3 t_FinalPosition = GetClosestReturnPosition();
        m_Rigidbody.velocity = ProjectileMath.CalculateTrajectoryVelocity(m_Rigidbody.transform.position, t_FinalPosition, m_ReturnInGameHeight) * m_GravityScale * RETURN_MULTIPLIER;

        if (m_ReEnableColliderCoroutine != null)
        {
            StopCoroutine(m_ReEnableColliderCoroutine);
        }

        m_ReEnableColliderCoroutine = StartCoroutine(ReEnableCollider());

        if (m_OnReset != null)
        {
            m_OnReset.Invoke();
        }
    }

    /// <summary>
    /// Waits 0.25 s, then until the item is above the surface height, before its colliders come
    /// back.
    /// </summary>
    private IEnumerator ReEnableCollider()
    {
        yield return new WaitForSeconds(0.25f);
        yield return new WaitUntil(() => transform.position.y > SURFACE_LEVEL);

        EnableColliders(true);

        m_ReEnableColliderCoroutine = null;
    }

    /// <summary>
    /// Works on the position flattened to y = 0. At (22,0,0) with a radius of 11, it returns
    /// (11,0,0).
    /// </summary>
    private Vector3 GetClosestReturnPosition()
    {
        Vector3 t_Pos = transform.position;
        t_Pos.y = 0f;

        if (t_Pos.magnitude >= m_ReturnInGameRadius)
        {
            return (t_Pos - Vector3.zero).normalized * m_ReturnInGameRadius;
        }
        else
        {
            // Inside the radius, it tries a random direction and probes for ground at a random
            // distance of 3 to 6. On a hit, it returns a point along that direction at a
            // separately drawn distance. Otherwise it heads toward the origin.
            Vector3 t_Dir = new Vector3(Random.Range(-1f, 1f), 0f, Random.Range(-1f, 1f)).normalized;
            // Falls back to the x axis when both random components are 0.
            if (t_Dir.sqrMagnitude <= 0f)
            {
                t_Dir = Vector3.right;
            }

            if (Physics.Raycast(t_Pos + t_Dir * (Random.Range(RETURN_MIN_DISTANCE, RETURN_MAX_DISTANCE)) + (Vector3.up * 0.5f), Vector3.down, 2f, ProjectUtils.GROUND))
            {
                return t_Pos + (t_Dir * (Random.Range(RETURN_MIN_DISTANCE, RETURN_MAX_DISTANCE)));
            }
            else
            {
                t_Dir = (Vector3.zero - t_Pos).normalized;
                return t_Pos + (t_Dir * (Random.Range(RETURN_MIN_DISTANCE, RETURN_MAX_DISTANCE)));
            }
        }
    }

    public virtual void PlayAnimation()
    {
        if (m_Animator != null)
        {
            m_Animator.enabled = true;
        }
    }

    /// <summary>
    /// Freezes the animator and keeps only the z Euler angle, zeroing the x and y tilt.
    /// </summary>
    public virtual void PauseAnimation()
    {
        if (m_Animator != null)
        {
            m_Animator.enabled = false;

            Quaternion t_Quaternion = transform.rotation;
            t_Quaternion.eulerAngles = new Vector3(0f, 0f, t_Quaternion.eulerAngles.z);
            transform.rotation = t_Quaternion;
        }
    }

    public void RegisterOnReset(System.Action i_OnReset)
    {
        // The delegate is multicast, so a callback registered twice runs twice per reset.
        m_OnReset += i_OnReset;
    }

    public void UnregisterOnReset(System.Action i_OnReset)
    {
        m_OnReset -= i_OnReset;
    }
}
