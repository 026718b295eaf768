/*
 * Holds a storm's configuration as a ScriptableObject asset: an ordered list of waves, each with a
 * percentage range and weather entries that pair a WeatherEvent with a min and max amount. Callers
 * address entries by wave index and weather index to read spawn checks, pick amounts, and spawn or
 * set up events. Only IsStormDone and GetMinMax accept a wave index past the last wave; the other
 * accessors index the lists directly and throw on out-of-range indices.
 */
using System.Collections.Generic;
using UnityEngine;
public class StormData : ScriptableObject {
    [System.Serializable]
    private class WeatherInfo {
        public int m_MinAmount;
        public int m_MaxAmount;
        public WeatherEvent m_WeatherEvent;
    }
    [System.Serializable]
    private class StormWave {
        public float m_MinPercentage;
        public float m_MaxPercentage;
        public List<WeatherInfo> m_WeatherInfos;
    }
    [SerializeField]
    private List<StormWave> m_StormWaves;
    public bool IsStormDone(int i_StormWaveIndex) {
        // True once the index reaches the wave count, for example index 3 with 3 waves.
        return i_StormWaveIndex >= m_StormWaves.Count;
    }
    public void GetMinMax(int i_StormWaveIndex, out float i_MinPercentage, out float i_MaxPercentage) {
        // Out-of-range indices give 0 and 0 instead of throwing.
        if (i_StormWaveIndex < 0 || i_StormWaveIndex >= m_StormWaves.Count) {
            i_MinPercentage = 0f;
            i_MaxPercentage = 0f;
            return;
        }
        i_MinPercentage = m_StormWaves[i_StormWaveIndex].m_MinPercentage;
        i_MaxPercentage = m_StormWaves[i_StormWaveIndex].m_MaxPercentage;
    }
    public LayerMask GetEventLayerMask(int i_StormWaveIndex, int i_WeatherIndex) {
        return m_StormWaves[i_StormWaveIndex].m_WeatherInfos[i_WeatherIndex].m_WeatherEvent.m_SpawnLayerCheck;
    }
    public float GetEventLayerRadius(int i_StormWaveIndex, int i_WeatherIndex) {
        return m_StormWaves[i_StormWaveIndex].m_WeatherInfos[i_WeatherIndex].m_WeatherEvent.m_SpawnCheckRadius;
    }
    public WeatherEvent.Type GetWeatherEventType(int i_StormWaveIndex, int i_WeatherIndex) {
        return m_StormWaves[i_StormWaveIndex].m_WeatherInfos[i_WeatherIndex].m_WeatherEvent.m_Type;
    }
    public void SpawnWeatherEvent(Vector3 i_Position, int i_StormWaveIndex, int i_WeatherIndex, int i_Value1, int i_Value2) {
        m_StormWaves[i_StormWaveIndex].m_WeatherInfos[i_WeatherIndex].m_WeatherEvent.Spawn(i_Position, i_Value1, i_Value2);
    }
    public void SetupCrumbles(int i_StormWaveIndex, int i_WeatherIndex, List<Crumble> i_TilesList) {
        m_StormWaves[i_StormWaveIndex].m_WeatherInfos[i_WeatherIndex].m_WeatherEvent.Crumble(i_TilesList);
    }
    public int GetWeatherInfosCount(int i_StormWaveIndex) {
        return m_StormWaves[i_StormWaveIndex].m_WeatherInfos.Count;
    }
    public bool UseRandomPosition(int i_StormWaveIndex, int i_WeatherIndex) {
        var weatherInfo = m_StormWaves[i_StormWaveIndex].m_WeatherInfos[i_WeatherIndex];
        // False for ring rotations, orb spawns, and snowmen while the current mode is
        // SnowBallFight. Every other event uses a random position.
        if (weatherInfo.m_WeatherEvent.m_Type == WeatherEvent.Type.RingRotation ||
            weatherInfo.m_WeatherEvent.m_Type == WeatherEvent.Type.SpawnOrbs ||
            (weatherInfo.m_WeatherEvent.m_Type == WeatherEvent.Type.Snowman && GameModeManager.CurrentGameMode == GameMode.SnowBallFight))
            return false;
        return true;
    }
    public bool NeedWeatherCustomValues(int i_StormWaveIndex, int i_WeatherIndex) {
        // Only ring rotations need custom values, which are read through GetWeatherEventValue1 and
        // GetWeatherEventValue2.
        if (m_StormWaves[i_StormWaveIndex].m_WeatherInfos[i_WeatherIndex].m_WeatherEvent.m_Type == WeatherEvent.Type.RingRotation) {
            return true;
        }
        return false;
    }
    public int GetWeatherEventAmount(int i_StormWaveIndex, int i_WeatherIndex) {
        var weatherInfo = m_StormWaves[i_StormWaveIndex].m_WeatherInfos[i_WeatherIndex];
        // A max below the min returns the min. Integer Random.Range excludes its upper bound, so
        // the +1 makes the max reachable: min 2 and max 4 yield 2, 3 or 4.
        if (weatherInfo.m_MaxAmount < weatherInfo.m_MinAmount) {
            return weatherInfo.m_MinAmount;
        }
        return Random.Range(weatherInfo.m_MinAmount, weatherInfo.m_MaxAmount + 1);
    }
    #region Custom Values
    /// <summary>
    /// Used for Ring Rotations to set custom positions and a custom speed!
    /// </summary>
    public int GetWeatherEventValue1(int i_StormWaveIndex, int i_WeatherIndex) {
        // Reuses m_MinAmount as the first custom value rather than as an amount.
        return m_StormWaves[i_StormWaveIndex].m_WeatherInfos[i_WeatherIndex].m_MinAmount;
    }
    public int GetWeatherEventValue2(int i_StormWaveIndex, int i_WeatherIndex) {
        // The second custom value is the stored m_MaxAmount.
        return m_StormWaves[i_StormWaveIndex].m_WeatherInfos[i_WeatherIndex].m_MaxAmount;
    }
    #endregion
}
