// A stand-in for the Unity engine's input module, written from this project's callers.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        A = 97
    }

    /// The keyboard: the host or a test presses and releases keys between frames with SetKey.
    public static class Input
    {
        private static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        private static readonly Dictionary<KeyCode, int> s_DownFrame = new Dictionary<KeyCode, int>();
        private static readonly Dictionary<KeyCode, int> s_UpFrame = new Dictionary<KeyCode, int>();

        public static bool GetKey(KeyCode key)
        {
            return s_Held.Contains(key);
        }

        /// True during the frame that follows the press.
        public static bool GetKeyDown(KeyCode key)
        {
            return s_DownFrame.TryGetValue(key, out int l_Frame) && l_Frame == Time.frameCount;
        }

        /// True during the frame that follows the release.
        public static bool GetKeyUp(KeyCode key)
        {
            return s_UpFrame.TryGetValue(key, out int l_Frame) && l_Frame == Time.frameCount;
        }

        /// Presses or releases a key; the next frame sees the change.
        internal static void SetKey(KeyCode i_Key, bool i_Pressed)
        {
            if (i_Pressed && s_Held.Add(i_Key))
            {
                s_DownFrame[i_Key] = Time.frameCount + 1;
            }
            else if (!i_Pressed && s_Held.Remove(i_Key))
            {
                s_UpFrame[i_Key] = Time.frameCount + 1;
            }
        }
    }
}
