// Stand-in for the EZ GUI library's UIManager: takes the host's pointer input (tap, drag, slide on a control named by its object) and writes the text screen of the shown panels.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class UIManager : MonoBehaviour
{
    private static UIManager _instance;
    private static GameObject _dragObject;
    private static UIControl _dragControl;
    private static Vector2 _touchStart;
    private static bool _touchEnded;
    private static Vector3 _dragStart;
    private static Vector3 _dragMove;
    private static Vector3 _dragLast;
    private static float _dragSeconds;
    private static float _dragStartTime;
    private static bool _dragPressed;

    public static UIManager instance
    {
        get { return _instance; }
    }

    // The host's finger is on a control only while it drags one.
    public bool DidPointerHitUI(int id)
    {
        // The id is ignored in this stub, and the answer is whether a host drag holds a control,
        // unlike EZ GUI, which tests whether that pointer hit a UI object.
        return _dragControl != null;
    }

    // PRESS then TAP to an active, enabled control on screen with that object name; the device position is its world position.
    public static bool HostTap(string controlName)
    {
        UIControl c = FindControl(controlName);
        if (c == null)
        {
            return false;
        }
        c.Send(POINTER_INFO.INPUT_EVENT.PRESS, c.transform.position, Vector3.zero);
        c.Send(POINTER_INFO.INPUT_EVENT.TAP, c.transform.position, Vector3.zero);
        return true;
    }

    // A drag is a finger on the screen (Input.touches) from the named object's screen position, moving (dx, dy) pixels
    // over the seconds of unscaled time; on a control, Update also sends PRESS, DRAG each frame, then RELEASE.
    public static bool HostDrag(string objectName, float dx, float dy, float seconds)
    {
        UIControl c = FindControl(objectName);
        GameObject go = c != null ? c.gameObject : GameObject.Find(objectName);
        if (go == null)
        {
            return false;
        }
        Camera cam = _instance != null ? _instance.GetComponentInChildren<Camera>() : null;
        _touchStart = cam != null ? cam.WorldToScreenPoint(go.transform.position) : go.transform.position;
        _dragObject = go;
        _dragControl = c;
        _dragStart = _dragLast = go.transform.position;
        _dragMove = new Vector3(dx, dy, 0f);
        _dragSeconds = seconds;
        _dragPressed = false;
        return true;
    }

    public static bool HostSlide(string controlName, float value)
    {
        UISlider s = FindControl(controlName) as UISlider;
        if (s == null)
        {
            return false;
        }
        s.Value = Mathf.Clamp01(value);
        s.Changed();
        return true;
    }

    private static UIControl FindControl(string controlName)
    {
        foreach (Object o in FindObjectsOfType(typeof(UIControl)))
        {
            UIControl c = (UIControl)o;
            if (c.name == controlName && c.gameObject.activeInHierarchy && c.controlIsEnabled && Reachable(c.transform))
            {
                return c;
            }
        }
        return null;
    }

    protected void Awake()
    {
        _instance = this;
    }

    protected void Update()
    {
        if (_touchEnded)
        {
            _touchEnded = false;
            Engine.SetTouches(null);
        }
        UIControl c = _dragControl;
        if (_dragObject == null)
        {
            return;
        }
        if (!_dragPressed)
        {
            _dragPressed = true;
            _dragStartTime = Time.realtimeSinceStartup;
            Finger(TouchPhase.Began, _touchStart);
            if (c != null)
            {
                c.Send(POINTER_INFO.INPUT_EVENT.PRESS, _dragStart, Vector3.zero);
            }
            return;
        }
        float f = _dragSeconds <= 0f ? 1f : Mathf.Clamp01((Time.realtimeSinceStartup - _dragStartTime) / _dragSeconds);
        Vector3 pos = _dragStart + _dragMove * f;
        Finger(f >= 1f ? TouchPhase.Ended : TouchPhase.Moved, _touchStart + (Vector2)(_dragMove * f));
        if (c != null)
        {
            c.Send(POINTER_INFO.INPUT_EVENT.DRAG, pos, pos - _dragLast);
        }
        _dragLast = pos;
        if (f >= 1f)
        {
            _dragObject = null;
            _dragControl = null;
            _touchEnded = true;
            if (c != null)
            {
                c.Send(POINTER_INFO.INPUT_EVENT.RELEASE, pos, Vector3.zero);
            }
        }
    }

    private static void Finger(TouchPhase phase, Vector2 position)
    {
        Touch t = new Touch();
        t.phase = phase;
        t.position = position;
        Engine.SetTouches(new Touch[] { t });
    }

    // Every panel on screen by name, and under it (indented) its shown texts, buttons, bars, sliders, toggles, lists and list items.
    public static List<string> ScreenText()
    {
        List<string> lines = new List<string>();
        foreach (Object o in FindObjectsOfType(typeof(UIPanelBase)))
        {
            UIPanelBase p = (UIPanelBase)o;
            if (p.gameObject.activeInHierarchy && OwnerPanel(p.transform.parent) == null)
            {
                WritePanel(p, "", lines);
            }
        }
        return lines;
    }

    private static void WritePanel(UIPanelBase panel, string indent, List<string> lines)
    {
        lines.Add(indent + panel.name);
        indent += "  ";
        foreach (MonoBehaviour m in panel.GetComponentsInChildren<MonoBehaviour>())
        {
            UIPanelBase sub = m as UIPanelBase;
            if (sub != null)
            {
                if (sub != panel && sub.Shown && OwnerPanel(sub.transform.parent) == panel)
                {
                    WritePanel(sub, indent, lines);
                }
            }
            else if (OwnerPanel(m.transform) == panel)
            {
                string line = ControlLine(m);
                if (line != null)
                {
                    lines.Add(indent + line);
                }
            }
        }
    }

    // A panel inside another panel is on screen once brought in (until dismissed); an outermost one whenever active.
    private static bool Reachable(Transform t)
    {
        for (UIPanelBase p = OwnerPanel(t); p != null; p = OwnerPanel(p.transform.parent))
        {
            if (!p.Shown && OwnerPanel(p.transform.parent) != null)
            {
                return false;
            }
        }
        return true;
    }

    private static UIPanelBase OwnerPanel(Transform t)
    {
        for (; t != null; t = t.parent)
        {
            UIPanelBase p = t.GetComponent<UIPanelBase>();
            if (p != null)
            {
                return p;
            }
        }
        return null;
    }

    private static string ControlLine(MonoBehaviour m)
    {
        UIScrollList list = m as UIScrollList;
        if (list != null)
        {
            return "list " + m.name + ": " + (list.SnappedItem != null ? list.SnappedItem.name : "");
        }
        SpriteBase s = m as SpriteBase;
        if (s == null || s.hidden)
        {
            return null;
        }
        if (s is SpriteText)
        {
            return "text " + m.name + ": " + (((SpriteText)s).Text ?? "").Replace("\n", " ");
        }
        if (s is UIProgressBar)
        {
            return "bar " + m.name + ": " + Number(((UIProgressBar)s).Value);
        }
        if (s is UISlider)
        {
            return "slider " + m.name + ": " + Number(((UISlider)s).Value);
        }
        if (s is UIStateToggleBtn)
        {
            return "toggle " + m.name + ": " + ((UIStateToggleBtn)s).StateNum;
        }
        string off = ((s is UIControl) && !((UIControl)s).controlIsEnabled) ? " (off)" : "";
        if (s is UIButton)
        {
            string icons = "";
            foreach (PackedSprite icon in s.GetComponentsInChildren<PackedSprite>())
            {
                if (!icon.hidden && icon.transform.parent == s.transform)
                {
                    icons += " [" + icon.name + "]";
                }
            }
            return "button " + m.name + off + icons;
        }
        if (s is UIListItem)
        {
            return "item " + m.name + off;
        }
        return null;
    }

    private static string Number(float v)
    {
        return v.ToString("0.##", CultureInfo.InvariantCulture);
    }
}
