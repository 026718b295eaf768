// A stand-in for the Unity engine's physics module, written from this project's callers.
namespace UnityEngine
{
    public struct ContactPoint
    {
        internal Vector3 m_Point;
        internal Vector3 m_Normal;
        internal Collider m_ThisCollider;
        internal Collider m_OtherCollider;

        public Vector3 point => m_Point;
        /// Points towards the body that receives the message (from the surface it touched).
        public Vector3 normal => m_Normal;
    }

    /// What a collision message tells about the other collider.
    public class Collision
    {
        internal Collider m_Collider;
        internal Rigidbody m_Rigidbody;
        internal Vector3 m_RelativeVelocity;
        internal ContactPoint[] m_Contacts;

        public Collider collider => m_Collider;
        public Rigidbody rigidbody => m_Rigidbody;
        public GameObject gameObject => m_Rigidbody != null ? m_Rigidbody.gameObject : m_Collider.gameObject;
        public Vector3 relativeVelocity => m_RelativeVelocity;
        public ContactPoint[] contacts => (ContactPoint[])m_Contacts.Clone();
        public ContactPoint GetContact(int index)
        {
            return m_Contacts[index];
        }
    }
}
