/*
 * Drives a buff choice window built from a UIPanel with XButton children. Callers fill the buttons
 * with SetupButton and open the window with Show(true). They get the picked index through
 * m_chooseBuffEvent when a button calls ChooseBuff1 to ChooseBuff3. Show(false) closes the window,
 * and the battle player's gamepad is off while it is open.
 */
using UnityEngine;

public class XBuffWindow : MonoBehaviour 
{
    public delegate void ChooseBuffHandler(int index);
    public event ChooseBuffHandler m_chooseBuffEvent;

    public delegate void ShowWindowHandler();
    public event ShowWindowHandler m_showWindowEvent;

    private UIPanel _m_Panel;

    private bool _m_isWindowShow;
    private bool _m_isBuffChoose;

    private XButton[] _m_buttons;

    public bool isWindowShow { get { return _m_isWindowShow; } }
    public bool isBuffChoose { get { return _m_isBuffChoose; } }

    public void SetupButton(int index, ref XBuffInfo buff)
    {
        // Out-of-range indexes are ignored without an error.
        if (index >= 0 && index < _m_buttons.Length)
        {
            XButton but = _m_buttons[index];
            but.text = buff.message;
            PackedSprite sprite = buff.InstantiateIcon();
            if (sprite != null)
            {
                // The new icon is appended after the button's existing icons and then made the
                // only visible one.
                int si = but.AddIcon(ref sprite);
                but.SwitchIcon(si);
            }
        }
    }

    public void Show(bool enable)
    {
        #region Panel Type
        if (enable)
        {
            if (_m_Panel != null)
            {
                
                if (m_showWindowEvent != null)
                {
                    m_showWindowEvent();
                }
                
                XBattleRoot.instance.playerController.enableGamePad = false;

                _m_Panel.BringIn();
                _m_isWindowShow = true;
                _m_isBuffChoose = false;
            }
        }
        else
        {
            if (_m_Panel != null)
            {
                XBattleRoot.instance.playerController.enableGamePad = true;

                _m_Panel.Dismiss();
                _m_isWindowShow = false;
                _m_isBuffChoose = false;
                foreach (XButton but in _m_buttons)
                {
                    // Closing resets every button to its prefab icons and empty text, so icons
                    // from the last choice are destroyed before the next SetupButton.
                    but.GoDefalt();
                }
            }
        }
        #endregion
    }

    public void ChooseBuff1()
    {
        ChooseBuff(0);
    }

    public void ChooseBuff2()
    {
        ChooseBuff(1);
    }

    public void ChooseBuff3()
    {
        ChooseBuff(2);
    }

    protected void ChooseBuff(int index)
    {
        if (m_chooseBuffEvent != null)
        {
            m_chooseBuffEvent(index);
        }
        // Set even when no listener is attached, so isBuffChoose reports a click whether or not
        // anyone subscribed.
        _m_isBuffChoose = true;
    }

    protected void Awake()
    {
        _m_Panel = GetComponent<UIPanel>();
        _m_buttons = GetComponentsInChildren<XButton>();

        // Only turns off Unity's per-frame messages; the public methods and events still work
        // while the component is disabled.
        this.enabled = false;
    }

    private void Clear()
    {
        foreach (XButton but in _m_buttons)
        {
            but.text = "Buff Info:";
        }
    }
}
