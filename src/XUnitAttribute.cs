/*
 * Unit formulas that derive base stats from skill points: HP and DEF from CON, SPO and CRT from
 * DEX, MD from INT, and PD and AH from STR, while MP keeps the base value.
 */
using UnityEngine;


public class XUnitAttribute : XUnitBaseAttribute  {

  #region FORMULA

  protected override float CalHP()     {
    return m_skillPoint.m_CON * 30;
  }
  
  protected override float CalDEF()     {
    return m_skillPoint.m_CON * 10;
  }
  
  protected override float CalSPO()     {
    return m_skillPoint.m_DEX * 10;
  }
  
  protected override float CalCRT()     {
    return m_skillPoint.m_DEX * 10;
  }
  
  protected override float CalMD()     {
    return m_skillPoint.m_INT * 2;
  }
  
  protected override float CalPD()     {
    return m_skillPoint.m_STR * 3;
  }
  
  protected override float CalAH()     {
    return m_skillPoint.m_STR * 10;
  }
  
  #endregion FORMULA
  
}
