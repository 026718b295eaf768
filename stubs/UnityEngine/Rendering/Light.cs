// A stand-in for the Unity engine's rendering module, written from this project's callers.
namespace UnityEngine
{
    /// Keeps its intensity; lights nothing.
    public class Light : Behaviour
    {
        [SerializeField] private float m_Intensity = 1f;

        public float intensity
        {
            get { return m_Intensity; }
            set { m_Intensity = value; }
        }
    }
}
