// Stand-in for the Unity engine, written for this project: the internal field rules of Unity's serializer
// (which fields are serialized, non-null lists/arrays/classes, and reading a ScriptableObject from JSON as JsonUtility does).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    internal static class Serialization
    {
        private const int MaxDepth = 7;

        internal static bool IsSerializableClass(Type t)
        {
            if (!t.IsClass || t.IsAbstract || t.IsGenericType || typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.Namespace != null && (t.Namespace == "System" || t.Namespace.StartsWith("System."))) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        private static bool IsList(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        }

        // Public (not [NonSerialized], not readonly) or [SerializeField] instance fields below the engine base classes.
        internal static List<FieldInfo> SerializedFields(Type type)
        {
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType) && t != typeof(Object)
                 && t != typeof(ScriptableObject) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsLiteral || f.IsInitOnly) continue;
                    bool serialized = (f.IsPublic && !f.IsDefined(typeof(NonSerializedAttribute), false)) || f.IsDefined(typeof(SerializeField), true);
                    if (serialized) list.Add(f);
                }
            }
            return list;
        }

        // Unity's serializer never leaves a serialized list, array or serializable class field null.
        internal static void FillDefaults(object target, int depth)
        {
            if (target == null || depth > MaxDepth) return;
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                if (f.GetValue(target) != null) continue;
                Type ft = f.FieldType;
                if (ft.IsArray && ft.GetArrayRank() == 1) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                else if (IsList(ft)) f.SetValue(target, Activator.CreateInstance(ft));
                else if (IsSerializableClass(ft) && depth < MaxDepth)
                {
                    object o = Cloner.CreateInstance(ft);
                    FillDefaults(o, depth + 1);
                    f.SetValue(target, o);
                }
            }
        }

        internal static void FromJson(string json, object target)
        {
            using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new FormatException("JSON root is not an object");
                Fill(target, doc.RootElement, 0);
            }
        }

        private static void Fill(object target, JsonElement obj, int depth)
        {
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                JsonElement el;
                if (!obj.TryGetProperty(f.Name, out el)) continue;
                object v;
                if (TryConvert(el, f.FieldType, depth, out v)) f.SetValue(target, v);
            }
            FillDefaults(target, depth);
        }

        private static bool TryConvert(JsonElement el, Type type, int depth, out object value)
        {
            value = null;
            if (typeof(Object).IsAssignableFrom(type)) return false;   // object references stay null
            if (el.ValueKind == JsonValueKind.Null) return !type.IsValueType;
            if (type == typeof(string))
            {
                value = el.ValueKind == JsonValueKind.String ? el.GetString() : el.GetRawText();
                return true;
            }
            if (type == typeof(bool))
            {
                if (el.ValueKind == JsonValueKind.True || el.ValueKind == JsonValueKind.False) value = el.GetBoolean();
                else return false;
                return true;
            }
            if (type.IsPrimitive)
            {
                if (el.ValueKind == JsonValueKind.Number)
                {
                    long l;
                    if (type != typeof(float) && type != typeof(double) && el.TryGetInt64(out l)) value = Convert.ChangeType(l, type, CultureInfo.InvariantCulture);
                    else value = Convert.ChangeType(el.GetDouble(), type, CultureInfo.InvariantCulture);
                }
                else return false;
                return true;
            }
            if (type.IsArray && type.GetArrayRank() == 1)
            {
                if (el.ValueKind != JsonValueKind.Array) return false;
                Type et = type.GetElementType();
                // Elements are converted recursively, so a list of lists or an array of arrays is
                // filled here, though Unity's serializer does not support such nested collections
                // directly.
                List<object> items = ConvertItems(el, et, depth);
                Array a = Array.CreateInstance(et, items.Count);
                for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                value = a;
                return true;
            }
            if (IsList(type))
            {
                if (el.ValueKind != JsonValueKind.Array) return false;
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object o in ConvertItems(el, type.GetGenericArguments()[0], depth)) list.Add(o);
                value = list;
                return true;
            }
            if (IsSerializableClass(type))
            {
                if (el.ValueKind != JsonValueKind.Object || depth >= MaxDepth) return false;
                object o = Cloner.CreateInstance(type);
                Fill(o, el, depth + 1);
                value = o;
                return true;
            }
            // Enum fields are not primitive, so they end up here and their JSON values are
            // ignored, leaving the field as it was; JsonUtility reads enums from their integer
            // values.
            return false;
        }

        private static List<object> ConvertItems(JsonElement array, Type elementType, int depth)
        {
            List<object> items = new List<object>();
            foreach (JsonElement e in array.EnumerateArray())
            {
                object v;
                if (!TryConvert(e, elementType, depth, out v))
                {
                    v = elementType.IsValueType ? Activator.CreateInstance(elementType) : null;
                }
                items.Add(v);
            }
            return items;
        }
    }
}
