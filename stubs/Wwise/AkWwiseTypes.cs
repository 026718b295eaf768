// A stand-in for AK.Wwise, written from this project's callers.
using System;

namespace AK.Wwise
{
    // The project opens this namespace but uses none of its types: its sounds go through AkSoundEngine.
    [Serializable]
    public class Event
    {
    }
}
