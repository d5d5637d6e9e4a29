/*
 * Root of the login scene, reachable as a static singleton, that binds the scene's audio to the
 * login stage. Awake subscribes to the stage's stop, level-done and scene-done events. Stopping
 * the stage unsubscribes, stops both audio sources and destroys the root together with its
 * children.
 */
using UnityEngine;


[AddComponentMenu("ProjectX/Root/XLoginRoot")]
public class XLoginRoot : MonoBehaviour {
    //-------------------------------------------------------------------------
    public static XLoginRoot instance { // singleton instance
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
        // Children parented here are destroyed with the root.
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

        // The cast requires XStageManager to hold an XLoginStage for LOGIN_STAGE and to have run
        // its Awake first.
        XLoginStage stage = (XLoginStage)XMain.instance.stageMaanger.GetStage( GameStage.LOGIN_STAGE );
        stage.m_stopEvent += new XBaseStage.StopHandler( this.StopStage );
        stage.m_loadLevelDoneEvent += new XBaseStage.LoadLevelDoneHandler( this.LoadLevelDone );
        stage.m_loadSceneDoneEvent += new XBaseStage.LoadSceneDoneHandler( this.LoadSceneDone );

        _m_instance = this;
    }

    //-------------------------------------------------------------------------
    protected void StopStage() {
        XLoginStage stage = (XLoginStage)XMain.instance.stageMaanger.GetStage( GameStage.LOGIN_STAGE );
        // New delegate instances match the ones added in Awake because delegates compare by target
        // and method.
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
    }

	//-------------------------------------------------------------------------
	// Private member data:
    //-------------------------------------------------------------------------
    private static XLoginRoot _m_instance = null;
    private XAudio      _m_audio;
}
