// A stand-in for the Unity engine's animation module, written from this project's callers.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorUpdateMode
    {
        Normal = 0,
        AnimatePhysics = 1,
        UnscaledTime = 2
    }

    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9
    }

    public class AnimatorControllerParameter
    {
        public string name { get; internal set; }
        public int nameHash { get; internal set; }
        public AnimatorControllerParameterType type { get; internal set; }
    }

    public struct AnimatorStateInfo
    {
        internal int m_ShortNameHash;
        internal float m_NormalizedTime;

        public int shortNameHash => m_ShortNameHash;

        /// Time in the state, in loops of its clip (a clip lasts one second here).
        public float normalizedTime => m_NormalizedTime;

        public bool IsName(string name)
        {
            return Animator.StringToHash(name) == m_ShortNameHash;
        }
    }

    /// Keeps its parameters, triggers and the state last played; animates nothing.
    public class Animator : Behaviour
    {
        private static readonly uint[] s_CrcTable = BuildCrcTable();
        private static readonly Dictionary<int, string> s_Names = new Dictionary<int, string>();

        [SerializeField] private RuntimeAnimatorController m_Controller;

        private readonly Dictionary<int, AnimatorControllerParameter> m_Parameters = new Dictionary<int, AnimatorControllerParameter>();
        private readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        private readonly Dictionary<int, int> m_Integers = new Dictionary<int, int>();
        private readonly Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
        private readonly Dictionary<int, State> m_States = new Dictionary<int, State>();

        private struct State
        {
            public int m_Hash;
            public float m_EnterTime;
            public float m_Offset;
        }

        public float speed { get; set; } = 1f;

        public AnimatorUpdateMode updateMode { get; set; } = AnimatorUpdateMode.Normal;

        /// The parameters set on this animator so far.
        public AnimatorControllerParameter[] parameters => new List<AnimatorControllerParameter>(m_Parameters.Values).ToArray();

        /// The engine's name hash: the CRC-32 of the name.
        public static int StringToHash(string name)
        {
            uint l_Crc = 0xFFFFFFFFu;
            foreach (char l_Char in name)
            {
                l_Crc = s_CrcTable[(l_Crc ^ (byte)l_Char) & 0xFF] ^ (l_Crc >> 8);
            }
            int l_Hash = (int)(l_Crc ^ 0xFFFFFFFFu);
            lock (s_Names)
            {
                s_Names[l_Hash] = name;
            }
            return l_Hash;
        }

        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        /// <summary>
        /// The trigger stays true until ResetTrigger is called. In Unity, a trigger is cleared as
        /// soon as a transition consumes it.
        /// </summary>
        public void SetTrigger(int id)
        {
            SetParameter(m_Bools, id, true, AnimatorControllerParameterType.Trigger);
            SendEvents(id);
        }
        public void ResetTrigger(int id) => SetParameter(m_Bools, id, false, AnimatorControllerParameterType.Trigger);

        public void SetBool(int id, bool value) => SetParameter(m_Bools, id, value, AnimatorControllerParameterType.Bool);
        public bool GetBool(int id) => m_Bools.TryGetValue(id, out bool l_Value) && l_Value;

        public void SetFloat(int id, float value) => SetParameter(m_Floats, id, value, AnimatorControllerParameterType.Float);

        public void SetInteger(int id, int value) => SetParameter(m_Integers, id, value, AnimatorControllerParameterType.Int);

        /// <summary>
        /// The weight is ignored because the body is empty. Unity blends the layer's animation by
        /// this weight.
        /// </summary>
        public void SetLayerWeight(int layerIndex, float weight)
        {
        }

        /// <summary>
        /// A layer below zero always means layer 0 here. In Unity, -1 plays the first layer that
        /// has a state with this hash.
        /// </summary>
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            m_States[layer < 0 ? 0 : layer] = new State
            {
                m_Hash = stateNameHash,
                m_EnterTime = Now,
                m_Offset = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime
            };
        }

        /// The state is entered at once: there is no blend to wait for.
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity, float normalizedTransitionTime = 0f)
        {
            Play(StringToHash(stateName), layer, normalizedTimeOffset);
        }

        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity, float normalizedTransitionTime = 0f)
        {
            Play(stateHashName, layer, normalizedTimeOffset);
        }

        /// <summary>
        /// This always returns false, because Play and CrossFade switch state at once. Unity
        /// returns true while a blend is running.
        /// </summary>
        public bool IsInTransition(int layerIndex)
        {
            return false;
        }

        /// <summary>
        /// A layer that was never played gives hash 0 and a time counted from zero game time, where
        /// Unity reports the layer's default state. Because the whole elapsed time is multiplied by
        /// the current speed, changing speed rescales time already spent in the state.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            m_States.TryGetValue(layerIndex, out State l_State);
            return new AnimatorStateInfo
            {
                m_ShortNameHash = l_State.m_Hash,
                m_NormalizedTime = l_State.m_Offset + (Now - l_State.m_EnterTime) * speed
            };
        }

        // The events of the clip that the trigger plays, sent at once: no clip runs here.
        private void SendEvents(int i_Trigger)
        {
            if (m_Controller == null || !isActiveAndEnabled)
            {
                return;
            }
            foreach (RuntimeAnimatorController.TriggerEvent l_Event in m_Controller.m_Events)
            {
                if (StringToHash(l_Event.m_Trigger) == i_Trigger)
                {
                    gameObject.SendMessage(l_Event.m_Function, null, SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        private float Now => updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledTime : Time.time;

        private void SetParameter<T>(Dictionary<int, T> i_Values, int i_Hash, T i_Value, AnimatorControllerParameterType i_Type)
        {
            i_Values[i_Hash] = i_Value;
            if (!m_Parameters.ContainsKey(i_Hash))
            {
                string l_Name;
                lock (s_Names)
                {
                    s_Names.TryGetValue(i_Hash, out l_Name);
                }
                m_Parameters[i_Hash] = new AnimatorControllerParameter { name = l_Name ?? i_Hash.ToString(), nameHash = i_Hash, type = i_Type };
            }
        }

        private static uint[] BuildCrcTable()
        {
            uint[] l_Table = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                uint l_Value = i;
                for (int k = 0; k < 8; k++)
                {
                    l_Value = (l_Value & 1) != 0 ? 0xEDB88320u ^ (l_Value >> 1) : l_Value >> 1;
                }
                l_Table[i] = l_Value;
            }
            return l_Table;
        }
    }
}
