/*
 * Lobby stage. It starts inactive; StartUp brings in LoadingPanel and, once that panel's bring-in
 * transition ends, loads the lobby scene. It then mirrors the base class loading progress into the
 * loading bar until loading returns to NON. Unlike the battle stage, it leaves the fake camera
 * alone and does no work on stop.
 */
using UnityEngine;


[AddComponentMenu("ProjectX/Stage/XLobbyStage")]
public class XLobbyStage : XBaseStage {
    //-------------------------------------------------------------------------
    protected void Start() {
        gameObject.active = false;
    }

    //-------------------------------------------------------------------------
    protected override void _StartUp() {
        XMain.instance.ui.mainPanelOperator.BringInPanel( EPanels.LoadingPanel );
        XMain.instance.ui.mainPanelOperator.currentPanelInstance.AddTempTransitionDelegate( LoadingPanelTransitionComplete );
    }

    //-------------------------------------------------------------------------
    protected override void _Update() {
        if ( _m_showLoadingProgres ) {
            // NON means the load has finished, so the display flag is dropped and the bar keeps
            // the last value written.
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

    //-------------------------------------------------------------------------
    protected override void _Stop() {

    }

    private void LoadingPanelTransitionComplete( UIPanelBase panel, EZTransition transition ) {
        if ( panel.name == "LoadingPanel" || panel.name == "LoadingPanel(Clone)" ) {
            if ( transition.name == "Bring In Forward" || transition.name == "Bring In Back" ) {
                // The load starts only once the loading panel is fully in.
                LoadScene( XMain.instance.commonData.m_lobbyScene );
                _m_showLoadingProgres = true;
                
            }
        }
    }

	//-------------------------------------------------------------------------
	// Private member data:
    //-------------------------------------------------------------------------
 
    private bool _m_showLoadingProgres = false;
}
