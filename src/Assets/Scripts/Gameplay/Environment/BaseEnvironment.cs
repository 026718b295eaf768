/*
 * Drives a breakable scenery object. Awake hooks collision and trigger callbacks from a
 * PhysicsEvent on the visual group. While a force zone touches the object, Update eases its up
 * vector toward the zone's direction, and eases it back once a short bend timer runs out. A hard
 * enough collision, or a strong enough charged blow from a force zone, calls Shatter: directly
 * when offline, or through a Photon RPC to all clients when connected. Shatter either releases the
 * shatter group's rigidbodies with randomized force and torque, or, when forced, flings the
 * object's own rigidbody. When it does shatter, the object is destroyed, at once or after a delay.
 */
using System.Collections;

using JALVIBEX;
using JALVIBEX.Attributes;

using UnityEngine;

[ExecuteInEditMode]
public class BaseEnvironment : MonoBehaviour, IDestructable
{
    /// <summary>
    /// Weight of the zone direction when it is blended with the initial up vector. A value of 0
    /// turns bending off, because both Update and the trigger callback skip their bend logic.
    /// </summary>
    [SerializeField][Range(0f, 1f)] private float m_BendFactor = 0.25f;

    [Header("FXs")]
    [SerializeField] private string m_ShatterFX = string.Empty;
    [SerializeField] private Vector3 m_ShatterFXOffset = Vector3.zero;

    [Header("Sounds")]
    [SerializeField, Enum(typeof(SoundID))] private string m_ShatterSoundID = SoundID.COUNT.ToString();
    public string ShatterSoundID { set { m_ShatterSoundID = value; } }

    /// <summary>
    /// Compared against the squared relative velocity, so 200 means a hit of about 14.1 units per
    /// second.
    /// </summary>
    private const float MIN_SQR_MAG = 200f;

    /// <summary>
    /// Each axis of the shard direction is jittered by up to ±0.25 before it is scaled.
    /// </summary>
    private const float RANDOM_DIR_PERCENTAGE = 25 / 100f;
    private const float RANDOM_TORQUE = 100f;
    private const float MAX_MASS = 75f;
    /// <summary>
    /// Scales the relative speed into the shatter force, so a speed of 20 gives 0.2.
    /// </summary>
    private const float SHATTER_FORCE_MODIFIER = 0.01f;

    /// <summary>
    /// The trigger callback resets the timer to this value on every stay, so bending continues for
    /// 0.3 s after the zone stops touching the object.
    /// </summary>
    private const float BEND_TIME_DELAY = 0.30f;
    private const float BEND_SPEED = 5f;
    /// <summary>
    /// The force zone's normalized charge must exceed this value before a blow can shatter the
    /// object.
    /// </summary>
    private const float MIN_BLOW_SHATTER = 0.5f;

    /// <summary>
    /// Must match the name of the Shatter method, which carries the PunRPC attribute.
    /// </summary>
    private const string REMOTE_SHATTER = "Shatter";

    [SerializeField] private GameObject m_VisualGroup = null;
    [SerializeField] private GameObject m_ShatterGroup = null;

    /// <summary>
    /// Becomes true once the up vector has settled back, which stops Update from easing any
    /// further.
    /// </summary>
    private bool m_HasReturned = false;
    /// <summary>
    /// True when the visual group has no rigidbody, no collider, or only a trigger collider. Such
    /// objects never shatter.
    /// </summary>
    private bool m_IsAestheticOnly = false;
    private bool m_LockShatter = false;
    private bool m_IsShattering = false;

    private float m_BendTimer = 0f;

    /// <summary>
    /// Stays -1 unless the game is connected at Start. It is the base of the random seed in
    /// InitRigidbody.
    /// </summary>
    private int m_PhotonViewID = -1;
    private int m_InitRigidbodyCount = 0;

    private Vector3 m_InitialUp = Vector3.zero;
    private Quaternion m_InitialRotation = Quaternion.identity;
    private Vector3 m_ZoneDirection = Vector3.zero;

    /// <summary>
    /// Squared speed threshold for shattering on a collision: 100 in Hockey (the value of
    /// RANDOM_TORQUE) and 200 in every other mode.
    /// </summary>
    private float MinSqrMag { get { return GameModeManager.CurrentGameMode == GameMode.Hockey ? RANDOM_TORQUE : MIN_SQR_MAG; } }

    private Rigidbody m_Rigidbody = null;

    private void Awake()
    {
        // Captured before any bending so that Bend and Update have a fixed rest pose to return to.
        m_InitialUp = transform.up;
        m_InitialRotation = transform.rotation;

        if (m_VisualGroup == null)
        {
            m_VisualGroup = gameObject;
        }

        if (m_VisualGroup != null)
        {
            PhysicsEvent physicsEvent = m_VisualGroup.GetComponent<PhysicsEvent>();
            m_Rigidbody = m_VisualGroup.GetComponent<Rigidbody>();

            if (physicsEvent != null)
            {
                // PhysicsEvent forwards the visual group's physics callbacks, which lets the
                // visual group be a child object.
                physicsEvent.m_OnCollisionEnter += OnCollisionEventEnter;
                physicsEvent.m_OnTriggerStay += OnTriggerEventStay;
            }

            if (m_Rigidbody != null)
            {
                Collider collider = m_Rigidbody.GetComponent<Collider>();
                if (collider != null)
                {
                    m_IsAestheticOnly = collider.isTrigger;
                }
                else
                {
                    m_IsAestheticOnly = true;
                }
            }
            else
            {
                m_IsAestheticOnly = true;
            }
        }

        if (m_ShatterGroup != null)
        {
            // Activating the shatter group here and deactivating it in Start lets its children run
            // their Awake before the group is hidden until a shatter.
            m_ShatterGroup.SetActive(true);
        }
    }

    private void Start()
    {
        if (m_ShatterGroup != null)
        {
            m_ShatterGroup.SetActive(false);
        }

        if (OnlineManager.IsConnected)
        {
            // The view ID is cached only when connected, so offline shattering keeps the default
            // -1 seed base.
            Photon.Pun.PhotonView photonView = GetComponent<Photon.Pun.PhotonView>();
            if (photonView != null)
            {
                m_PhotonViewID = photonView.ViewID;
            }
        }
    }

    private void Update()
    {
        // While the timer is positive the object bends toward the zone. After the timer expires,
        // it eases back until the squared gap to the initial up is at most 0.0001, a distance of
        // about 0.01.
        if (m_BendFactor > 0f)
        {
            if (m_BendTimer > 0f)
            {
                m_HasReturned = false;
                m_BendTimer -= Time.deltaTime;
                Bend();
            }
            else if (m_HasReturned == false)
            {
                Bend(true);

                if ((transform.up - m_InitialUp).sqrMagnitude <= 0.0001f)
                {
                    m_HasReturned = true;
                }
            }
        }
    }

    /// <summary>
    /// Replaces the rotation that Bend composes onto the transform after every up change.
    /// </summary>
    public void SetupInitialRotation(Quaternion i_Rotation)
    {
        m_InitialRotation = i_Rotation;
    }

    /// <summary>
    /// Each call moves the up vector a fraction Time.deltaTime * 5 of the remaining gap; at 60 fps
    /// that is about 8% per frame. With a bend factor of 0.25, the target is 75% initial up plus
    /// 25% zone direction.
    /// </summary>
    private void Bend(bool i_ReturnToInitialUp = false)
    {
        if (i_ReturnToInitialUp)
        {
            transform.up = Vector3.Lerp(transform.up, m_InitialUp, Time.deltaTime * BEND_SPEED);
        }
        else
        {
            Vector3 t_FinalDir = Vector3.Lerp(m_InitialUp, m_ZoneDirection, m_BendFactor);
            transform.up = Vector3.Lerp(transform.up, t_FinalDir, Time.deltaTime * BEND_SPEED);
        }
        // Composes the stored initial rotation on top of the rotation that setting up produced.
        transform.rotation *= m_InitialRotation;
    }

    private void OnCollisionEventEnter(Collision i_Collision)
    {
        if (i_Collision.relativeVelocity.sqrMagnitude >= MinSqrMag)
        {
            // Outside Hockey, the other body is given the full relative velocity, so it keeps
            // moving through the shattered object.
            if (GameModeManager.CurrentGameMode != GameMode.Hockey && i_Collision.rigidbody != null)
            {
                i_Collision.rigidbody.velocity = i_Collision.relativeVelocity;
            }

            // Online, the RPC targets all clients, including this one, so Shatter runs everywhere
            // rather than only locally.
            if (OnlineManager.IsConnected)
            {
                RemoteShatter(-1, i_Collision.relativeVelocity, true);
            }
            else
            {
                Shatter(-1, i_Collision.relativeVelocity, true);
            }
        }
    }

    private void OnTriggerEventStay(Collider i_Collider)
    {
        if (m_BendFactor > 0f && i_Collider.gameObject.layer == ProjectUtils.ASPIRE_ZONE_VALUE)
        {
            m_BendTimer = BEND_TIME_DELAY;
            // In an aspire zone, the object bends against the zone's stored direction, which is
            // why the direction is negated. The collider is expected to carry a ForceZone.
            m_ZoneDirection = -i_Collider.GetComponent<ForceZone>().m_Data.m_Direction;
        }

        if (i_Collider.gameObject.layer == ProjectUtils.FORCE_ZONE_VALUE)
        {
            ForceZone t_ForceZone = i_Collider.GetComponent<ForceZone>();

            // Zones with zero force neither bend nor shatter the object.
            if (Mathf.Abs(t_ForceZone.m_Data.m_Force) > 0f)
            {
                if (m_BendFactor > 0f)
                {
                    m_BendTimer = BEND_TIME_DELAY;
                    m_ZoneDirection = t_ForceZone.m_Data.m_Direction;
                }

                if (m_IsAestheticOnly == false && t_ForceZone.InputChargeNormalize > MIN_BLOW_SHATTER)
                {
                    // The blow's velocity is the zone direction times its force. The last player
                    // ID is passed on so that the shards ignore that player's colliders.
                    Vector3 t_RelativeVelocity = t_ForceZone.m_Data.m_Direction * t_ForceZone.m_Data.m_Force;
                    if (OnlineManager.IsConnected)
                    {
                        RemoteShatter(t_ForceZone.m_Data.m_LastPlayerID, t_RelativeVelocity, true);
                    }
                    else
                    {
                        Shatter(t_ForceZone.m_Data.m_LastPlayerID, t_RelativeVelocity, true);
                    }
                }
            }
        }
    }

    public void LockShatter(float i_LockDuration, bool i_SetTrigger)
    {
        StartCoroutine(UnlockShatter(i_LockDuration, i_SetTrigger));
    }

    /// <summary>
    /// Blocks Shatter for the given duration. When asked, it also turns the visual group's collider
    /// into a trigger on the force zone layer, carrying a ForceZone that can stun, with force 2,
    /// relative to the target. After the wait, it restores the layer and the solid collider before
    /// clearing the lock.
    /// </summary>
    private IEnumerator UnlockShatter(float i_Duration, bool i_SetTrigger)
    {
        m_LockShatter = true;
        int t_PreviousLayer = -1;

        if (i_SetTrigger)
        {
            Collider t_Collider = m_VisualGroup.GetComponent<Collider>();
            if (t_Collider != null)
            {
                t_PreviousLayer = m_VisualGroup.layer;
                m_VisualGroup.layer = ProjectUtils.FORCE_ZONE_VALUE;
                t_Collider.isTrigger = true;

                ForceZone t_ForceZone = t_Collider.gameObject.AddComponent<ForceZone>();
                ForceZone.Data t_ForceZoneData = new ForceZone.Data(0f);

                t_ForceZoneData.m_CanStun = true;
                t_ForceZoneData.m_Force = 2f;
                t_ForceZoneData.m_RelativeToTarget = true;
                t_ForceZone.m_Data = t_ForceZoneData;
            }
        }

        yield return new WaitForSeconds(i_Duration);

        if (i_SetTrigger)
        {
            Collider t_Collider = m_VisualGroup.GetComponent<Collider>();
            if (t_Collider != null)
            {
                m_VisualGroup.layer = t_PreviousLayer;
                t_Collider.isTrigger = false;
            }
        }

        m_LockShatter = false;
    }

    public void RemoteShatter(int i_PlayerID, Vector3 i_RelativeVelocity, bool i_ForceDestroy = false)
    {
        // Does nothing when there is no PhotonView, so no client shatters through this path.
        Photon.Pun.PhotonView photonView = GetComponent<Photon.Pun.PhotonView>();

        if (photonView != null)
        {
            photonView.RPC(REMOTE_SHATTER, Photon.Pun.RpcTarget.All, i_PlayerID, i_RelativeVelocity, i_ForceDestroy);
        }
    }

    [Photon.Pun.PunRPC]
    public void Shatter(int i_PlayerID, Vector3 i_RelativeVelocity, bool i_ForceDestroy = false)
    {
        // Any one of the three flags blocks shattering, which makes repeated collisions or
        // duplicate RPCs harmless once a shatter has started.
        if (!m_IsAestheticOnly && !m_LockShatter && !m_IsShattering)
        {
            if (!string.IsNullOrEmpty(m_ShatterFX))
            {
                Singleton<FXManager>.Instance.Spawn(m_ShatterFX, transform.position + m_ShatterFXOffset);
            }

            // Objects whose name starts with "Snowman" play their sound from their second child.
            // Any other object plays it from itself.
            GameObject go = name.StartsWith("Snowman") ? transform.GetChild(1).gameObject : gameObject;

            WwiseManager.Play(m_ShatterSoundID, go);

            if (m_ShatterGroup != null)
            {
                // The true argument includes inactive children, which is needed because the group
                // is still hidden at this point.
                Rigidbody[] t_Rigidbodies = m_ShatterGroup.GetComponentsInChildren<Rigidbody>(true);
                JALVIBEX.Player t_Player = i_PlayerID == -1 ? null : PlayerManager.GetPlayerByID(i_PlayerID);
                Collider t_BodyCollider = t_Player == null ? null : t_Player.BodyCollider;
                Collider t_BlowCollider = t_Player == null ? null : t_Player.BlowerCollider;

                // When a player caused the shatter, each shard with an AddBlowForceInteractable
                // stops colliding with that player's body and blower colliders.
                for (int i = 0; i < t_Rigidbodies.Length; i++)
                {
                    if (i_PlayerID != -1)
                    {
                        AddBlowForceInteractable t_Interactable = t_Rigidbodies[i].GetComponent<AddBlowForceInteractable>();
                        if (t_Interactable != null)
                        {
                            t_Interactable.DisablePlayerCollision(t_BodyCollider, t_BlowCollider);
                        }
                    }
                }

                m_IsShattering = true;

                m_ShatterGroup.SetActive(true);
                // Detaching the group lets the shards outlive this object, which is destroyed 2 s
                // later.
                m_ShatterGroup.transform.SetParent(null);

                Vector3 t_ForceDir = i_RelativeVelocity.normalized;
                float t_ForceMag = i_RelativeVelocity.magnitude * SHATTER_FORCE_MODIFIER;
                int t_NewLayer = ProjectUtils.ENVIRONMENT_VALUE;
                // In every mode except SnowBallFight, the shards are moved to the environment
                // layer.
                bool t_ChangeLayer = GameModeManager.CurrentGameMode != GameMode.SnowBallFight;

                for (int i = 0; i < t_Rigidbodies.Length; i++)
                {
                    if (t_Rigidbodies[i].mass > MAX_MASS)
                    {
                        t_Rigidbodies[i].mass = MAX_MASS;
                    }

                    if (t_ChangeLayer)
                    {
                        t_Rigidbodies[i].gameObject.layer = t_NewLayer;
                    }

                    InitRigidbody(i_PlayerID, t_Rigidbodies[i], t_ForceDir, t_ForceMag);
                }

                gameObject.SetActive(false);
                Destroy(gameObject, 2f);
            }
            else if (i_ForceDestroy)
            {
                m_IsShattering = true;

                if (m_Rigidbody != null)
                {
                    Collider t_Collider = GetComponentInChildren<Collider>();
                    if (t_Collider != null)
                    {
                        // Disabling the collider lets the body fall through the scene while it is
                        // flung.
                        t_Collider.enabled = false;
                    }

                    m_Rigidbody.useGravity = true;
                    m_Rigidbody.mass = RANDOM_TORQUE;
                    m_Rigidbody.drag = 1f;
                    m_Rigidbody.angularDrag = 1f;
                    m_Rigidbody.isKinematic = false;

                    GravityModifier t_GM = m_Rigidbody.gameObject.AddComponent<GravityModifier>();
                    t_GM.GravityScale = 3f;

                    Vector3 t_ForceDir = i_RelativeVelocity.normalized;
                    // Tilts the push upward. For a relative velocity of (10,0,0), the direction
                    // becomes about (0.944,0.330,0) and the magnitude 0.1.
                    t_ForceDir.y += 0.35f;
                    t_ForceDir = t_ForceDir.normalized;
                    float t_ForceMag = i_RelativeVelocity.magnitude * SHATTER_FORCE_MODIFIER;

                    // The force modifier of 50 turns a magnitude of 0.1 into a 5 velocity change.
                    // The torque modifier of 0.01 shrinks the random torque to at most ±1 per
                    // axis.
                    InitRigidbody(i_PlayerID, m_Rigidbody, t_ForceDir, t_ForceMag, 50f, SHATTER_FORCE_MODIFIER);

                    Destroy(gameObject, 3f);
                }
                else
                {
                    Destroy(gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Online, it seeds Random from the view ID plus a per-object counter, so the same object
    /// shattered in the same order draws the same jitter and torque on every client. The previous
    /// random state is restored afterwards.
    /// </summary>
    private void InitRigidbody(int i_PlayerID, Rigidbody i_Rigidbody, Vector3 i_Dir, float i_Mag, float i_ForceModifier = 1f, float i_TorqueModifier = 1f)
    {
        Random.State t_PreviousState = Random.state;
        if (OnlineManager.IsConnected)
        {
            Random.InitState(m_PhotonViewID + m_InitRigidbodyCount++);
        }

        // A snowball-tagged body in SnowBallFight or Hockey is pushed sideways instead of along
        // the blow.
        bool t_BallHit = (GameModeManager.CurrentGameMode == GameMode.SnowBallFight || GameModeManager.CurrentGameMode == GameMode.Hockey) && i_Rigidbody.tag.Equals(ProjectUtils.SNOWBALL_TAG);
        Vector3 t_Dir = i_Dir;

        if (t_BallHit)
        {
            i_Rigidbody.GetComponent<Snowball>().IgnorePlayer(i_PlayerID);

            // Bodies with an x scale below 1.2 go one way along the cross product with up; larger
            // ones go the opposite way.
            t_Dir = i_Rigidbody.transform.localScale.x < 1.2f
                ? Vector3.Cross(i_Dir, Vector3.up)
                : Vector3.Cross(Vector3.up, i_Dir);

            // For i_Dir (1,0,0): the cross product gives (0,0,1), adding 1 to y gives (0,1,1), and
            // scaling by 100 then clamping to length 3 gives about (0,2.12,2.12).
            t_Dir.y++;
            t_Dir *= RANDOM_TORQUE;
            t_Dir = Vector3.ClampMagnitude(t_Dir, 3.0f);
        }
        else
        {
            // For any other body, the jittered direction is scaled by magnitude times modifier. A
            // magnitude of 0.2 gives about a 0.2 velocity change.
            t_Dir.x += Random.Range(-RANDOM_DIR_PERCENTAGE, RANDOM_DIR_PERCENTAGE);
            t_Dir.y += Random.Range(-RANDOM_DIR_PERCENTAGE, RANDOM_DIR_PERCENTAGE);
            t_Dir.z += Random.Range(-RANDOM_DIR_PERCENTAGE, RANDOM_DIR_PERCENTAGE);
            t_Dir *= i_Mag * i_ForceModifier;
        }

        i_Rigidbody.AddForce(t_Dir, ForceMode.VelocityChange);

        Vector3 t_Torque = Vector3.one;
        // Random spin of up to ±100 per axis, scaled by the torque modifier.
        t_Torque.x = Random.Range(-RANDOM_TORQUE, RANDOM_TORQUE);
        t_Torque.y = Random.Range(-RANDOM_TORQUE, RANDOM_TORQUE);
        t_Torque.z = Random.Range(-RANDOM_TORQUE, RANDOM_TORQUE);
        i_Rigidbody.AddTorque(t_Torque * i_TorqueModifier, ForceMode.VelocityChange);

        if (OnlineManager.IsConnected)
        {
            Random.state = t_PreviousState;
        }
    }
}
