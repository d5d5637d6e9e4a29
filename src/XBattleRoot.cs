/*
 * Root object of the battle scene, reachable as a static singleton. It ties the scene's audio,
 * player controller, director and rule manager to the battle stage's lifecycle. Awake finds those
 * components and subscribes to the stage's stop, level-done and scene-done events. When the scene
 * is done it starts audio, prepares player data and brings in BattlePanel. When that panel
 * finishes its bring-in transition, the root hands the player to the controller and director,
 * prepares the rules and shows the help window with the gamepad paused; closing help starts play.
 * Stopping the stage clears managers, unsubscribes, stops audio and destroys the root.
 */
using UnityEngine;


[AddComponentMenu("ProjectX/Root/XBattleRoot")]
public class XBattleRoot : MonoBehaviour {
    //-------------------------------------------------------------------------
    public static XBattleRoot instance { // singleton instance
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
    public XPlayerController playerController {
        get {
            return _m_playerController;
        }
    }

    //-------------------------------------------------------------------------
    public XDirector director {
        get {
            return _m_director;
        }
    }

    //-------------------------------------------------------------------------
    public XGameRuleManager gameRuleManager {
        get {
            return _m_gameRuleManager;
        }
        set {
            _m_gameRuleManager = value;
        }
    }


    //-------------------------------------------------------------------------
    public void AddChild( GameObject GO ) {
        // Objects parented under the root are destroyed with it when StopStage destroys the root.
        GO.transform.parent = this.transform;
    }

    //-------------------------------------------------------------------------
    public void RemoveChild( GameObject GO ) {
        // Only unparents objects this root holds; anything under another parent is left alone.
        if ( GO.transform.parent == this.transform ) {
            GO.transform.parent = null;
        }
    }

    //-------------------------------------------------------------------------
    protected void Awake() {
        //stupt components
        _m_audio = GetComponent<XAudio>();
        // The controller and rule manager may sit on child objects, while audio and director are
        // looked up on the root itself.
        _m_playerController = GetComponentInChildren<XPlayerController>();
        _m_director = GetComponent<XDirector>();
        _m_gameRuleManager = GetComponentInChildren<XGameRuleManager>();

        // The cast relies on the manager holding an XBattleStage for BATTLE_STAGE, which
        // XStageManager sets up by class name in its Awake.
        XBattleStage stage = (XBattleStage)XMain.instance.stageMaanger.GetStage( GameStage.BATTLE_STAGE );
        stage.m_stopEvent += new XBaseStage.StopHandler( this.StopStage );
        stage.m_loadLevelDoneEvent += new XBaseStage.LoadLevelDoneHandler( this.LoadLevelDone );
        stage.m_loadSceneDoneEvent += new XBaseStage.LoadSceneDoneHandler( this.LoadSceneDone );

        // Set last, after the subscriptions; until then, instance still returns its earlier value.
        _m_instance = this;
    }

    //-------------------------------------------------------------------------
    protected void Update() {
     
    }

    //-------------------------------------------------------------------------
    protected void OnDestroy() {
        // The hero is unhooked when the battle goes, not when its stage stops, so the enemies that
        // still run in that frame find it; the unequip callbacks of its own OnDestroy then do not
        // reach the HUD and rule manager being torn down.
        playerController.target = null;
    }


    //-------------------------------------------------------------------------
    private void StopStage() {
        // Clears rule, buff and SFX state while this root's references are still valid, before it
        // is destroyed.
        _m_gameRuleManager.ClearAll();
        XMain.instance.buffManager.ClearAll();
        XMain.instance.sfxManager.ClearAll();


        XBattleStage stage = (XBattleStage)XMain.instance.stageMaanger.GetStage( GameStage.BATTLE_STAGE );
        // Removing with a new delegate works because C# delegates compare equal by target and
        // method.
        stage.m_stopEvent -= new XBaseStage.StopHandler( this.StopStage );
        stage.m_loadLevelDoneEvent -= new XBaseStage.LoadLevelDoneHandler( this.LoadLevelDone );
        stage.m_loadSceneDoneEvent -= new XBaseStage.LoadSceneDoneHandler( this.LoadSceneDone );
        if ( xAudio ) {
            xAudio.Stop();
            xAudio.StopAmbinent();
        }

        // Destroy takes effect at the end of the frame, so OnDestroy and its controller unhook run
        // after this handler returns.
        Destroy( this.gameObject );
    }

    //-------------------------------------------------------------------------
    private void LoadLevelDone() {
    }

    //-------------------------------------------------------------------------
    private void LoadSceneDone() {
        if ( xAudio != null ) {
            xAudio.Play();
            xAudio.PlayAmbinent();
    
        }
        // Player data is prepared before the panel comes in, so gameRuleManager.player is set when
        // the transition callback binds it.
        gameRuleManager.PreparePlayerData();
        XMain.instance.ui.mainPanelOperator.BringInPanel( EPanels.BattlePanel ) ;
        // The callback is registered on the panel instance just brought in, so it hears that
        // panel's transitions.
        XMain.instance.ui.mainPanelOperator.currentPanelInstance.AddTempTransitionDelegate( TransBattlePanelFinish );
    }

    private void TransBattlePanelFinish( UIPanelBase panel, EZTransition transition ) {
        // Instantiated copies carry Unity's "(Clone)" suffix, so both the prefab name and an
        // instance name are accepted.
        if ( panel.name == "BattlePanel" || panel.name == "BattlePanel(Clone)" ) {
            if ( transition.name == "Bring In Forward" || transition.name == "Bring In Back" ) { 
                //initialize all game game system.
                if ( gameRuleManager.player != null ) {
                    playerController.target = gameRuleManager.player;
                    director.takeTarget = gameRuleManager.player;
                }
                playerController.enableGamePad = true;
                playerController.enabled = true;
                gameRuleManager.Prepare();
                XMain.instance.ui.mainPanelOperator.battlePanelOperator.hud.helpWindow.Show( true );
                XMain.instance.ui.mainPanelOperator.battlePanelOperator.hud.helpWindow.SetTemplateOnCloseDelegate( OnHelpClose );
                // The gamepad stays paused while the help window is open; OnHelpClose releases it.
                XMain.instance.ui.mainPanelOperator.battlePanelOperator.hud.virtualGamePad.Pause = true;

            }
        }
    }

    private void OnHelpClose() {
        // Rules start only once help is closed; input resumes right after.
        gameRuleManager.Play( 0 );
        XMain.instance.ui.mainPanelOperator.battlePanelOperator.hud.virtualGamePad.Pause = false;
        instance.playerController.enableGamePad = true;
     
    }

	//-------------------------------------------------------------------------
	// Private member data:
    //-------------------------------------------------------------------------
    private static XBattleRoot _m_instance = null;
    private XAudio _m_audio;
    private XPlayerController _m_playerController;
    private XDirector _m_director;
    private XGameRuleManager _m_gameRuleManager;
}
