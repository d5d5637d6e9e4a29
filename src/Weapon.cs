/*
 * Adds the XEquipmentAttribute on the same object to a unit's attribute chain while equipped, and
 * removes it on unplug. Unit.EquipWeapon calls both, and Awake must have run first.
 */
using UnityEngine;

public class Weapon : MonoBehaviour
{
    private Unit _m_unit = null;
    private XEquipmentAttribute _m_equipmentAttribute = null;

    public void PlugUnit( Unit unit )
    {
        _m_unit = unit;
        if( _m_unit != null )
        {
            _m_unit.unitAttributeOp.AddAttribute( _m_equipmentAttribute );
        }
    }

    public void UnPlugUnit()
    {
        if( _m_unit != null )
        {
            _m_unit.unitAttributeOp.RemoveAttribute( _m_equipmentAttribute );
            _m_unit = null;
        }
    }

    protected void Awake()
    {
        _m_equipmentAttribute = this.GetComponent<XEquipmentAttribute>();
    }

    protected void Update()
    {

    }
}
