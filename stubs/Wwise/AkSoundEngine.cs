// A stand-in for Wwise's AkSoundEngine, written from this project's callers.
using System;
using UnityEngine;

public enum AKRESULT
{
    AK_Success = 1,
}

// Plays nothing: keeps the global RTPC values set in AkStandIn.
public static class AkSoundEngine
{
    /// <summary>
    /// Returns a fresh id for any event name and plays nothing, whereas Wwise returns 0 when an
    /// event can't be posted.
    /// </summary>
    public static uint PostEvent(string in_pszEventName, GameObject in_gameObjectID)
    {
        return AkStandIn.NewID();
    }

    public static AKRESULT StopPlayingID(uint in_playingID)
    {
        return AKRESULT.AK_Success;
    }

    public static AKRESULT SetRTPCValue(string in_pszRtpcName, float in_value)
    {
        AkStandIn.SetRTPC(in_pszRtpcName, in_value, null);
        return AKRESULT.AK_Success;
    }

    public static AKRESULT SetRTPCValue(string in_pszRtpcName, float in_value, GameObject in_gameObjectID)
    {
        AkStandIn.SetRTPC(in_pszRtpcName, in_value, in_gameObjectID);
        return AKRESULT.AK_Success;
    }

    public static AKRESULT SetState(string in_pszStateGroup, string in_pszState)
    {
        return AKRESULT.AK_Success;
    }

    public static AKRESULT LoadBank(string in_pszString, out uint out_bankID)
    {
        out_bankID = AkStandIn.NewID();
        return AKRESULT.AK_Success;
    }

    public static AKRESULT UnloadBank(string in_pszString, IntPtr in_pInMemoryBankPtr)
    {
        return AKRESULT.AK_Success;
    }

    public static AKRESULT Suspend(bool in_bRenderAnyway = false)
    {
        return AKRESULT.AK_Success;
    }

    public static AKRESULT WakeupFromSuspend()
    {
        return AKRESULT.AK_Success;
    }
}
