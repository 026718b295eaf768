// A stand-in for the Unity engine's player loop, written from this project's callers.
// Engine exists only in the stand-in (Unity has no such class): the host and the tests drive the frames with it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>Folder holding Resources/ and StreamingAssets/.</summary>
        public static string DataPath { get; set; } = AppContext.BaseDirectory;

        /// <summary>Application.persistentDataPath: the save folder.</summary>
        public static string SavePath { get; set; } = Path.Combine(AppContext.BaseDirectory, "save");

        /// <summary>Set once Application.Quit or Engine.Quit ran.</summary>
        public static bool QuitRequested
        {
            get { return Application.s_QuitRequested; }
        }

        /// <summary>
        /// This version is a fixed value, while Unity's Application.version comes from the
        /// project's player settings.
        /// </summary>
        internal const string Version = "1.0.0";
        /// <summary>
        /// English is a fixed default here, while Unity's Application.systemLanguage is read from
        /// the operating system.
        /// </summary>
        internal static SystemLanguage SystemLanguage = SystemLanguage.English;

        internal static int s_BuildingTemplate;
        internal static bool s_InFrame;

        private static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        private static readonly List<GameObject> s_Templates = new List<GameObject>();
        private static readonly List<GameObject> s_Roots = new List<GameObject>();
        private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        private static readonly List<KeyValuePair<Object, double>> s_PendingDestroys = new List<KeyValuePair<Object, double>>();
        private static readonly Dictionary<(Type, string), MethodInfo> s_Messages = new Dictionary<(Type, string), MethodInfo>();

        // The frame

        /// <summary>Runs one frame of deltaTime seconds (unscaled).</summary>
        public static void Step(float deltaTime)
        {
            if (deltaTime < 0f)
            {
                deltaTime = 0f;
            }
            s_InFrame = true;
            try
            {
                Time.s_FrameCount++;
                Time.s_UnscaledDeltaTime = deltaTime;
                Time.s_UnscaledTime += deltaTime;
                Time.s_DeltaTime = deltaTime * Time.timeScale;
                Time.s_Time += Time.s_DeltaTime;

                // This loop runs as many fixed steps as the scaled time calls for, with no upper
                // bound, unlike Unity, which caps each frame's time step at Time.maximumDeltaTime
                // and so limits how many FixedUpdate steps one frame can run.
                while (Time.s_FixedTime + Time.fixedDeltaTime <= Time.s_Time + 1e-6)
                {
                    Time.s_FixedTime += Time.fixedDeltaTime;
                    Time.s_InFixedStep = true;
                    try
                    {
                        RunStarts();
                        RunMessage("FixedUpdate");
                        try
                        {
                            Physics.Simulate(Time.fixedDeltaTime);
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                        }
                        Coroutines.Resume(Coroutines.Wait.FixedUpdate);
                    }
                    finally
                    {
                        Time.s_InFixedStep = false;
                    }
                }

                RunStarts();
                RunMessage("Update");
                Coroutines.Resume(Coroutines.Wait.NextFrame);
                RunMessage("LateUpdate");
                Coroutines.Resume(Coroutines.Wait.EndOfFrame);
                ProcessDestroys();
                SceneManager.ProcessPending();
                Compact();
            }
            finally
            {
                s_InFrame = false;
            }
        }

        /// <summary>Sends OnApplicationFocus(i_Focus) to every live behaviour.</summary>
        public static void SetFocus(bool i_Focus)
        {
            Broadcast("OnApplicationFocus", i_Focus);
        }

        /// <summary>What closing the program does: OnApplicationQuit to every live behaviour, QuitRequested set.</summary>
        public static void Quit()
        {
            Application.Quit();
        }

        /// <summary>Destroys every object, unloads assets and scenes and resets Time, for a clean start.</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_Roots.ToArray())
            {
                if (!go.m_Destroyed)
                {
                    DestroyNow(go);
                }
            }
            foreach (GameObject go in s_GameObjects.ToArray())
            {
                if (!go.m_Destroyed)
                {
                    DestroyNow(go);
                }
            }
            foreach (GameObject go in s_Templates)
            {
                go.m_Destroyed = true;
            }
            s_GameObjects.Clear();
            s_Templates.Clear();
            s_Roots.Clear();
            s_Behaviours.Clear();
            s_PendingDestroys.Clear();
            Coroutines.Clear();
            Resources.Clear();
            AssetBundle.Clear();
            PlayerPrefs.Clear();
            SceneManager.Clear();
            Time.Reset();
            Application.s_QuitRequested = false;
            s_BuildingTemplate = 0;
        }

        internal static void BroadcastQuit()
        {
            Broadcast("OnApplicationQuit", null);
        }

        private static void Broadcast(string i_Message, object i_Argument)
        {
            foreach (MonoBehaviour behaviour in s_Behaviours.ToArray())
            {
                if (!behaviour.m_Destroyed && behaviour.m_Awakened && !behaviour.m_GameObject.m_Dormant && behaviour.m_GameObject.activeInHierarchy)
                {
                    SendMessageTo(behaviour, i_Message, i_Argument);
                }
            }
        }

        private static void RunStarts()
        {
            foreach (MonoBehaviour behaviour in s_Behaviours.ToArray())
            {
                if (!behaviour.m_Started && behaviour.m_Awakened && !behaviour.m_Destroyed && !behaviour.m_GameObject.m_Dormant && behaviour.isActiveAndEnabled)
                {
                    behaviour.m_Started = true;
                    CallMessage(behaviour, "Start", null);
                }
            }
        }

        private static void RunMessage(string i_Message)
        {
            foreach (MonoBehaviour behaviour in s_Behaviours.ToArray())
            {
                if (behaviour.m_Started && !behaviour.m_Destroyed && !behaviour.m_GameObject.m_Dormant && behaviour.isActiveAndEnabled)
                {
                    CallMessage(behaviour, i_Message, null);
                }
            }
        }

        // Messages

        private static MethodInfo FindMessage(Type i_Type, string i_Name)
        {
            (Type, string) key = (i_Type, i_Name);
            MethodInfo found;
            if (s_Messages.TryGetValue(key, out found))
            {
                return found;
            }
            for (Type type = i_Type; type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (MethodInfo method in type.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (method.Name == i_Name && !method.IsGenericMethodDefinition && method.GetParameters().Length <= 1)
                    {
                        found = method;
                        break;
                    }
                }
                if (found != null)
                {
                    break;
                }
            }
            s_Messages[key] = found;
            return found;
        }

        private static void CallMessage(MonoBehaviour i_Behaviour, string i_Message, object i_Argument)
        {
            MethodInfo method = FindMessage(i_Behaviour.GetType(), i_Message);
            if (method != null)
            {
                Invoke(i_Behaviour, method, i_Argument);
            }
        }

        internal static bool SendMessageTo(MonoBehaviour i_Behaviour, string i_Message, object i_Argument)
        {
            MethodInfo method = FindMessage(i_Behaviour.GetType(), i_Message);
            if (method == null)
            {
                return false;
            }
            Invoke(i_Behaviour, method, i_Argument);
            return true;
        }

        private static void Invoke(MonoBehaviour i_Behaviour, MethodInfo i_Method, object i_Argument)
        {
            object[] arguments = i_Method.GetParameters().Length == 1 ? new object[] { i_Argument } : null;
            try
            {
                IEnumerator routine = i_Method.Invoke(i_Behaviour, arguments) as IEnumerator;
                if (routine != null && !i_Behaviour.m_Destroyed && i_Behaviour.m_GameObject.activeInHierarchy)
                {
                    i_Behaviour.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
        }

        // Registry

        internal static void RegisterGameObject(GameObject i_GameObject)
        {
            if (i_GameObject.m_Template)
            {
                s_Templates.Add(i_GameObject);
                return;
            }
            i_GameObject.m_SceneHandle = SceneManager.s_ActiveHandle;
            s_GameObjects.Add(i_GameObject);
            s_Roots.Add(i_GameObject);
        }

        internal static void OnRootChanged(GameObject i_GameObject, bool i_IsRoot)
        {
            if (i_GameObject.m_Template)
            {
                return;
            }
            if (i_IsRoot)
            {
                if (!s_Roots.Contains(i_GameObject))
                {
                    s_Roots.Add(i_GameObject);
                }
            }
            else
            {
                int index = s_Roots.LastIndexOf(i_GameObject);
                if (index >= 0)
                {
                    s_Roots.RemoveAt(index);
                }
            }
        }

        internal static int RootIndex(GameObject i_GameObject)
        {
            int index = 0;
            foreach (GameObject root in s_Roots)
            {
                if (ReferenceEquals(root, i_GameObject))
                {
                    return index;
                }
                if (!root.m_Destroyed && root.m_SceneHandle == i_GameObject.m_SceneHandle)
                {
                    index++;
                }
            }
            return 0;
        }

        internal static List<GameObject> RootsExcept(int i_SceneHandle)
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject go in s_Roots)
            {
                if (!go.m_Destroyed && go.m_SceneHandle != i_SceneHandle && go.transform.m_Parent == null)
                {
                    roots.Add(go);
                }
            }
            return roots;
        }

        internal static List<Object> FindObjects(Type i_Type, bool i_IncludeInactive)
        {
            List<Object> found = new List<Object>();
            bool wantsGameObject = i_Type == typeof(GameObject);
            for (int i = 0; i < s_GameObjects.Count; i++)
            {
                GameObject go = s_GameObjects[i];
                if (go.m_Destroyed || go.m_Dormant || (!i_IncludeInactive && !go.activeInHierarchy))
                {
                    continue;
                }
                if (wantsGameObject)
                {
                    found.Add(go);
                    continue;
                }
                List<Component> components = go.m_Components;
                for (int j = 0; j < components.Count; j++)
                {
                    if (!components[j].m_Destroyed && i_Type.IsInstanceOfType(components[j]))
                    {
                        found.Add(components[j]);
                    }
                }
            }
            return found;
        }

        internal static IEnumerable<Object> FindAllObjects(Type i_Type)
        {
            foreach (Object found in FindObjects(i_Type, true))
            {
                yield return found;
            }
            foreach (GameObject go in s_Templates.ToArray())
            {
                if (go.m_Destroyed)
                {
                    continue;
                }
                if (i_Type == typeof(GameObject))
                {
                    yield return go;
                    continue;
                }
                foreach (Component component in go.m_Components)
                {
                    if (!component.m_Destroyed && i_Type.IsInstanceOfType(component))
                    {
                        yield return component;
                    }
                }
            }
            foreach (Object asset in Resources.LoadedAssets())
            {
                if (!asset.m_Destroyed && !(asset is GameObject) && i_Type.IsInstanceOfType(asset))
                {
                    yield return asset;
                }
            }
        }

        private static void Compact()
        {
            s_GameObjects.RemoveAll(go => go.m_Destroyed);
            s_Roots.RemoveAll(go => go.m_Destroyed || go.transform.m_Parent != null);
            s_Behaviours.RemoveAll(behaviour => behaviour.m_Destroyed);
            s_Templates.RemoveAll(go => go.m_Destroyed);
        }

        // Components and activation

        internal static Component AddComponent(GameObject i_GameObject, Type i_Type, bool i_AsBuilt)
        {
            if (i_GameObject.m_Destroyed)
            {
                return null;
            }
            if (i_Type == null || !typeof(Component).IsAssignableFrom(i_Type) || i_Type.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type " + (i_Type == null ? "null" : i_Type.FullName));
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(i_Type))
            {
                return i_GameObject.transform;
            }
            if (i_AsBuilt)
            {
                AddRequiredComponents(i_GameObject, i_Type);
            }
            Component component = (Component)Activator.CreateInstance(i_Type, true);
            component.m_GameObject = i_GameObject;
            i_GameObject.m_Components.Add(component);
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (behaviour != null && !i_GameObject.m_Template)
            {
                s_Behaviours.Add(behaviour);
            }
            if (i_AsBuilt)
            {
                FieldSerializer.Complete(component, 1);
                if (behaviour != null)
                {
                    RefreshBehaviour(behaviour);
                }
            }
            return component;
        }

        internal static void AddRequiredComponents(GameObject i_GameObject, Type i_Type)
        {
            foreach (RequireComponent require in i_Type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type required in new Type[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                {
                    if (required != null && i_GameObject.GetComponent(required) == null)
                    {
                        Type concrete = FieldSerializer.ConcreteType(required);
                        if (concrete != null)
                        {
                            AddComponent(i_GameObject, concrete, true);
                        }
                    }
                }
            }
        }

        // Sends Awake, OnEnable and OnDisable as the object's state asks, through its hierarchy.
        internal static void RefreshActivation(GameObject i_GameObject)
        {
            if (i_GameObject.m_Dormant || i_GameObject.m_Destroyed)
            {
                return;
            }
            foreach (Component component in i_GameObject.m_Components.ToArray())
            {
                MonoBehaviour behaviour = component as MonoBehaviour;
                if (behaviour != null)
                {
                    RefreshBehaviour(behaviour);
                }
            }
            foreach (Transform child in i_GameObject.transform.m_Children.ToArray())
            {
                RefreshActivation(child.m_GameObject);
            }
        }

        internal static void RefreshBehaviour(MonoBehaviour i_Behaviour)
        {
            GameObject go = i_Behaviour.m_GameObject;
            if (i_Behaviour.m_Destroyed || go == null || go.m_Dormant)
            {
                return;
            }
            bool active = go.activeInHierarchy;
            if (active && !i_Behaviour.m_Awakened)
            {
                i_Behaviour.m_Awakened = true;
                CallMessage(i_Behaviour, "Awake", null);
                if (i_Behaviour.m_Destroyed)
                {
                    return;
                }
                active = go.activeInHierarchy;
            }
            bool on = active && i_Behaviour.m_Enabled;
            if (on && !i_Behaviour.m_OnEnableCalled)
            {
                i_Behaviour.m_OnEnableCalled = true;
                CallMessage(i_Behaviour, "OnEnable", null);
            }
            else if (!on && i_Behaviour.m_OnEnableCalled)
            {
                i_Behaviour.m_OnEnableCalled = false;
                CallMessage(i_Behaviour, "OnDisable", null);
            }
            if (!active)
            {
                Coroutines.StopAll(i_Behaviour);
            }
        }

        // Wakes hierarchies that were built dormant (a clone or a scene's objects): all are found by then,
        // then each gets its messages.
        internal static void Wake(params GameObject[] i_Roots)
        {
            foreach (GameObject root in i_Roots)
            {
                if (!root.m_Template)
                {
                    SetDormant(root, false);
                }
            }
            foreach (GameObject root in i_Roots)
            {
                if (!root.m_Template)
                {
                    RefreshActivation(root);
                }
            }
        }

        private static void SetDormant(GameObject i_GameObject, bool i_Dormant)
        {
            i_GameObject.m_Dormant = i_Dormant;
            foreach (Transform child in i_GameObject.transform.m_Children)
            {
                SetDormant(child.m_GameObject, i_Dormant);
            }
        }

        // Instantiate

        internal static Object Instantiate(Object i_Original, Transform i_Parent, bool i_WorldPositionStays, bool i_SetPose, Vector3 i_Position, Quaternion i_Rotation)
        {
            if (Object.IsNullOrDestroyed(i_Original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = i_Original as GameObject;
            Component sourceComponent = i_Original as Component;
            if (sourceComponent != null)
            {
                source = sourceComponent.m_GameObject;
            }
            if (source == null)
            {
                Object copy = FieldSerializer.CloneAsset(i_Original);
                copy.name = i_Original.name + "(Clone)";
                return copy;
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject clone = CloneHierarchy(source, map);
            clone.m_Name = source.m_Name + "(Clone)";
            Transform cloneTransform = clone.transform;
            if (source.transform.m_Parent != null && (i_Parent == null || i_WorldPositionStays))
            {
                cloneTransform.position = source.transform.position;
                cloneTransform.rotation = source.transform.rotation;
                cloneTransform.localScale = source.transform.lossyScale;
            }
            if (i_Parent != null)
            {
                cloneTransform.SetParent(i_Parent, i_WorldPositionStays && !i_SetPose);
            }
            if (i_SetPose)
            {
                cloneTransform.position = i_Position;
                cloneTransform.rotation = i_Rotation;
            }
            Wake(clone);
            if (sourceComponent != null)
            {
                return (Object)map[sourceComponent];
            }
            return clone;
        }

        // Builds a dormant copy of a hierarchy: its objects, components and their serialized fields,
        // the references inside the hierarchy pointing at the copies.
        internal static GameObject CloneHierarchy(GameObject i_Source, Dictionary<Object, Object> i_Map)
        {
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject clone = CloneObjects(i_Source, i_Map, pairs);
            foreach (KeyValuePair<Component, Component> pair in pairs)
            {
                FieldSerializer.CopyFields(pair.Key, pair.Value, i_Map);
                Behaviour sourceBehaviour = pair.Key as Behaviour;
                if (sourceBehaviour != null)
                {
                    ((Behaviour)pair.Value).m_Enabled = sourceBehaviour.m_Enabled;
                }
            }
            return clone;
        }

        private static GameObject CloneObjects(GameObject i_Source, Dictionary<Object, Object> i_Map, List<KeyValuePair<Component, Component>> i_Pairs)
        {
            GameObject clone = new GameObject(i_Source.m_Name, true);
            clone.tag = i_Source.tag;
            clone.layer = i_Source.layer;
            clone.m_ActiveSelf = i_Source.m_ActiveSelf;
            Transform sourceTransform = i_Source.transform;
            Transform cloneTransform = clone.transform;
            cloneTransform.localPosition = sourceTransform.localPosition;
            cloneTransform.localRotation = sourceTransform.localRotation;
            cloneTransform.localScale = sourceTransform.localScale;
            ((RectTransform)cloneTransform).sizeDelta = ((RectTransform)sourceTransform).sizeDelta;
            i_Map[i_Source] = clone;
            i_Map[sourceTransform] = cloneTransform;

            foreach (Component component in i_Source.m_Components)
            {
                if (component.m_Destroyed || component is Transform)
                {
                    continue;
                }
                Component copy = AddComponent(clone, component.GetType(), false);
                i_Map[component] = copy;
                i_Pairs.Add(new KeyValuePair<Component, Component>(component, copy));
            }
            foreach (Transform child in sourceTransform.m_Children)
            {
                if (child.m_GameObject.m_Destroyed)
                {
                    continue;
                }
                GameObject childClone = CloneObjects(child.m_GameObject, i_Map, i_Pairs);
                Attach(childClone.transform, cloneTransform);
            }
            return clone;
        }

        // Parents without moving and without messages: for objects being built.
        internal static void Attach(Transform i_Child, Transform i_Parent)
        {
            OnRootChanged(i_Child.m_GameObject, false);
            i_Child.m_Parent = i_Parent;
            i_Parent.m_Children.Add(i_Child);
        }

        // Destroy

        internal static void ScheduleDestroy(Object i_Object, float i_Delay)
        {
            s_PendingDestroys.Add(new KeyValuePair<Object, double>(i_Object, Time.s_Time + Math.Max(0f, i_Delay)));
        }

        private static void ProcessDestroys()
        {
            if (s_PendingDestroys.Count == 0)
            {
                return;
            }
            List<KeyValuePair<Object, double>> due = new List<KeyValuePair<Object, double>>();
            for (int i = 0; i < s_PendingDestroys.Count; i++)
            {
                if (s_PendingDestroys[i].Value <= Time.s_Time + 1e-6)
                {
                    due.Add(s_PendingDestroys[i]);
                    s_PendingDestroys.RemoveAt(i);
                    i--;
                }
            }
            foreach (KeyValuePair<Object, double> entry in due)
            {
                if (!entry.Key.m_Destroyed)
                {
                    DestroyNow(entry.Key);
                }
            }
        }

        internal static void DestroyNow(Object i_Object)
        {
            GameObject go = i_Object as GameObject;
            if (go != null)
            {
                DestroyGameObject(go);
                return;
            }
            if (i_Object is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            Component component = i_Object as Component;
            if (component != null)
            {
                MonoBehaviour behaviour = component as MonoBehaviour;
                if (behaviour != null)
                {
                    SendDestroyMessages(behaviour);
                }
                component.m_Destroyed = true;
                component.m_GameObject.m_Components.Remove(component);
                return;
            }
            i_Object.m_Destroyed = true;
        }

        private static void SendDestroyMessages(MonoBehaviour i_Behaviour)
        {
            if (i_Behaviour.m_OnEnableCalled)
            {
                i_Behaviour.m_OnEnableCalled = false;
                CallMessage(i_Behaviour, "OnDisable", null);
            }
            Coroutines.StopAll(i_Behaviour);
            if (i_Behaviour.m_Awakened)
            {
                i_Behaviour.m_Awakened = false;
                CallMessage(i_Behaviour, "OnDestroy", null);
            }
        }

        private static void DestroyGameObject(GameObject i_GameObject)
        {
            if (i_GameObject.m_Destroyed)
            {
                return;
            }
            List<GameObject> hierarchy = new List<GameObject>();
            CollectHierarchy(i_GameObject, hierarchy);
            foreach (GameObject go in hierarchy)
            {
                foreach (Component component in go.m_Components.ToArray())
                {
                    MonoBehaviour behaviour = component as MonoBehaviour;
                    if (behaviour != null && behaviour.m_OnEnableCalled)
                    {
                        behaviour.m_OnEnableCalled = false;
                        CallMessage(behaviour, "OnDisable", null);
                    }
                }
            }
            foreach (GameObject go in hierarchy)
            {
                foreach (Component component in go.m_Components.ToArray())
                {
                    MonoBehaviour behaviour = component as MonoBehaviour;
                    if (behaviour != null)
                    {
                        SendDestroyMessages(behaviour);
                    }
                }
            }
            Transform parent = i_GameObject.transform.m_Parent;
            if (parent != null)
            {
                parent.m_Children.Remove(i_GameObject.transform);
                i_GameObject.transform.m_Parent = null;
            }
            foreach (GameObject go in hierarchy)
            {
                go.m_Destroyed = true;
                foreach (Component component in go.m_Components)
                {
                    component.m_Destroyed = true;
                }
            }
        }

        private static void CollectHierarchy(GameObject i_GameObject, List<GameObject> i_Result)
        {
            i_Result.Add(i_GameObject);
            foreach (Transform child in i_GameObject.transform.m_Children.ToArray())
            {
                CollectHierarchy(child.m_GameObject, i_Result);
            }
        }

        internal static void MarkDontDestroyOnLoad(Object i_Target)
        {
            GameObject go = i_Target as GameObject;
            Component component = i_Target as Component;
            if (component != null)
            {
                go = component.m_GameObject;
            }
            if (go == null || go.m_Template)
            {
                return;
            }
            go.transform.root.m_GameObject.m_SceneHandle = SceneManager.DontDestroyOnLoadHandle;
        }

        private static List<KeyValuePair<MethodInfo, RuntimeInitializeLoadType>> s_InitializeMethods;

        // Static methods marked [RuntimeInitializeOnLoadMethod] of the loaded assemblies.
        internal static void RunInitializeMethods(RuntimeInitializeLoadType i_LoadType)
        {
            if (s_InitializeMethods == null)
            {
                s_InitializeMethods = new List<KeyValuePair<MethodInfo, RuntimeInitializeLoadType>>();
                foreach (Assembly assembly in TypeResolver.GameAssemblies())
                {
                    foreach (Type type in TypeResolver.TypesOf(assembly))
                    {
                        foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        {
                            RuntimeInitializeOnLoadMethodAttribute attribute = method.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                            if (attribute != null && method.GetParameters().Length == 0)
                            {
                                s_InitializeMethods.Add(new KeyValuePair<MethodInfo, RuntimeInitializeLoadType>(method, attribute.loadType));
                            }
                        }
                    }
                }
            }
            foreach (KeyValuePair<MethodInfo, RuntimeInitializeLoadType> entry in s_InitializeMethods)
            {
                if (entry.Value != i_LoadType)
                {
                    continue;
                }
                try
                {
                    entry.Key.Invoke(null, null);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                }
            }
        }
    }
}
