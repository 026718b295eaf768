/*
 * Two maps carry the state: m_Pools finds a pool by its lower-cased name, and m_SpawnedPools finds
 * the pool of each instance handed out. Spawn takes an inactive instance or makes one, recording
 * it in both places; Despawn undoes that, restores renderers, deactivates it and parks it under
 * the pool's container. InitPool must run before a global pool can serve a Spawn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace JALVIBEX
{
    // Pools of prefabs by name (names are not case sensitive). The global pools come from the manager's own bundle and live
    // for the whole application; the local ones are made and deleted by a PoolInfo of a scene.
    // A spawned object keeps its prefab's name, so that ContainsObject(name) finds its pool.
    public class PoolManager : Singleton<PoolManager>
    {
        /// <summary>
        /// A pool named "Spark" gets a child object "Spark_Container" under this manager, holding
        /// its instances.
        /// </summary>
        private const string CONTAINER_SUFFIX = "_Container";

        /// <summary>
        /// An instance sits in m_Available while inactive and waiting, and in m_Spawned while
        /// handed out; m_IsLocal keeps local pools out of ResetGlobalPools.
        /// </summary>
        private class Pool
        {
            public string           m_Name;
            public GameObject       m_Prefab;
            public Transform        m_Container;
            public bool             m_IsLocal;
            public List<GameObject> m_Available = new List<GameObject>();
            public List<GameObject> m_Spawned = new List<GameObject>();
        }

        [SerializeField]
        private AssetBundleObject       m_Bundle;
        [SerializeField]
        private List<PrefabPoolOption>  m_PrefabPoolOptions = new List<PrefabPoolOption>();

        private Dictionary<string, Pool>        m_Pools = new Dictionary<string, Pool>();
        /// <summary>
        /// Despawn finds an instance's pool only through this map; an object missing from it is
        /// destroyed, not pooled.
        /// </summary>
        private Dictionary<GameObject, Pool>    m_SpawnedPools = new Dictionary<GameObject, Pool>();

        // Makes the global pools.
        public void InitPool()
        {
            if (m_Bundle == null || string.IsNullOrEmpty(m_Bundle.BundlePath))
                return;

            AssetBundle assetBundle = AssetBundleManager.LoadBundle(m_Bundle.BundlePath);
            if (assetBundle == null)
                return;

            for (int i = 0; i < m_PrefabPoolOptions.Count; i++)
            {
                // A name that already has a pool is skipped, so repeated options or an earlier
                // pool are not replaced.
                if (!ContainsObject(m_PrefabPoolOptions[i].PrefabName))
                    CreatePool(assetBundle, m_PrefabPoolOptions[i], i, false);
            }
            // Unloading with false frees the bundle but keeps the prefabs already loaded from it,
            // which the pools still reference.
            assetBundle.Unload(false);
        }

        public void CreatePool(AssetBundle i_AssetBundle, PrefabPoolOption i_Option, int i_Index, bool i_IsLocal)
        {
            GameObject prefab = i_AssetBundle.LoadAsset<GameObject>(i_Option.PrefabName);
            if (prefab == null)
            {
                Debug.LogError("PoolManager: prefab " + i_Option.PrefabName + " not found in bundle " + i_AssetBundle.name);
                return;
            }

            Pool pool = new Pool();
            pool.m_Name = i_Option.PrefabName;
            pool.m_Prefab = prefab;
            pool.m_IsLocal = i_IsLocal;
            pool.m_Container = new GameObject(i_Option.PrefabName + CONTAINER_SUFFIX).transform;
            pool.m_Container.SetParent(transform, false);
            // Keyed lower-case to match ContainsObject, Spawn and DeletePool, which all lower the
            // name they are given.
            m_Pools[i_Option.PrefabName.ToLower()] = pool;

            // PreloadCount instances are made up front, inactive under the container; zero or less
            // preloads none.
            for (int i = 0; i < i_Option.PreloadCount; i++)
                pool.m_Available.Add(CreateInstance(pool));
        }

        public bool ContainsObject(string i_Name)
        {
            return m_Pools.ContainsKey(i_Name.ToLower());
        }

        public void DeletePool(string i_Name)
        {
            Pool pool;
            if (!m_Pools.TryGetValue(i_Name.ToLower(), out pool))
                return;

            // Handed-out instances may have been moved under other parents, so each is destroyed
            // by itself; the available ones go with the container, their parent.
            for (int i = 0; i < pool.m_Spawned.Count; i++)
            {
                if (pool.m_Spawned[i] != null)
                {
                    m_SpawnedPools.Remove(pool.m_Spawned[i]);
                    Destroy(pool.m_Spawned[i]);
                }
            }
            if (pool.m_Container != null)
                Destroy(pool.m_Container.gameObject);

            m_Pools.Remove(i_Name.ToLower());
        }

        // Null when no pool holds that name.
        public Transform Spawn(string i_Name, Vector3 i_Position = default, Quaternion i_Rotation = default)
        {
            Pool pool;
            if (!m_Pools.TryGetValue(i_Name.ToLower(), out pool))
            {
                Debug.LogError("PoolManager: no pool for " + i_Name);
                return null;
            }

            GameObject spawned = null;
            // Takes from the end of the list and drops entries destroyed while waiting: from [A,
            // B] with B destroyed, B is dropped and A is spawned.
            while (spawned == null && pool.m_Available.Count > 0)
            {
                spawned = pool.m_Available[pool.m_Available.Count - 1];
                pool.m_Available.RemoveAt(pool.m_Available.Count - 1);
            }
            // An empty pool grows by one instance; there is no upper limit.
            if (spawned == null)
                spawned = CreateInstance(pool);

            pool.m_Spawned.Add(spawned);
            m_SpawnedPools[spawned] = pool;

            Transform spawnedTransform = spawned.transform;
            // Parenting first and then setting world position and rotation puts the object at
            // i_Position whatever the container's transform.
            spawnedTransform.SetParent(pool.m_Container, false);
            spawnedTransform.position = i_Position;
            // An omitted rotation is default(Quaternion), all zeros, which is not a valid
            // rotation, so identity is used instead.
            spawnedTransform.rotation = IsZero(i_Rotation) ? Quaternion.identity : i_Rotation;
            // Activated last, so its enable callbacks already see its final place.
            spawned.SetActive(true);

            return spawnedTransform;
        }

        // Sends a spawned object back to its pool (after i_Delay seconds when above 0); an object of no pool is destroyed.
        public void Despawn(GameObject i_Object, float i_Delay = -1f)
        {
            if (i_Object == null)
                return;

            // The coroutine runs on this manager and later calls Despawn with no delay; if the
            // object was destroyed meanwhile, the null check ends it.
            if (i_Delay > 0f)
            {
                StartCoroutine(DespawnLater(i_Object, i_Delay));
                return;
            }

            Pool pool;
            if (!m_SpawnedPools.TryGetValue(i_Object, out pool))
            {
                Destroy(i_Object);
                return;
            }

            m_SpawnedPools.Remove(i_Object);
            pool.m_Spawned.Remove(i_Object);
            // Without a container to park under, the object is destroyed after leaving the pool's
            // lists.
            if (pool.m_Container == null)
            {
                Destroy(i_Object);
                return;
            }

            PoolRendererReset rendererReset = i_Object.GetComponent<PoolRendererReset>();
            if (rendererReset != null)
                rendererReset.ResetRenderers();

            i_Object.SetActive(false);
            i_Object.transform.SetParent(pool.m_Container, false);
            pool.m_Available.Add(i_Object);
        }

        public void Despawn(Transform i_Transform, float i_Delay = -1f)
        {
            if (i_Transform != null)
                Despawn(i_Transform.gameObject, i_Delay);
        }

        // After a scene change: the objects of the global pools come back to them, those destroyed with the scene are forgotten.
        public void ResetGlobalPools()
        {
            foreach (Pool pool in m_Pools.Values)
            {
                if (pool.m_IsLocal)
                    continue;

                // Despawn removes entries from pool.m_Spawned, so the loop walks a copy instead of
                // the list it changes.
                List<GameObject> spawned = new List<GameObject>(pool.m_Spawned);
                for (int i = 0; i < spawned.Count; i++)
                {
                    // A destroyed instance reads as null in Unity, yet its stale reference is
                    // still the entry to remove from both lists.
                    if (spawned[i] == null)
                    {
                        pool.m_Spawned.Remove(spawned[i]);
                        m_SpawnedPools.Remove(spawned[i]);
                    }
                    else
                    {
                        Despawn(spawned[i]);
                    }
                }
            }
        }

        private GameObject CreateInstance(Pool i_Pool)
        {
            // Renamed after the prefab, without the "(Clone)" suffix that Instantiate adds, so an
            // instance's name still finds its pool.
            GameObject instance = Instantiate(i_Pool.m_Prefab, i_Pool.m_Container);
            instance.name = i_Pool.m_Prefab.name;
            instance.SetActive(false);
            return instance;
        }

        private IEnumerator DespawnLater(GameObject i_Object, float i_Delay)
        {
            yield return new WaitForSeconds(i_Delay);
            Despawn(i_Object);
        }

        private static bool IsZero(Quaternion i_Rotation)
        {
            return i_Rotation.x == 0f && i_Rotation.y == 0f && i_Rotation.z == 0f && i_Rotation.w == 0f;
        }
    }
}
