// Stand-in for UnityEngine's Component (the engine is not available here): the part of a GameObject that scripts derive from.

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

        public T GetComponent<T>() where T : Component { return m_gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() where T : Component { return m_gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() where T : Component { return m_gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }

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
            if (!m_gameObject.activeInHierarchy && this is MonoBehaviour mb && mb.m_routines.Count > 0) mb.Halt(null);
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
