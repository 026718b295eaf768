// A stand-in for Wwise's sound engine state, written from this project's callers.
using System.Collections.Generic;
using UnityEngine;

// Stand-in only, not part of Wwise: what AkSoundEngine was told, for the host and the tests to read.
public static class AkStandIn
{
    public sealed class PostedEvent
    {
        public string Name;
        public GameObject GameObject;
        public uint PlayingID;
        public bool IsPlaying;
    }

    private static readonly List<PostedEvent> s_PostedEvents = new List<PostedEvent>();
    private static readonly Dictionary<string, uint> s_LoadedBanks = new Dictionary<string, uint>();
    private static readonly Dictionary<string, float> s_GlobalRTPCs = new Dictionary<string, float>();
    private static readonly Dictionary<(string, GameObject), float> s_ObjectRTPCs = new Dictionary<(string, GameObject), float>();
    private static readonly Dictionary<string, string> s_States = new Dictionary<string, string>();
    private static uint s_LastPlayingID;
    private static uint s_LastBankID;
    private static bool s_Suspended;

    // Every event posted, in order; one stays playing until it is stopped.
    public static IReadOnlyList<PostedEvent> PostedEvents
    {
        get { return s_PostedEvents; }
    }

    public static IReadOnlyCollection<string> LoadedBanks
    {
        get { return s_LoadedBanks.Keys; }
    }

    public static bool IsSuspended
    {
        get { return s_Suspended; }
    }

    public static bool IsPlaying(uint i_PlayingID)
    {
        foreach (PostedEvent posted in s_PostedEvents)
        {
            if (posted.PlayingID == i_PlayingID)
            {
                return posted.IsPlaying;
            }
        }
        return false;
    }

    // The value set on that object, else the global one, else null when never set.
    public static float? GetRTPC(string i_Name, GameObject i_GameObject = null)
    {
        float value;
        if (!ReferenceEquals(i_GameObject, null) && s_ObjectRTPCs.TryGetValue((i_Name, i_GameObject), out value))
        {
            return value;
        }
        if (s_GlobalRTPCs.TryGetValue(i_Name, out value))
        {
            return value;
        }
        return null;
    }

    public static string GetState(string i_StateGroup)
    {
        string state;
        return s_States.TryGetValue(i_StateGroup, out state) ? state : null;
    }

    public static void Reset()
    {
        s_PostedEvents.Clear();
        s_LoadedBanks.Clear();
        s_GlobalRTPCs.Clear();
        s_ObjectRTPCs.Clear();
        s_States.Clear();
        s_Suspended = false;
    }

    internal static uint Post(string i_Name, GameObject i_GameObject)
    {
        PostedEvent posted = new PostedEvent();
        posted.Name = i_Name;
        posted.GameObject = i_GameObject;
        posted.PlayingID = ++s_LastPlayingID;
        posted.IsPlaying = true;
        s_PostedEvents.Add(posted);
        return posted.PlayingID;
    }

    internal static void Stop(uint i_PlayingID)
    {
        foreach (PostedEvent posted in s_PostedEvents)
        {
            if (posted.PlayingID == i_PlayingID)
            {
                posted.IsPlaying = false;
            }
        }
    }

    internal static void SetRTPC(string i_Name, float i_Value, GameObject i_GameObject)
    {
        if (ReferenceEquals(i_GameObject, null))
        {
            s_GlobalRTPCs[i_Name] = i_Value;
        }
        else
        {
            s_ObjectRTPCs[(i_Name, i_GameObject)] = i_Value;
        }
    }

    internal static void SetState(string i_StateGroup, string i_State)
    {
        s_States[i_StateGroup] = i_State;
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

    internal static void SetSuspended(bool i_Suspended)
    {
        s_Suspended = i_Suspended;
    }
}
