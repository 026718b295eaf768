using UnityEngine;

// Posts the game's sounds to the Wwise sound engine: events, RTPCs and states by their Wwise names, and the sound banks.
public static class WwiseManager
{
    public const uint NO_PLAYING_ID = uint.MaxValue;

    public static uint Play(SoundID i_SoundID, GameObject i_GameObject = null)
    {
        return Play(i_SoundID.ToString(), i_GameObject);
    }

    public static uint Play(string i_EventName, GameObject i_GameObject = null)
    {
        if (string.IsNullOrEmpty(i_EventName))
            return NO_PLAYING_ID;

        return AkSoundEngine.PostEvent(i_EventName, i_GameObject);
    }

    public static void Stop(uint i_PlayingID)
    {
        if (i_PlayingID != NO_PLAYING_ID)
            AkSoundEngine.StopPlayingID(i_PlayingID);
    }

    // On a game object when one is given, else global.
    public static void SetRTPC(RTPCID i_RTPCID, float i_Value, uint i_PlayingID = NO_PLAYING_ID, GameObject gameObject = null)
    {
        if (gameObject != null)
            AkSoundEngine.SetRTPCValue(i_RTPCID.ToString(), i_Value, gameObject);
        else
            AkSoundEngine.SetRTPCValue(i_RTPCID.ToString(), i_Value);
    }

    public static void SetState(string i_StateGroup, string i_State)
    {
        AkSoundEngine.SetState(i_StateGroup, i_State);
    }

    public static void LoadBank(SoundBankID i_BankID)
    {
        LoadBank(i_BankID.ToString());
    }

    public static void LoadBank(string i_BankName)
    {
        uint bankID;
        AkSoundEngine.LoadBank(i_BankName, out bankID);
    }

    // i_Delay leaves the bank's playing sounds time to end; the sound engine lets them end on its own, so the bank goes now.
    public static void UnloadBank(SoundBankID i_BankID, float i_Delay = 0f)
    {
        UnloadBank(i_BankID.ToString(), i_Delay);
    }

    public static void UnloadBank(string i_BankName, float i_Delay = 0f)
    {
        if (string.IsNullOrEmpty(i_BankName))
            return;

        AkSoundEngine.UnloadBank(i_BankName, System.IntPtr.Zero);
    }

    // Pauses music and sounds; i_Suspend suspends the whole sound engine instead (application out of focus in the menus).
    public static void PauseAll(bool i_Suspend = false)
    {
        if (i_Suspend)
            AkSoundEngine.Suspend();
        else
            Play(SoundID.PauseMaster);
    }

    public static void ResumeAll(bool i_WakeUp = false)
    {
        if (i_WakeUp)
            AkSoundEngine.WakeupFromSuspend();
        else
            Play(SoundID.ResumeMaster);
    }
}
