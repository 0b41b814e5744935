// Stand-in for the Unity engine, written for this project: Instantiate's deep clone of a GameObject hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static object CreateInstance(Type type)
        {
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(type);
            }
        }

        // Clones the GameObject (or the component's GameObject) with every component and child. Every field of
        // every component is copied; lists and arrays are copied; references to objects inside the original
        // hierarchy point to their clones; other UnityEngine.Objects (assets, outside objects) stay as they are.
        internal static Object Instantiate(Object original, bool hasPose, Vector3 position, Quaternion rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject;
            if (source == null && original is Component) source = ((Component)original).gameObject;
            // Unity's Instantiate also clones other Objects, such as ScriptableObjects and
            // materials, but this stub throws for them.
            if (source == null) throw new ArgumentException("Instantiate: only GameObjects and components can be cloned in this stand-in, not " + original.GetType().Name);

            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject clone = CloneTree(source.transform, null, map, pairs);
            clone.name = source.name + "(Clone)";
            Transform ct = clone.transform;
            if (hasPose)
            {
                ct.localPositionValue = position;
                ct.localRotationValue = rotation;
            }
            else
            {
                ct.localPositionValue = source.transform.position;
                ct.localRotationValue = source.transform.WorldRotation;
            }

            Dictionary<object, object> plain = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, map, plain);

            Scene.Refresh(clone);
            if (original is GameObject) return clone;
            object c;
            return map.TryGetValue(original, out c) ? (Object)c : null;
        }

        private static GameObject CloneTree(Transform src, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject sg = src.gameObject;
            GameObject g = new GameObject(sg.name);
            g.activeSelfFlag = sg.activeSelfFlag;
            g.layer = sg.layer;
            map[sg] = g;
            map[src] = g.transform;
            g.transform.localPositionValue = src.localPositionValue;
            g.transform.localRotationValue = src.localRotationValue;
            g.transform.localScaleValue = src.localScaleValue;
            g.transform.AttachLocal(parent);
            foreach (Component c in sg.components)
            {
                if (c is Transform || !c.IsAlive) continue;
                Component nc = (Component)CreateInstance(c.GetType());
                nc.Attach(g);
                g.components.Add(nc);
                Behaviour b = c as Behaviour;
                if (b != null) ((Behaviour)nc).enabledFlag = b.enabledFlag;
                map[c] = nc;
                pairs.Add(new KeyValuePair<Component, Component>(c, nc));
            }
            foreach (Transform child in src.children.ToArray())
            {
                if (child.IsAlive) CloneTree(child, g.transform, map, pairs);
            }
            return g;
        }

        private static void CopyFields(object src, object dst, Dictionary<object, object> map, Dictionary<object, object> plain)
        {
            for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour)
                 && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                // Every instance field is copied here, private and readonly ones included. Unity
                // copies only serialized fields, so in Unity a private field without
                // SerializeField keeps the clone's own initial value.
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    object copy;
                    if (TryCopy(f.GetValue(src), map, plain, out copy)) f.SetValue(dst, copy);
                }
            }
        }

        // False: the value is not copied (delegates, dictionaries and other non-serializable objects keep
        // the clone's own initial value, as Unity's serializer leaves them).
        private static bool TryCopy(object v, Dictionary<object, object> map, Dictionary<object, object> plain, out object copy)
        {
            copy = v;
            if (v == null) return true;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return true;
            Object uo = v as Object;
            if (uo != null)
            {
                object mapped;
                if (map.TryGetValue(uo, out mapped)) copy = mapped;
                return true;
            }
            if (v is Delegate) return false;
            object done;
            // An object reached twice stays shared in the clone. Unity's serializer, outside
            // SerializeReference, gives each field its own copy.
            if (!t.IsValueType && plain.TryGetValue(v, out done)) { copy = done; return true; }
            if (t.IsArray)
            {
                Array a = (Array)v;
                // Multi-dimensional arrays get a shallow copy here. Unity does not serialize them
                // and leaves the clone's initial value.
                if (a.Rank != 1) { copy = a.Clone(); return true; }
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                plain[v] = na;
                for (int i = 0; i < a.Length; i++)
                {
                    object e = a.GetValue(i), ec;
                    na.SetValue(TryCopy(e, map, plain, out ec) ? ec : e, i);
                }
                copy = na;
                return true;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(t);
                plain[v] = list;
                foreach (object e in (IList)v)
                {
                    object ec;
                    list.Add(TryCopy(e, map, plain, out ec) ? ec : e);
                }
                copy = list;
                return true;
            }
            // Any struct outside UnityEngine and System has its fields copied here. Unity copies
            // only structs marked Serializable.
            if (t.IsValueType)
            {
                if (t.Namespace == "UnityEngine" || t.Namespace == "System") return true;
                object box = RuntimeHelpers.GetUninitializedObject(t);
                CopyAllFields(v, box, t, map, plain);
                copy = box;
                return true;
            }
            if (Serialization.IsSerializableClass(t))
            {
                object o = CreateInstance(t);
                plain[v] = o;
                CopyAllFields(v, o, t, map, plain);
                copy = o;
                return true;
            }
            return false;
        }

        private static void CopyAllFields(object src, object dst, Type type, Dictionary<object, object> map, Dictionary<object, object> plain)
        {
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    object v = f.GetValue(src), c;
                    if (TryCopy(v, map, plain, out c)) f.SetValue(dst, c);
                    else if (type.IsValueType) f.SetValue(dst, v);
                }
            }
        }
    }
}
