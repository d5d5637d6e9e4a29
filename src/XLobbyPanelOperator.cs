/*
 * Handles the lobby buttons: switching the game stage to battle or login, and bringing in
 * sub-panels through the inherited panel manager. It registers itself with the main panel operator
 * and keeps its money label in step with XCommonData through m_costMoneyEvent.
 */
using UnityEngine;

[AddComponentMenu("ProjectX/UI/XLobbyPanelOperator")]
public class XLobbyPanelOperator : XBasePanelOperator {

    /// <summary>
    /// selected chars
    /// </summary>
    public XCharLoader m_charLoader;

    /// <summary>
    /// PLAY button
    /// </summary>
    public GameObject m_PlayButton;

    /// <summary>
    /// Money
    /// </summary>
    public SpriteText m_Money;

    private XCharPropPanelOperator m_CharPropPanel;

    public void ToBattleStage()
    {
        // Characters are unloaded and the battle scene name set before the stage is switched.
        m_charLoader.UnLoadChars();

        XMain.instance.commonData.m_battleScene = "Prototype";
        XMain.instance.stageMaanger.stage = GameStage.BATTLE_STAGE;
    }

    public void BackToLogin()
    {
        XMain.instance.stageMaanger.stage = GameStage.LOGIN_STAGE;
    }

    public void BackToScene()
    {
        _m_panelManager.BringIn(0);
    }

    public void gotoCharProp()
    {
        _m_panelManager.BringIn(1);

        // Panel 1 is brought in before its operator's OnBringIn runs; then the loader shows the
        // character of the current data slot.
        m_CharPropPanel.OnBringIn();

        int slotIndex = XMain.instance.commonData.m_currentSlotDataIndex;          

        m_charLoader.ShowSelectedChar(slotIndex);
    }

    protected override void Awake()
    {
        base.Awake();
        XMain.instance.ui.mainPanelOperator.lobbyPanelOperator = this;

        XMain.instance.commonData.m_costMoneyEvent += new XCommonData.CostMoneyHandler(CostMoneyHandler);
        m_Money.Text = XMain.instance.commonData.totalMoney.ToString();

        m_CharPropPanel = GetComponentInChildren<XCharPropPanelOperator>();

    }

    protected void OnDestroy()
    {
        XMain.instance.commonData.m_costMoneyEvent -= new XCommonData.CostMoneyHandler(CostMoneyHandler);
    }

    protected void OnEnable()
    {
        _m_panelManager.BringIn(0);
    }

    private void CostMoneyHandler(int totalMoney)
    {
        // The argument is ignored; the label is read back from commonData.totalMoney.
        m_Money.Text = XMain.instance.commonData.totalMoney.ToString();
    }
}
