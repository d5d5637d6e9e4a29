/*
 * XMain is the persistent root of the game. Awake loads saved common data and the exp table,
 * fetches managers from the same object and the UI from the object named "UIRoot", and publishes
 * itself as the static instance. Each Update copies the volume settings to XAudio. Once
 * downloading is done, it keeps the logo panel shown and, after m_logoSectionTime seconds without
 * a panel transition, moves to the login stage exactly once. It also forces a garbage collection
 * every m_frameFreq frames and saves common data on quit.
 */
using System;
using UnityEngine;

/// <summary>
/// Serializable, so these settings can be edited in the inspector on XMain.
/// </summary>
[System.Serializable]
public class GlobalSetting
{
    public float m_backgroundSourceVolume = 1.0f;

    public float m_ambientSourceVolume = 1.0f;

    public float m_sfxSourceVolume = 1.0f;

    public bool m_vibrate = true;

    public bool m_showHPProgress = true;
}

[AddComponentMenu("ProjectX/XMain2")]
public class XMain : MonoBehaviour
{
    public Camera m_fakeCamera = null;

    /// <summary>
    /// Example: a value of 30 runs GC.Collect on frames 0, 30, 60 and so on.
    /// </summary>
    public int m_frameFreq = 30;
    
    public float m_logoSectionTime = 1.0f;
    private float _m_logoSectionTime = 0.0f;

    public GlobalSetting m_setting = new GlobalSetting();

    private XCommonData     _m_commonData = null;

    private XDownloadManager _m_downloadManager = null;

    private XStageManager   _m_stageManager = null;

    private XSFXManager     _m_sfxManager = null;

    private XBuffManager    _m_buffManager = null;

    private XUI             _m_UI = null;

    private XExpTable       _m_expTable = new XExpTable();

    private bool _m_isInitialed = false;

    private bool _m_appQuit = false;
    
    /// <summary>
    /// Only hides the UI and sets a flag; the actual quit happens in the next Update.
    /// </summary>
    public void AppQuit()
    {
        XMain.instance.ui.gameObject.SetActiveRecursively( false );
        _m_appQuit = true;
    }

    protected void Awake()
    {
        // Keeps this object alive across scene loads.
        DontDestroyOnLoad( this );

        _m_commonData = new XCommonData();
        _m_commonData.Load();

        _m_downloadManager = this.GetComponent<XDownloadManager>();
        // Initial is called here, before Update ever checks isDone.
        _m_downloadManager.Initial();

        _m_stageManager = this.GetComponent<XStageManager>();

        _m_sfxManager = this.GetComponent<XSFXManager>();
        _m_buffManager = this.GetComponent<XBuffManager>();
        _m_UI = GameObject.Find( "UIRoot" ).GetComponent<XUI>();

        _m_expTable.LoadFile( "Design/expTable" );
        
        // instance is assigned late in Awake, so other Awake code that reads XMain.instance before
        // this point gets null.
        _m_instance = this;

        // Turns all XDebug logging off for the rest of the run.
        XDebug.enabled = false;
    }

    protected void Update()
    {
        if( _m_appQuit )
        {
            // Opens an external page in the browser and then quits; the return skips the rest of
            // the frame.
            Application.OpenURL("https://docs.google.com/spreadsheet/viewform?formkey=YOUR_FORM_KEY#gid=0");
            Application.Quit();
            return;
        }

        XAudio.m_g_backgroundSourceVolume = m_setting.m_backgroundSourceVolume;
        XAudio.m_g_ambientSourceVolume = m_setting.m_ambientSourceVolume;
        XAudio.m_g_sfxSourceVolume = m_setting.m_sfxSourceVolume;

        if( _m_downloadManager.isDone )
        {
            if( !_m_isInitialed )
            {
                // The logo panel is requested every frame until it becomes the current panel.
                if( ui.mainPanelOperator.currentPanel != EPanels.LogoPanel )
                {
                    ui.mainPanelOperator.BringInPanel( EPanels.LogoPanel );
                }
                // Time accumulates only while no panel transition is running, so the logo stays
                // fully shown for the whole period.
                if( !ui.mainPanelOperator.isTransiting )
                {
                    _m_logoSectionTime += Time.deltaTime;
                    if( _m_logoSectionTime >= m_logoSectionTime )
                    {
                        stageMaanger.stage = GameStage.LOGIN_STAGE;

                        _m_logoSectionTime = 0.0f;
                        // Setting this flag stops the logo sequence from running again.
                        _m_isInitialed = true;
                    }
                }
            }
        
        }

        if( Time.frameCount % m_frameFreq == 0 )
        {
            GC.Collect();
        }
    }

    public XCommonData commonData
    {
        get
        {
            return _m_commonData;
        }
    }

    // Managers
    public XDownloadManager downloadManager
    {
        get
        {
            return _m_downloadManager;
        }
    }

    public XStageManager stageMaanger
    {
        get
        {
            return _m_stageManager;
        }
    }

    public XSFXManager sfxManager
    {
        get
        {
            return _m_sfxManager;
        }
    }

    public XBuffManager buffManager
    {
        get
        {
            return _m_buffManager;
        }
    }

    public XUI ui
    {
        get
        {
            return _m_UI;
        }
    }

    public XExpTable expTable
    {
        get
        {
            return _m_expTable;
        }
    }


    private static XMain _m_instance = null;
    public static XMain instance
    {
        get
        {
            return _m_instance;
        }
    }

    protected void OnApplicationQuit()
    {
        // Saves the common data that was loaded in Awake.
        commonData.Save();
        XDebug.Log( "Application Quit!!" );
    }
}
