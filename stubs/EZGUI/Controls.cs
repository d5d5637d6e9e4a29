// Stand-in for the EZ GUI library's controls (UIButton, UIStateToggleBtn, UISlider, UIListItem, UIScrollList): they keep their values, pass pointer events to their input delegates and invoke methodToInvoke when tapped or changed.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class UIControl : SpriteBase, IUIObject
{
    public bool controlIsEnabled = true;
    public MonoBehaviour scriptWithMethodToInvoke;
    public string methodToInvoke = "";
    private EZInputDelegate _inputDelegate;
    private EZValueChangedDelegate _valueChangedDelegate;

    public void AddInputDelegate(EZInputDelegate del)
    {
        _inputDelegate += del;
    }

    public void SetValueChangedDelegate(EZValueChangedDelegate del)
    {
        _valueChangedDelegate = del;
    }

    // One pointer event from UIManager; a TAP then acts on the control.
    internal void Send(POINTER_INFO.INPUT_EVENT evt, Vector3 devicePos, Vector3 inputDelta)
    {
        POINTER_INFO ptr = new POINTER_INFO();
        ptr.evt = evt;
        ptr.devicePos = devicePos;
        ptr.inputDelta = inputDelta;
        if (_inputDelegate != null)
        {
            _inputDelegate(ref ptr);
        }
        if (evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            Tapped();
        }
    }

    protected virtual void Tapped()
    {
        InvokeMethod();
    }

    internal void Changed()
    {
        if (_valueChangedDelegate != null)
        {
            _valueChangedDelegate(this);
        }
        InvokeMethod();
    }

    // Calls the named method without parameters on the script, at any access level.
    private void InvokeMethod()
    {
        if (scriptWithMethodToInvoke == null || string.IsNullOrEmpty(methodToInvoke))
        {
            return;
        }
        for (Type t = scriptWithMethodToInvoke.GetType(); t != null; t = t.BaseType)
        {
            MethodInfo m = t.GetMethod(methodToInvoke, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            if (m != null)
            {
                ((Action)Delegate.CreateDelegate(typeof(Action), scriptWithMethodToInvoke, m))();
                return;
            }
        }
        Debug.LogWarning(name + ": no method " + methodToInvoke + " on " + scriptWithMethodToInvoke.GetType().Name);
    }
}

public class UIButton : UIControl
{
}

public class UIListItem : UIControl
{
    public int Index;
}

public class UIStateToggleBtn : UIControl
{
    public int stateCount = 2;
    public int state;

    public int StateNum
    {
        get { return state; }
    }

    protected override void Tapped()
    {
        state = (state + 1) % stateCount;
        Changed();
    }
}

public class UISlider : UIControl
{
    public float Value;
}

public class UIScrollList : MonoBehaviour
{
    private List<UIListItem> _items = new List<UIListItem>();
    private UIListItem _snapped;

    public UIListItem SnappedItem
    {
        get { return _snapped; }
    }

    public void AddItem(GameObject item)
    {
        UIListItem li = item.GetComponent<UIListItem>();
        if (li == null)
        {
            li = item.AddComponent<UIListItem>();
        }
        li.Index = _items.Count;
        _items.Add(li);
    }

    // Snaps at once; an index outside the list leaves the snapped item as it is.
    public void ScrollToItem(int index, float scrollTime)
    {
        if (index >= 0 && index < _items.Count)
        {
            _snapped = _items[index];
        }
    }
}
