/*
 * Holds game-wide data that is not tied to one scene: scene names, money, best and last scores,
 * and four character data slots, one of which is current. Load and Save mirror each other through
 * PlayerPrefs keys built from a name plus the slot index, such as "LV0" to "LV3". Changes to money
 * raise two events, and SkillPoint reads and writes the current slot directly. The current slot
 * starts as slot 0, but m_currentSlotDataIndex stays -1 until SetCurrentDataSlot is called.
 */
using UnityEngine;

[AddComponentMenu("ProjectX/SystemModule/XCommonData")]
// process each unique data between sceens
public class XCommonData
{
    public enum XLayer
    {
        PLAYER_RANGE = 9,
        PLAYER_RANGE_ONLY = 10,
        PLAYER_WALL = 11,
        ENEMY_RANGE = 12,
        ENEMY_RANGE_ONLY = 13,
        ENEMY_WALL = 14,
    }

    public string m_loginScene = "Login";
    public string m_lobbyScene = "Lobby";
    public string m_battleScene = string.Empty;

    private int m_totalMoney = 0;
    public int totalMoney
    {
        // The earn event receives the change and the cost event receives the new total. Going from
        // 100 to 150 sends 50 and then 150; going to 80 sends -20 and then 80. The earn amount is
        // computed before the field is overwritten, so this order matters.
        set
        {
            if (m_earnMoneyEvent != null)
            {
                int earnMoney = value - m_totalMoney;
                m_earnMoneyEvent(earnMoney);
            }

            m_totalMoney = value;

            if (m_costMoneyEvent != null)
            {
                m_costMoneyEvent(m_totalMoney);
            }
        }
        get
        {
            return m_totalMoney;
        }
    }

    private int _m_bestScore = 0;
    public int bestScore
    {
        set
        {
            _m_bestScore = value;
        }
        get
        {
            return _m_bestScore;
        }
    }

    private int _m_lastScore = 0;
    public int lastScore
    {
        set
        {
            _m_lastScore = value;
        }
        get
        {
            return _m_lastScore;
        }
    }


    /// <summary>
    /// A value of -1 means no slot has been chosen, and ResetCurrentSlot does nothing in that
    /// state.
    /// </summary>
    public int m_currentSlotDataIndex = -1;
    /// <summary>
    /// Reads and writes the current slot's unallotted points, so it follows whichever slot
    /// SetCurrentDataSlot last chose.
    /// </summary>
    public int SkillPoint { set { _m_currentDataSlot.m_nonAllotSkillPoint = value; } get { return _m_currentDataSlot.m_nonAllotSkillPoint; } }
    private XDataSlot _m_currentDataSlot;
    private XDataSlot[] _m_DataSlots = new XDataSlot[4];
    public XDataSlot currentDataSlot { get { return _m_currentDataSlot; } }

    public delegate void EarnMoneyHandler(int money);
    public event EarnMoneyHandler m_earnMoneyEvent;

    public delegate void CostMoneyHandler(int totalMoney);
    public event CostMoneyHandler m_costMoneyEvent;

    public XCommonData()
    {
        for (int idx = 0; idx < _m_DataSlots.Length; idx++)
        {
            CreateDataSlot(idx);
        }

        _m_currentDataSlot = _m_DataSlots[0];
    }

    public void Load()
    {
        // The value goes through the property, so money subscribers see the loaded amount as a
        // change from the current total.
        totalMoney = PlayerPrefs.GetInt("MONEY", 0);
        bestScore = PlayerPrefs.GetInt("BSCORE", 0);
        lastScore = PlayerPrefs.GetInt("LSCORE", 0);

        for (int idx = 0; idx < _m_DataSlots.Length; idx++)
        {
            XDataSlot dateSlot = _m_DataSlots[idx];
	        // When never saved, slots 0 and 1 default to EMPTY and slots 2 and 3 default to
	        // LOCKED.
	        if (idx == 0 || idx == 1)
	        {
	            dateSlot.m_state = (XDataSlot.State)PlayerPrefs.GetInt("STATE" + idx, (int)XDataSlot.State.EMPTY);
	        }
	        else
	        {
	            dateSlot.m_state = (XDataSlot.State)PlayerPrefs.GetInt("STATE" + idx, (int)XDataSlot.State.LOCKED);
	        }

           // if state is empty or locked just use default value
            if (dateSlot.m_state == XDataSlot.State.USED)
            {
                // A USED slot with a missing key gets the fallback given here, which for the unit
                // and skin differs from XDataSlot's own initial value.
                dateSlot.m_level = PlayerPrefs.GetInt("LV" + idx, 1);
                dateSlot.m_exp = PlayerPrefs.GetInt("EXP" + idx, 0);

                dateSlot.m_nonAllotSkillPoint = PlayerPrefs.GetInt("ASP" + idx, 0);

                dateSlot.m_skillPoint.m_CON = PlayerPrefs.GetInt("CON" + idx, 1);
                dateSlot.m_skillPoint.m_DEX = PlayerPrefs.GetInt("DEX" + idx, 1);
                dateSlot.m_skillPoint.m_INT = PlayerPrefs.GetInt("INT" + idx, 1);
                dateSlot.m_skillPoint.m_STR = PlayerPrefs.GetInt("STR" + idx, 1);

                dateSlot.m_unit = PlayerPrefs.GetString("UNIT" + idx, "WuBaJing");
                dateSlot.m_unitSkin = PlayerPrefs.GetString("USKIN" + idx, "WuBaJingSkin1");

                dateSlot.m_weaponFire = PlayerPrefs.GetString("WPF" + idx, "Stick_2");
                dateSlot.m_weaponLight = PlayerPrefs.GetString("WPL" + idx, "Glove_1");
                dateSlot.m_weaponWater = PlayerPrefs.GetString("WPW" + idx, "Spear_2");
            }
        }
    }
    
    public void Save()
    {
        // DeleteAll removes every PlayerPrefs key, including any not written below, before the
        // full set is rewritten.
        PlayerPrefs.DeleteAll();

        PlayerPrefs.SetInt("MONEY", totalMoney);
        PlayerPrefs.SetInt("BSCORE", bestScore);
        PlayerPrefs.SetInt("LSCORE", lastScore);

        for (int idx = 0; idx < _m_DataSlots.Length; idx++)
        {
            XDataSlot dataSlot = _m_DataSlots[idx];
            // Every slot is written with all of its fields whatever its state, and Load reads them
            // back only for USED slots.
            PlayerPrefs.SetInt("STATE" + idx, (int)dataSlot.m_state);

            PlayerPrefs.SetInt("LV" + idx, dataSlot.m_level);
            PlayerPrefs.SetInt("EXP" + idx, dataSlot.m_exp);

            PlayerPrefs.SetInt("ASP" + idx, dataSlot.m_nonAllotSkillPoint);

            PlayerPrefs.SetInt("CON" + idx, dataSlot.m_skillPoint.m_CON);
            PlayerPrefs.SetInt("DEX" + idx, dataSlot.m_skillPoint.m_DEX);
            PlayerPrefs.SetInt("INT" + idx, dataSlot.m_skillPoint.m_INT);
            PlayerPrefs.SetInt("STR" + idx, dataSlot.m_skillPoint.m_STR);

            PlayerPrefs.SetString("UNIT" + idx, dataSlot.m_unit);
            PlayerPrefs.SetString("USKIN" + idx, dataSlot.m_unitSkin);

            PlayerPrefs.SetString("WPF" + idx, dataSlot.m_weaponFire);
            PlayerPrefs.SetString("WPL" + idx, dataSlot.m_weaponLight);
            PlayerPrefs.SetString("WPW" + idx, dataSlot.m_weaponWater);
        }
    }

    public bool SetCurrentDataSlot(int index)
    {
        // An out-of-range index leaves both the index and the current slot unchanged and returns
        // false.
        if (index >= 0 && index < _m_DataSlots.Length)
        {
            m_currentSlotDataIndex = index;
            _m_currentDataSlot = _m_DataSlots[index];
            return true;
        }

        return false;
    }

    public XDataSlot GetDataSolt(int index)
    {
        if (index >= 0 && index < _m_DataSlots.Length)
        {
            return _m_DataSlots[index];
        }

        return null;
    }

    public void ResetCurrentSlot()
    {
        if (m_currentSlotDataIndex != -1)
        {
            // reset currentslot
            _m_DataSlots[m_currentSlotDataIndex] = null;
            // CreateDataSlot only fills an entry that is null, which the line above ensures, so a
            // fresh default slot replaces the old one.
            if (!CreateDataSlot(m_currentSlotDataIndex))
            {
                XDebug.LogError("Reset slot " + m_currentSlotDataIndex + " fail!");
            }
            // The current reference must be refreshed here, or it would keep pointing at the
            // discarded slot.
            _m_currentDataSlot = _m_DataSlots[m_currentSlotDataIndex];
        }
    }

    /// <summary>
    /// Returns false and leaves the entry untouched when a slot already exists at that index.
    /// </summary>
    private bool CreateDataSlot(int index)
    {
        XDataSlot dataslot = _m_DataSlots[index];
        if (dataslot == null)
        {
            _m_DataSlots[index] = new XDataSlot();
            return true;
        }

        return false;
    }

}
