using System.IO;
using UnityEngine;

namespace JALVIBEX.Save
{
    // Each key is kept as JSON in its own file, <key>.json, under Application.persistentDataPath.
    public static class SaveGame
    {
        private const string EXTENSION = ".json";

        public static void Save<T>(string i_Key, T i_Data)
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(GetPath(i_Key), JsonUtility.ToJson(i_Data, true));
        }

        // Null when nothing was saved under that key.
        public static T Load<T>(string i_Key) where T : class
        {
            string path = GetPath(i_Key);
            if (!File.Exists(path))
                return null;

            return JsonUtility.FromJson<T>(File.ReadAllText(path));
        }

        private static string GetPath(string i_Key)
        {
            return Path.Combine(Application.persistentDataPath, i_Key + EXTENSION);
        }
    }
}
