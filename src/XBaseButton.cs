/*
 * Holds a multicast input callback for a button and forwards pointer events to it with the button
 * as sender. Subclasses register InputUIButtonDelegate with their UI control so that input reaches
 * these handlers, passed by ref so a handler can change the pointer data.
 */
using UnityEngine;

[AddComponentMenu("ProjectX/UI/XBaseButton")]
public class XBaseButton : MonoBehaviour
{
    public XGamePadButtonType m_gamePadType = XGamePadButtonType.NON;
    public delegate void XInputDelegate(XBaseButton but, ref POINTER_INFO ptr);

    protected XInputDelegate _m_inputDelegate;

    /// <summary>
    /// Replaces every handler added so far.
    /// </summary>
    public void SetInputDelegate(XInputDelegate del)
    {
        _m_inputDelegate = del;
    }

    public void AddInputDelegate(XInputDelegate del)
    {
        _m_inputDelegate += del;
    }

    public void RemoveInputDelegate(XInputDelegate del)
    {
        _m_inputDelegate -= del;
    }

    protected virtual void InputUIButtonDelegate(ref POINTER_INFO ptr)
    {
        if (_m_inputDelegate != null)
        {
            _m_inputDelegate(this, ref ptr);
        }
    }
}
