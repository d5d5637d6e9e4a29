// Stand-in for UnityEngine's MonoBehaviour and coroutines (the engine is not available here): scripts, StartCoroutine, yield instructions.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class WaitForSeconds
    {
        internal readonly float m_seconds;
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
    }

    public sealed class Coroutine
    {
        internal IEnumerator m_routine;
        internal string m_name;
        internal object m_wait;
        internal double m_until;
        internal int m_frame;
        internal bool m_done;

        internal bool Ready()
        {
            if (m_wait is WaitForSeconds) return Time.s_time >= m_until;
            if (m_wait is Coroutine c) return c.m_done;
            if (m_wait is AsyncOperation a) return a.isDone;
            return true;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> m_routines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine) { return Begin(routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Engine.Method(GetType(), methodName);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return Begin((IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }), methodName);
        }

        Coroutine Begin(IEnumerator routine, string name)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + gameObject.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { m_routine = routine, m_name = name };
            m_routines.Add(co);
            Advance(co);
            return co;
        }

        void Advance(Coroutine co)
        {
            co.m_frame = Time.frameCount;
            try
            {
                if (!co.m_routine.MoveNext()) { co.m_done = true; return; }
            }
            catch (System.Exception e)
            {
                co.m_done = true;
                Engine.Report(e);
                return;
            }
            co.m_wait = co.m_routine.Current;
            if (co.m_wait is WaitForSeconds w) co.m_until = Time.s_time + w.m_seconds;
        }

        // Resumes this script's coroutines once per frame.
        internal void RunCoroutines()
        {
            foreach (Coroutine co in m_routines.ToArray())
            {
                // On an inactive object the coroutines only pause here and resume once it is
                // active again, unlike Unity, which stops them when the object is deactivated.
                if (co.m_done || co.m_frame == Time.frameCount || !co.Ready() || m_destroyed || !gameObject.activeInHierarchy) continue;
                Advance(co);
            }
            m_routines.RemoveAll(co => co.m_done);
        }

        internal void Halt(string name)
        {
            foreach (Coroutine co in m_routines)
                if (name == null || co.m_name == name) co.m_done = true;
            m_routines.RemoveAll(co => co.m_done);
        }

        public void StopCoroutine(string methodName) { Halt(methodName); }
        public void StopAllCoroutines() { Halt(null); }
    }
}
