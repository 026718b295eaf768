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

        public void RemoveListener(UnityAction call)
        {
            m_Listeners.Remove(call);
        }

        public void RemoveAllListeners()
        {
            m_Listeners.Clear();
        }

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
        private readonly List<UnityAction<T0>> m_Listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            m_Listeners.Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            m_Listeners.Remove(call);
        }

        public void RemoveAllListeners()
        {
            m_Listeners.Clear();
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> listener in m_Listeners.ToArray())
            {
                listener(arg0);
            }
        }
    }
}
