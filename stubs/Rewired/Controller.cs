// A stand-in for Rewired.Controller and Rewired.Joystick, written from this project's callers.
using System;

namespace Rewired
{
    /// <summary>
    /// Reads no device, unlike Rewired, which polls the controller's hardware: a button reads false
    /// and a Joystick axis reads 0 until something sets m_Elements.
    /// </summary>
    public abstract class Controller
    {
        internal readonly ElementStates<int> m_Elements = new ElementStates<int>();
        private readonly string m_Name;
        private readonly string m_HardwareName;

        internal Controller(string i_Name, string i_HardwareName)
        {
            m_Name = i_Name;
            m_HardwareName = i_HardwareName;
        }

        public string name
        {
            get { return m_Name; }
        }

        public string hardwareName
        {
            get { return m_HardwareName; }
        }

        public bool GetButton(int index)
        {
            return m_Elements.GetButton(index);
        }

        public bool GetButtonDown(int index)
        {
            return m_Elements.GetButtonDown(index);
        }

        public bool GetButtonUp(int index)
        {
            return m_Elements.GetButtonUp(index);
        }

        public bool GetAnyButtonDown()
        {
            return m_Elements.GetAnyButtonDown();
        }
    }

    public class Joystick : Controller
    {
        private readonly Guid m_HardwareTypeGuid;
        private readonly int m_Axis2DCount;

        internal Joystick(string i_Name, string i_HardwareName, Guid i_HardwareTypeGuid, int i_Axis2DCount) : base(i_Name, i_HardwareName)
        {
            m_HardwareTypeGuid = i_HardwareTypeGuid;
            m_Axis2DCount = i_Axis2DCount;
        }

        public Guid hardwareTypeGuid
        {
            get { return m_HardwareTypeGuid; }
        }

        public int axis2DCount
        {
            get { return m_Axis2DCount; }
        }

        public float GetAxisRaw(int index)
        {
            return m_Elements.GetAxis(index);
        }
    }
}
