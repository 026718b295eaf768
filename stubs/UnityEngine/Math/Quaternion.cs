// A stand-in for the Unity engine's math module, written from this project's callers.
using System;

namespace UnityEngine
{
    /// Rotations in Unity's left-handed frame; Euler angles are in degrees, applied Z, then X, then Y.
    [Serializable]
    public struct Quaternion : IEquatable<Quaternion>
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        public Vector3 eulerAngles
        {
            get { return ToEuler(this); }
            set { this = Euler(value); }
        }

        public Quaternion normalized
        {
            get
            {
                float l_Mag = (float)Math.Sqrt(Dot(this, this));
                return l_Mag < Mathf.Epsilon ? identity : new Quaternion(x / l_Mag, y / l_Mag, z / l_Mag, w / l_Mag);
            }
        }

        public static Quaternion Euler(float x, float y, float z)
        {
            return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
        }

        public static Quaternion Euler(Vector3 euler)
        {
            return Euler(euler.x, euler.y, euler.z);
        }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            Vector3 l_Axis = axis.normalized;
            if (l_Axis.sqrMagnitude < Mathf.Epsilon)
            {
                return identity;
            }
            float l_Half = angle * Mathf.Deg2Rad * 0.5f;
            float l_Sin = (float)Math.Sin(l_Half);
            return new Quaternion(l_Axis.x * l_Sin, l_Axis.y * l_Sin, l_Axis.z * l_Sin, (float)Math.Cos(l_Half));
        }

        public static Quaternion Inverse(Quaternion rotation)
        {
            float l_Sqr = Dot(rotation, rotation);
            if (l_Sqr < Mathf.Epsilon)
            {
                return identity;
            }
            return new Quaternion(-rotation.x / l_Sqr, -rotation.y / l_Sqr, -rotation.z / l_Sqr, rotation.w / l_Sqr);
        }

        public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;

        public static float Angle(Quaternion a, Quaternion b)
        {
            float l_Dot = Math.Min(Math.Abs(Dot(a.normalized, b.normalized)), 1f);
            return l_Dot > 0.999999f ? 0f : (float)Math.Acos(l_Dot) * 2f * Mathf.Rad2Deg;
        }

        public static Quaternion LookRotation(Vector3 forward)
        {
            return LookRotation(forward, Vector3.up);
        }

        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            Vector3 l_Forward = forward.normalized;
            // A zero forward vector gives identity silently; Unity also logs that the look
            // rotation viewing vector is zero.
            if (l_Forward.sqrMagnitude < Mathf.Epsilon)
            {
                return identity;
            }
            Vector3 l_Right = Vector3.Cross(upwards, l_Forward);
            if (l_Right.sqrMagnitude < 1e-10f)
            {
                // Up is parallel to forward: pick any perpendicular axis.
                l_Right = Vector3.Cross(Math.Abs(l_Forward.y) < 0.9f ? Vector3.up : Vector3.forward, l_Forward);
            }
            l_Right = l_Right.normalized;
            Vector3 l_Up = Vector3.Cross(l_Forward, l_Right);
            return FromBasis(l_Right, l_Up, l_Forward);
        }

        public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
        {
            Vector3 l_From = fromDirection.normalized;
            Vector3 l_To = toDirection.normalized;
            float l_Dot = Vector3.Dot(l_From, l_To);
            if (l_Dot < -0.999999f)
            {
                Vector3 l_Axis = Vector3.Cross(Vector3.right, l_From);
                if (l_Axis.sqrMagnitude < 1e-6f)
                {
                    l_Axis = Vector3.Cross(Vector3.up, l_From);
                }
                return AngleAxis(180f, l_Axis);
            }
            Vector3 l_Cross = Vector3.Cross(l_From, l_To);
            return new Quaternion(l_Cross.x, l_Cross.y, l_Cross.z, 1f + l_Dot).normalized;
        }

        public static Quaternion LerpUnclamped(Quaternion a, Quaternion b, float t)
        {
            if (Dot(a, b) < 0f)
            {
                b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
            }
            return new Quaternion(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t).normalized;
        }

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            return SlerpUnclamped(a, b, Mathf.Clamp01(t));
        }

        public static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t)
        {
            a = a.normalized;
            b = b.normalized;
            float l_Dot = Dot(a, b);
            if (l_Dot < 0f)
            {
                b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
                l_Dot = -l_Dot;
            }
            if (l_Dot > 0.9995f)
            {
                return LerpUnclamped(a, b, t);
            }
            double l_Theta = Math.Acos(l_Dot);
            double l_Sin = Math.Sin(l_Theta);
            float l_WA = (float)(Math.Sin((1.0 - t) * l_Theta) / l_Sin);
            float l_WB = (float)(Math.Sin(t * l_Theta) / l_Sin);
            return new Quaternion(a.x * l_WA + b.x * l_WB, a.y * l_WA + b.y * l_WB, a.z * l_WA + b.z * l_WB, a.w * l_WA + b.w * l_WB);
        }

        public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta)
        {
            float l_Angle = Angle(from, to);
            if (l_Angle == 0f)
            {
                return to;
            }
            return SlerpUnclamped(from, to, Math.Min(1f, maxDegreesDelta / l_Angle));
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            Vector3 l_Q = new Vector3(rotation.x, rotation.y, rotation.z);
            Vector3 l_T = 2f * Vector3.Cross(l_Q, point);
            return point + rotation.w * l_T + Vector3.Cross(l_Q, l_T);
        }

        public bool Equals(Quaternion other) => x == other.x && y == other.y && z == other.z && w == other.w;
        public override bool Equals(object other) => other is Quaternion q && Equals(q);
        public override int GetHashCode() => HashCode.Combine(x, y, z, w);
        public override string ToString() => string.Format("({0:F5}, {1:F5}, {2:F5}, {3:F5})", x, y, z, w);

        private static Quaternion FromBasis(Vector3 i_Right, Vector3 i_Up, Vector3 i_Forward)
        {
            // Columns of the rotation matrix are right, up, forward.
            float m00 = i_Right.x, m01 = i_Up.x, m02 = i_Forward.x;
            float m10 = i_Right.y, m11 = i_Up.y, m12 = i_Forward.y;
            float m20 = i_Right.z, m21 = i_Up.z, m22 = i_Forward.z;
            float l_Trace = m00 + m11 + m22;
            Quaternion l_Q;
            if (l_Trace > 0f)
            {
                float s = (float)Math.Sqrt(l_Trace + 1f) * 2f;
                l_Q = new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s);
            }
            else if (m00 > m11 && m00 > m22)
            {
                float s = (float)Math.Sqrt(1f + m00 - m11 - m22) * 2f;
                l_Q = new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
            }
            else if (m11 > m22)
            {
                float s = (float)Math.Sqrt(1f + m11 - m00 - m22) * 2f;
                l_Q = new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s);
            }
            else
            {
                float s = (float)Math.Sqrt(1f + m22 - m00 - m11) * 2f;
                l_Q = new Quaternion((m02 + m20) / s, (m12 + m21) / s, 0.25f * s, (m10 - m01) / s);
            }
            return l_Q.normalized;
        }

        private static Vector3 ToEuler(Quaternion i_Q)
        {
            Quaternion q = i_Q.normalized;
            float m02 = 2f * (q.x * q.z + q.w * q.y);
            float m10 = 2f * (q.x * q.y + q.w * q.z);
            float m11 = 1f - 2f * (q.x * q.x + q.z * q.z);
            float m12 = 2f * (q.y * q.z - q.w * q.x);
            float m22 = 1f - 2f * (q.x * q.x + q.y * q.y);
            float l_SinX = Mathf.Clamp(-m12, -1f, 1f);
            float l_X = (float)Math.Asin(l_SinX);
            float l_Y;
            float l_Z;
            if (Math.Abs(l_SinX) < 0.99999f)
            {
                l_Y = (float)Math.Atan2(m02, m22);
                l_Z = (float)Math.Atan2(m10, m11);
            }
            else
            {
                float m00 = 1f - 2f * (q.y * q.y + q.z * q.z);
                float m20 = 2f * (q.x * q.z - q.w * q.y);
                l_Y = (float)Math.Atan2(-m20, m00);
                l_Z = 0f;
            }
            return new Vector3(Mathf.Repeat(l_X * Mathf.Rad2Deg, 360f), Mathf.Repeat(l_Y * Mathf.Rad2Deg, 360f), Mathf.Repeat(l_Z * Mathf.Rad2Deg, 360f));
        }
    }
}
