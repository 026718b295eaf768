using System;
using System.Collections.Generic;

namespace JALVIBEX
{
    // States by id, each with its own enter, update, fixed update and exit callbacks.
    // ChangeState switches right away: exit of the current state (NextState is already set), then enter of the new one;
    // a change to the current state changes nothing.
    public class StateMachine
    {
        public const int NO_STATE = -1;

        private class State
        {
            public Action m_OnEnter;
            public Action m_OnUpdate;
            public Action m_OnFixedUpdate;
            public Action m_OnExit;
            public bool   m_SkipEnterFrame;
        }

        private Dictionary<int, State> m_States = new Dictionary<int, State>();

        private int  m_CurrentState  = NO_STATE;
        private int  m_NextState     = NO_STATE;
        private bool m_IsUpdating    = false;
        private bool m_EnteredOutside = false;

        public int CurrentState  { get { return m_CurrentState; } }
        public int NextState     { get { return m_NextState; } }

        public void AddState(int i_ID)
        {
            m_States[i_ID] = new State();
        }

        public void OnEnter(int i_ID, Action i_OnEnter)
        {
            m_States[i_ID].m_OnEnter = i_OnEnter;
        }

        // i_SkipEnterFrame: when the state was entered from outside the machine's update, its next update is skipped.
        public void OnUpdate(int i_ID, Action i_OnUpdate, bool i_SkipEnterFrame = false)
        {
            m_States[i_ID].m_OnUpdate = i_OnUpdate;
            m_States[i_ID].m_SkipEnterFrame = i_SkipEnterFrame;
        }

        public void OnFixedUpdate(int i_ID, Action i_OnFixedUpdate)
        {
            m_States[i_ID].m_OnFixedUpdate = i_OnFixedUpdate;
        }

        public void OnExit(int i_ID, Action i_OnExit)
        {
            m_States[i_ID].m_OnExit = i_OnExit;
        }

        public void Init(int i_ID)
        {
            m_CurrentState  = NO_STATE;
            Enter(i_ID);
        }

        public void ChangeState(int i_ID)
        {
            // Already there: the state goes on as it is
            if (i_ID == m_CurrentState)
                return;

            m_NextState = i_ID;

            State current;
            if (m_States.TryGetValue(m_CurrentState, out current) && current.m_OnExit != null)
                current.m_OnExit();

            Enter(i_ID);
        }

        public void UpdateSM()
        {
            State current;
            if (!m_States.TryGetValue(m_CurrentState, out current) || current.m_OnUpdate == null)
                return;

            if (m_EnteredOutside)
            {
                m_EnteredOutside = false;
                if (current.m_SkipEnterFrame)
                    return;
            }

            m_IsUpdating = true;
            current.m_OnUpdate();
            m_IsUpdating = false;
        }

        public void FixedUpdateSM()
        {
            State current;
            if (m_States.TryGetValue(m_CurrentState, out current) && current.m_OnFixedUpdate != null)
                current.m_OnFixedUpdate();
        }

        private void Enter(int i_ID)
        {
            m_CurrentState = i_ID;
            m_NextState    = i_ID;
            m_EnteredOutside = !m_IsUpdating;

            State state;
            if (m_States.TryGetValue(i_ID, out state) && state.m_OnEnter != null)
                state.m_OnEnter();
        }
    }
}
