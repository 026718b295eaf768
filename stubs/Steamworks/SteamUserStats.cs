// A stand-in for Steamworks.SteamUserStats, written from this project's callers.
using System.Collections.Generic;

namespace Steamworks
{
    // No platform behind it: the user's stats and achievements live in memory for the session.
    public static class SteamUserStats
    {
        private static readonly Dictionary<string, float> s_Stats = new Dictionary<string, float>();
        private static readonly HashSet<string> s_Achievements = new HashSet<string>();

        public static bool SetStat(string pchName, int nData)
        {
            s_Stats[pchName] = nData;
            return true;
        }

        public static bool SetStat(string pchName, float fData)
        {
            s_Stats[pchName] = fData;
            return true;
        }

        public static bool GetStat(string pchName, out int pData)
        {
            float value;
            bool found = s_Stats.TryGetValue(pchName, out value);
            pData = (int)value;
            return found;
        }

        public static bool GetStat(string pchName, out float pData)
        {
            return s_Stats.TryGetValue(pchName, out pData);
        }

        public static bool SetAchievement(string pchName)
        {
            s_Achievements.Add(pchName);
            return true;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = s_Achievements.Contains(pchName);
            return true;
        }

        public static bool ClearAchievement(string pchName)
        {
            s_Achievements.Remove(pchName);
            return true;
        }

        // Stats are already where they are read from.
        public static bool StoreStats()
        {
            return true;
        }
    }
}
