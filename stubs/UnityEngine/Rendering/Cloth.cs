// A stand-in for the Unity engine's rendering module, written from this project's callers.
namespace UnityEngine
{
    /// Simulates nothing; keeps whether it is on.
    public class Cloth : Component
    {
        [SerializeField] private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }
    }
}
