/*
 * Extends the blow behaviour for objects that players push and pick up. It caps the force
 * multiplier at start and can raise or replace the push direction. Player pushes add a random spin
 * with a cooldown, and fast hits on a player credit a stun to the last pusher. Online, player
 * pushes are forwarded through OnlineDispatcher and stuck or unstuck requests go to it from the
 * owner. It can skip one push from a chosen player within a second, ignore a player's colliders
 * for a few physics steps after being re-enabled, and destroy itself after falling into water.
 */
using System.Collections;

using UnityEngine;
using JALVIBEX;
using JALVIBEX.Attributes;
using Photon.Pun;


public class AddBlowForceInteractable : AddBlowForce, IStuckable
{
    public static float STUCK_POS_SPEED = 17.5f;
    public static float STUCK_ROT_SPEED = 500f;

    public static float UNSTUCK_POS_SPEED = 15f;
    public static float UNSTUCK_ROT_SPEED = 500f;
    public static float UNSTUCK_MAX_DIST = 1f;
    public static float MIN_VEL_TO_MOVE = 2f;

    public static float TELEPORT_SQR_MAG = 5f;
    public static float MIN_VEL_THRESHOLD = 2f;

    /// <summary>
    /// Torque magnitude, further scaled by m_TorqueModifier.
    /// </summary>
    private const float TORQUE_FORCE = 50f;

    /// <summary>
    /// Cooldown in seconds between random torques; counted down in Update.
    /// </summary>
    private const float ADD_TORQUE_TIME = 0.25f;
    /// <summary>
    /// Upper bound applied to m_ForceMultiplier in Awake only; SetResistance can raise it again
    /// later.
    /// </summary>
    private const float MAX_FORCE_MULTI = 0.825f;

    /// <summary>
    /// Minimum speed for a hit on a player to stun.
    /// </summary>
    private const float MINIMUM_STUN_VEL = 15f;

    private const string IMPACT = "fxImpact";
    private const string IMPACT_STUN = "fxImpact_Stun";

    /// <summary>
    /// Added to the push direction's y only when positive.
    /// </summary>
    [SerializeField]
    private float m_AddedElevation = 0f;

    [SerializeField]
    private bool m_AutoDestroyMinY = true;
    [SerializeField]
    private float m_TorqueModifier = 1f;

    protected Collider m_Collider = null;


    private bool m_OverrideDirection = false;

    /// <summary>
    /// Set by DisablePlayerCollision; the next OnEnable starts the coroutine that restores the
    /// collisions.
    /// </summary>
    private bool m_DisableColOnEnable = false;

    private bool m_UpdateStream = false;

    private float m_AddTorqueTimer = 0f;

    private Vector3 m_OverridenDirection = Vector3.zero;

    private Collider m_PlayerCollider = null;
    private Collider m_PlayerBlowerCollider = null;

    /// <summary>
    /// -1 means no player is ignored; otherwise the next push from this player's non-aspire zone is
    /// dropped.
    /// </summary>
    private int m_PlayerIDToIgnore = -1;

    /// <summary>
    /// Seconds left before the ignore expires, reset to 1 by IgnorePlayer.
    /// </summary>
    private float m_PlayerToIgnoreTimer = 1f;

    private PhotonCustomView m_PhotonCustomView = null;
    
    public virtual bool IsPickable
    {
        get { return true; }
    }

    protected virtual bool CanStun
    {
        get { return tag != ProjectUtils.BALL_TAG; }
    }

    public bool IsDirectionOverride
    {
        get { return m_OverrideDirection; }
    }

    public float AddedElevation
    {
        get { return m_AddedElevation; }
    }

    private bool CanAddTorque
    {
        get
        {
            return m_AddTorqueTimer <= 0f;
        }
    }


    /// <summary>
    /// The base runs first so the rigidbody and dispatcher exist; a serialized multiplier of 1
    /// becomes 0.825.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        if (OnlineManager.IsConnected)
        {
            m_PhotonCustomView = GetComponent<PhotonCustomView>();
        }

        if (m_ForceMultiplier > MAX_FORCE_MULTI)
        {
            m_ForceMultiplier = MAX_FORCE_MULTI;
        }
    }

    /// <summary>
    /// Environment-aware Wwise objects are added only in the three listed game modes.
    /// </summary>
    protected virtual void Start()
    {
        if (GameModeManager.CurrentGameMode == GameMode.PerfectStorm ||
            GameModeManager.CurrentGameMode == GameMode.Dodgeball ||
            GameModeManager.CurrentGameMode == GameMode.SnowBallFight)
        {
            AkGameObj tempGameObj = gameObject.AddComponent<AkGameObj>();

            if (tempGameObj != null)
            {
                tempGameObj.isEnvironmentAware = true;
                tempGameObj.SetupEnvironment();
            }
        }
    }


    /// <summary>
    /// An override returns only the normalized override vector, ignoring the zone. With elevation
    /// 0.5, a zone direction (1,0,0) becomes (1,0.5,0), about (0.894,0.447,0) after normalizing;
    /// the clamp keeps y at least 0.1, so -0.7 becomes 0.1.
    /// </summary>
    protected override Vector3 GetDirection(ForceZone i_ForceZone)
    {
        if (m_OverrideDirection)
        {
            return m_OverridenDirection.normalized;
        }

        Vector3 direction = i_ForceZone.GetRealDirection(transform.position);

        if (m_AddedElevation > 0f)
        {
            direction.y += m_AddedElevation;
            direction.y = Mathf.Clamp(direction.y, 0.1f, direction.y);
        }

        return direction.normalized;
    }

    private void OnEnable()
    {
        if (m_DisableColOnEnable)
        {
            StartCoroutine(EnableCollisionWithPlayer());
        }
    }

    /// <summary>
    /// Counts down the torque cooldown and the ignored-player window; the ID clears when the window
    /// runs out even if no push arrived.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        if (!CanAddTorque)
        {
            m_AddTorqueTimer -= Time.deltaTime;
        }

        if (m_PlayerIDToIgnore != -1)
        {
            m_PlayerToIgnoreTimer -= Time.deltaTime;

            if (m_PlayerToIgnoreTimer <= 0f)
            {
                m_PlayerIDToIgnore = -1;
            }
        }
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
    }

    /// <summary>
    /// The base bounce sound runs on every client, but stun handling only runs on the owner online.
    /// It needs a player hit while a pusher is recorded, and it uses RigidbodyHelper's previous
    /// velocity when present instead of the relative velocity. Objects that cannot stun only spawn
    /// the plain impact effect.
    /// </summary>
    protected override void OnCollisionEnter(Collision i_Collision)
    {
        base.OnCollisionEnter(i_Collision);

        if (OnlineManager.IsConnected)
        {
            if (!m_OnlineDispatcher.IsMine)
            {
                return;
            }
        }

        if (i_Collision.gameObject.tag == ProjectUtils.PLAYER_TAG &&
            LastPlayerID != -1)
        {
            RigidbodyHelper helper = GetComponent<RigidbodyHelper>();

            float vel = helper != null ? helper.PreviousVelocity.magnitude : i_Collision.relativeVelocity.magnitude;
            
            if (vel >= MINIMUM_STUN_VEL)
            {
                if (CanStun)
                {
                    WwiseManager.Play(SoundID.object_impact, null);

                    Singleton<FXManager>.Instance.Spawn(IMPACT_STUN,
                        i_Collision.contacts[0].point, default(Quaternion));

                    i_Collision.gameObject.GetComponent<Stun>().
                        OnStunStart(LastPlayerID, i_Collision.contacts[0].normal,
                        true, false);
                }
                else
                {
                    Singleton<FXManager>.Instance.Spawn(IMPACT,
                        i_Collision.contacts[0].point, default(Quaternion));
                }
            }
        }
    }

    /// <summary>
    /// A push from the ignored player is dropped once and clears the ignore. After the base push,
    /// player zones send the position, force and velocity mode online, and spin the object when the
    /// cooldown allows. Online, the owner applies aspire player zones as acceleration here, because
    /// the base skips physics when connected.
    /// </summary>
    protected override void OnForceZoneStay(ForceZone i_ForceZone)
    {
        if (m_PlayerIDToIgnore != -1)
        {
            if (!i_ForceZone.IsAspireZone && i_ForceZone.m_Data.m_LastPlayerID == m_PlayerIDToIgnore)
            {
                m_PlayerIDToIgnore = -1;

                return;
            }
        }

        base.OnForceZoneStay(i_ForceZone);

        if (i_ForceZone.m_Data.m_IsPlayerZone)
        {
            if (!i_ForceZone.IsAspireZone)
            {
                if (OnlineManager.IsConnected)
                {
                    Vector3 force = GetForce(i_ForceZone);

                    byte velMode = ForceZone.GetVelocityMode(-1, i_ForceZone, m_Rigidbody.velocity,
                        force);

                    m_OnlineDispatcher.NetUpdateObject(i_ForceZone.m_Data.m_LastPlayerID, transform.position,
                        force, false, velMode);
                }

                if (CanAddTorque)
                {
                    // A random axis inside a cube, normalized, so only the direction is random and
                    // the strength is fixed.
                    Vector3 torqueDir = new Vector3(
                        Random.Range(-0.5f, 0.5f),
                        Random.Range(-0.5f, 0.5f),
                        Random.Range(-0.5f, 0.5f)).normalized;

                    m_Rigidbody.AddTorque(torqueDir * TORQUE_FORCE * m_TorqueModifier, ForceMode.Acceleration);

                    m_AddTorqueTimer = ADD_TORQUE_TIME;
                }
            }
            else if (OnlineManager.IsConnected)
            {
                if (photonView.IsMine)
                {
                    m_Rigidbody.AddForce(GetForce(i_ForceZone), ForceMode.Acceleration);
                }
            }
        }
    }

    /// <summary>
    /// Offline, or on the owning client online, the object is destroyed one second after the splash
    /// when auto-destroy is set.
    /// </summary>
    protected override void OnWaterLevelReached()
    {
        base.OnWaterLevelReached();

        if (m_AutoDestroyMinY)
        {
            // Only for the online purpose
            // If this wasn't online, I'd want to this object to go anyway when below minY
            if (!OnlineManager.IsConnected || m_OnlineDispatcher.IsMine)
            {
                Spawner.Destroy(this.gameObject, 1f);
            }
        }
    }

    /// <summary>
    /// Calling it with false clears the flag; the stored vector is then ignored by GetDirection.
    /// </summary>
    public void OverrideDirection(bool i_Override, Vector3 i_OverridenDirection = default(Vector3))
    {
        m_OverrideDirection = i_Override;
        m_OverridenDirection = i_OverridenDirection;
    }

    public void SetAddedElevation(float i_Value)
    {
        m_AddedElevation = i_Value;
    }

    /// <summary>
    /// Does nothing offline; online it forwards only from the local player's call and when the
    /// dispatcher allows it.
    /// </summary>
    public virtual void Stuck(int i_PlayerID, bool i_IsMine)
    {
        if (OnlineManager.IsConnected)
        {
            if (i_IsMine && m_OnlineDispatcher.CanStuck)
            {
                m_OnlineDispatcher.Stuck();
            }
        }
    }

    public virtual void Unstuck(int i_PlayerID, bool i_IsMine)
    {
        if (OnlineManager.IsConnected)
        {
            if (i_IsMine)
            {
                m_OnlineDispatcher.Unstuck();
            }
        }
    }

    /// <summary>
    /// A fresh call restarts the one-second window.
    /// </summary>
    public void IgnorePlayer(int i_PlayerID)
    {
        m_PlayerIDToIgnore = i_PlayerID;

        m_PlayerToIgnoreTimer = 1f;
    }

    /// <summary>
    /// Needs a Collider on this object; both player colliders are then ignored until the coroutine
    /// runs on the next enable.
    /// </summary>
    public void DisablePlayerCollision(Collider i_PlayerCollider, Collider i_PlayerBlowerCollider)
    {
        m_Collider = GetComponent<Collider>();

        if (m_Collider != null)
        {
            m_PlayerCollider = i_PlayerCollider;
            m_PlayerBlowerCollider = i_PlayerBlowerCollider;

            m_DisableColOnEnable = true;

            Physics.IgnoreCollision(m_Collider, m_PlayerCollider, true);
            Physics.IgnoreCollision(m_Collider, m_PlayerBlowerCollider, true);
        }
    }

    /// <summary>
    /// Waits four physics steps after enabling before collisions with the player and its blower
    /// resume.
    /// </summary>
    private IEnumerator EnableCollisionWithPlayer()
    {
        for (int i = 0; i < 4; i++)
        {
            yield return ProjectUtils.WaitFixedUpdate;
        }

        Physics.IgnoreCollision(m_Collider, m_PlayerCollider, false);
        Physics.IgnoreCollision(m_Collider, m_PlayerBlowerCollider, false);

        m_DisableColOnEnable = false;
    }
}
