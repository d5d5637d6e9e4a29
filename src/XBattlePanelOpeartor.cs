/*
 * Battle-screen panel operator that caches the child XHUD and, in Awake, registers itself as the
 * main panel operator's battle operator.
 */
using UnityEngine;

[AddComponentMenu("ProjectX/UI/XBattlePanelOpeartor")]
public class XBattlePanelOpeartor : XBasePanelOperator 
{
    private XHUD _m_hud;

    public XHUD hud
    {
        get
        {
            return _m_hud;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        _m_hud = GetComponentInChildren<XHUD>();

        XMain.instance.ui.mainPanelOperator.battlePanelOperator = this;
    }
}
