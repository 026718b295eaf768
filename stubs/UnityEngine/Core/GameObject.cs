// A stand-in for UnityEngine.GameObject, written from this project's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        // A prefab template (loaded, not instantiated) or an object still being built: it gets no messages.
        internal bool m_Dormant;
        internal bool m_Template;
        internal int m_SceneHandle;

        private string m_Tag = "Untagged";

        public GameObject(string name) : this(name, false)
        {
        }

        internal GameObject(string i_Name, bool i_Dormant)
        {
            m_Name = i_Name;
            m_Dormant = i_Dormant;
            m_Template = i_Dormant && Engine.s_BuildingTemplate > 0;
            // Unity gives a new GameObject a plain Transform, but this stub always gives it a
            // RectTransform.
            m_Transform = new RectTransform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            Engine.RegisterGameObject(this);
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public string tag
        {
            get { return m_Tag; }
            // This stub accepts any string as a tag, while Unity throws for a tag that is not
            // defined in the project's tag list.
            set { m_Tag = value; }
        }

        /// <summary>
        /// This stub stores any layer number, while Unity logs an error for a layer outside 0 to
        /// 31.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed)
                {
                    return false;
                }
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                {
                    if (!t.m_GameObject.m_ActiveSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value)
            {
                return;
            }
            m_ActiveSelf = value;
            Engine.RefreshActivation(this);
        }

        public bool CompareTag(string tag)
        {
            return m_Tag == tag;
        }

        // Components

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return Engine.AddComponent(this, componentType, true);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component component in m_Components)
            {
                if (!component.m_Destroyed && type.IsInstanceOfType(component))
                {
                    return component;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            CollectComponents(typeof(T), result);
            return result.ToArray();
        }

        internal void CollectComponents<T>(Type i_Type, List<T> i_Result)
        {
            foreach (Component component in m_Components)
            {
                if (!component.m_Destroyed && i_Type.IsInstanceOfType(component))
                {
                    i_Result.Add((T)(object)component);
                }
            }
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return null;
            }
            Component found = GetComponent(type);
            if (found != null)
            {
                return found;
            }
            foreach (Transform child in m_Transform.m_Children)
            {
                found = child.m_GameObject.GetComponentInChildren(type, includeInactive);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> result = new List<T>();
            CollectComponentsInChildren(typeof(T), includeInactive, result);
            return result.ToArray();
        }

        internal void CollectComponentsInChildren<T>(Type i_Type, bool i_IncludeInactive, List<T> i_Result)
        {
            if (!i_IncludeInactive && !activeInHierarchy)
            {
                return;
            }
            CollectComponents(i_Type, i_Result);
            foreach (Transform child in m_Transform.m_Children.ToArray())
            {
                child.m_GameObject.CollectComponentsInChildren(i_Type, i_IncludeInactive, i_Result);
            }
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                if (!t.m_GameObject.activeInHierarchy)
                {
                    continue;
                }
                Component found = t.m_GameObject.GetComponent(typeof(T));
                if (found != null)
                {
                    return (T)(object)found;
                }
            }
            return default(T);
        }

        // Messages

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component component in m_Components.ToArray())
            {
                MonoBehaviour behaviour = component as MonoBehaviour;
                if (behaviour != null && !behaviour.m_Destroyed)
                {
                    received |= Engine.SendMessageTo(behaviour, methodName, value);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        // Find
    }

    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }
}
