/*
 * After the base class spawns each weather event, hands the inspector-set list of Crumble tiles to
 * that wave's event through StormData.SetupCrumbles.
 */
using System.Collections.Generic;
using UnityEngine;
public class PerfectStormWaveManager : WaveManager {
    [SerializeField]
    private List<Crumble> m_TileList = new List<Crumble>();
    public List<Crumble> TileList { get { return m_TileList; } }
    protected override void OnSpawnWeatherEvent(int i_WeatherIndex) {
        base.OnSpawnWeatherEvent(i_WeatherIndex);
        m_StormData.SetupCrumbles(m_CurrentWaveIndex, i_WeatherIndex, m_TileList);
    }
}
