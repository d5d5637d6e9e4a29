/*
 * Login stage. It starts inactive; StartUp shows LoginPanel at once and starts loading the login
 * scene directly, without waiting for a loading panel and without showing progress.
 */
using UnityEngine;


[AddComponentMenu("ProjectX/Stage/XLoginStage")]
public class XLoginStage : XBaseStage {
    //-------------------------------------------------------------------------
    protected void Start() {
        gameObject.active = false;
    }

    //-------------------------------------------------------------------------
    protected override void _StartUp() {
        XMain.instance.ui.mainPanelOperator.BringInPanelImmediate( EPanels.LoginPanel );
        // The panel is up before LoadScene, so it covers the load. The base class still tracks
        // progress, but nothing displays it.
        LoadScene( XMain.instance.commonData.m_loginScene ); 
    }

    //-------------------------------------------------------------------------
    protected override void _Update() {
    }

    //-------------------------------------------------------------------------
    protected override void _Stop() {

    }

    private void LoginPanelTransitionComplete( UIPanelBase panel, EZTransition transition ) {
        if ( panel.name == "LoginPanel" || panel.name == "LoginPanel(Clone)" ) {
            if ( transition.name == "Bring In Forward" ) {
             
            } else if ( transition.name == "Bring In Back" ) {
           
            }
        }
    }

	//-------------------------------------------------------------------------
	// Private member data:
    //-------------------------------------------------------------------------
 
}
