/*
 * Plain data for one character save slot: state, level, experience, skill points, unit and skin
 * names, and three weapon names. XCommonData stores State as its integer value, so reordering the
 * enum changes what saved data means.
 */
using UnityEngine;


public class XDataSlot
{
    public enum State { USED = 0, EMPTY, LOCKED }
	public State m_state = State.LOCKED;

    public int m_level = 1;
    public int m_exp = 0;

    public int m_nonAllotSkillPoint = 0;
    public XSkillPoint m_skillPoint = new XSkillPoint();

    public string m_unit = "8000001";
    public string m_unitSkin = "WuBaJingSkin2";
    public string m_adoEye = string.Empty;
    public string m_adoBack = string.Empty;
    public string m_adoTail = string.Empty;

    public string m_weaponFire = "Stick_2";
    public string m_weaponLight = "Glove_1";
    public string m_weaponWater = "Spear_2";
}
