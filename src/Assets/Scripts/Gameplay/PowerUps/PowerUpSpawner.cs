/*
 * Drops one power-up on a free spawn point each interval, with at most m_MaxItems alive at once.
 * m_Spawned maps each live item to the index of the point it took. Update's pruning, SpawnRandom's
 * free-point search and OnDespawn all track which points are taken through that one dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

//Drops power-ups on the free spots of the arena during a match, when the game's settings allow them
public class PowerUpSpawner : SceneSingleton<PowerUpSpawner>
{
    private const string ONLINE_PATH = "Powerups/";

    [SerializeField] private PowerUpItem[] m_Prefabs = new PowerUpItem[0];
    [SerializeField] private Transform[] m_SpawnPoints = new Transform[0];
    [SerializeField] private float m_SpawnInterval = 10f;
    [SerializeField] private int m_MaxItems = 2;

    private float m_Timer;
    private readonly Dictionary<PowerUpItem, int> m_Spawned = new Dictionary<PowerUpItem, int>();

    protected override void Awake()
    {
        base.Awake();
        m_Timer = m_SpawnInterval;
    }

    private void Update()
    {
        // When any gate fails, the method returns before the decrement, so the timer holds its
        // value instead of running down.
        if (!SettingsManager.PowerupsEnabled || !OnlineManager.IsModifiable || !GameManager.IsInGameState)
        {
            return;
        }

        m_Timer -= Time.deltaTime;
        if (m_Timer > 0f)
        {
            return;
        }

        // The timer is reset before any spawn is tried. With m_SpawnInterval 10 and every point
        // taken, the next try is still 10 seconds away.
        m_Timer = m_SpawnInterval;

        //Items gone another way (into the water) free their spot
        List<PowerUpItem> gone = new List<PowerUpItem>();
        // Destroyed items compare equal to null under Unity's equality but are still usable as
        // keys. They are removed in a second loop because the dictionary can't change while its
        // keys are enumerated.
        foreach (PowerUpItem item in m_Spawned.Keys)
        {
            if (item == null)
            {
                gone.Add(item);
            }
        }

        for (int i = 0; i < gone.Count; i++)
        {
            m_Spawned.Remove(gone[i]);
        }

        if (m_Spawned.Count < m_MaxItems)
        {
            SpawnRandom();
        }
    }

    private void SpawnRandom()
    {
        List<int> freePoints = new List<int>();
        for (int i = 0; i < m_SpawnPoints.Length; i++)
        {
            if (m_SpawnPoints[i] != null && !m_Spawned.ContainsValue(i))
            {
                freePoints.Add(i);
            }
        }

        if (freePoints.Count == 0 || m_Prefabs.Length == 0)
        {
            return;
        }

        int point = JALVIBEXUtils.Random(freePoints);
        PowerUpItem prefab = JALVIBEXUtils.Random(m_Prefabs);
        Transform spawnPoint = m_SpawnPoints[point];

        // Online spawning goes by ONLINE_PATH plus the prefab's name, so the prefab's name must
        // also work as that path.
        GameObject spawned = OnlineManager.IsConnected
            ? JALVIBEX.Spawner.Spawn(ONLINE_PATH + prefab.name, spawnPoint.position, spawnPoint.rotation)
            : Instantiate(prefab.gameObject, spawnPoint.position, spawnPoint.rotation);

        PowerUpItem item = spawned != null ? spawned.GetComponent<PowerUpItem>() : null;
        // A spawned object without a PowerUpItem is not tracked and holds no point.
        if (item != null)
        {
            m_Spawned[item] = point;
        }
    }

    public void OnDespawn(PowerUpItem i_Item)
    {
        if (i_Item != null)
        {
            m_Spawned.Remove(i_Item);
        }
    }
}
