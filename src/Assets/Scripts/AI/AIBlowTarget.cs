/*
 * Steers an AI player to a spot behind a target, so that blowing pushes the target along a
 * requested direction, and presses and releases the blow button through AIControl. Process
 * recomputes that spot each frame. When the player is on the wrong side, it can switch to moving
 * straight at the target off the NavMesh. Registered callbacks run when a blow starts and when it
 * may be released. SetData supplies the charge time read whenever a blow starts.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

public class AIBlowTarget
{
    #region Constants
    private const float DISTANCE_THRESHOLD = 7.5f;
    private const float OPTIMAL_DOT_DIRECTION = 0.85f;
    private const float OPTIMAL_TARGET_DISTANCE = 0.7f;
    private const float TOO_FAR_THRESHOLD = 35f;
    private const float BLOW_COOLDOWN = 0.2f;
    private const float ROTATING_COOLDOWN = 0.3f;
    private const float GOING_TOWARDS_THRESOLD = 0.050f;
    private const float TOO_CLOSE_TIME = 1.5f;
    #endregion

    #region Protected Variables
    protected AIControl m_AIControl;
    protected BaseAIData m_AIData;

    protected Transform m_Transform;
    #endregion

    #region Private Variables
    private bool m_IsRotating;

    private float m_BlowTimer;
    private float m_BlowCooldownTimer;
    private float m_RotatingTimer;
    private float m_TooCloseTimer = TOO_CLOSE_TIME;

    private Action m_OnBlowCanRelease;
    private Action m_OnBlowStart;
    #endregion

    #region Primary Methods
    public AIBlowTarget(Transform i_Transform, AIControl i_AIControl)
    {
        m_Transform = i_Transform;
        m_AIControl = i_AIControl;
    }

    /// <summary>
    /// A null or unreachable ball cancels the current path, firing its destination callback, and
    /// returns false.
    /// </summary>
    public virtual bool IsTargetReachable(GenericBall i_Ball)
    {
        if (i_Ball == null || !i_Ball.IsReachable)
        {
            m_AIControl.CancelTarget(true);
            return false;
        }

        return true;
    }

    public virtual void Process(Vector3 i_OptimalDirection, GenericBall i_Target, float i_TargetModifier = 1f)
    {
        if (!IsTargetReachable(i_Target))
        {
            m_AIControl.CancelTarget();
            return;
        }

        Process(i_OptimalDirection, i_Target.transform, i_TargetModifier);
    }

    /// <summary>
    /// The spot lies behind the target along -i_OptimalDirection, at 0.7 plus i_TargetModifier
    /// units. Example: a target at the origin with direction +x and modifier 1 gives (-1.7, 0, 0).
    /// isDistanceOk means the player already approaches from behind (dot ≥ 0.85).
    /// </summary>
    public virtual void Process(Vector3 i_OptimalDirection, Transform i_Target, float i_TargetModifier = 1f)
    {
        m_RotatingTimer -= Time.deltaTime;

        Vector3 targetAway = -i_OptimalDirection;

        Vector3 optimalPosition = i_Target.position + (targetAway * OPTIMAL_TARGET_DISTANCE) + (targetAway * i_TargetModifier);

        bool useNavMesh = true;

        Vector3 dirToClosest = i_Target.position - m_Transform.position;
        float dirToClosestMagnitude = dirToClosest.sqrMagnitude;
        dirToClosest.Normalize();

        float dotDirection = Vector3.Dot(dirToClosest, i_OptimalDirection);

        bool isDistanceOk = dotDirection >= OPTIMAL_DOT_DIRECTION;
        bool unreachable = m_IsRotating || !NavMeshUtils.IsPointReachable(optimalPosition);
        // The squared distance is compared with 7.5 × modifier, so with modifier 1, being more
        // than about 2.74 units from the spot clears rotating and restarts its 0.3 s cooldown.
        if ((m_Transform.position - optimalPosition).sqrMagnitude > (DISTANCE_THRESHOLD * i_TargetModifier))
        {
            m_RotatingTimer = ROTATING_COOLDOWN;
            m_IsRotating = false;
        }

        Vector3 dirClosestToOptima = (i_Target.position - optimalPosition).normalized;
        if (isDistanceOk || !unreachable || m_IsRotating)
        {
            Vector3 nomalizedPos = m_Transform.position;
            nomalizedPos.y = optimalPosition.y;

            // True when the player is already past the spot in the push direction, so reaching the
            // spot means moving back against it. Heights are flattened to the spot's y first.
            bool isGoingAway = Vector3.Dot((optimalPosition - nomalizedPos).normalized, dirClosestToOptima) <= -0.010f;
            if (isGoingAway)
            {
                // Within 2 units of the target (squared 4), the too-close timer drains. After 1.5
                // s of that, rotating is no longer triggered until the timer is reset.
                if (dirToClosestMagnitude <= 4f)
                {
                    m_TooCloseTimer -= Time.deltaTime;
                }

                // Instead of backing up to the spot, the player heads straight at the target off
                // the NavMesh.
                if (m_TooCloseTimer > 0f && m_RotatingTimer <= 0f)
                {
                    m_IsRotating = true;

                    useNavMesh = false;
                    optimalPosition = i_Target.position;
                }
            }
            else
            {
                m_TooCloseTimer = TOO_CLOSE_TIME;
            }

            if (!m_AIControl.GetBlowButton && isGoingAway)
            {
                CheckBlowStart();
            }
        }

        // Release is checked only while facing within about 25 degrees of the push direction (dot
        // 0.9), and it is forced above dot 0.985, about 10 degrees.
        dotDirection = Vector3.Dot(m_Transform.forward, dirClosestToOptima);
        if (dotDirection >= 0.9f)
        {
            CheckBlowRelease(dotDirection > 0.985f);
        }

        m_AIControl.SetTarget(optimalPosition, null, useNavMesh);
    }
    #endregion

    #region Secondary Methods
    /// <summary>
    /// The cooldown drains only on frames that call this method; an instant request skips it.
    /// </summary>
    protected void CheckBlowStart(bool i_Instant = false)
    {
        m_BlowCooldownTimer -= Time.deltaTime;

        if (!m_AIControl.GetBlowButton)
        {
            if (i_Instant || m_BlowCooldownTimer <= 0f)
            {
                m_BlowTimer = m_AIData.BlowChargeTime;
                m_AIControl.SetBlow(true);

                if (m_OnBlowStart != null)
                {
                    m_OnBlowStart();
                }
            }
        }
    }

    /// <summary>
    /// Counts the charge down while the button is held. On expiry or force, it arms the 0.2 s
    /// cooldown, notifies listeners and restores the too-close allowance. The button itself is not
    /// released here.
    /// </summary>
    protected void CheckBlowRelease(bool i_Force = false)
    {
        if (m_AIControl.GetBlowButton)
        {
            m_BlowTimer -= Time.deltaTime;

            if (m_BlowTimer <= 0f | i_Force)
            {
                m_BlowCooldownTimer = BLOW_COOLDOWN;
                m_OnBlowCanRelease();
                m_TooCloseTimer = TOO_CLOSE_TIME;
            }
        }
    }
    #endregion

    public void SetData(BaseAIData i_AIData)
    {
        m_AIData = i_AIData;
    }

    public void Reset ()
    {
        m_TooCloseTimer = TOO_CLOSE_TIME;
    }

    /// <summary>
    /// Handlers accumulate, so registering the same one twice calls it twice.
    /// </summary>
    public void RegisterOnBlowCanRelease(Action i_OnBlowCanRelease)
    {
        m_OnBlowCanRelease += i_OnBlowCanRelease;
    }

    public void RegisterOnBlowStart(Action i_OnBlowStart)
    {
        m_OnBlowStart += i_OnBlowStart;
    }
}
