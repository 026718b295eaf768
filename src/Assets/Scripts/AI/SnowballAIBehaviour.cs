using System.Collections.Generic;
using UnityEngine;

//Snowball fight bot: vacuums a free snowball, turns to the closest opponent and throws it
public class SnowballAIBehaviour : AIBehaviour
{
    private enum SnowballState
    {
        GetBall = (int)BaseState.COUNT,
        Throw,
    }

    private const float MAX_GET_BALL_TIME = 6f;
    private const float MAX_HOLD_TIME = 3f;
    private const float THROW_DOT = 0.95f;
    private const float THROW_RANGE = 12f;
    private const float HOLD_BLOW_TIME = 4f;

    private bool m_HasBall;
    private float m_StateTimer;
    private Snowball m_TargetBall;
    private SnowballAIBlowTarget m_BlowTarget;

    protected override float MaxBlowTime => m_HasBall ? HOLD_BLOW_TIME : MAX_BLOW_TIME;

    protected override void Awake()
    {
        base.Awake();

        m_BlowTarget = new SnowballAIBlowTarget(transform, m_AIControl);
        m_BlowTarget.RegisterOnBlowCanRelease(OnBlowCanRelease);

        Aspire aspire = GetComponent<Aspire>();
        aspire.RegisterOnObjectStuck(OnObjectStuck);
        aspire.RegisterOnObjectUnStuck(OnObjectUnstuck);
    }

    public override void SetupAIData(BaseAIData i_AIData)
    {
        base.SetupAIData(i_AIData);
        m_BlowTarget.SetData(i_AIData);
    }

    protected override void InitSM()
    {
        base.InitSM();

        m_SM.AddState((int)SnowballState.GetBall);
        m_SM.OnEnter((int)SnowballState.GetBall, OnGetBallEnter);
        m_SM.OnUpdate((int)SnowballState.GetBall, OnGetBallUpdate);
        m_SM.OnExit((int)SnowballState.GetBall, OnGetBallExit);

        m_SM.AddState((int)SnowballState.Throw);
        m_SM.OnEnter((int)SnowballState.Throw, OnThrowEnter);
        m_SM.OnUpdate((int)SnowballState.Throw, OnThrowUpdate);
    }

    protected override void TakeDecision()
    {
        if (OnlineManager.IsConnected && !OnlineManager.IsMaster) { return; }

        if (m_HasBall)
        {
            m_SM.ChangeState((int)SnowballState.Throw);
            return;
        }

        m_TargetBall = SnowballLevelManager.Instance != null ? SnowballLevelManager.Instance.GetRandomBall : null;
        if (m_TargetBall != null)
        {
            m_SM.ChangeState((int)SnowballState.GetBall);
            return;
        }

        base.TakeDecision();
    }

    #region Get Ball
    private void OnGetBallEnter()
    {
        m_StateTimer = MAX_GET_BALL_TIME;
        m_BlowTarget.Reset();
    }

    private void OnGetBallUpdate()
    {
        m_StateTimer -= Time.deltaTime;

        if (m_TargetBall == null || !m_TargetBall.IsAvailable || m_StateTimer <= 0f)
        {
            ChangeState(BaseState.Decision);
            return;
        }

        m_BlowTarget.Process(Vector3.zero, m_TargetBall.transform);
    }

    private void OnGetBallExit()
    {
        if (!m_HasBall && m_AIControl.GetBlowButton)
        {
            ReleaseBlow();
        }
    }
    #endregion

    #region Throw
    private void OnThrowEnter()
    {
        m_StateTimer = MAX_HOLD_TIME;
        m_TargetBall = null;
        m_TargetToFollow = GetClosestOpponent();
    }

    private void OnThrowUpdate()
    {
        if (!m_HasBall)
        {
            ChangeState(BaseState.Decision);
            return;
        }

        m_StateTimer -= Time.deltaTime;

        if (m_TargetToFollow == null)
        {
            m_TargetToFollow = GetClosestOpponent();
        }

        if (m_TargetToFollow != null)
        {
            Vector3 toTarget = m_TargetToFollow.position - transform.position;
            toTarget.y = 0f;

            //Closes in until in range, else just turns to face the target
            Vector3 destination = toTarget.magnitude > THROW_RANGE ? m_TargetToFollow.position : transform.position + toTarget.normalized;
            destination.y = transform.position.y;
            SetTarget(destination, null, false);

            if (toTarget.magnitude <= THROW_RANGE && Vector3.Dot(transform.forward, toTarget.normalized) >= THROW_DOT)
            {
                ReleaseBlow();
                ChangeState(BaseState.Decision);
                return;
            }
        }

        if (m_StateTimer <= 0f)
        {
            ReleaseBlow();
            ChangeState(BaseState.Decision);
        }
    }

    private Transform GetClosestOpponent()
    {
        Transform closest = null;
        float closestDistance = float.PositiveInfinity;

        List<InGamePlayerInfo> players = PlayerManager.InGamePlayers;
        for (int i = 0; i < players.Count; i++)
        {
            JALVIBEX.Player player = players[i].m_Player;
            if (player == null || player.PlayerID == m_PlayerID || !player.IsAlive)
            {
                continue;
            }

            if (m_TeamID != TeamID.NONE && player.TeamID == m_TeamID)
            {
                continue;
            }

            float distance = (player.transform.position - transform.position).sqrMagnitude;
            if (distance < closestDistance)
            {
                closestDistance = distance;
                closest = player.transform;
            }
        }

        return closest;
    }
    #endregion

    #region Events
    private void OnBlowCanRelease()
    {
        ReleaseBlow();
    }

    private void OnObjectStuck(Rigidbody i_Rigidbody)
    {
        if (i_Rigidbody != null && i_Rigidbody.GetComponent<Snowball>() != null)
        {
            m_HasBall = true;

            if (CanBehave)
            {
                m_SM.ChangeState((int)SnowballState.Throw);
            }
        }
    }

    private void OnObjectUnstuck(Rigidbody i_Rigidbody)
    {
        m_HasBall = false;
    }

    protected override void OnPlayerInZoneEnter(Transform i_ClosestPlayer)
    {
        if (!m_HasBall && m_SM.CurrentState != (int)SnowballState.GetBall)
        {
            base.OnPlayerInZoneEnter(i_ClosestPlayer);
        }
    }
    #endregion
}
