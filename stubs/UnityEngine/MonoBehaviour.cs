// Stand-in for UnityEngine's MonoBehaviour and coroutines (the engine is not available here): scripts, StartCoroutine, Invoke, yield instructions.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator m_routine;
        internal string m_name, m_invoke;
        internal object m_wait;
        internal double m_until;
        internal int m_frame;
        internal bool m_done;

        internal bool Ready()
        {
            if (m_invoke != null || m_wait is WaitForSeconds) return Time.s_time >= m_until;
            if (m_wait is Coroutine c) return c.m_done;
            if (m_wait is AsyncOperation a) return a.isDone;
            return true;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> m_routines = new List<Coroutine>();
        public bool useGUILayout = true;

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

        // Resumes this script's coroutines and due Invokes once per frame.
        internal void RunCoroutines()
        {
            foreach (Coroutine co in m_routines.ToArray())
            {
                if (co.m_done || co.m_frame == Time.frameCount || !co.Ready() || m_destroyed || !gameObject.activeInHierarchy) continue;
                if (co.m_invoke != null)
                {
                    co.m_done = true;
                    MethodInfo m = Engine.Method(GetType(), co.m_invoke);
                    if (m != null) Engine.Call(this, m, null);
                }
                else Advance(co);
            }
            m_routines.RemoveAll(co => co.m_done);
        }

        internal void Halt(string name, bool invokes)
        {
            foreach (Coroutine co in m_routines)
                if ((co.m_invoke != null) == invokes && (name == null || (invokes ? co.m_invoke : co.m_name) == name)) co.m_done = true;
            m_routines.RemoveAll(co => co.m_done);
        }

        public void StopCoroutine(string methodName) { Halt(methodName, false); }
        public void StopAllCoroutines() { Halt(null, false); }

        public void Invoke(string methodName, float time)
        {
            m_routines.Add(new Coroutine { m_invoke = methodName, m_until = Time.s_time + time, m_frame = -1 });
        }
        public void CancelInvoke() { Halt(null, true); }
        public void CancelInvoke(string methodName) { Halt(methodName, true); }
        public bool IsInvoking(string methodName) { return m_routines.Exists(co => !co.m_done && co.m_invoke == methodName); }
    }
}
