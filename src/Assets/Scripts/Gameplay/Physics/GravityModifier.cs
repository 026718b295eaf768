/*
 * Each physics step, on a non-kinematic body that uses gravity, adds the difference between scaled
 * and normal gravity on top of what the engine applies.
 */
using UnityEngine;

//Scales the gravity a rigidbody falls with (1 = the engine's own gravity)
public class GravityModifier : MonoBehaviour
{
    [SerializeField] private float m_GravityScale = 1f;

    private Rigidbody m_Rigidbody;

    public float GravityScale
    {
        get { return m_GravityScale; }
        set { m_GravityScale = value; }
    }

    private void Awake()
    {
        m_Rigidbody = GetComponent<Rigidbody>();
    }

    private void FixedUpdate()
    {
        if (m_Rigidbody == null || m_Rigidbody.isKinematic || !m_Rigidbody.useGravity)
        {
            return;
        }

        // A scale of 1 adds nothing, 0 cancels gravity, and 2 doubles it.
        m_Rigidbody.AddForce(Physics.gravity * (m_GravityScale - 1f), ForceMode.Acceleration);
    }
}
