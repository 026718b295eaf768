using UnityEngine;

//Keeps the velocity the body had before the last physics step, for impacts read after the collision changed it
public class RigidbodyHelper : MonoBehaviour
{
    private Rigidbody m_Rigidbody;
    private Vector3 m_PreviousVelocity;

    public Vector3 PreviousVelocity => m_PreviousVelocity;

    private void Awake()
    {
        m_Rigidbody = GetComponentInChildren<Rigidbody>();
        if (m_Rigidbody == null)
        {
            m_Rigidbody = GetComponentInParent<Rigidbody>();
        }
    }

    private void FixedUpdate()
    {
        if (m_Rigidbody != null)
        {
            m_PreviousVelocity = m_Rigidbody.velocity;
        }
    }
}
