// A stand-in for UnityEngine.Object, written from this project's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private static int s_NextInstanceID = 0;

        internal int m_InstanceID;
        internal bool m_Destroyed;
        internal string m_Name = "";

        public Object()
        {
            m_InstanceID = NextInstanceID();
        }

        internal static int NextInstanceID()
        {
            return ++s_NextInstanceID;
        }

        public virtual string name
        {
            // Reading or setting the name of a destroyed object still works in this stub, whereas
            // Unity throws a MissingReferenceException for a destroyed object.
            get { return m_Name; }
            set { m_Name = value; }
        }

        public int GetInstanceID()
        {
            return m_InstanceID;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        internal static bool IsNullOrDestroyed(Object i_Object)
        {
            return ReferenceEquals(i_Object, null) || i_Object.m_Destroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNullOrDestroyed(x);
            bool yNull = IsNullOrDestroyed(y);
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static implicit operator bool(Object i_Object)
        {
            return !IsNullOrDestroyed(i_Object);
        }

        public override bool Equals(object other)
        {
            if (other == null)
            {
                return m_Destroyed;
            }
            Object otherObject = other as Object;
            return !ReferenceEquals(otherObject, null) && this == otherObject;
        }

        public override int GetHashCode()
        {
            return m_InstanceID;
        }

        // Instantiate

        public static Object Instantiate(Object original)
        {
            return Engine.Instantiate(original, null, false, false, Vector3.zero, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Engine.Instantiate(original, parent, false, false, Vector3.zero, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Engine.Instantiate(original, null, true, true, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Instantiate((Object)original, parent);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation);
        }

        // Destroy

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (IsNullOrDestroyed(obj))
            {
                return;
            }
            Engine.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsNullOrDestroyed(obj))
            {
                return;
            }
            Engine.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            if (IsNullOrDestroyed(target))
            {
                return;
            }
            Engine.MarkDontDestroyOnLoad(target);
        }

        // Find: objects of the loaded scenes on active GameObjects.

        public static T FindObjectOfType<T>() where T : Object
        {
            List<Object> found = Engine.FindObjects(typeof(T), false);
            return found.Count > 0 ? (T)found[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.FindObjects(typeof(T), false).ConvertAll(found => (T)found).ToArray();
        }
    }
}
