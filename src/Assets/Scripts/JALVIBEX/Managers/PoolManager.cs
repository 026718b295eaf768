using JALVIBEX;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Component that stores informations about the pool the GameObject it's attached too needs to create.
/// </summary>
public class PoolInfo : MonoBehaviour
{
    public AssetBundleObject m_Bundle;
    /// <summary>
    /// List of all the object pools this GameObject need to use.
    /// </summary>
    public List<PrefabPoolOption> m_PrefabPoolOptions = new List<PrefabPoolOption>();

    /// <summary>
    /// Names of the pools this PoolInfo created itself.
    /// </summary>
    private readonly List<string> m_CreatedPools = new List<string>();

    /// <summary>
    /// Creates a pool for each object this PoolInfo contains a reference to.
    /// </summary>
    private void Start()
    {
        // Pools are only built when a PoolManager already exists; otherwise nothing is created or
        // recorded, and OnDestroy has nothing to delete.
        if (PoolManager.Exists())
        {
            AssetBundle assetBundle = AssetBundleManager.LoadBundle(m_Bundle.BundlePath);
            for (int i = 0; i < m_PrefabPoolOptions.Count; i++)
            {
                if (!string.IsNullOrEmpty(m_PrefabPoolOptions[i].PrefabName))
                {
                    // A pool that already exists is left to whoever created it and is not recorded
                    // here, so this PoolInfo never deletes a pool it did not make.
                    if (!PoolManager.Instance.ContainsObject(m_PrefabPoolOptions[i].PrefabName))
                    {
                        PoolManager.Instance.CreatePool(assetBundle, m_PrefabPoolOptions[i], i, true);
                        m_CreatedPools.Add(m_PrefabPoolOptions[i].PrefabName);
                    }
                }
                else
                {
                    Debug.LogError("PoolInfo Error. Trying to add an empty object in the PoolManager!");
                }
            }
            // The bundle is unloaded with false only after every pool is built, so assets already
            // loaded from it stay alive.
            assetBundle.Unload(false);
        }
    }

    /// <summary>
    /// Deletes all the pools this PoolInfo created.
    /// </summary>
    private void OnDestroy()
    {
        if (PoolManager.Exists())
        {
            for (int i = 0; i < m_PrefabPoolOptions.Count; i++)
            {
                // Only names recorded in Start are deleted, so a pool shared with another PoolInfo
                // that made it first survives.
                if (!string.IsNullOrEmpty(m_PrefabPoolOptions[i].PrefabName) && m_CreatedPools.Contains(m_PrefabPoolOptions[i].PrefabName))
                {
                    PoolManager.Instance.DeletePool(m_PrefabPoolOptions[i].PrefabName);
                }
            }
        }
    }
}
