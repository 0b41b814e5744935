// Stand-in for the Unity engine, written for this project: UnityEngine.Object (name, destroyed-is-null, Instantiate, Destroy, Find...).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal string objectName = "";
        internal bool destroyed;
        // Objects made before the last Engine.Reset() count as destroyed.
        internal readonly int generation = Scene.Generation;

        internal bool IsAlive { get { return !destroyed && generation == Scene.Generation; } }

        public string name
        {
            get { return GetObjectName(); }
            set { SetObjectName(value); }
        }

        internal virtual string GetObjectName() { return objectName; }
        internal virtual void SetObjectName(string value) { objectName = value; }

        private static bool IsNullOrDead(Object o) { return (object)o == null || !o.IsAlive; }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNullOrDead(x), yn = IsNullOrDead(y);
            if (xn && yn) return true;
            if (xn || yn) return false;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public static implicit operator bool(Object exists) { return !IsNullOrDead(exists); }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (other != null && o == null) return false;
            return this == o;
        }

        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        // Deep clone of a GameObject hierarchy, or of a component's GameObject returning the clone's component.
        public static Object Instantiate(Object original)
        {
            return Cloner.Instantiate(original, false, Vector3.zero, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Instantiate(original, true, position, rotation);
        }

        // Destroyed at the end of the current frame.
        public static void Destroy(Object obj)
        {
            Scene.QueueDestroy(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            Scene.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            if (IsNullOrDead(target)) return;
            GameObject go = target as GameObject;
            if (go == null && target is Component) go = ((Component)target).gameObject;
            if (go != null) go.transform.Root.gameObject.dontDestroyOnLoad = true;
        }

        public static Object FindObjectOfType(Type type)
        {
            Object[] all = Scene.FindObjects(type, true);
            return all.Length > 0 ? all[0] : null;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        // The array's runtime element type is the requested type (callers cast with `as T[]`).
        public static Object[] FindObjectsOfType(Type type)
        {
            return Scene.FindObjects(type, false);
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return (T[])Scene.FindObjects(typeof(T), false);
        }
    }
}
