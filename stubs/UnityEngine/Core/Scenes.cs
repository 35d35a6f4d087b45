// Stand-ins for UnityEngine.SceneManagement (scenes built by host-registered builders), Resources and TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Scene(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }
        public string name { get; }
        public int buildIndex { get; }
    }

    public static class SceneManager
    {
        internal static readonly List<string> names = new List<string>();
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static Scene active = new Scene("", -1);
        internal static string pendingName;
        internal static AsyncOperation pendingOp;

        public static Scene GetActiveScene() => active;
        public static void LoadScene(string sceneName) => Request(sceneName);
        public static void LoadScene(int sceneBuildIndex) => Request(Named(sceneBuildIndex));
        public static AsyncOperation LoadSceneAsync(string sceneName) => Request(sceneName);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => Request(Named(sceneBuildIndex));

        static string Named(int index)
        {
            if (index >= 0 && index < names.Count) return names[index];
            Debug.LogError("Cannot load scene: Invalid scene index (" + index + ").");
            return null;
        }

        static AsyncOperation Request(string sceneName)
        {
            if (sceneName == null) return null;
            if (!builders.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            pendingName = sceneName;
            return pendingOp = new AsyncOperation();
        }

        internal static void Register(string name, Action build)
        {
            if (!builders.ContainsKey(name)) names.Add(name);
            builders[name] = build;
        }

        internal static void Clear()
        {
            names.Clear(); builders.Clear();
            active = new Scene("", -1);
            pendingName = null; pendingOp = null;
        }
    }
}

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance;
            GameObject prefab = Engine.Prefab(path);
            if (prefab != null && type.IsAssignableFrom(typeof(GameObject))) return prefab;
            if (prefab != null && typeof(Component).IsAssignableFrom(type)) return prefab.GetComponent(type);
            string key = type.FullName + ":" + path;
            if (cache.TryGetValue(key, out Object hit)) return hit;
            Object made = type.IsAssignableFrom(typeof(TextAsset)) ? LoadText(path) : null;
            // A type that is not a TextAsset, GameObject or Component, is not abstract and has a
            // parameterless constructor is made fresh here, named after the path's last part and
            // cached. Unity would instead return null when no asset exists at that path.
            if (made == null && !type.IsAssignableFrom(typeof(TextAsset)) && type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type) && !type.IsAbstract
                && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                made = (Object)Activator.CreateInstance(type, true);
                made.name = Path.GetFileName(path);
            }
            if (made != null) cache[key] = made;
            return made;
        }

        static TextAsset LoadText(string path)
        {
            string full = Path.Combine(Engine.ResourcesFolder, path);
            string dir = Path.GetDirectoryName(full), file = Path.GetFileName(full);
            if (!Directory.Exists(dir)) return null;
            string[] hits = Directory.GetFiles(dir, file + ".*");
            Array.Sort(hits, StringComparer.Ordinal);
            foreach (string h in hits)
                if (Path.GetFileNameWithoutExtension(h) == file && !h.EndsWith(".meta"))
                    return new TextAsset(File.ReadAllBytes(h)) { name = file };
            return null;
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text => Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
        public byte[] bytes => data;
        public override string ToString() => text;
    }
}
