// A stand-in for the Unity engine's physics module, written from this project's callers.
using System;

namespace UnityEngine
{
    /// A collider is the world-space box that bounds its shape.
    public class Collider : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private bool m_IsTrigger = false;
        [SerializeField] private PhysicMaterial m_Material;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public bool isTrigger
        {
            get { return m_IsTrigger; }
            set { m_IsTrigger = value; }
        }

        public Rigidbody attachedRigidbody
        {
            get { return GetComponentInParent<Rigidbody>(); }
        }

        /// The material shared with other colliders; a blank one when none was set.
        public PhysicMaterial sharedMaterial
        {
            get
            {
                if (m_Material == null)
                {
                    m_Material = new PhysicMaterial();
                }
                return m_Material;
            }
            set { m_Material = value; }
        }

        /// This collider's own copy of its material, made on first use.
        public PhysicMaterial material
        {
            get
            {
                PhysicMaterial l_Shared = sharedMaterial;
                if (!l_Shared.m_IsInstance)
                {
                    m_Material = l_Shared.Copy();
                }
                return m_Material;
            }
            set { m_Material = value; }
        }

        public Bounds bounds
        {
            // Worked out from the transform on every read, even when the collider is disabled or
            // its object is inactive, whereas Unity gives an empty box in those cases.
            get { return WorldBounds(LocalCenter, LocalExtents); }
        }

        internal bool IsLive
        {
            get { return m_Enabled && this != null && gameObject != null && gameObject.activeInHierarchy; }
        }

        internal virtual Vector3 LocalCenter => Vector3.zero;
        internal virtual Vector3 LocalExtents => Vector3.zero;

        /// The box of the given local shape, scaled, turned and placed by the transform.
        private Bounds WorldBounds(Vector3 i_Center, Vector3 i_Extents)
        {
            Transform l_Transform = transform;
            Vector3 l_Extents = Vector3.Scale(i_Extents, l_Transform.lossyScale);
            // A sphere's box does not turn with it.
            Vector3 l_WorldExtents = this is SphereCollider ? l_Extents : Physics.TurnedExtents(l_Transform.rotation, l_Extents);
            return new Bounds(l_Transform.TransformPoint(i_Center), l_WorldExtents * 2f);
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] private Vector3 m_Center = Vector3.zero;
        [SerializeField] private Vector3 m_Size = Vector3.one;

        public Vector3 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        internal override Vector3 LocalCenter => m_Center;
        internal override Vector3 LocalExtents => new Vector3(Math.Abs(m_Size.x), Math.Abs(m_Size.y), Math.Abs(m_Size.z)) * 0.5f;
    }

    public class SphereCollider : Collider
    {
        [SerializeField] private Vector3 m_Center = Vector3.zero;
        [SerializeField] private float m_Radius = 0.5f;

        public float radius
        {
            get { return m_Radius; }
            set { m_Radius = value; }
        }

        internal override Vector3 LocalCenter => m_Center;

        internal override Vector3 LocalExtents
        {
            get
            {
                // A sphere stays round: its largest scale axis sets its size.
                Vector3 l_Scale = transform.lossyScale;
                float l_Max = Math.Max(Math.Abs(l_Scale.x), Math.Max(Math.Abs(l_Scale.y), Math.Abs(l_Scale.z)));
                float r = Math.Abs(m_Radius);
                return new Vector3(
                    l_Scale.x != 0f ? r * l_Max / Math.Abs(l_Scale.x) : 0f,
                    l_Scale.y != 0f ? r * l_Max / Math.Abs(l_Scale.y) : 0f,
                    l_Scale.z != 0f ? r * l_Max / Math.Abs(l_Scale.z) : 0f);
            }
        }
    }

    public class CapsuleCollider : Collider
    {
        [SerializeField] private Vector3 m_Center = Vector3.zero;
        [SerializeField] private float m_Radius = 0.5f;
        [SerializeField] private float m_Height = 2f;
        [SerializeField] private int m_Direction = 1;     // the axis it lies along: 0 = x, 1 = y, 2 = z

        /// <summary>
        /// Read-only in this stub, unlike Unity's CapsuleCollider, whose radius can also be set.
        /// </summary>
        public float radius => m_Radius;

        internal override Vector3 LocalCenter => m_Center;

        internal override Vector3 LocalExtents
        {
            get
            {
                float r = Math.Abs(m_Radius);
                Vector3 l_Extents = new Vector3(r, r, r);
                l_Extents[Mathf.Clamp(m_Direction, 0, 2)] = Math.Max(Math.Abs(m_Height) * 0.5f, r);
                return l_Extents;
            }
        }
    }
}
