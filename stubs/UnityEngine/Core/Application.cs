// A stand-in for UnityEngine.Application, written from this project's callers.
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        internal static bool s_QuitRequested;

        public static string persistentDataPath
        {
            get { return Engine.SavePath; }
        }

        public static string streamingAssetsPath
        {
            get { return Path.Combine(Engine.DataPath, "StreamingAssets"); }
        }

        public static string version
        {
            get { return Engine.Version; }
        }

        public static SystemLanguage systemLanguage
        {
            get { return Engine.SystemLanguage; }
        }

        public static bool genuineCheckAvailable
        {
            get { return true; }
        }

        // The stand-in is never a genuine build.
        public static bool genuine
        {
            get { return false; }
        }

        public static void Quit()
        {
            if (s_QuitRequested)
            {
                return;
            }
            s_QuitRequested = true;
            Engine.BroadcastQuit();
            PlayerPrefs.Save();
        }
    }

    public enum SystemLanguage
    {
        ChineseSimplified,
        English,
        French,
        German,
        Italian,
        Japanese,
        Korean,
        Portuguese,
        Russian,
        Spanish,
        Unknown
    }
}
