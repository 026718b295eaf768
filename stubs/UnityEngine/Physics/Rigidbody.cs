// A stand-in for the Unity engine's physics module, written from this project's callers.
using System;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Acceleration = 5,
        Impulse = 1,
        VelocityChange = 2
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezePosition = 14,
        FreezeRotation = 112,
        FreezeAll = 126
    }

    public enum CollisionDetectionMode
    {
        Discrete = 0,
        Continuous = 1,
        ContinuousDynamic = 2,
        ContinuousSpeculative = 3
    }

    /// A body moved by its velocity at each physics step (see Physics.Simulate).
    public class Rigidbody : Component
    {
        private const float k_SleepSpeed = 0.005f;

        [SerializeField] private float m_Mass = 1f;
        [SerializeField] private float m_Drag = 0f;
        [SerializeField] private float m_AngularDrag = 0.05f;
        [SerializeField] private bool m_UseGravity = true;
        [SerializeField] private bool m_IsKinematic = false;
        [SerializeField] private RigidbodyConstraints m_Constraints = RigidbodyConstraints.None;
        [SerializeField] private CollisionDetectionMode m_CollisionDetection = CollisionDetectionMode.Discrete;

        private Vector3 m_Velocity;
        private Vector3 m_AngularVelocity;
        private Vector3 m_PendingVelocity;
        private Vector3 m_PendingAngularVelocity;
        private bool m_Sleeping;

        /// The velocity the last step moved with, before any landing took its downward speed.
        internal Vector3 m_StepVelocity;

        public float mass
        {
            get { return m_Mass; }
            set { m_Mass = Math.Max(value, 1e-7f); }
        }

        public float drag
        {
            get { return m_Drag; }
            set { m_Drag = value; }
        }

        public float angularDrag
        {
            get { return m_AngularDrag; }
            set { m_AngularDrag = value; }
        }

        public bool useGravity
        {
            get { return m_UseGravity; }
            set { m_UseGravity = value; }
        }

        public bool isKinematic
        {
            get { return m_IsKinematic; }
            set { m_IsKinematic = value; }
        }

        public RigidbodyConstraints constraints
        {
            get { return m_Constraints; }
            set { m_Constraints = value; }
        }

        /// <summary>
        /// The stored mode changes nothing here: the step moves every body the same way in every
        /// mode, whereas Unity's continuous modes sweep fast bodies so they don't pass through
        /// colliders.
        /// </summary>
        public CollisionDetectionMode collisionDetectionMode
        {
            get { return m_CollisionDetection; }
            set { m_CollisionDetection = value; }
        }

        public Vector3 velocity
        {
            get { return m_Velocity; }
            set { m_Velocity = value; m_Sleeping = false; }
        }

        /// In radians per second.
        public Vector3 angularVelocity
        {
            get { return m_AngularVelocity; }
            set { m_AngularVelocity = value; m_Sleeping = false; }
        }

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public Quaternion rotation
        {
            get { return transform.rotation; }
            set { transform.rotation = value; }
        }

        public bool IsSleeping()
        {
            return m_Sleeping;
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            m_PendingVelocity += VelocityChange(force, mode);
            m_Sleeping = false;
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            // The lever arm is taken from the transform position, where Unity measures it from the
            // body's centre of mass.
            AddTorque(Vector3.Cross(position - transform.position, force), mode);
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            // Torque is turned into angular velocity through the same mass division as a force,
            // whereas Unity divides it by the body's inertia tensor.
            m_PendingAngularVelocity += VelocityChange(torque, mode);
            m_Sleeping = false;
        }

        private Vector3 VelocityChange(Vector3 i_Force, ForceMode i_Mode)
        {
            switch (i_Mode)
            {
                case ForceMode.Force: return i_Force * (Time.fixedDeltaTime / m_Mass);
                case ForceMode.Acceleration: return i_Force * Time.fixedDeltaTime;
                case ForceMode.Impulse: return i_Force / m_Mass;
                default: return i_Force;
            }
        }

        /// One physics step: forces, gravity and drag change the velocity, which moves the transform.
        internal void Step(float i_DeltaTime, Vector3 i_Gravity)
        {
            if (m_IsKinematic)
            {
                m_StepVelocity = m_Velocity;
                m_PendingVelocity = Vector3.zero;
                m_PendingAngularVelocity = Vector3.zero;
                return;
            }
            Vector3 l_Velocity = m_Velocity + m_PendingVelocity;
            Vector3 l_Angular = m_AngularVelocity + m_PendingAngularVelocity;
            m_PendingVelocity = Vector3.zero;
            m_PendingAngularVelocity = Vector3.zero;
            if (m_UseGravity)
            {
                l_Velocity += i_Gravity * i_DeltaTime;
            }
            l_Velocity *= 1f / (1f + m_Drag * i_DeltaTime);
            l_Angular *= 1f / (1f + m_AngularDrag * i_DeltaTime);
            m_Velocity = Constrain(l_Velocity, RigidbodyConstraints.FreezePositionX, RigidbodyConstraints.FreezePositionY, RigidbodyConstraints.FreezePositionZ);
            m_AngularVelocity = Constrain(l_Angular, RigidbodyConstraints.FreezeRotationX, RigidbodyConstraints.FreezeRotationY, RigidbodyConstraints.FreezeRotationZ);

            m_StepVelocity = m_Velocity;
            Transform l_Transform = transform;
            l_Transform.position += m_Velocity * i_DeltaTime;
            float l_Speed = m_AngularVelocity.magnitude;
            if (l_Speed > 1e-6f)
            {
                l_Transform.rotation = Quaternion.AngleAxis(l_Speed * i_DeltaTime * Mathf.Rad2Deg, m_AngularVelocity / l_Speed) * l_Transform.rotation;
            }
        }

        /// A body that ends a step nearly still is reported asleep until something moves it.
        internal void UpdateSleep()
        {
            m_Sleeping = m_Velocity.sqrMagnitude < k_SleepSpeed * k_SleepSpeed && m_AngularVelocity.sqrMagnitude < k_SleepSpeed * k_SleepSpeed
                && m_PendingVelocity == Vector3.zero && m_PendingAngularVelocity == Vector3.zero;
        }

        /// Set back on top of a static collider: loses its downward speed.
        internal void Land(float i_Lift)
        {
            transform.position += new Vector3(0f, i_Lift, 0f);
            if (m_Velocity.y < 0f)
            {
                m_Velocity.y = 0f;
            }
        }

        /// Set back out of the side of a static collider: loses its speed into it.
        internal void Block(Vector3 i_Push)
        {
            transform.position += i_Push;
            for (int i = 0; i < 3; i += 2)
            {
                if (i_Push[i] != 0f && m_Velocity[i] * i_Push[i] < 0f)
                {
                    m_Velocity[i] = 0f;
                }
            }
        }

        private Vector3 Constrain(Vector3 i_Value, RigidbodyConstraints i_X, RigidbodyConstraints i_Y, RigidbodyConstraints i_Z)
        {
            if ((m_Constraints & i_X) != 0)
            {
                i_Value.x = 0f;
            }
            if ((m_Constraints & i_Y) != 0)
            {
                i_Value.y = 0f;
            }
            if ((m_Constraints & i_Z) != 0)
            {
                i_Value.z = 0f;
            }
            return i_Value;
        }
    }
}
