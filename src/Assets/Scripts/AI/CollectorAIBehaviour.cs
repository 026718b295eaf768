/*
 * State machine bot that adds an Orb state to the base behaviour. When deciding, and only offline
 * or on the master client, it takes the closest orb for its player and enters Orb if it also has a
 * base; otherwise the base decision runs. In Orb it pushes the orb toward its base with the blow
 * target, looks for a closer orb every second while empty handed, and goes back to deciding when
 * the orb is gone, lies in its own zone, or eight seconds pass. Leaving Orb releases a charged
 * blow.
 */
using UnityEngine;

//Marble Thief bot: goes for the closest orb that is not yet in its base and brings it there
public class CollectorAIBehaviour : AIBlowTargetBehaviour<CollectorAIBlowTarget>
{
    private enum CollectorState
    {
        /// <summary>
        /// Numbering continues after the base states, so this state's id cannot collide with
        /// theirs.
        /// </summary>
        Orb = (int)BaseState.COUNT,
    }

    private const float ORB_CHECK_TIME = 1f;
    private const float MAX_ORB_TIME = 8f;
    private const float CARRY_BLOW_TIME = 4f;
    private const float BEHIND_ORB_DISTANCE = 1f;

    private float m_OrbCheckTimer;
    private float m_StateTimer;
    private Transform m_BaseTransform;
    private CollectorOrb m_TargetOrb;

    /// <summary>
    /// While holding an orb, the blow may charge for up to 4 s instead of the base limit.
    /// </summary>
    protected override float MaxBlowTime => m_IsHolding ? CARRY_BLOW_TIME : MAX_BLOW_TIME;

    protected override void Awake()
    {
        base.Awake();
        // No callback is given; only m_IsHolding follows the orb being held.
        WatchHeld<CollectorOrb>(null);
    }

    protected override CollectorAIBlowTarget CreateBlowTarget()
    {
        return new CollectorAIBlowTarget(transform, m_AIControl);
    }

    public void SetBase(Transform i_BaseTransform)
    {
        m_BaseTransform = i_BaseTransform;
        m_BlowTarget.SetBase(i_BaseTransform);
    }

    protected override void InitSM()
    {
        base.InitSM();

        m_SM.AddState((int)CollectorState.Orb);
        m_SM.OnEnter((int)CollectorState.Orb, OnOrbEnter);
        m_SM.OnUpdate((int)CollectorState.Orb, OnOrbUpdate);
        m_SM.OnExit((int)CollectorState.Orb, ReleaseChargedBlow);
    }

    protected override void TakeDecision()
    {
        // An online client that is not master decides nothing here, not even the base decision.
        if (OnlineManager.IsConnected && !OnlineManager.IsMaster) { return; }

        m_TargetOrb = GetOrb();
        if (m_BaseTransform != null && m_TargetOrb != null)
        {
            m_SM.ChangeState((int)CollectorState.Orb);
            return;
        }

        base.TakeDecision();
    }

    private CollectorOrb GetOrb()
    {
        CollectorLevelManager level = CollectorLevelManager.Instance;
        return level != null ? level.GetClosestOrb(transform.position, m_PlayerID) : null;
    }

    #region Orb
    private void OnOrbEnter()
    {
        // Both timers restart on every entry, so each attempt gets its own eight seconds.
        m_StateTimer = MAX_ORB_TIME;
        m_OrbCheckTimer = ORB_CHECK_TIME;
        m_BlowTarget.Reset();
    }

    private void OnOrbUpdate()
    {
        m_StateTimer -= Time.deltaTime;

        // An orb whose zone player is this bot already sits in its base, which ends the attempt.
        if (m_TargetOrb == null || m_TargetOrb.ZonePlayerID == m_PlayerID || m_StateTimer <= 0f)
        {
            ChangeState(BaseState.Decision);
            return;
        }

        //While empty handed, an orb that came closer is worth more
        if (!m_IsHolding)
        {
            m_OrbCheckTimer -= Time.deltaTime;
            if (m_OrbCheckTimer <= 0f)
            {
                m_OrbCheckTimer = ORB_CHECK_TIME;

                // A null result keeps the current target, and a closer orb replaces it.
                CollectorOrb closest = GetOrb();
                if (closest != null)
                {
                    m_TargetOrb = closest;
                }
            }
        }

        // The orb-to-base direction on the ground plane is the wanted push direction, with
        // BEHIND_ORB_DISTANCE passed as the target modifier.
        Vector3 toBase = m_BaseTransform.position - m_TargetOrb.transform.position;
        toBase.y = 0f;

        m_BlowTarget.Process(toBase.normalized, m_TargetOrb.transform, BEHIND_ORB_DISTANCE);
    }
    #endregion

    #region Events
    protected override void OnPlayerInZoneEnter(Transform i_ClosestPlayer)
    {
        // While in Orb, a player entering the zone does not interrupt the run to the base.
        if (m_SM.CurrentState != (int)CollectorState.Orb)
        {
            base.OnPlayerInZoneEnter(i_ClosestPlayer);
        }
    }
    #endregion
}
