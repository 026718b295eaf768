// A stand-in for Rewired.Player, written from this project's callers.
namespace Rewired
{
    /// <summary>
    /// Unlike Rewired, no controller is mapped to this player: its actions change only through
    /// ReInput.SetButton and ReInput.SetAxis.
    /// </summary>
    public class Player
    {
        internal readonly ElementStates<string> m_Actions = new ElementStates<string>();
        private readonly string m_Name;

        internal Player(string i_Name)
        {
            m_Name = i_Name;
        }

        public string name
        {
            get { return m_Name; }
        }

        public bool GetButton(string actionName)
        {
            return m_Actions.GetButton(actionName);
        }

        public bool GetButtonDown(string actionName)
        {
            return m_Actions.GetButtonDown(actionName);
        }

        public bool GetButtonUp(string actionName)
        {
            return m_Actions.GetButtonUp(actionName);
        }

        public bool GetAnyButtonDown()
        {
            return m_Actions.GetAnyButtonDown();
        }

        public float GetAxisRaw(string actionName)
        {
            return m_Actions.GetAxis(actionName);
        }
    }
}
