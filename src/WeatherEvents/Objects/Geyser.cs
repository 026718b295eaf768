/*
 * For m_Duration seconds after each enable, FixedUpdate finds players and interactable objects
 * within m_Radius. It accelerates each rigidbody once per step: up by m_Force and, unless
 * LockDirection was called, outward horizontally by m_OutwardForce. Every client counts the timer
 * down, but online only the master client pushes. The object destroys itself m_Lifetime seconds
 * after Start.
 */
using System.Collections.Generic;
using UnityEngine;

//Blows what stands over it upwards (and away from its centre unless locked) for a while after it appears
public class Geyser : MonoBehaviour
{
    [SerializeField] private float m_Radius = 1.5f;
    [SerializeField] private float m_Force = 30f;
    [SerializeField] private float m_OutwardForce = 10f;
    [SerializeField] private float m_Duration = 0.5f;
    [SerializeField] private float m_Lifetime = 3f;

    private readonly List<Rigidbody> m_Pushed = new List<Rigidbody>();
    /// <summary>
    /// At most 16 colliders are seen per step.
    /// </summary>
    private readonly Collider[] m_Results = new Collider[16];

    private bool m_LockDirection;
    private float m_Timer;

    private void OnEnable()
    {
        m_Timer = m_Duration;
    }

    private void Start()
    {
        Destroy(gameObject, m_Lifetime);
    }

    public void LockDirection()
    {
        m_LockDirection = true;
    }

    private void FixedUpdate()
    {
        if (m_Timer <= 0f)
        {
            return;
        }

        m_Timer -= Time.fixedDeltaTime;

        if (OnlineManager.IsConnected && !OnlineManager.IsMaster)
        {
            return;
        }

        int count = Physics.OverlapSphereNonAlloc(transform.position, m_Radius, m_Results, ProjectUtils.ALL_PLAYERS | ProjectUtils.INTERACTABLE);
        m_Pushed.Clear();
        for (int i = 0; i < count; i++)
        {
            // One body with several colliders would otherwise be pushed several times in the same
            // step.
            Rigidbody body = m_Results[i].GetComponentInParent<Rigidbody>();
            if (body == null || body.isKinematic || m_Pushed.Contains(body))
            {
                continue;
            }

            m_Pushed.Add(body);

            Vector3 push = Vector3.up * m_Force;
            if (!m_LockDirection)
            {
                Vector3 away = body.position - transform.position;
                away.y = 0f;
                // A body right over the centre has a zero offset, which normalizes to zero, so it
                // gets only the upward push.
                push += away.normalized * m_OutwardForce;
            }

            body.AddForce(push, ForceMode.Acceleration);
        }
    }
}
