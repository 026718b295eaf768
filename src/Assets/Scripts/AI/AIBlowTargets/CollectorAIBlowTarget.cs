/*
 * Blow-target steering for carrying a target to a base. The player heads for a spot behind the
 * target, and once close to that spot or while blowing, it walks straight at the base position
 * instead. SetBase must be called first, because that branch reads the base transform.
 */
using UnityEngine;

public class CollectorAIBlowTarget : AIBlowTarget
{
    #region Constants
    private const float BEHIND_BALL_SQR_DIST = 2.75f;
    #endregion

    #region Private Variables
    private Transform m_BaseTransform;
    #endregion

    #region Primary Methods
    public CollectorAIBlowTarget(Transform i_Transform, AIControl i_AIControl) : base(i_Transform, i_AIControl)
    {
    }

    public void SetBase(Transform i_BaseTransform)
    {
        m_BaseTransform = i_BaseTransform;
    }

    /// <summary>
    /// The spot is i_TargetModifier units behind the target, without the extra 0.7 offset. Within
    /// about 1.66 units of it (squared 2.75), an unpressed button is pressed immediately and the
    /// frame ends. While it is pressed, movement goes straight at the base and release follows the
    /// charge timer.
    /// </summary>
    public override void Process(Vector3 i_OptimalDirection, Transform i_Target, float i_TargetModifier = 1)
    {
        if (i_Target != null)
        {
            Vector3 targetAway = -i_OptimalDirection;
            Vector3 optimalDir = i_Target.position + (targetAway * i_TargetModifier);

            bool useNavMesh = true;

            if ((m_Transform.position - optimalDir).sqrMagnitude <= BEHIND_BALL_SQR_DIST || m_AIControl.GetBlowButton)
            {
                useNavMesh = false;
                optimalDir = m_BaseTransform.position;

                if (!m_AIControl.GetBlowButton)
                {
                    CheckBlowStart(true);
                    return;
                }
            }

            m_AIControl.SetTarget(optimalDir, null, useNavMesh);
            CheckBlowRelease();
        }
    }
    #endregion
}
