/*
 * Runs the login screen: slot buttons show each save slot's state, and picking a slot selects its
 * character, opens character creation, or asks through the shared message box whether to unlock
 * it. XSlotButtonSet maps a slot's state to a button icon and text. Message box answers return to
 * ButtonCheck or UnLock, which reuse SetupDataSlot and SetButton so the board and button match the
 * slot's new state. Pressing start flashes the start button, and Update switches to the battle
 * stage 1.5 seconds later.
 */
using UnityEngine;

[System.Serializable]
public class XSlotButtonSet
{ 
    public XButton m_slotBut;

    public void SetButton(XDataSlot slot)
    {
        if (m_slotBut == null)
        {
            XDebug.LogError("XSlotButtonSet.m_slotBut is null!");
            return;
        }

        // Icon 1 with text for a used slot, so level 5 shows "LV5"; icon 0 for an empty slot; icon
        // 2 with text hidden for any other state.
        if (slot.m_state == XDataSlot.State.USED)      // is a slot-pre-character
        {
            m_slotBut.SwitchIcon(1);
            m_slotBut.m_hideText = false;
            m_slotBut.text = "LV" + slot.m_level;
        }
        else
        {
            m_slotBut.m_hideText = true;

            if (slot.m_state == XDataSlot.State.EMPTY)     // is a empty slot
            {
                m_slotBut.SwitchIcon(0);
            }
            else                                        // is a locked slot
            {
                m_slotBut.SwitchIcon(2);
            }
        }        
    }
}

[AddComponentMenu("ProjectX/UI/XLoginPanelOpeartor")]
public class XLoginPanelOpeartor : XBasePanelOperator {

    /// <summary>
    /// 0 ~ 2 dynamic slot(usable slot)
    /// 3     default slot
    /// </summary>
    public XSlotButtonSet[] m_slotButSet;

    /// <summary>
    /// Show money total
    /// </summary>
    public SpriteText m_Money;

    public XStartPanelOperator m_StartPanel;

    public GameObject SelectFrame;

	private XCharBoardOperator _m_CharBoardOP;
    /// <summary>
    /// Last index passed to SetupDataSlot; UnLock reads it because the message box callback
    /// receives only a bool.
    /// </summary>
    private int _m_TargetSlotID;
	
    private string deleteChar = "Are you sure to delete this profile?";
    private string unlockSlot = "Cost 100000 to Play or not";

    /// <summary>
    /// The answer goes to ButtonCheck, which clears the current slot's character on yes and then
    /// hides the box.
    /// </summary>
    public void ShowClearCharBox()
    {                          
        // Show message box
        XMain.instance.ui.mainPanelOperator.messageBox.Show(true, ButtonCheck);
        XMain.instance.ui.mainPanelOperator.messageBox.message = deleteChar;
    }

    #region UI_METHODS
    /// <summary>
    /// Trigger slot 0
    /// </summary>
    public void TriggerSlot0()
    {
        SetupDataSlot(0);
    }

    /// <summary>
    /// Trigger slot 1
    /// </summary>
    public void TriggerSlot1()
    {
        SetupDataSlot(1);
    }

    /// <summary>
    /// Trigger slot 2
    /// </summary>
    public void TriggerSlot2()
    {
        SetupDataSlot(2);
    }

    /// <summary>
    /// Trigger slot 3
    /// </summary>
    public void TriggerSlot3()
    {
        SetupDataSlot(3);
    }

    public void BackToLoginScreen()
    {
        panelManager.BringIn(0);

        m_StartPanel.ShowStartButton();
    }

    public void GoToDataSlotScreen()
    {
        // Only click start button at first time!
        if(!_m_isStartButPress)
        {
            m_StartPanel.FlashingStartButSpeed(0.1f);

            // Update watches this flag; further presses are ignored until Update has switched the
            // stage and cleared it.
            _m_isStartButPress = true;            
        }
    }

    public void GoToOptionScreen()
    {
        panelManager.BringIn(2);
    }

    public void BackToOption()
    {
        panelManager.BringIn(2);
    }

    public void GoToCredits()
    {
        panelManager.BringIn(3);
    }

    
    /// <summary>
    /// Create Char button
    /// 
    /// reset the current data slot now
    /// 
    /// </summary>
    public void CreateChar()
    {
        int slotIndex = XMain.instance.commonData.m_currentSlotDataIndex;

        // The slot is reset and marked USED before SetupDataSlot, so that it takes the used branch
        // and switches the board to select mode.
        XMain.instance.commonData.ResetCurrentSlot();

        XDataSlot slot = XMain.instance.commonData.GetDataSolt(slotIndex);
        slot.m_state = XDataSlot.State.USED;

        SetupDataSlot(slotIndex);

        m_slotButSet[slotIndex].SetButton(slot);
    }

    public void ClearChar()
    {
        int slotIndex = XMain.instance.commonData.m_currentSlotDataIndex;

        XDataSlot slot = XMain.instance.commonData.GetDataSolt(slotIndex);

        if (slot != null)
        {
            // Marking the slot EMPTY makes SetupDataSlot open create mode for it, and SetButton
            // shows the empty icon.
            slot.m_state = XDataSlot.State.EMPTY;


            SetupDataSlot(slotIndex);

            m_slotButSet[slotIndex].SetButton(slot);
        }
        
    }
    #endregion
    
    public void NextStage()
    {
        XMain.instance.stageMaanger.stage = GameStage.LOBBY_STAGE;
    }

    public override void Init()
    {
        int startIndex = 0;
        if (panelManager.initialPanel != null)
        {
            startIndex = panelManager.initialPanel.index;
        }
        // The true argument includes inactive panels, so every panel except the start one is
        // deactivated whatever its current state.
        UIPanel[] panels = GetComponentsInChildren<UIPanel>(true);
        foreach (UIPanel panel in panels)
        {
            if (panel.index != startIndex)
            {
                panel.gameObject.SetActiveRecursively(false);
            }
        }
        panelManager.BringInImmediate(startIndex);
        // Each slot button shows the state loaded from the saved data.
        for (int i = 0; i < m_slotButSet.Length; i++)
        {
            m_slotButSet[i].SetButton(XMain.instance.commonData.GetDataSolt(i));
        }
    }

    protected override void Awake()
    {
        base.Awake();
        XMain.instance.ui.mainPanelOperator.loginPanelOperator = this;

        _m_CharBoardOP = GetComponentInChildren<XCharBoardOperator>();

        // Both subscriptions made here are removed in OnDestroy; the cast requires the LOGIN_STAGE
        // stage to be an XLoginStage.
        XMain.instance.commonData.m_costMoneyEvent += new XCommonData.CostMoneyHandler(CostMoneyHandler);
        m_Money.Text = XMain.instance.commonData.totalMoney.ToString();

        XLoginStage stage = (XLoginStage)XMain.instance.stageMaanger.GetStage(GameStage.LOGIN_STAGE);
        stage.m_loadSceneDoneEvent += new XBaseStage.LoadSceneDoneHandler(LoadSceneDone);

    }

    private bool _m_isStartButPress;
    private float _m_StartButFlashingTime;

    protected void Update()
    {
        if (_m_isStartButPress)
        {
            // At 60 frames per second the switch comes after about 90 frames, once 1.5 seconds
            // have accumulated.
            if (_m_StartButFlashingTime < 1.5F)
            {
                _m_StartButFlashingTime += Time.deltaTime;
            }
            else
            {
                // Dismiss all the panels
                panelManager.DismissImmediate();

                XMain.instance.commonData.m_battleScene = "Prototype";
                // Flag and timer are cleared afterwards, so a later press starts a fresh
                // 1.5-second wait.
                XMain.instance.stageMaanger.stage = GameStage.BATTLE_STAGE;

                _m_isStartButPress = false;
                _m_StartButFlashingTime = 0F;
            }
        }
    }

    protected void OnDestroy()
    {
        XMain.instance.commonData.m_costMoneyEvent -= new XCommonData.CostMoneyHandler(CostMoneyHandler);
        XLoginStage stage = (XLoginStage)XMain.instance.stageMaanger.GetStage(GameStage.LOGIN_STAGE);
        stage.m_loadSceneDoneEvent -= new XBaseStage.LoadSceneDoneHandler(LoadSceneDone);
    }

    private void CostMoneyHandler(int totalMoney)
    {
        // The argument is ignored; the text is read from commonData.totalMoney.
        m_Money.Text = XMain.instance.commonData.totalMoney.ToString();
    }

    #region PRIVATE_METHODS
    /// <summary>
    /// Setup character model with the given index of data slot
    /// </summary>
    private void SetupDataSlot(int index)
    {
        _m_TargetSlotID = index;

        // The frame sits at the button's position with z lowered by 10.
        SelectFrame.transform.position = m_slotButSet[index].m_slotBut.gameObject.transform.position + new Vector3(0F, 0F, -10F);

        XDataSlot slot = XMain.instance.commonData.GetDataSolt(index);
        // A null slot means GetDataSolt had no slot for this index.
        if (slot != null)
        {
            if (slot.m_state == XDataSlot.State.USED)      // 即保存有预角色
            {
                XMain.instance.commonData.SetCurrentDataSlot(index);

                _m_CharBoardOP.SelectCharMode();
            }
            else if (slot.m_state == XDataSlot.State.LOCKED)
            {
                // A locked slot does not become the current data slot here; UnLock continues once
                // the box is answered.
                XMain.instance.ui.mainPanelOperator.messageBox.Show(true, UnLock);
                XMain.instance.ui.mainPanelOperator.messageBox.message = unlockSlot;
            }
            else if (slot.m_state == XDataSlot.State.EMPTY)      // 空槽
            {
                XMain.instance.commonData.SetCurrentDataSlot(index);

                _m_CharBoardOP.CreateCharMode();
            }
        }
        else
        {
            XDebug.LogError("XLoginPanelOpeartor::SetupDataSlot: This slot " + index + " is out of range!!");
        }
    }

    private void ButtonCheck(bool ok)
    {
        if (ok)
        {
            ClearChar();
        }

        // The box is hidden whatever the answer.
        XMain.instance.ui.mainPanelOperator.messageBox.Show(false, null);
    }

    private void UnLock(bool ok)
    {
        if (ok)
        {
            XDataSlot slot = XMain.instance.commonData.GetDataSolt(_m_TargetSlotID);

            // A confirmed unlock only marks the slot EMPTY; rerunning SetupDataSlot then makes it
            // current and opens create mode.
            slot.m_state = XDataSlot.State.EMPTY;

            SetupDataSlot(_m_TargetSlotID);

            m_slotButSet[_m_TargetSlotID].SetButton(slot);
        }

        XMain.instance.ui.mainPanelOperator.messageBox.Show(false, null);
    }

    private void LoadSceneDone()
    {
        // Runs when the login stage reports its scene loaded; the camera is sized from the first
        // list item on the character board, so that list must hold at least one item.
        UIListItem item = _m_CharBoardOP.m_ListItems[0].GetComponent<UIListItem>();

        _m_CharBoardOP.m_charLoader.m_camera = XLoginRoot.instance.GetComponentInChildren<Camera>();

        _m_CharBoardOP.m_charLoader.m_camera.transform.localPosition = new Vector3(0, 1080, -250);

        _m_CharBoardOP.m_charLoader.SetUpCamera(_m_CharBoardOP.gameObject.transform.localPosition, item.width, item.height);
    }

    #endregion
}
