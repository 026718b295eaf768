/*
 * Adds two states to the blow-target bot: fetching a random free snowball and throwing a held one
 * at the closest opponent. TakeDecision goes to Throw whenever m_IsHolding is set. Otherwise it
 * goes to GetBall when the level manager offers a ball, and else to the base decision. Online
 * non-master clients skip deciding. A held handler registered in Awake also jumps to Throw as soon
 * as a ball is held. Both states use m_StateTimer as their time budget before returning to
 * Decision.
 */
using System.Collections.Generic;
using UnityEngine;

//Snowball fight bot: vacuums a free snowball, turns to the closest opponent and throws it
public class SnowballAIBehaviour : AIBlowTargetBehaviour<SnowballAIBlowTarget>
{
    private enum SnowballState
    {
        GetBall = (int)BaseState.COUNT,
        Throw,
    }

    private const float MAX_GET_BALL_TIME = 6f;
    private const float MAX_HOLD_TIME = 3f;
    /// <summary>
    /// Cosine limit for the throw: the bot must face within about 18 degrees of the flat direction
    /// to its target.
    /// </summary>
    private const float THROW_DOT = 0.95f;
    private const float THROW_RANGE = 12f;
    private const float HOLD_BLOW_TIME = 4f;

    private float m_StateTimer;
    private Snowball m_TargetBall;

    /// <summary>
    /// While a ball is held, the blow-time limit becomes HOLD_BLOW_TIME instead of the base
    /// MAX_BLOW_TIME.
    /// </summary>
    protected override float MaxBlowTime => m_IsHolding ? HOLD_BLOW_TIME : MAX_BLOW_TIME;

    protected override void Awake()
    {
        base.Awake();
        // Registers OnBallHeld so Throw starts when a Snowball is held, not only at the next
        // decision.
        WatchHeld<Snowball>(OnBallHeld);
    }

    protected override SnowballAIBlowTarget CreateBlowTarget()
    {
        return new SnowballAIBlowTarget(transform, m_AIControl);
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

        if (m_IsHolding)
        {
            m_SM.ChangeState((int)SnowballState.Throw);
            return;
        }

        // The ball is picked once here and kept in m_TargetBall for the whole GetBall state.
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

    /// <summary>
    /// Leaving without the ball releases any charged blow. When the ball is held, nothing is
    /// released here, so Throw can release the blow itself.
    /// </summary>
    private void OnGetBallExit()
    {
        if (!m_IsHolding)
        {
            ReleaseChargedBlow();
        }
    }
    #endregion

    #region Throw
    private void OnThrowEnter()
    {
        m_StateTimer = MAX_HOLD_TIME;
        m_TargetBall = null;
        // The opponent is chosen on entry and re-picked only if that reference becomes null.
        m_TargetToFollow = GetClosestOpponent();
    }

    private void OnThrowUpdate()
    {
        // Losing the ball without a throw ends the state at once.
        if (!m_IsHolding)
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

            // Throws only when both tests pass. For example, at 10 units away and facing within
            // the 0.95 cosine it throws, while at 14 units it keeps walking in.
            if (toTarget.magnitude <= THROW_RANGE && Vector3.Dot(transform.forward, toTarget.normalized) >= THROW_DOT)
            {
                ReleaseBlow();
                ChangeState(BaseState.Decision);
                return;
            }
        }

        // After MAX_HOLD_TIME of holding, the ball is thrown wherever the bot faces, even when no
        // opponent was found.
        if (m_StateTimer <= 0f)
        {
            ReleaseBlow();
            ChangeState(BaseState.Decision);
        }
    }

    /// <summary>
    /// Returns the nearest living player other than this bot, skipping teammates when the bot has a
    /// team, or null when nobody qualifies. Squared distances are compared because only their order
    /// matters.
    /// </summary>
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
    private void OnBallHeld()
    {
        if (CanBehave)
        {
            m_SM.ChangeState((int)SnowballState.Throw);
        }
    }

    protected override void OnPlayerInZoneEnter(Transform i_ClosestPlayer)
    {
        // The base reaction to a nearby player is suppressed while holding or fetching a ball, so
        // it cannot interrupt either.
        if (!m_IsHolding && m_SM.CurrentState != (int)SnowballState.GetBall)
        {
            base.OnPlayerInZoneEnter(i_ClosestPlayer);
        }
    }
    #endregion
}
