// A stand-in for Rewired's input state, written from this project's callers.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    // Buttons and axes of one player or controller. A button change is seen from the frame
    // that follows it: made between two frames, it is down (or up) during exactly the next one.
    internal sealed class ElementStates<TKey>
    {
        private sealed class ButtonState
        {
            public bool m_Held;
            public int m_DownFrame = -1;
            public int m_UpFrame = -1;
        }

        private readonly Dictionary<TKey, ButtonState> m_Buttons = new Dictionary<TKey, ButtonState>();
        private readonly Dictionary<TKey, float> m_Axes = new Dictionary<TKey, float>();

        public void SetButton(TKey i_Key, bool i_Pressed)
        {
            ButtonState state;
            if (!m_Buttons.TryGetValue(i_Key, out state))
            {
                state = new ButtonState();
                m_Buttons.Add(i_Key, state);
            }
            if (state.m_Held == i_Pressed)
            {
                return;
            }

            int nextFrame = Time.frameCount + 1;
            state.m_Held = i_Pressed;
            if (i_Pressed)
            {
                state.m_DownFrame = nextFrame;
            }
            else
            {
                // A press and a release between the same two frames still give the press its frame.
                state.m_UpFrame = state.m_DownFrame == nextFrame ? nextFrame + 1 : nextFrame;
            }
        }

        public void SetAxis(TKey i_Key, float i_Value)
        {
            m_Axes[i_Key] = i_Value;
        }

        public bool GetButton(TKey i_Key)
        {
            ButtonState state;
            if (!m_Buttons.TryGetValue(i_Key, out state))
            {
                return false;
            }
            int frame = Time.frameCount;
            return state.m_DownFrame >= 0 && state.m_DownFrame <= frame && (state.m_Held || frame < state.m_UpFrame);
        }

        public bool GetButtonDown(TKey i_Key)
        {
            ButtonState state;
            return m_Buttons.TryGetValue(i_Key, out state) && state.m_DownFrame == Time.frameCount;
        }

        public bool GetButtonUp(TKey i_Key)
        {
            ButtonState state;
            return m_Buttons.TryGetValue(i_Key, out state) && state.m_UpFrame == Time.frameCount;
        }

        public bool GetAnyButtonDown()
        {
            foreach (ButtonState state in m_Buttons.Values)
            {
                if (state.m_DownFrame == Time.frameCount)
                {
                    return true;
                }
            }
            return false;
        }

        public float GetAxis(TKey i_Key)
        {
            float value;
            return m_Axes.TryGetValue(i_Key, out value) ? value : 0f;
        }
    }
}
