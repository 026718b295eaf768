// A stand-in for UnityEngine.UI.Selectable, written from this project's callers.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        private static readonly List<Selectable> s_Selectables = new List<Selectable>();

        [SerializeField] private Navigation m_Navigation = Navigation.defaultNavigation;
        [SerializeField] private bool m_Interactable = true;

        /// <summary>
        /// Only stores the flag, whereas Unity's setter also updates the visual state and drops the
        /// selection when the selectable becomes non-interactable.
        /// </summary>
        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        protected virtual void OnEnable()
        {
            s_Selectables.Add(this);
        }

        protected virtual void OnDisable()
        {
            s_Selectables.Remove(this);
        }

        public Selectable FindSelectableOnLeft()
        {
            if (m_Navigation.mode == Navigation.Mode.Explicit)
            {
                return m_Navigation.selectOnLeft;
            }
            return (m_Navigation.mode & Navigation.Mode.Horizontal) != 0 ? FindSelectable(transform.rotation * Vector3.left) : null;
        }

        public Selectable FindSelectableOnRight()
        {
            if (m_Navigation.mode == Navigation.Mode.Explicit)
            {
                return m_Navigation.selectOnRight;
            }
            return (m_Navigation.mode & Navigation.Mode.Horizontal) != 0 ? FindSelectable(transform.rotation * Vector3.right) : null;
        }

        public Selectable FindSelectableOnUp()
        {
            if (m_Navigation.mode == Navigation.Mode.Explicit)
            {
                return m_Navigation.selectOnUp;
            }
            return (m_Navigation.mode & Navigation.Mode.Vertical) != 0 ? FindSelectable(transform.rotation * Vector3.up) : null;
        }

        public Selectable FindSelectableOnDown()
        {
            if (m_Navigation.mode == Navigation.Mode.Explicit)
            {
                return m_Navigation.selectOnDown;
            }
            return (m_Navigation.mode & Navigation.Mode.Vertical) != 0 ? FindSelectable(transform.rotation * Vector3.down) : null;
        }

        // The nearest enabled selectable lying in that direction, the way automatic navigation picks it.
        private Selectable FindSelectable(Vector3 i_Direction)
        {
            // Distance is measured between transform positions, whereas Unity measures from the
            // edge of this selectable's rect in that direction.
            Vector3 origin = transform.position;
            Selectable best = null;
            float bestScore = float.NegativeInfinity;
            foreach (Selectable selectable in s_Selectables)
            {
                if (selectable == this || selectable == null || !selectable.interactable || selectable.m_Navigation.mode == Navigation.Mode.None)
                {
                    continue;
                }
                Vector3 offset = selectable.transform.position - origin;
                float dot = Vector3.Dot(i_Direction, offset);
                if (dot <= 0f)
                {
                    continue;
                }
                float score = dot / offset.sqrMagnitude;
                if (score > bestScore)
                {
                    bestScore = score;
                    best = selectable;
                }
            }
            return best;
        }
    }
}
