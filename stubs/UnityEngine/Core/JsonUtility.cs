// A stand-in for UnityEngine.JsonUtility, written from this project's callers.
// As the engine's serializer: public and [SerializeField] fields, not properties; enums as numbers.
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private const int k_MaxDepth = 10;

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return "";
            }
            using (MemoryStream stream = new MemoryStream())
            {
                using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint }))
                {
                    WriteObject(writer, obj, 0);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        /// <summary>
        /// A null or empty string throws here, while Unity returns null for it.
        /// </summary>
        public static T FromJson<T>(string json)
        {
            JsonElement? root = null;
            try
            {
                using (JsonDocument document = JsonDocument.Parse(json))
                {
                    root = document.RootElement.Clone();
                }
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message);
            }
            if (root.Value.ValueKind != JsonValueKind.Object)
            {
                throw new ArgumentException("JSON must represent an object type.");
            }
            return (T)JsonAssets.ConvertValue(root.Value, typeof(T), new BuildContext { m_Source = "JsonUtility" });
        }

        private static void WriteObject(Utf8JsonWriter i_Writer, object i_Value, int i_Depth)
        {
            ISerializationCallbackReceiver receiver = i_Value as ISerializationCallbackReceiver;
            if (receiver != null)
            {
                receiver.OnBeforeSerialize();
            }
            i_Writer.WriteStartObject();
            foreach (FieldInfo field in FieldSerializer.SerializedFields(i_Value.GetType()))
            {
                if (i_Depth >= k_MaxDepth && !field.FieldType.IsPrimitive && !field.FieldType.IsEnum && field.FieldType != typeof(string))
                {
                    continue;
                }
                i_Writer.WritePropertyName(field.Name);
                WriteValue(i_Writer, field.GetValue(i_Value), field.FieldType, i_Depth + 1);
            }
            i_Writer.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter i_Writer, object i_Value, Type i_Type, int i_Depth)
        {
            if (typeof(Object).IsAssignableFrom(i_Type))
            {
                i_Writer.WriteStartObject();
                i_Writer.WriteNumber("instanceID", Object.IsNullOrDestroyed((Object)i_Value) ? 0 : ((Object)i_Value).GetInstanceID());
                i_Writer.WriteEndObject();
                return;
            }
            if (i_Type == typeof(string))
            {
                i_Writer.WriteStringValue((string)i_Value ?? "");
                return;
            }
            if (i_Type.IsEnum)
            {
                i_Writer.WriteNumberValue(Convert.ToInt64(i_Value));
                return;
            }
            if (i_Type == typeof(bool))
            {
                i_Writer.WriteBooleanValue((bool)i_Value);
                return;
            }
            if (i_Type == typeof(float))
            {
                i_Writer.WriteNumberValue((float)i_Value);
                return;
            }
            if (i_Type == typeof(double))
            {
                i_Writer.WriteNumberValue((double)i_Value);
                return;
            }
            if (i_Type.IsPrimitive)
            {
                i_Writer.WriteNumberValue(Convert.ToInt64(i_Value));
                return;
            }
            if (i_Type.IsArray || FieldSerializer.IsList(i_Type))
            {
                Type elementType = i_Type.IsArray ? i_Type.GetElementType() : i_Type.GetGenericArguments()[0];
                i_Writer.WriteStartArray();
                if (i_Value != null)
                {
                    foreach (object item in (IList)i_Value)
                    {
                        WriteValue(i_Writer, item, elementType, i_Depth + 1);
                    }
                }
                i_Writer.WriteEndArray();
                return;
            }
            if (i_Value == null && FieldSerializer.IsSerializableClass(i_Type))
            {
                i_Value = FieldSerializer.CreateInstance(i_Type);
            }
            if (i_Value == null)
            {
                i_Writer.WriteNullValue();
                return;
            }
            WriteObject(i_Writer, i_Value, i_Depth);
        }
    }
}
