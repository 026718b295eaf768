/*
 * Drives a computer-controlled player through a small state machine with Idle, Decision, Follow
 * and GetPowerup states. It runs only on the master or offline, and only while the player is
 * alive, grounded, unstunned and the game is in play. Decisions choose an opponent to chase, a
 * powerup to collect, or a random point to wander to, and movement and blow input go to the
 * sibling AIControl through SetTarget and SetBlow. Alongside the state machine, each update runs a
 * stuck check, a periodic attack-zone scan and a cap on blow length, and any of them can override
 * the current state. m_AIData must be set through SetupAIData before the first update that can
 * behave, since decisions read it.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;

public class AIBehaviour : MonoBehaviour
{
    #region Enums
    /// <summary>
    /// COUNT follows the last real value, so it equals the number of actions.
    /// </summary>
    protected enum BaseAction
    {
        Follow,
        Wander,
        Powerup,

        COUNT
    }

    /// <summary>
    /// The integer values double as state ids in m_SM, so this order fixes the ids passed to
    /// AddState and ChangeState.
    /// </summary>
    protected enum BaseState
    {
        Idle,
        Decision,
        Follow,
        GetPowerup,

        COUNT
    }
    #endregion

    #region Public Variables
    public int PlayerID { get { return m_PlayerID; } }

    /// <summary>
    /// Without a walkable area, picks a point inside a sphere of radius WALKABLE_RADIUS around the
    /// world origin, height included. With one, picks a point in the box's x/z extent at height
    /// zero, which SetTarget later snaps to the NavMesh.
    /// </summary>
    protected virtual Vector3 RandomAvailablePosition
    {
        get
        {
            if (!m_WalkableArea.HasValue)
            {
                return UnityEngine.Random.insideUnitSphere * WALKABLE_RADIUS;
            }
            else
            {
                Bounds walkableBounds = m_WalkableArea.Value;
                return new Vector3(UnityEngine.Random.Range(walkableBounds.min.x, walkableBounds.max.x), 0f, UnityEngine.Random.Range(walkableBounds.min.z, walkableBounds.max.z));
            }
        }
    }

    /// <summary>
    /// Gate for all per-frame AI work in Update; while it is false, the state machine and every
    /// timer are frozen.
    /// </summary>
    protected bool CanBehave { get { return m_Player.IsAlive && m_Player.IsTouchingGround && !m_IsStunned && GameManager.IsInGameState; } }

    /// <summary>
    /// Subclasses can change how long a blow may be held before CheckMaxBlow releases it.
    /// </summary>
    protected virtual float MaxBlowTime { get { return MAX_BLOW_TIME; } }
    #endregion

    #region Constants
    protected const float SPHERE_PLAYER_CHECK_SIZE = 10f;
    protected const float MAX_FOLLOW_TIME = 5f;
    protected const float MAX_BLOW_TIME = 2f;
    protected const float POWERUP_SPHERE_CHECK = 10f;
    protected const float ATTACK_RADIUS = 3f;

    private const float STUCK_TIME = 0.5f;
    private const float STUCK_THRESHOLD = 1f;
    private const float TARGET_FOLLOW_CHECK_FREQUENCY = 0.4f;
    private const float OPTIMAL_ATTACK_DISTANCE = 0.75f;
    private const float PLAYER_ATTACK_ZONE_FREQUENCY = 0.5f;
    private const float WALKABLE_RADIUS = 10f;
    private const float POWERUP_CHECK_TIME = 0.25f;
    #endregion

    #region Protected Variables
    /// <summary>
    /// Shared scratch buffer for both overlap queries, so at most four colliders are considered and
    /// each query overwrites the previous results.
    /// </summary>
    protected readonly Collider[] m_ColliderResults = new Collider[4];

    protected bool m_IsBlowing;
    /// <summary>
    /// When true, the attack-zone scan in CheckIfPlayerInZone is skipped.
    /// </summary>
    protected bool m_LockDecision;
    /// <summary>
    /// When true, CheckIfStuck is skipped.
    /// </summary>
    protected bool m_LockStuck;
    /// <summary>
    /// Countdown shared by the Idle, Decision and Follow states. Its initial -1 lets
    /// OnDecisionEnter skip the wait on the very first decision.
    /// </summary>
    protected float m_Timer = -1f;

    protected int m_PlayerID;

    protected TeamID m_TeamID;
    protected BaseAIData m_AIData;

    protected JALVIBEX.StateMachine m_SM = null;
    protected AIControl m_AIControl;
    protected Transform m_TargetToFollow;
    protected Rigidbody m_Rigidbody;
    #endregion

    #region Private Variables
    private bool m_IsStunned;

    private float m_StuckTimer;
    private float m_FollowCheckTimer;
    private float m_BlowCheckTimer;
    private float m_PlayerInAttackZoneTimer;
    private float m_BlowChargeTimer;
    /// <summary>
    /// Null until SetWalkableArea is called, which switches RandomAvailablePosition from the sphere
    /// fallback to these bounds.
    /// </summary>
    private Bounds? m_WalkableArea;

    /// <summary>
    /// Player found in the attack zone on an earlier scan; drives the enter, stay and exit
    /// callbacks.
    /// </summary>
    private Transform m_LastPlayerInZone;

    private JALVIBEX.Player m_Player;
    #endregion

    #region Unity Methods
    /// <summary>
    /// Caches sibling components and subscribes to spawn, stun and blow events, so the GameObject
    /// is expected to carry AIControl, Player, Stun, Rigidbody and Blow.
    /// </summary>
    protected virtual void Awake()
    {
        m_AIControl = GetComponent<AIControl>();

        m_Player = GetComponent<JALVIBEX.Player>();
        m_Player.m_OnSpawn += OnSpawn;

        GetComponent<Stun>().RegisterOnStun(OnStun);

        m_Rigidbody = GetComponent<Rigidbody>();

        Blow blow = GetComponent<Blow>();
        blow.m_OnBlowStart += OnBlowStart;
        blow.m_OnBlowEnd += OnBlowEnd;
    }

    protected virtual void Start()
    {
        InitSM();
    }

    protected virtual void OnDestroy()
    {
        if (m_Player != null)
        {
            m_Player.m_OnSpawn -= OnSpawn;
        }
    }

    /// <summary>
    /// Online clients leave the AI to the master. The state machine updates first, and the stuck,
    /// zone and max-blow checks that follow may override the state it just chose.
    /// </summary>
    protected virtual void Update()
    {
        if (OnlineManager.IsConnected && !OnlineManager.IsMaster) { return; }

        if (CanBehave)
        {
            m_SM.UpdateSM();

            CheckIfStuck();
            CheckIfPlayerInZone();
            CheckMaxBlow();
        }
    }
    #endregion

    #region Primary Methods
    /// <summary>
    /// The player id is used to recognise this player in overlap hits and is passed to
    /// GetRandomPlayerByID; the team defaults to NONE.
    /// </summary>
    public virtual void Setup(int i_PlayerID, TeamID i_TeamID = TeamID.NONE)
    {
        m_PlayerID = i_PlayerID;
        m_TeamID = i_TeamID;
    }

    public virtual void SetupAIData(BaseAIData i_AIData)
    {
        m_AIData = i_AIData;
    }

    public void SetWalkableArea(Bounds i_WalkableArea)
    {
        m_WalkableArea = i_WalkableArea;
    }

    /// <summary>
    /// GetPowerup has no enter callback because TargetPowerup sets the target before switching.
    /// Starting in Decision with m_Timer still at -1 means the first update takes a decision at
    /// once.
    /// </summary>
    protected virtual void InitSM()
    {
        m_SM = new JALVIBEX.StateMachine();

        //Idle State
        m_SM.AddState((int)BaseState.Idle);
        m_SM.OnEnter((int)BaseState.Idle, OnIdleEnter);
        m_SM.OnUpdate((int)BaseState.Idle, OnIdleUpdate);

        //Decision State
        m_SM.AddState((int)BaseState.Decision);
        m_SM.OnEnter((int)BaseState.Decision, OnDecisionEnter);
        m_SM.OnUpdate((int)BaseState.Decision, OnDecisionUpdate);

        //Follow State
        m_SM.AddState((int)BaseState.Follow);
        m_SM.OnEnter((int)BaseState.Follow, OnFollowEnter);
        m_SM.OnUpdate((int)BaseState.Follow, OnFollowUpdate);
        m_SM.OnExit((int)BaseState.Follow, OnFollowExit);

        //GetPowerup State
        m_SM.AddState((int)BaseState.GetPowerup);
        m_SM.OnUpdate((int)BaseState.GetPowerup, OnGetPowerupUpdate);
        m_SM.OnExit((int)BaseState.GetPowerup, OnGetPowerupExit);

        //Start with a decision
        m_SM.Init((int)BaseState.Decision);
    }

    protected void ChangeState(BaseState i_State)
    {
        m_SM.ChangeState((int)i_State);
    }
    #endregion

    #region Idle State
    private void OnIdleEnter()
    {
        m_Timer = POWERUP_CHECK_TIME;
    }

    /// <summary>
    /// Every POWERUP_CHECK_TIME (0.25 s) it rolls m_GetPowerupChanceWhenIdle. A hit with a powerup
    /// in range switches to GetPowerup; otherwise the wander continues until OnWanderDone.
    /// </summary>
    protected virtual void OnIdleUpdate()
    {
        m_Timer -= Time.deltaTime;

        if (m_Timer <= 0f)
        {
            m_Timer = POWERUP_CHECK_TIME;

            if (TargetPowerup(m_AIData.m_GetPowerupChanceWhenIdle)) { return; }
        }
    }
    #endregion

    #region  Decision State
    /// <summary>
    /// Waits DecisionTime before deciding, except while m_Timer is still at its initial -1. For
    /// example, with a DecisionTime of 1, TakeDecision runs about one second after re-entering
    /// Decision.
    /// </summary>
    void OnDecisionEnter()
    {
        if (m_Timer != -1f)
        {
            m_Timer = m_AIData.DecisionTime;
        }
    }

    void OnDecisionUpdate()
    {
        m_Timer -= Time.deltaTime;

        if (m_Timer <= 0f)
        {
            TakeDecision();
        }
    }

    /// <summary>
    /// Defaults to wandering. A roll under m_FollowChance tries a random player within 10 units.
    /// Only if m_TargetToFollow is still null, a roll under m_AttackChance takes a player from
    /// PlayerManager. m_TargetToFollow is not cleared first, so a target left from an earlier
    /// Follow also skips the attack roll. Example: a follow roll of 0.2 against a chance of 0.3
    /// with nobody in range still allows the attack roll.
    /// </summary>
    protected virtual void TakeDecision()
    {
        if (OnlineManager.IsConnected && !OnlineManager.IsMaster) { return; }

        BaseAction chosenAction = BaseAction.Wander;

        if (UnityEngine.Random.value <= m_AIData.m_FollowChance)
        {
            m_TargetToFollow = GetClosestPlayer(SPHERE_PLAYER_CHECK_SIZE);

            if (m_TargetToFollow != null)
            {
                chosenAction = BaseAction.Follow;
            }
        }

        if (m_TargetToFollow == null && UnityEngine.Random.value <= m_AIData.m_AttackChance)
        {
            JALVIBEX.Player randomPlayer = PlayerManager.Instance.GetRandomPlayerByID(m_PlayerID);

            if (randomPlayer != null)
            {
                m_TargetToFollow = randomPlayer.transform;
                chosenAction = BaseAction.Follow;
            }
        }

        switch (chosenAction)
        {
            case BaseAction.Follow:
                {
                    ChangeState(BaseState.Follow);
                }
                break;
            case BaseAction.Wander:
                {
                    // Wandering first gives m_GetPowerupChance a try; on success the state is
                    // already GetPowerup, so returning keeps Wander from overriding it.
                    if (TargetPowerup(m_AIData.m_GetPowerupChance)) { return; }
                    Wander();
                }
                break;
        }
    }

    /// <summary>
    /// Reaching the random point calls OnWanderDone, which returns to Decision; until then the AI
    /// sits in Idle.
    /// </summary>
    protected void Wander()
    {
        Vector3 randomPosition = RandomAvailablePosition;

        SetTarget(randomPosition, OnWanderDone);

        ChangeState(BaseState.Idle);
    }

    protected void OnWanderDone()
    {
        ChangeState(BaseState.Decision);
    }
    #endregion

    #region Follow State
    /// <summary>
    /// A chase lasts at most MAX_FOLLOW_TIME (5 s), and the first charge window comes from the
    /// data's BlowChargeTime.
    /// </summary>
    private void OnFollowEnter()
    {
        m_Timer = MAX_FOLLOW_TIME;
        m_BlowChargeTimer = m_AIData.BlowChargeTime;
    }

    /// <summary>
    /// Repaths toward the target every 0.4 s. Within ATTACK_RADIUS (3 units) the blow button is
    /// held. While held, it is released when the charge timer runs out, when the target is within
    /// 0.75 units, or when the target leaves the radius. Because a release returns early, the next
    /// frame within 3 units presses again, so blows repeat while the target stays close.
    /// </summary>
    protected virtual void OnFollowUpdate()
    {
        FollowTarget(m_TargetToFollow);

        m_Timer -= Time.deltaTime;

        if (m_Timer <= 0f)
        {
            ReleaseBlow();
            ChangeState(BaseState.Decision);
            return;
        }

        if (m_AIControl.GetBlowButton)
        {
            m_BlowChargeTimer -= Time.deltaTime;

            if (m_BlowChargeTimer <= 0f || IsClosestInDistance(OPTIMAL_ATTACK_DISTANCE))
            {
                ReleaseBlow();
                return;
            }
        }

        if (IsClosestInDistance(ATTACK_RADIUS))
        {
            m_AIControl.SetBlow(true);
        }
        else if (m_AIControl.GetBlowButton)
        {
            ReleaseBlow();
        }
    }

    /// <summary>
    /// Ensures the blow button is not left held when Follow is left for any other state.
    /// </summary>
    private void OnFollowExit()
    {
        if (m_AIControl.GetBlowButton) { ReleaseBlow(); }
    }
    #endregion

    #region GetPowerup State
    /// <summary>
    /// Re-targets the powerup's position every frame; once it is null or inactive, a fresh decision
    /// is taken immediately.
    /// </summary>
    private void OnGetPowerupUpdate()
    {
        if (m_TargetToFollow == null || !m_TargetToFollow.gameObject.activeSelf)
        {
            TakeDecision();
        }
        else
        {
            SetTarget(m_TargetToFollow.position);
        }
    }

    /// <summary>
    /// Clears the powerup reference so that later null checks on m_TargetToFollow, such as the one
    /// before the attack roll, start fresh.
    /// </summary>
    private void OnGetPowerupExit()
    {
        m_TargetToFollow = null;
    }
    #endregion

    #region Secondary Methods
    /// <summary>
    /// Returns true only when the roll passes and a powerup is found, by which point the state is
    /// already GetPowerup. A threshold of 1 always passes the roll.
    /// </summary>
    private bool TargetPowerup(float i_RandomThreshold = 0.5f)
    {
        if (UnityEngine.Random.value <= i_RandomThreshold)
        {
            Transform closestPowerup = GetClosestPowerup(POWERUP_SPHERE_CHECK);

            if (closestPowerup != null)
            {
                m_TargetToFollow = closestPowerup;
                ChangeState(BaseState.GetPowerup);

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Straight-line distance including height; with no target it is false.
    /// </summary>
    private bool IsClosestInDistance(float i_Distance)
    {
        if (m_TargetToFollow == null) { return false; }

        return (m_TargetToFollow.position - transform.position).magnitude <= i_Distance;
    }

    /// <summary>
    /// Also re-arms the next charge window to a random 0.1 s up to MAX_BLOW_TIME, so blows within
    /// one chase vary in length.
    /// </summary>
    protected virtual bool ReleaseBlow()
    {
        m_BlowChargeTimer = UnityEngine.Random.Range(0.1f, MAX_BLOW_TIME);

        m_AIControl.SetBlow(false);

        return true;
    }
    #endregion

    #region Protected Methods
    /// <summary>
    /// Returns a randomly chosen overlap hit, not the nearest one, and index 0 is never chosen. If
    /// the chosen hit belongs to this player, the hit just below it is used. Example: with 3 hits
    /// the index is 1 or 2, and if 2 is this player, hit 1 is returned. Fewer than two hits give
    /// null.
    /// </summary>
    protected virtual Transform GetClosestPlayer(float i_Radius = POWERUP_SPHERE_CHECK)
    {
        int itemCount = Physics.OverlapSphereNonAlloc(transform.position, i_Radius, m_ColliderResults, ProjectUtils.PLAYER_CHECK);

        if (itemCount > 1)
        {
            //Avoid own player
            int index = UnityEngine.Random.Range(1, itemCount);
            JALVIBEX.Player player = m_ColliderResults[index].GetComponentInParent<JALVIBEX.Player>();
            if (player != null && player.PlayerID == m_PlayerID)
            {
                index = index == 0 ? index + 1 : index - 1;
            }

            return m_ColliderResults[index].transform;
        }

        return null;
    }

    /// <summary>
    /// Picks a random hit among the powerup-layer colliders and needs at least two hits. A collider
    /// named "ReverbZone" is swapped for a neighbour when there are three or more hits, and gives
    /// null otherwise. Example: with 2 hits where index 1 is ReverbZone, null is returned.
    /// </summary>
    protected virtual Transform GetClosestPowerup(float i_Radius = POWERUP_SPHERE_CHECK)
    {
        int itemCount = Physics.OverlapSphereNonAlloc(transform.position, i_Radius, m_ColliderResults, ProjectUtils.POWERUP);

        if (itemCount > 1)
        {
            int index = UnityEngine.Random.Range(0, itemCount);
            Transform closestPowerup = m_ColliderResults[index].transform;
            if (closestPowerup.name.Equals("ReverbZone"))
            {
                if (itemCount > 2)
                {
                    if (index == 0)
                    {
                        closestPowerup = m_ColliderResults[index + 1].transform;
                    }
                    else
                    {
                        closestPowerup = m_ColliderResults[index - 1].transform;
                    }
                }
                else
                {
                    closestPowerup = null;
                }
            }

            return closestPowerup;
        }

        return null;
    }

    /// <summary>
    /// Repaths at most once per 0.4 s. The timer starts at zero, so the first call paths at once.
    /// </summary>
    protected void FollowTarget(Transform i_Target)
    {
        if (i_Target != null)
        {
            m_FollowCheckTimer -= Time.deltaTime;

            if (m_FollowCheckTimer <= 0f)
            {
                m_FollowCheckTimer = TARGET_FOLLOW_CHECK_FREQUENCY;
                SetTarget(i_Target.position);
            }
        }
    }

    /// <summary>
    /// With the default, a pending wander callback fires and sends the AI back to Decision; OnStun
    /// passes false to avoid that.
    /// </summary>
    protected void CancelTarget(bool i_CallOnDestinationReached = true)
    {
        m_AIControl.CancelTarget(i_CallOnDestinationReached);
    }

    protected void SetTarget(Vector3 i_Position, Action i_OnTargetReached = null, bool i_UseNavMesh = true)
    {
        m_AIControl.SetTarget(i_Position, i_OnTargetReached, i_UseNavMesh);
    }

    /// <summary>
    /// Outside Follow, moving at 1 unit/s or slower (squared speed ≤ 1) forces a new decision. The
    /// timer starts at zero, so the first slow frame triggers immediately; later it takes
    /// STUCK_TIME (0.5 s) of slowness, and any faster frame resets it.
    /// </summary>
    private void CheckIfStuck()
    {
        if (!m_LockStuck && m_SM.CurrentState != (int)BaseState.Follow)
        {
            if (m_Rigidbody.velocity.sqrMagnitude <= STUCK_THRESHOLD)
            {
                m_StuckTimer -= Time.deltaTime;

                if (m_StuckTimer <= 0f)
                {
                    m_StuckTimer = STUCK_TIME;

                    ChangeState(BaseState.Decision);
                }
            }
            else
            {
                m_StuckTimer = STUCK_TIME;
            }
        }
    }

    /// <summary>
    /// Every 0.5 s, scans the 3-unit attack radius and turns the result into callbacks. A first
    /// sighting calls enter only. Later scans that still find someone call stay with the player
    /// first seen, even if a different one is returned. An empty scan calls exit and forgets the
    /// player.
    /// </summary>
    protected virtual void CheckIfPlayerInZone()
    {
        if (!m_LockDecision)
        {
            m_PlayerInAttackZoneTimer -= Time.deltaTime;

            if (m_PlayerInAttackZoneTimer <= 0f)
            {
                m_PlayerInAttackZoneTimer = PLAYER_ATTACK_ZONE_FREQUENCY;

                Transform playerInZone = GetClosestPlayer(ATTACK_RADIUS);

                if (playerInZone != null)
                {
                    if (m_LastPlayerInZone == null)
                    {
                        m_LastPlayerInZone = playerInZone;
                        OnPlayerInZoneEnter(playerInZone);

                        return;
                    }
                }
                else if (m_LastPlayerInZone != null)
                {
                    OnPlayerInZoneExit(m_LastPlayerInZone);

                    m_LastPlayerInZone = null;

                    return;
                }

                if (m_LastPlayerInZone != null)
                {
                    OnPlayerInZoneStay(m_LastPlayerInZone);
                }
            }
        }
    }

    protected void ResetMaxBlowCheck()
    {
        m_BlowCheckTimer = MaxBlowTime;
    }
    #endregion

    #region Blow Events
    /// <summary>
    /// Starts the MaxBlowTime cap, which CheckMaxBlow counts down while m_IsBlowing is true.
    /// </summary>
    protected virtual void OnBlowStart()
    {
        m_IsBlowing = true;

        ResetMaxBlowCheck();
    }

    protected virtual void OnBlowEnd(float i_NormalizedTime, float i_InputChargeTime)
    {
        m_IsBlowing = false;
    }

    /// <summary>
    /// Once the cap expires, ReleaseBlow runs every frame until OnBlowEnd clears m_IsBlowing.
    /// </summary>
    private void CheckMaxBlow()
    {
        if (m_IsBlowing)
        {
            m_BlowCheckTimer -= Time.deltaTime;

            if (m_BlowCheckTimer <= 0f)
            {
                ReleaseBlow();
            }
        }
    }
    #endregion

    #region Player Zone Check
    /// <summary>
    /// Rolls m_FollowChance again to chase the newcomer, interrupting whatever state is current.
    /// </summary>
    protected virtual void OnPlayerInZoneEnter(Transform i_ClosestPlayer)
    {
        if (UnityEngine.Random.value <= m_AIData.m_FollowChance)
        {
            m_TargetToFollow = i_ClosestPlayer;
            ChangeState(BaseState.Follow);
        }
    }

    protected virtual void OnPlayerInZoneExit(Transform i_ClosestPlayer)
    {
    }

    protected virtual void OnPlayerInZoneStay(Transform i_ClosestPlayer)
    {
    }
    #endregion

    #region Player Events
    /// <summary>
    /// Drops the current path, firing any wander callback, and decides at once. This happens only
    /// after AI data is set, since TakeDecision reads it.
    /// </summary>
    private void OnSpawn()
    {
        if (m_AIData != null)
        {
            CancelTarget();
            TakeDecision();
        }
    }
    #endregion

    #region Events
    /// <summary>
    /// While stunned, CanBehave is false. The path is dropped without its callback, so the state is
    /// left unchanged for when the stun ends.
    /// </summary>
    private void OnStun(bool i_IsStunned, int i_PlayerID)
    {
        m_IsStunned = i_IsStunned;

        if (m_IsStunned)
        {
            CancelTarget(false);
        }
    }
    #endregion
}
