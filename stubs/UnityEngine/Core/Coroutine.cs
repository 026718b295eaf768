// A stand-in for UnityEngine's coroutine and yield types, written from this project's callers.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal Coroutines.Wait m_Wait;
        internal int m_YieldFrame;
        internal float m_ResumeTime;
        internal object m_WaitObject;
        internal bool m_Finished;
        internal readonly List<Coroutine> m_Waiters = new List<Coroutine>();
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float m_Seconds;
        private float m_EndTime = -1f;

        public WaitForSecondsRealtime(float time)
        {
            m_Seconds = time;
        }

        public override bool keepWaiting
        {
            get
            {
                if (m_EndTime < 0f)
                {
                    m_EndTime = Time.unscaledTime + m_Seconds;
                }
                if (Time.unscaledTime < m_EndTime)
                {
                    return true;
                }
                m_EndTime = -1f;
                return false;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;

        public WaitUntil(Func<bool> predicate)
        {
            m_Predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !m_Predicate(); }
        }
    }

    /// <summary>
    /// Only isDone is kept, and it turns true only through Complete, unlike Unity's AsyncOperation,
    /// which also offers progress, priority, allowSceneActivation and a completed event.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        internal bool m_IsDone;

        public bool isDone
        {
            get { return m_IsDone; }
        }

        internal void Complete()
        {
            m_IsDone = true;
        }
    }

    // Runs the coroutines of all behaviours, resumed at the frame's points by Engine.
    internal static class Coroutines
    {
        internal enum Wait
        {
            NextFrame,
            Seconds,
            FixedUpdate,
            EndOfFrame,
            Coroutine,
            Async
        }

        private static readonly List<Coroutine> s_Running = new List<Coroutine>();

        internal static void Clear()
        {
            s_Running.Clear();
        }

        internal static Coroutine Start(MonoBehaviour i_Owner, IEnumerator i_Routine)
        {
            Coroutine coroutine = new Coroutine();
            coroutine.m_Owner = i_Owner;
            coroutine.m_Routine = i_Routine;
            s_Running.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        internal static void Stop(Coroutine i_Coroutine)
        {
            Finish(i_Coroutine, false);
        }

        internal static void StopAll(MonoBehaviour i_Owner)
        {
            foreach (Coroutine coroutine in s_Running.ToArray())
            {
                if (ReferenceEquals(coroutine.m_Owner, i_Owner))
                {
                    Finish(coroutine, false);
                }
            }
        }

        private static void Finish(Coroutine i_Coroutine, bool i_ResumeWaiters)
        {
            if (i_Coroutine.m_Finished)
            {
                return;
            }
            i_Coroutine.m_Finished = true;
            s_Running.Remove(i_Coroutine);
            if (i_ResumeWaiters)
            {
                foreach (Coroutine waiter in i_Coroutine.m_Waiters.ToArray())
                {
                    if (!waiter.m_Finished && waiter.m_Wait == Wait.Coroutine && waiter.m_WaitObject == i_Coroutine)
                    {
                        Advance(waiter);
                    }
                }
            }
            i_Coroutine.m_Waiters.Clear();
        }

        private static void Advance(Coroutine i_Coroutine)
        {
            if (i_Coroutine.m_Finished)
            {
                return;
            }
            bool hasNext;
            try
            {
                hasNext = i_Coroutine.m_Routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                hasNext = false;
            }
            if (!hasNext)
            {
                Finish(i_Coroutine, true);
                return;
            }
            if (i_Coroutine.m_Finished)
            {
                return;
            }

            object current = i_Coroutine.m_Routine.Current;
            i_Coroutine.m_YieldFrame = Time.frameCount;
            i_Coroutine.m_WaitObject = current;

            if (current is WaitForSeconds)
            {
                i_Coroutine.m_Wait = Wait.Seconds;
                i_Coroutine.m_ResumeTime = Time.time + ((WaitForSeconds)current).m_Seconds;
            }
            else if (current is WaitForFixedUpdate)
            {
                i_Coroutine.m_Wait = Wait.FixedUpdate;
            }
            else if (current is WaitForEndOfFrame)
            {
                i_Coroutine.m_Wait = Wait.EndOfFrame;
            }
            else if (current is AsyncOperation)
            {
                i_Coroutine.m_Wait = Wait.Async;
            }
            else if (current is Coroutine || current is IEnumerator)
            {
                Coroutine child = current as Coroutine;
                if (child == null)
                {
                    child = new Coroutine();
                    child.m_Owner = i_Coroutine.m_Owner;
                    child.m_Routine = (IEnumerator)current;
                    s_Running.Add(child);
                    i_Coroutine.m_Wait = Wait.Coroutine;
                    i_Coroutine.m_WaitObject = child;
                    child.m_Waiters.Add(i_Coroutine);
                    Advance(child);
                    // The child resumed us when it ended at once.
                    return;
                }
                if (child.m_Finished)
                {
                    i_Coroutine.m_Wait = Wait.NextFrame;
                }
                else
                {
                    i_Coroutine.m_Wait = Wait.Coroutine;
                    child.m_Waiters.Add(i_Coroutine);
                }
            }
            else
            {
                i_Coroutine.m_Wait = Wait.NextFrame;
            }
            return;
        }

        private static bool IsOwnerRunning(Coroutine i_Coroutine)
        {
            MonoBehaviour owner = i_Coroutine.m_Owner;
            return !owner.m_Destroyed && owner.m_GameObject.activeInHierarchy;
        }

        // Resumes the coroutines waiting for the given point of the frame.
        internal static void Resume(Wait i_Point)
        {
            foreach (Coroutine coroutine in s_Running.ToArray())
            {
                if (coroutine.m_Finished)
                {
                    continue;
                }
                if (!IsOwnerRunning(coroutine))
                {
                    Finish(coroutine, false);
                    continue;
                }
                bool ready = false;
                switch (coroutine.m_Wait)
                {
                    case Wait.NextFrame:
                        ready = i_Point == Wait.NextFrame && coroutine.m_YieldFrame < Time.frameCount;
                        break;
                    case Wait.Seconds:
                        ready = i_Point == Wait.NextFrame && coroutine.m_YieldFrame < Time.frameCount && Time.time >= coroutine.m_ResumeTime;
                        break;
                    case Wait.Async:
                        ready = i_Point == Wait.NextFrame && coroutine.m_YieldFrame < Time.frameCount && ((AsyncOperation)coroutine.m_WaitObject).isDone;
                        break;
                    case Wait.FixedUpdate:
                        ready = i_Point == Wait.FixedUpdate;
                        break;
                    // Here end of frame means straight after LateUpdate, because nothing is
                    // rendered, while Unity resumes WaitForEndOfFrame only after the frame has
                    // been rendered.
                    case Wait.EndOfFrame:
                        ready = i_Point == Wait.EndOfFrame;
                        break;
                }
                if (ready)
                {
                    Advance(coroutine);
                }
            }
        }
    }
}
