// Stand-in for the Unity engine, written for this project: sends Unity messages (Awake, Start, Update...) found by name with reflection.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> cache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        // The most derived parameterless declaration with this name, any visibility.
        internal static MethodInfo Find(Type type, string message)
        {
            Dictionary<string, MethodInfo> perType;
            if (!cache.TryGetValue(type, out perType))
            {
                perType = new Dictionary<string, MethodInfo>();
                cache[type] = perType;
            }
            MethodInfo m;
            if (perType.TryGetValue(message, out m)) return m;
            m = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, Type.EmptyTypes, null);
                if (m != null) break;
            }
            perType[message] = m;
            return m;
        }

        // An exception in a message is logged and the frame goes on, as in Unity.
        internal static void Send(MonoBehaviour mb, string message)
        {
            MethodInfo m = Find(mb.GetType(), message);
            if (m == null) return;
            try
            {
                m.Invoke(mb, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogExceptionInternal(e.InnerException ?? e, mb);
            }
        }
    }
}
