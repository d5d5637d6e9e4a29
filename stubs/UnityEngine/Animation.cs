// Stand-in for UnityEngine's legacy Animation (the engine is not available here): named clip states that advance with speed each frame, cross-fade weights, queued clones and AnimationEvents sent by SendMessage.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// This stub has only these wrap modes and treats a Default state as playing once, while Unity
    /// also has PingPong and ClampForever and lets a Default state follow the Animation's own
    /// wrapMode.
    /// </summary>
    public enum WrapMode { Default = 0, Once = 1, Loop = 2 }
    /// <summary>
    /// Unity also has PlayMode.StopAll and QueueMode.CompleteOthers, which this stub lacks.
    /// </summary>
    public enum PlayMode { StopSameLayer = 0 }
    public enum QueueMode { PlayNow = 2 }

    public class AnimationEvent
    {
        public string functionName;
        public float time;
        public int intParameter;
        public float floatParameter;
        public string stringParameter;
        public Object objectReferenceParameter;
    }

    public class AnimationClip : Object
    {
        public float length;
        public WrapMode wrapMode;
        AnimationEvent[] _events = new AnimationEvent[0];

        public AnimationEvent[] events
        {
            // The getter hands out the stored array, so changing its entries changes the clip,
            // unlike Unity, which returns a copy that must be assigned back.
            get { return _events; }
            set { _events = (AnimationEvent[])value.Clone(); Array.Sort(_events, (a, b) => a.time.CompareTo(b.time)); }
        }
    }

    public class AnimationState
    {
        public string name;
        public AnimationClip clip;
        public float speed = 1f;
        public float weight;
        public int layer;
        public bool enabled;
        public WrapMode wrapMode;
        internal string cloneOf;
        internal float fadeTarget, fadeRate;
        internal bool stopAtZero;
        internal int version;
        float _time;

        internal AnimationState(AnimationClip clip, string name)
        {
            this.clip = clip;
            this.name = name;
            wrapMode = clip.wrapMode;
        }

        public float time { get { return _time; } set { _time = value; version++; } }
        public float length { get { return clip.length; } }

        internal void FadeTo(float target, float fadeLength, bool stop)
        {
            fadeTarget = target;
            stopAtZero = stop;
            fadeRate = fadeLength > 0 ? Math.Abs(target - weight) / fadeLength : 0f;
            if (fadeLength <= 0) weight = target;
        }
    }

    public class Animation : Behaviour, IEnumerable
    {
        AnimationClip _clip;
        List<AnimationState> _states = new List<AnimationState>();

        public AnimationClip clip
        {
            get { return _clip; }
            set { _clip = value; if (value != null && this[value.name] == null) AddClip(value, value.name); }
        }

        public AnimationState this[string name]
        {
            get
            {
                foreach (AnimationState s in _states) if (s.name == name) return s;
                return null;
            }
        }

        public bool isPlaying
        {
            get
            {
                foreach (AnimationState s in _states) if (s.enabled) return true;
                return false;
            }
        }

        public IEnumerator GetEnumerator() { return _states.ToArray().GetEnumerator(); }

        public bool IsPlaying(string name)
        {
            foreach (AnimationState s in _states) if (s.enabled && (s.name == name || s.cloneOf == name)) return true;
            return false;
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) return;
            RemoveClip(newName);
            _states.Add(new AnimationState(clip, newName));
        }

        public void RemoveClip(string name)
        {
            _states.RemoveAll(s => s.name == name);
        }

        public AnimationClip GetClip(string name)
        {
            AnimationState s = this[name];
            return s != null ? s.clip : null;
        }

        public bool Play()
        {
            return _clip != null && Play(_clip.name);
        }

        public bool Play(string animation)
        {
            AnimationState s = this[animation];
            if (s == null) return false;
            Begin(s, 0f);
            return true;
        }

        public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer)
        {
            AnimationState s = this[animation];
            if (s != null) Begin(s, fadeLength);
        }

        // A queued play runs a copy of the state, so the same clip can start again while it is playing.
        public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue)
        {
            AnimationState s = this[animation];
            if (s == null) return null;
            AnimationState c = new AnimationState(s.clip, animation + " - Queued Clone");
            c.cloneOf = animation;
            c.layer = s.layer;
            _states.Add(c);
            Begin(c, fadeLength);
            return c;
        }

        public void Stop()
        {
            foreach (AnimationState s in _states.ToArray()) Halt(s);
        }

        void Begin(AnimationState s, float fade)
        {
            foreach (AnimationState o in _states.ToArray())
            {
                if (o == s || !o.enabled || o.layer != s.layer) continue;
                if (fade > 0) o.FadeTo(0f, fade, true);
                else Halt(o);
            }
            s.enabled = true;
            s.FadeTo(1f, fade, false);
        }

        // Stopping rewinds; a finished queued copy is dropped.
        void Halt(AnimationState s)
        {
            s.enabled = false;
            s.time = 0f;
            s.weight = 0f;
            s.stopAtZero = false;
            if (s.cloneOf != null) _states.Remove(s);
        }

        void Update()
        {
            float dt = Time.deltaTime;
            foreach (AnimationState s in _states.ToArray())
            {
                if (!s.enabled) continue;
                Advance(s, dt);
                if (!s.enabled) continue;
                float step = s.fadeRate * dt;
                if (s.weight != s.fadeTarget) s.weight = Math.Abs(s.fadeTarget - s.weight) <= step ? s.fadeTarget : s.weight + Math.Sign(s.fadeTarget - s.weight) * step;
                if (s.stopAtZero && s.weight <= 0f) Halt(s);
            }
        }

        void Advance(AnimationState s, float dt)
        {
            float len = s.length, from = s.time, to = from + dt * s.speed;
            bool back = s.speed < 0;
            bool loop = len > 0 && s.wrapMode == WrapMode.Loop;
            bool end = !loop && (back ? to <= 0 : to >= len);
            if (end) to = back ? 0f : len;
            s.time = to;
            int v = s.version;
            float a = Math.Min(from, to), b = Math.Max(from, to);
            if (!loop) Fire(s, v, a, b, back);
            else
            {
                int ka = (int)Math.Floor(a / len), kb = (int)Math.Floor(b / len);
                for (int i = 0; i <= kb - ka && s.version == v; i++)
                {
                    int k = back ? kb - i : ka + i;
                    Fire(s, v, k == ka ? a - k * len : 0f, k == kb ? b - k * len : len, back);
                }
            }
            if (end && s.version == v) Halt(s);
        }

        // Fires the events passed between local times lo and hi, in playing order; an event at the
        // clip's end (or at 0 when playing backwards) fires when that end is reached.
        void Fire(AnimationState s, int v, float lo, float hi, bool back)
        {
            AnimationEvent[] ev = s.clip.events;
            float len = s.length;
            for (int i = 0; i < ev.Length && s.version == v; i++)
            {
                AnimationEvent e = ev[back ? ev.Length - 1 - i : i];
                float t = e.time;
                bool hit = back ? (t > lo && t <= hi) || (t == 0f && lo <= 0f && hi > 0f)
                                : (t >= lo && t < hi) || (t == len && hi >= len && lo < len);
                // An event that no component receives is skipped silently here, whereas Unity logs
                // an error for an AnimationEvent with no receiver.
                if (hit) gameObject.SendMessage(e.functionName, EventArgument(e), SendMessageOptions.DontRequireReceiver);
            }
        }

        // The parameter is picked by the parameter type of the first receiver that takes one (the
        // method SendMessage will call): the event itself, int, float, string or an Object.
        object EventArgument(AnimationEvent e)
        {
            foreach (Component c in GetComponents<Component>())
            {
                MethodInfo m = Engine.Method(c.GetType(), e.functionName);
                if (m == null || m.GetParameters().Length == 0) continue;
                Type p = m.GetParameters()[0].ParameterType;
                if (p == typeof(AnimationEvent)) return e;
                if (p == typeof(int)) return e.intParameter;
                if (p == typeof(float)) return e.floatParameter;
                if (p == typeof(string)) return e.stringParameter;
                if (typeof(Object).IsAssignableFrom(p)) return e.objectReferenceParameter;
            }
            return null;
        }

        // A copy gets fresh, stopped states for the same clips.
        internal override void OnCloned()
        {
            List<AnimationState> old = _states;
            _states = new List<AnimationState>();
            foreach (AnimationState s in old) if (s.cloneOf == null) _states.Add(new AnimationState(s.clip, s.name));
        }
    }
}
