/*
 * Drives the battle HUD. Awake finds labels, windows and the gamepad by scene object name, and the
 * properties then read and write game values through those labels' text. Round, enemy and money
 * values are parsed back out of the displayed text, while score keeps its own int because its
 * label is zero-padded. Each hit raises the combo count and brings in the combo panel; Update
 * counts time and, once the threshold is reached, fires m_settleComboEvent with the count,
 * dismisses the panel and zeroes the count. Money follows XCommonData through m_costMoneyEvent,
 * subscribed in Awake and removed in OnDestroy.
 */
using UnityEngine;

public class XHUD : MonoBehaviour
{
    public delegate void SettleComboHandler(int combos);

    #region MEMBER_FIELD
    /// <summary>
    /// Threshold in seconds that Update compares the private timer _m_comboResetTime against; 3 by
    /// default.
    /// </summary>
    public float m_comboResetTime = 3F;

    /// <summary>
    /// Prefab cloned by CreateProgressBar; while unset, no bar can be created.
    /// </summary>
    public XProgressBar m_progressBar;
    private XInfoBar _m_infoBar;
    private XMessageBoard _m_messageBoard;

    SpriteText _m_round;
    SpriteText _m_enemyCount;

    SpriteText _m_money;

    SpriteText _m_score;
    /// <summary>
    /// The score label holds a zero-padded string, so the number is kept here and the getter
    /// returns it without parsing.
    /// </summary>
    int _m_scoreValue;

    private UIPanel _m_comboPanel;
    #endregion

    private XBuffWindow _m_buffWindow;
    private XGameResultWindow _m_gameResultWindow;
    private XHelpWindow _m_helpWindow;
    private XPauseWindow _m_pauseWindow;
    private XVirtualGamePad _m_virtualGamePad;

    private SpriteText _m_combo;
    private SpriteText _m_combo_;
    #region MEMBER_PROPERTY
    public XInfoBar infoBar
    {
        get { return _m_infoBar; }
    }

    public XBuffWindow buffWindow
    {
        get { return _m_buffWindow; }
    }

    public XGameResultWindow gameResultWindow
    {
        get { return _m_gameResultWindow; }
    }

    public XHelpWindow helpWindow
    {
        get { return _m_helpWindow; }
    }

    public XPauseWindow pauseWindow
    {
        get { return _m_pauseWindow; }
    }

    public XMessageBoard messageBoard {
        get { return _m_messageBoard; }
    }

    public XVirtualGamePad virtualGamePad
    {
        get { return _m_virtualGamePad; }
    }

    private int _m_comboCount = 0;

    public int round
    {
        get
        {
            // The text is expected as "Round N": for "Round 3" the last space is at 5,
            // Substring(5) gives " 3", and Convert.ToInt32 accepts the leading space and returns
            // 3.
            string str = _m_round.Text;
            int t = str.LastIndexOf(" ");
            string numStr = str.Substring(t);

            return System.Convert.ToInt32(numStr);
        }
        set
        {
            _m_round.Text = "Round " + value;
        }
    }

    public int totalEnemy
    {
        get
        {
            // The label holds "count/total"; for "12/30" the slash is at 2 and the part after it,
            // "30", is returned.
            string str = _m_enemyCount.Text;
            int t = str.LastIndexOf("/");
            string totalNumStr = str.Substring(t + 1);

            return System.Convert.ToInt32(totalNumStr);
        }
        set
        { 
            // Keeps everything before the last slash and replaces only the total, so "12/30" with
            // value 40 becomes "12/40"; the text must already contain a slash, or Substring(0, -1)
            // throws.
            string str = _m_enemyCount.Text;
            int t = str.LastIndexOf("/");
            string numStr = str.Substring(0, t);

            _m_enemyCount.Text = numStr + "/" + value;
        }
    }

    public int enemyCount
    {
        get
        {
            string str = _m_enemyCount.Text;
            int t = str.LastIndexOf("/");
            string numStr = str.Substring(0, t);

            return System.Convert.ToInt32(numStr);
        }
        set
        {
            // Mirror of the totalEnemy setter: keeps the part after the last slash, so "12/30"
            // with value 13 becomes "13/30".
            string str = _m_enemyCount.Text; 
            int t = str.LastIndexOf("/");
            string totalNumStr = str.Substring(t+1);

            _m_enemyCount.Text = value + "/" + totalNumStr;
        }
    }

    public int money
    {
        get { return System.Convert.ToInt32(_m_money.Text); }
        set 
        {
            // Values above 999999 are shown as 999999, so the getter never returns more than that.
            value = System.Math.Min(value, 999999);
            _m_money.Text = value.ToString();
        }
    }

    public int score
    {
        get { return _m_scoreValue;}
        set 
        {
            _m_scoreValue = value;

            // Left-pads with zeros to nine digits: 1234 has 4 digits, so 5 zeros are added, giving
            // "000001234"; numbers of nine or more digits are shown unpadded.
            _m_score.Text = string.Empty;
            string numStr = value.ToString();
            int numLen = numStr.Length;
            if (numLen < 9)
            {
                for (int i = 0; i < 9 - numLen; ++i)
                {
                    _m_score.Text += "0";
                }
            }
            
            _m_score.Text += numStr;
        }
    }

    /// <summary>
    /// Get the current count of combo
    /// set -> 'comboCount > 0': enable _comboPanel and play bringIn animation
    /// </summary>
    public int comboCount
    {
        get { return _m_comboCount; }
        set 
        {
            _m_comboCount = value;
            _m_comboResetTime = 0F;

            // Set text
            _m_combo.Text = _m_combo_.Text = _m_comboCount + " Combo"; ;

            // A count of zero or less only updates the text and leaves the panel as it is.
            if (_m_comboCount > 0)
            {
                _m_comboPanel.BringIn();
                _m_isBringIn = true;
            }
        }
    }

    public event SettleComboHandler m_settleComboEvent;
    #endregion

    #region PUBLIC_METHODS
    public void OnHitCallback(int score)
    {
        // The score argument is not used; each hit adds one through the comboCount setter, which
        // refreshes both labels.
        comboCount += 1;
    }

    public XProgressBar CreateProgressBar()
    {
        if (m_progressBar != null)
        {
            // Each call returns a new clone that the caller owns and should release through
            // DeletProgressBar.
            return Instantiate(m_progressBar) as XProgressBar;
        }

        return null;
    }

    /// <summary>
    /// Takes the variable by reference so the caller's field is nulled along with destroying the
    /// bar's GameObject; a null bar does nothing.
    /// </summary>
    public void DeletProgressBar(ref XProgressBar bar)
    {
        if (bar != null)
        {
            GameObject.Destroy(bar.gameObject);
            bar = null;
        }
    }
    #endregion

    #region MONO_BEHAVIOUR
    protected void Awake()
    {
        _m_infoBar = GetComponentInChildren<XInfoBar>();

        _m_messageBoard = GetComponentInChildren<XMessageBoard>();
        
        GameObject go = null;

        // GameObject.Find searches the whole scene by name and finds only active objects; any
        // object not found leaves its field null, and later use of that field throws.
        go = GameObject.Find("Round");
        if (go != null)
        {
            _m_round = go.GetComponent<SpriteText>();
        }

        go = GameObject.Find("VirtualGamePad");
        if (go != null)
        {
            _m_virtualGamePad = go.GetComponent<XVirtualGamePad>();
        }
        

        go = GameObject.Find("EnemyCount");
        if (go != null)
        {
            _m_enemyCount = go.GetComponent<SpriteText>();
        }

        go = GameObject.Find("Score");
        if (go != null)
        {
            _m_score = go.GetComponent<SpriteText>();
        }

        go = GameObject.Find("BuffWindow");
        if (go != null)
        {
            _m_buffWindow = go.GetComponent<XBuffWindow>();
        }

        go = GameObject.Find("GameResultWindow");
        if (go != null)
        {
            _m_gameResultWindow = go.GetComponent<XGameResultWindow>();
        }

        go = GameObject.Find("HelpWindow");
        if (go != null)
        {
            _m_helpWindow = go.GetComponent<XHelpWindow>();
        }

        go = GameObject.Find("PauseWindow");
        if (go != null)
        {
            _m_pauseWindow = go.GetComponent<XPauseWindow>();
        }

        go = GameObject.Find("Money");
        if (go != null)
        {
            _m_money = go.GetComponent<SpriteText>();

            // The subscription is made only when the Money label exists.
            XMain.instance.commonData.m_costMoneyEvent += new XCommonData.CostMoneyHandler(CostMoneyHandler);
        }

        go = GameObject.Find("ComboPanel");
        if (go != null)
        {
            _m_comboPanel = go.GetComponent<UIPanel>();

             // The children named "Combo" and "Combo_" both receive the same text in the
             // comboCount setter.
             SpriteText[] texts = _m_comboPanel.GetComponentsInChildren<SpriteText>();
            foreach (SpriteText text in texts)
            {
                if (text.name == "Combo")
                {
                    _m_combo = text;
                }
                else if (text.name == "Combo_")
                {
                    _m_combo_ = text;
                }
            }
        }

       _m_comboResetTime = 0F;
    }

    /// <summary>
    /// True from a combo bringing in the panel until Update settles it, so the settle event fires
    /// once per shown panel.
    /// </summary>
    private bool _m_isBringIn = false;
    /// <summary>
    /// Seconds accumulated since Awake or the last settle.
    /// </summary>
    private float _m_comboResetTime;

    protected  void Update()
    {
        _m_comboResetTime += Time.deltaTime;
        if (_m_comboResetTime >= m_comboResetTime)
        {
            // When no panel was brought in, the count is still reset to zero without firing the
            // event.
            if (_m_isBringIn == true)
            {
                // invoke 'm_settleComboEvent'
                if (m_settleComboEvent != null)
                {
                    m_settleComboEvent(_m_comboCount);
                }

                _m_comboPanel.Dismiss();

                _m_isBringIn = false;
            }

            // Clears the field directly rather than through comboCount, so the labels keep their
            // last text and the panel is not brought in again.
            _m_comboCount = 0;

            _m_comboResetTime = 0F;

        }

        
    }

    protected void OnEnable()
    {
        money = XMain.instance.commonData.totalMoney;
        
        // Relies on Awake having found GameResultWindow and the info bar; money and score labels
        // are reset each time the HUD is enabled.
        gameResultWindow.transform.localPosition = new Vector3(0F, 480F, 0F);

        infoBar.ClearInfo();

        score = 0;
    }

    protected void OnDestroy()
    {
        // Delegate equality compares target and method, so this removes the handler added in
        // Awake; if none was added, removal does nothing.
        XMain.instance.commonData.m_costMoneyEvent -= new XCommonData.CostMoneyHandler(CostMoneyHandler);
    }
    #endregion

    #region LISTENER -> XCommonData.m_costMoneyEvent
    private void CostMoneyHandler(int totalMoney)
    {
        money = totalMoney;
    }
    #endregion


}
