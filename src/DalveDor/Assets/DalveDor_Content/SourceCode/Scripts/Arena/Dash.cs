/*
 * Moves a player a fixed distance in a short burst when the dash button is pressed, using a
 * two-state machine that ticks from Update and FixedUpdate. Idle reads the control's direction and
 * button and counts down a cooldown. Dash lerps the rigidbody toward a target each physics step,
 * stops early at solid obstacles, then hands back a small velocity. Setup supplies the control and
 * hooks the spawn, death and stun events, which block input or force the Idle state. m_OnDash
 * reports true when a dash starts and false when it ends.
 */
using System;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Video;

[Group("Gameplay", int.MaxValue, int.MaxValue, 1f, 1f, 1f)]
public class Dash : MonoBehaviour
{
    /// <summary>
    /// The dash covers DASH_DISTANCE units in DASH_TIME seconds of physics steps. DASH_INPUT_DELAY
    /// is the cooldown, restarted each time Idle is entered.
    /// </summary>
    private const float DASH_TIME = .15f;
    private const float DASH_DISTANCE = 4f;
    private const float DASH_INPUT_DELAY = .9f;

    private const float RAY_DISTANCE = .5f;
    /// <summary>
    /// Layer mask shared by all instances and built once, on the first Awake; -1 marks it as not
    /// yet built.
    /// </summary>
    private static int m_RayLayer = -1;

    public Action<bool> m_OnDash;

    private bool m_IsDead;
    private bool m_IsStunned;
    private int m_PlayerID;
    private int m_ColorScheme;

    private float m_DashTimer;
    private float m_DashInputTimer;
    private Vector3 m_DashInitial;
    private Vector3 m_DashTarget;

    private Vector3 m_TargetDirection;
    private Vector3 m_InputDirection;

    private BaseBoneReferences m_BoneReferences;
    private Rigidbody m_Rigidbody;
    private BaseControl m_Control;
    private JALVIBEX.StateMachine m_SM;

    private enum State
    {
        Idle,
        Dash,
    }

    private bool GetObstacleInFront(Vector3 i_SourcePos)
    {
        // Casts from a quarter unit above the given position along m_TargetDirection. That field
        // is set only in OnDashEnter, so a check made from Idle uses the direction of the previous
        // dash.
        return Physics.Raycast(i_SourcePos + Vector3.up * .25f, m_TargetDirection, RAY_DISTANCE, m_RayLayer);
    }

    private bool GetObstacleInFront(Vector3 i_SourcePos, out RaycastHit i_Hit)
    {
        return Physics.Raycast(i_SourcePos + Vector3.up * .25f, m_TargetDirection, out i_Hit, RAY_DISTANCE, m_RayLayer);
    }

    private void Awake()
    {
        // Update and FixedUpdate, and so the state machine, do not tick until the component is
        // enabled again.
        this.enabled = false;

        if (m_RayLayer == -1)
        {
            m_RayLayer = ProjectUtils.ALL_PLAYERS
                       | ProjectUtils.OBSTACLE
                       | ProjectUtils.GROUND
                       | ProjectUtils.ENVIRONMENT
                       | ProjectUtils.PLAYER_BLUE_WALL
                       | ProjectUtils.PLAYER_RED_WALL
                       | ProjectUtils.INTERACTABLE;
        }

        m_BoneReferences = GetComponent<BaseBoneReferences>();
        m_Rigidbody = GetComponent<Rigidbody>();
        m_InputDirection = transform.forward;

        InitSM();
    }

    private void Update()
    {
        m_SM.UpdateSM();
    }
    private void FixedUpdate()
    {
        m_SM.FixedUpdateSM();
    }

    public void SetControl(BaseControl i_Control)
    {
        m_Control = i_Control;
    }

    private void InitSM()
    {
        m_SM = new JALVIBEX.StateMachine();

        m_SM.AddState((int)State.Idle);
        m_SM.OnEnter((int)State.Idle, OnIdleEnter);
        m_SM.OnUpdate((int)State.Idle, OnIdleUpdate);

        m_SM.AddState((int)State.Dash);
        m_SM.OnEnter((int)State.Dash, OnDashEnter);
        m_SM.OnFixedUpdate((int)State.Dash, OnDashFixedUpdate);
        m_SM.OnExit((int)State.Dash, OnDashExit);

        m_SM.Init((int)State.Idle);
    }

    private void ChangeState(State i_State)
    {
        m_SM.ChangeState((int)i_State);
    }

    private void OnIdleEnter()
    {
        m_DashInputTimer = DASH_INPUT_DELAY;
    }
    private void OnIdleUpdate()
    {
        // The cooldown keeps counting while stunned or dead; only the input is ignored.
        if (m_DashInputTimer > 0f)
            m_DashInputTimer -= Time.deltaTime;

        if (!m_IsStunned && !m_IsDead)
        {
            // A stick below 0.1 magnitude leaves the last direction in place, so releasing the
            // stick does not zero the dash direction.
            if (m_Control.Direction.sqrMagnitude > .01f)
                m_InputDirection = m_Control.Direction;

            if (m_Control.GetDashButtonDown)
            {
                // A dash is refused during the cooldown, while players are locked, or when an
                // obstacle lies within RAY_DISTANCE ahead.
                if (m_DashInputTimer > 0f
                 || PlayerManager.PlayersLocked
                 || GetObstacleInFront(transform.position))
                {
                    return;
                }
                ChangeState(State.Dash);
            }
        }
    }

    private void OnDashEnter()
    {
        m_OnDash?.Invoke(true);

        var uiData = UIData.Load<UIData>(UIID.DashMaterials);
        var fxDash = Singleton<FXManager>.Instance.Spawn("fxPlayer_Dash", m_BoneReferences);
        var trails = fxDash.GetComponentsInChildren<TrailRenderer>(true);

        for (int i = 0; i < trails.Length; ++i)
        {
            if (trails[i].name != "Trail_Lines_Hor")
                trails[i].sharedMaterial = uiData.GetMaterialAt(m_ColorScheme);
        }

        UIData.Unload(uiData);

        Singleton<JALVIBEX.PoolManager>.Instance.Despawn(fxDash, .4f);

        // m_DashTimer runs from 1 down to 0 and serves as the interpolation parameter. The target
        // lies DASH_DISTANCE along the normalized last input.
        m_DashTimer = 1f;
        m_DashInitial = m_Rigidbody.position;
        m_TargetDirection = m_InputDirection.normalized;
        m_DashTarget = m_Rigidbody.position + m_TargetDirection * DASH_DISTANCE;
        transform.forward = m_TargetDirection;
    }
    private void OnDashFixedUpdate()
    {
        // With a 0.02 s fixed step, each tick removes 0.02 / 0.15 ≈ 0.133, so the dash lasts 8
        // steps. On the last step the timer goes negative, and Vector3.Lerp clamps t to 1, so the
        // player lands exactly on the target.
        m_DashTimer -= Time.fixedDeltaTime / DASH_TIME;

        Vector3 finalPos = Vector3.Lerp(m_DashInitial, m_DashTarget, 1f - m_DashTimer);
        if (GetObstacleInFront(finalPos, out RaycastHit hit))
        {
            // Static colliders and solid kinematic bodies end the dash at once. A dynamic body or
            // a kinematic trigger ahead only holds the position for this step, while the timer
            // keeps running.
            if (hit.rigidbody == null || (hit.rigidbody.isKinematic && !hit.collider.isTrigger))
            {
                m_DashTimer = 0f;
            }
        }
        else
        {
            m_Rigidbody.position = Vector3.Lerp(m_DashInitial, m_DashTarget, 1f - m_DashTimer);
        }

        if (m_DashTimer <= 0f)
            ChangeState(State.Idle);
    }
    private void OnDashExit()
    {
        // Leaves the player moving at 5 units per second in the held direction, or stopped if no
        // direction is held.
        m_Rigidbody.velocity = m_Control.Direction.sqrMagnitude > .01f ? m_Control.Direction.normalized * 5f : Vector3.zero;
        m_OnDash?.Invoke(false);
    }

    public void Setup(int i_PlayerID, int i_ColorScheme, BaseControl i_Control)
    {
        m_PlayerID = i_PlayerID;
        m_ColorScheme = i_ColorScheme;
        m_Control = i_Control;

        var player = GetComponent<JALVIBEX.Player>();
        player.m_OnSpawn += OnSpawn;
        player.m_OnDeath += OnDeath;

        var stunScript = GetComponent<Stun>();
        stunScript.RegisterOnStun(OnStun);
    }

    private void OnSpawn()
    {
        m_IsDead = false;
        m_InputDirection = transform.forward;
    }
    private void OnDeath(int i_PlayerID)
    {
        m_IsDead = true;
        ChangeState(State.Idle);
    }
    private void OnStun(bool i_IsStunned, int i_PlayerID)
    {
        m_IsStunned = i_IsStunned;
        if (m_IsStunned)
            ChangeState(State.Idle);
    }
}
