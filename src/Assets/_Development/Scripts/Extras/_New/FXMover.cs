/*
 * Moves an effect object from a start point to a target over a set time and can bend the path
 * sideways with a curve and reshape the pace with a speed curve. Setup places the object, stores
 * its kill delay and trigger list, and gathers child animators. SetMove starts the motion, and
 * Update then advances it each frame. Update copies each position to an optional follower, fires
 * animator triggers as progress passes their points, and calls the done callback at the end. While
 * idle, a non-negative kill delay counts down, then the object goes back to the pool or is
 * destroyed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FXMover : MonoBehaviour
{
    bool m_IsMoving;
    float m_MoveTime = 1;
    float m_LerpValue;
    /// <summary>
    /// A negative value turns off the countdown. Left at 0 without Setup, the first idle frame
    /// takes it below zero and removes the object.
    /// </summary>
    float m_KillDelay;
    string m_Trigger;
    float m_MoveCurveMultiplier = 1;

    Vector3 m_InitialPos;
    Vector3 m_TargetPos;
    Vector3 m_Normal;
    AnimationCurve m_MoveCurve;
    AnimationCurve m_SpeedCurve;
    Animator[] m_Animators;
    List<FXAttraction.TriggerData> m_TriggerDatas;
    Transform m_Follower;

    Action m_OnMoveDone;
   
    void OnEnable()
    {
        m_IsMoving = false;
        m_LerpValue = 0;
        m_MoveTime = 1;
    }

    void OnDisable()
    {
        // The component is removed whenever its object is disabled, so its state never carries
        // over to a later enable.
        Destroy(this);
    }

    void Update()
    {
        if (m_IsMoving)
        {
            float prevVal = m_LerpValue;

            // Progress is normalized and not clamped. For example, a move time of 0.5 and a
            // deltaTime of 0.1 add 0.2 per frame, and the last step can overshoot 1.
            m_LerpValue += Time.deltaTime / m_MoveTime;

            float finalValue = m_SpeedCurve == null ? m_LerpValue : m_SpeedCurve.Evaluate(m_LerpValue);

            Vector3 newPos = Vector3.Lerp(m_InitialPos, m_TargetPos, finalValue);
            if (m_MoveCurve != null)
            {
                // The sideways offset uses the eased progress, so a curve that ends at 0 lands
                // exactly on the target.
                newPos += m_Normal * m_MoveCurve.Evaluate(finalValue) * m_MoveCurveMultiplier;
            }

            transform.position = newPos;

            if (m_Follower != null)
            {
                m_Follower.position = newPos;
            }

            // Passing the previous and current progress lets a trigger fire on the frame that
            // crosses its point, and only the first match is fired per frame.
            if (GetTrigger(m_LerpValue, prevVal, out m_Trigger))
            {
                CallTrigger(m_Trigger);
            }

            if (m_LerpValue >= 1)
            {
                m_IsMoving = false;
                
                if (m_OnMoveDone != null)
                {
                    m_OnMoveDone();
                }
            }
        }
        else if(m_KillDelay >= 0)
        {
            m_KillDelay -= Time.deltaTime;
            if (m_KillDelay <= 0)
            {
                // Destroy gameObject/FX
                if (Singleton<JALVIBEX.PoolManager>.Exists() && Singleton<JALVIBEX.PoolManager>.Instance.ContainsObject(name.ToLower()))
                {
                    Singleton<JALVIBEX.PoolManager>.Instance.Despawn(transform);
                }
                else
                {
                    Destroy(gameObject);
                }
            }
        }
    }

    public void SetMove(Vector3 i_InitialPos, Vector3 i_TargetPos, float i_MoveTime = 1f, AnimationCurve i_MoveCurve = null, float i_MoveCurveMultiplier = 1f, AnimationCurve i_SpeedCurve = null, bool i_Use3DPos = true, Action i_OnMoveDone = null)
    {
        m_InitialPos = i_InitialPos;
        m_TargetPos = i_TargetPos;

        Vector3 dir = (i_TargetPos - i_InitialPos).normalized;
        if (i_Use3DPos)
        {
            // A cross product with dir is always perpendicular to the travel direction.
            m_Normal = Vector3.Cross(dir.Rotate90CCW(), dir);
        }
        else
        {
            // Rotates dir 90 degrees counter-clockwise in the XY plane and keeps z, so (1,0,0)
            // becomes (0,1,0).
            m_Normal = dir;
            m_Normal.x = -dir.y;
            m_Normal.y = dir.x;
        }


        m_IsMoving = true;

        // A non-positive time is replaced with 1 so that Update never divides by zero.
        if (i_MoveTime <= 0)
        {
            i_MoveTime = 1;
        }
        m_MoveTime = i_MoveTime;

        m_MoveCurve = i_MoveCurve;

        m_MoveCurveMultiplier = i_MoveCurveMultiplier;

        m_SpeedCurve = i_SpeedCurve;

        m_OnMoveDone = i_OnMoveDone;
    }

    public void SetFollower(Transform i_Follower)
    {
        m_Follower = i_Follower;
    }

    public void Setup(Vector3 i_Pos, float i_KillDelay = -1, List<FXAttraction.TriggerData> i_TriggerDatas = null)
    {
        transform.position = i_Pos;
        m_KillDelay = i_KillDelay;
        m_TriggerDatas = i_TriggerDatas;
        if (i_TriggerDatas != null)
        {
            // Animators are gathered only when triggers are given, since CallTrigger reads this
            // array.
            m_Animators = GetComponentsInChildren<Animator>();
        }
    }

    void CallTrigger(string i_Trigger)
    {
        for (int i = 0; i < m_Animators.Length; i++)
        {
            if (HasParam(m_Animators[i], i_Trigger))
            {
                m_Animators[i].SetTrigger(i_Trigger);
            }
        }
    }

    bool HasParam(Animator i_Animator, string i_Param)
    {
        for (int i = 0; i < i_Animator.parameters.Length; ++i)
        {
            if (i_Animator.parameters[i].name.Equals(i_Param))
            {
                return true;
            }
        }

        return false;
    }

    bool GetTrigger(float i_CurrentNormTime, float i_PreviousNormTime, out string i_Trigger)
    {
        i_Trigger = null;

        if (m_TriggerDatas != null)
        {
            for (int i = 0; i < m_TriggerDatas.Count; i++)
            {
                float time = m_TriggerDatas[i].m_NormalizedTime;
                // The window runs inclusively from the previous progress to the current one, and
                // list order decides which trigger wins.
                if (time <= i_CurrentNormTime && time >= i_PreviousNormTime)
                {
                    i_Trigger = m_TriggerDatas[i].m_Trigger;
                    return true;
                }
            }
        }

        return false;
    }
}
