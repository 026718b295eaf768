/*
 * Pushes its own rigidbody along the first contact normal when it hits an object with one of the
 * listed tags at more than a minimum relative speed. The force size and ForceMode are set in the
 * inspector.
 */
using System.Collections.Generic;
using UnityEngine;

[Group("Misc", 0f, 0.5f, 0.5f)]
[RequireComponent(typeof(Rigidbody))]
public class CollisionBooster : MonoBehaviour
{
    [JALVIBEX.Attributes.Tag]
    [SerializeField] List<string> m_AffectedTags;
    [SerializeField] private float m_AddedForce = 50f;
    [SerializeField, Tooltip("Minimum velocity to be affected. Less than 0 = Always")] private float m_MinVelocity = -1f;
    [SerializeField, Tooltip("Acceleration = Continuous acceleration, no mass | Force = Continuous force influenced by mass | Impulse = Instant force, no mass | VelocityChange = Instant velocity change, no mass")] private ForceMode m_ForceMode = ForceMode.VelocityChange;
    private Rigidbody m_Rigidbody;

    private void Awake()
    {
        // An empty tag list removes the component and leaves m_Rigidbody null, which the collision
        // handler checks.
        if (m_AffectedTags.Count == 0)
        {
            Debug.LogWarning("Collision Booster has no affected tags. Therefore, it will automatically be destroyed", gameObject);
            Destroy(this);
            return;
        }

        m_Rigidbody = GetComponent<Rigidbody>();
    }

    private void OnCollisionEnter(Collision i_Collision)
    {
        if (m_Rigidbody != null && m_AffectedTags.Contains(i_Collision.collider.tag))
        {
            // With the default of -1, every collision passes because a magnitude is never
            // negative.
            if (i_Collision.relativeVelocity.magnitude > m_MinVelocity)
            {
                // Only the first contact point's normal is used for the push direction.
                Vector3 contactNormal = i_Collision.GetContact(0).normal;
                m_Rigidbody.AddForce(contactNormal * m_AddedForce, m_ForceMode);
            }
        }
    }
}
