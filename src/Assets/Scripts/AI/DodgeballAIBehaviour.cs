/*
 * Team bot with two states on top of the base ones. When deciding, offline or on the master only,
 * it throws if already holding a bomb, otherwise goes for a random ball available to its team,
 * otherwise wanders; while idle it checks every half second whether a ball is available and
 * decides again. GoToBall drives the blow target at the ball with the enemy side as direction and
 * gives up after six seconds or once the ball is unavailable, and picking a ball up jumps to
 * Throw. Throw turns toward an opponent on the far side, or else straight across, and releases
 * once facing within THROW_DOT or after two seconds.
 */
using UnityEngine;

//Dodgeball bot: catches the bombs that land on its side and throws them over to the other team
public class DodgeballAIBehaviour : AIBlowTargetBehaviour<DodgeballAIBlowTarget>
{
    private enum DodgeballState
    {
        GoToBall = (int)BaseState.COUNT,
        Throw,
    }

    private const float BALL_CHECK_TIME = 0.5f;
    private const float MAX_GO_TO_BALL_TIME = 6f;
    private const float MAX_HOLD_TIME = 2f;
    private const float THROW_DOT = 0.9f;
    private const float AIM_DISTANCE = 2f;

    private float m_BallCheckTimer;
    private float m_StateTimer;
    private Dodgeball m_TargetBall;

    /// <summary>
    /// Gives -1 with no target, as during Throw, and the ball's instance id otherwise.
    /// </summary>
    public int TargetBallID => m_TargetBall != null ? m_TargetBall.GetInstanceID() : -1;

    //Blue plays on the negative x side, red on the positive one
    private Vector3 EnemySideDirection => m_TeamID == TeamID.Red ? Vector3.left : Vector3.right;

    protected override void Awake()
    {
        base.Awake();
        // Picking up a Dodgeball sets m_IsHolding and calls OnBallHeld.
        WatchHeld<Dodgeball>(OnBallHeld);
    }

    protected override DodgeballAIBlowTarget CreateBlowTarget()
    {
        return new DodgeballAIBlowTarget(transform, m_AIControl);
    }

    protected override void InitSM()
    {
        base.InitSM();

        m_SM.AddState((int)DodgeballState.GoToBall);
        m_SM.OnEnter((int)DodgeballState.GoToBall, OnGoToBallEnter);
        m_SM.OnUpdate((int)DodgeballState.GoToBall, OnGoToBallUpdate);
        m_SM.OnExit((int)DodgeballState.GoToBall, OnGoToBallExit);

        m_SM.AddState((int)DodgeballState.Throw);
        m_SM.OnEnter((int)DodgeballState.Throw, OnThrowEnter);
        m_SM.OnUpdate((int)DodgeballState.Throw, OnThrowUpdate);
    }

    protected override void TakeDecision()
    {
        if (OnlineManager.IsConnected && !OnlineManager.IsMaster) { return; }

        // A bot already holding a ball goes straight to Throw without looking for another.
        if (m_IsHolding)
        {
            m_SM.ChangeState((int)DodgeballState.Throw);
            return;
        }

        // The ball is drawn at random on each call, so it may differ from the ball found by the
        // idle check that led here.
        m_TargetBall = DodgeballLevelManager.Exists() ? DodgeballLevelManager.Instance.GetRandomBall(m_TeamID) : null;
        if (m_TargetBall != null)
        {
            m_SM.ChangeState((int)DodgeballState.GoToBall);
            return;
        }

        Wander();
    }

    protected override void OnIdleUpdate()
    {
        base.OnIdleUpdate();

        // Idle runs this check every 0.5 s, and it calls TakeDecision only when the manager has a
        // ball for this team.
        m_BallCheckTimer -= Time.deltaTime;
        if (m_BallCheckTimer <= 0f)
        {
            m_BallCheckTimer = BALL_CHECK_TIME;

            if (DodgeballLevelManager.Exists() && DodgeballLevelManager.Instance.GetRandomBall(m_TeamID) != null)
            {
                TakeDecision();
            }
        }
    }

    #region Go To Ball
    private void OnGoToBallEnter()
    {
        m_StateTimer = MAX_GO_TO_BALL_TIME;
        m_BlowTarget.Reset();
    }

    private void OnGoToBallUpdate()
    {
        m_StateTimer -= Time.deltaTime;

        // The attempt ends when the ball is gone, is no longer available to this team, or six
        // seconds have passed.
        if (m_TargetBall == null || !m_TargetBall.IsAvailable(m_TeamID) || m_StateTimer <= 0f)
        {
            ChangeState(BaseState.Decision);
            return;
        }

        m_BlowTarget.Process(EnemySideDirection, m_TargetBall);
    }

    private void OnGoToBallExit()
    {
        // A charged blow is released only when leaving empty handed; while holding, the blow is
        // left for Throw to release.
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
        // Clearing the target makes TargetBallID read -1 while throwing.
        m_TargetBall = null;
    }

    private void OnThrowUpdate()
    {
        if (!m_IsHolding)
        {
            ChangeState(BaseState.Decision);
            return;
        }

        Vector3 aim = EnemySideDirection;
        JALVIBEX.Player opponent = TeamLevelManager.Exists() ? TeamLevelManager.Instance.GetRandomPlayerOppositeTeam(m_TeamID) : null;
        if (opponent != null)
        {
            Vector3 toOpponent = opponent.transform.position - transform.position;
            toOpponent.y = 0f;
            // An opponent is aimed at only when on the enemy side of the bot. For a red bot, whose
            // enemy side is -x, an opponent at larger x gives a negative dot product, so the aim
            // stays straight along -x.
            if (Vector3.Dot(toOpponent.normalized, EnemySideDirection) > 0f)
            {
                aim = toOpponent.normalized;
            }
        }

        // A point 2 units along the aim serves as the target, turning the bot toward it.
        SetTarget(transform.position + aim * AIM_DISTANCE, null, false);

        m_StateTimer -= Time.deltaTime;
        // THROW_DOT 0.9 means facing within about 26 degrees of the aim, and otherwise the ball
        // goes when the 2 s timer runs out.
        if (Vector3.Dot(transform.forward, aim) >= THROW_DOT || m_StateTimer <= 0f)
        {
            ReleaseBlow();
            ChangeState(BaseState.Decision);
        }
    }
    #endregion

    #region Events
    private void OnBallHeld()
    {
        // A pickup while the bot cannot behave leaves the state unchanged, and TakeDecision later
        // sends it to Throw.
        if (CanBehave)
        {
            m_SM.ChangeState((int)DodgeballState.Throw);
        }
    }

    //The other team stands behind the net: no chasing the players around
    protected override void OnPlayerInZoneEnter(Transform i_ClosestPlayer)
    {
    }
    #endregion
}
