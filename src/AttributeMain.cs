/*
 * Keyboard test harness for a Unit's attribute chain. Start equips the assigned weapon. After
 * that, F1 re-equips it, F2 unequips it, F3 drains 20 HP and F4 drains 5 MP, each clamped between
 * zero and the current chain's maximum. OnGUI fills the whole screen with the attribute summary
 * and the unit's status message.
 */
using UnityEngine;

public class AttributeMain : MonoBehaviour
{
    public Unit m_unit;
    public Weapon m_weapon;
    public XBuff m_buff;

	protected void Start()
    {
        // Runs in Start, not Awake, so Unit and Weapon have already fetched their attribute
        // components by the time the weapon is plugged in.
        if( m_weapon != null )
        {
            m_unit.EquipWeapon( m_weapon );
        }
    }
	
	protected void Update()
    {
        if( Input.GetKeyDown( KeyCode.F1 ) )
        {
            m_unit.EquipWeapon( m_weapon );
        }
        else if( Input.GetKeyDown( KeyCode.F2 ) )
        {
            m_unit.EquipWeapon( null );
        }
        else if( Input.GetKeyDown( KeyCode.F3 ) )
        {
            m_unit.unitAttributeOp.currentHP -= 20.0f;
            // The setter already clamps, so 10 HP minus 20 becomes 0, and that raises the unit's
            // empty event.
            m_unit.unitAttributeOp.currentHP = Mathf.Clamp( m_unit.unitAttributeOp.currentHP, 0.0f, m_unit.unitAttributeOp.attributeData.GetHP() );
        }
        else if( Input.GetKeyDown( KeyCode.F4 ) )
        {
            m_unit.unitAttributeOp.currentMP -= 5.0f;
            m_unit.unitAttributeOp.currentMP = Mathf.Clamp( m_unit.unitAttributeOp.currentMP, 0.0f, m_unit.unitAttributeOp.attributeData.GetMP() );
        }
	}

    protected void OnGUI()
    {
        string info = m_unit.unitAttributeOp.ToStringInfo();
        info += "\n";
        info += m_unit.m_message + "\n";

        GUI.Box( new Rect( 0.0f, 0.0f, Screen.width, Screen.height ), info );
    }
}
