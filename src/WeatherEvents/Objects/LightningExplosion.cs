/*
 * HitPoint moves the bolt to the hit point and plays the thunder sound on any client that calls
 * it. On the master client, or offline, it then gives each non-kinematic body within m_Radius one
 * velocity change of m_Force, away from the point and tilted upward. Bodies with a Stun component
 * are also stunned. The object destroys itself m_Lifetime seconds after Start.
 */
using System.Collections.Generic;
using UnityEngine;

//A lightning bolt: where it strikes, it throws the bodies around and stuns the players in its radius
public class LightningExplosion : MonoBehaviour
{
    [SerializeField] private float m_Radius = 2.5f;
    [SerializeField] private float m_Force = 15f;
    [SerializeField] private float m_UpwardsModifier = 0.5f;
    [SerializeField] private float m_Lifetime = 3f;

    private readonly List<Rigidbody> m_Pushed = new List<Rigidbody>();
    private readonly Collider[] m_Results = new Collider[32];

    private void Start()
    {
        Destroy(gameObject, m_Lifetime);
    }

    public void HitPoint(RaycastHit i_Hit)
    {
        transform.position = i_Hit.point;

        WwiseManager.Play(SoundID.Thunder, gameObject);

        if (OnlineManager.IsConnected && !OnlineManager.IsMaster)
        {
            return;
        }

        int count = Physics.OverlapSphereNonAlloc(i_Hit.point, m_Radius, m_Results, ProjectUtils.ALL_PLAYERS | ProjectUtils.INTERACTABLE | ProjectUtils.ENVIRONMENT);
        m_Pushed.Clear();
        for (int i = 0; i < count; i++)
        {
            Rigidbody body = m_Results[i].GetComponentInParent<Rigidbody>();
            if (body == null || body.isKinematic || m_Pushed.Contains(body))
            {
                continue;
            }

            m_Pushed.Add(body);

            Vector3 direction = body.position - i_Hit.point;
            direction.y = 0f;
            direction = direction.normalized;
            // The horizontal unit direction gets 0.5 added upward and is normalized again.
            // Straight out along x, (1, 0.5, 0) becomes about (0.89, 0.45, 0), a launch about 27
            // degrees up. A body right over the point goes straight up.
            direction.y += m_UpwardsModifier;

            body.AddForce(direction.normalized * m_Force, ForceMode.VelocityChange);

            Stun stun = body.GetComponent<Stun>();
            if (stun != null)
            {
                stun.OnStunStart(-1, direction);
            }
        }
    }
}
