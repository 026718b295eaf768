/*
 * Drives a cannon through a four-state machine. It idles for a random time, sweeps its yaw 45
 * degrees to alternating sides of its starting rotation, and repeats this. PrepareShoot breaks the
 * cycle: the cannon turns toward a randomized aim above m_TargetPoint, fires a ball, then swings
 * back to its initial forward. IsAvailable reports whether the cannon is in Idle or Seek, the
 * states outside a shot. In Shooting, m_Timer times both the one-second aim and the half-second
 * pause after firing, and m_CanReturn tells the two phases apart.
 */
using UnityEngine;
using Photon.Pun;

public class BallCannon : MonoBehaviour
{
    private const float SHOOTING_TIME = 1f;
    private const float DELAY_RETURNING = .5f;
    private const float RETURNING_TIME = 1f;

    /// <summary>
    /// Serves both as the ± jitter added to the aim's horizontal components and as the 50%
    /// threshold for the coin flips in GetRandomForward.
    /// </summary>
    private const float RANDOM_DIRECTION_THRESHOLD = .5f;

    private const float MIN_SHOOT_VELOCITY = 15f;
    private const float MAX_SHOOT_VELOCITY = 30f;
    [SerializeField]
    private GameObject m_Ball;
    [SerializeField]
    private Transform m_Tip;

    [SerializeField]
    private Vector3 m_TargetPoint = Vector3.zero;
    private AnimationCurve m_MoveCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

    private const float MIN_IDLE_TIME = 1.5f;
    private const float MAX_IDLE_TIME = 2.5f;

    private const float MIN_SEEK_TIME = 3f;
    private const float MAX_SEEK_TIME = 4f;
    private const float SEEK_ANGLE = 45f;
    /// <summary>
    /// Flipped after each sweep, so consecutive Seek phases turn to opposite sides.
    /// </summary>
    private bool m_IsSeekingLeft;

    private const float MIN_HEIGHT = 6f;
    private const float MAX_HEIGHT = 10f;

    private float m_Timer;
    private float m_SeekTime;
    private bool m_CanReturn;

    private Vector3 m_InitialForward;
    private Vector3 m_StartForward;
    private Vector3 m_EndForward;

    private Quaternion m_StartRotation;
    private Quaternion m_InitialRotation;

    private JALVIBEX.StateMachine m_SM;

    public bool IsAvailable
    {
        // False until Awake has built the state machine.
        get { return m_SM != null && (m_SM.CurrentState == (int)State.Idle || m_SM.CurrentState == (int)State.Seek);}
    }

    private enum State
    {
        Idle,
        Seek,
        Shooting,
        Returning,
    }

    private void Awake()
    {
        InitSM();

        m_InitialForward = transform.forward;
        m_InitialRotation = transform.rotation;
    }

    private void Update()
    {
        m_SM.UpdateSM();
    }

    private void InitSM()
    {
        m_SM = new JALVIBEX.StateMachine();

        m_SM.AddState((int)State.Idle);
        m_SM.OnEnter((int)State.Idle, OnIdleEnter);
        m_SM.OnUpdate((int)State.Idle, OnIdleUpdate);

        m_SM.AddState((int)State.Seek);
        m_SM.OnEnter((int)State.Seek, OnSeekEnter);
        m_SM.OnUpdate((int)State.Seek, OnSeekUpdate);

        m_SM.AddState((int)State.Shooting);
        m_SM.OnEnter((int)State.Shooting, OnShootingEnter);
        m_SM.OnUpdate((int)State.Shooting, OnShootingUpdate);

        m_SM.AddState((int)State.Returning);
        m_SM.OnEnter((int)State.Returning, OnReturningEnter);
        m_SM.OnUpdate((int)State.Returning, OnReturningUpdate);

        m_SM.Init((int)State.Idle);
    }

    private void ChangeState(State i_State)
    {
        m_SM.ChangeState((int)i_State);
    }

    private void OnIdleEnter()
    {
        m_Timer = Random.Range(MIN_IDLE_TIME, MAX_IDLE_TIME);
    }
    private void OnIdleUpdate()
    {
        m_Timer -= Time.deltaTime;
        if (m_Timer <= 0f)
            ChangeState(State.Seek);
    }

    private void OnSeekEnter()
    {
        // m_Timer runs from 1 to 0 here, but it is reduced by deltaTime / m_SeekTime, so the sweep
        // lasts m_SeekTime seconds, between 3 and 4.
        m_Timer = SHOOTING_TIME;
        m_StartRotation = transform.rotation;
        m_SeekTime = Random.Range(MIN_SEEK_TIME, MAX_SEEK_TIME);
    }
    private void OnSeekUpdate()
    {
        Vector3 euler = m_InitialRotation.eulerAngles;
        euler.y += m_IsSeekingLeft ? -SEEK_ANGLE : SEEK_ANGLE;

        m_Timer -= Time.deltaTime / m_SeekTime;

        // As m_Timer falls from 1 to 0, the blend rises from 0 to 1. The rotation eases from its
        // value at entry to the initial rotation turned ±45 degrees in yaw. The target is always
        // measured from m_InitialRotation, so sweeps do not accumulate.
        transform.rotation = Quaternion.Slerp(m_StartRotation, Quaternion.Euler(euler), 1f - m_MoveCurve.Evaluate(m_Timer));

        if (m_Timer <= 0f)
        {
            m_IsSeekingLeft = !m_IsSeekingLeft;
            ChangeState(State.Idle);
        }
    }

    private void OnShootingEnter()
    {
        m_Timer = SHOOTING_TIME;
        m_StartForward = transform.forward;
        m_EndForward = GetRandomForward();
        m_CanReturn = false;
    }
    private void OnShootingUpdate()
    {
        m_Timer -= Time.deltaTime;

        if (!m_CanReturn)
        {
            // Eases the forward vector from its value at entry to the random aim over
            // SHOOTING_TIME; the turn stops once the shot has been fired.
            float t = m_MoveCurve.Evaluate(1f - m_Timer / SHOOTING_TIME);
            transform.forward = Vector3.Lerp(m_StartForward, m_EndForward, t);
        }

        if (m_Timer <= 0f)
        {
            if (m_CanReturn)
            {
                ChangeState(State.Returning);
            }
            else
            {
                // After firing, the timer is reused for a DELAY_RETURNING pause before the
                // Returning state starts.
                Shoot();
                m_CanReturn = true;
                m_Timer = DELAY_RETURNING;
            }
        }
    }

    public void PrepareShoot()
    {
        ChangeState(State.Shooting);
    }
    public void CancelShoot()
    {
        ChangeState(State.Returning);
        m_CanReturn = true;
        m_Timer = DELAY_RETURNING;
    }

    private void Shoot()
    {
        WwiseManager.Play(SoundID.cannon_firing, gameObject);
        Singleton<FXManager>.Instance.Spawn("fxCannonFiring", m_Tip.position, default(Quaternion));

        var spawned = JALVIBEX.Spawner.Spawn(m_Ball, m_Tip.position);

        // Speed is picked at random between 15 and 30 units per second, along the barrel's current
        // forward.
        Vector3 shootVelocity = transform.forward * Random.Range(MIN_SHOOT_VELOCITY, MAX_SHOOT_VELOCITY);

        // Online, the velocity is sent through the ball's OnlineDispatcher with the Velocity flag
        // instead of being set directly on its rigidbody.
        if (OnlineManager.IsConnected)
        {
            var dispatcher = spawned.GetComponent<OnlineDispatcher>();
            dispatcher.NetUpdateObject(-1, m_Tip.position, shootVelocity, true, (int)NetUpdateFlags.Velocity);
        }
        else
        {
            spawned.GetComponent<Rigidbody>().velocity = shootVelocity;
        }
    }

    private void OnReturningEnter()
    {
        m_Timer = RETURNING_TIME;
        m_StartForward = transform.forward;
        m_EndForward = m_InitialForward;
    }
    private void OnReturningUpdate()
    {
        m_Timer -= Time.deltaTime;

        float t = m_MoveCurve.Evaluate(1f - m_Timer / RETURNING_TIME);
        transform.forward = Vector3.Lerp(m_StartForward, m_EndForward, t);

        if (m_Timer <= 0f)
            ChangeState(State.Idle);
    }

    private Vector3 GetRandomForward()
    {
        // Aims from the cannon toward m_TargetPoint, lifted 6 to 10 units and jittered by up to
        // 0.5 on x and z.
        Vector3 direction = m_TargetPoint - transform.position;

        direction.y += Random.Range(MIN_HEIGHT, MAX_HEIGHT);
        direction.x += Random.Range(-RANDOM_DIRECTION_THRESHOLD, RANDOM_DIRECTION_THRESHOLD);
        direction.z += Random.Range(-RANDOM_DIRECTION_THRESHOLD, RANDOM_DIRECTION_THRESHOLD);

        // Keeps the aim from pointing nearly straight up. Example: the target lies under the
        // cannon and the jitter gives (0.2, 8, -0.1). Then |x|+|z| = 0.3 < 0.5, so one axis chosen
        // at random is set to ±0.5. If that is x, the result is (-0.5, 8, -0.1) or (0.5, 8, -0.1)
        // before normalizing.
        if (Mathf.Abs(direction.x) + Mathf.Abs(direction.z) < RANDOM_DIRECTION_THRESHOLD)
        {
            if (Random.value <= RANDOM_DIRECTION_THRESHOLD)
            {
                if (Random.value <= RANDOM_DIRECTION_THRESHOLD)
                    direction.x = -RANDOM_DIRECTION_THRESHOLD;
                else
                    direction.x = RANDOM_DIRECTION_THRESHOLD;
            }
            else
            {
                 if (Random.value <= RANDOM_DIRECTION_THRESHOLD)
                    direction.z = -RANDOM_DIRECTION_THRESHOLD;
                else
                    direction.z = RANDOM_DIRECTION_THRESHOLD;
            }
        }

        return direction.normalized;
    }
}
