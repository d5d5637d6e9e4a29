// Stand-in for the EZ GUI library's panels (UIPanelBase, UIPanel) and UIPanelManager: BringIn/Dismiss run a short transition on unscaled time, then call the temporary transition delegates once.
using System.Collections.Generic;
using UnityEngine;

public class UIPanelBase : MonoBehaviour
{
    public const float transitionTime = 0.3f;
    public int index;
    private EZTransitionCompleteDelegate _tempDelegates;
    private EZTransition _running;
    private bool _bringingIn;
    private bool _shown;
    private float _endTime;

    internal bool IsTransitioning
    {
        get { return _running != null; }
    }

    // Brought in and not dismissed since.
    internal bool Shown
    {
        get { return _shown; }
    }

    internal bool IsDismissing
    {
        get { return _running != null && !_bringingIn; }
    }

    public void AddTempTransitionDelegate(EZTransitionCompleteDelegate del)
    {
        _tempDelegates += del;
    }

    public void BringIn()
    {
        Run(true, true, false);
    }

    public void Dismiss()
    {
        Run(false, true, false);
    }

    // A bring-in activates the panel with its content (panels inside it keep their own state); a panel that
    // cannot run frames (not active in the hierarchy) ends at once.
    internal void Run(bool bringIn, bool forward, bool immediate)
    {
        _running = new EZTransition((bringIn ? "Bring In " : "Dismiss ") + (forward ? "Forward" : "Back"));
        _bringingIn = bringIn;
        _shown = bringIn;
        _endTime = Time.realtimeSinceStartup + transitionTime;
        if (bringIn)
        {
            ActivateContent(transform);
            gameObject.SetActive(true);
        }
        if (immediate || !gameObject.activeInHierarchy)
        {
            End();
        }
    }

    private static void ActivateContent(Transform t)
    {
        for (int i = 0; i < t.childCount; i++)
        {
            Transform c = t.GetChild(i);
            if (c.GetComponent<UIPanelBase>() == null)
            {
                c.gameObject.SetActive(true);
                ActivateContent(c);
            }
        }
    }

    private void End()
    {
        EZTransition t = _running;
        _running = null;
        if (!_bringingIn)
        {
            gameObject.SetActive(false);
        }
        EZTransitionCompleteDelegate d = _tempDelegates;
        _tempDelegates = null;
        if (d != null)
        {
            d(this, t);
        }
    }

    protected void Update()
    {
        if (_running != null && Time.realtimeSinceStartup >= _endTime)
        {
            End();
        }
    }

    // A transition stops when its panel is switched off; the delegates wait for the next one.
    protected void OnDisable()
    {
        _running = null;
    }
}

public class UIPanel : UIPanelBase
{
}

public class UIPanelManager : MonoBehaviour
{
    public UIPanelBase initialPanel;
    private List<UIPanelBase> _panels;
    private UIPanelBase _current;

    public UIPanelBase CurrentPanel
    {
        get { return _current; }
    }

    public int TransitioningPanelCount
    {
        get
        {
            int n = 0;
            foreach (UIPanelBase p in Panels())
            {
                if (p != null && p.IsTransitioning)
                {
                    n++;
                }
            }
            return n;
        }
    }

    public void AddChild(GameObject go)
    {
        UIPanelBase p = go.GetComponent<UIPanelBase>();
        if (p != null && !Panels().Contains(p))
        {
            _panels.Add(p);
        }
    }

    public void RemoveChild(GameObject go)
    {
        UIPanelBase p = go.GetComponent<UIPanelBase>();
        Panels().Remove(p);
        if (_current == p)
        {
            _current = null;
        }
    }

    public void BringIn(int index)
    {
        Show(index, false);
    }

    public void BringInImmediate(int index)
    {
        Show(index, true);
    }

    public void DismissImmediate()
    {
        if (_current != null)
        {
            _current.Run(false, true, true);
        }
        _current = null;
    }

    // Going to a lower index runs the "Back" transitions, otherwise "Forward".
    private void Show(int index, bool immediate)
    {
        UIPanelBase p = Panels().Find(x => x != null && x.index == index);
        if (p == null)
        {
            Debug.LogWarning(name + ": no panel with index " + index);
            return;
        }
        if (!immediate && p == _current && p.gameObject.activeSelf && !p.IsDismissing)
        {
            return;
        }
        bool forward = _current == null || index >= _current.index;
        if (_current != null && _current != p)
        {
            _current.Run(false, forward, immediate);
        }
        _current = p;
        p.Run(true, forward, immediate);
    }

    // The manager's panels: the nearest panels below it (not those inside another panel), plus AddChild's.
    private List<UIPanelBase> Panels()
    {
        if (_panels == null)
        {
            _panels = new List<UIPanelBase>();
            foreach (UIPanelBase p in GetComponentsInChildren<UIPanelBase>(true))
            {
                Transform t = p.transform.parent;
                while (t != null && t != transform && t.GetComponent<UIPanelBase>() == null)
                {
                    t = t.parent;
                }
                if (t == transform)
                {
                    _panels.Add(p);
                }
            }
        }
        return _panels;
    }

    protected void Awake()
    {
        Panels();
    }
}
