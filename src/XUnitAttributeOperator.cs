/*
 * Holds a unit's live HP and MP and the current head of its attribute chain, and routes stat
 * queries through that chain. Level, experience and unallotted skill points are not stored here;
 * they are read and written on XMain.instance.commonData.currentDataSlot. The HP and MP setters
 * clamp to the chain's maxima and raise change events. Adding or removing an attribute, allotting
 * skill points and the RecoverValue coroutine all go through those setters, so listeners hear
 * those changes. The attribute must be assigned before HP or MP is set, because the setters read
 * its maxima.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System;

public class XUnitAttributeOperator {

  /// <summary>
  /// Passed as sender in every event this class raises.
  /// </summary>
  private XUnit                       _m_unit;
  
  /// <summary>
  /// Backing values behind currentHP and currentMP, kept between zero and the chain's GetHP and
  /// GetMP.
  /// </summary>
  private float                       _m_currentHP;
  private float                       _m_currentMP;
  
  private XAttribute                  _m_attribute;
  private XUnitAttribute              _m_unitAttribute;
  
  //event
  public event ChangeHPHandler        m_changeHPEvent;
  public event ChangeMPHandler        m_changeMPEvent;
  public event ChangeEXPHandler       m_changeEXPEvent;
  public event LevelUpHandler         m_levelUpEvent;
  
  public XUnitAttributeOperator(XUnit unit)
  {
    _m_unit                 = unit;
  }

  #region CALLBACK EVENTS

  public delegate void ChangeHPHandler(XUnit sender, 
                                       int    currentHP,  
                                       int    maxHP);
  
  public delegate void ChangeMPHandler(XUnit sender, 
                                       int    currentMP,  
                                       int    maxMP);
  
  public delegate void ChangeEXPHandler(XUnit   sender, 
                                        int     currentEXP, 
                                        int     nextLevelEXP);
  
  public delegate void LevelUpHandler(XUnit   unit, 
                                      int     level);
  
  #endregion CALLBACK EVENTS
  
  #region PROPERTIES
  
  /// <summary>
  /// 是否自動回復數值.
  /// </summary>
  private bool _m_enableRecoverValue = true;
  public bool enableReoverValue
  {
    set
    {
      _m_enableRecoverValue = value;
    }
    get
    {
      return _m_enableRecoverValue;
    }
  }
  
  public int currentLV
  {
    get
    {
      return XMain.instance.commonData.currentDataSlot.m_level;
    }
  }
  
  public int currentEXP
  {
    set
    {
      System.Boolean levelUp = false;
      
      // The new total is stored first, so the loop below compares the stored value with each
      // threshold.
      XMain.instance.commonData.currentDataSlot.m_exp = value;
    
      // Allows at most nine level-ups per assignment. The loop stops early once the next level's
      // threshold is unmet or the table returns -1, and each level gained grants one unallotted
      // skill point.
      for(System.Int32 i = 1; i < 10; i++)
      {
        System.Int32 nextLevelExp = XMain.instance.expTable.GetExp(XMain.instance.commonData.currentDataSlot.m_level + 1);
        
        if( 
          nextLevelExp != -1                                              &&
          XMain.instance.commonData.currentDataSlot.m_exp >= nextLevelExp  
        )
        {
          XMain.instance.commonData.currentDataSlot.m_level++;
          nonAllotSkillPoint++;
          levelUp = true;
        }
        else
        {
          break;
        }
      }
      
      // Fires once per assignment with the final level, however many levels were gained.
      if(levelUp && m_levelUpEvent != null)
      {
        m_levelUpEvent( _m_unit, currentLV );
      }
      
      if(m_changeEXPEvent != null)
      {
        // Reports experience relative to the current level: with GetExp(level) 200,
        // GetExp(level+1) 300 and value 250, listeners receive 50 of 100.
        System.Int32 exp = XMain.instance.expTable.GetExp(XMain.instance.commonData.currentDataSlot.m_level + 1);
        
        System.Int32 baseExp = XMain.instance.expTable.GetExp(XMain.instance.commonData.currentDataSlot.m_level);
        
        exp -= baseExp;
        
        baseExp = value - baseExp;
        
        if(exp >= 0)
        {
          m_changeEXPEvent(_m_unit, baseExp, exp);
        }
        else
        {
          // When the span is negative, as when the next level's entry is -1, the progress value is
          // sent for both arguments.
          m_changeEXPEvent(_m_unit, baseExp, baseExp);
        }
      }
    }
    get
    {
      return XMain.instance.commonData.currentDataSlot.m_exp;
    }
  }
  
  public int nonAllotSkillPoint
  {
    set
    {
      XMain.instance.commonData.currentDataSlot.m_nonAllotSkillPoint = value;
    }
    get
    {
      return XMain.instance.commonData.currentDataSlot.m_nonAllotSkillPoint;
    }
  }
  
  public float currentHP
  {
    set
    {
      // Clamps between zero and the chain's maximum HP, cutting off overheal and negative HP; the
      // event receives both values truncated to int.
      _m_currentHP = Mathf.Clamp(value, 
                                 0,
                                 _m_attribute.GetHP());
      
      if(m_changeHPEvent != null)
      {
        m_changeHPEvent(_m_unit,
                        (int) _m_currentHP,
                        (int) _m_attribute.GetHP());
      }
    }
    
    get
    {
      return _m_currentHP;
    }
  }
  
  public float currentHPScale
  {
    set
    {
      // Sets HP as a fraction of the maximum: 0.5 against a maximum of 200 sets 100.
      currentHP = value * _m_attribute.GetHP();
    }
    
    get
    {
      return currentHP / _m_attribute.GetHP();
    }
  }
  
  public float currentMP
  {
    set
    {
      // Same clamp and event as currentHP, measured against the chain's maximum MP.
      _m_currentMP = Mathf.Clamp(value, 
                                 0,
                                 _m_attribute.GetMP());
      
      if(m_changeMPEvent != null)
      {
        m_changeMPEvent(_m_unit,
                        (int) _m_currentMP,
                        (int) _m_attribute.GetMP());
      }
    }
    
    get
    {
      return _m_currentMP;
    }
  }
  
  public float currentMPScale
  {
    set
    {
      currentMP = value * _m_attribute.GetMP();
    }
    
    get
    {
      return currentMP / _m_attribute.GetMP();
    }
  }
  
  public XAttribute attribute
  {
    set
    {
      _m_attribute = value;
    }
    
    get
    {
      return _m_attribute;
    }
  }
  
  public XUnitAttribute unitAttribute
  {
    set
    {
      _m_unitAttribute = value;
    }
    get
    {
      return _m_unitAttribute;
    }
  }
  
  #endregion  PROPERTIES

  #region PUBLIC FUNCTION
  
  /// <summary>
  /// 防禦率
  /// </summary>
  /// <returns></returns>
  public virtual float AC()
  {
    System.Single def = attribute.GetDEF();
    
    // Ratio that falls from 1 as DEF grows relative to level: DEF 100 at level 5 gives 1 -
    // 100/600, about 0.83, and DEF 0 gives 1.
    return 1.0f - def / (def + currentLV * 80.0f + 100.0f);
  }
  
  public virtual float EXB()
  {
    return attribute.GetEXB();
  }

  public virtual float MOB()
  {
    return attribute.GetMOB();
  }

  /// <summary>
  /// 火屬性防禦.
  /// </summary>
  /// <returns></returns>
  public virtual float FireAC()
  {
    // Same curve as AC, with fire resistance in place of DEF; the water, wind and light versions
    // below follow it too.
    System.Single def = attribute.GetRES_F();
    
    return 1.0f - def / (def + currentLV * 80.0f + 100.0f);
  }
  
  /// <summary>
  /// 水屬性防禦.
  /// </summary>
  /// <returns></returns>
  public virtual float WaterAC()
  {
    System.Single def = attribute.GetRES_W();
    
    return 1.0f - def / (def + currentLV * 80.0f + 100.0f);
  }

  /// <summary>
  /// 風屬性防禦.
  /// </summary>
  /// <returns></returns>
  public virtual float WindAC()
  {
    System.Single def = attribute.GetRES_WD();
    
    return 1.0f - def / (def + currentLV * 80.0f + 100.0f);
  }

  /// <summary>
  /// 光屬性防禦.
  /// </summary>
  /// <returns></returns>
  public virtual float LightAC()
  {
    System.Single def = attribute.GetRES_L();
    
    return 1.0f - def / (def + currentLV * 80.0f + 100.0f);
  }
  
  /// <summary>
  /// 會心率
  /// </summary>
  /// <returns></returns>
  public virtual float Critical()
  {
    // Rises as CRT grows and falls with level. Example: level 10, CRT 118 gives 118/59*0.01, 0.02.
    return attribute.GetCRT() / ( currentLV * 0.4f + 55.0f ) * 0.01f;
  }
  
  /// <summary>
  /// 移動速度
  /// </summary>
  /// <returns></returns>
  public virtual float Speed()
  {
    System.Single SPO = attribute.GetSPO();
    
    // Base speed scaled by 1 plus SPO/(2*SPO+55). The factor starts at 1 for SPO 0 and tends
    // towards 1.5; SPO 55 with speed 10 gives about 13.3.
    return unitAttribute.m_speed * ( 1 + ( SPO / (SPO * 2 + 55) ) );
  }

  /// <summary>
  /// 增加使用的屬性
  /// </summary>
  /// <param name="data"></param>
  public void AddAttribute(XAttribute data)
  {
    // The new attribute wraps the old head, so its getters add onto everything already in the
    // chain.
    data.Link(_m_attribute);
    
    _m_attribute      = data;

    // These self-assignments re-run the setters, clamping current HP and MP to the new maxima and
    // notifying listeners.
    currentHP         = currentHP;
    
    currentMP         = currentMP;
  }

  /// <summary>
  /// 移除使用的屬性
  /// </summary>
  /// <param name="data"></param>
  /// <returns></returns>
  public void RemoveAttribute(XAttribute data)
  {
    XAttribute node = data.UnLink();
    
    //if the unlinked object is at the first one, then setup the base attriubte as the head
    if(node != null)
    {
      _m_attribute = node;
    }
    
    // Re-clamps after removal, because losing an item can lower maximum HP or MP below the current
    // value.
    currentHP      = currentHP;
    
    currentMP      = currentMP;
  }
  
  /// <summary>
  /// 分配技能點數.
  /// </summary>
  /// <param name="type"></param>
  public void AllotSkillPoint(SkillPointType type, int point)
  {
    // The points asked for must fit within the remainder, so the pool never goes negative.
    if(nonAllotSkillPoint > 0 && point <= nonAllotSkillPoint)
    {
      XSkillPoint skillPoint = XMain.instance.commonData.currentDataSlot.m_skillPoint;
      
      switch(type)
      {
        case SkillPointType.CON:
          // Each branch writes the new total to both the unit's own skill points and the save
          // slot, so both hold the same value afterward.
          unitAttribute.m_skillPoint.m_CON 
          = skillPoint.m_CON = skillPoint.m_CON + point;
          
          // CON feeds HP, so HP is re-clamped and its event raised.
          currentHP = currentHP;
          break;
          
        case SkillPointType.DEX:
          unitAttribute.m_skillPoint.m_DEX 
          = skillPoint.m_DEX = skillPoint.m_DEX + point;
          break;
          
        case SkillPointType.INT:
          unitAttribute.m_skillPoint.m_INT 
          = skillPoint.m_INT = skillPoint.m_INT + point;
          
          // Re-clamps MP and raises its event after INT changes.
          currentMP = currentMP;
          break;
          
        case SkillPointType.STR:
          unitAttribute.m_skillPoint.m_STR 
          = skillPoint.m_STR = skillPoint.m_STR + point;
          break;
      }
      
      // The spent points come off the pool only when the check above passed; otherwise nothing
      // changes.
      nonAllotSkillPoint -= point;
    }
  }

  /// <summary>
  /// 回復hp/mp
  /// </summary>
  /// <returns></returns>
  public IEnumerator RecoverValue()
  {
    // Runs until the coroutine is stopped; while enableReoverValue is off it keeps waiting but
    // adds nothing.
    while(true)
    {
      if(_m_enableRecoverValue)
      {	      
        // Regeneration goes through the clamped setters, so HP and MP stay within their maxima and
        // each tick fires both change events.
        currentHP += attribute.GetHPR();
        
        currentMP += attribute.GetMPR();
	    }
      
	    yield return new WaitForSeconds(5);
    }
	}

  /// <summary>
  /// 輸出能力
  /// </summary>
  /// <returns></returns>
  public string PopInfo()
  {
    // Builds a newline-separated report of every stat the chain returns, followed by level,
    // experience, unallotted points and current HP and MP.
    System.String str = string.Empty;
    
    str += "HP: "      + attribute.GetHP().ToString()          + "\n";
    str += "DEF: "     + attribute.GetDEF().ToString()         + "\n";
    str += "SPO: "     + attribute.GetSPO().ToString()         + "\n";
    str += "CRT: "     + attribute.GetCRT().ToString()         + "\n";
    
    str += "MP: "      + attribute.GetMP().ToString()          + "\n";
    str += "MD: "      + attribute.GetMD().ToString()          + "\n";
    str += "PD: "      + attribute.GetPD().ToString()          + "\n";
    str += "AH: "      + attribute.GetAH().ToString()          + "\n";
    
    str += "HPR: "     + attribute.GetHPR().ToString()         + "\n";
    str += "MPR: "     + attribute.GetMPR().ToString()         + "\n";
    
    str += "RED_F: "   + attribute.GetRES_F().ToString()       + "\n";
    str += "RED_W: "   + attribute.GetRES_W().ToString()       + "\n";
    str += "RED_WD: "  + attribute.GetRES_WD().ToString()      + "\n";
    str += "RED_L: "   + attribute.GetRES_L().ToString()       + "\n";
    
    str += "PDR: "     + attribute.GetPDR().ToString()         + "\n";
    str += "MDR: "     + attribute.GetMDR().ToString()         + "\n";
    
    str += "EXB: "     + attribute.GetEXB().ToString()         + "\n";
    str += "MOB: "     + attribute.GetMOB().ToString()         + "\n";
    
    str += "\n";
    
    str += "LEVEL: "   + currentLV.ToString()                  + "\n";
    
    str += "EXP: "     + currentEXP.ToString()                 + "\n";
    
    str += "SKILLPOINT: "+ nonAllotSkillPoint.ToString()+ "\n";
    
    str += "CurHP: "   + currentHP.ToString()                  + "\n";
    
    str += "CurMP: "   + currentMP.ToString();
    
    return str;
  }
  
  #endregion PUBLIC FUNCTION
}
