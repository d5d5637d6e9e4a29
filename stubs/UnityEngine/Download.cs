// Stand-in for UnityEngine's WWW, AssetBundle and Caching (the engine is not available here): a download reads a plain path or file:// address on this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class WWW
    {
        public bool isDone { get; private set; }
        public float progress { get; private set; }
        public string error { get; private set; }
        public AssetBundle assetBundle { get; private set; }

        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            // The download is finished on return, with no frames waited, where Unity's download
            // runs over frames.
            WWW www = new WWW { isDone = true, progress = 1f };
            string path = url.StartsWith("file://") ? url.Substring(7) : url;
            if (File.Exists(path))
            {
                www.assetBundle = new AssetBundle(path);
                Caching.s_cache[url] = new KeyValuePair<int, long>(version, new FileInfo(path).Length);
            }
            else www.error = "Couldn't open file " + path;
            return www;
        }
    }

    // A bundle's assets: the host's registered prefabs looked up by name.
    public class AssetBundle : Object
    {
        internal AssetBundle(string path)
        {
            name = Path.GetFileNameWithoutExtension(path);
        }

        public Object Load(string name, Type type)
        {
            foreach (string key in Engine.s_prefabs.Keys.ToArray())
                if (key == name || key.EndsWith("/" + name))
                {
                    Object o = Resources.Load(key, type);
                    if (o) return o;
                }
            return null;
        }

        public AssetBundleRequest LoadAsync(string name, Type type)
        {
            return new AssetBundleRequest { asset = Load(name, type), isDone = true };
        }

        public Object[] LoadAll(Type type)
        {
            // The result is always empty here, unlike Unity, which returns the bundle's assets of
            // that type.
            return new Object[0];
        }

        /// <summary>
        /// The argument is ignored: objects already loaded from the bundle stay, where Unity
        /// destroys them when it is true.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { m_destroyed = true; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Caching
    {
        internal static readonly Dictionary<string, KeyValuePair<int, long>> s_cache = new Dictionary<string, KeyValuePair<int, long>>();

        public static long maximumAvailableDiskSpace { get; set; } = 4L << 30;
        public static long spaceOccupied { get { return s_cache.Values.Sum(e => e.Value); } }
        public static long spaceFree { get { return maximumAvailableDiskSpace - spaceOccupied; } }

        public static bool IsVersionCached(string url, int version)
        {
            return s_cache.TryGetValue(url, out KeyValuePair<int, long> e) && e.Key == version;
        }

        public static bool CleanCache()
        {
            s_cache.Clear();
            return true;
        }
    }
}
