/*
 * Root of the lobby scene, reachable as a static singleton, that binds the scene's audio to the
 * lobby stage. Awake subscribes to the stage's stop, level-done and scene-done events. When the
 * scene is done it starts audio and brings in LobbyPanel without a transition. When the stage
 * stops it unsubscribes, stops audio and destroys itself along with its children.
 */
using UnityEngine;


[AddComponentMenu("ProjectX/Root/XLobbyRoot")]
public class XLobbyRoot : MonoBehaviour {
    //-------------------------------------------------------------------------
    public static XLobbyRoot instance { // singleton instance
        get {
            return _m_instance;
        }
    }

    //-------------------------------------------------------------------------
    public XAudio xAudio {
        get {
            return _m_audio;
        }
    }

    //-------------------------------------------------------------------------
    public void AddChild( GameObject GO ) {
        // Objects parented here are destroyed with the root when StopStage runs.
        GO.transform.parent = this.transform;
    }

    //-------------------------------------------------------------------------
    public void RemoveChild( GameObject GO ) {
        if ( GO.transform.parent == this.transform ) {
            GO.transform.parent = null;
        }
    }

    //-------------------------------------------------------------------------
    protected void Awake() {
        _m_audio = GetComponent<XAudio>();

        // GetStage indexes the manager's list, so XStageManager must have run its Awake before
        // this root does.
        XLobbyStage stage = (XLobbyStage)XMain.instance.stageMaanger.GetStage( GameStage.LOBBY_STAGE );
        stage.m_stopEvent += new XBaseStage.StopHandler( this.StopStage );
        stage.m_loadLevelDoneEvent += new XBaseStage.LoadLevelDoneHandler( this.LoadLevelDone );
        stage.m_loadSceneDoneEvent += new XBaseStage.LoadSceneDoneHandler( this.LoadSceneDone );

        _m_instance = this;
    }

    //-------------------------------------------------------------------------
    protected void StopStage() {
        XLobbyStage stage = (XLobbyStage)XMain.instance.stageMaanger.GetStage( GameStage.LOBBY_STAGE );
        // Delegates compare by target and method, so these new instances remove the ones added in
        // Awake and the stage stops calling this root.
        stage.m_stopEvent -= new XBaseStage.StopHandler( this.StopStage );
        stage.m_loadLevelDoneEvent -= new XBaseStage.LoadLevelDoneHandler( this.LoadLevelDone );
        stage.m_loadSceneDoneEvent -= new XBaseStage.LoadSceneDoneHandler( this.LoadSceneDone );

        // Unity's bool conversion on the component is false for a missing or destroyed XAudio.
        if ( xAudio ) {
            xAudio.Stop();
            xAudio.StopAmbinent();
        }

        Destroy( this.gameObject );
    }

    //-------------------------------------------------------------------------
    protected void LoadLevelDone() {
    }

    //-------------------------------------------------------------------------
    protected void LoadSceneDone() {
        if ( xAudio != null ) {
            xAudio.Play();
            xAudio.PlayAmbinent();
        }

        // An immediate bring-in skips the panel transition, so no transition callback is
        // registered here.
        XMain.instance.ui.mainPanelOperator.BringInPanelImmediate( EPanels.LobbyPanel );

    }

    private void LobbyPanelTransitionComplete( UIPanelBase panel, EZTransition transition ) {
        if ( panel.name == "LobbyPanel" || panel.name == "LobbyPanel(Clone)" ) {
            if ( transition.name == "Bring In Forward" ) {
               
            } else if ( transition.name == "Bring In Back" ) {
            }
        }
    }

    void Start() {
      
    }

    //-------------------------------------------------------------------------
    // public data members:
    //-------------------------------------------------------------------------
    public UIPanelManager m_LobbyPanelManager;

	//-------------------------------------------------------------------------
	// Private member data:
    //-------------------------------------------------------------------------
    private static XLobbyRoot _m_instance = null;
    private XAudio      _m_audio;
}
