// A stand-in for the Unity engine's animation module, written from this project's callers.
using System;

namespace UnityEngine
{
    /// An animator controller asset known by its name; of its clips it holds only the events they call, by the trigger that plays them.
    public class RuntimeAnimatorController : Object
    {
        [Serializable]
        internal class TriggerEvent
        {
            public string m_Trigger;
            public string m_Function;
        }

        [SerializeField] internal TriggerEvent[] m_Events = new TriggerEvent[0];
    }
}
