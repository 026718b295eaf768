/*
 * Loads Unity AssetBundles from the streaming assets folder and pulls assets out of them, either
 * synchronously or through coroutines. Static helpers build the full path with LoadBundle or
 * LoadBundleAsync, load one named asset or all assets of type T, and by default unload the bundle
 * while keeping the loaded objects. The async variants return the create request at once and, when
 * a callback is given, run a coroutine on the singleton instance that polls each frame, loads the
 * asset or assets, calls the callback and unloads the bundle. A list of kept-alive bundle names,
 * filled from the preload settings or by callers, is what UnloadAllAssetBundles skips. Awake warms
 * up an optional shader variant collection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class AssetBundleManager : Singleton<AssetBundleManager>
{
    //  Some Asset Bundles might need to be preloaded and loaded for the entire application such as Shaders for instance
    [Serializable]
    class BundleInfo
    {
        public AssetBundleObject m_BundleObject;
        /// <summary>
        /// When true, the bundle's BundlePath is added to the kept-alive list after loading, and
        /// the synchronous load calls receive the negated value as their first argument.
        /// </summary>
        public bool m_KeepLoaded = true;
        /// <summary>
        /// Chooses between loading every asset of the bundle and loading only its main asset.
        /// </summary>
        public bool m_LoadAllAssets = true;
        /// <summary>
        /// Only async entries produce a request in the list returned by LoadAllAssetsAsync;
        /// synchronous entries finish loading inside that call.
        /// </summary>
        public bool m_LoadAsync = true;
    }

    [SerializeField] ShaderVariantCollection m_Collection;
    [SerializeField, Tooltip("Some Asset Bundles might need to be preloaded and loaded for the entire application such as Shaders for instance")] BundleInfo[] m_PreloadBundleInfos;

    /// <summary>
    /// Holds names that UnloadAllAssetBundles compares against AssetBundle.name. KeepBundleAlive
    /// adds a name only if it is missing, so one Remove call clears it.
    /// </summary>
    List<string> m_BundlesKeptAlive = new List<string>();

    /// <summary>
    /// For example, a bundle path "shaders" resolves to
    /// Path.Combine(Application.streamingAssetsPath, "shaders").
    /// </summary>
    public static string PrefixPath { get { return Application.streamingAssetsPath; } }

    protected override void Awake()
    {
        base.Awake();

        // ShaderVariantCollection.WarmUp prepares all variants listed in the collection. Doing it
        // in Awake happens before this component's Start.
        if (m_Collection != null) m_Collection.WarmUp();
    }

    void Start()
    {
        
    }

    /// <summary>
    /// Walks the preload entries in array order. For example, three entries of which one is
    /// synchronous return a list of two requests.
    /// </summary>
    public List<AssetBundleCreateRequest> LoadAllAssetsAsync()
    {
        var requests = new List<AssetBundleCreateRequest>();
        for (int i = 0; i < m_PreloadBundleInfos.Length; i++)
        {
            if (m_PreloadBundleInfos[i].m_LoadAsync)
            {
                if (m_PreloadBundleInfos[i].m_LoadAllAssets) requests.Add(m_PreloadBundleInfos[i].m_BundleObject.LoadAllAssetsAsync<UnityEngine.Object>(null));
                else requests.Add(m_PreloadBundleInfos[i].m_BundleObject.LoadMainAsync<UnityEngine.Object>(null));
            }
            else if (m_PreloadBundleInfos[i].m_LoadAllAssets) m_PreloadBundleInfos[i].m_BundleObject.LoadAllAssets<UnityEngine.Object>(!m_PreloadBundleInfos[i].m_KeepLoaded, false);
            else m_PreloadBundleInfos[i].m_BundleObject.LoadMain<UnityEngine.Object>(!m_PreloadBundleInfos[i].m_KeepLoaded, false);

            // Registration runs for async and synchronous entries alike, immediately after the
            // load call, and is keyed by the entry's BundlePath.
            if (m_PreloadBundleInfos[i].m_KeepLoaded) KeepBundleAlive(m_PreloadBundleInfos[i].m_BundleObject.BundlePath);
        }
        return requests;
    }

    //  Keeps the provided AssetBundle loaded the entire application lifetime or until RemoveBundleKeepAlive is called. Usefull for bundles needed throughout the entire application lifetime
    //  such as shader bundles / caches etc
    public void RemoveBundleKeepAlive(AssetBundle i_AssetBundle) { m_BundlesKeptAlive.Remove(i_AssetBundle.name); }
    public void KeepBundleAlive(AssetBundle i_AssetBundle) { KeepBundleAlive(i_AssetBundle.name); }
    void KeepBundleAlive(string i_BundlePath) { if (!m_BundlesKeptAlive.Contains(i_BundlePath)) m_BundlesKeptAlive.Add(i_BundlePath); }

    public void UnloadAllAssetBundles(bool i_UnloadAllObjects = false)
    {
        // The enumerator is advanced by hand with MoveNext and Current rather than with foreach.
        var loadedBundles = AssetBundle.GetAllLoadedAssetBundles().GetEnumerator();
        while (loadedBundles.MoveNext())
        {
            var loadedBundle = loadedBundles.Current;
            // Kept-alive bundles are matched by name only, so a bundle stays loaded whenever its
            // name is in the list.
            if (m_BundlesKeptAlive.Contains(loadedBundle.name)) continue;

            // With false, the bundle is released but objects already loaded from it stay usable.
            // With true, those objects are destroyed as well.
            loadedBundle.Unload(i_UnloadAllObjects);
        }
    }


    public static AssetBundle LoadBundle(string i_BundlePath)
    {
        // A null or empty path is logged and returns null, so every caller treats a null result as
        // a failed load.
        if (string.IsNullOrEmpty(i_BundlePath))
        {
            Debug.LogError("Can't load bundle since path hasn't been set!");
            return null;
        }
        // AssetBundle.LoadFromFile returns null when the bundle cannot be loaded, which the
        // LoadAsset and LoadAllAssets callers check for.
        return AssetBundle.LoadFromFile(Path.Combine(PrefixPath, i_BundlePath));
    }
    public static AssetBundleCreateRequest LoadBundleAsync(string i_BundlePath)
    {
        if (string.IsNullOrEmpty(i_BundlePath))
        {
            Debug.LogError("Can't load bundle since path hasn't been set!");
            return null;
        }
        // The request is returned before loading completes. Its assetBundle can be read once
        // isDone is true.
        return AssetBundle.LoadFromFileAsync(Path.Combine(PrefixPath, i_BundlePath));
    }

    //  Will Load the AssetBundle and immediately try to Load the asset specified from the asset bundle 
    //  -   T should ALWAYS match the asset contained within the AssetBundle specified by i_AssetName (unless null is the intended result)
    //  -   Bundle will be unload once the asset has been loaded/instantiated
    public static T LoadAsset<T>(string i_BundlePath, string i_AssetName, bool i_AutoUnload = true, bool i_UnloadAllLoadedObjects = false) where T : UnityEngine.Object
    {
        var bundle = LoadBundle(i_BundlePath);
        if (bundle == null)
        {
            Debug.LogError("Asset Bundle load failed: Bundle Path => " + i_BundlePath);
            return null;
        }

        var mainAsset = bundle.LoadAsset<T>(i_AssetName);
        if (mainAsset == null)
        {
            Debug.LogError("Main Asset is null => " + i_AssetName + " for bundle => " + i_BundlePath);
            // When the asset is missing, the bundle is unloaded with true, which also destroys
            // anything already loaded from it, and null is returned.
            bundle.Unload(true);
            return null;
        }

        // With the defaults, the bundle is unloaded with false, so the returned asset remains
        // valid after the bundle is gone.
        if (i_AutoUnload) bundle.Unload(i_UnloadAllLoadedObjects);
        return mainAsset;
    }

    //  Same above except you need to supply the AssetBundle reference to unload
    public static T LoadAsset<T>(ref AssetBundle i_AssetBundle, string i_BundlePath, string i_AssetName) where T : UnityEngine.Object
    {
        if (string.IsNullOrEmpty(i_AssetName))
        {
            Debug.LogError("No Asset assigned has been set for bundle => " + i_BundlePath);
            return null;
        }

        // The ref parameter receives the bundle, and on success the bundle is left loaded, so the
        // caller is responsible for unloading it later.
        i_AssetBundle = LoadBundle(i_BundlePath);
        if (i_AssetBundle == null)
        {
            Debug.LogError("Asset Bundle load failed: Bundle Path => " + i_BundlePath);
            return null;
        }

        var mainAsset = i_AssetBundle.LoadAsset<T>(i_AssetName);
        if (mainAsset == null)
        {
            Debug.LogError("Main Asset is null => " + i_AssetName + " for bundle => " + i_BundlePath);
            i_AssetBundle.Unload(true);
            return null;
        }

        return mainAsset;
    }

    //  Will Load the AssetBundle and immediately try to Load all the assets specified from the asset bundle that match type T
    public static T[] LoadAllAssets<T>(string i_BundlePath, bool i_AutoUnload = true, bool i_UnloadAllLoadedObjects = false) where T : UnityEngine.Object
    {
        var bundle = LoadBundle(i_BundlePath);
        if (bundle == null)
        {
            Debug.LogError("Asset Bundle load failed: Bundle Path => " + i_BundlePath);
            return null;
        }

        // Returns only the assets whose type matches T, so a bundle with no such assets yields an
        // empty array.
        T[] allAssets = bundle.LoadAllAssets<T>();
        // Unloading with false by default keeps the returned array's objects alive.
        if (i_AutoUnload) bundle.Unload(i_UnloadAllLoadedObjects);

        return allAssets;
    }

    //  AssetBundleCreateRequest can be disregarded unless its needed rather for whatever reason the callback i_OnAssetLoaded isn't good enough
    public static AssetBundleCreateRequest LoadAssetAsync<T>(string i_BundlePath, string i_AssetName, Action<T> i_OnAssetLoaded) where T : UnityEngine.Object
    {
        // An empty asset name is rejected before any file access or coroutine is started.
        if (string.IsNullOrEmpty(i_AssetName))
        {
            Debug.LogError("No Asset assigned has been set for bundle => " + i_BundlePath);
            return null;
        }

        var AssetBundleCreateRequest = LoadBundleAsync(i_BundlePath);
        if (AssetBundleCreateRequest == null)
        {
            Debug.LogError("Can't load Main asset async since the request is null. BundlePath => " + i_BundlePath);
            return null;
        }
        
        // Without a callback no coroutine runs, so nothing unloads the bundle and the returned
        // request is the caller's only handle on it.
        if(i_OnAssetLoaded != null) Instance.StartCoroutine(Instance.ProcessAsyncRequest(i_AssetName, AssetBundleCreateRequest, i_OnAssetLoaded));
        return AssetBundleCreateRequest;
    }

    IEnumerator ProcessAsyncRequest<T>(string i_AssetName, AssetBundleCreateRequest i_Request, Action<T> i_OnAssetLoaded) where T : UnityEngine.Object
    {
        // Polls once per frame until the bundle has finished loading from disk.
        while (!i_Request.isDone) { yield return null; }

        AssetBundle assetBundle = i_Request.assetBundle;
        AssetBundleRequest assetRequest = assetBundle.LoadAssetAsync<T>(i_AssetName);

        while (!assetRequest.isDone) { yield return null; }
        // The cast to T is applied to whatever asset the request produced; a null asset is passed
        // on as null.
        if (i_OnAssetLoaded != null) i_OnAssetLoaded((T)assetRequest.asset);
        Debug.LogError("Unload");
        // The bundle is unloaded with false only after the callback has run, so the object handed
        // to the callback stays valid.
        assetBundle.Unload(false);
    }

    //  AssetBundleCreateRequest can be disregarded unless its needed rather for whatever reason the callback i_OnAssetsLoaded isn't good enough
    public static AssetBundleCreateRequest LoadAllAssetsAsync<T>(string i_BundlePath, Action<T[]> i_OnAssetsLoaded) where T : UnityEngine.Object
    {
        var AssetBundleCreateRequest = LoadBundleAsync(i_BundlePath);
        if (AssetBundleCreateRequest == null)
        {
            Debug.LogError("Can't load async since the request is null. BundlePath => " + i_BundlePath);
            return null;
        }

        if (i_OnAssetsLoaded != null) Instance.StartCoroutine(Instance.ProcessAllAsyncRequest(AssetBundleCreateRequest, i_OnAssetsLoaded));
        return AssetBundleCreateRequest;
    }

    IEnumerator ProcessAllAsyncRequest<T>(AssetBundleCreateRequest i_Request, Action<T[]> i_OnAssetsLoaded) where T : UnityEngine.Object
    {
        // Same two-stage wait as ProcessAsyncRequest: first the bundle load, then the asset load,
        // each polled per frame.
        while (!i_Request.isDone) { yield return null; }

        AssetBundle assetBundle = i_Request.assetBundle;
        AssetBundleRequest assetRequest = assetBundle.LoadAllAssetsAsync<T>();

        while (!assetRequest.isDone) { yield return null; }
        // allAssets is an Object array, and Array.ConvertAll casts each element to build the T
        // array passed to the callback.
        if (i_OnAssetsLoaded != null) i_OnAssetsLoaded(Array.ConvertAll(assetRequest.allAssets, asset => (T)asset));
        Debug.LogError("Unload");
        assetBundle.Unload(false);
    }
}
