// A stand-in for the Unity engine's math module, written from this project's callers.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    /// Keys joined by cubic Hermite segments, clamped before the first key and after the last.
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] m_Keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            m_Keys = keys ?? new Keyframe[0];
            Array.Sort(m_Keys, (a, b) => a.time.CompareTo(b.time));
        }

        public AnimationCurve() : this(new Keyframe[0])
        {
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float l_Slope = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, l_Slope), new Keyframe(timeEnd, valueEnd, l_Slope, 0f));
        }

        /// <summary>
        /// With timeStart equal to timeEnd this makes two keys at one time, so Evaluate gives
        /// valueStart up to that time and valueEnd after it, while Unity's EaseInOut makes a single
        /// key there.
        /// </summary>
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }

        public float Evaluate(float time)
        {
            if (m_Keys == null || m_Keys.Length == 0)
            {
                return 0f;
            }
            Keyframe l_First = m_Keys[0];
            Keyframe l_Last = m_Keys[m_Keys.Length - 1];
            if (time <= l_First.time)
            {
                return l_First.value;
            }
            if (time >= l_Last.time)
            {
                return l_Last.value;
            }
            int l_Index = 1;
            while (m_Keys[l_Index].time < time)
            {
                l_Index++;
            }
            Keyframe l_A = m_Keys[l_Index - 1];
            Keyframe l_B = m_Keys[l_Index];
            float l_Dt = l_B.time - l_A.time;
            if (l_Dt <= 0f)
            {
                return l_B.value;
            }
            float t = (time - l_A.time) / l_Dt;
            float t2 = t * t;
            float t3 = t2 * t;
            float h00 = 2f * t3 - 3f * t2 + 1f;
            float h10 = t3 - 2f * t2 + t;
            float h01 = -2f * t3 + 3f * t2;
            float h11 = t3 - t2;
            return h00 * l_A.value + h10 * l_Dt * l_A.outTangent + h01 * l_B.value + h11 * l_Dt * l_B.inTangent;
        }
    }
}
