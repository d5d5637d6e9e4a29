/*
 * Runs the game's UI layer. XUI gathers the UI cameras, the UIManager, the audio component and the
 * XMainPanelOperator in Awake. The main panel operator gives each top-level UIPanel an index
 * derived from its name, switches panels by that index, and runs registered init delegates when a
 * login, lobby or battle operator is attached. XMessageBoard plays queued message panels from a
 * per-frame coroutine driven by transition-callback flags. XMessageBox holds a yes/no callback
 * until it closes, and XPauseWindow freezes time and gamepad input. XVirtualGamePad turns button
 * events into per-type XButtonState records, whose down/up/hold flags LateUpdate clears every
 * frame.
 */
using UnityEngine;
using System.Collections.Generic;

#region XMainPanelOperator.cs
/// <summary>
/// 此腳本必須放入 XMainPanelOperator 物件下
/// XMainPanelOperator 主要用於處理所有 UI，所有的 Panel 都將連到此
/// </summary>
[AddComponentMenu("ProjectX/UI/XMainPanelOperator")]
public class XMainPanelOperator : XBasePanelOperator
{
	//--------------------------------------------------------------------------
	//event:
	#region EVENT HANDLING - INITILIZE_INPUT_DELEGATE

	//--------------------------------------------------------------------------
	public delegate void InitLoginPanelOpeartor();
	/// <summary>
	/// Each of these signatures is invoked with no arguments from the matching operator setter,
	/// only after the new operator's panel has been given its index.
	/// </summary>
	public delegate void InitLobbyPanelOperator();
	public delegate void InitBattlePanelOperator();
	#endregion
	//--------------------------------------------------------------------------
	//public funciton :
	#region PROPERTIES

	/// <summary>
	/// 取得訊息框
	/// </summary>
	/// <returns></returns>
    public XMessageBox messageBox
    {
        // Filled in Awake with the first XMessageBox found under this object, inactive children
        // included.
        get { return _m_messageBox; }
    }
    
    /// <summary>
    /// 取得登入畫面頁面操作
    /// </summary>
    /// <returns></returns>
	public XLoginPanelOpeartor loginPanelOperator
	{
		get
		{
			return _m_loginPanelOperator;
		}
		set
		{
			// Stores the operator first, so handlers invoked below can read it back through this
			// property; a null value fails on the parentPanel access before any handler runs.
			_m_loginPanelOperator = value;
            // The panel gets its EPanels index here, so BringInPanel(EPanels.LoginPanel) can reach
            // it even when the panel was instantiated at runtime rather than found in Awake.
            SetupPanelIndex(_m_loginPanelOperator.parentPanel.name, _m_loginPanelOperator.parentPanel);
			// All handlers added with AddInitLoginPanelOperatorDelegate run on every assignment,
			// not just the first one.
			if (_m_initLoginPanelOperator != null)
				_m_initLoginPanelOperator();
		}
	}

	/// <summary>
    /// 取得Lobby畫面頁面操作
	/// </summary>
	/// <returns></returns>
	public XLobbyPanelOperator lobbyPanelOperator
	{
		get
		{
			return _m_lobbyPanelOperator;
		}
		set
		{
			_m_lobbyPanelOperator = value;
            SetupPanelIndex(_m_lobbyPanelOperator.parentPanel.name, _m_lobbyPanelOperator.parentPanel);
			if (_m_initLobbyPanelOperator != null)
				_m_initLobbyPanelOperator();
		}
	}
	
	/// <summary>
    /// 取得Battle畫面頁面操作
	/// </summary>
	/// <returns></returns>
	public XBattlePanelOpeartor battlePanelOperator
	{
		get
		{
			return _m_battlePanelOperator;
		}
		set
		{
			_m_battlePanelOperator = value;
            SetupPanelIndex(_m_battlePanelOperator.parentPanel.name, _m_battlePanelOperator.parentPanel);
			if (_m_initBattlePanelOperator != null)
				_m_initBattlePanelOperator();
		}
	}
	
	/// <summary>
    /// 取得Loading畫面頁面操作
	/// </summary>
	/// <returns></returns>
	public XLoadingPanelOperator loadingPanelOperator
	{
		get
		{
			return _m_loadingPanelOperator;
		}
		set
		{
			_m_loadingPanelOperator = value;
            // Unlike the other three setters, this one has no init delegate to invoke; it only
            // indexes the panel.
            SetupPanelIndex(_m_loadingPanelOperator.parentPanel.name, _m_loadingPanelOperator.parentPanel);
		}
	}

	/// <summary>
	/// 取得現在的畫面，無畫面時為 NONEPanel
	/// </summary>
	/// <returns></returns>
	public EPanels currentPanel
	{
		get
		{
            // A value of -1 means no panel is current and maps to NONEPanel; any other value is
            // cast straight to EPanels, so panel indices must stay equal to the enum values set in
            // SetupPanelIndex.
            int panel = currentPanelIndex;
            if (panel == -1)
                return EPanels.NONEPanel;
			return (EPanels)panel;
		}
	}
    #endregion PROPERTIES
    #region METHOD
	/// <summary>
	/// 讀取面板
	/// </summary>
	/// <param name="panel"></param>
	/// <returns>讀取成功為 true，否為 false</returns>
	public bool LoadPanel(EPanels panel)
	{
		// An empty path marks a panel with no resource path; only LoginPanel gets one, so every
		// other value returns false without loading anything.
		string path = string.Empty;
		switch(panel)
		{
			case EPanels.LoginPanel:
				path = XResourcePaths.m_panel + "LoginPanel";
                break;
		}
		if(path != string.Empty)
		{
			// Unity names the instance "LoginPanel(Clone)", which is why SetupPanelIndex also
			// accepts the "(Clone)" suffix. No index is assigned here; that happens when the login
			// operator is assigned through loginPanelOperator.
			GameObject newPanel = (GameObject)Object.Instantiate(Resources.Load(path));
			UIPanel uiPanel = newPanel.GetComponent<UIPanel>();
			// Parenting directly under this transform matches the direct-child rule Awake uses
			// when indexing panels, and localPosition is reset so the panel does not keep its
			// prefab offset.
			uiPanel.transform.parent = transform;
			uiPanel.transform.localPosition = Vector3.zero;
			// Registering with the panel manager lets later BringIn calls switch to this panel by
			// its index.
			panelManager.AddChild(uiPanel.gameObject);
			return true;
		}
        return false;
	}

	/// <summary>
	/// 刪除面板
	/// </summary>
	/// <param name="panel"></param>
	public void UnLoadPanel(EPanels panel)
	{
		// Stays null unless the panel is LoginPanel and a login operator is attached; in every
		// other case the method does nothing.
		UIPanel destoryPanel = null;
		switch(panel)
		{
			case EPanels.LoginPanel:
				if(loginPanelOperator != null)
				{
					destoryPanel = loginPanelOperator.parentPanel;
				}
			break;
		}
		if(destoryPanel != null)
		{
			// The panel is removed from the manager before it is destroyed, so the manager does
			// not keep a child whose GameObject is gone.
			panelManager.RemoveChild(destoryPanel.gameObject);
			Destroy( destoryPanel.gameObject );
		}
	}
	
	public void BringInPanel(EPanels panel)
	{
		// The transition is requested first, then Init runs on the panel's operator. LogoPanel,
		// NONEPanel and any panel whose operator is not attached get null from GetPanel, so only
		// the transition happens for them.
		BringInPanel((int)panel);
        XBasePanelOperator _panel = GetPanel(panel);
        if (_panel != null)
        {
            _panel.Init();
        }
	}
	
	public void BringInPanelImmediate(EPanels panel)
	{
		// Same as BringInPanel(EPanels) but goes through BringInImmediate.
		BringInPanelImmediate((int)panel);
        XBasePanelOperator _panel = GetPanel(panel);
        if (_panel != null)
        {
            _panel.Init();
        }
	}
	
	/// <summary>
	/// The int overloads go straight to the panel manager and never call Init; the index must be
	/// one assigned by SetupPanelIndex.
	/// </summary>
	public void BringInPanel(int index)
	{
		_m_panelManager.BringIn(index);
	}
	
	public void BringInPanelImmediate(int index)
	{
		_m_panelManager.BringInImmediate(index);
	}
    #endregion METHOD
    #region EVENT HANDLING FUNCTION
	/// <summary>
	/// 增加初始化登入畫面的 Delegate
	/// </summary>
	/// <param name="op"></param>
	public void AddInitLoginPanelOperatorDelegate(InitLoginPanelOpeartor op)
	{
		// Multicast add: adding the same method twice makes it run twice on each assignment, and
		// each remove call takes out one copy.
		_m_initLoginPanelOperator += op;
	}

	/// <summary>
	/// 移除初始化登入畫面的 Delegate
	/// </summary>
	/// <param name="op"></param>
	public void RemoveInitLoginPanelOperatorDelegate(InitLoginPanelOpeartor op)
	{
		_m_initLoginPanelOperator -= op;
	}
	
	/// <summary>
	/// 增加初始化大廳畫面的 Delegate
	/// </summary>
	/// <param name="op"></param>
	public void AddInitLobbyPanelOperatorDelegate(InitLobbyPanelOperator op)
	{
		_m_initLobbyPanelOperator += op;
	}

	/// <summary>
	/// 移除初始化大廳畫面的 Delegate
	/// </summary>
	/// <param name="op"></param>
	public void RemoveInitLobbyPanelOperatorDelegate(InitLobbyPanelOperator op)
	{
		_m_initLobbyPanelOperator -= op;
	}
	

	/// <summary>
	/// 增加初始化戰鬥畫面的 Delegate
	/// </summary>
	/// <param name="op"></param>
	public void AddInitBattlePanelOperatorDelegate( InitBattlePanelOperator op )
	{
		_m_initBattlePanelOperator += op;
	}
	
	/// <summary>
	/// 移除初始化戰鬥畫面的 Delegate
	/// </summary>
	/// <param name="op"></param>
	public void RemoveInitBattlePanelOperatorDelegate( InitBattlePanelOperator op )
	{
		_m_initBattlePanelOperator -= op;
	}
	#endregion EVENT HANDLING FUNCTION
	//--------------------------------------------------------------------------
	//implement parent's virtual function:
	#region IMPLEMENT_PARENT'S_VIRTUAL_FUNCTION
	protected override void Awake()
	{
		base.Awake();
		// Index [0] requires at least one XMessageBox under this object, active or not, or Awake
		// throws.
		_m_messageBox = GetComponentsInChildren<XMessageBox>(true)[0];
		// Passing true includes inactive panels, so panels that start hidden are indexed too.
		Component[] uiPanels = GetComponentsInChildren<UIPanel>(true);
		foreach(Component comp in uiPanels)
		{
			UIPanel panel = (UIPanel)comp;
			// Only direct children of this object are indexed; panels nested deeper are left
			// alone.
			if(panel.transform.parent == transform)
			{
				SetupPanelIndex(panel.name, panel);
			}
		}
	}
	#endregion IMPLEMENT_PARENT'S_VIRTUAL_FUNCTION
	//--------------------------------------------------------------------------
	//protected & private :
    #region PRIVATE_AND_PROTECTED_MEMBER_FUNCTION
	private XMessageBox _m_messageBox;
	private XMainPanelOperator.InitLoginPanelOpeartor _m_initLoginPanelOperator;
	private XMainPanelOperator.InitLobbyPanelOperator _m_initLobbyPanelOperator;
	private XMainPanelOperator.InitBattlePanelOperator	_m_initBattlePanelOperator;
	private XLoginPanelOpeartor _m_loginPanelOperator;
	private XLobbyPanelOperator _m_lobbyPanelOperator;
	private XBattlePanelOpeartor _m_battlePanelOperator;
	private XLoadingPanelOperator _m_loadingPanelOperator;

    private void SetupPanelIndex(string name, UIPanel panel)
    {
        // Each panel name is accepted with and without "(Clone)", so scene-placed panels and
        // instantiated prefabs map to the same EPanels value. An unknown name only logs an error
        // and leaves panel.index as it was.
        if (name == "BattlePanel" || name == "BattlePanel(Clone)")
            panel.index = (int)EPanels.BattlePanel;
        else if (name == "LoadingPanel" || name == "LoadingPanel(Clone)")
            panel.index = (int)EPanels.LoadingPanel;
        else if (name == "LobbyPanel" || name == "LobbyPanel(Clone)")
            panel.index = (int)EPanels.LobbyPanel;
        else if (name == "LoginPanel" || name == "LoginPanel(Clone)")
            panel.index = (int)EPanels.LoginPanel;
        else if (name == "LogoPanel" || name == "LogoPanel(Clone)")
            panel.index = (int)EPanels.LogoPanel;
        else
            XDebug.LogError("XMainPanelOperator::SetupIndex: non-match any name of panel!!");
     }

    /// <summary>
    /// Maps an EPanels value to its attached operator; NONEPanel, LogoPanel and any operator not
    /// yet assigned give null.
    /// </summary>
    private XBasePanelOperator GetPanel(EPanels panel)
    {
        XBasePanelOperator result = null;
        switch (panel)
        {
            case EPanels.LoginPanel:
                result = loginPanelOperator;
                break;
            case EPanels.LobbyPanel:
                result = lobbyPanelOperator;
                break;
            case EPanels.BattlePanel:
                result = battlePanelOperator;
                break;
            case EPanels.LoadingPanel:
                result = loadingPanelOperator;
                break;
        }
        return result;
    }
	#endregion PRIVATE_AND_PROTECTED_MEMBER_FUNCTION
}
#endregion XMainPanelOperator.cs

#region XMessageBoard.cs
/// <summary>
/// MessageBoard 腳本，須放在 gameObject 上
/// </summary>
public class XMessageBoard : MonoBehaviour
{
	//========================================================================
	//PUBLIC MEMBER

	/// <summary>
	/// 顯示訊息第一個訊息的最後時間
	/// </summary>
	public float m_blockingTimeFirstOne = 1f;
	
	/// <summary>
	/// 每個訊息停留的最後時間
	/// </summary>
	public float m_blockingTime = 1f;
    /// <summary>
    /// Public message kinds; Play expands each one into a sequence of XMessageBoardState steps.
    /// </summary>
    public enum XMessage
    {
		Round1	= 0,
		NextRound,
		YouWin,
		YouLose,		
    }

	/// <summary>
	/// 訊息板各個顯示狀態，Non = 6 用來當做停止訊息值
	/// </summary>
    private enum XMessageBoardState
    {
		/// <summary>
		/// These values double as slots in the six-element _m_mesgPanels array, so Round1 through
		/// YouLose must stay 0 to 5; Non is 6, one past the last slot.
		/// </summary>
		Round1	= 0,
		NextRound,	
		Ready,
		Fight,
		YouWin	,
        YouLose,
        Non,
    }
	//========================================================================
	//DELEGATE
	public delegate void TheEndHandler();
	
	/// <summary>
	/// 顯示訊息結束後的回應函式
	/// </summary>
	TheEndHandler	_m_theEndDelegate;
	/// <summary>
    /// 播放一次 訊息，包含使用 SetTempTheEndDelegate() 的函式回應 TheEndHandler
	/// </summary>
    /// <param name="msg"></param>
    public void Play(XMessage msg)
    {
		// Clearing the list means a new Play replaces whatever sequence was queued before.
		_m_list.Clear();
		// For example, Round1 queues [Round1, Ready, Fight]; YouWin and YouLose queue a single
		// step each.
		switch(msg)
		{
			case XMessage.Round1:
		            _m_list.Add(XMessageBoardState.Round1);
		            _m_list.Add(XMessageBoardState.Ready);
		            _m_list.Add(XMessageBoardState.Fight);
				break;
			case XMessage.NextRound:
		            _m_list.Add(XMessageBoardState.NextRound);
		            _m_list.Add(XMessageBoardState.Ready);
		            _m_list.Add(XMessageBoardState.Fight);
				break;
			case XMessage.YouWin:
		            _m_list.Add(XMessageBoardState.YouWin);
				break;
			case XMessage.YouLose:
		            _m_list.Add(XMessageBoardState.YouLose);
				break;
		}
        // Playback always starts at the first queued step.
        _m_curIndex = 0;

        //開始播放
        _m_mesgPanels[(int)_m_list[_m_curIndex]].gameObject.SetActiveRecursively(true);
		// The callback is registered again before every transition. When the bring-in finishes,
		// PanelCallback sets _m_goDismiss, which the coroutine picks up.
		_m_mesgPanels[(int)_m_list[_m_curIndex]].AddTempTransitionDelegate(PanelCallback);
        _m_mesgPanels[(int)_m_list[_m_curIndex]].BringIn();

		// Each Play starts a new PlayAnimation coroutine that polls the shared flags once per
		// frame.
		StartCoroutine( PlayAnimation() );
    }

	/// <summary>
	/// 結束回應函式
	/// </summary>
	/// <param name="del"></param>
	public void SetTempTheEndDelegate( TheEndHandler del)
	{
		// Handlers add up until the sequence ends, when PlayAnimation calls them once and then
		// clears them, so each handler applies to a single play.
		_m_theEndDelegate += del;
	}
	
    /// <summary>
    /// Transitions are told apart only by name. The end of a bring-in requests a dismiss, and the
    /// end of a dismiss requests the next message.
    /// </summary>
    protected void PanelCallback(UIPanelBase panel, EZTransition transition)
    {
        if (transition.name == "Bring In Forward" || transition.name == "Bring In Back")
        {
            _m_goDismiss = true;
        }
        else if (transition.name == "Dismiss Forward" || transition.name == "Dismiss Back")
        {
            _m_goNextMsg = true;
        }
    }


    protected void Awake()
    {
        // Without the includeInactive argument only active panels are found, so the message panels
        // must be active when Awake runs.
        UIPanel[] widgets = GetComponentsInChildren<UIPanel>();
        foreach (UIPanel panel in widgets)
        {
            bool isMessagePanel = true;
            // Each known name goes into the slot of its state; other panels under this object are
            // left untouched.
            if (panel.name == "Round1Panel")
            {
                _m_mesgPanels[(int)XMessageBoardState.Round1] = panel;
            }
            else if (panel.name == "NextRoundPanel")
            {
                _m_mesgPanels[(int)XMessageBoardState.NextRound] = panel;
            }
            else if (panel.name == "ReadyPanel")
            {
                _m_mesgPanels[(int)XMessageBoardState.Ready] = panel;
            }
            else if (panel.name == "FightPanel")
            {
                _m_mesgPanels[(int)XMessageBoardState.Fight] = panel;
            }
            else if (panel.name == "YouWinPanel")
            {
                _m_mesgPanels[(int)XMessageBoardState.YouWin] = panel;
            }
            else if (panel.name == "YouLosePanel")
            {
                _m_mesgPanels[(int)XMessageBoardState.YouLose] = panel;
            }
            else
            {
                isMessagePanel = false;
            }
            // Message panels start hidden and appear only when Play or PlayAnimation activates
            // them.
            if(isMessagePanel)
                panel.gameObject.SetActiveRecursively(false);
        }
    }

    protected void Start()
    {
    }

    protected void Update()
    {
        // The coroutine cannot end itself cleanly mid-loop, so it raises this flag and the next
        // Update stops every coroutine on this component, not just PlayAnimation.
        if (_m_needStop)
        {
            StopAllCoroutines();
            _m_needStop = false;
        }
    }

    /// <summary>
    /// Worked run for Round1 with both wait times at 1: Round1 comes in, waits 1s, is dismissed;
    /// Ready comes in with sound 0, waits 1s, is dismissed; Fight comes in with sound 1, waits 1s,
    /// is dismissed; the index then reaches 3, equal to Count, and the end handlers run.
    /// </summary>
    System.Collections.IEnumerator PlayAnimation()
    {
        while (true)
        {
            if (_m_goDismiss)//消失
            {
                // The first message of a sequence waits m_blockingTimeFirstOne after its bring-in,
                // and every later one waits m_blockingTime.
                if (_m_curIndex == 0)//第一個訊息須等用較久時間
                {
                    yield return new WaitForSeconds(m_blockingTimeFirstOne);
                }
                else//等待一些時間
                {
                    yield return new WaitForSeconds(m_blockingTime);
                }
                // Registers the callback again so the dismiss-finished event sets _m_goNextMsg.
                _m_mesgPanels[(int)_m_list[_m_curIndex]].AddTempTransitionDelegate(PanelCallback);
                _m_mesgPanels[(int)_m_list[_m_curIndex]].Dismiss();
                // The flag is cleared only after the wait, because the coroutine stays suspended
                // until then and cannot run this branch twice.
                _m_goDismiss = false;//消失也只須執行一次
            }
            else if (_m_goNextMsg)//下一個訊息已準備好
            {
                _m_curIndex++;
                // While the index is inside the list, the next panel is shown; once it reaches
                // Count the sequence is over.
                if (_m_curIndex < _m_list.Count)
                {
                    //下一個訊息開始播放
                    _m_mesgPanels[(int)_m_list[_m_curIndex]].gameObject.SetActiveRecursively(true);
                    _m_mesgPanels[(int)_m_list[_m_curIndex]].AddTempTransitionDelegate(PanelCallback);
                    _m_mesgPanels[(int)_m_list[_m_curIndex]].BringIn();

                    // Ready plays UI sound 0 and Fight plays sound 1 through the global XMain UI
                    // audio; other steps play no sound.
                    if (_m_list[_m_curIndex] == XMessageBoardState.Ready)
                    {
                        XMain.instance.ui.uiAudio.PlayWithIndex(0);
                    }
                    else if (_m_list[_m_curIndex] == XMessageBoardState.Fight)
                    {
                        XMain.instance.ui.uiAudio.PlayWithIndex(1);
                    }
                    
                }
                else//全部訊息已播完
                {
					// The stop is deferred to Update, then the end handlers run once and are
					// dropped.
					_m_needStop = true;
                    if (_m_theEndDelegate != null)
					{
                        _m_theEndDelegate();
					}
					_m_theEndDelegate = null;					
                }
                // Cleared in both branches so each finished dismiss advances the index exactly
                // once.
                _m_goNextMsg = false;
            }
            // Yielding null makes the loop check the flags once per frame.
            yield return null;
        }
    }

    /// <summary>
    /// The ordered steps of the current Play; _m_curIndex points into it.
    /// </summary>
    private List<XMessageBoardState> _m_list = new List<XMessageBoardState>();

    /// <summary>
    /// 儲存顯示訊息各個 Panel
    /// </summary>
    private UIPanel[] _m_mesgPanels = new UIPanel[6];

    /// <summary>
    /// Index into _m_list of the message on screen, not a slot of _m_mesgPanels.
    /// </summary>
    private int _m_curIndex = 0;
    private bool _m_goDismiss = false;
    private bool _m_goNextMsg = false;
	private bool _m_needStop=false;
}
#endregion XMessageBoard.cs

#region XMessageBox.cs
/// <summary>
/// 此腳本必須放入 XMessageBox 的 gameObject 裡
/// XMessageBox 用於當出現要回饋時使用
/// </summary>
public class XMessageBox : MonoBehaviour
{
	//--------------------------------------------------------------------------
	//public function :
	#region PROPERTIES

	/// <summary>
	/// 訊息字串
	/// </summary>
	/// <value></value>
	/// <returns></returns>
	public string message
	{
		get
		{
			// Reads and writes the first SpriteText found under this object in Awake.
			return _m_message.Text;
		}
		set
		{
			_m_message.Text = value;
		}
	}
    /// <summary>
    /// The handler gets true when OK is pressed and false when No is pressed.
    /// </summary>
    public delegate void ButtonCheck(bool ok);
	#endregion PROPERTIES
	#region 	METHOD

	/// <summary>
	/// 是否開啟 XMessageBox
	/// </summary>
	/// <param name="enable"></param>
	/// <param name="del"></param>
	public void Show(bool enable, ButtonCheck del)
	{
		// Showing adds the handler with +=, so opening the box twice without closing it makes both
		// handlers run on the next button press.
		if(enable)
		{
			gameObject.SetActiveRecursively(true);
			_m_buttonCheck += del;
		}
		else
		{
			// Hiding drops every handler, whatever del is passed.
			gameObject.SetActiveRecursively(false);
			_m_buttonCheck = null;
		}
	}
    #endregion 	METHOD
    #region EVENT HANDLING FUNCTION
    
    /// <summary>
    /// 當按下 No Button 執行
    /// </summary>
	private void OnNO()
	{
		// The handler runs first and the box then closes, which clears the handler, so each
		// Show(true, ...) gets at most one answer.
		if(_m_buttonCheck != null)
			_m_buttonCheck(false);
		Show(false, null);
	}
	
    /// <summary>
    /// 當按下 OK Button 執行
    /// </summary>
	private void OnOK()
	{
		// Same order as OnNO, with true passed to the handler.
		if(_m_buttonCheck != null)
			_m_buttonCheck(true);
		Show(false, null);
	}
	#endregion EVENT HANDLING FUNCTION
	//--------------------------------------------------------------------------
	//implement parent's virtual function:
	#region IMPLEMENT_PARENT'S_VIRTUAL_FUNCTION
	protected void Awake()
	{
		// Only the UIButton named "BGPlane" is kept; other UIButtons are skipped.
		UIButton[] buttons = GetComponentsInChildren<UIButton>();

		foreach(UIButton button in buttons)
		{
			if(button.name == "BGPlane")
			{
				_m_background = button;
			}
		}
		
		// The No and Yes buttons are found by name; other XButtons are skipped.
		XButton[] xbuttons = GetComponentsInChildren< XButton >();
		foreach(XButton but in xbuttons)
		{			
			if(but.name == "NoButton")
			{
				_m_NO = but;
			}
			else if(but.name == "YesButton")
			{
				_m_OK = but;
			}
		}
        
        // The first SpriteText under this object becomes the message text behind the message
        // property.
        _m_message = GetComponentInChildren<SpriteText>();

	}
	#endregion IMPLEMENT_PARENT'S_VIRTUAL_FUNCTION
	//--------------------------------------------------------------------------
	//protected & private :
	
	#region PRIVATE_AND_PROTECTED_MEMBER_FUNCTION
	private ButtonCheck 			_m_buttonCheck;
    private UIButton                _m_background;
    private XButton                 _m_OK;
    private XButton                 _m_NO;
    private SpriteText              _m_message;
   
	void OnEnable()
    {
    }
	#endregion PRIVATE_AND_PROTECTED_MEMBER_FUNCTION	
}
#endregion XMessageBox.cs

#region XOptionPanelOperator.cs
/// <summary>
/// XOptionPanelOperator 是 Option Panel 操作器
/// 功能：
///     用來切換選項畫面與登入畫面
/// </summary>
[AddComponentMenu("ProjectX/UI/XOptionPanelOpeartor")]
public class XOptionPanelOperator : XBasePanelOperator
{
    public void GoToOptionScreen()
    {
        // These calls go through the login operator's own panel manager with raw child indices 2
        // and 0, not through the EPanels indices of the main panel operator.
        XMain.instance.ui.mainPanelOperator.loginPanelOperator.panelManager.BringIn(2);
    }

    public void BackToLoginScreen()
    {
        XMain.instance.ui.mainPanelOperator.loginPanelOperator.panelManager.BringIn(0);
    }
}
#endregion XOptionPanelOperator.cs

#region XPauseWindow.cs
public class XPauseWindow : MonoBehaviour
{
    public delegate void OnWindowIsShowedHandler();
    /// <summary>
    /// Saved each time the window is enabled and restored when it is disabled, so any move made
    /// while it was shown is undone before it is shown again.
    /// </summary>
    Vector3             _m_initLPos = Vector3.zero;
	private UIPanel		_m_panel;	

    public event OnWindowIsShowedHandler m_onWindowIsShowEvent;
  
    /// <summary>
    /// 顯示
    /// </summary>
    /// <param name="enable"></param>
    public void Show(bool enable)
    {
        if (enable)
        {
            // Order of pausing: hide the pad's pause button, bring the panel in, stop game time,
            // block player gamepad input, then notify listeners.
            XMain.instance.ui.mainPanelOperator.battlePanelOperator.hud.virtualGamePad.ShowPauseBut(false);
            _m_panel.BringIn();
            // A time scale of 0 stops scaled time, such as Time.deltaTime and WaitForSeconds,
            // until OnResumeClick or CheckMenuBut sets it back to 1.
            Time.timeScale = 0.0f;
            XBattleRoot.instance.playerController.enableGamePad = false;
            if (m_onWindowIsShowEvent != null)
            {
                m_onWindowIsShowEvent();
            }
        }
        else
        {
            // Hiding only dismisses the panel and leaves time frozen and input off, which lets
            // OnOptionsClick swap this window for the help window while the game stays paused.
            _m_panel.Dismiss();
        }
    }

    /// <summary>
    /// 函式名稱: OnMenuClick
    /// 用途：當按下 Menu 鍵時會執行
    /// </summary>
    public void OnMenuClick()
    {
        // The handler is attached before the text is set; a No answer does nothing here because
        // the message box closes itself.
        XMain.instance.ui.mainPanelOperator.messageBox.Show(true, CheckMenuBut);
        XMain.instance.ui.mainPanelOperator.messageBox.message = "Are you sure?";
    }

    /// <summary>
    /// 函式名稱: OnOptionsClick
    /// 用途：當按下 Options 鍵時會執行
    /// </summary>
    public void OnOptionsClick()
    {
        // The help window's close handler is OnHelpClose, which calls Show(true) again, so time is
        // frozen again and m_onWindowIsShowEvent fires a second time.
        Show(false);
        XMain.instance.ui.mainPanelOperator.battlePanelOperator.hud.helpWindow.Show(true);
        XMain.instance.ui.mainPanelOperator.battlePanelOperator.hud.helpWindow.SetTemplateOnCloseDelegate(OnHelpClose);
    }

    /// <summary>
    /// 函式名稱: OnResumeClick
    /// 用途：當按下 Resume 鍵時會執行
    /// </summary>
    public void OnResumeClick()
    {      
        // Time is restored before the panel is dismissed, then the pause button, the pad's Pause
        // flag and player input are turned back on.
        Time.timeScale = 1.0f;
		
		//Close the PauseWindow
		_m_panel.Dismiss();
        XHUD hud = XMain.instance.ui.mainPanelOperator.battlePanelOperator.hud;
        hud.virtualGamePad.ShowPauseBut(true);
        hud.virtualGamePad.Pause = false;
        
        XBattleRoot.instance.playerController.enableGamePad = true;
    }

    void Awake()
    {
		// Requires a UIPanel on this same object; Show and the click handlers use it directly.
		_m_panel = gameObject.GetComponent<UIPanel>();
    }
	
	void OnEnable()
    {
        _m_initLPos = transform.localPosition;

    }
	
	void OnDisable()
	{
		transform.localPosition = _m_initLPos;		
	}

    private void CheckMenuBut(bool ok)
    {
        if (ok)
        {
            // On confirm, the pad is unpaused, time is restored and the window is dismissed before
            // the stage changes to the login stage.
            XMain.instance.ui.mainPanelOperator.battlePanelOperator.hud.virtualGamePad.Pause = false;
            Time.timeScale = 1.0f;
            Show(false);
            XMain.instance.stageMaanger.stage = GameStage.LOGIN_STAGE;
        }
    }

    private void OnHelpClose()
    {
        Show(true);
    }
}
#endregion XPauseWindow.cs

#region XProgressBar.cs
/// <summary>
/// Both required components are added by Unity when this script is attached, so Awake can find the
/// UIProgressBar among the children.
/// </summary>
[RequireComponent(typeof(XFaceToCamera))]
[RequireComponent(typeof(UIProgressBar))]
public class XProgressBar : MonoBehaviour
{
	//--------------------------------------------------------------------------
	//public function :
	#region PROPERTIES
	public bool show
	{
		// Setting show turns the whole object on or off; OnEnable then puts the flag sprite back
		// to the stored showFlag.
		get{ return _m_show; }
		set
		{
			_m_show = value;
			gameObject.SetActiveRecursively(_m_show);
		}
	}

	public bool showFlag
    {
        get { return _m_showFlag; }
        set
        {
            _m_showFlag = value;
            if (_m_showFlag)
            {
                // Only the PackedSprite child is toggled; the bar itself is controlled by show and
                // by the global setting in Update.
                _m_sprite.gameObject.active = true;
            }
            else
            {
                _m_sprite.gameObject.active = false;
            }
        }
    }
	#endregion PROPERTIES
	#region EVENT HANDLING FUNCTION
	public void ChangeValueCallback(XUnit sender, int current, int max)
	{
		// Maps values to a 0–1 fill; for example, current 30 with max 120 gives 0.25. With max 0
		// the float division gives infinity or NaN instead of throwing.
		_m_progressBar.Value = (float)current/(float)max;
	}
	#endregion EVENT HANDLING FUNCTION
	//--------------------------------------------------------------------------
	//implement parent's virtual function:
	#region IMPLEMENT_PARENT'S_VIRTUAL_FUNCTION
	protected void Awake()
	{
		// The flag sprite starts hidden until showFlag is set to true.
		_m_sprite = GetComponentInChildren<PackedSprite>();
		_m_progressBar = GetComponentInChildren<UIProgressBar>();
		showFlag	= false;
	}
	protected void Update()
	{
        // The global HP-bar setting is checked every frame, so changing it takes effect at once
        // without any notification. The bar is hidden, not deactivated, since it shares this
        // object and Update must keep running to show it again.
        if (XMain.instance.m_setting.m_showHPProgress)
        {
            if (_m_progressBar.IsHidden())
            {
                _m_progressBar.Hide(false);
            }
        }
        else
        {
            if (!_m_progressBar.IsHidden())
            {
				_m_progressBar.Hide(true);
            }
        }
		
	}
	
    protected void OnEnable()
    {
        // Assigning the property to itself reruns its setter, so the stored flag is applied to the
        // sprite again each time the object is enabled.
        showFlag = showFlag;
    }

	#endregion IMPLEMENT_PARENT'S_VIRTUAL_FUNCTION
	//--------------------------------------------------------------------------
	//protected & private :
	#region PRIVATE_AND_PROTECTED_MEMBER_FUNCTION

    private PackedSprite _m_sprite;
	private UIProgressBar _m_progressBar;
	private bool _m_showFlag = false;
	/// <summary>
	/// Starts true because the object begins active.
	/// </summary>
	private bool _m_show = true;
	#endregion PRIVATE_AND_PROTECTED_MEMBER_FUNCTION
}
#endregion XProgressBar.cs

#region XSceneBoardOperator.cs
public class XSceneBoardOperator : MonoBehaviour
{
    /// <summary>
    /// m_SceneDescripts is read by the same index as the scroll list items, so it needs at least
    /// one entry per item in m_ListItems.
    /// </summary>
    public GameObject[] m_ListItems;
    public string[] m_SceneDescripts;
    public UIScrollList m_scrollScript;
    public SpriteText SceneDescript;
	
    public void SetCurrentSceneDescript()
    {
        // Uses the index of the item the list is snapped to; an index with no matching description
        // throws.
        int index = m_scrollScript.SnappedItem.Index;
        SceneDescript.Text = m_SceneDescripts[index];
    }
	
    public void OnScrollRight()
    {
        int index = m_scrollScript.SnappedItem.Index;
        // Asks for a 1-second scroll to the next item, then reads the snapped item at once to
        // update the description.
        m_scrollScript.ScrollToItem(index + 1, 1f);
        SetCurrentSceneDescript();
    }
	
    public void OnScrollLeft()
    {
        int index = m_scrollScript.SnappedItem.Index;
        // Mirror of OnScrollRight, one item to the left.
        m_scrollScript.ScrollToItem(index - 1, 1f);
		SetCurrentSceneDescript();
    }
	
   	void Awake ()
	{
		// Items are added in array order, then the list snaps to item 0 in zero time so
		// SnappedItem is set before the first description is read.
		for(int i=0;i<m_ListItems.GetLength(0);i++){	
        m_scrollScript.AddItem(m_ListItems[i]);
		}	
		m_scrollScript.ScrollToItem( 0, 0.0f );	
		SetCurrentSceneDescript();
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
#endregion XSceneBoardOperator.cs

#region XStartPanelOperator.cs
public class XStartPanelOperator : MonoBehaviour
{
    /// <summary>
    /// Seconds between alpha flips of the start button; OnEnable resets it to 0.8.
    /// </summary>
    private float _m_flashingStartButTime = 0.8f;
    public UIButton m_StartButton;
    
    /// <summary>
    /// Text shown in the exit confirmation box.
    /// </summary>
    private string exitGame = "Are you sure you want\nto exit KungFuGo?\n(Please, give some feedback for us.)";

    public void ShowStartButton()
    {
        m_StartButton.gameObject.active = true;
    }
	
	public void HideStartButton()
    {
        m_StartButton.gameObject.active = false;
    }

    public void ShowExitBox()
    {
        // ButtonCheck quits on OK; on No, OnNO has already called the handler, so the box is
        // closed twice.
        XMain.instance.ui.mainPanelOperator.messageBox.Show(true, ButtonCheck);
        XMain.instance.ui.mainPanelOperator.messageBox.message = exitGame;
    }

    public void GoFaceBook()
    {
        // Opens an external page through Application.OpenURL.
        Application.OpenURL("https://www.facebook.com/examplestudio");
    }

    public void GoGooglePlay()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.app");
    }
    public void FlashingStartButSpeed(float time)
    {
        // StopCoroutine by name only stops coroutines started by name, which is why every
        // StartCoroutine here also uses the string.
        StopCoroutine("FlashingStartBut");
        _m_flashingStartButTime = time;
        // Flips the alpha right away and restarts the loop, so the new interval is counted from
        // this call rather than from the last flip.
        Color c = m_StartButton.Color;
        if (c.a >= 1.0f)
            c.a = 0.0f;
        else
            c.a = 1.0f;
        m_StartButton.SetColor(c);
        StartCoroutine("FlashingStartBut");
    }
    
    private void ButtonCheck(bool ok)
    {
        if (ok)
        {
            // OK quits through XMain; No only closes the box.
            XMain.instance.AppQuit();
        }
        else
        {
            XMain.instance.ui.mainPanelOperator.messageBox.Show(false, null);
        }
    }

    void OnEnable()
    {
        if (m_StartButton != null)
        {
            // The button starts fully visible so each blink cycle begins from shown.
            Color c = m_StartButton.Color;
            c.a = 1.0f;
            m_StartButton.SetColor( c );
        }
        _m_flashingStartButTime = 0.8f;
        // Starting in OnEnable and stopping in OnDisable keeps exactly one blink loop per enable.
        StartCoroutine("FlashingStartBut");
    }

    void OnDisable()
    {
        StopCoroutine("FlashingStartBut");
    }

    System.Collections.IEnumerator FlashingStartBut()
    {
        while (true)
        {
            // Waits first, then flips: alpha at 1 or above goes to 0, anything lower goes to 1.
            // With 0.8s the button is on for 0.8s and off for 0.8s.
            yield return new WaitForSeconds(_m_flashingStartButTime);
            if (m_StartButton != null)
            {
                Color c = m_StartButton.Color;
                if (c.a >= 1.0f)
                    c.a = 0.0f;
                else
                    c.a = 1.0f;
                m_StartButton.SetColor(c);
            }
        }
    }
}
#endregion XStartPanelOperator.cs

#region XUI.cs
/// <summary>
/// 此腳本必須放入 XUI 物件下
/// 功能：
///		1、所有 UI 架構的核心，
///		2、有一些 UI 的 variable member
/// </summary>
[AddComponentMenu("ProjectX/UI/XUI")]
public class XUI : MonoBehaviour
{
    #region 	METHOD

	#endregion 	METHOD
	//--------------------------------------------------------------------------
	//event:
	#region EVENT HANDLING FUNCTION
	#endregion EVENT HANDLING FUNCTION
	//--------------------------------------------------------------------------
	//public funciton :
	#region PROPERTIES
	/// <summary>
	/// UI 管理器
	/// </summary>
	/// <value></value>
	/// <returns></returns>
	public UIManager uiManager
	{
		get
		{
			return _m_uiManager;
		}
	}
	
	/// <summary>
	/// 取得 UI 相機，在此為主相機
	/// </summary>
	/// <value></value>
	/// <returns></returns>
	public Camera uiCamera
	{
		get
		{
			// Cameras come in the order GetComponentsInChildren returns them, so this object needs
			// at least two camera children, with the main one first.
			return m_uiCameras[0];
		}
	}
	
	/// <summary>
	/// 取得 UI 相機，在此為次要相機
	/// </summary>
	/// <value></value>
	/// <returns></returns>
	public Camera	uiUpperCamera
	{
		get
		{
			return m_uiCameras[1];
		}
	}
	
	/// <summary>
	/// ui 的音效控制器
	/// </summary>
	/// <value>XAudio 的物件</value>
	/// <returns>XAudio</returns>
	public XAudio uiAudio
	{
		get
		{
			return _m_audio;
		}
	}
	
	/// <summary>
	/// 取得主要的畫面操作器
	/// </summary>
	/// <value></value>
	/// <returns></returns>
	public XMainPanelOperator mainPanelOperator
	{
		get
		{
			return _m_mainPanelOp;
		}
	}
	#endregion PROPERTIES
	//--------------------------------------------------------------------------
	//implement parent's virtual function:
	#region IMPLEMENT_PARENT'S_VIRTUAL_FUNCTION
	protected void Awake()
	{
		//取得這個 gameObject 底下所有的相機
		m_uiCameras = GetComponentsInChildren<Camera>();
		
		// UIManager and XAudio are read from this same object.
		_m_uiManager = GetComponent<UIManager>();
		
		// GameObject.Find only matches an active object named exactly "MainPanelOperator"; if none
		// exists the GetComponent call throws.
		_m_mainPanelOp = GameObject.Find("MainPanelOperator").GetComponent<XMainPanelOperator>();
		
		_m_audio = GetComponent<XAudio>();
	}
	
	protected void Update()
	{
	}
	#endregion IMPLEMENT_PARENT'S_VIRTUAL_FUNCTION
	//--------------------------------------------------------------------------
	//protected & private :
    #region MEMBER_VARIABLE
	Camera[] 				m_uiCameras;
	UIManager  				_m_uiManager;
	XMainPanelOperator 		_m_mainPanelOp;
	XAudio					_m_audio;
	#endregion 	MEMBER_VARIABLE
}
#endregion XUI.cs

#region XUIButtonTrigger.cs
public class XUIButtonTrigger : MonoBehaviour
{
	public GameObject m_Target;
	/// <summary>
	/// Method invoked on m_Target by name, with m_arg as its single argument.
	/// </summary>
	public string 	m_MethodName;
	public object	m_arg;
	// Use this for initialization
	void Start () 
	{
		// Takes over the parent UIButton's click, so the parent must have a UIButton; the method
		// is named as a string, so renaming Trigger breaks the link.
		UIButton button = transform.parent.gameObject.GetComponent<UIButton>();
		button.scriptWithMethodToInvoke = this;
		button.methodToInvoke = "Trigger";
	}
	// Update is called once per frame
	void Update () 
	{
	}
		
	public void Trigger()
	{
		// SendMessage calls every matching method on the target's components, and logs an error if
		// none takes the name.
		m_Target.SendMessage(m_MethodName, m_arg);	
	}
}
#endregion XUIButtonTrigger.cs

#region XVirtualGamePad.cs
/// <summary>
/// Serializable so the nested fields show up and can be edited in the inspector of XVirtualGamePad.
/// </summary>
[System.Serializable]
public class XPanelContainer
{
    public XButton[]            m_buttons;
    public XDirectionPadEX      m_directionEXPad;
	public string				m_tag = string.Empty;
}

/// <summary>
/// 虛擬的 GamePad 腳本 ，此 script 必須放在 XVirtualGamePad 的 Panel 底下
/// </summary>
[AddComponentMenu("ProjectX/UI/XVirtualGamePad")]
public class XVirtualGamePad : MonoBehaviour
{
	private Vector3 _m_directionPad = Vector3.zero;
	/// <summary>
	/// Holds one XButtonState per XGamePadButtonType value, all added in Awake.
	/// </summary>
	private Dictionary<XGamePadButtonType, XButtonState> _m_buttonStateTable = new Dictionary<XGamePadButtonType, XButtonState>();
    public XButton m_skillBut;
    public XButton m_pauseBut;
    /// <summary>
    /// The touch count seen last frame and a timer; Update uses them to show or hide the pause
    /// button by itself.
    /// </summary>
    private int _m_preTouchCount = 0;
    private float _m_touchCountTimeCount = 0.0f;
	private bool _m_pause = false;
	private bool _m_isEnable = true;
    private bool _m_isShowPauseBut = true;
	
    public XPanelContainer m_panelContainer = new XPanelContainer();

	/// <summary>
	/// 判定是否可用
	/// </summary>
	/// <value>true: 可用 false: 不可用</value>
	public bool turnOn
	{
		get
		{
			return _m_isEnable;
		}
		set
		{
			// Turning the pad off deactivates its whole hierarchy, which runs OnDisable and clears
			// every button state.
			_m_isEnable = value;
			if(_m_isEnable)
				gameObject.SetActiveRecursively(true);
			else
				gameObject.SetActiveRecursively(false);
		}
	}
	
	public bool Pause
	{
		get{ return _m_pause; }
		// While true, button events are ignored but the pad stays active, unlike turnOn.
		set{ _m_pause = value;}
	}

    public void ShowPauseBut(bool enable)
    {
        // Remembered so that Update stops showing or hiding the pause button on its own while this
        // is false.
        _m_isShowPauseBut = enable;
        if (m_pauseBut != null)
        {
            m_pauseBut.gameObject.active = enable;
        }
    }

    /// <summary>
    /// 取得方向鍵
    /// </summary>
    /// <returns></returns>
    public Vector3 GetDirectionPad()
    {
        return m_panelContainer.m_directionEXPad.movingDir;
	}

    /// <summary>
    /// 取得指定按鍵狀態
    /// </summary>
    /// <param name="but">按鍵</param>
    /// <returns></returns>
    public bool GetButton(XGamePadButtonType but)
    {
        // Every enum value gets an entry in Awake, so lookups are valid only once Awake has run.
        return _m_buttonStateTable[but].m_hold;
    }

    /// <summary>
    /// 取得指定按鍵按下狀態
    /// </summary>
    /// <param name="but">按鍵</param>
    /// <returns></returns>
    public bool GetButtonDown(XGamePadButtonType but)
    {
        // True only in the frame of the press, because LateUpdate clears it at the end of each
        // frame.
        return _m_buttonStateTable[but].m_down;
    }

    /// <summary>
    /// 取得指定按鍵放開狀態
    /// </summary>
    /// <param name="but">按鍵</param>
    /// <returns></returns>
    public bool GetButtonUp(XGamePadButtonType but)
    {
        return _m_buttonStateTable[but].m_up;
    }

	/// <summary>
	/// Change the Icon of the XButton
	/// </summary>
	/// <param name="but"></param>
	/// <param name="index"></param>
	/// <returns>If the button doesn't exist will return false,otherwise return true</returns>
	public bool SwitchButtonIcon(XGamePadButtonType but , int index)
	{
        // The first button with the matching type decides the result; returns false when no button
        // has that type.
        foreach(XButton but2 in m_panelContainer.m_buttons)
		{
			if(but2.m_gamePadType == but)
			{
				return but2.SwitchIcon( index );
			}
		}
		
		return false;
	}
	
	public void ChangeMPCallback(XUnit sender, int currentMP, int maxMP)
	{
        if (m_skillBut != null)
        {
		    // The skill button flashes once MP reaches its maximum; for example, 100 of 100
		    // flashes and 99 of 100 does not.
		    if( currentMP >= maxMP )
		    {
		    	m_skillBut.flashing = true;        
		    }
		    else
		    {
		    	m_skillBut.flashing = false;
		    }
	    }
	}	
	
	
	
	
	#region 	METHOD
	#endregion 	METHOD
	//--------------------------------------------------------------------------
	//public function :
	#region PROPERTIES
	#endregion PROPERTIES
	#region EVENT HANDLING FUNCTION
	#endregion EVENT HANDLING FUNCTION
	//--------------------------------------------------------------------------
	//implement parent's virtual function:
	#region IMPLEMENT_PARENT'S_VIRTUAL_FUNCTION
	
	protected void Awake()
    {
        foreach (XButton but in m_panelContainer.m_buttons)
		{
			// Every container button sends its input events to the same handler, which tells
			// buttons apart by m_gamePadType.
			but.AddInputDelegate(InputControlButtonDelegate);
		}       
        // Fills the table so GetButton, GetButtonDown and GetButtonUp never miss a key.
        System.Array types = System.Enum.GetValues(typeof(XGamePadButtonType));
        foreach(XGamePadButtonType type in types)
        {
            _m_buttonStateTable.Add(type, new XButtonState());
        }
    }

	protected void Update()
	{
        if (_m_isShowPauseBut && m_pauseBut != null)
        {
            // The timer restarts whenever touching starts or stops, so each phase is timed from
            // its beginning.
            if ((_m_preTouchCount > 0 && Input.touchCount == 0) || (_m_preTouchCount == 0 && Input.touchCount > 0))
            {
                _m_touchCountTimeCount = 0.0f;
            }
            if (Input.touchCount == 0)
            {
                // After 0.5s with no touch the pause button is shown; at about 60 fps that is
                // roughly 30 frames. The timer then restarts and keeps cycling.
                if (_m_touchCountTimeCount >= 0.5f)
                {
                    if (!m_pauseBut.gameObject.active)
                    {
                        m_pauseBut.gameObject.active = true;
                    }
                    _m_touchCountTimeCount = 0.0f;
                }
                else
                {
                    _m_touchCountTimeCount += Time.deltaTime;
                }
            }
            else
            {
                // After 2s of continuous touching the pause button is hidden again.
                if (_m_touchCountTimeCount >= 2.0f)
                {
                    if (m_pauseBut.gameObject.active)
                    {
                        m_pauseBut.gameObject.active = false;
                    }
                    _m_touchCountTimeCount = 0.0f;
                }
                else
                {
                    _m_touchCountTimeCount += Time.deltaTime;
                }
            }

            // Saved so the next frame can tell whether touching just started or stopped.
            _m_preTouchCount = Input.touchCount;
        }
	}
	
	protected void LateUpdate()
	{
        // Down, up and hold last for one frame; m_checkHold is left untouched, so hold tracking
        // spans frames.
        foreach (XButtonState state in _m_buttonStateTable.Values)
        {
            state.Clear();
        }
    }
	
	protected void OnDisable()
	{
		_m_directionPad = Vector3.zero;
		// LateUpdate does not run while disabled, so a press read just before (such as MENU,
		// which disables the pad) is cleared here rather than read again after it comes back.
		foreach (XButtonState state in _m_buttonStateTable.Values)
		{
			state.Clear();
		}
	}
    #endregion IMPLEMENT_PARENT'S_VIRTUAL_FUNCTION
    
	#region EVENT HANDLING INTERFACE
	private void InputControlButtonDelegate(XBaseButton but, ref POINTER_INFO ptr)
	{
		// Events are dropped while the pad is turned off or paused, so no state builds up during a
		// pause.
		if(!_m_isEnable)
		   return;
		if(Pause)
           return;
           
        XGamePadButtonType type = but.m_gamePadType;
        // A press marks down and starts hold tracking.
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
        {
            XButtonState state = _m_buttonStateTable[type];
            state.m_down = true;
            state.m_checkHold = true;
        }
        else if (ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF || ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            XButtonState state = _m_buttonStateTable[type];
            state.m_up = true;
            state.m_checkHold = false;
        }
        else
        {
            // Any other event, such as a move, sets m_hold only while a press is being tracked;
            // since LateUpdate clears m_hold, GetButton is true only in frames where such an event
            // arrived.
            if(_m_buttonStateTable[type].IsHold())
                _m_buttonStateTable[type].m_hold= true;
        }    
	}
	#endregion EVENT HANDLING INTERFACE
}
#endregion XVirtualGamePad.cs

#region XButtonState.cs
/// <summary>
/// Per-button input flags that XVirtualGamePad writes from button events and clears every frame.
/// </summary>
public class XButtonState
{
    public bool m_hold;
    public bool m_down;
    public bool m_up;
    /// <summary>
    /// Not reset by Clear; it stays set from a press until the matching release.
    /// </summary>
    public bool m_checkHold;
    public XButtonState()
    {
        // m_checkHold keeps its default of false, so a new state is not tracking a hold.
        Clear();
    }
    public void Clear()
    {
        m_hold = false;
        m_down = false;
        m_up = false;
    }
    public bool IsHold()
    {
        // Reports whether a press is being tracked, not the per-frame m_hold flag.
        return m_checkHold;
    }
}
#endregion XButtonState.cs
