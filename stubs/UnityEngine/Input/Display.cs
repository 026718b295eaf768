// A stand-in for the Unity engine's display module, written from this project's callers.
namespace UnityEngine
{
    /// One monitor, the main one, already in use.
    public class Display
    {
        /// <summary>
        /// Always one here; Unity lists every connected monitor.
        /// </summary>
        public static Display[] displays { get; } = { new Display { active = true } };

        public bool active { get; private set; }

        public void Activate()
        {
            active = true;
        }

        /// Places and sizes the window on this monitor: there is no window here.
        public void SetParams(int width, int height, int x, int y)
        {
        }
    }
}
