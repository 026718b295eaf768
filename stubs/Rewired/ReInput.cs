// A stand-in for Rewired.ReInput, written from this project's callers.
using System.Collections.Generic;

namespace Rewired
{
    public static class ReInput
    {
        // One player per controller slot of the game; the last slot is the keyboard's.
        internal const int PLAYER_COUNT = 12;
        internal const string KEYBOARD_PLAYER_NAME = "KeyboardPlayer";

        private static PlayerHelper s_Players = new PlayerHelper();
        private static ControllerHelper s_Controllers = new ControllerHelper();
        private static ConfigHelper s_Configuration = new ConfigHelper();

        public static PlayerHelper players
        {
            get { return s_Players; }
        }

        public static ControllerHelper controllers
        {
            get { return s_Controllers; }
        }

        public static ConfigHelper configuration
        {
            get { return s_Configuration; }
        }

        // Stand-in only, not part of Rewired: the host and the tests set the players' controls here.
        // A button change is seen as down (or up) during exactly the frame that follows it.
        public static void SetButton(int i_PlayerId, string i_Action, bool i_Pressed)
        {
            s_Players.GetPlayer(i_PlayerId).m_Actions.SetButton(i_Action, i_Pressed);
        }

        // Stand-in only: the value an axis of that player reads until it is set again.
        public static void SetAxis(int i_PlayerId, string i_Axis, float i_Value)
        {
            s_Players.GetPlayer(i_PlayerId).m_Actions.SetAxis(i_Axis, i_Value);
        }

        public sealed class PlayerHelper
        {
            private readonly Player[] m_Players = new Player[PLAYER_COUNT];

            internal PlayerHelper()
            {
                for (int i = 0; i < PLAYER_COUNT; i++)
                {
                    m_Players[i] = new Player(i == PLAYER_COUNT - 1 ? KEYBOARD_PLAYER_NAME : "Player" + i);
                }
            }

            public int playerCount
            {
                get { return m_Players.Length; }
            }

            public Player GetPlayer(int playerId)
            {
                return playerId >= 0 && playerId < m_Players.Length ? m_Players[playerId] : null;
            }
        }

        // No joystick is attached: every slot is read through its player.
        public sealed class ControllerHelper
        {
            private readonly List<Joystick> m_Joysticks = new List<Joystick>();

            internal ControllerHelper()
            {
            }

            public IList<Joystick> Joysticks
            {
                get { return m_Joysticks.AsReadOnly(); }
            }

            public int joystickCount
            {
                get { return m_Joysticks.Count; }
            }
        }

        public sealed class ConfigHelper
        {
            internal ConfigHelper()
            {
            }

            public bool useXInput { get; set; } = true;
        }
    }
}
