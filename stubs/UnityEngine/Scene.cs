// Stand-in for the Unity engine, written for this project: the internal scene (object registry, activation, destruction, level loading).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Scene
    {
        internal static int Generation;
        // > 0 while a prefab builder runs: new GameObjects become prefab assets.
        internal static int AssetDepth;
        // > 0 while a level builder runs: Awake/OnEnable wait until the level is built, as in a loaded scene.
        internal static int DeferDepth;

        private static List<GameObject> objects = new List<GameObject>();
        private static List<MonoBehaviour> pendingActivation = new List<MonoBehaviour>();
        private static List<Object> destroyQueue = new List<Object>();
        internal static string pendingLevel;
        internal static readonly Dictionary<string, Action> levelBuilders = new Dictionary<string, Action>();

        internal static void Reset()
        {
            Generation++;
            AssetDepth = 0;
            DeferDepth = 0;
            objects = new List<GameObject>();
            pendingActivation = new List<MonoBehaviour>();
            destroyQueue = new List<Object>();
            pendingLevel = null;
            levelBuilders.Clear();
            Coroutines.Clear();
        }

        internal static void Register(GameObject go)
        {
            if (!go.isAsset) objects.Add(go);
        }

        // Scene objects (not prefab assets), in creation order.
        internal static List<GameObject> SceneObjects()
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in objects)
            {
                if (go.IsAlive) list.Add(go);
            }
            return list;
        }

        // The object and its descendants, depth first, parent before children.
        internal static List<GameObject> Hierarchy(GameObject root)
        {
            List<GameObject> list = new List<GameObject>();
            Collect(root.transform, list);
            return list;
        }

        private static void Collect(Transform t, List<GameObject> list)
        {
            if (!t.IsAlive) return;
            list.Add(t.gameObject);
            foreach (Transform c in t.children.ToArray()) Collect(c, list);
        }

        internal static List<MonoBehaviour> Behaviours(GameObject go)
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (Component c in go.components)
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && mb.IsAlive) list.Add(mb);
            }
            return list;
        }

        // All live MonoBehaviours of active objects, in creation order.
        internal static List<MonoBehaviour> LiveBehaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.IsAlive) continue;
                foreach (MonoBehaviour mb in Behaviours(go))
                {
                    if (mb.live) list.Add(mb);
                }
            }
            return list;
        }

        internal static Object[] FindObjects(Type type, bool firstOnly)
        {
            List<Object> found = new List<Object>();
            if (type != null && typeof(Object).IsAssignableFrom(type))
            {
                foreach (GameObject go in objects.ToArray())
                {
                    if (!go.activeInHierarchy) continue;
                    if (type.IsInstanceOfType(go)) found.Add(go);
                    foreach (Component c in go.components)
                    {
                        if (c.IsAlive && type.IsInstanceOfType(c)) found.Add(c);
                    }
                    if (firstOnly && found.Count > 0) break;
                }
            }
            Type elementType = type != null && typeof(Object).IsAssignableFrom(type) ? type : typeof(Object);
            Object[] result = (Object[])Array.CreateInstance(elementType, found.Count);
            for (int i = 0; i < found.Count; i++) result[i] = found[i];
            return result;
        }

        // Brings the MonoBehaviours of the object's hierarchy in line with its activity:
        // a first Awake when active, then OnEnable or OnDisable.
        internal static void Refresh(GameObject root)
        {
            if (root == null || !root.IsAlive) return;
            foreach (GameObject go in Hierarchy(root))
            {
                foreach (MonoBehaviour mb in Behaviours(go)) UpdateState(mb);
            }
        }

        internal static void UpdateState(MonoBehaviour mb)
        {
            if (!mb.IsAlive || mb.gameObject == null) return;
            bool active = mb.gameObject.activeInHierarchy;
            if (active && !mb.awoken)
            {
                if (DeferDepth > 0)
                {
                    if (!pendingActivation.Contains(mb)) pendingActivation.Add(mb);
                    return;
                }
                mb.awoken = true;
                Messages.Send(mb, "Awake");
                if (!mb.IsAlive) return;
                active = mb.gameObject.activeInHierarchy;
            }
            bool shouldRun = active && mb.awoken && mb.enabledFlag;
            if (shouldRun && !mb.live)
            {
                mb.live = true;
                Messages.Send(mb, "OnEnable");
            }
            else if (!shouldRun && mb.live)
            {
                mb.live = false;
                Messages.Send(mb, "OnDisable");
                if (!mb.gameObject.activeInHierarchy) Coroutines.StopAll(mb);
            }
            else if (!active)
            {
                Coroutines.StopAll(mb);
            }
        }

        internal static void FlushPendingActivation()
        {
            if (DeferDepth > 0) return;
            while (pendingActivation.Count > 0)
            {
                List<MonoBehaviour> list = pendingActivation;
                pendingActivation = new List<MonoBehaviour>();
                foreach (MonoBehaviour mb in list) UpdateState(mb);
            }
        }

        internal static void QueueDestroy(Object obj)
        {
            if (obj == null) return;
            if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj);
        }

        internal static void ProcessDestroyQueue()
        {
            while (destroyQueue.Count > 0)
            {
                List<Object> list = destroyQueue;
                destroyQueue = new List<Object>();
                foreach (Object o in list) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            GameObject go = obj as GameObject;
            if (go != null) { DestroyGameObject(go); return; }
            // Nothing here stops a Transform from being removed and marked destroyed like any
            // other component, while Unity refuses to destroy a Transform and logs an error
            // instead.
            Component c = obj as Component;
            if (c != null)
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null)
                {
                    if (mb.live) { mb.live = false; Messages.Send(mb, "OnDisable"); }
                    Coroutines.StopAll(mb);
                    if (mb.awoken) Messages.Send(mb, "OnDestroy");
                }
                if (c.gameObject != null) c.gameObject.components.Remove(c);
                c.destroyed = true;
                return;
            }
            obj.destroyed = true;
        }

        private static void DestroyGameObject(GameObject go)
        {
            List<GameObject> all = Hierarchy(go);
            foreach (GameObject g in all)
            {
                foreach (MonoBehaviour mb in Behaviours(g))
                {
                    if (mb.live) { mb.live = false; Messages.Send(mb, "OnDisable"); }
                    Coroutines.StopAll(mb);
                }
            }
            foreach (GameObject g in all)
            {
                foreach (MonoBehaviour mb in Behaviours(g))
                {
                    if (mb.awoken && !mb.destroyed) Messages.Send(mb, "OnDestroy");
                }
            }
            if (go.IsAlive) go.transform.Detach();
            foreach (GameObject g in all)
            {
                foreach (Component c in g.components) c.destroyed = true;
                g.destroyed = true;
                objects.Remove(g);
            }
        }

        // Unity 4 LoadLevel: everything not kept by DontDestroyOnLoad goes, then the level's builder runs.
        internal static void LoadPendingLevel()
        {
            string level = pendingLevel;
            pendingLevel = null;
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.IsAlive || go.transform.parentTransform != null || go.dontDestroyOnLoad) continue;
                DestroyGameObject(go);
            }
            Application.loadedLevelNameValue = level;
            Action builder;
            // An unregistered name has already destroyed the scene and set the level name by this
            // point, and it leaves an empty level with a warning; Unity logs an error and loads
            // nothing for a level missing from the build settings.
            if (levelBuilders.TryGetValue(level, out builder))
            {
                DeferDepth++;
                try
                {
                    builder();
                }
                catch (Exception e)
                {
                    Debug.LogExceptionInternal(e, null);
                }
                finally
                {
                    DeferDepth--;
                }
                FlushPendingActivation();
            }
            else
            {
                Debug.LogWarning("Level '" + level + "' has no registered builder: loaded an empty level.");
            }
        }
    }
}
