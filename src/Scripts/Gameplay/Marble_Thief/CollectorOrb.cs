/*
 * Drives one networked marble through three states (Idle, InTube, OutOfTube) with a state machine.
 * The state machine is updated only by the owner, or by everyone offline; other clients get the
 * state through OnPhotonSerializeView or RPCs, which still run the enter and exit handlers. In
 * Idle the orb manages its rolling sound, jiggles when stuck motionless in a force zone, and drops
 * into InTube once it sinks low enough. In the tube, a long and strong enough blow reported by
 * AddBlowForceOrb launches it straight up with gravity off; at a set height it returns to Idle and
 * is flung inward. When AddBlowForceOrb reports the score position, SetupScore runs on every
 * client to award points and the achievement and to destroy the orb.
 */
using Photon.Pun;
using UnityEngine;

public class CollectorOrb : MonoBehaviourPun, IStuckable, IPunObservable
{
    private enum State : int
    {
        Idle   = 0,
        InTube = 1,
        OutOfTube = 2
    }

    private const float DRAG_IN_TUBE = 10f;
    private const float MIN_VEL_Y_IN_TUBE = -0.3f;
    private const float ENTER_ZONE_VEL_MOD = 0.5f;
    private const float IN_TUBE_PERCENTAGE = 0.175f;
    private const float NO_VELOCITY_TIME = 1f;
    private const float OUT_OF_TUBE_INPUT_TIME = 0.15f;
    private const float OUT_OF_TUBE_MIN_FORCE = 60f;
    private const float OUT_OF_TUBE_MAX_HEIGHT = 1.5f;
    private const float OUT_OF_TUBE_CENTER_FORCE = 22.5f;
    private const float OUT_OF_TUBE_CENTER_Y_OFFSET = 0.75f;
    private const float SMALL_ORB_DIST_ACHIEVEMENT = 10f;
    private const float BIG_ORB_DIST_ACHIEVEMENT = 8.5f;

    private const string SETUP_SCORE = "SetupScore";
    private const string CHECK_OUT_OF_TUBE = "CheckOutOfTube";

    [SerializeField] private int  m_OrbValue = 1;
    [SerializeField] private bool m_IsGolden;
    [SerializeField] private bool m_IsSmall;

    /// <summary>
    /// Counts down while the orb sits still inside a force zone; at zero the orb gets a jiggle and
    /// the timer resets.
    /// </summary>
    private float m_NoVelocityTimer = NO_VELOCITY_TIME;

    private bool m_IsInZone;
    private bool m_IsInBase;
    private bool m_IsTouchingGround;
    private bool m_WasTouchingGround;
    /// <summary>
    /// World-space height of the collider bounds at Awake, used as the scale for the in-tube depth
    /// threshold.
    /// </summary>
    private float m_InitialSizeY;
    private float m_InitialDrag;
    /// <summary>
    /// Distance from the last blower's spawn point at the moment of the blow; -1 means no valid
    /// shot, which always fails the achievement check.
    /// </summary>
    private float m_InitialDistanceFromZone;
    /// <summary>
    /// Last state byte received from the owner, so each remote transition is applied only once.
    /// </summary>
    private byte m_PreviousState;
    private int m_InitialLayer;
    /// <summary>
    /// Counts frames without ground contact after having touched ground, used to debounce the
    /// roll-stop sound.
    /// </summary>
    private int m_GroundCheckFrames;
    private uint m_RollSoundID;
    private float m_PreviousSqrVel;
    private float m_InitialColliderRadius;
    /// <summary>
    /// The player ID fields use -1 to mean none.
    /// </summary>
    private int m_ZonePlayerID = -1;
    private int m_LastBlownID = -1;
    private int m_StuckByPlayerID = -1;

    private Vector3 m_OutDirection;

    private AddBlowForceOrb m_AddBlowForceOrb;

    private SphereCollider m_Collider;
    private Rigidbody m_Rigidbody;
    private GravityModifier m_GravityModifier;
    private    JALVIBEX.StateMachine      m_SM;

    public bool IsPickable => true;
    public bool IsGolden => m_IsGolden;
    public bool IsSmall => m_IsSmall;
    /// <summary>
    /// Offline, every orb counts as locally owned.
    /// </summary>
    public bool IsMine => !OnlineManager.IsConnected || photonView.IsMine;
    public int  OrbValue => m_OrbValue;
    public int  ZonePlayerID => m_ZonePlayerID;
    public int  StuckByPlayerID => m_StuckByPlayerID;

    private bool IsInTube => m_SM.CurrentState == (int)State.InTube;
    private bool IsOutOfTube => m_SM.CurrentState == (int)State.OutOfTube;

    /// <summary>
    /// The AddBlowForceOrb callbacks registered here are removed again in OnDestroy. The spawn FX
    /// plays both here and on destruction.
    /// </summary>
    private void Awake()
    {
        m_AddBlowForceOrb = GetComponent<AddBlowForceOrb>();
        m_AddBlowForceOrb.m_OnForceZoneTrigger += OnForceZoneTrigger;
        m_AddBlowForceOrb.m_OnScorePositionReached += OnScorePositionReached;
        m_AddBlowForceOrb.RegisterOnBlowUpdate(OnBlowUpdate);
        if (m_IsSmall)
            m_AddBlowForceOrb.SetAsSmall();

        m_Collider = GetComponentInChildren<SphereCollider>();
        m_InitialLayer = m_Collider.gameObject.layer;
        m_InitialSizeY = m_Collider.bounds.size.y;
        m_InitialColliderRadius = m_Collider.radius;

        m_Rigidbody = GetComponent<Rigidbody>();
        m_GravityModifier = GetComponent<GravityModifier>();
        m_InitialDrag = m_Rigidbody.drag;
        InitSM();

        if (m_IsGolden)
            WwiseManager.Play(SoundID.marbles_golden_spawn, gameObject);

        ProcessSpawnFX();
    }

    private void OnDestroy()
    {
        m_AddBlowForceOrb.UnregisterOnBlowUpdate(OnBlowUpdate);
        m_AddBlowForceOrb.m_OnForceZoneTrigger -= OnForceZoneTrigger;
        m_AddBlowForceOrb.m_OnScorePositionReached -= OnScorePositionReached;
        if (m_RollSoundID != 0)
            WwiseManager.Stop(m_RollSoundID);

        ProcessSpawnFX();
    }

    private void Update()
    {
        if (OnlineManager.IsConnected && !photonView.IsMine)
            return;

        m_SM.UpdateSM();
    }

    private void OnCollisionEnter(Collision i_Collision)
    {
        // Landing on ground restores the original collider layer, undoing the obstacle layer set
        // while inside a base.
        if (i_Collision.collider.gameObject.layer == ProjectUtils.GROUND_VALUE)
        {
            m_IsTouchingGround = true;
            m_WasTouchingGround = true;
            m_Collider.gameObject.layer = m_InitialLayer;
        }
    }

    private void OnCollisionExit(Collision i_Collision)
    {
        if (i_Collision.collider.gameObject.layer == ProjectUtils.GROUND_VALUE)
            m_IsTouchingGround = false;
    }

    private void OnTriggerEnter(Collider i_Collider)
    {
        if (i_Collider.tag == ProjectUtils.SPECIFIC_FORCE_ZONE_TAG)
        {
            // If the velocity is really big, make pumping the orbs harder if they don't (almost) stop first
            if (m_Rigidbody.velocity.magnitude > ENTER_ZONE_VEL_MOD * 40f)
                m_Rigidbody.velocity *= ENTER_ZONE_VEL_MOD;

            m_IsInZone = true;
        }
    }

    private void OnTriggerStay(Collider i_Collider)
    {
        // Runs every physics step while the orb is inside the base, so the obstacle layer keeps
        // being reapplied.
        if (i_Collider.tag == ProjectUtils.BASE_TAG)
        {
            m_Collider.gameObject.layer = ProjectUtils.OBSTACLE_VALUE;
            m_IsInBase = true;
        }
        else if (i_Collider.tag == ProjectUtils.SPECIFIC_FORCE_ZONE_TAG)
        {
            // Re-reads the zone owner each step, so a change of owner is picked up while the orb
            // stays in the zone.
            ForceZoneTags forceZoneTags = i_Collider.GetComponent<ForceZoneTags>();
            m_ZonePlayerID = forceZoneTags.m_Data.m_LastPlayerID;
            m_AddBlowForceOrb.IncreaseForceMultiplier(true);
            m_AddBlowForceOrb.SetPlayerIDZone(m_ZonePlayerID);
        }
    }

    private void OnTriggerExit(Collider i_Collider)
    {
        if (i_Collider.tag == ProjectUtils.BASE_TAG)
        {
            m_IsInBase = false;
            m_Collider.gameObject.layer = m_InitialLayer;
            // Leaving a base outside the tube invalidates the recorded shot distance.
            if (!IsInTube)
                m_InitialDistanceFromZone = -1f;
        }
        else if (i_Collider.tag == ProjectUtils.SPECIFIC_FORCE_ZONE_TAG)
        {
            m_ZonePlayerID = -1;
            m_AddBlowForceOrb.IncreaseForceMultiplier(false);
            m_AddBlowForceOrb.SetPlayerIDZone(-1);
            m_IsInZone = false;
        }
    }

    private void InitSM()
    {
        m_SM = new JALVIBEX.StateMachine();
        m_SM.AddState((int)State.Idle);
        m_SM.OnEnter((int)State.Idle, OnIdleEnter);
        m_SM.OnUpdate((int)State.Idle, OnIdleUpdate);
        m_SM.OnExit((int)State.Idle, OnIdleExit);

        m_SM.AddState((int)State.InTube);
        m_SM.OnEnter((int)State.InTube, OnInTubeEnter);
        m_SM.OnUpdate((int)State.InTube, OnInTubeUpdate);
        m_SM.OnExit((int)State.InTube, OnInTubeExit);

        m_SM.AddState((int)State.OutOfTube);
        m_SM.OnEnter((int)State.OutOfTube, OnOutOfTubeEnter);
        m_SM.OnUpdate((int)State.OutOfTube, OnOutOfTubeUpdate);
        m_SM.OnExit((int)State.OutOfTube, OnOutOfTubeExit);

        // Idle is the starting state, so OnIdleEnter runs here.
        m_SM.Init((int)State.Idle);
    }

    private void ChangeState(State i_State)
    {
        m_SM.ChangeState((int)i_State);
    }

    [PunRPC]
    private void ChangeOrbState(byte i_State)
    {
        m_SM.ChangeState(i_State);
    }

    private void OnIdleEnter()
    {
        // Resets the roll-sound tracking so the next movement above the threshold starts the loop
        // again.
        m_PreviousSqrVel = 0f;
        m_WasTouchingGround = m_IsTouchingGround;
        m_GroundCheckFrames = 0;
    }

    private void OnIdleUpdate()
    {
        if (IsMine)
        {
            // A squared speed of at most 0.001 is about 0.03 m/s. After a full second like this, a
            // VelocityChange of (±5, 1, ±5) at most kicks the orb loose.
            if (m_IsInZone && m_Rigidbody.velocity.sqrMagnitude <= 0.001f)
            {
                m_NoVelocityTimer -= Time.deltaTime;
                if (m_NoVelocityTimer <= 0f)
                {
                    Vector3 jiggle = new Vector3(UnityEngine.Random.Range(-1f, 1f), 0.2f, UnityEngine.Random.Range(-1f, 1f));
                    m_Rigidbody.AddForce(jiggle * 5f, ForceMode.VelocityChange);
                    m_NoVelocityTimer = NO_VELOCITY_TIME;
                }
            }
            else
            {
                m_NoVelocityTimer = NO_VELOCITY_TIME;
            }

            // Only the owner decides the tube entry. For example, with a bounds height of 1 the
            // orb enters InTube below y = 0.175.
            if (transform.position.y < m_InitialSizeY * IN_TUBE_PERCENTAGE)
            {
                ChangeState(State.InTube);
                return;
            }
        }

        if (m_IsTouchingGround)
        {
            // Uses squared speed throughout. The loop starts when it crosses up through 0.1 and
            // stops when it falls back below 0.1.
            float sqrMag = m_Rigidbody.velocity.sqrMagnitude;
            if (sqrMag >= 0.1f && m_PreviousSqrVel < 0.1f)
                m_RollSoundID = WwiseManager.Play(m_IsSmall ? SoundID.marbles_small_roll_loop : SoundID.marbles_big_roll_loop);
            else if (sqrMag < 0.1f && m_PreviousSqrVel >= 0.1f)
                WwiseManager.Play(m_IsSmall ? SoundID.marbles_small_roll_loop_stop : SoundID.marbles_big_roll_loop_stop);

            float minVelForMaxRTPC = 0.1f;
            float maxVelForMaxRTPC = 30f;
            // The squared speed, between 0.1 and 30, is mapped into 0..1 for the roll-speed RTPC.
            float percentage = JALVIBEXUtils.ClampedScale(sqrMag, minVelForMaxRTPC, maxVelForMaxRTPC, 0f, 1f);
            WwiseManager.SetRTPC(RTPCID.MarbleThief_Marble_Roll_Speed, percentage, uint.MaxValue, gameObject);
            m_PreviousSqrVel = sqrMag;
            m_GroundCheckFrames = 0;
        }
        else if (m_WasTouchingGround)
        {
            m_GroundCheckFrames += 1;
            if (m_GroundCheckFrames >= 5) // I give some frames in case there's a frame when it detects it's not touching ground when it is
            {
                // After 5 frames off the ground, the loop is stopped and the previous speed is
                // cleared so the next landing restarts it.
                m_WasTouchingGround = false;
                m_PreviousSqrVel = 0f;
                WwiseManager.Play(m_IsSmall ? SoundID.marbles_small_roll_loop_stop : SoundID.marbles_big_roll_loop_stop);
            }
        }

        // Outside a base, slowing to a squared speed of 0.5 or less voids the recorded shot, so a
        // far shot must keep moving.
        if (!m_IsInBase)
        {
            if (m_Rigidbody.velocity.sqrMagnitude <= 0.5f)
                m_InitialDistanceFromZone = -1f;
        }
    }

    private void OnIdleExit()
    {
        WwiseManager.Stop(m_RollSoundID);
        WwiseManager.Play(m_IsSmall ? SoundID.marbles_small_roll_loop_stop : SoundID.marbles_big_roll_loop_stop);
    }

    private void OnInTubeEnter()
    {
        // High drag together with the clamp in OnInTubeUpdate makes the orb sink slowly, no faster
        // than 0.3 m/s.
        m_Rigidbody.drag = DRAG_IN_TUBE;
        m_AddBlowForceOrb.SetIsInTube(true);
    }

    private void OnInTubeUpdate()
    {
        if (m_Rigidbody.velocity.y < MIN_VEL_Y_IN_TUBE)
        {
            Vector3 velocity = m_Rigidbody.velocity;
            velocity.y = MIN_VEL_Y_IN_TUBE;
            m_Rigidbody.velocity = velocity;
        }
    }

    private void OnInTubeExit()
    {
        m_AddBlowForceOrb.SetIsInTube(false);
    }

    private void OnOutOfTubeEnter()
    {
        // Credits the blow that launched the orb to its last blower once, then clears the ID so it
        // is not counted twice.
        if (m_LastBlownID != -1)
        {
            SceneSingleton<StatsManager>.Instance.AddToStat(m_LastBlownID, StatsManager.StatsType.Stat3, 1);

            m_LastBlownID = -1;
        }

        m_Rigidbody.drag = m_InitialDrag;
        // The collider shrinks to a quarter and gravity is switched off, so the orb rises at a
        // constant 20 m/s on a layer that players pass through.
        m_Collider.radius = m_InitialColliderRadius * 0.25f;
        m_Rigidbody.useGravity = false;
        if (m_GravityModifier != null)
            m_GravityModifier.enabled = false;

        m_Rigidbody.velocity = Vector3.up * 20f;

        m_Collider.gameObject.layer = ProjectUtils.PLAYER_PASS_THROUGH_VALUE;
        m_Rigidbody.tag = ProjectUtils.BOMB_TAG;
    }

    private void OnOutOfTubeUpdate()
    {
        if (IsMine)
        {
            // At y 1.5 the owner returns the orb to Idle, and OnOutOfTubeExit then throws it.
            if (m_Rigidbody.position.y >= OUT_OF_TUBE_MAX_HEIGHT)
                ChangeState(State.Idle);
        }
    }

    private void OnOutOfTubeExit()
    {
        // The blow direction is kept but its y is replaced with 0.75. A force of (1, 0, 0) gives
        // (22.5, 16.875, 0), or (11.25, 8.4375, 0) for a small orb.
        Vector3 velocity = m_OutDirection;
        velocity.y = OUT_OF_TUBE_CENTER_Y_OFFSET;

        float inwardsForce = OUT_OF_TUBE_CENTER_FORCE;
        if (m_IsSmall)
            inwardsForce *= 0.5f;

        m_Rigidbody.velocity = velocity * inwardsForce;

        m_Rigidbody.tag = ProjectUtils.BALL_TAG;
        m_Rigidbody.useGravity = true;
        m_Collider.radius = m_InitialColliderRadius;
        if (m_GravityModifier != null)
            m_GravityModifier.enabled = true;
    }

    public void Stuck(int i_PlayerID, bool i_IsPlayerMine)
    {
        m_StuckByPlayerID = i_PlayerID;
        m_IsTouchingGround = false;
        m_AddBlowForceOrb.Stuck(i_PlayerID, i_IsPlayerMine);
    }

    public void Unstuck(int i_PlayerID, bool i_IsPlayerMine)
    {
        m_StuckByPlayerID = -1;
        m_AddBlowForceOrb.Unstuck(i_PlayerID, i_IsPlayerMine);
    }

    /// <summary>
    /// Returns true when the orb takes the blow. In the tube this needs at least 0.15 s of input
    /// and a squared force of at least 60, which is about 7.75. While out of the tube every blow is
    /// taken; otherwise it returns false.
    /// </summary>
    private bool OnForceZoneTrigger(float i_InputTime, Vector3 i_Force)
    {
        if (IsInTube)
        {
            if (i_InputTime >= OUT_OF_TUBE_INPUT_TIME && i_Force.sqrMagnitude >= OUT_OF_TUBE_MIN_FORCE)
            {
                if (OnlineManager.IsConnected)
                {
                    // The RPC also reaches this client, so CheckOutOfTube runs only through it
                    // when online.
                    photonView.RPC(CHECK_OUT_OF_TUBE, RpcTarget.All, i_Force);
                    return true;
                }

                CheckOutOfTube(i_Force);
                return true;
            }
        }
        else if (IsOutOfTube)
        {
            return true;
        }

        return false;
    }

    [PunRPC]
    private void CheckOutOfTube(Vector3 i_Force)
    {
        // Set before the state change, so every client throws the orb the same way on exit.
        m_OutDirection = i_Force.normalized;
        ChangeState(State.OutOfTube);
    }

    private void OnScorePositionReached()
    {
        if (OnlineManager.IsConnected)
        {
            // Online, only the owner broadcasts the score, and the local zone ID and distance are
            // sent with it.
            if (photonView.IsMine)
                photonView.RPC(SETUP_SCORE, RpcTarget.All, m_ZonePlayerID, m_InitialDistanceFromZone);
        }
        else
        {
            SetupScore(m_ZonePlayerID, m_InitialDistanceFromZone);
        }
    }

    [PunRPC]
    private void SetupScore(int i_ZonePlayerID, float i_InitialDistFromZone)
    {
        float distForAchievement = m_IsSmall ? SMALL_ORB_DIST_ACHIEVEMENT : BIG_ORB_DIST_ACHIEVEMENT;
        // The achievement needs a shot distance at or beyond the threshold (10 for small, 8.5 for
        // big), the zone owner equal to the last blower, and that player being local.
        if (i_InitialDistFromZone >= distForAchievement && m_ZonePlayerID == m_LastBlownID)
        {
            MenuPlayerInfo info = PlayerManager.GetMenuInfoByID(m_LastBlownID);
            if (info != null && info.IsMine)
            {
                AchievementProcess.Process(AchievementID.Marbles_ScoreFromFarAway);
            }
        }

        if (OnlineManager.IsModifiable)
            CollectorLevelManager.Instance.OnOrbDestroyed(this);

        // Online, only the owner destroys the orb through the spawner. Unity destroys objects at
        // the end of the frame, so the code below still runs.
        if (OnlineManager.IsConnected)
        {
            if (IsMine)
                JALVIBEX.Spawner.Destroy(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }

        // Scoring happens only when the orb is in a player's zone. Online, only the owner reports
        // the score, while every client plays the hole sound.
        if (i_ZonePlayerID != -1)
        {
            if (OnlineManager.IsConnected)
            {
                if (photonView.IsMine)
                    OnlineManager.RemoteOnOrbInTube(i_ZonePlayerID, m_OrbValue, m_IsSmall, m_IsGolden);
            }
            else
            {
                CollectorLevelManager.Instance.OnOrbInTube(i_ZonePlayerID, m_OrbValue, m_IsSmall, m_IsGolden);
            }

            SoundID soundID;
            if (m_IsGolden)
                soundID = SoundID.marbles_golden_hole;
            else
                soundID = m_IsSmall ? SoundID.marbles_small_hole : SoundID.marbles_big_hole;

            WwiseManager.Play(soundID, gameObject);
        }
    }

    private void OnBlowUpdate(int i_LastPlayerID, Vector3 i_Force, bool i_IsAspireZone, bool i_IsPlayerZone)
    {
        // Records the shot distance when a blow comes from a player other than the current zone
        // owner, is not an aspire zone, and is a player zone.
        if (i_LastPlayerID != -1 && i_LastPlayerID != m_ZonePlayerID && !i_IsAspireZone && i_IsPlayerZone)
        {
            m_InitialDistanceFromZone = (CollectorLevelManager.Instance.GetSpawnPointByID(i_LastPlayerID).transform.position - transform.position).magnitude;
            m_LastBlownID = i_LastPlayerID;
        }
    }

    private void ProcessSpawnFX()
    {
        if (FXManager.Exists() && JALVIBEX.PoolManager.Exists())
        {
            string fxName = "";
            if (m_IsSmall)
                fxName = m_IsGolden ? "fxMarbleSpawn_Small_Golden" : "fxMarbleSpawn_Small";
            else
                fxName = m_IsGolden ? "fxMarbleSpawn_Big_Golden" : "fxMarbleSpawn_Big";

            FXManager.Instance.Spawn(fxName, transform.position);
        }
    }

    private void OnStuck(bool i_IsStuck)
    {
        if (i_IsStuck)
        {
            // Being stuck clears the zone ownership, the shot distance and the force boost, so a
            // carried orb starts fresh.
            m_ZonePlayerID = -1;
            m_InitialDistanceFromZone = -1f;
            m_AddBlowForceOrb.IncreaseForceMultiplier(false);
            m_AddBlowForceOrb.SetPlayerIDZone(-1);
            m_IsInZone = false;
            m_IsTouchingGround = false;
        }
    }

    public void ResetZoneID()
    {
        m_ZonePlayerID = -1;
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // The owner writes the state as a byte. Readers change state only when it differs from the
        // last value received.
        if (stream.IsWriting)
        {
            stream.SendNext((byte)m_SM.CurrentState);
        }
        else
        {
            byte state = (byte)stream.ReceiveNext();
            if (state != m_PreviousState)
            {
                ChangeState((State)state);
                m_PreviousState = state;
            }
        }
    }
}
