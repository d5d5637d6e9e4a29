/*
 * Four pickup kinds built on XBaseTreasure, each overriding ProcessPlayerDefine and returning
 * true, so only players consume them. The element pickup starts with a random element, switches it
 * every switchEleTime seconds and tints its effect to match. HP and MP pickups add to the unit's
 * current values. The money pickup scales its amount by the unit's MOB() factor before adding it
 * to the shared total.
 */
using UnityEngine;
using System.Collections;

using ProjectX.Element;

[AddComponentMenu("ProjectX/SystemModule/XElementTreasure")]
public class XElementTreasure : XBaseTreasure
{
    public float switchEleTime = 3f;

    private Element _m_element;

    protected override void Initial()
    {
        _m_element = GenerateElement(true);
        StartCoroutine(SwitchElement());
    }

    protected override bool ProcessPlayerDefine(ref XUnit unit)
    {
        if (unit.weapon.m_element == _m_element)
        {
            unit.weapon.currentLevel++;
        }
        else
        {
            // The old level, floored at 0, carries over to the new weapon: level 2 stays 2, and -1
            // becomes 0.
            int unitLevel = Mathf.Max(unit.weapon.currentLevel, 0);
            XWeapon wp = XBattleRoot.instance.gameRuleManager.BorrowPlayerWeapon(_m_element);
            if (wp != null)
            {
                // The weapon that EquipWeapon hands back, if any, is returned to the game rule
                // manager.
                wp = unit.EquipWeapon(wp);
                unit.weapon.currentLevel = unitLevel;
                if (wp != null)
                {
                    XBattleRoot.instance.gameRuleManager.ReturnPlayerWeapon(ref wp);
                }
            }
        }
        switch (_m_element)
        {
            case Element.FIRE:
                _m_text.Color = Color.red;
                break;
            case Element.LIGHT:
                _m_text.Color = Color.yellow;
                break;
            case Element.WATER:
                _m_text.Color = Color.blue;
                break;
        }
        _m_text.Text = "Ele:" + _m_element.ToString();
        return true;
    }

    protected override void Run()
    {
        if (_m_sfx != null)
        {
            switch (_m_element)
            {
                case Element.FIRE:
                    _m_sfx.color = new Color32(128, 0, 0, 255);
                    break;
                case Element.LIGHT:
                    _m_sfx.color = new Color32(128, 115, 0, 255);
                    break;
                case Element.WATER:
                    _m_sfx.color = new Color32(0, 74, 128, 255);
                    break;
            }
        }
    }

    private Element GenerateElement(bool random)
    {
        int element = 0;
        if (random)
        {
            // Random.Range with integer arguments excludes the upper bound, so this yields 0 to 3.
            element = Random.Range(0, 4);
        }
        else
        {
            // Steps to the next enum value with wrap-around. With five values, 1 gives 2 and then
            // 3, while 3 gives 4 and then 1, so the element alternates.
            element = (((int)_m_element) + 1) % (System.Enum.GetValues(typeof(Element)).Length);
        }

        // Values 0 and 4 become 1 and 2 becomes 3, so only 1 or 3 comes out. A random start is 1
        // for draws of 0 or 1 and 3 for draws of 2 or 3.
        if (element == 0 || element == 4)
        {
            element = 1;
        }
        else if (element == 2)
        {
            element = 3;
        }
        return (Element)element;
    }
    IEnumerator SwitchElement()
    {
        while (true)
        {
            yield return new WaitForSeconds(switchEleTime);
            _m_element = GenerateElement(false);
        }
    }
}
[AddComponentMenu("ProjectX/SystemModule/XHealthTreasure")]
public class XHPTreasure : XBaseTreasure
{
    public float m_HP;
    protected override bool ProcessPlayerDefine(ref XUnit unit)
    {
        unit.unitAttributeOp.currentHP += m_HP;

        _m_text.Text = "+HP" + m_HP;
        _m_text.Color = Color.red;
        return true;
    }
}



[AddComponentMenu("ProjectX/SystemModule/XManaTreasure")]
public class XMPTreasure : XBaseTreasure
{
    public float m_MP;
    protected override bool ProcessPlayerDefine(ref XUnit unit)
    {
        unit.unitAttributeOp.currentMP += m_MP;
        _m_text.Text = "+MP" + m_MP;
        _m_text.Color = Color.blue;

        return true;
    }
}


[AddComponentMenu("ProjectX/SystemModule/XMoneyTrease")]
public class XMoneyTreasure : XBaseTreasure
{
    public int m_money;

    protected override bool ProcessPlayerDefine(ref XUnit unit)
    {
        // The scaled amount is truncated toward zero, so 10 × 1.25 gives 12.
        int money = (int)(m_money * unit.unitAttributeOp.MOB());
        XMain.instance.commonData.totalMoney += money;
        _m_text.Text = "+$" + money;
        _m_text.Color = Color.yellow;
        return true;
    }
}
