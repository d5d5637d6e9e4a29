/*
 * Pages through a help window: Awake collects every UIPanel under it, OnEnable shows the first
 * page, and the next and back buttons move one page while PageNum redraws the indicator. Index 0
 * of the panel array is the window's own panel, since GetComponentsInChildren includes the object
 * itself, so pages run from 1 to Length - 1.
 */
using UnityEngine;

public class XHelpWindow : MonoBehaviour {

    public delegate void OnCloseHandler();

    UIPanel _m_panel;
    UIPanel[] _m_pages;
    SpriteText _m_pageNum;
    /// <summary>
    /// Multicast; OnClose invokes every added handler once and then clears the list.
    /// </summary>
    OnCloseHandler _m_onCloseDelegate;
    int _m_currentPage = 1;

    public void Show(bool enable)
    {
        if (enable)
        {
            // Disable the gamepad controlle for player
            XBattleRoot.instance.playerController.enableGamePad = false;
            _m_panel.BringIn();
        }
        else
        {
            _m_panel.Dismiss();
        }
    }

    public void SetTemplateOnCloseDelegate(OnCloseHandler dele)
    {
        _m_onCloseDelegate += dele;
    }

    public void OnNextClick()
    {
        int nextIndex = _m_currentPage + 1;
        // With three pages the array length is 4, so from page 3 the next index 4 is out of range
        // and nothing happens.
        if (nextIndex < _m_pages.Length)
        {
            _m_pages[_m_currentPage].Dismiss();
            _m_currentPage++;
            _m_pages[_m_currentPage].BringIn();
            PageNum(_m_currentPage);
        }
        
    }

    public void OnBackClick()
    {
        int lastIndex = _m_currentPage - 1;
        if (lastIndex >= 1)
        {
            _m_pages[_m_currentPage].Dismiss();
            _m_currentPage--;
            _m_pages[_m_currentPage].BringIn();
            PageNum(_m_currentPage);
        }
    }

    public void OnClose()
    {
        Show(false);

        if (_m_onCloseDelegate != null)
        {
            _m_onCloseDelegate();
        }

        _m_onCloseDelegate = null;
    }

	protected void Awake () {
        _m_panel = GetComponent<UIPanel>();
        _m_pages = GetComponentsInChildren<UIPanel>();

        GameObject go = GameObject.Find("PageNum");
        if (go != null)
        {
            _m_pageNum = go.GetComponent<SpriteText>();
        }

	}

    protected void OnEnable()
    {
        for (int i = 1, max = _m_pages.Length; i < max; ++i)
        {
            if (i == 1)
            {
                _m_pages[i].BringIn();   
            }
            else
            {
                _m_pages[i].Dismiss();
            }
        }

        _m_currentPage = 1;
        PageNum(_m_currentPage);
        
    }

    void PageNum(int index)
    {
        // Marks the current page by number and the others with dots: with three pages and index 2
        // the text is ".  2  .  ".
        _m_pageNum.Text = string.Empty;

        for(int i = 1, max = _m_pages.Length - 1; i <= max; ++i)
        {
            if (i == index)
            {
                _m_pageNum.Text += i + "  ";
            }
            else
            {
                _m_pageNum.Text += ".  ";
            }
        }
    }
}
