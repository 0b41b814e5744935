// Stand-in for the Unity engine, written for this project: GameObject (components, activation, layers, Find).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        // Part of a prefab asset (built by a host-registered prefab builder): not in the scene, gets no messages.
        internal bool isAsset;
        internal bool dontDestroyOnLoad;
        private int layerValue;
        private Transform transformCache;

        public GameObject(string name)
        {
            objectName = name;
            isAsset = Scene.AssetDepth > 0;
            transformCache = new Transform();
            transformCache.Attach(this);
            components.Add(transformCache);
            Scene.Register(this);
        }

        public Transform transform { get { return transformCache; } }

        public int layer
        {
            get { return layerValue; }
            // Any int is stored here, while Unity rejects a layer outside 0 to 31.
            set { layerValue = value; }
        }

        public bool activeSelf { get { return activeSelfFlag; } }

        public bool activeInHierarchy
        {
            get
            {
                if (!IsAlive || isAsset) return false;
                for (Transform t = transformCache; t != null; t = t.parentTransform)
                {
                    if (!t.gameObject.activeSelfFlag) return false;
                }
                return true;
            }
        }

        // Raises OnEnable/OnDisable (and a first Awake) down the hierarchy at once.
        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            activeSelfFlag = value;
            Scene.Refresh(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        // Runs Awake then OnEnable before returning when the object is active (deferred otherwise, as in Unity).
        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform)) return transform;
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                // Only m_Type0 is read here, while Unity's RequireComponent can name up to three
                // types and adds each missing one.
                if (req.m_Type0 != null && GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
            }
            Component c = (Component)Cloner.CreateInstance(componentType);
            c.Attach(this);
            components.Add(c);
            if (c is MonoBehaviour) Serialization.FillDefaults(c, 0);
            if (c is MonoBehaviour) Scene.UpdateState((MonoBehaviour)c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T && c.IsAlive) return (T)(object)c;
            }
            return default(T);
        }

        internal Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && c.IsAlive) return c;
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in components)
            {
                if (c is T && c.IsAlive) list.Add((T)(object)c);
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            Component c = GetComponentInChildren(typeof(T));
            return c == null ? default(T) : (T)(object)c;
        }

        // Searches this object and its descendants that are active in the hierarchy, depth first.
        public Component GetComponentInChildren(Type type)
        {
            foreach (GameObject go in Scene.Hierarchy(this))
            {
                if (!go.activeInHierarchy) continue;
                Component c = go.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            foreach (GameObject go in Scene.Hierarchy(this))
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                list.AddRange(go.GetComponents<T>());
            }
            return list.ToArray();
        }

        // The first active object with this name.
        public static GameObject Find(string name)
        {
            // The name is compared whole. Unity's Find also accepts a path of parent and child
            // names joined by a slash.
            if (name == null) return null;
            foreach (GameObject go in Scene.SceneObjects())
            {
                if (go.name == name && go.activeInHierarchy) return go;
            }
            return null;
        }
    }
}
