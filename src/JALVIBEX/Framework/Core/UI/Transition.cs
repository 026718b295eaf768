/*
 * Runs the timers of the screen fade. FadeIn opens the TransitionWindow if needed and starts
 * counting, then Update calls the fade-in callback once the screen is covered. A later FadeOut
 * counts again, closes the window if asked and then calls the fade-out callback that was given to
 * FadeIn. The one instance is shared through a static field that both Awake and FadeIn set.
 */
using System;
using UnityEngine;

namespace JALVIBEX
{
    // The screen fade between scenes, held by the TransitionWindow: FadeIn covers the screen, FadeOut uncovers it.
    // The window stays open (uncovered) after a FadeOut unless asked to close.
    public class Transition : MonoBehaviour
    {
        private enum FadeState
        {
            None,
            FadingIn,
            Covered,
            FadingOut,
        }

        /// <summary>
        /// Above LAYER_ORDER, so the window is a fixed layer above the windows added on top, while
        /// the int.MaxValue overlays stay above it.
        /// </summary>
        private const int WINDOW_ORDER = int.MaxValue - 2;

        [SerializeField]
        private float       m_FadeTime = 0.5f;

        private static Transition m_Instance;

        private FadeState   m_State = FadeState.None;
        private float       m_Timer;
        private bool        m_CloseOnFadeOut;
        private Action      m_OnFadeInDone;
        private Action      m_OnFadeOutDone;

        /// <summary>
        /// True from FadeIn until a FadeOut finishes or Interrupt runs, including the Covered wait
        /// between them.
        /// </summary>
        public static bool  IsInTransition { get { return m_Instance != null && m_Instance.m_State != FadeState.None; } }

        private void Awake()
        {
            m_Instance = this;
        }

        private void OnDestroy()
        {
            if (m_Instance == this)
                m_Instance = null;
        }

        public static void FadeIn(bool i_Instant, Action i_OnFadeInDone, Action i_OnFadeOutDone = null)
        {
            WindowManager windowManager = Singleton<WindowManager>.Instance;
            BaseWindow window = windowManager.GetWindow(WindowID.TransitionWindow);
            if (window == null)
            {
                windowManager.AddWindow(WindowID.TransitionWindow, WINDOW_ORDER, false, false);
                window = windowManager.GetWindow(WindowID.TransitionWindow);
            }

            m_Instance = window.GetComponent<Transition>();
            m_Instance.m_State = FadeState.FadingIn;
            // An instant fade still ends on the next Update and not within this call, since Update
            // is what calls the callback.
            m_Instance.m_Timer = i_Instant ? 0f : m_Instance.m_FadeTime;
            m_Instance.m_OnFadeInDone = i_OnFadeInDone;
            m_Instance.m_OnFadeOutDone = i_OnFadeOutDone;
        }

        public static void FadeOut(bool i_CloseOnFadeOut)
        {
            if (m_Instance == null)
                return;

            m_Instance.m_State = FadeState.FadingOut;
            m_Instance.m_Timer = m_Instance.m_FadeTime;
            m_Instance.m_CloseOnFadeOut = i_CloseOnFadeOut;
        }

        // Drops the fade in progress and its callbacks: the screen is uncovered at once.
        public static void Interrupt()
        {
            if (m_Instance == null)
                return;

            m_Instance.m_State = FadeState.None;
            m_Instance.m_OnFadeInDone = null;
            m_Instance.m_OnFadeOutDone = null;
        }

        private void Update()
        {
            if (m_State != FadeState.FadingIn && m_State != FadeState.FadingOut)
                return;

            // Unscaled time, so fades keep running while the time scale is zero.
            m_Timer -= Time.unscaledDeltaTime;
            if (m_Timer > 0)
                return;

            if (m_State == FadeState.FadingIn)
            {
                m_State = FadeState.Covered;
                // The field is cleared before the call, so a callback that starts a new FadeIn
                // keeps the callback it sets.
                Action onFadeInDone = m_OnFadeInDone;
                m_OnFadeInDone = null;
                if (onFadeInDone != null)
                    onFadeInDone();
            }
            else
            {
                m_State = FadeState.None;
                Action onFadeOutDone = m_OnFadeOutDone;
                m_OnFadeOutDone = null;
                // The window is asked to close before the fade-out callback runs.
                if (m_CloseOnFadeOut)
                    Singleton<WindowManager>.Instance.CloseWindow(WindowID.TransitionWindow, false);
                if (onFadeOutDone != null)
                    onFadeOutDone();
            }
        }
    }
}
