using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

// A reference to an asset bundle by its path under the streaming assets ({"m_BundlePath": "shop/colors/red"}).
// The bundle's main asset bears the bundle's name (the last part of its path).
[Serializable]
public class AssetBundleObject
{
    [SerializeField]
    private string m_BundlePath;

    public string BundlePath { get { return m_BundlePath; } }
    public string MainAssetName { get { return Path.GetFileName(m_BundlePath); } }

    public T LoadMain<T>(bool i_AutoUnload = true, bool i_UnloadAllLoadedObjects = false) where T : UnityEngine.Object
    {
        return AssetBundleManager.LoadAsset<T>(m_BundlePath, MainAssetName, i_AutoUnload, i_UnloadAllLoadedObjects);
    }

    // The bundle stays loaded in i_AssetBundle; the caller unloads it.
    public T LoadMain<T>(ref AssetBundle i_AssetBundle) where T : UnityEngine.Object
    {
        return AssetBundleManager.LoadAsset<T>(ref i_AssetBundle, m_BundlePath, MainAssetName);
    }

    public AssetBundleCreateRequest LoadMainAsync<T>(Action<T> i_OnAssetLoaded) where T : UnityEngine.Object
    {
        return AssetBundleManager.LoadAssetAsync<T>(m_BundlePath, MainAssetName, i_OnAssetLoaded);
    }

    public T[] LoadAllAssets<T>(bool i_AutoUnload = true, bool i_UnloadAllLoadedObjects = false) where T : UnityEngine.Object
    {
        return AssetBundleManager.LoadAllAssets<T>(m_BundlePath, i_AutoUnload, i_UnloadAllLoadedObjects);
    }

    public AssetBundleCreateRequest LoadAllAssetsAsync<T>(Action<T[]> i_OnAssetsLoaded) where T : UnityEngine.Object
    {
        return AssetBundleManager.LoadAllAssetsAsync<T>(m_BundlePath, i_OnAssetsLoaded);
    }
}
