// A stand-in for UnityEngine's serialized-field handling, written from this project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    // What the engine's serializer does for an object: which fields it keeps, their defaults,
    // the blank placeholders for missing engine objects, and copies for Instantiate.
    internal static class FieldSerializer
    {
        private const int k_MaxPlaceholderDepth = 2;
        /// <summary>
        /// Nesting stops past depth 8 in this stub, while Unity's serializer allows ten levels of
        /// nested serializable classes before it stops.
        /// </summary>
        private const int k_MaxDepth = 8;

        private static readonly Assembly s_EngineAssembly = typeof(Object).Assembly;
        private static readonly Dictionary<Type, FieldInfo[]> s_SerializedFields = new Dictionary<Type, FieldInfo[]>();
        private static readonly Dictionary<Type, FieldInfo[]> s_CopiedFields = new Dictionary<Type, FieldInfo[]>();
        private static readonly Dictionary<Type, bool> s_HoldsObjects = new Dictionary<Type, bool>();
        private static readonly Dictionary<Type, Type> s_Concrete = new Dictionary<Type, Type>();

        private static bool IsEngineBase(Type i_Type)
        {
            return i_Type == typeof(Object) || i_Type == typeof(Component) || i_Type == typeof(Behaviour)
                || i_Type == typeof(MonoBehaviour) || i_Type == typeof(ScriptableObject) || i_Type == typeof(object)
                || i_Type == typeof(ValueType);
        }

        internal static bool IsSerialized(FieldInfo i_Field)
        {
            if (i_Field.IsStatic || i_Field.IsInitOnly || i_Field.IsLiteral || i_Field.IsDefined(typeof(NonSerializedAttribute), false))
            {
                return false;
            }
            return i_Field.IsPublic || i_Field.IsDefined(typeof(SerializeField), false);
        }

        private static bool IsMarkedSerializable(Type i_Type)
        {
            return i_Type.IsDefined(typeof(SerializableAttribute), false);
        }

        private static bool IsEngineType(Type i_Type)
        {
            return i_Type.Assembly == s_EngineAssembly;
        }

        // Serialized fields of a type, base classes included (the engine's own bases excluded).
        internal static FieldInfo[] SerializedFields(Type i_Type)
        {
            FieldInfo[] fields;
            if (!s_SerializedFields.TryGetValue(i_Type, out fields))
            {
                List<FieldInfo> list = new List<FieldInfo>();
                for (Type type = i_Type; type != null && !IsEngineBase(type); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (IsSerialized(field))
                        {
                            list.Add(field);
                        }
                    }
                }
                fields = list.ToArray();
                s_SerializedFields[i_Type] = fields;
            }
            return fields;
        }

        private static bool HoldsObjects(Type i_Type)
        {
            bool holds;
            if (!s_HoldsObjects.TryGetValue(i_Type, out holds))
            {
                holds = Array.Exists(CopiedFields(i_Type), field => typeof(Object).IsAssignableFrom(field.FieldType));
                s_HoldsObjects[i_Type] = holds;
            }
            return holds;
        }

        // The fields a copy carries: the serialized ones, and every field of the engine's own types,
        // whose state the engine keeps natively.
        private static FieldInfo[] CopiedFields(Type i_Type)
        {
            FieldInfo[] fields;
            if (!s_CopiedFields.TryGetValue(i_Type, out fields))
            {
                List<FieldInfo> list = new List<FieldInfo>();
                for (Type type = i_Type; type != null && !IsEngineBase(type); type = type.BaseType)
                {
                    bool engineType = IsEngineType(type);
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.IsLiteral || (field.IsInitOnly && !engineType) || IsRuntimeOnly(field.FieldType))
                        {
                            continue;
                        }
                        if (engineType || IsSerialized(field))
                        {
                            list.Add(field);
                        }
                    }
                }
                fields = list.ToArray();
                s_CopiedFields[i_Type] = fields;
            }
            return fields;
        }

        // Listeners added at run time are not serialized: a copy starts without them.
        private static bool IsRuntimeOnly(Type i_Type)
        {
            if (typeof(Delegate).IsAssignableFrom(i_Type))
            {
                return true;
            }
            Type elementType = i_Type.IsArray ? i_Type.GetElementType() : (IsList(i_Type) ? i_Type.GetGenericArguments()[0] : null);
            return elementType != null && typeof(Delegate).IsAssignableFrom(elementType);
        }

        internal static bool IsSerializableClass(Type i_Type)
        {
            return i_Type.IsClass && !i_Type.IsAbstract && !typeof(Object).IsAssignableFrom(i_Type) && i_Type != typeof(string)
                && !typeof(Delegate).IsAssignableFrom(i_Type) && (IsMarkedSerializable(i_Type) || IsEngineType(i_Type))
                && !i_Type.IsArray && !(i_Type.IsGenericType && i_Type.GetGenericTypeDefinition() == typeof(List<>));
        }

        internal static bool IsList(Type i_Type)
        {
            return i_Type.IsGenericType && i_Type.GetGenericTypeDefinition() == typeof(List<>);
        }

        // A concrete type for a field or a requirement of an abstract engine type (the first by name).
        internal static Type ConcreteType(Type i_Type)
        {
            if (!i_Type.IsAbstract && !i_Type.IsInterface)
            {
                return i_Type;
            }
            Type found;
            if (s_Concrete.TryGetValue(i_Type, out found))
            {
                return found;
            }
            foreach (Type type in TypeResolver.TypesOf(i_Type.Assembly))
            {
                if (!type.IsAbstract && !type.IsInterface && !type.IsGenericTypeDefinition && i_Type.IsAssignableFrom(type)
                    && (found == null || string.CompareOrdinal(type.Name, found.Name) < 0))
                {
                    found = type;
                }
            }
            s_Concrete[i_Type] = found;
            return found;
        }

        internal static object CreateInstance(Type i_Type)
        {
            if (i_Type.IsValueType)
            {
                return Activator.CreateInstance(i_Type);
            }
            if (i_Type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(i_Type, true);
            }
            object created = RuntimeHelpers.GetUninitializedObject(i_Type);
            Object asObject = created as Object;
            if (asObject != null)
            {
                asObject.m_Name = "";
                asObject.m_InstanceID = Object.NextInstanceID();
            }
            return created;
        }

        // After an object was built: serializable defaults, then placeholders for missing engine objects.
        internal static void Complete(Object i_Target, int i_PlaceholderDepth)
        {
            InitDefaults(i_Target, 0);
            FillPlaceholders(i_Target, i_PlaceholderDepth);
        }

        // The serializer never leaves a serialized string, array, list or [Serializable] class null.
        internal static void InitDefaults(object i_Target, int i_Depth)
        {
            if (i_Target == null || i_Depth > k_MaxDepth)
            {
                return;
            }
            foreach (FieldInfo field in SerializedFields(i_Target.GetType()))
            {
                Type type = field.FieldType;
                object value = field.GetValue(i_Target);
                if (value == null)
                {
                    if (type == typeof(string))
                    {
                        field.SetValue(i_Target, "");
                    }
                    else if (type.IsArray && type.GetArrayRank() == 1)
                    {
                        field.SetValue(i_Target, Array.CreateInstance(type.GetElementType(), 0));
                    }
                    else if (IsList(type))
                    {
                        field.SetValue(i_Target, Activator.CreateInstance(type));
                    }
                    else if (IsSerializableClass(type) && i_Depth < k_MaxDepth)
                    {
                        value = CreateInstance(type);
                        field.SetValue(i_Target, value);
                        InitDefaults(value, i_Depth + 1);
                    }
                }
                else if (IsSerializableClass(type))
                {
                    InitDefaults(value, i_Depth + 1);
                }
                else if (value is IList && !(value is Object))
                {
                    Type elementType = type.IsArray ? type.GetElementType() : (IsList(type) ? type.GetGenericArguments()[0] : null);
                    if (elementType != null && IsSerializableClass(elementType))
                    {
                        IList list = (IList)value;
                        for (int i = 0; i < list.Count; i++)
                        {
                            if (list[i] == null)
                            {
                                list[i] = CreateInstance(elementType);
                            }
                            InitDefaults(list[i], i_Depth + 1);
                        }
                    }
                }
            }
        }

        // Each serialized engine-object field still null gets a blank object of its type.
        internal static void FillPlaceholders(Object i_Target, int i_Depth)
        {
            if (i_Depth > k_MaxPlaceholderDepth)
            {
                return;
            }
            Component owner = i_Target as Component;
            foreach (FieldInfo field in SerializedFields(i_Target.GetType()))
            {
                Type type = field.FieldType;
                if (!typeof(Object).IsAssignableFrom(type) || !ReferenceEquals(field.GetValue(i_Target), null))
                {
                    continue;
                }
                // Unity leaves an unassigned serialized object field null. This stub instead
                // builds a blank GameObject, component or asset for it, so such fields are not
                // null here.
                Object placeholder = CreatePlaceholder(type, PlaceholderName(field.Name), owner != null ? owner.m_GameObject : null, i_Depth);
                if (placeholder != null)
                {
                    field.SetValue(i_Target, placeholder);
                }
            }
        }

        private static string PlaceholderName(string i_FieldName)
        {
            return i_FieldName.StartsWith("m_") ? i_FieldName.Substring(2) : i_FieldName;
        }

        internal static Object CreatePlaceholder(Type i_Type, string i_Name, GameObject i_Owner, int i_Depth)
        {
            if (i_Type == typeof(Object) || i_Type == typeof(Component) || i_Type == typeof(Behaviour) || i_Type == typeof(MonoBehaviour))
            {
                return null;
            }
            // An abstract engine type gets one of its kinds; the game's own abstract types stay null.
            Type concrete = i_Type.IsAbstract && !IsEngineType(i_Type) ? null : ConcreteType(i_Type);
            if (concrete == null)
            {
                return null;
            }
            if (concrete == typeof(GameObject) || typeof(Component).IsAssignableFrom(concrete))
            {
                // Held by the component's object as a child; an asset's placeholder is a prefab of its own.
                bool dormant = i_Owner == null || i_Owner.m_Dormant;
                bool template = i_Owner == null || i_Owner.m_Template;
                if (template)
                {
                    Engine.s_BuildingTemplate++;
                }
                GameObject go;
                try
                {
                    go = new GameObject(i_Name, dormant || template);
                }
                finally
                {
                    if (template)
                    {
                        Engine.s_BuildingTemplate--;
                    }
                }
                if (i_Owner != null)
                {
                    Engine.Attach(go.transform, i_Owner.transform);
                }
                if (concrete == typeof(GameObject))
                {
                    return go;
                }
                if (typeof(Transform).IsAssignableFrom(concrete))
                {
                    return go.transform;
                }
                Component component = Engine.AddComponent(go, concrete, false);
                Engine.AddRequiredComponents(go, concrete);
                InitDefaults(component, 0);
                FillPlaceholders(component, i_Depth + 1);
                if (!go.m_Dormant)
                {
                    Engine.RefreshActivation(go);
                }
                return component;
            }
            Object asset = (Object)CreateInstance(concrete);
            asset.name = i_Name;
            InitDefaults(asset, 0);
            FillPlaceholders(asset, i_Depth + 1);
            return asset;
        }

        // Instantiate's copies

        internal static void CopyFields(object i_Source, object i_Target, Dictionary<Object, Object> i_Map)
        {
            CopyFields(i_Source, i_Target, i_Map, 0);
        }

        private static void CopyFields(object i_Source, object i_Target, Dictionary<Object, Object> i_Map, int i_Depth)
        {
            ISerializationCallbackReceiver source = i_Source as ISerializationCallbackReceiver;
            if (source != null)
            {
                source.OnBeforeSerialize();
            }
            foreach (FieldInfo field in CopiedFields(i_Source.GetType()))
            {
                field.SetValue(i_Target, Copy(field.GetValue(i_Source), i_Map, i_Depth));
            }
            ISerializationCallbackReceiver target = i_Target as ISerializationCallbackReceiver;
            if (target != null)
            {
                target.OnAfterDeserialize();
            }
        }

        internal static Object CloneAsset(Object i_Original)
        {
            Object copy = (Object)CreateInstance(i_Original.GetType());
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            map[i_Original] = copy;
            CopyFields(i_Original, copy, map);
            return copy;
        }

        private static object Copy(object i_Value, Dictionary<Object, Object> i_Map, int i_Depth)
        {
            if (i_Value == null)
            {
                return null;
            }
            Object asObject = i_Value as Object;
            if (!ReferenceEquals(asObject, null))
            {
                Object mapped;
                return i_Map.TryGetValue(asObject, out mapped) ? mapped : asObject;
            }
            Type type = i_Value.GetType();
            if (type.IsValueType && !type.IsPrimitive && !type.IsEnum && i_Depth <= k_MaxDepth && HoldsObjects(type))
            {
                // A struct holding references (a selectable's navigation): its references point at the copies too
                object boxed = i_Value;
                CopyFields(i_Value, boxed, i_Map, i_Depth + 1);
                return boxed;
            }
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type.IsValueType || i_Value is Delegate || i_Value is Type || i_Depth > k_MaxDepth)
            {
                return i_Value;
            }
            if (type.IsArray)
            {
                Array source = (Array)i_Value;
                if (source.Rank != 1)
                {
                    return source.Clone();
                }
                Array array = Array.CreateInstance(type.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++)
                {
                    array.SetValue(Copy(source.GetValue(i), i_Map, i_Depth + 1), i);
                }
                return array;
            }
            if (IsList(type))
            {
                IList source = (IList)i_Value;
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in source)
                {
                    list.Add(Copy(item, i_Map, i_Depth + 1));
                }
                return list;
            }
            // Unity does not serialize dictionaries, so an Instantiate copy keeps whatever its own
            // constructor set. This stub instead gives the copy a new dictionary filled with
            // copies of the source's keys and values.
            IDictionary dictionary = i_Value as IDictionary;
            if (dictionary != null && type.GetConstructor(Type.EmptyTypes) != null)
            {
                IDictionary copy = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry entry in dictionary)
                {
                    copy[Copy(entry.Key, i_Map, i_Depth + 1)] = Copy(entry.Value, i_Map, i_Depth + 1);
                }
                if (CopiedFields(type).Length > 0)
                {
                    CopyFields(i_Value, copy, i_Map, i_Depth + 1);
                }
                return copy;
            }
            if (IsMarkedSerializable(type) && type.Assembly != typeof(object).Assembly || IsEngineType(type))
            {
                object copy = CreateInstance(type);
                CopyFields(i_Value, copy, i_Map, i_Depth + 1);
                return copy;
            }
            // Unity's serializer skips a field whose class is not marked [Serializable], so the
            // copy takes no value from the source. Here the copy shares the source's object
            // instead.
            return i_Value;
        }
    }
}
