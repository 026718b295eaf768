// A stand-in for Wwise's sound engine state, written from this project's callers.
using System.Collections.Generic;
using UnityEngine;

// Stand-in only, not part of Wwise: what AkSoundEngine was told, for the host and the tests to read.
public static class AkStandIn
{
    private static readonly Dictionary<string, float> s_GlobalRTPCs = new Dictionary<string, float>();
    private static uint s_LastID;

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

    // A new playing or bank ID.
    internal static uint NewID()
    {
        return ++s_LastID;
    }

    // A value set on an object is not kept: only the global ones are read.
    internal static void SetRTPC(string i_Name, float i_Value, GameObject i_GameObject)
    {
        if (ReferenceEquals(i_GameObject, null))
        {
            s_GlobalRTPCs[i_Name] = i_Value;
        }
    }
}
