// A stand-in for Steamworks.SteamUserStats, written from this project's callers.
namespace Steamworks
{
    // No platform behind it, and nothing reads the user's stats and achievements back: they are not kept.
    public static class SteamUserStats
    {
        public static bool SetStat(string pchName, int nData)
        {
            return true;
        }

        public static bool SetStat(string pchName, float fData)
        {
            return true;
        }

        public static bool SetAchievement(string pchName)
        {
            return true;
        }

        // Nothing is kept to store.
        public static bool StoreStats()
        {
            return true;
        }
    }
}
