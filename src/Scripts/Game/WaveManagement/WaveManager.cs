/*
 * Drives a storm as a run of waves timed against normalized game time, reading a normal or extreme
 * StormData depending on the chaos setting. A two-state machine alternates between Calm and Wave.
 * Calm reads the next wave's start and end percentages. Wave gives each weather entry its spawn
 * times, fires them as time passes, and then advances the wave index. Each spawn can take a random
 * ground position from the spawn bounds, and is either sent through OnlineManager or spawned
 * locally by SpawnEvent, which notifies registered listeners. Only the master or an offline game
 * advances the waves.
 */
using System;
using System.Collections.Generic;

using JALVIBEX;

using UnityEngine;

public class WaveManager : SceneSingleton<WaveManager>
{
    [SerializeField] protected StormData m_StormData;
    [SerializeField] protected StormData m_StormData_Extreme;

    /// <summary>
    /// Read on every access, so if the extreme setting changes mid-game, the wave index is looked
    /// up in the other data.
    /// </summary>
    private StormData Data => SettingsManager.IsChaosExtreme ? m_StormData_Extreme : m_StormData;

    [SerializeField]
    protected Collider[] m_SpawnBounds;

    /// <summary>
    /// Index into the storm data; advanced once per finished wave, and also overwritten by
    /// SpawnEvent with the index it is given.
    /// </summary>
    protected int m_CurrentWaveIndex;

    /// <summary>
    /// One entry per weather info of the current wave; filled on wave enter and cleared when the
    /// wave's end percentage is reached.
    /// </summary>
    private readonly List<SpawnInfo> m_SpawnInfos = new List<SpawnInfo>();

    /// <summary>
    /// Latched true on the first frame the game reports being in game state; never reset.
    /// </summary>
    private bool m_CanUpdate;

    // reused in Update to avoid garbage collection allocs
    private readonly Collider[] m_OverlappingColliders = new Collider[20];

    /// <summary>
    /// Most recent positions first, capped at five; keeps new spawns out of the check radius of
    /// recent ones.
    /// </summary>
    private readonly List<Vector3> m_LastSpawnedPositions = new List<Vector3>();

    private bool m_IsStormDone;

    /// <summary>
    /// Start and end of the current wave as normalized game time, set on calm enter.
    /// </summary>
    private float m_NextMinPercentage;
    private float m_NextMaxPercentage;
    private StateMachine m_SM;

    /// <summary>
    /// Indices of spawn bounds not yet used in the current cycle; left null when there is at most
    /// one bound, so index 0 is always used then.
    /// </summary>
    private List<int> m_AvailableBoundsIndex;
    private Action<WeatherEvent.Type> m_OnEventSpawned;

    /// <summary>
    /// A struct, so any update must replace the whole list element; the percentage list is a
    /// reference and is carried across replacements.
    /// </summary>
    private struct SpawnInfo
    {
        public bool m_IsCustom;
        /// <summary>
        /// For standard entries, the number of spawns still to come; for custom entries, a value
        /// passed through to the event.
        /// </summary>
        public int m_Value1;
        public int m_Value2;

        /// <summary>
        /// Normalized game times still waiting to fire; each is removed once it fires.
        /// </summary>
        public List<float> m_SpawnPercentages;

        public SpawnInfo(bool i_IsCustom, int i_Value1, int i_Value2, List<float> i_SpawnPercentages)
        {
            m_IsCustom = i_IsCustom;

            m_Value1 = i_Value1;
            m_Value2 = i_Value2;
            m_SpawnPercentages = i_SpawnPercentages;
        }
    }

    public enum WaveState
    {
        Calm,
        Wave,
        None
    }

    private void Start()
    {
        // Without data for the current chaos setting the manager disables itself and registers
        // nothing.
        if (Data == null)
        {
            gameObject.SetActive(false);
            return;
        }

        if (GameManager.Exists())
        {
            // Starting the game jumps straight into a wave, skipping the calm wait before the
            // first one.
            GameManager.Instance.RegisterOnGameStart(StartFirstWave);
        }

        // With a single bound there is nothing to rotate between, so the index list stays null.
        if (m_SpawnBounds.Length > 1)
        {
            m_AvailableBoundsIndex = new List<int>();
            for (var i = 0; i < m_SpawnBounds.Length; i++)
            {
                m_AvailableBoundsIndex.Add(i);
            }
        }

        InitSM();
    }

    private void Update()
    {
        // Each check returns early: storm finished, online client that is not master, or chaos
        // off. On the first in-game frame the code only arms m_CanUpdate, so the machine starts
        // running on the following frame.
        if (m_IsStormDone)
            return;

        if (OnlineManager.IsConnected && !OnlineManager.IsMaster)
        {
            return;
        }

        if (!SettingsManager.IsChaosOn)
        {
            return;
        }

        if (!m_CanUpdate)
        {
            m_CanUpdate = GameManager.IsInGameState;
            return;
        }

        m_SM.UpdateSM();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (GameManager.Exists())
        {
            GameManager.Instance.UnregisterOnGameStart(StartFirstWave);
        }
    }

    private void InitSM()
    {
        m_SM = new StateMachine();

        m_SM.AddState((int)WaveState.None);

        // Setup calm State
        m_SM.AddState((int)WaveState.Calm);
        m_SM.OnEnter((int)WaveState.Calm, OnCalmEnter);
        m_SM.OnUpdate((int)WaveState.Calm, OnCalmUpdate, false);

        // Setup wave State
        m_SM.AddState((int)WaveState.Wave);
        m_SM.OnEnter((int)WaveState.Wave, OnWaveEnter);
        m_SM.OnUpdate((int)WaveState.Wave, OnWaveUpdate, false);
        m_SM.OnExit((int)WaveState.Wave, OnWaveExit);

        // The machine begins in Calm; None has no handlers.
        m_SM.Init((int)WaveState.Calm);
    }

    private void ChangeState(WaveState i_State)
    {
        m_SM.ChangeState((int)i_State);
    }

    private void OnCalmEnter()
    {
        // Past the last wave the storm is marked done, which also stops Update from running the
        // machine.
        m_IsStormDone = Data.IsStormDone(m_CurrentWaveIndex);

        if (!m_IsStormDone)
        {
            Data.GetMinMax(m_CurrentWaveIndex, out m_NextMinPercentage, out m_NextMaxPercentage);
        }
    }

    private void OnCalmUpdate()
    {
        // Example: if the next wave starts at 0.3, the wave begins on the first frame that
        // normalized time reaches 0.3.
        if (!m_IsStormDone && GameManager.NormalizedGameTime >= m_NextMinPercentage)
        {
            ChangeState(WaveState.Wave);
        }
    }

    private void OnWaveEnter()
    {
        // Builds one SpawnInfo per weather entry, using the min and max percentages read by the
        // last calm enter.
        var weatherInfoCount = Data.GetWeatherInfosCount(m_CurrentWaveIndex);

        for (var i = 0; i < weatherInfoCount; i++)
        {
            var spawnInfo = new SpawnInfo
            {
                m_SpawnPercentages = new List<float>()
            };

            if (Data.NeedWeatherCustomValues(m_CurrentWaveIndex, i))
            {
                // Custom entries fire once, at the wave start percentage, and carry both
                // configured values.
                spawnInfo.m_IsCustom = true;

                spawnInfo.m_Value1 = Data.GetWeatherEventValue1(m_CurrentWaveIndex, i);
                spawnInfo.m_Value2 = Data.GetWeatherEventValue2(m_CurrentWaveIndex, i);

                spawnInfo.m_SpawnPercentages.Add(m_NextMinPercentage);
            }
            else
            {
                // Standard entries get one random time per spawn: an amount of 3 over a wave from
                // 0.2 to 0.5 gives three times between 0.2 and 0.5, such as 0.27, 0.41 and 0.33.
                spawnInfo.m_Value1 = Data.GetWeatherEventAmount(m_CurrentWaveIndex, i);
                spawnInfo.m_Value2 = Data.GetWeatherEventValue2(m_CurrentWaveIndex, i);

                for (var j = 0; j < spawnInfo.m_Value1; j++)
                {
                    spawnInfo.m_SpawnPercentages.Add(UnityEngine.Random.Range(m_NextMinPercentage, m_NextMaxPercentage));
                }
            }

            m_SpawnInfos.Add(spawnInfo);
        }
    }

    private void OnWaveUpdate()
    {
        for (var i = 0; i < m_SpawnInfos.Count; i++)
        {
            // Custom entries pass even when their value is zero or negative, since for them
            // m_Value1 is not a count.
            if (m_SpawnInfos[i].m_Value1 > 0 || m_SpawnInfos[i].m_IsCustom)
            {
                // Walks backwards so that RemoveAt does not shift entries not yet visited; several
                // times passed in one frame each fire.
                for (var j = m_SpawnInfos[i].m_SpawnPercentages.Count - 1; j >= 0; j--)
                {
                    var spawnPercentage = m_SpawnInfos[i].m_SpawnPercentages[j];
                    if (GameManager.NormalizedGameTime >= spawnPercentage)
                    {
                        OnSpawnWeatherEvent(i);
                        // Removes from the same list that OnSpawnWeatherEvent kept in the
                        // replacement struct, so the removal still takes effect.
                        m_SpawnInfos[i].m_SpawnPercentages.RemoveAt(j);
                    }
                }
            }
        }

        // At the wave end, any times still pending are dropped along with the list, and calm enter
        // then reads the next wave's window.
        if (GameManager.NormalizedGameTime >= m_NextMaxPercentage)
        {
            m_SpawnInfos.Clear();
            m_CurrentWaveIndex++;
            ChangeState(WaveState.Calm);
        }
    }

    protected virtual void OnWaveExit()
    {
    }

    protected virtual void OnSpawnWeatherEvent(int i_WeatherIndex)
    {
        // Reads the entry's settings for the current wave, and uses Vector3.zero when the entry
        // does not want a random position.
        var layerMask = Data.GetEventLayerMask(m_CurrentWaveIndex, i_WeatherIndex);
        var radius = Data.GetEventLayerRadius(m_CurrentWaveIndex, i_WeatherIndex);
        var isCustom = Data.NeedWeatherCustomValues(m_CurrentWaveIndex, i_WeatherIndex);
        var randomPos = Data.UseRandomPosition(m_CurrentWaveIndex, i_WeatherIndex)
            ? GetRandomPosition(layerMask, radius)
            : Vector3.zero;

        if (OnlineManager.IsConnected)
        {
            // When online, the event goes through OnlineManager instead of being spawned locally
            // here.
            OnlineManager.RemoteWeatherEvent(randomPos, m_CurrentWaveIndex, i_WeatherIndex, isCustom,
                                             m_SpawnInfos[i_WeatherIndex].m_Value1, m_SpawnInfos[i_WeatherIndex].m_Value2);
        }
        else
        {
            SpawnEvent(randomPos, m_CurrentWaveIndex, i_WeatherIndex, isCustom,
                       m_SpawnInfos[i_WeatherIndex].m_Value1, m_SpawnInfos[i_WeatherIndex].m_Value2);
        }

        // Decrements the remaining count; for a standard entry of 3 it goes 3, 2, 1, 0 across its
        // three spawns.
        m_SpawnInfos[i_WeatherIndex] = new SpawnInfo(isCustom, 
                                                     m_SpawnInfos[i_WeatherIndex].m_Value1 - 1,
                                                     m_SpawnInfos[i_WeatherIndex].m_Value2,
                                                     m_SpawnInfos[i_WeatherIndex].m_SpawnPercentages);
    }

    public virtual void SpawnEvent(Vector3 i_RandomPos, int i_CurrentWaveIndex, int i_WeatherIndex, bool i_IsCustom, int i_Value1 = -1, int i_Value2 = -1)
    {
        // Sets the wave index from its argument before spawning, so the data lookup and the
        // listener's event type use the index passed in.
        m_CurrentWaveIndex = i_CurrentWaveIndex;
        Data.SpawnWeatherEvent(i_RandomPos, m_CurrentWaveIndex, i_WeatherIndex, i_Value1, i_Value2);

        m_OnEventSpawned?.Invoke(Data.GetWeatherEventType(m_CurrentWaveIndex, i_WeatherIndex));
    }

    protected virtual Vector3 GetRandomPosition(LayerMask i_LayerMask, float i_Radius)
    {
        // Returns a point with y of 0. With a layer mask of 0 the first candidate is taken.
        // Otherwise up to five candidates are tried until one clears both recent spawns and
        // blocking colliders, and the last one is kept if none does.
        if ((m_SpawnBounds == null) || (m_SpawnBounds.Length == 0))
        {
            Debug.LogError("[WaveManager] Spawn Bounds is not assigned. Can't find a random position!");
            return Vector3.zero;
        }

        var useLayerMask = i_LayerMask.value != 0;
        var overlapFound = false;

        var res = Vector3.zero;

        // Reduce retry count when instantiating completely random spawned objects.
        var retryCount = 5;

        var useAvaialableBoundsIndex = m_AvailableBoundsIndex != null;
        // At first we early out the check if the i_LayerMask is null, meaning we don't check for overlaps at all.
        var index = 0;
        do
        {
            // Each attempt may draw a different bound from the list; only the index drawn last is
            // removed after the loop.
            index = useAvaialableBoundsIndex
                ? m_AvailableBoundsIndex[UnityEngine.Random.Range(0, m_AvailableBoundsIndex.Count)]
                : 0;
            var bounds = m_SpawnBounds[index];
            var currentBound = bounds.bounds;

            if (bounds is SphereCollider)
            {
                // Sphere bounds sample within the collider's radius around its transform position,
                // then flatten the point to the ground plane.
                res = bounds.transform.position + UnityEngine.Random.insideUnitSphere * (bounds as SphereCollider).radius;
                res.y = 0;
            }
            else
            {
                // Other colliders sample x and z uniformly inside their world-space axis-aligned
                // bounds.
                res = new Vector3(UnityEngine.Random.Range(currentBound.min.x, currentBound.max.x),
                    0,
                    UnityEngine.Random.Range(currentBound.min.z, currentBound.max.z));
            }

            if (useLayerMask)
            {
                overlapFound = false;

                for (var j = 0; j < m_LastSpawnedPositions.Count; j++)
                {
                    if ((m_LastSpawnedPositions[j] - res).magnitude <= i_Radius)
                    {
                        overlapFound = true;
                        break;
                    }
                }

                if (!overlapFound)
                {
                    // This Physics.OverlapSphere will not generate garbage unlike non native version.
                    var numFound = Physics.OverlapSphereNonAlloc(res, i_Radius, m_OverlappingColliders, i_LayerMask);

                    for (var j = 0; j < numFound; j++)
                    {
                        var rb = m_OverlappingColliders[j].GetComponent<Rigidbody>();

                        // Colliders with no rigidbody or a kinematic one block a spawn; colliders
                        // on dynamic rigidbodies do not.
                        if ((rb == null) || rb.isKinematic)
                        {
                            overlapFound = true;
                            break;
                        }
                    }
                }

                retryCount--;

                if (retryCount <= 0)
                {
                    break;
                }
            }
        }
        while (useLayerMask && overlapFound);

        if (useLayerMask)
        {
            // Recorded even when the retries ran out while still overlapping.
            m_LastSpawnedPositions.Insert(0, res);

            if (m_LastSpawnedPositions.Count > 5)
            {
                m_LastSpawnedPositions.RemoveAt(m_LastSpawnedPositions.Count - 1);
            }
        }

        // Used to remove a bound index only when we find a valid position
        // (e.g. when we don't retry when a random pos is found in a same pos than another meteor)

        if (useAvaialableBoundsIndex)
        {
            // Example with three bounds: [0,1,2], draw 1 → [0,2], draw 2 → [0], draw 0 → empty,
            // refilled to [0,1,2], so each bound is used once per cycle.
            m_AvailableBoundsIndex.Remove(index);

            if (m_AvailableBoundsIndex.Count == 0)
            {
                for (var i = 0; i < m_SpawnBounds.Length; i++)
                {
                    m_AvailableBoundsIndex.Add(i);
                }
            }
        }

        return res;
    }

    private void StartFirstWave()
    {
        ChangeState(WaveState.Wave);
    }

    public void RegisterOnEventSpawned(Action<WeatherEvent.Type> i_OnEventSpawned)
    {
        // Listeners receive the type of each event spawned through SpawnEvent.
        m_OnEventSpawned += i_OnEventSpawned;
    }

    public void UnregisterOnEventSpawned(Action<WeatherEvent.Type> i_OnEventSpawned)
    {
        m_OnEventSpawned -= i_OnEventSpawned;
    }
}
