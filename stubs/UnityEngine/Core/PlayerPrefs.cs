// A stand-in for UnityEngine.PlayerPrefs, written from this project's callers.
// The values live in <Engine.SavePath>/PlayerPrefs.json.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private const string k_FileName = "PlayerPrefs.json";

        private static Dictionary<string, int> s_Ints;

        private static string FilePath
        {
            get { return Path.Combine(Engine.SavePath, k_FileName); }
        }

        private static Dictionary<string, int> Ints
        {
            get
            {
                if (s_Ints == null)
                {
                    s_Ints = new Dictionary<string, int>();
                    if (File.Exists(FilePath))
                    {
                        try
                        {
                            s_Ints = JsonSerializer.Deserialize<Dictionary<string, int>>(File.ReadAllText(FilePath)) ?? s_Ints;
                        }
                        catch (JsonException e)
                        {
                            Debug.LogWarning("PlayerPrefs: could not read " + FilePath + ": " + e.Message);
                        }
                    }
                }
                return s_Ints;
            }
        }

        public static int GetInt(string key, int defaultValue)
        {
            int value;
            return Ints.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Ints[key] = value;
        }

        public static void Save()
        {
            if (s_Ints == null)
            {
                return;
            }
            Directory.CreateDirectory(Engine.SavePath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(s_Ints));
        }

        // Forgets what was read, so that the next read comes from the save folder.
        internal static void Clear()
        {
            s_Ints = null;
        }
    }
}
