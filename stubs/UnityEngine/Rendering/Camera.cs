// A stand-in for the Unity engine's rendering module, written from this project's callers.
namespace UnityEngine
{
    /// Keeps its settings; renders nothing.
    public class Camera : Behaviour
    {
        [SerializeField] private int m_TargetDisplay = 0;

        /// The first enabled camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (Camera l_Camera in FindObjectsOfType<Camera>())
                {
                    if (l_Camera.isActiveAndEnabled && l_Camera.CompareTag("MainCamera"))
                    {
                        return l_Camera;
                    }
                }
                return null;
            }
        }

        public int targetDisplay
        {
            get { return m_TargetDisplay; }
            set { m_TargetDisplay = value; }
        }
    }
}
