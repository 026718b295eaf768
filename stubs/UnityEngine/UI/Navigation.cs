// A stand-in for UnityEngine.UI.Navigation, written from this project's callers.
using System;

namespace UnityEngine.UI
{
    [Serializable]
    public struct Navigation
    {
        [Flags]
        public enum Mode
        {
            None = 0,
            Horizontal = 1,
            Vertical = 2,
            Automatic = 3,
            Explicit = 4,
        }

        [SerializeField] private Mode m_Mode;
        [SerializeField] private Selectable m_SelectOnUp;
        [SerializeField] private Selectable m_SelectOnDown;
        [SerializeField] private Selectable m_SelectOnLeft;
        [SerializeField] private Selectable m_SelectOnRight;

        /// <summary>
        /// Getters only: Unity's Navigation also has setters for the mode and for each of these
        /// targets.
        /// </summary>
        public Mode mode { get { return m_Mode; } }
        public Selectable selectOnUp { get { return m_SelectOnUp; } }
        public Selectable selectOnDown { get { return m_SelectOnDown; } }
        public Selectable selectOnLeft { get { return m_SelectOnLeft; } }
        public Selectable selectOnRight { get { return m_SelectOnRight; } }

        public static Navigation defaultNavigation
        {
            get
            {
                Navigation navigation = new Navigation();
                navigation.m_Mode = Mode.Automatic;
                return navigation;
            }
        }
    }
}
