/*
 * Weapon equipment that adds a flat MD gain to the child's; e.g. m_MDGain 5 over a child gain of 2
 * returns 7.
 */
using UnityEngine;

[System.Serializable]
public class XWeaponProperties {
  public float                  m_MDGain    = 0;
}

public class XWeaponAttribute : XEquipmentAttribute  {
  public XWeaponProperties      m_weaponProperties = new XWeaponProperties();
  
  public override float GetMDGain()     {
    return m_weaponProperties.m_MDGain + _m_child.GetMDGain();
  }
}
