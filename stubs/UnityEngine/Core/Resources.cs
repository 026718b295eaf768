// A stand-in for UnityEngine.Resources, written from this project's callers.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        // Loaded assets by path: the engine hands out the same object for the same path.
        // A file read as a prefab and as an asset of its own gives one object of each kind.
        private static readonly Dictionary<string, List<Object>> s_Loaded = new Dictionary<string, List<Object>>(StringComparer.OrdinalIgnoreCase);

        private static string Normalize(string i_Path)
        {
            string path = i_Path.Replace('\\', '/').Trim('/');
            // A leading Resources folder and a .json extension are dropped here; Unity takes a
            // path relative to a Resources folder with the extension left off, and strips neither.
            if (path.StartsWith("Resources/", StringComparison.OrdinalIgnoreCase))
            {
                path = path.Substring("Resources/".Length);
            }
            if (path.EndsWith(".json", StringComparison.OrdinalIgnoreCase))
            {
                path = path.Substring(0, path.Length - ".json".Length);
            }
            return path;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object asset = LoadAsset(path, systemTypeInstance);
            GameObject go = asset as GameObject;
            if (go != null && typeof(Component).IsAssignableFrom(systemTypeInstance))
            {
                return go.GetComponent(systemTypeInstance);
            }
            return !Object.IsNullOrDestroyed(asset) && systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
        }

        internal static GameObject LoadTemplate(string i_Path)
        {
            return LoadAsset(i_Path, typeof(GameObject)) as GameObject;
        }

        private static Object LoadAsset(string i_Path, Type i_Type)
        {
            if (string.IsNullOrEmpty(i_Path))
            {
                return null;
            }
            string path = Normalize(i_Path);
            List<Object> loaded;
            if (!s_Loaded.TryGetValue(path, out loaded))
            {
                loaded = new List<Object>();
                s_Loaded[path] = loaded;
            }
            Object asset = JsonAssets.FindLoaded(loaded, i_Type);
            if (asset != null)
            {
                return asset;
            }
            string name = Path.GetFileName(path);
            string file = JsonAssets.FindFile(Path.Combine(Engine.DataPath, "Resources"), path + ".json");
            asset = file != null ? JsonAssets.LoadFile(file, i_Type, name) : null;
            // Unity's Resources.Load gives null for any path it cannot find, whatever the type,
            // where this stub gives art types a placeholder.
            if (asset == null && JsonAssets.IsArtType(i_Type))
            {
                // Missing art is a blank object.
                asset = FieldSerializer.CreatePlaceholder(i_Type, name, null, 1);
            }
            if (asset != null)
            {
                loaded.Add(asset);
            }
            return asset;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            if (ReferenceEquals(assetToUnload, null))
            {
                return;
            }
            foreach (List<Object> loaded in s_Loaded.Values)
            {
                loaded.RemoveAll(asset => ReferenceEquals(asset, assetToUnload));
            }
        }

        /// <summary>
        /// Frees nothing and hands back an operation already complete, while Unity unloads assets
        /// that are no longer referenced and completes the operation later.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation operation = new AsyncOperation();
            operation.Complete();
            return operation;
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            List<T> result = new List<T>();
            foreach (Object found in Engine.FindAllObjects(typeof(T)))
            {
                result.Add((T)found);
            }
            return result.ToArray();
        }

        internal static IEnumerable<Object> LoadedAssets()
        {
            List<Object> assets = new List<Object>();
            foreach (List<Object> loaded in s_Loaded.Values)
            {
                assets.AddRange(loaded);
            }
            return assets;
        }

        internal static void Clear()
        {
            s_Loaded.Clear();
        }
    }
}
