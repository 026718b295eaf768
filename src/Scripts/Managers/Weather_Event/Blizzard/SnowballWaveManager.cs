/*
 * Spawns snowman weather events at fixed spawner points instead of at the position the caller
 * supplies. In Awake, after the base setup, it spawns two snowmen while IsInitialSpawn reports
 * true, then clears the flag. Each spawn scans the spawner children from a random start and uses
 * the first one with no environment collider along a vertical ray through it.
 */
using UnityEngine;
public class SnowballWaveManager : WaveManager {
    [Header("Snowball Wave Manager")]
    [SerializeField]
    private Animator m_BlizzardAnimator;
    [SerializeField]
    private Transform m_SnowmanSpawnersContainer;
    private readonly int SWEEP_HASH = Animator.StringToHash("Sweep");
    private const int INITIAL_SNOWMEN = 2;
    private bool m_InitialSpawn = true;
    public static SnowballWaveManager Instance { get { return m_Instance as SnowballWaveManager; } }
    public bool IsInitialSpawn { get { return m_InitialSpawn; } }
    protected override void Awake() {
        base.Awake();
        for (int i = 0; i < INITIAL_SNOWMEN; i++) {
            SpawnEvent(Vector3.zero, 0, 0, false);
        }
        m_InitialSpawn = false;
    }
    public override void SpawnEvent(Vector3 i_RandomPos, int i_CurrentWaveIndex, int i_WeatherIndex, bool i_IsCustom, int i_Value1 = ~0, int i_Value2 = ~0) {
        int l_ChildCount = m_SnowmanSpawnersContainer.childCount;
        int l_Missed = l_ChildCount; // When all have been checked, if all checks return true, we want to start looking from the beginning.
        int l_RandomIndex = Random.Range(0, m_SnowmanSpawnersContainer.childCount);
        bool l_IsValid = true;
        do {
            i_RandomPos = m_SnowmanSpawnersContainer.GetChild(l_RandomIndex).position;
            RaycastHit l_OutInfo = default;
            // The ray starts 10 units above the spawner and runs 20 down, covering 10 above and 10
            // below. A hit counts as occupied, and the scan moves to the next spawner.
            if (Physics.Raycast(i_RandomPos + (Vector3.up * 10f), Vector3.down, out l_OutInfo, 20f, ProjectUtils.ENVIRONMENT) == false) {
                break;
            }
            l_RandomIndex++;
            l_RandomIndex = l_RandomIndex.Wrap(0, l_ChildCount - 1);
            // Example with 3 spawners where the first two checked are blocked: l_Missed goes 3, 2,
            // 1, and the clear third one breaks with 1 left, so the spawn goes ahead. If all are
            // blocked, l_Missed ends at 0.
            l_Missed--;
        } while (l_Missed > 0);
        // This should never be true due to the limits of snowmen!
        if (l_Missed == 0) {
            Debug.LogError("Unavailable!");
            l_IsValid = false;
        }
        if (l_IsValid) {
            // Custom values are always passed as 0, whatever the caller gave.
            base.SpawnEvent(i_RandomPos, i_CurrentWaveIndex, i_WeatherIndex, i_IsCustom, 0, 0);
        }
    }
}
