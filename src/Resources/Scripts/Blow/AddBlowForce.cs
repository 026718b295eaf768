/*
 * Pushes a rigidbody object with force zones, remembers which player last pushed it, caps its
 * speed, plays hit and bounce sounds and detects when it drops through the water level. Trigger
 * enter and stay filter each zone by layer, kinematic state, tag list and locked player, then
 * compute a force from the overridable GetDirection and GetForceMultiplier hooks. Offline the
 * force is applied inside OnForceZoneStay; online only the owning client applies it, and
 * OnForceZoneStay then just reports it through the blow-update callback. Update clears the last
 * pusher once the body nearly stops and runs CheckSplash, which compares this frame's height with
 * the previous one.
 */
using UnityEngine;

using AK.Wwise;
using JALVIBEX;
using JALVIBEX.Attributes;
using Photon.Pun;


public class AddBlowForce : MonoBehaviourPun
{
    /// <summary>
    /// Compared against the squared speed, so the object counts as stopped below about 0.22 units
    /// per second.
    /// </summary>
    private const float SLEEP_THRESHOLD = 0.05f;

    private const float DOT_PRECISION = 0.97f;

    /// <summary>
    /// Compared against the squared relative velocity, which means a speed of about 3.16.
    /// </summary>
    private const float MIN_VEL_BOUNCE = 10f;

    private const string REMOTE_WATER_SPLASH = "OnWaterLevelReached";

    /// <summary>
    /// Returned as the whole multiplier for aspire zones when m_OverrideAspireForce is set, so the
    /// resistance divisor does not apply to it.
    /// </summary>
    [SerializeField]
    [ShowIf("m_OverrideAspireForce")]
    protected float m_AspireMultiplier = 1f;

    /// <summary>
    /// Divided by m_ResistanceMultiplier in GetForceMultiplier; SetResistance overwrites this
    /// serialized value at runtime.
    /// </summary>
    [SerializeField]
    protected float m_ForceMultiplier = 1f;

    /// <summary>
    /// The name of SoundID.COUNT in either sound field means "no sound"; both collision and trigger
    /// code compare against it before playing.
    /// </summary>
    [Header("Sounds")]

    [SerializeField]
    [Enum(typeof(SoundID), true)]
    protected string m_HitSound = SoundID.COUNT.ToString();

    [SerializeField]
    [Enum(typeof(SoundID), true)]
    protected string m_BounceSound = SoundID.COUNT.ToString();

    /// <summary>
    /// If left empty, Awake looks in children first and then in parents; later code assumes a body
    /// was found.
    /// </summary>
    [SerializeField]
    protected Rigidbody m_Rigidbody = null;

    [SerializeField]
    protected bool m_OverrideAspireForce = false;

    [Tooltip("If true, it will push the object according to the force zone's source position")]
    [SerializeField]
    protected bool m_UseRelativePosition;

    
    /// <summary>
    /// -1 disables the lock; any other value lets only zones whose last player matches this ID push
    /// the object.
    /// </summary>
    private int m_LockPlayerID = -1;

    /// <summary>
    /// Divisor on the normal force multiplier; 1 leaves it unchanged.
    /// </summary>
    private float m_ResistanceMultiplier = 1f;

    /// <summary>
    /// Height from the previous frame; a splash needs this above the water level and the current
    /// height at or below it.
    /// </summary>
    protected float m_LastY = 0f;

    protected OnlineDispatcher m_OnlineDispatcher = null;

    /// <summary>
    /// Relative velocity of the last collision that played the bounce sound, used to drop
    /// near-identical repeats.
    /// </summary>
    private Vector3 m_PreviousBounceVel;

    private System.Action m_OnObjectStopped;

    /// <summary>
    /// Receives the last player ID, the computed force, whether the zone is an aspire zone and
    /// whether it is a player zone.
    /// </summary>
    private System.Action<int, Vector3, bool, bool> m_OnBlowUpdate;


    /// <summary>
    /// True offline or when this client owns the PhotonView.
    /// </summary>
    public bool IsMine
    {
        get { return !OnlineManager.IsConnected || base.photonView.IsMine; }
    }

    /// <summary>
    /// Set only by non-aspire player zones and reset to -1 in Update once the object nearly stops;
    /// -1 means no current pusher.
    /// </summary>
    public int LastPlayerID
    {
        get;
        private set;
    }
    /// <summary>
    /// Speed cap enforced in FixedUpdate.
    /// </summary>
    protected virtual float MaxVelSpeed
    {
        get { return 30f; }
    }


    /// <summary>
    /// 0, 1 and 2 pick the small, normal and big splash effect in OnWaterLevelReached; it is also
    /// sent with the remote splash.
    /// </summary>
    protected virtual byte SplashType
    {
        get { return 1; }
    }

    protected virtual SoundID SplashSound
    {
        get { return SoundID.splash_objects; }
    }


    /// <summary>
    /// With the override off, m_ForceMultiplier 1 and a resistance multiplier of 2, the result is
    /// 0.5.
    /// </summary>
    protected virtual float GetForceMultiplier(ForceZone i_ForceZone)
    {
        if (m_OverrideAspireForce && i_ForceZone.IsAspireZone)
        {
            return m_AspireMultiplier;
        }

        return m_ForceMultiplier / m_ResistanceMultiplier;
    }

    /// <summary>
    /// RigidbodyHelper is added to every instance; the dispatcher only exists when connected, so
    /// m_OnlineDispatcher stays null offline.
    /// </summary>
    protected virtual void Awake()
    {
        LastPlayerID = -1;

        gameObject.AddComponent<RigidbodyHelper>();

        if (m_Rigidbody == null)
        {
            m_Rigidbody = GetComponentInChildren<Rigidbody>();

            if (m_Rigidbody == null)
            {
                m_Rigidbody = GetComponentInParent<Rigidbody>();
            }
        }

        if (OnlineManager.IsConnected)
        {
            m_OnlineDispatcher = gameObject.AddComponent<OnlineDispatcher>();
        }
    }

    /// <summary>
    /// While the body is kinematic the last pusher is kept whatever its velocity.
    /// </summary>
    protected virtual void Update()
    {
        if (LastPlayerID != -1 && !m_Rigidbody.isKinematic)
        {
            // LastPlayerID goes back to -1 here, so the stopped callback fires once per push, not
            // every still frame.
            if (m_Rigidbody.velocity.sqrMagnitude <= SLEEP_THRESHOLD)
            {
                LastPlayerID = -1;

                if (m_OnObjectStopped != null)
                {
                    m_OnObjectStopped();
                }
            }
        }

        CheckSplash();
    }

    /// <summary>
    /// A velocity of 40 with a cap of 30 is rescaled to 30 in the same direction; sleeping bodies
    /// are skipped.
    /// </summary>
    protected virtual void FixedUpdate()
    {
        if (!m_Rigidbody.IsSleeping())
        {
            if (m_Rigidbody.velocity.magnitude > MaxVelSpeed)
            {
                m_Rigidbody.velocity = m_Rigidbody.velocity.normalized * MaxVelSpeed;
            }
        }
    }


    /// <summary>
    /// Resistance 0.5 gives a multiplier of 1.5, and 1 gives 1.
    /// </summary>
    public void SetResistance(float i_Resistance)
    {
        m_ForceMultiplier = 2f - i_Resistance;
    }

    /// <summary>
    /// Only affects the non-override path of GetForceMultiplier.
    /// </summary>
    public void SetResistanceMultiplier(float i_Multiplier)
    {
        m_ResistanceMultiplier = i_Multiplier;
    }

    /// <summary>
    /// Pass -1 to remove the lock.
    /// </summary>
    public void LockPlayerID(int i_PlayerID)
    {
        m_LockPlayerID = i_PlayerID;
    }
    

    /// <summary>
    /// A bounce sound needs an upward relative speed of at least 2, a squared relative speed of at
    /// least 10 and a change from the last played bounce of at least 2 summed over the axes. For
    /// example, a previous (0,3,0) and a new (0.5,3.5,0.5) differ by 1.5, so no sound plays.
    /// </summary>
    protected virtual void OnCollisionEnter(Collision i_Collision)
    {
        if (m_BounceSound != SoundID.COUNT.ToString())
        {
            if (i_Collision.relativeVelocity.y >= 2f)
            {
                if (i_Collision.relativeVelocity.sqrMagnitude >= MIN_VEL_BOUNCE)
                {
                    if (Mathf.Abs(i_Collision.relativeVelocity.x - m_PreviousBounceVel.x) +
                        Mathf.Abs(i_Collision.relativeVelocity.y - m_PreviousBounceVel.y) +
                        Mathf.Abs(i_Collision.relativeVelocity.z - m_PreviousBounceVel.z) >= 2f)
                    {
                        WwiseManager.Play(m_BounceSound, gameObject);

                        m_PreviousBounceVel = i_Collision.relativeVelocity;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs the filters in order: layer, non-kinematic body, ForceZone component, the zone's
    /// CanPush for this instance ID, the tag list and the player lock. It then plays the hit sound,
    /// registers with the zone and records the pusher, and applies one push through
    /// OnForceZoneStay, also when online.
    /// </summary>
    protected virtual void OnTriggerEnter(Collider i_Other)
    {
        if (i_Other.gameObject.layer == ProjectUtils.FORCE_ZONE_VALUE ||
            i_Other.gameObject.layer == ProjectUtils.ASPIRE_ZONE_VALUE)
        {
            if (!m_Rigidbody.isKinematic)
            {
                ForceZone tempForceZone = i_Other.gameObject.GetComponent<ForceZone>();

                if (tempForceZone != null)
                {
                    // The instance ID is the key passed to both CanPush and SetObjectPushedID.
                    int id = GetInstanceID();

                    if (!tempForceZone.CanPush(id))
                    {
                        return;
                    }

                    if (i_Other.tag == ProjectUtils.SPECIFIC_FORCE_ZONE_TAG)
                    {
                        // Zones tagged as specific push only objects whose tag appears in their
                        // m_Tags list.
                        ForceZoneTags tags = tempForceZone as ForceZoneTags;

                        bool isValidTag = false;

                        for (int i = 0; i < tags.m_Tags.Length; i++)
                        {
                            if (tags.m_Tags[i] == this.tag)
                            {
                                isValidTag = true;
                                break;
                            }
                        }

                        if (!isValidTag)
                        {
                            return;
                        }
                    }

                    if (m_LockPlayerID != -1 && m_LockPlayerID != tempForceZone.m_Data.m_LastPlayerID)
                    {
                        return;
                    }

                    if (!tempForceZone.IsAspireZone)
                    {
                        if (m_HitSound != SoundID.COUNT.ToString())
                        {
                            // The RTPC is the stick hit in hockey and the force hit otherwise, set
                            // to the zone's NormalizedHit before the sound plays.
                            RTPCID gameMode = GameModeManager.CurrentGameMode == GameMode.Hockey ?
                                RTPCID.Global_Parameter_Player_Stick_Hit :
                                RTPCID.Global_Parameter_Player_Force_Hit;

                            WwiseManager.SetRTPC(gameMode, tempForceZone.NormalizedHit, uint.MaxValue,
                                gameObject);

                            WwiseManager.Play(m_HitSound, gameObject);
                        }
                    }

                    // Records this object's ID with the zone, the same ID CanPush checked above.
                    tempForceZone.SetObjectPushedID(id);

                    // Aspire zones and non-player zones never change the recorded pusher.
                    if (!tempForceZone.IsAspireZone && tempForceZone.m_Data.m_IsPlayerZone)
                    {
                        LastPlayerID = tempForceZone.m_Data.m_LastPlayerID;
                    }

                    OnForceZoneStay(tempForceZone);
                }
            }
        }
    }

    /// <summary>
    /// Only continuous zones act here, with no CanPush check and no sound. Online, the owner adds
    /// acceleration directly and skips OnForceZoneStay, so subclass overrides and the blow-update
    /// callback do not run for stays.
    /// </summary>
    private void OnTriggerStay(Collider i_Other)
    {
        if (i_Other.gameObject.layer == ProjectUtils.FORCE_ZONE_VALUE ||
            i_Other.gameObject.layer == ProjectUtils.ASPIRE_ZONE_VALUE)
        {
            if (!m_Rigidbody.isKinematic)
            {
                ForceZone tempForceZone = i_Other.gameObject.GetComponent<ForceZone>();

                if (tempForceZone != null && tempForceZone.IsContinuous)
                {
                    if (i_Other.tag == ProjectUtils.SPECIFIC_FORCE_ZONE_TAG)
                    {
                        ForceZoneTags tags = tempForceZone as ForceZoneTags;

                        bool isValidTag = false;

                        for (int i = 0; i < tags.m_Tags.Length; i++)
                        {
                            if (tags.m_Tags[i] == this.tag)
                            {
                                isValidTag = true;
                                break;
                            }
                        }

                        if (!isValidTag)
                        {
                            return;
                        }
                    }

                    if (m_LockPlayerID != -1 && m_LockPlayerID != tempForceZone.m_Data.m_LastPlayerID)
                    {
                        return;
                    }

                    if (!tempForceZone.IsAspireZone && tempForceZone.m_Data.m_IsPlayerZone)
                    {
                        LastPlayerID = tempForceZone.m_Data.m_LastPlayerID;
                    }

                    if (OnlineManager.IsConnected)
                    {
                        if (IsMine)
                        {
                            Vector3 force = GetForce(tempForceZone);

                            m_Rigidbody.AddForce(force, ForceMode.Acceleration);
                        }
                    }
                    else
                    {
                        OnForceZoneStay(tempForceZone);
                    }
                }
            }
        }
    }

    protected virtual Vector3 GetDirection(ForceZone i_ForceZone)
    {
        return i_ForceZone.GetRealDirection(transform.position);
    }

    /// <summary>
    /// For aspire zones or m_UseRelativePosition, unless the zone locks its direction, the
    /// direction becomes the unit vector from the zone source to this object with the zone's
    /// original y added. An object at (2,0,0), a source at the origin and a zone y of 0.5 give
    /// (1,0.5,0). The result is then scaled by the zone force and GetForceMultiplier.
    /// </summary>
    protected virtual Vector3 GetForce(ForceZone i_ForceZone)
    {
        Vector3 direction = GetDirection(i_ForceZone);

        if (i_ForceZone.IsAspireZone || m_UseRelativePosition)
        {
            if (!i_ForceZone.m_Data.m_LockDirection)
            {
                Vector3 sourcePos = i_ForceZone.SourcePosition;

                float oldY = direction.y;

                direction = (transform.position - sourcePos).normalized;

                direction.y += oldY;
            }
        }

        return direction * i_ForceZone.m_Data.m_Force * GetForceMultiplier(i_ForceZone);
    }

    /// <summary>
    /// Offline player pushes go through ForceZone.GetVelocityMode, which either adds the force to
    /// the velocity, replaces the velocity or leaves it. Every other zone adds acceleration. Online
    /// no physics is applied here, but the callback still runs.
    /// </summary>
    protected virtual void OnForceZoneStay(ForceZone i_ForceZone)
    {
        Vector3 force = GetForce(i_ForceZone);
        
        if (!OnlineManager.IsConnected)
        {
            // So in this case, players can move normally under a force zone
            if (i_ForceZone.m_Data.m_IsPlayerZone && !i_ForceZone.IsAspireZone)
            {
                byte velMode = ForceZone.GetVelocityMode(-1, i_ForceZone, m_Rigidbody.velocity,
                    force);

                if (velMode == (byte)VelocityMode.Add)
                {
                    m_Rigidbody.velocity += force;
                }
                else if (velMode == (byte)VelocityMode.Override)
                {
                    m_Rigidbody.velocity = force;
                }
            }
            else
            {
                m_Rigidbody.AddForce(force, ForceMode.Acceleration);
            }
        }

        if (m_OnBlowUpdate != null)
        {
            m_OnBlowUpdate(LastPlayerID, force, i_ForceZone.IsAspireZone, i_ForceZone.m_Data.m_IsPlayerZone);
        }
    }

    /// <summary>
    /// Only a downward crossing counts: a previous height of 0.2 and a current -0.1, with water at
    /// 0, trigger it. Online only the owner plays it and broadcasts it, and only when the level has
    /// water. The height is stored every frame.
    /// </summary>
    protected virtual void CheckSplash()
    {
        if (transform.position.y <= LevelManager.WaterLevel && m_LastY > LevelManager.WaterLevel)
        {
            if (OnlineManager.IsConnected)
            {
                if (photonView.IsMine)
                {
                    OnWaterLevelReached();

                    if (LevelManager.HasWater)
                    {
                        OnlineManager.RemoteWaterSplash(SplashType, SplashSound, photonView.ViewID);
                    }
                }
            }
            else
            {
                OnWaterLevelReached();
            }
        }

        m_LastY = transform.position.y;
    }

    /// <summary>
    /// Does nothing when the level has no water.
    /// </summary>
    protected virtual void OnWaterLevelReached()
    {
        if (LevelManager.HasWater)
        {
            string fxID = "";

            switch (SplashType)
            {
                case 0: fxID = "fxWaterSplash_Small"; break;

                case 1: fxID = "fxWaterSplash_Normal"; break;

                case 2: fxID = "fxWaterSplash_Big"; break;
            }

            Singleton<FXManager>.Instance.Spawn(fxID, transform.position,
                Quaternion.identity);

            WwiseManager.Play(SplashSound, gameObject);
        }
    }


    /// <summary>
    /// The delegates are multicast, so registering the same handler twice makes it fire twice.
    /// </summary>
    public void RegisterOnObjectStopped(System.Action i_OnObjectStopped)
    {
        m_OnObjectStopped += i_OnObjectStopped;
    }

    public void UnregisterOnObjectStopped(System.Action i_OnObjectStopped)
    {
        m_OnObjectStopped -= i_OnObjectStopped;
    }


    public void RegisterOnBlowUpdate(System.Action<int, Vector3, bool, bool> i_OnBlowUpdate)
    {
        m_OnBlowUpdate += i_OnBlowUpdate;
    }

    public void UnregisterOnBlowUpdate(System.Action<int, Vector3, bool, bool> i_OnBlowUpdate)
    {
        m_OnBlowUpdate -= i_OnBlowUpdate;
    }
}
