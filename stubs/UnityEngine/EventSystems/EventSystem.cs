// A stand-in for UnityEngine.EventSystems.EventSystem, written from this project's callers.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> s_EventSystems = new List<EventSystem>();

        private GameObject m_CurrentSelected;

        public static EventSystem current
        {
            get { return s_EventSystems.Count > 0 ? s_EventSystems[0] : null; }
            set
            {
                int index = s_EventSystems.IndexOf(value);
                if (index > 0)
                {
                    s_EventSystems.RemoveAt(index);
                    s_EventSystems.Insert(0, value);
                }
            }
        }

        public GameObject currentSelectedGameObject
        {
            get { return m_CurrentSelected; }
        }

        /// <summary>
        /// Only stores the object, while Unity also sends deselect and select events to the old and
        /// new selection.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            m_CurrentSelected = selected;
        }

        protected virtual void OnEnable()
        {
            s_EventSystems.Add(this);
        }

        protected virtual void OnDisable()
        {
            s_EventSystems.Remove(this);
        }
    }
}
