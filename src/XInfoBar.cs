/*
 * Shows a unit's level, HP, MP and EXP on bars and labels that Awake finds among its children by
 * name. The Change callbacks turn current and maximum pairs into bar fractions and label text.
 * Each flashing property starts or stops a named coroutine only when its value changes, and that
 * coroutine toggles its bar between white and the chosen color every 0.05 seconds. OnDisable stops
 * all flashing and resets colors and flags, so the properties stay in step with the coroutines.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// UI Info bar Layout
/// ---------------------------------
/// [HeadIcon] [HP][]           [MP][]
///            [HP][] [LV][EXP] [MP][]
/// ---------------------------------
/// [HeadIcom] [hp][]           [mp][] 
///            [hp][] [][exp]   [mp][]
/// </summary>
public class XInfoBar : MonoBehaviour {
    /// <summary>
    /// First PackedSprite found under the bar in Awake; the setter can replace it.
    /// </summary>
    private PackedSprite _m_headIcon;

    private SpriteText _m_level;
    private SpriteText _m_HP;
    private SpriteText _m_MP;
    private UIProgressBar _m_hpBar;
    private UIProgressBar _m_mpBar;
    private UIProgressBar _m_expBar;

    private bool _m_isHPFlashing = false;
    private bool _m_isMPFlashing = false;
    private bool _m_isEXPFlashing = false;

    /// <summary>
    /// Flashing color in the duration of hp less than 25%
    /// </summary>
    public Color m_HPFlashingColor = Color.white;

    /// <summary>
    /// Flashing color in the duration of mp reach highest level
    /// </summary>
    public Color m_MPFlashingColor = Color.white;

    /// <summary>
    /// Flashing color in the duration of upgrade
    /// </summary>
    public Color m_EXPFlashingColor = Color.white;

    public PackedSprite headIcon
    {
        get { return _m_headIcon; }
        set { _m_headIcon = value; }
    }

    /// <summary>
    /// Write-only; a value of 7 shows "Lv", a line break and "7". Nothing happens when no child
    /// named "LV" was found.
    /// </summary>
    public int level
    {
        set
        {
            if (_m_level != null)
            {
                _m_level.Text = "Lv\n" + value.ToString();
            }
        }
    }

    public float hpBarProgress
    {
        get { return _m_hpBar.Value; }
        set { _m_hpBar.Value = value; }
    }

    public float mpBarProgress
    {
        get { return _m_mpBar.Value; }
        set { _m_mpBar.Value = value; }
    }

    /// <summary>
    /// Start to flashing HP bar
    /// </summary>
    public bool flashingHP
    {
        get { return _m_isHPFlashing; }
        set 
        {
            // The coroutine starts only on a change from false to true, so setting true again does
            // not stack a second coroutine.
            if (value == true)
            {
                if (value != this._m_isHPFlashing)
                {
                    StartCoroutine("FlashingHP");
                }
            }
            else
            {
                if (value != this._m_isHPFlashing)
                {
                    // White is restored because the stopped coroutine may have left the bar in the
                    // flashing color.
                    _m_hpBar.SetColor(Color.white);

                    // StopCoroutine with a name stops only coroutines started with that same name,
                    // which is why StartCoroutine uses the string form.
                    StopCoroutine("FlashingHP");
                }
            }
            
            _m_isHPFlashing = value;
        }
    }

    /// <summary>
    /// Start to flashing MP bar
    /// </summary>
    public bool flashingMP
    {
        get { return _m_isMPFlashing; }
        set
        {
            if (value == true)
            {
                if (value != this._m_isMPFlashing)
                {
                    StartCoroutine("FlashingMP");
                }
            }
            else
            {
                if (value != this._m_isMPFlashing)
                {
                    _m_mpBar.SetColor(Color.white);

                    StopCoroutine("FlashingMP");
                }
                
            }

            _m_isMPFlashing = value;
        }
    }

    /// <summary>
    /// Start to flashing EXP bar
    /// </summary>
    public bool flashingEXP
    {
        get { return _m_isEXPFlashing; }
        set 
        {
            if (value == true)
            {
                if (value != this._m_isEXPFlashing)
                {
                    StartCoroutine("FlashingEXP"); 
                }
                
            }
            else
            {
                if (value != this._m_isEXPFlashing)
                {
                    _m_expBar.SetColor(Color.white);

                    StopCoroutine("FlashingEXP");
                }
                
            }

            _m_isEXPFlashing = value;
        }
    }

    public float expBarProgress
    {
        get { return _m_expBar.Value; }
        set
        {
            _m_expBar.Value = value;
        }
    }

    public void ClearInfo()
    {
        hpBarProgress = 0F;
        mpBarProgress = 0F;
        expBarProgress = 0;

        _m_HP.Text = string.Empty;
    }

    #region EVENT_LISTENER
    public void OnLvUpCallback(XUnit unit, int LV)
    {
        level = LV;
    }

    public void ChangeHPCallback(XUnit sender, int currentHP, int maxHP)
    {
        // For 30 of 120 HP the bar is set to 0.25; a maxHP of 0 yields a float infinity or NaN
        // rather than an exception. This callback never changes flashingHP.
        hpBarProgress = (float)currentHP / (float)maxHP;

        if (_m_HP != null)
        {
            _m_HP.Text = currentHP.ToString() + '/' + maxHP.ToString();
        }
    }

    public void ChangeMPCallback(XUnit sender, int currentMP, int maxMP)
    {
        // For 50 of 50 MP the ratio is 1 and flashing starts; for 49 of 50 it is 0.98 and flashing
        // is switched off, which does nothing if it was already off.
        mpBarProgress = (float)currentMP / (float)maxMP;

        // Check if MP is full
        if (mpBarProgress >= 1.0f)
        {
            flashingMP = true;
        }
        else
        {
            flashingMP = false;
        }

        if (_m_MP != null)
        {
            _m_MP.Text = currentMP.ToString() + '/' + maxMP.ToString();
        }
    }

    public void ChangeEXPCallback(XUnit sender, int currentEXP, int nextLevelEXP)
    {

        // Only the bar changes here; flashingEXP is not set by this callback.
        expBarProgress = (float)currentEXP/ (float)nextLevelEXP;
    }
    #endregion

    #region MONO_BEHAVIEUR
    protected void Awake()
    {
        _m_headIcon = GetComponentInChildren<PackedSprite>();

        SpriteText[] texts = GetComponentsInChildren<SpriteText>();

        foreach (SpriteText text in texts)
        {
            if (text.name == "LV")
            {
                _m_level = text;
            }
            else if (text.name == "HP")
            {
                _m_HP = text;
            }
            else if (text.name == "MP")
            {
                _m_MP = text;
            }
        }

        // Bars are matched by exact name; any other bar logs a warning and is ignored.
        UIProgressBar[] bars = GetComponentsInChildren<UIProgressBar>();

        foreach (UIProgressBar bar in bars)
        {
            if (bar.name == "HpBar")
            {
                _m_hpBar = bar;
            }
            else if (bar.name == "MpBar")
            {
                _m_mpBar = bar;
            }
            else if (bar.name == "ExpBar")
            {
                _m_expBar = bar;
            }
            else
            {
                XDebug.LogWarning("XInfoBar::Awake: There is a UIProgressBar component un-know!!");
            }
        }

        // All three bars must have been found, or the null field makes this throw.
        _m_hpBar.Value = 0F;
        _m_mpBar.Value = 0F;
        _m_expBar.Value = 0F;
    }

    protected void OnDisable()
    {
        // The flashing flags are cleared with their coroutines, so a later set to true restarts
        // flashing.
        StopAllCoroutines();
        // Colors are reset because stopping a coroutine can leave a bar mid-flash.
        _m_hpBar.SetColor(Color.white);
        _m_mpBar.SetColor(Color.white);
        _m_expBar.SetColor(Color.white);
        _m_isHPFlashing = _m_isMPFlashing = _m_isEXPFlashing = false;
    }

    IEnumerator FlashingHP()
    {
        Color c = Color.white;

        while (true)
        {
            // The same toggle is used in all three coroutines; if the flashing color is itself
            // white, as by default, c stays white and the bar never visibly flashes.
            if (c == Color.white)
            {
                c = m_HPFlashingColor;
            }
            else
            {
                c = Color.white;
            }

            _m_hpBar.SetColor(c);

            yield return new WaitForSeconds(0.05f);
        }
    }

    IEnumerator FlashingMP()
    {
        Color c = Color.white;

        while (true)
        {
            if (c == Color.white)
            {
                c = m_MPFlashingColor;
            }
            else
            {
                c = Color.white;
            }

            _m_mpBar.SetColor(c);

            yield return new WaitForSeconds(0.05f);
        }
    }

    IEnumerator FlashingEXP()
    {
        Color c = Color.white;

        while (true)
        {
            if (c == Color.white)
            {
                c = m_EXPFlashingColor;
            }
            else
            {
                c = Color.white;
            }

            _m_expBar.SetColor(c);

            yield return new WaitForSeconds(0.05f);
        }
        
    }
    #endregion
}
