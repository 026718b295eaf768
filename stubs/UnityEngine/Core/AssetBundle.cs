// A stand-in for UnityEngine.AssetBundle, written from this project's callers.
// A bundle is a folder of <asset>.json files.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private static readonly List<AssetBundle> s_LoadedBundles = new List<AssetBundle>();

        private string m_Folder;
        private readonly Dictionary<string, List<Object>> m_Assets = new Dictionary<string, List<Object>>(StringComparer.OrdinalIgnoreCase);

        public static AssetBundle LoadFromFile(string path)
        {
            string folder = ResolveFolder(path);
            if (folder == null)
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            foreach (AssetBundle loaded in s_LoadedBundles)
            {
                if (string.Equals(loaded.m_Folder, folder, StringComparison.OrdinalIgnoreCase))
                {
                    Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                    return null;
                }
            }
            AssetBundle bundle = new AssetBundle();
            bundle.m_Folder = folder;
            bundle.m_Name = BundleName(folder);
            s_LoadedBundles.Add(bundle);
            return bundle;
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            // The request is complete before it is returned, because the folder is resolved at
            // once. Unity finishes loading over later frames.
            AssetBundleCreateRequest request = new AssetBundleCreateRequest();
            request.m_AssetBundle = LoadFromFile(path);
            request.Complete();
            return request;
        }

        public static IEnumerable<AssetBundle> GetAllLoadedAssetBundles()
        {
            return s_LoadedBundles.ToArray();
        }

        private static string ResolveFolder(string i_Path)
        {
            string full = Path.GetFullPath(i_Path);
            if (Directory.Exists(full))
            {
                return full;
            }
            string root = Path.GetFullPath(Application.streamingAssetsPath);
            if (full.StartsWith(root, StringComparison.OrdinalIgnoreCase))
            {
                string relative = full.Substring(root.Length).TrimStart('/', '\\');
                string current = root;
                foreach (string part in relative.Replace('\\', '/').Split('/'))
                {
                    current = Directory.Exists(current) ? JsonAssets.FindEntry(current, part, false) : null;
                    if (current == null)
                    {
                        return null;
                    }
                }
                return current;
            }
            return null;
        }

        private static string BundleName(string i_Folder)
        {
            string root = Path.GetFullPath(Application.streamingAssetsPath);
            if (i_Folder.StartsWith(root, StringComparison.OrdinalIgnoreCase))
            {
                return i_Folder.Substring(root.Length).TrimStart('/', '\\').Replace('\\', '/');
            }
            return Path.GetFileName(i_Folder);
        }

        private string FindAssetFile(string i_Name)
        {
            // Only the file name is compared: any folders and the extension in the given name are
            // dropped, and the first file with that name in any subfolder wins. Unity also accepts
            // the asset's full path.
            string wanted = Path.GetFileNameWithoutExtension(i_Name);
            foreach (string file in Directory.EnumerateFiles(m_Folder, "*.json", SearchOption.AllDirectories))
            {
                if (string.Equals(Path.GetFileNameWithoutExtension(file), wanted, StringComparison.OrdinalIgnoreCase))
                {
                    return file;
                }
            }
            return null;
        }

        private Object LoadAssetFile(string i_File, Type i_Type)
        {
            string key = Path.GetFileNameWithoutExtension(i_File);
            List<Object> loaded;
            if (!m_Assets.TryGetValue(key, out loaded))
            {
                loaded = new List<Object>();
                m_Assets[key] = loaded;
            }
            Object asset = JsonAssets.FindLoaded(loaded, i_Type);
            if (asset == null)
            {
                asset = JsonAssets.LoadFile(i_File, i_Type, key);
                if (asset == null)
                {
                    return null;
                }
                loaded.Add(asset);
            }
            GameObject go = asset as GameObject;
            if (go != null && typeof(Component).IsAssignableFrom(i_Type))
            {
                return go.GetComponent(i_Type);
            }
            return i_Type.IsInstanceOfType(asset) ? asset : null;
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return LoadAsset(name, typeof(T)) as T;
        }

        internal Object LoadAsset(string name, Type type)
        {
            if (m_Destroyed || string.IsNullOrEmpty(name))
            {
                return null;
            }
            string file = FindAssetFile(name);
            return file == null ? null : LoadAssetFile(file, type);
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
        {
            // This request is complete when returned, and allAssets holds at most the one asset.
            // Unity loads asynchronously and also lists sub-assets.
            AssetBundleRequest request = new AssetBundleRequest();
            request.m_Asset = LoadAsset(name, typeof(T));
            request.m_AllAssets = request.m_Asset == null ? new Object[0] : new Object[] { request.m_Asset };
            request.Complete();
            return request;
        }

        public T[] LoadAllAssets<T>() where T : Object
        {
            return Array.ConvertAll(LoadAllAssets(typeof(T)), asset => (T)asset);
        }

        internal Object[] LoadAllAssets(Type type)
        {
            List<Object> assets = new List<Object>();
            if (m_Destroyed)
            {
                return assets.ToArray();
            }
            List<string> files = new List<string>(Directory.EnumerateFiles(m_Folder, "*.json", SearchOption.AllDirectories));
            files.Sort(StringComparer.Ordinal);
            foreach (string file in files)
            {
                if (!JsonAssets.FileFits(file, type))
                {
                    continue;
                }
                Object asset = LoadAssetFile(file, type);
                if (asset != null)
                {
                    assets.Add(asset);
                }
            }
            return assets.ToArray();
        }

        public AssetBundleRequest LoadAllAssetsAsync<T>() where T : Object
        {
            AssetBundleRequest request = new AssetBundleRequest();
            request.m_AllAssets = LoadAllAssets(typeof(T));
            request.m_Asset = request.m_AllAssets.Length > 0 ? request.m_AllAssets[0] : null;
            request.Complete();
            return request;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            s_LoadedBundles.Remove(this);
            if (unloadAllLoadedObjects)
            {
                foreach (List<Object> loaded in m_Assets.Values)
                {
                    foreach (Object asset in loaded)
                    {
                        asset.m_Destroyed = true;
                    }
                }
            }
            m_Assets.Clear();
            m_Destroyed = true;
        }

        internal static void Clear()
        {
            foreach (AssetBundle bundle in s_LoadedBundles)
            {
                bundle.m_Destroyed = true;
            }
            s_LoadedBundles.Clear();
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundle m_AssetBundle;

        public AssetBundle assetBundle
        {
            get { return m_AssetBundle; }
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        internal Object m_Asset;
        internal Object[] m_AllAssets;

        public Object asset
        {
            get { return m_Asset; }
        }

        public Object[] allAssets
        {
            get { return m_AllAssets; }
        }
    }
}
