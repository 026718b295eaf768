// A stand-in for the Unity engine's rendering module, written from this project's callers.
namespace UnityEngine
{
    /// Keeps what is set on it; emits nothing.
    public class ParticleSystem : Component
    {
        private SkinnedMeshRenderer m_ShapeSkinnedMeshRenderer;

        public ShapeModule shape => new ShapeModule(this);

        /// A view on the system's emission shape: what is set goes to the system.
        public struct ShapeModule
        {
            private readonly ParticleSystem m_System;

            internal ShapeModule(ParticleSystem i_System)
            {
                m_System = i_System;
            }

            public SkinnedMeshRenderer skinnedMeshRenderer
            {
                get { return m_System.m_ShapeSkinnedMeshRenderer; }
                set { m_System.m_ShapeSkinnedMeshRenderer = value; }
            }
        }
    }
}
