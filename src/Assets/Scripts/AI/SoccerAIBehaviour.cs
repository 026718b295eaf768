/*
 * Splits a team's bots between two added states. In Attack the bot blows the ball towards the
 * opposite net, and in HoldZone it walks to the spot the level manager gives it. TakeDecision
 * always chooses between them with ShouldAttack, and online non-master clients skip it. Each state
 * re-runs that check every ROLE_CHECK_TIME through CheckRole, which shares m_RoleCheckTimer. When
 * the bot's role no longer matches its state, CheckRole calls TakeDecision to switch.
 */
using System.Collections.Generic;
using UnityEngine;

//Soccer and Hockey bot: the team's closest bot to the ball plays it towards the opposite net, the others hold their zone
public class SoccerAIBehaviour : AIBlowTargetBehaviour<SoccerAIBlowTarget>
{
    private enum SoccerState
    {
        Attack = (int)BaseState.COUNT,
        HoldZone,
    }

    private const float ROLE_CHECK_TIME = 0.5f;
    private const float ZONE_FOLLOW_TIME = 0.4f;

    private float m_RoleCheckTimer;
    private float m_ZoneTimer;

    protected override SoccerAIBlowTarget CreateBlowTarget()
    {
        return new SoccerAIBlowTarget(transform, m_AIControl);
    }

    protected override void InitSM()
    {
        base.InitSM();

        m_SM.AddState((int)SoccerState.Attack);
        m_SM.OnEnter((int)SoccerState.Attack, OnAttackEnter);
        m_SM.OnUpdate((int)SoccerState.Attack, OnAttackUpdate);
        m_SM.OnExit((int)SoccerState.Attack, ReleaseChargedBlow);

        m_SM.AddState((int)SoccerState.HoldZone);
        m_SM.OnEnter((int)SoccerState.HoldZone, OnHoldZoneEnter);
        m_SM.OnUpdate((int)SoccerState.HoldZone, OnHoldZoneUpdate);
        m_SM.OnExit((int)SoccerState.HoldZone, OnHoldZoneExit);
    }

    protected override void TakeDecision()
    {
        if (OnlineManager.IsConnected && !OnlineManager.IsMaster) { return; }

        m_SM.ChangeState((int)(ShouldAttack() ? SoccerState.Attack : SoccerState.HoldZone));
    }

    //On the ball: the closest of the team, or the goalie once the ball enters its area
    private bool ShouldAttack()
    {
        SoccerLevelManager level = SoccerLevelManager.Instance;
        // A missing or unreachable ball makes every bot hold its zone.
        if (level == null || level.CurrentBall == null || !level.CurrentBall.IsReachable)
        {
            return false;
        }

        level.GetPlayerPosition(m_PlayerID, out int zoneID);
        // A goalie attacks only while the ball is in its area, and it never joins the
        // closest-player race.
        if (zoneID == SoccerAIHelper.GOALIE_ZONE)
        {
            level.GetGoaliePosition(m_TeamID, out bool isBallInZone);
            return isBallInZone;
        }

        Vector3 ballPosition = level.CurrentBall.transform.position;
        float myDistance = (transform.position - ballPosition).sqrMagnitude;

        // Only a strictly closer mate returns false, so two mates at equal distance both attack.
        // Goalies and dead mates are left out of the comparison.
        List<JALVIBEX.Player> team = level.GetPlayersByTeam(m_TeamID);
        for (int i = 0; i < team.Count; i++)
        {
            JALVIBEX.Player mate = team[i];
            if (mate == null || mate.PlayerID == m_PlayerID || !mate.IsAlive)
            {
                continue;
            }

            level.GetPlayerPosition(mate.PlayerID, out int mateZone);
            if (mateZone == SoccerAIHelper.GOALIE_ZONE)
            {
                continue;
            }

            if ((mate.transform.position - ballPosition).sqrMagnitude < myDistance)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Returns true only when it has just switched state through TakeDecision, and the caller must
    /// then stop its own update. Between checks, and while the role still fits, it returns false.
    /// </summary>
    private bool CheckRole(bool i_IsAttacking)
    {
        m_RoleCheckTimer -= Time.deltaTime;
        if (m_RoleCheckTimer > 0f)
        {
            return false;
        }

        m_RoleCheckTimer = ROLE_CHECK_TIME;
        if (ShouldAttack() != i_IsAttacking)
        {
            TakeDecision();
            return true;
        }

        return false;
    }

    #region Attack
    private void OnAttackEnter()
    {
        // Starting at the full interval keeps a new role for at least 0.5 s before it is checked
        // again.
        m_RoleCheckTimer = ROLE_CHECK_TIME;
        m_BlowTarget.Reset();
    }

    private void OnAttackUpdate()
    {
        if (CheckRole(true))
        {
            return;
        }

        SoccerLevelManager level = SoccerLevelManager.Instance;
        GenericBall ball = level != null ? level.CurrentBall : null;
        if (ball == null)
        {
            ChangeState(BaseState.Decision);
            return;
        }

        // Aim is the flat direction from the ball to the opposite net line. Half of BallSize goes
        // along with the ball to the blow target.
        Vector3 toNet = level.GetOppositeNetLinePosition(m_TeamID) - ball.transform.position;
        toNet.y = 0f;

        m_BlowTarget.Process(toNet.normalized, ball, level.BallSize * 0.5f);
    }
    #endregion

    #region Hold Zone
    private void OnHoldZoneEnter()
    {
        m_RoleCheckTimer = ROLE_CHECK_TIME;
        // Zero lets the first update move the bot to its zone at once.
        m_ZoneTimer = 0f;

        //Standing in its zone is no sign of being stuck
        m_LockStuck = true;
    }

    private void OnHoldZoneExit()
    {
        // Restores stuck detection, which HoldZone turns off on entry.
        m_LockStuck = false;
    }

    private void OnHoldZoneUpdate()
    {
        if (CheckRole(false))
        {
            return;
        }

        // The zone spot is refreshed every ZONE_FOLLOW_TIME, so a moving position is followed in
        // 0.4 s steps rather than every frame.
        m_ZoneTimer -= Time.deltaTime;
        if (m_ZoneTimer > 0f || SoccerLevelManager.Instance == null)
        {
            return;
        }

        m_ZoneTimer = ZONE_FOLLOW_TIME;

        Vector3 position = SoccerLevelManager.Instance.GetPlayerPosition(m_PlayerID, out int zoneID);
        position.y = transform.position.y;
        SetTarget(position);
    }
    #endregion

    //Pushes an opponent that comes close, unless busy with the ball
    protected override void OnPlayerInZoneEnter(Transform i_ClosestPlayer)
    {
        // A bot on the ball ignores nearby players entirely.
        if (m_SM.CurrentState == (int)SoccerState.Attack)
        {
            return;
        }

        // Only opponents are pushed. A teammate, or an object with no Player component in its
        // parents, is ignored.
        JALVIBEX.Player player = i_ClosestPlayer.GetComponentInParent<JALVIBEX.Player>();
        if (player != null && player.TeamID != m_TeamID)
        {
            base.OnPlayerInZoneEnter(i_ClosestPlayer);
        }
    }
}
