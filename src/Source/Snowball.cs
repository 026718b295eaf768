/*
 * Runs a snowball that players hold, merge into bigger sizes and release, and that breaks on
 * players, walls, other snowballs, the ball or water. After release the ball flies without
 * gravity, and FixedUpdate hands it back to gravity once it slows, clearing its owner. Online,
 * only the owning client resolves collisions. Each outcome is sent to every client as a
 * DestroySnowball code, and that code picks the impact effect and sound. Stuck and Unstuck bracket
 * holding: Stuck locks the ball to the holder, and Unstuck starts a short homing window.
 */
using Photon.Pun;
using UnityEngine;
using Ei;

public class Snowball : AddBlowForceInteractable, ICombinable
{
    public const int MAX_COMBINE = 2;
    #region Constants
    /// <summary>
    /// Indexed by combine level minus one: level 1 uses scale 1.5 and mass 45, level 2 uses 2.3 and
    /// 85. Level 0 has no entry and keeps the prefab's scale and mass.
    /// </summary>
    private readonly float[] COMBINE_SCALE_MODIFIER = new float[MAX_COMBINE] { 1.5f, 2.3f };
    private readonly float[] COMBINE_MASS = new float[MAX_COMBINE] { 45f, 85f };
    /// <summary>
    /// Compared with a collision's squared relative speed. Outside player hits in snowball fight
    /// mode, slower contacts can only trigger the ball-contact branch.
    /// </summary>
    private const float DESTROY_THRESHOLD = 200f;
    /// <summary>
    /// Compared with the squared velocity in FixedUpdate, not with the speed.
    /// </summary>
    private const float MIN_VELOCITY_NO_GRAVITY = 80f;
    private const float WALLS_COLLISION_VEL_MODIFIER = 0.85f;
    private const float RAYCAST_CHECK = 0.25f;
    /// <summary>
    /// Angle in degrees between the velocity and the reversed contact normal; at or above this
    /// angle a wall hit breaks the snowball.
    /// </summary>
    private const float DESTROY_WALLS_ANGLE_THRESHOLD = 100f;
    /// <summary>
    /// Seconds of homing guidance after the local holder releases the ball.
    /// </summary>
    private const float HOMING_MAX_TIME = 0.75f;

    /// <summary>
    /// RPC method names, which must match the [PunRPC] method names below.
    /// </summary>
    private const string REMOTE_COMBINE = "RemoteCombine";
    private const string ON_BALL_COLLIDED = "OnBallCollided";
    private const string DESTROY_SNOWBALL = "DestroySnowball";

    private const string SPAWN_FX_NAME = "fxSnowball_Spawn";
    private const string FX_IMPACT_ENV = "fxSnowImpact_Env";
    private const string FX_IMPACT_PLAYER = "fxSnowImpact";
    private const string FX_IMPACT_PLAYER_BIG = "fxSnowImpact_Big";
    #endregion

    #region Attributes
    [Header("Snowball")]
    [SerializeField]
    private bool m_SpawnNew;
    [SerializeField]
    private int m_CombineLevel;

    /// <summary>
    /// -1 means no owning player; the value returns to -1 when the ball falls back under gravity.
    /// </summary>
    private int m_AssignedPlayerID = -1;
    private bool m_IsLocked;
    private bool m_IsStuck;
    private bool m_IsBeingDestroyed;
    /// <summary>
    /// Last line-check result toward a force zone source. While true, that zone's force is skipped
    /// and the ball is not pickable.
    /// </summary>
    private bool m_IsObjectObstructing;
    private int m_CheckCount;
    private float m_RaycastTimer;
    private float m_HomingTimer;
    /// <summary>
    /// Starts at -1 so the first free-flight check can never count as slowing down.
    /// </summary>
    private float m_PreviousVelSqrMag = -1;
    /// <summary>
    /// Recorded on each free-flight step; SetPreviousVelocity writes it back.
    /// </summary>
    private Vector3 m_PreviousVelocity;
    private AddBlowForceInteractable m_AddBlowForce;
    private HomingGuidance m_HomingGuidance;
    private TrailRenderer m_TrailRenderer;
    #endregion

    #region Properties
    public override bool IsPickable { get { return !m_IsObjectObstructing; } }
    /// <summary>
    /// Only fully combined snowballs can stun.
    /// </summary>
    protected override bool CanStun { get { return CombineLevel >= MAX_COMBINE; } }

    public bool SpawnNew { get { return m_SpawnNew; } }
    public bool IsAvailable { get { return !m_IsStuck && !m_IsLocked; } }
    public bool IsStuck { get { return m_IsStuck; } }
    public bool IsLocked { get { return m_IsLocked; } }
    public bool CanCombine { get { return m_CombineLevel < MAX_COMBINE; } }
    public int AssignedPlayerID { get { return m_AssignedPlayerID; } }
    public int CombineLevel { get { return m_CombineLevel; } }

    private bool IsSnowballMode { get { return GameModeManager.CurrentGameMode == GameMode.SnowBallFight; } }
    #endregion

    #region Unity Logic
    protected override void Awake()
    {
        base.Awake();
        m_TrailRenderer = GetComponentInChildren<TrailRenderer>();
        m_AddBlowForce = GetComponent<AddBlowForceInteractable>();
        m_HomingGuidance = GetComponent<HomingGuidance>();

        // Homing stays off until a local holder picks the ball up in Stuck.
        m_HomingGuidance.Pause();

        var aimAssist = GetComponent<AimAssist>();
        aimAssist.OverrideMaxDistance();
        aimAssist.m_OnDirectionChanged += OnDirectionChanged;

        // A prefab set to a non-zero level gets that level's scale and mass here. Passing -1 adds
        // nothing to the level and skips the growth sound.
        if (m_CombineLevel != 0)
        {
            IncreaseCombine(-1);
        }

        // Adds an environment-aware Wwise emitter only when the prefab has none.
        if (gameObject.GetComponent<AkGameObj>() == null)
        {
            AkGameObj akGameObj = gameObject.AddComponent<AkGameObj>();
            akGameObj.isEnvironmentAware = true;
            akGameObj.SetupEnvironment();
        }
    }

    protected override void Start()
    {
        base.Start();

        if (Singleton<FXManager>.Exists())
            Singleton<FXManager>.Instance.Spawn(SPAWN_FX_NAME, transform.position);
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        // Free flight: SetPhysics turned gravity off and nobody holds the ball.
        if (!m_Rigidbody.useGravity && !m_IsStuck)
        {
            m_PreviousVelocity = m_Rigidbody.velocity;
            float sqrMag = m_PreviousVelocity.sqrMagnitude;

            // Gravity returns after more than three checks with the ball almost still, or when it
            // slowed since the last step with squared speed at most 80. For example, 100 then 64
            // triggers it, but 64 then 100 does not.
            if ((m_CheckCount > 3 && sqrMag < 0.001f) || ((m_PreviousVelSqrMag > sqrMag) && sqrMag <= MIN_VELOCITY_NO_GRAVITY))
            {
                // Release drops the owner and lock, whitens the trail and keeps 40% of the
                // velocity.
                m_Rigidbody.useGravity = true;
                m_IsLocked = false;
                m_AssignedPlayerID = -1;
                m_TrailRenderer.material.SetColor("_TintColor", Color.white);
                m_Rigidbody.velocity *= 0.4f;
            }

            m_PreviousVelSqrMag = sqrMag;
            ++m_CheckCount;

            if (IsSnowballMode)
            {
                // Loses 0.5% of velocity per step in snowball fight mode.
                m_Rigidbody.velocity *= 0.995f;
            }
        }

        if (m_RaycastTimer > 0f)
        {
            m_RaycastTimer -= Time.fixedDeltaTime;
        }

        if (m_HomingTimer > 0f)
        {
            // Inside FixedUpdate, Unity's deltaTime equals the fixed step.
            m_HomingTimer -= Time.deltaTime;
            if (m_HomingTimer <= 0f)
            {
                m_HomingGuidance.Pause();
            }
        }
    }

    private void OnDestroy()
    {
        if (m_TrailRenderer != null)
        {
            // Reading .material gives the trail its own material copy, so that copy is destroyed
            // with the ball.
            Destroy(m_TrailRenderer.material);
        }
    }

    protected override void OnCollisionEnter(Collision i_Other)
    {
        // Keeps a breaking ball from handling more contacts, such as the second callback of an
        // offline two-snowball hit.
        if (m_IsBeingDestroyed)
            return;

        if (OnlineManager.IsConnected && !photonView.IsMine)
            return;

        base.OnCollisionEnter(i_Other);
        string objTag = i_Other.gameObject.tag;

        if (IsSnowballMode && objTag == ProjectUtils.PLAYER_TAG)
        {
            int playerID;
            // The level manager decides whether the hit counts and reports the hit player, or -1.
            if (SnowballLevelManager.Instance.OnBallCollided(this, i_Other.gameObject, out playerID))
            {
                if (playerID != -1)
                {
                    if (OnlineManager.IsConnected)
                        photonView.RPC(ON_BALL_COLLIDED, RpcTarget.All, AssignedPlayerID, playerID, m_CombineLevel + 1);
                    else
                        OnBallCollided(AssignedPlayerID, playerID, m_CombineLevel + 1);
                }

                // Player-hit codes are level plus one: a level 2 ball sends 3, which picks the big
                // impact effect.
                byte index = (byte)(m_CombineLevel + 1);

                if (OnlineManager.IsConnected)
                    photonView.RPC(DESTROY_SNOWBALL, RpcTarget.All, index);
                else
                    DestroySnowball(index);
            }
        }
        else if (i_Other.relativeVelocity.sqrMagnitude > DESTROY_THRESHOLD)
        {
            // In snowball-on-snowball hits, the smaller ball breaks itself in its own callback,
            // and the larger ball does nothing.
            if (objTag == ProjectUtils.SNOWBALL_TAG)
            {
                var other = i_Other.gameObject.GetComponent<Snowball>();
                if (other.CombineLevel > m_CombineLevel)
                {
                    // Environment break codes start at 4: a level 1 ball sends 4 + 1 = 5.
                    byte index = (byte)(MAX_COMBINE + 2);
                    index += (byte)m_CombineLevel;

                    if (OnlineManager.IsConnected)
                        photonView.RPC(DESTROY_SNOWBALL, RpcTarget.All, index);
                    else
                        DestroySnowball(index);

                    // Gives the larger ball back the velocity from its last free-flight step,
                    // before this contact.
                    other.SetPreviousVelocity();

                    if (IsSnowballMode)
                    {
                        if (other.m_AssignedPlayerID != -1)
                            ((PlayerSnowballScore)PlayerManager.GetPlayerGameScoreByID(other.m_AssignedPlayerID)).OnDestroyedOtherSnowball();
                    }
                }
                else if (other.CombineLevel == m_CombineLevel)
                {
                    // Equal sizes break both balls. The other ball is sent 255, which spawns the
                    // effect but plays no sound.
                    byte index = (byte)(MAX_COMBINE + 2);
                    index += (byte)m_CombineLevel;

                    if (OnlineManager.IsConnected)
                    {
                        photonView.RPC(DESTROY_SNOWBALL, RpcTarget.All, index);
                        other.photonView.RPC(DESTROY_SNOWBALL, RpcTarget.All, (byte)255);
                    }
                    else
                    {
                        DestroySnowball(index);
                        other.DestroySnowball(255);
                    }

                    // Both owners are credited for breaking a snowball.
                    if (IsSnowballMode)
                    {
                        if (m_AssignedPlayerID != -1)
                            ((PlayerSnowballScore)PlayerManager.GetPlayerGameScoreByID(m_AssignedPlayerID)).OnDestroyedOtherSnowball();

                        if (other.m_AssignedPlayerID != -1)
                            ((PlayerSnowballScore)PlayerManager.GetPlayerGameScoreByID(other.m_AssignedPlayerID)).OnDestroyedOtherSnowball();
                    }
                }
            }
            else if (!IsSnowballMode || objTag == ProjectUtils.SNOWBALL_WALLS_TAG)
            {
                // Snowball fight walls, or any fast contact in other modes.
                var normal = i_Other.contacts[0].normal;

                if (Vector3.Angle(m_Rigidbody.velocity, -normal) >= DESTROY_WALLS_ANGLE_THRESHOLD)
                {
                    // Same value as MAX_COMBINE + 2 + level.
                    byte index = (byte)(2 + m_CombineLevel + 2);

                    if (OnlineManager.IsConnected)
                        photonView.RPC(DESTROY_SNOWBALL, RpcTarget.All, index);
                    else
                        DestroySnowball(index);
                }
            }
        }
        else if (!IsSnowballMode && objTag.Equals(ProjectUtils.BALL_TAG) && i_Other.gameObject.layer != ProjectUtils.ENVIRONMENT_VALUE)
        {
            // Code 0 gives the environment effect, with the sound chosen by the ball's level.
            if (OnlineManager.IsConnected)
                photonView.RPC(DESTROY_SNOWBALL, RpcTarget.All, (byte)0);
            else
                DestroySnowball(0);
        }
    }

    protected override void OnForceZoneStay(ForceZone i_ForceZone)
    {
        if (IsSnowballMode)
        {
            if (m_RaycastTimer <= 0f)
            {
                // The linecast runs at most once per RAYCAST_CHECK seconds, and its result is
                // reused in between.
                m_IsObjectObstructing = Physics.Linecast(transform.position, i_ForceZone.SourcePosition, ProjectUtils.OBSTACLE);
                m_RaycastTimer = RAYCAST_CHECK;
            }
            if (m_IsObjectObstructing)
                return;

            // A locked ball only responds to its assigned player's zone.
            if (m_IsLocked && m_AssignedPlayerID != i_ForceZone.m_Data.m_LastPlayerID)
                return;
        }

        base.OnForceZoneStay(i_ForceZone);
    }
    #endregion

    #region Snowball Methods
    public void AssignPlayer(int i_PlayerID, bool i_Lock)
    {
        // Non-short-circuit OR: an unlocked ball takes any assignment, but a locked one only takes
        // a new locking assignment.
        if (!m_IsLocked | i_Lock)
        {
            m_AssignedPlayerID = i_PlayerID;
            m_IsLocked = i_Lock;

            if (m_TrailRenderer != null)
            {
                JALVIBEX.Player player = PlayerManager.GetPlayerByID(i_PlayerID);
                if (player != null)
                {
                    m_TrailRenderer.material.SetColor("_TintColor", AT.ColorScheme.GetColor(player.ColorScheme));
                }
            }
        }
    }

    private void OnDirectionChanged(Vector3 i_NewVelocity)
    {
        // Only the first aim-assist direction applies until Stuck clears the override, and its
        // vertical part is dropped.
        if (!m_AddBlowForce.IsDirectionOverride)
        {
            i_NewVelocity.y = 0f;
            m_AddBlowForce.OverrideDirection(true, i_NewVelocity);
        }
    }

    public void ChangeColliderLayer(bool i_DisablePlayerCollision)
    {
        // Finds the collider lazily when none is cached yet.
        if (m_Collider == null)
            m_Collider = GetComponentInChildren<Collider>();

        m_Collider.gameObject.layer = i_DisablePlayerCollision ? ProjectUtils.PLAYER_PASS_THROUGH_VALUE : ProjectUtils.INTERACTABLE_VALUE;
    }

    public void SetIsBeingDestroyed() { m_IsBeingDestroyed = true; }

    public void SetPreviousVelocity() { m_Rigidbody.velocity = m_PreviousVelocity; }

    /// <summary>
    /// Starts free flight: gravity goes off and the FixedUpdate slow-down checks restart. By
    /// default the vertical velocity is also zeroed.
    /// </summary>
    public void SetPhysics(bool i_OverrideY = true)
    {
        m_Rigidbody.useGravity = false;
        m_PreviousVelSqrMag = -1;
        m_CheckCount = 0;

        if (i_OverrideY)
        {
            var velocity = m_Rigidbody.velocity;
            velocity.y = 0f;
            m_Rigidbody.velocity = velocity;
        }
    }

    public void ForceDestroy()
    {
        // Online, the flag is set before the RPC so that contacts arriving before it runs are
        // ignored.
        if (OnlineManager.IsConnected)
        {
            m_IsBeingDestroyed = true;
            photonView.RPC(DESTROY_SNOWBALL, RpcTarget.All, (byte)0);
        }
        else
        {
            DestroySnowball(0);
        }
    }

    [PunRPC]
    private void OnBallCollided(int i_AttackingID, int i_ReceivingID, int i_Value)
    {
        // Runs on every client. It credits the attacker with the size value, counts a death for
        // the receiver and plays the hit sound for this client's level value.
        PlayerManager.GetPlayerByID(i_AttackingID).GetComponent<PlayerSnowballScore>().OnHitOpponent(i_Value, i_ReceivingID);
        SceneSingleton<StatsManager>.Instance.AddToStat(i_ReceivingID, StatsManager.StatsType.Death, 1);

        WwiseManager.Play( m_CombineLevel == 0 ? SoundID.global_object_snowball_hit_ball_lvl0_play : m_CombineLevel == 1 ? SoundID.global_object_snowball_hit_ball_lvl1_play : SoundID.global_object_snowball_hit_ball_lvl2_play, gameObject);
    }

    [PunRPC]
    private void DestroySnowball(byte i_CollisionType)
    {
        // Decodes the break code. 0 is environment at the ball's own level, and 1 to 3 are player
        // hits for levels 0 to 2, with 3 using the big effect. 4 and up are environment hits by
        // level, and 255 is silent.
        string fx = FX_IMPACT_ENV;
        SoundID soundType = SoundID.COUNT;

        if (i_CollisionType > 0)
        {
            if (i_CollisionType <= 3)
            {
                soundType = i_CollisionType == 1 ? SoundID.global_object_snowball_hit_ball_lvl0_play : i_CollisionType == 2 ? SoundID.global_object_snowball_hit_ball_lvl1_play : SoundID.global_object_snowball_hit_ball_lvl2_play;
                fx = i_CollisionType == 3 ? FX_IMPACT_PLAYER_BIG : FX_IMPACT_PLAYER;
            }
            else
            {
                soundType = i_CollisionType == 4 ? SoundID.global_object_snowball_hit_environment_lvl0_play : i_CollisionType == 5 ? SoundID.global_object_snowball_hit_environment_lvl1_play : SoundID.global_object_snowball_hit_environment_lvl2_play;
            }
        }
        else
        {
            soundType = m_CombineLevel == 0 ? SoundID.global_object_snowball_hit_environment_lvl0_play : m_CombineLevel == 1 ? SoundID.global_object_snowball_hit_environment_lvl1_play : SoundID.global_object_snowball_hit_environment_lvl2_play;
        }

        if(i_CollisionType != 255) WwiseManager.Play(soundType, gameObject);

        Singleton<FXManager>.Instance.Spawn(fx, transform.position);

        m_IsBeingDestroyed = true;

        if (IsSnowballMode)
        {
            // Only a client allowed to modify state removes the ball from the level manager.
            if (OnlineManager.IsModifiable)
                SnowballLevelManager.Instance.DestroyBall(this);
        }

        // Online, only the owner despawns the ball, as poolable; offline it is destroyed directly.
        if (OnlineManager.IsConnected)
        {
            if (photonView.IsMine)
                JALVIBEX.Spawner.Destroy(gameObject, isPoolable: true);
        }
        else
        {
            JALVIBEX.Spawner.Destroy(gameObject);
        }
    }

    protected override void OnWaterLevelReached()
    {
        // Online, only the owner reports reaching the water level.
        if (OnlineManager.IsConnected)
        {
            if (photonView.IsMine)
            {
                m_IsBeingDestroyed = true;
                photonView.RPC(DESTROY_SNOWBALL, RpcTarget.All, (byte)0);
            }
        }
        else
        {
            DestroySnowball(0);
        }
    }

    /// <summary>
    /// Merges this ball into the held one. The held ball grows by this ball's level plus one, and
    /// this ball breaks with code 0.
    /// </summary>
    public void Combine(int i_PlayerID, Rigidbody i_CurrentStuck)
    {
        if (i_CurrentStuck != null)
        {
            var other = i_CurrentStuck.GetComponentInParent<Snowball>();
            // Skipped when the held ball is already at max level or this ball is already breaking.
            if (other.CanCombine && !m_IsBeingDestroyed)
            {
                if (OnlineManager.IsConnected)
                    photonView.RPC(REMOTE_COMBINE, RpcTarget.All, m_CombineLevel, other.photonView.ViewID);
                else
                    other.IncreaseCombine(m_CombineLevel);

                if (OnlineManager.IsConnected)
                {
                    m_IsBeingDestroyed = true;
                    photonView.RPC(DESTROY_SNOWBALL, RpcTarget.All, (byte)0);
                }
                else
                {
                    DestroySnowball(0);
                }
            }
        }
    }

    public void IncreaseCombine(int i_CombineLevel)
    {
        if(i_CombineLevel != -1)
        {
            WwiseManager.Play(SoundID.global_object_snowball_gets_bigger, gameObject);
        }

        // Growth is level plus one. Level 0 into level 0 gives 1, level 1 into level 0 gives 2,
        // and level 1 into level 1 clamps to 2.
        m_CombineLevel += i_CombineLevel + 1;
        m_CombineLevel = Mathf.Clamp(m_CombineLevel, 0, MAX_COMBINE);

        transform.localScale = Vector3.one * COMBINE_SCALE_MODIFIER[m_CombineLevel - 1];
        m_Rigidbody.mass = COMBINE_MASS[m_CombineLevel - 1];
    }

    [PunRPC]
    private void RemoteCombine(int i_CombineLevel, int i_ViewID)
    {
        // Each client finds the held ball by view ID, and nothing grows if it is gone.
        var otherTransform = PhotonView.Find(i_ViewID);
        if (otherTransform != null)
        {
            otherTransform.GetComponent<Snowball>().IncreaseCombine(i_CombineLevel);
        }
    }
    #endregion

    #region IStickable
    public override void Stuck(int i_PlayerID, bool i_IsPlayerMine)
    {
        base.Stuck(i_PlayerID, i_IsPlayerMine);

        WwiseManager.Play(SoundID.global_object_snowball_pickup, gameObject);
        AssignPlayer(i_PlayerID, true);

        m_IsStuck = true;
        // Gravity goes off, but the vertical velocity is kept.
        SetPhysics(false);

        if (i_IsPlayerMine)
        {
            // Clears the direction override so the next aim-assist change applies again.
            m_AddBlowForce.OverrideDirection(false, Vector3.zero);
            m_HomingGuidance.Resume();
        }
    }

    public override void Unstuck(int i_PlayerID, bool i_IsPlayerMine)
    {
        base.Unstuck(i_PlayerID, i_IsPlayerMine);

        m_IsStuck = false;
        if (i_IsPlayerMine)
        {
            // A local release flattens the velocity and keeps homing on for HOMING_MAX_TIME. After
            // that, FixedUpdate pauses it.
            var velocity = m_Rigidbody.velocity;
            velocity.y = 0f;
            m_Rigidbody.velocity = velocity;
            m_HomingTimer = HOMING_MAX_TIME;
        }
    }
    #endregion
}
