// A stand-in for the Unity engine's physics module, written from this project's callers.
namespace UnityEngine
{
    /// <summary>
    /// Keeps only friction settings, without the bounciness that Unity's PhysicMaterial also has,
    /// and makes the marked copies that Collider.material hands out.
    /// </summary>
    public enum PhysicMaterialCombine
    {
        Average = 0,
        Multiply = 1,
        Minimum = 2,
        Maximum = 3
    }

    /// Friction values are kept; nothing reads them in the simulation.
    public class PhysicMaterial : Object
    {
        [SerializeField] private float m_DynamicFriction = 0.6f;
        [SerializeField] private float m_StaticFriction = 0.6f;
        [SerializeField] private PhysicMaterialCombine m_FrictionCombine = PhysicMaterialCombine.Average;

        internal bool m_IsInstance;

        public float dynamicFriction
        {
            get { return m_DynamicFriction; }
            set { m_DynamicFriction = value; }
        }

        public float staticFriction
        {
            get { return m_StaticFriction; }
            set { m_StaticFriction = value; }
        }

        public PhysicMaterialCombine frictionCombine
        {
            get { return m_FrictionCombine; }
            set { m_FrictionCombine = value; }
        }

        internal PhysicMaterial Copy()
        {
            PhysicMaterial l_Copy = new PhysicMaterial();
            l_Copy.name = name + " (Instance)";
            l_Copy.m_DynamicFriction = m_DynamicFriction;
            l_Copy.m_StaticFriction = m_StaticFriction;
            l_Copy.m_FrictionCombine = m_FrictionCombine;
            l_Copy.m_IsInstance = true;
            return l_Copy;
        }
    }
}
