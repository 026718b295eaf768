// A stand-in for the Unity engine's input module, written from this project's callers.
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        A = 97
    }

    /// The keyboard: nothing presses its keys here.
    public static class Input
    {
        public static bool GetKeyDown(KeyCode key)
        {
            return false;
        }
    }
}
