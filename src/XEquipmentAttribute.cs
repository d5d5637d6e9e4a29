/*
 * Equipment layer in a chain of attribute decorators. Each Value getter adds this item's own stat
 * from m_properties to the value reported by the linked child, while the Gain and Bonus getters
 * pass the child's result through unchanged. Stacking pieces therefore sums their flat stats down
 * to the node at the end of the chain. When no child is linked, the HP and MP getters log a
 * warning and fall back to this item's own figure; the other getters read _m_child directly and
 * need it set.
 */
using UnityEngine;

public class XEquipmentAttribute : XAttributeDecorator {

  #region ATTRIBUTE_GETTERS

  public override float GetHPValue()     {
    // Example: an item with m_HP 50 linked over a unit whose HP value is 300 returns 350.
    if(_m_child != null)
    {
      return m_properties.m_HP + _m_child.GetHPValue();
    }
    else
    {
      // Without a child only the item's own HP counts, so an unlinked item with m_HP 50 reports
      // 50.
      XDebug.LogWarning("GetHPValue: child is null!!");
      return m_properties.m_HP;
    }
  }
  
  public override float GetHPGain()     {
    // Equipment adds no HP gain of its own; the child's gain is forwarded.
    if(_m_child != null)
    {
      return _m_child.GetHPGain();
    }
    else
    {
      XDebug.LogWarning("GetHPValue: child is null!!");
      // With no child the gain falls back to zero rather than to the item's stats.
      return 0.0f;
    }
  }
  
  public override float GetHPBonus()     {
    // Bonus is forwarded the same way, and an unlinked node contributes zero.
    if(_m_child != null)
    {
      return _m_child.GetHPBonus();
    }
    else
    {
      XDebug.LogWarning("GetHPValue: child is null!!");
      return 0.0f;
    }
  }
  
  public override float GetDEFValue()     {
    // Unlike HP, there is no null check here, so the DEF total needs a linked child.
    return m_properties.m_DEF + _m_child.GetDEFValue();
  }
  
  public override float GetDEFGain()     {
    return _m_child.GetDEFGain();
  }
  
  public override float GetDEFBonus()     {
    return _m_child.GetDEFBonus();
  }
  
  public override float GetSPOValue()     {
    return m_properties.m_SPO + _m_child.GetSPOValue();
  }
  
  public override float GetSPOGain()     {
    return _m_child.GetSPOGain();
  }
  
  public override float GetSPOBonus()     {
    return _m_child.GetSPOBonus();
  }
  
  public override float GetCRTValue()     {
    return m_properties.m_CRT + _m_child.GetCRTValue();
  }
  
  public override float GetCRTGain()     {
    return _m_child.GetCRTGain();
  }
  
  public override float GetCRTBonus()     {
    return _m_child.GetCRTBonus();
  }
  
  public override float GetMPValue()     {
    // Same fallback as HP: when linked, m_MP plus the child's MP value; when unlinked, m_MP alone
    // after a warning.
    if(_m_child != null)
    {
      return m_properties.m_MP + _m_child.GetMPValue();
    }
    else
    {
      XDebug.LogWarning("GetMPValue: child is null!!");
      return m_properties.m_MP;
    }
  }
  
  public override float GetMPGain()     {
    // Like the HP ones, MP gain and bonus forward the child's result and yield zero when unlinked.
    if(_m_child != null)
    {
      return _m_child.GetMPGain();
    }
    else
    {
      XDebug.LogWarning("GetMPValue: child is null!!");
      return 0.0f;
    }
  }
  
  public override float GetMPBonus()     {
    if(_m_child != null)
    {
      return _m_child.GetMPBonus();
    }
    else
    {
      XDebug.LogWarning("GetMPValue: child is null!!");
      return 0.0f;
    }
  }
  
  public override float GetMDValue()     {
    // Example: MD 4 here over a child MD value of 10 gives 14.
    return m_properties.m_MD + _m_child.GetMDValue();
  }
  
  public override float GetMDGain()     {
    return _m_child.GetMDGain();
  }
  
  public override float GetMDBonus()     {
    return _m_child.GetMDBonus();
  }
  
  public override float GetPDValue()     {
    return m_properties.m_PD + _m_child.GetPDValue();
  }
  
  public override float GetPDGain()     {
    return _m_child.GetPDGain();
  }
  
  public override float GetPDBonus()     {
    return _m_child.GetPDBonus();
  }
  
  public override float GetAHValue()     {
    // AH, PD, HPR, MPR, the resistances, PDR, MDR, EXB and MOB follow the same pattern: this
    // item's flat stat plus the child's value.
    return m_properties.m_AH + _m_child.GetAHValue();
  }
  
  public override float GetAHGain()     {
    return _m_child.GetAHGain();
  }
  
  public override float GetAHBonus()     {
    return _m_child.GetAHBonus();
  }
  
  public override float GetHPRValue()     {
    return m_properties.m_HPR + _m_child.GetHPRValue();
  }
  
  public override float GetHPRGain()     {
    return _m_child.GetHPRGain();
  }
  
  public override float GetHPRBonus()     {
    return _m_child.GetHPRBonus();
  }
  
  public override float GetMPRValue()     {
    return m_properties.m_MPR + _m_child.GetMPRValue();
  }
  
  public override float GetMPRGain()     {
    return _m_child.GetMPRGain();
  }
  
  public override float GetMPRBonus()     {
    return _m_child.GetMPRBonus();
  }
  
  public override float GetRES_FValue()     {
    return m_properties.m_RES_F + _m_child.GetRES_FValue();
  }
  
  public override float GetRES_FGain()     {
    return _m_child.GetRES_FGain();
  }
  
  public override float GetRES_FBonus()     {
    return _m_child.GetRES_FBonus();
  }
  
  public override float GetRES_WValue()     {
    return m_properties.m_RES_W + _m_child.GetRES_WValue();
  }
  
  public override float GetRES_WGain()     {
    return _m_child.GetRES_WGain();
  }
  
  public override float GetRES_WBonus()     {
    return _m_child.GetRES_WBonus();
  }
  
  public override float GetRES_WDValue()     {
    return m_properties.m_RES_WD + _m_child.GetRES_WDValue();
  }
  
  public override float GetRES_WDGain()     {
    return _m_child.GetRES_WDGain();
  }
  
  public override float GetRES_WDBonus()     {
    return _m_child.GetRES_WDBonus();
  }
  
  public override float GetRES_LValue()     {
    return m_properties.m_REF_L + _m_child.GetRES_LValue();
  }
  
  public override float GetRES_LGain()     {
    return _m_child.GetRES_LGain();
  }
  
  public override float GetRES_LBonus()     {
    return _m_child.GetRES_LBonus();
  }
  
  public override float GetPDRValue()     {
    return m_properties.m_PDR + _m_child.GetPDRValue();
  }
  
  public override float GetPDRGain()     {
    return _m_child.GetPDRGain();
  }
  
  public override float GetPDRBonus()     {
    return _m_child.GetPDRBonus();
  }
  
  public override float GetMDRValue()     {
    return m_properties.m_MDR + _m_child.GetMDRValue();
  }
  
  public override float GetMDRGain()     {
    return _m_child.GetMDRGain();
  }
  
  public override float GetMDRBonus()     {
    return _m_child.GetMDRBonus();
  }
  
  public override float GetEXBValue()     {
    // EXB contributions add up across stacked pieces in the chain.
    return m_properties.m_EXB + _m_child.GetEXBValue();
  }
  
  public override float GetEXBGain()     {
    return _m_child.GetEXBGain();
  }
  
  public override float GetEXBBonus()     {
    return _m_child.GetEXBBonus();
  }
  
  public override float GetMOBValue()     {
    return m_properties.m_MOB + _m_child.GetMOBValue();
  }
  
  public override float GetMOBGain()     {
    // The child's MOB gain is returned as is; this item never alters it.
    return _m_child.GetMOBGain();
  }
  
  public override float GetMOBBonus()     {
    return _m_child.GetMOBBonus();
  }

  #endregion ATTRIBUTE_GETTERS

}
