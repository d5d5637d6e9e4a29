/*
 * Base of every game stage: a component that is switched on and off as a whole and drives a scene
 * load through a fixed sequence of states. StartUp runs the subclass hook, then activates the
 * object. Stop raises m_stopEvent, runs its hook and deactivates the object. LoadScene calls
 * Application.LoadLevel and sets the LEVEL state. Each Update then moves one step along LEVEL,
 * LEVEL_PROGRESS, DATA and DATA_PROGRESS back to NON, raising a progress value that subclasses
 * display. It fires m_loadLevelDoneEvent on DATA and m_loadSceneDoneEvent at the end.
 */
using UnityEngine;

using System;

[AddComponentMenu("ProjectX/Stage/XBaseStage")]
public class XBaseStage : MonoBehaviour {
    //-------------------------------------------------------------------------
    public delegate void StopHandler();
    public delegate void LoadLevelDoneHandler();
    public delegate void LoadSceneDoneHandler();

    //-------------------------------------------------------------------------
    public event StopHandler m_stopEvent;
    public event LoadLevelDoneHandler m_loadLevelDoneEvent;
    public event LoadSceneDoneHandler m_loadSceneDoneEvent;

    //-------------------------------------------------------------------------
    public void StartUp() {
        _StartUp();
        // The subclass hook runs first, while the object is still inactive.
        gameObject.active = true;
    }

    //-------------------------------------------------------------------------
    public void Stop() {
        if ( m_stopEvent != null ) {
            // Raised before _Stop and deactivation, so listeners such as the scene roots tear down
            // while the stage is still active.
            m_stopEvent();
        }
        _Stop();
        gameObject.active = false;
    }

    //-------------------------------------------------------------------------
    public bool LoadScene( string name ) {
        if( _m_async == null ) {
            _m_nameOfScene = name; // keep the name of scene
            _m_loadingStage = LoadingState.LEVEL;
            Application.LoadLevel( _m_nameOfScene );
            // Progress is reset after the load request; the state machine starts on the next
            // Update.
            _m_loadingProgress = 0f;
            return true;
        }
        return false;
    }

    //-------------------------------------------------------------------------
    protected LoadingState loadingStage {
        get {
            return _m_loadingStage;
        }
    }

    protected float loadingProgress {
        get {
            return _m_loadingProgress;
        }
    }
    //-------------------------------------------------------------------------
    protected void Update() {
        //update loading progress
        if ( _m_loadingStage != LoadingState.NON ) {
            _m_loadingTime += Time.deltaTime;
            if ( _m_loadingStage == LoadingState.LEVEL ) {
                _m_loadingStage = LoadingState.LEVEL_PROGRESS;

                // Called once, on the first Update after LoadScene.
                _ReadyForLoadScene();
            } else if ( _m_loadingStage == LoadingState.LEVEL_PROGRESS ) {
                // The enum has five values, so this is 1 / ((5 - 1) * 0.5) = 0.5, meaning each
                // progress phase fills half the bar. Adding or removing a LoadingState value
                // changes that share.
                float onePart = 1f / ( ( Enum.GetValues( typeof( LoadingState ) ).Length - 1 ) * 0.5f );
                if ( _m_loadingProgress < onePart * 1f ) {
                    // Steps of 0.1 per frame, so about five frames reach 0.5. Progress is counted
                    // in frames, not taken from the load itself.
                    _m_loadingProgress += 0.1f;
                } else {
                    _m_loadingStage = LoadingState.DATA;
                }
            } else if ( _m_loadingStage == LoadingState.DATA ) {
                if ( m_loadLevelDoneEvent != null ) {
                    m_loadLevelDoneEvent();
                }

                _m_loadingStage = LoadingState.DATA_PROGRESS;
            } else if ( _m_loadingStage == LoadingState.DATA_PROGRESS ) {
                float onePart = 1f / ( ( Enum.GetValues( typeof( LoadingState ) ).Length - 1 ) * 0.5f );
                if ( _m_loadingProgress < onePart * 2f ) {
                    _m_loadingProgress += 0.1f;
                } else {
                    _m_loadingProgress = 1f;
                    // Enforces a minimum of _m_lowBoundLoadingTime seconds, counted from the first
                    // loading Update. Until then the state stays here with progress at 1, and the
                    // done event waits.
                    if ( _m_loadingTime >= _m_lowBoundLoadingTime ) {
                        if ( m_loadSceneDoneEvent != null ) {
                            m_loadSceneDoneEvent();
                        }
                        _m_loadingStage = LoadingState.NON;
                        _m_loadingTime = 0f;
                    }
                   
                }

            }
        } else {
            // Idle stages report zero progress.
            _m_loadingProgress = 0f;
        }
        // The subclass per-frame hook runs after the loading step, so it sees the state set in
        // this frame.
        _Update();
    }

    //-------------------------------------------------------------------------
    protected virtual void _StartUp() {

    }

    protected virtual void _ReadyForLoadScene() {
        
    }

    //-------------------------------------------------------------------------
    protected virtual void _Stop() {

    }

    //-------------------------------------------------------------------------
    protected virtual void _Update() {

    }

    protected enum LoadingState {
        LEVEL,
        LEVEL_PROGRESS,
        DATA,
        DATA_PROGRESS,
        NON
    }

	//-------------------------------------------------------------------------
	// Private member data:
    //-------------------------------------------------------------------------
    private float _m_loadingTime = 0f;

    private AsyncOperation _m_async;
    private float _m_loadingProgress = 0f;
    private string _m_nameOfScene = string.Empty;
    private float _m_lowBoundLoadingTime = 1.5f;
    private LoadingState _m_loadingStage = LoadingState.NON;

}
