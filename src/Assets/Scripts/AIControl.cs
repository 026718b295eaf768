/*
 * Feeds AI movement and button state into the shared control interface. SetTarget computes a path
 * of corners, Update advances along them, and Direction reports a flat heading toward the current
 * corner. Blow and taunt are flags set by AI code; the taunt clears itself after 0.2 s and dash is
 * never pressed. The destination callback fires once, when the last corner is reached or the
 * target is cancelled with callbacks enabled.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

public class AIControl : BaseControl
{
    #region Public Variables
    /// <summary>
    /// The corner's height is copied onto the player position so the heading stays horizontal. It
    /// is zero when players are locked or the path is finished.
    /// </summary>
    public override Vector3 Direction
    {
        get
        {
            if (!PlayerManager.PlayersLocked && m_Path.Length > 0 && m_CurrentPathIndex < m_Path.Length)
            {
                Vector3 dir = m_Path[m_CurrentPathIndex];
                Vector3 pos = transform.position;
                pos.y = dir.y;
                return (dir - pos).normalized;
            }

            return Vector3.zero;
        }
    }

    public override bool GetBlowButton
    {
        get
        {
            if (PlayerManager.PlayersLocked) { return false; }
            return m_IsBlowing;
        }
    }

    public override bool GetDashButtonDown
    {
        get
        {
            return false;
        }
    }

    public override bool GetTauntButtonDown
    {
        get
        {
            return m_IsTaunting;
        }
    }
    #endregion

    #region Constants
    const float TARGET_THRESHOLD = 0.1f;
    const float TAUNT_TIME = 0.2f;
    const float NEXT_TARGET_THRESHOLD = 0.02f;
    #endregion

    #region Private Variables
    /// <summary>
    /// Starts far away, so the first SetTarget always counts as a new destination.
    /// </summary>
    private Vector3 m_PreviousTarget = Vector3.one * -1500f;
    private Vector3[] m_Path = new Vector3[0];

    private bool m_IsBlowing;
    private bool m_IsTaunting;
    private int m_CurrentPathIndex;
    private float m_NavMeshFrequencyTimer;
    private float m_TauntTimer;
    private Transform m_FollowTarget;
    private NavMeshPath m_NavMeshPath;
    private Action m_OnDestinationReached;
    #endregion

    #region Primary Methods
    public override void CancelBlow()
    {
        SetBlow(false);
    }
    #endregion

    #region Unity Methods
    private void Awake()
    {
        m_NavMeshPath = new NavMeshPath();
    }

    private void Update()
    {
        if (m_IsTaunting)
        {
            m_TauntTimer -= Time.deltaTime;

            if (m_TauntTimer <= 0f)
            {
                m_IsTaunting = false;
            }
        }

        UpdateMovePath();
    }
    #endregion

    private void UpdateMovePath()
    {
        if (m_Path.Length > 0 && m_CurrentPathIndex < m_Path.Length)
        {
            // A squared distance under 0.1, about 0.32 units including height, counts as reaching
            // a corner.
            if ((m_Path[m_CurrentPathIndex] - transform.position).sqrMagnitude < TARGET_THRESHOLD)
            {
                m_CurrentPathIndex++;

                if (m_CurrentPathIndex >= m_Path.Length)
                {
                    if (m_OnDestinationReached != null)
                    {
                        m_OnDestinationReached();
                    }

                    m_OnDestinationReached = null;
                }
            }
        }
    }

    #region Primary Methods
    /// <summary>
    /// Marks the path finished by moving the index past its end, which stops both Direction and
    /// UpdateMovePath.
    /// </summary>
    public void CancelTarget(bool i_CallOnDestinationReached = true)
    {
        m_CurrentPathIndex = m_Path.Length;

        if (i_CallOnDestinationReached)
        {
            if (m_OnDestinationReached != null)
            {
                m_OnDestinationReached();
            }

            m_OnDestinationReached = null;
        }
    }

    /// <summary>
    /// Both ends are snapped to the NavMesh within 100 units, and an infinite end sample is
    /// replaced with the origin. Without the NavMesh, the path is a straight segment from the
    /// snapped start. Index 1 skips the start corner.
    /// </summary>
    public void SetTarget(Vector3 i_Vector3, Action i_OnDestinationReached = null, bool i_UseNavMesh = true)
    {
        NavMesh.SamplePosition(transform.position, out NavMeshHit startPoint, 100f, NavMesh.AllAreas);

        if (i_UseNavMesh)
        {
            NavMesh.SamplePosition(i_Vector3, out NavMeshHit endPoint, 100f, NavMesh.AllAreas);

            if (endPoint.position.x >= float.PositiveInfinity)
            {
                endPoint.position = Vector3.zero;
            }

            NavMesh.CalculatePath(startPoint.position, endPoint.position, NavMesh.AllAreas, m_NavMeshPath);
            m_Path = m_NavMeshPath.corners;
        }
        else
        {
            m_Path = new Vector3[2] { startPoint.position, i_Vector3 };
        }

        // m_Path is replaced on every call, but the index and callback reset only when the new end
        // is more than about 0.14 units from m_PreviousTarget. Otherwise the old index carries on
        // over the new corners.
        if (m_Path.Length > 0 && (m_PreviousTarget - m_Path[m_Path.Length - 1]).sqrMagnitude > NEXT_TARGET_THRESHOLD)
        {
            m_PreviousTarget = transform.position;
            m_CurrentPathIndex = 1;
            m_OnDestinationReached = i_OnDestinationReached;
        }
    }

    public void FollowTarget(Transform i_Transform, Action i_OnDestinationReached = null)
    {
        if (i_Transform != null)
        {
            SetTarget(i_Transform.position, i_OnDestinationReached);
        }
    }

    public void SetBlow(bool i_IsBlowing)
    {
        m_IsBlowing = i_IsBlowing;
    }

    public void SetTaunt()
    {
        m_TauntTimer = TAUNT_TIME;

        m_IsTaunting = true;
    }
    #endregion
}
