// A stand-in for Wwise's sound engine state, written from this project's callers.
using System.Collections.Generic;
using UnityEngine;

// Stand-in only, not part of Wwise: what AkSoundEngine was told, for the host and the tests to read.
public static class AkStandIn
{
    private static readonly Dictionary<string, uint> s_LoadedBanks = new Dictionary<string, uint>();
    private static readonly Dictionary<string, float> s_GlobalRTPCs = new Dictionary<string, float>();
    private static uint s_LastPlayingID;
    private static uint s_LastBankID;

    // The global value, else null when never set.
    public static float? GetRTPC(string i_Name)
    {
        float value;
        if (s_GlobalRTPCs.TryGetValue(i_Name, out value))
        {
            return value;
        }
        return null;
    }

    internal static uint Post()
    {
        return ++s_LastPlayingID;
    }

    // A value set on an object is not kept: only the global ones are read.
    internal static void SetRTPC(string i_Name, float i_Value, GameObject i_GameObject)
    {
        if (ReferenceEquals(i_GameObject, null))
        {
            s_GlobalRTPCs[i_Name] = i_Value;
        }
    }

    internal static uint LoadBank(string i_Name)
    {
        uint bankID;
        if (!s_LoadedBanks.TryGetValue(i_Name, out bankID))
        {
            bankID = ++s_LastBankID;
            s_LoadedBanks.Add(i_Name, bankID);
        }
        return bankID;
    }

    internal static bool UnloadBank(string i_Name)
    {
        return s_LoadedBanks.Remove(i_Name);
    }
}
