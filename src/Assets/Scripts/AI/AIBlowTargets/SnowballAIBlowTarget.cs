/*
 * Blow-target steering that walks straight onto the target over the NavMesh and starts blowing
 * within about 2.74 units (squared 7.5). It ignores the optimal direction and the modifier.
 */
using UnityEngine;
using UnityEngine.AI;

public class SnowballAIBlowTarget : AIBlowTarget
{
    #region Constants
    private const float BALL_MIN_SQR_DISTANCE = 7.5f;
    #endregion

    #region Primary Methods
    public SnowballAIBlowTarget(Transform i_Transform, AIControl i_AIControl) : base(i_Transform, i_AIControl)
    {
    }

    /// <summary>
    /// Unlike the base overload, this skips the reachability check, and it does nothing for a null
    /// ball.
    /// </summary>
    public override void Process(Vector3 i_OptimalDirection, GenericBall i_Target, float i_TargetModifier = 1)
    {
        if (i_Target != null)
        {
            if ((m_Transform.position - i_Target.transform.position).sqrMagnitude <= BALL_MIN_SQR_DISTANCE)
            {
                CheckBlowStart();
            }

            m_AIControl.SetTarget(i_Target.transform.position, null, true);
        }
    }

    public override void Process(Vector3 i_OptimalDirection, Transform i_Target, float i_TargetModifier = 1)
    {
        if (i_Target != null)
        {
            if ((m_Transform.position - i_Target.position).sqrMagnitude <= BALL_MIN_SQR_DISTANCE)
            {
                CheckBlowStart();
            }

            m_AIControl.SetTarget(i_Target.position, null, true);
        }
    }
    #endregion
}
