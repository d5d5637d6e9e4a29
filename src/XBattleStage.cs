/*
 * Battle stage. It starts inactive; on StartUp it brings in LoadingPanel and waits for that
 * panel's transition before loading the battle scene. While loading, _Update copies the base class
 * progress into the loading bar until the state returns to NON. The fake camera is hidden on the
 * first loading step and shown again when the stage stops. Disabling the stage resets the bar to
 * zero.
 */
using UnityEngine;


[AddComponentMenu("ProjectX/Stage/XBattleStage")]
public class XBattleStage : XBaseStage {
    //-------------------------------------------------------------------------
    public void SwitchScene() {
        XMain.instance.ui.mainPanelOperator.BringInPanel( EPanels.LoadingPanel );
        
        XMain.instance.ui.mainPanelOperator.currentPanelInstance.AddTempTransitionDelegate( LoadingPanelTransitionComplete );
    }

    //-------------------------------------------------------------------------
    protected void Start() {
        // XStageManager creates stage objects active; this switches them off until StartUp turns
        // them on.
        gameObject.active = false;
    }

    //-------------------------------------------------------------------------
    protected override void _StartUp() {
        SwitchScene();
    }

    protected override void _ReadyForLoadScene() {
        // Runs on the first Update after LoadScene; the fake camera then stays off until _Stop.
        XMain.instance.m_fakeCamera.gameObject.active = false;
    }

    //-------------------------------------------------------------------------
    protected override void _Stop() {
        XMain.instance.m_fakeCamera.gameObject.active = true;
    }

    //-------------------------------------------------------------------------
    protected void OnDisable() {
        XLoadingPanelOperator loadingPanelOperator = XMain.instance.ui.mainPanelOperator.loadingPanelOperator;
        if ( loadingPanelOperator != null ) {
            // Empties the bar so the next load starts from zero.
            loadingPanelOperator.loadingBar.Value = 0f;
        }
    }

    //-------------------------------------------------------------------------
    protected override void _Update() {
        if ( _m_showLoadingProgres ) {
            if ( loadingStage != LoadingState.NON ) {
                XLoadingPanelOperator loadingPanelOperator = XMain.instance.ui.mainPanelOperator.loadingPanelOperator;
                if ( loadingPanelOperator != null ) {
                    loadingPanelOperator.loadingBar.Value = loadingProgress;
                }
            } else {
                _m_showLoadingProgres = false;
            }
        }
    }

    private void LoadingPanelTransitionComplete( UIPanelBase panel, EZTransition transition ) {
        if ( panel.name == "LoadingPanel" || panel.name == "LoadingPanel(Clone)" ) {
            if ( transition.name == "Bring In Forward" || transition.name == "Bring In Back" ) {
                // The scene load starts only after the loading panel is fully in.
                LoadScene( XMain.instance.commonData.m_battleScene );
                _m_showLoadingProgres = true;
                
            }
        }
    }

	//-------------------------------------------------------------------------
	// Private member data:
    //-------------------------------------------------------------------------
    
    private bool _m_showLoadingProgres = false;

}
