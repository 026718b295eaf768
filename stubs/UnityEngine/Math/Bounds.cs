// A stand-in for the Unity engine's math module, written from this project's callers.
using System;

namespace UnityEngine
{
    /// An axis-aligned box.
    [Serializable]
    public struct Bounds : IEquatable<Bounds>
    {
        private Vector3 m_Center;
        private Vector3 m_Extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            m_Center = center;
            m_Extents = size * 0.5f;
        }

        public Vector3 center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }

        public Vector3 size
        {
            get { return m_Extents * 2f; }
            set { m_Extents = value * 0.5f; }
        }

        public Vector3 min => m_Center - m_Extents;
        public Vector3 max => m_Center + m_Extents;

        public bool Contains(Vector3 point)
        {
            Vector3 l_Min = min;
            Vector3 l_Max = max;
            return point.x >= l_Min.x && point.x <= l_Max.x
                && point.y >= l_Min.y && point.y <= l_Max.y
                && point.z >= l_Min.z && point.z <= l_Max.z;
        }

        public bool Intersects(Bounds bounds)
        {
            Vector3 l_Min = min;
            Vector3 l_Max = max;
            Vector3 l_OtherMin = bounds.min;
            Vector3 l_OtherMax = bounds.max;
            return l_Min.x <= l_OtherMax.x && l_Max.x >= l_OtherMin.x
                && l_Min.y <= l_OtherMax.y && l_Max.y >= l_OtherMin.y
                && l_Min.z <= l_OtherMax.z && l_Max.z >= l_OtherMin.z;
        }

        public void Encapsulate(Bounds bounds)
        {
            Vector3 l_Min = Vector3.Min(min, bounds.min);
            Vector3 l_Max = Vector3.Max(max, bounds.max);
            m_Center = (l_Min + l_Max) * 0.5f;
            m_Extents = (l_Max - l_Min) * 0.5f;
        }

        public bool Equals(Bounds other) => m_Center.Equals(other.m_Center) && m_Extents.Equals(other.m_Extents);
        public override bool Equals(object other) => other is Bounds b && Equals(b);
        public override int GetHashCode() => HashCode.Combine(m_Center, m_Extents);
        public override string ToString() => string.Format("Center: {0}, Extents: {1}", m_Center, m_Extents);
    }
}
