using UnityEngine;

/// <summary>
/// This class serves to bump on whatever the character touches and redirect them in a new direction
/// Check also out the ground, a way to set them to bump or not
/// </summary>
[RequireComponent(typeof(Collider))]
public class Bumper : MonoBehaviour
{
    /// <summary>
    /// If this element needs to bump alongside the character
    /// </summary>
    [SerializeField]
    private LayerMask m_AffectedLayer = unchecked((LayerMask)(-1));
    [SerializeField]
    private ForceMode m_ForceMode = ForceMode.Impulse;
    /// <summary>
    /// A bumping multiplier
    /// </summary>
    [SerializeField]
    private float m_BumpForceMultiplier = 1f;
    /// <summary>
    /// If this has to check the collision when touching something, or when musn't
    /// </summary>

    [Tooltip("If this value is higher than 0, it will only be effective if the relativeVelocity is below the threshold")]
    [SerializeField]
    private float m_MinRelativeVelocity = 0f;
    [SerializeField]
    private bool m_ApplyOnCollisionStay = false;
    
    void OnCollisionEnter(Collision i_Collision)
    {
        if(m_AffectedLayer.Contains(i_Collision.collider.gameObject.layer))
        {
            Rigidbody targetRB = i_Collision.gameObject.GetComponentInParent<Rigidbody>();
            if (targetRB != null)
            {
                if (m_MinRelativeVelocity > 0f && i_Collision.relativeVelocity.magnitude > m_MinRelativeVelocity)
                {
                    return;
                }

                targetRB.AddForce(i_Collision.GetContact(0).normal * m_BumpForceMultiplier, m_ForceMode);
            }
        }
    }

    void OnCollisionStay(Collision i_Collision)
    {
        if (m_ApplyOnCollisionStay)
        {
            OnCollisionEnter(i_Collision);
        }
    }
}
