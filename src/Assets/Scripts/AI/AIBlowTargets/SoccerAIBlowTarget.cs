/*
 * Soccer blow targeting for the bot. After the base processing, and only while the blow button is
 * not already held, it starts a blow when the ball is close, the bot stands behind it along the
 * wanted direction, and the bot faces it.
 */
using UnityEngine;

public class SoccerAIBlowTarget : AIBlowTarget
{
    #region Constants
    private const float BEHIND_DOT = 0.85f;
    private const float FACING_DOT = 0.8f;
    private const float CHARGE_DISTANCE = 2.5f;
    #endregion

    #region Primary Methods
    public SoccerAIBlowTarget(Transform i_Transform, AIControl i_AIControl) : base(i_Transform, i_AIControl)
    {
    }

    //Once lined up behind the ball and facing it, charges: the base releases when the blow points to the goal
    public override void Process(Vector3 i_OptimalDirection, Transform i_Target, float i_TargetModifier = 1)
    {
        base.Process(i_OptimalDirection, i_Target, i_TargetModifier);

        if (m_AIControl.GetBlowButton)
        {
            return;
        }

        Vector3 toTarget = i_Target.position - m_Transform.position;
        // Height is dropped, so a raised ball is judged by its ground distance and direction.
        toTarget.y = 0f;

        // With a modifier of 1 the ball must be within 3.5 units. BEHIND_DOT 0.85 allows about 32
        // degrees between the bot-to-ball line and the wanted direction, and FACING_DOT 0.8 allows
        // about 37 degrees of facing error.
        if (toTarget.magnitude <= CHARGE_DISTANCE + i_TargetModifier
            && Vector3.Dot(toTarget.normalized, i_OptimalDirection) >= BEHIND_DOT
            && Vector3.Dot(m_Transform.forward, toTarget.normalized) >= FACING_DOT)
        {
            CheckBlowStart();
        }
    }
    #endregion
}
