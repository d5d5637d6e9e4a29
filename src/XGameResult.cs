/*
 * Collects end-of-stage statistics and turns them into one score as a weighted sum. Most setters
 * store the value as given, maxCombos only ever raises it, and totalTimeFormat renders the time as
 * minutes and seconds.
 */
using UnityEngine;

[System.Serializable]
public class XGameResult {
  #region PRIVATE
  /// <summary>
  /// 最大連擊數
  /// </summary>
  private int                   _m_maxCombos        = 0;
  
  /// <summary>
  /// 總金錢
  /// </summary>
  private int                   _m_money            = 0;

  /// <summary>
  /// 通過關卡總時間
  /// </summary>
  private float                 _m_totalTime        = 0;

  /// <summary>
  /// 使用大絕技能總數
  /// </summary>
  private int                   _m_totalUsedSkill   = 0;
    
  private int                   _m_totalKill        = 0;
  #endregion
  
  #region score weight
  /// <summary>
  /// Per-statistic weights used by GetTotalScore; all default to 1, which gives a plain sum.
  /// </summary>
  public float                  m_maxCombosScore     = 1;
  public float                  m_moneyScore         = 1;
  public float                  m_totalTimeScore     = 1;
  public float                  m_totalKillScore     = 1;
  public float                  m_totalUsedSkillScore= 1;
  #endregion
  
  #region properties
  public int maxCombos
  {
    set
    {
      // Smaller values are ignored, so callers can assign the current combo each time and the
      // field keeps the best.
      if(value > _m_maxCombos)
      {
        _m_maxCombos = value;
      }
    }
    
    get
    {
      return _m_maxCombos;
    }
  }

  public int money
  {
    set
    {
      _m_money = value;
    }
    
    get
    {
      return _m_money;
    }
  }

  public int totalKill
  {
    set
    {
      _m_totalKill = value;
    }
    
    get
    {
      return _m_totalKill;
    }
  }
  
  public float totalTime
  {
    set
    {
      _m_totalTime = value;
    }
    
    get
    {
      return _m_totalTime;
    }
  }
  
  public string totalTimeFormat
  {
    get
    {
      // Fractions of a second are dropped: 125.7 gives 2 minutes and 5 seconds, formatted "02:05".
      // Minutes of 100 or more print all their digits.
      int totalSec = (int) totalTime;
      
      int mins = totalSec / 60;
      
      int sec  = totalSec % 60;
      
      string strMin = string.Empty;
      
      if(mins < 10)
      {
        strMin = "0" + mins.ToString();
      }
      else
      {
        strMin = mins.ToString();
      }
      
      string strSec = string.Empty;
      
      if(sec < 10)
      {
        strSec = "0" + sec.ToString();
      }
      else
      {
        strSec = sec.ToString();
      }
      
      return strMin + ":" + strSec;
    }
  }
  
  public int totalUsedSkill
  {
    set
    {
      _m_totalUsedSkill = value;
    }
    
    get
    {
      return _m_totalUsedSkill;
    }
  }
  #endregion
  
  #region neccessary interface
  public int GetTotalScore()
  {
    // The int cast truncates the weighted sum; e.g. 10 combos, 500 money, 90.5 seconds and 20
    // kills at weight 1 give 620.
    return (int) (maxCombos      * m_maxCombosScore
                + money          * m_moneyScore
                + totalTime      * m_totalTimeScore
                + totalKill      * m_totalKillScore
                + totalUsedSkill * m_totalUsedSkillScore);
  }
  #endregion
}
