// Stand-in for the Unity engine, written for this project: Resources.Load from Application.dataPath/Resources
// (text files, ScriptableObjects from .json, .png textures, .wav/.ogg clips, host-registered prefabs).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public sealed class Resources
    {
        internal static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        internal static void Reset()
        {
            prefabBuilders.Clear();
            loaded.Clear();
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        // Nothing found: null, as in Unity. The same path and type give the same object until UnloadAsset.
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            Type type = systemTypeInstance ?? typeof(Object);
            path = path.Replace('\\', '/').Trim('/');
            string key = path + "|" + type.FullName;
            Object cached;
            if (loaded.TryGetValue(key, out cached) && cached != null) return cached;

            Object result = null;
            try
            {
                result = LoadUncached(path, type);
            }
            catch (Exception e)
            {
                Debug.LogError("Resources.Load(\"" + path + "\"): " + e.Message);
                result = null;
            }
            if (result != null) loaded[key] = result;
            else loaded.Remove(key);
            return result;
        }

        private static Object LoadUncached(string path, Type type)
        {
            if (type.IsAssignableFrom(typeof(GameObject)))
            {
                Func<GameObject> builder;
                if (prefabBuilders.TryGetValue(path, out builder)) return BuildPrefab(path, builder);
                if (type == typeof(GameObject)) return null;
            }

            string dir = Path.Combine(Application.dataPath, "Resources", Path.GetDirectoryName(path) ?? "");
            string baseName = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            List<string> files = new List<string>();
            foreach (string f in Directory.GetFiles(dir))
            {
                if (string.Equals(Path.GetFileNameWithoutExtension(f), baseName, StringComparison.OrdinalIgnoreCase)
                    && !f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) files.Add(f);
            }
            files.Sort(StringComparer.Ordinal);
            if (files.Count == 0) return null;

            if (typeof(ScriptableObject).IsAssignableFrom(type) && type != typeof(ScriptableObject))
            {
                string json = Find(files, ".json");
                if (json == null) return null;
                ScriptableObject so = ScriptableObject.CreateInstance(type);
                Serialization.FromJson(File.ReadAllText(json), so);
                so.name = baseName;
                return so;
            }
            if (type == typeof(Texture2D) || type == typeof(Texture) || type == typeof(Object))
            {
                string png = Find(files, ".png");
                if (png != null) return Named(Texture2D.LoadFromFile(png), baseName);
                if (type != typeof(Object)) return null;
            }
            if (type == typeof(AudioClip) || type == typeof(Object))
            {
                // Only .wav and .ogg files become clips here, while Unity also imports .mp3 as an
                // AudioClip; an .mp3 is skipped for TextAsset below too, so it loads as nothing.
                string clip = Find(files, ".wav") ?? Find(files, ".ogg");
                if (clip != null) return Named(AudioClip.LoadFromFile(clip), baseName);
                if (type != typeof(Object)) return null;
            }
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                // Any other extension becomes a TextAsset here, while Unity makes TextAssets only
                // from its text extensions, such as .txt, .json, .bytes or .xml.
                foreach (string f in files)
                {
                    string ext = Path.GetExtension(f).ToLowerInvariant();
                    if (ext == ".png" || ext == ".jpg" || ext == ".wav" || ext == ".ogg" || ext == ".mp3") continue;
                    return new TextAsset(File.ReadAllBytes(f), baseName);
                }
            }
            return null;
        }

        private static string Find(List<string> files, string extension)
        {
            foreach (string f in files)
            {
                if (string.Equals(Path.GetExtension(f), extension, StringComparison.OrdinalIgnoreCase)) return f;
            }
            return null;
        }

        private static Object Named(Object o, string name)
        {
            if (o != null && string.IsNullOrEmpty(o.name)) o.name = name;
            return o;
        }

        // The prefab asset: built once with the host's builder, outside the scene (no messages, not found by
        // FindObjectOfType, kept over LoadLevel); Instantiate makes live copies.
        private static GameObject BuildPrefab(string path, Func<GameObject> builder)
        {
            Scene.AssetDepth++;
            GameObject go;
            try
            {
                go = builder();
            }
            finally
            {
                Scene.AssetDepth--;
            }
            return go;
        }

        /// <summary>
        /// This only forgets the cache entries that hold this object, so the next Load of the path
        /// reads or builds a new one; nothing is freed here, unlike Unity, which unloads the asset.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload)
        {
            List<string> keys = new List<string>();
            foreach (KeyValuePair<string, Object> kv in loaded)
            {
                if (ReferenceEquals(kv.Value, assetToUnload)) keys.Add(kv.Key);
            }
            foreach (string k in keys) loaded.Remove(k);
        }
    }
}
