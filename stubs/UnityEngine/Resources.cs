// Stand-in for UnityEngine's Resources and TextAsset (the engine is not available here): text files under Engine.ResourcesFolder, else the host's registered prefabs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; private set; }

        internal static TextAsset FromFile(string file)
        {
            return new TextAsset { name = Path.GetFileNameWithoutExtension(file), text = File.ReadAllText(file) };
        }
    }

    public static class Resources
    {
        // Loaded once per path and kept, as the engine keeps a loaded asset.
        public static Object Load(string path)
        {
            if (Engine.s_loaded.TryGetValue(path, out Object o) && o) return o;
            // A file of any extension with this name loads as a TextAsset here, unlike Unity,
            // which gives each kind of file its own asset type, such as a texture for an image.
            o = ReadText(path);
            if (o == null && Engine.s_prefabs.TryGetValue(path, out Func<GameObject> build)) o = Engine.BuildAsset(build);
            if (o != null) Engine.s_loaded[path] = o;
            return o;
        }

        public static Object Load(string path, Type type) { return OfType(Load(path), type); }

        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }

        public static Object[] LoadAll(string path, Type type)
        {
            List<string> paths = new List<string>();
            string dir = Path.Combine(Engine.ResourcesFolder, path);
            if (Directory.Exists(dir))
                foreach (string f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                    if (!f.EndsWith(".meta")) paths.Add(Path.ChangeExtension(Path.GetRelativePath(Engine.ResourcesFolder, f), null).Replace('\\', '/'));
            string prefix = path.Trim('/') + "/";
            paths.AddRange(Engine.s_prefabs.Keys.Where(k => prefix == "/" || k.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)));
            return paths.Distinct().Select(p => OfType(Load(p), type)).Where(o => o != null).ToArray();
        }

        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in Engine.s_objects)
            {
                if (type.IsInstanceOfType(go)) found.Add(go);
                found.AddRange(go.m_components.Where(type.IsInstanceOfType));
            }
            found.AddRange(Engine.s_loaded.Values.Where(o => !(o is GameObject) && o && type.IsInstanceOfType(o)).Distinct());
            return found.ToArray();
        }

        /// <summary>
        /// Nothing is unloaded here and the operation is already done, unlike Unity, which frees
        /// unused assets over the following frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }

        static Object OfType(Object o, Type type)
        {
            if (o is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            return type.IsInstanceOfType(o) ? o : null;
        }

        static TextAsset ReadText(string path)
        {
            string full = Path.Combine(Engine.ResourcesFolder, path), dir = Path.GetDirectoryName(full), file = Path.GetFileName(full);
            if (file.Length == 0 || !Directory.Exists(dir)) return null;
            string[] files = Directory.GetFiles(dir, file + ".*");
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string f in files)
                if (!f.EndsWith(".meta") && Path.GetFileNameWithoutExtension(f) == file) return TextAsset.FromFile(f);
            return null;
        }
    }
}
