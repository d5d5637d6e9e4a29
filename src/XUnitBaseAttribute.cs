/*
 * Root of an attribute chain, the node at its end, which GetLastOne returns as itself. Its core
 * stat getters delegate to virtual Cal hooks. By default these hooks return the raw values in
 * m_properties, so subclasses can replace them with formulas. Regeneration, resistances, PDR, MDR,
 * EXB and MOB come straight from m_properties.
 */
using UnityEngine;


[System.Serializable]
public class XSkillPoint  {
  /// <summary>
  /// Each attribute starts at 1, so a fresh unit already has one point in every stat.
  /// </summary>
  public int    m_CON = 1;
  public int    m_DEX = 1;
  public int    m_INT = 1;
  public int    m_STR = 1;
}

public class XUnitBaseAttribute : XAttribute  {

  /// <summary>
  /// Read by the Cal formulas in subclasses and raised when the operator allots skill points.
  /// </summary>
  public XSkillPoint              m_skillPoint        = new XSkillPoint();
  
  /// <summary>
  /// 移動速度
  /// </summary>
  public float                    m_speed             = 10.0f;
  
  /// <summary>
  /// 一個Level需要的經驗值
  /// </summary>
  public int                      m_EXP               = 100;
  
  #region ATTRIBUTE_GETTERS

  public override float GetHPValue()     {
    return CalHP();
  }

  public override float GetDEFValue()      {
    return CalDEF();
  }

  public override float GetSPOValue()      {
    return CalSPO();
  }

  public override float GetCRTValue()      {
    return CalCRT();
  }


  public override float GetMPValue()      {
    return CalMP();
  }

  public override float GetMDValue()      {
    return CalMD();
  }

  public override float GetPDValue()      {
    return CalPD();
  }

  public override float GetAHValue()      {
    return CalAH();
  }

  public override float GetHPRValue()      {
    return m_properties.m_HPR;
  }
  public override float GetMPRValue()      {
    return m_properties.m_MPR;
  }

  public override float GetRES_FValue()      {
    return m_properties.m_RES_F;
  }
  
  public override float GetRES_WValue()      {
    return m_properties.m_RES_W;
  }

  public override float GetRES_WDValue()      {
    return m_properties.m_RES_WD;
  }
  
  public override float GetRES_LValue()      {
    return m_properties.m_REF_L;
  }

  public override float GetPDRValue()      {
    return m_properties.m_PDR;
  }

  public override float GetMDRValue()      {
    return m_properties.m_MDR;
  }

  public override float GetEXBValue()      {
    return m_properties.m_EXB;
  }

  public override float GetMOBValue()       {
    return m_properties.m_MOB;
  }

  /// <summary>
  /// Returns itself, marking this node as the end of the chain.
  /// </summary>
  public override XAttribute GetLastOne()     {
    return this;
  }

  #endregion ATTRIBUTE_GETTERS
  
  #region FORMULA
  
  /// <summary>
  /// Default hook; XUnitAttribute overrides it to derive HP from CON.
  /// </summary>
  protected virtual float CalHP()     {
    return m_properties.m_HP;
  }
  
  protected virtual float CalDEF()     {
    return m_properties.m_DEF;
  }
  
  protected virtual float CalSPO()     {
    return m_properties.m_SPO;
  }
  
  protected virtual float CalCRT()     {
    return m_properties.m_CRT;
  }
  
  /// <summary>
  /// MP has no override in XUnitAttribute, so there it stays the raw m_properties value.
  /// </summary>
  protected virtual float CalMP()     {
    return m_properties.m_MP;
  }
  
  protected virtual float CalMD()     {
    return m_properties.m_MD;
  }
  
  protected virtual float CalPD()     {
    return m_properties.m_PD;
  }
  
  protected virtual float CalAH()     {
    return m_properties.m_AH;
  }
  
  #endregion FORMULA
  
}
