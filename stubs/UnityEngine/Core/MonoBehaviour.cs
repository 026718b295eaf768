// A stand-in for UnityEngine.MonoBehaviour, written from this project's callers.
using System;
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awakened;
        internal bool m_OnEnableCalled;
        internal bool m_Started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                return null;
            }
            if (m_Destroyed || !m_GameObject.activeInHierarchy || m_GameObject.m_Dormant)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                Coroutines.Stop(routine);
            }
        }

        public void StopAllCoroutines()
        {
            Coroutines.StopAll(this);
        }
    }
}
