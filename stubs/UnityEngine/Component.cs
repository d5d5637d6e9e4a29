// Stand-in for UnityEngine's Component (the engine is not available here): the part of a GameObject that scripts derive from.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_gameObject;
        internal bool m_awoken, m_live, m_started;

        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject.transform; } }
        public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }
        public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }

        public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
        public T GetComponent<T>() where T : Component { return m_gameObject.GetComponent<T>(); }
        public Component[] GetComponents(Type type) { return m_gameObject.GetComponents(type); }
        public T[] GetComponents<T>() where T : Component { return m_gameObject.GetComponents<T>(); }
        public Component GetComponentInChildren(Type type) { return m_gameObject.GetComponentInChildren(type); }
        public T GetComponentInChildren<T>() where T : Component { return m_gameObject.GetComponentInChildren<T>(); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return m_gameObject.GetComponentsInChildren(type, includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }

        public void SendMessage(string methodName, SendMessageOptions options) { m_gameObject.SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            m_gameObject.SendMessage(methodName, value, options);
        }
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            m_gameObject.BroadcastMessage(methodName, value, options);
        }
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            m_gameObject.SendMessageUpwards(methodName, value, options);
        }

        internal virtual bool IsEnabled { get { return true; } }

        // Called on a copy made by Instantiate, after its fields are copied, so a stand-in can rebuild runtime state.
        internal virtual void OnCloned() { }

        // Brings the component's Awake/OnEnable/OnDisable state in line with its object's activity and its enabled flag.
        internal void Refresh()
        {
            if (m_destroyed || m_gameObject.m_asset) return;
            bool active = m_gameObject.activeInHierarchy;
            if (active && !m_awoken)
            {
                m_awoken = true;
                Engine.Send(this, "Awake");
                if (m_destroyed) return;
                active = m_gameObject.activeInHierarchy;
            }
            bool want = active && IsEnabled;
            if (want != m_live)
            {
                m_live = want;
                Engine.Send(this, want ? "OnEnable" : "OnDisable");
            }
            if (!m_gameObject.activeInHierarchy && this is MonoBehaviour mb && mb.m_routines.Count > 0) mb.Halt(null, false);
        }
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;
        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                Refresh();
            }
        }
        internal override bool IsEnabled { get { return m_enabled; } }
    }
}
