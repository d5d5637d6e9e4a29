// Stand-in only (no engine counterpart): runs frames, keeps the scene and assets, and is the host's handle on the engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<Component> s_components = new List<Component>();
        internal static readonly Dictionary<string, Func<GameObject>> s_prefabs = new Dictionary<string, Func<GameObject>>(StringComparer.OrdinalIgnoreCase);
        internal static readonly Dictionary<string, Object> s_loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        internal static int s_assetMode;
        internal static string s_pendingLevel;
        static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
        static readonly List<KeyValuePair<Object, double>> s_destroys = new List<KeyValuePair<Object, double>>();
        static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();

        public static bool QuitRequested { get; internal set; }
        public static string DeviceModel { get; set; } = "PC";
        public static int NavigationHidden { get; set; } = 1;
        public static List<string> ScreenText { get; } = new List<string>();
        public static string ResourcesFolder { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static void RegisterScene(string name, Action build) { s_scenes[name] = build; }
        public static void RegisterPrefab(string path, Func<GameObject> build) { s_prefabs[path] = build; }
        public static void SetKey(KeyCode key, bool down) { Input.SetKey(key, down); }
        public static void SetAxis(string name, float value) { Input.s_axes[name] = value; }
        public static void SetTouches(Touch[] touches) { Input.s_touches = touches ?? new Touch[0]; }
        public static void SetSecondaryTouches(Touch[] touches) { AndroidInput.s_secondary = touches; }
        internal static void AddScreenLine(string line) { ScreenText.Add(line); }

        // The clips sounding now on the active audio sources (played or one-shot).
        public static List<string> Sounds()
        {
            List<string> names = new List<string>();
            foreach (Component c in s_components)
                if (c is AudioSource a && a.m_live)
                {
                    if (a.isPlaying) names.Add(a.clip.name);
                    foreach (KeyValuePair<AudioClip, float> shot in a.m_shots) names.Add(shot.Key.name);
                }
            return names;
        }

        // The times the device vibrated since the last call.
        public static int TakeVibrations()
        {
            int n = Handheld.s_vibrations;
            Handheld.s_vibrations = 0;
            return n;
        }

        // A material's colours and texture offsets as set, each after a space, e.g. " _TintColor RGBA(1.000, 0.000, 0.000, 1.000)".
        public static string Looks(Material m)
        {
            string s = "";
            foreach (KeyValuePair<string, Color> c in m._colors) s += " " + c.Key + " " + c.Value;
            foreach (KeyValuePair<string, Vector2> o in m._offsets) s += " " + o.Key + " offset " + o.Value;
            return s;
        }

        public static void Reset()
        {
            foreach (GameObject go in s_objects.ToArray()) Kill(go, false);
            s_objects.Clear();
            s_components.Clear();
            s_destroys.Clear();
            s_scenes.Clear();
            s_prefabs.Clear();
            s_loaded.Clear();
            s_pendingLevel = null;
            s_assetMode = 0;
            Time.Reset();
            Input.Reset();
            QuitRequested = false;
            DeviceModel = "PC";
            NavigationHidden = 1;
            AndroidInput.s_secondary = null;
            Handheld.s_vibrations = 0;
            Random.seed = 0;
            ScreenText.Clear();
            Application.s_loadedLevelName = "";
            PlayerPrefs.Forget();
            Caching.CleanCache();
        }

        // One frame: Start for new scripts, physics, Update, coroutines, LateUpdate, OnGUI, deferred destroys, level load.
        public static void Step(float dt = 1f / 30f)
        {
            Time.Advance(dt);
            Input.NextFrame();
            for (bool again = true; again;)
            {
                again = false;
                foreach (Component c in s_components.ToArray())
                    if (c.m_live && !c.m_started && !c.m_destroyed)
                    {
                        c.m_started = again = true;
                        Send(c, "Start");
                    }
            }
            Physics.Simulate();
            Pass("Update");
            foreach (Component c in s_components.ToArray())
                if (c is MonoBehaviour mb && mb.m_routines.Count > 0) mb.RunCoroutines();
            Pass("LateUpdate");
            ScreenText.Clear();
            // OnGUI is sent once per frame here, while Unity calls it at least twice a frame, for
            // layout and repaint events.
            Pass("OnGUI");
            foreach (KeyValuePair<Object, double> d in s_destroys.ToArray())
                if (d.Value <= Time.s_time)
                {
                    s_destroys.Remove(d);
                    Kill(d.Key, true);
                }
            if (s_pendingLevel != null) LoadPending();
        }

        static void Pass(string message)
        {
            foreach (Component c in s_components.ToArray())
                if (c.m_live && c.m_started && !c.m_destroyed) Send(c, message);
        }

        internal static void RequestLevel(string name)
        {
            if (!s_scenes.ContainsKey(name))
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            s_pendingLevel = name;
        }

        static void LoadPending()
        {
            string name = s_pendingLevel;
            s_pendingLevel = null;
            foreach (GameObject go in s_objects.ToArray())
                if (!go.m_asset && !go.m_destroyed && !go.m_keep && go.transform.m_parent == null) Kill(go, true);
            Application.s_loadedLevelName = name;
            s_scenes[name]();
        }

        internal static GameObject BuildAsset(Func<GameObject> build)
        {
            s_assetMode++;
            try { return build(); }
            finally { s_assetMode--; }
        }

        internal static void RefreshTree(GameObject go)
        {
            if (go.m_asset || go.m_destroyed) return;
            foreach (Component c in go.m_components.ToArray()) c.Refresh();
            foreach (Transform t in go.transform.m_children.ToArray()) RefreshTree(t.gameObject);
        }

        static bool Protected(Object o)
        {
            GameObject go = o as GameObject ?? (o as Component)?.gameObject;
            if (go == null || !go.m_asset || s_assetMode > 0) return false;
            Debug.LogError("Destroying assets is not permitted to avoid data loss.");
            return true;
        }

        internal static void DeferDestroy(Object o, float t)
        {
            if (!Protected(o)) s_destroys.Add(new KeyValuePair<Object, double>(o, Time.s_time + t));
        }

        internal static void Kill(Object o, bool messages)
        {
            if (o.m_destroyed || (messages && Protected(o))) return;
            if (o is GameObject go)
            {
                List<GameObject> tree = new List<GameObject>();
                Gather(go, tree);
                if (messages) foreach (GameObject g in tree) foreach (Component c in g.m_components.ToArray()) Finish(c);
                if (go.transform.m_parent != null) go.transform.m_parent.m_children.Remove(go.transform);
                foreach (GameObject g in tree)
                {
                    g.m_destroyed = true;
                    foreach (Component c in g.m_components) Drop(c);
                }
                s_objects.RemoveAll(g => g.m_destroyed);
                s_components.RemoveAll(c => c.m_destroyed);
            }
            else if (o is Component c)
            {
                // A Transform is left as it is, without any message, where Unity logs an error
                // saying to destroy the GameObject instead.
                if (c is Transform) return;
                if (messages) Finish(c);
                Drop(c);
                c.m_gameObject.m_components.Remove(c);
                s_components.Remove(c);
            }
            else o.m_destroyed = true;
        }

        static void Gather(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (Transform t in go.transform.m_children) Gather(t.gameObject, tree);
        }

        static void Finish(Component c)
        {
            if (c.m_destroyed || c.m_gameObject.m_asset) return;
            if (c.m_live)
            {
                c.m_live = false;
                Send(c, "OnDisable");
            }
            if (c.m_awoken) Send(c, "OnDestroy");
        }

        static void Drop(Component c)
        {
            c.m_destroyed = true;
            if (c is MonoBehaviour mb) mb.Halt(null);
        }

        // The method a message of this name reaches: declared on the type or a base type, at any access level.
        internal static MethodInfo Method(Type type, string name)
        {
            if (s_methods.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1 && (found == null || m.GetParameters().Length == 0))
                        found = m;
            s_methods[(type, name)] = found;
            return found;
        }

        internal static void Send(Component c, string name)
        {
            MethodInfo m = Method(c.GetType(), name);
            if (m != null) Call(c, m, null);
        }

        // Calls a script method as the engine does: an exception is logged and the frame goes on.
        internal static object Call(object target, MethodInfo m, object arg)
        {
            try
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0) return m.Invoke(target, null);
                Type pt = ps[0].ParameterType;
                return m.Invoke(target, new[] { arg ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) });
            }
            catch (TargetInvocationException e) { Report(e.InnerException); }
            catch (ArgumentException e) { Report(e); }
            return null;
        }

        internal static void Report(Exception e)
        {
            string at = (e.StackTrace ?? "").Split('\n')[0].Trim();
            Debug.LogError(e.GetType().Name + ": " + e.Message + " " + at);
        }
    }
}
