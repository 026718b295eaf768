// A stand-in for UnityEngine.Events.UnityEvent, written from this project's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent
    {
        private readonly List<UnityAction> m_Listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            m_Listeners.Add(call);
        }

        /// <summary>
        /// Only calls added by AddListener run; Unity also calls listeners set in the Inspector.
        /// </summary>
        public void Invoke()
        {
            foreach (UnityAction listener in m_Listeners.ToArray())
            {
                listener();
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0>
    {
        // Nothing listens to it here.
        public void Invoke(T0 arg0)
        {
        }
    }
}
