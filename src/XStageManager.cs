/*
 * Owns one stage object per GameStage value and switches between them. Awake creates a child
 * GameObject for each value except DEFAULT_STAGE, adds the matching stage component by class name
 * and stores it in a list in enum order. GetStage and the stage setter index that list by the
 * enum's integer value. Setting stage stops the current stage and starts the new one.
 */
using UnityEngine;

using System.Collections.Generic;
using System;

[AddComponentMenu("ProjectX/Manager/XStageManager")]
public class XStageManager : MonoBehaviour {
    //-------------------------------------------------------------------------
    public GameStage stage {
        get {
            return _m_curStage;
        }
        set {
            if ( _m_curStage != GameStage.DEFAULT_STAGE ) {
                // Setting the same stage again stops and restarts it; setting DEFAULT_STAGE only
                // stops the current one.
                _m_stageList[(int)_m_curStage].Stop();
            }
            _m_curStage = value;
            if ( _m_curStage != GameStage.DEFAULT_STAGE ) {
                _m_stageList[ (int)_m_curStage ].StartUp();

            }
        }
    }

    //-------------------------------------------------------------------------
    public XBaseStage GetStage( GameStage stage ) {
        if ( stage != GameStage.DEFAULT_STAGE ) {
            // Indexing by (int)stage requires the non-default GameStage values to be 0, 1, 2 and
            // so on. Only then do they line up with the order Awake filled the list in, which is
            // the value order Enum.GetValues returns.
            return _m_stageList[ (int)stage ];
        }
        return null;
    }

    //-------------------------------------------------------------------------
    protected void Awake() {
        Array GameStageList = Enum.GetValues( typeof( GameStage ) );
        foreach ( GameStage gameStage in GameStageList ) {
            if ( gameStage != GameStage.DEFAULT_STAGE ) {
                GameObject gameObject = new GameObject();
                gameObject.name = gameStage.ToString(); //name of game object

                //we set this GameObject the child of XStageManager
                gameObject.transform.parent = this.transform;

                //We add a game stage script to this GameObject and keep it's reference.
                XBaseStage stage = gameObject.AddComponent( ConvertEnumToClassName( gameStage ) ) as XBaseStage;
                _m_stageList.Add( stage );


            }
        }
    }

    //-------------------------------------------------------------------------
    private string ConvertEnumToClassName( GameStage stage ) {
        // Example: LOBBY_STAGE gives "XLobbyStage", the class added to that stage's object.
        switch ( stage ) {
            case GameStage.LOGIN_STAGE:
                return "XLoginStage";
            case GameStage.LOBBY_STAGE:
                return "XLobbyStage";
            case GameStage.BATTLE_STAGE:
                return "XBattleStage";
        }
        return string.Empty;
    }

	//-------------------------------------------------------------------------
	// Private member data:
    //-------------------------------------------------------------------------
    private GameStage _m_curStage = GameStage.DEFAULT_STAGE;
    private List<XBaseStage> _m_stageList = new List<XBaseStage>();

}
