/*
 * Unit owns an attribute operator whose chain starts at the XUnitAttribute component on the same
 * object. It lets one weapon at a time add its attribute on top of that chain. Awake wires up the
 * base attribute and subscribes to the operator's HP and MP fill and empty events, which set the
 * displayed status message. The buff list and map are only exposed here; nothing in this class
 * fills them.
 */
using System.Collections.Generic;
using UnityEngine;

public class Unit : MonoBehaviour
{
    private Weapon _m_weapon = null;
    
    private UnitAttributeOperator _m_unitAttributeOperator = new UnitAttributeOperator();
    
    public string m_message = "NORMAL";

    private List<XBuff> _m_buffList = new List<XBuff>();

    private Dictionary<string, List<XBuff>> _m_buffMap = new Dictionary<string, List<XBuff>>();



    public UnitAttributeOperator unitAttributeOp
    {
        get
        {
            return _m_unitAttributeOperator;
        }
    }

    public List<XBuff> buffList
    {
        get
        {
            return _m_buffList;
        }
    }

    public Dictionary<string, List<XBuff>> buffMap
    {
        get
        {
            return _m_buffMap;
        }
    }

    /// <summary>
    /// Unplugs the current weapon before plugging in the new one, so the old attribute leaves the
    /// chain first. Passing null only unequips. Returns the previous weapon, or null if there was
    /// none.
    /// </summary>
    public Weapon EquipWeapon( Weapon weapon )
    {
        Weapon originWeapon = null;
        if( _m_weapon != null )
        {
            _m_weapon.UnPlugUnit();
        }
        
        originWeapon = _m_weapon;

        _m_weapon = weapon;
        if( _m_weapon != null )
        {
            _m_weapon.PlugUnit( this );
        }

        return originWeapon;
    }

    protected void Awake()
    {
        _m_unitAttributeOperator.unitAttributeData = this.GetComponent<XUnitAttribute>();
        // attributeData is the head of the chain. It starts as the unit's own attribute until
        // equipment is added.
        _m_unitAttributeOperator.attributeData = _m_unitAttributeOperator.unitAttributeData;

        _m_unitAttributeOperator.m_hpIsFillEvent += HPIsFillCallback;
        _m_unitAttributeOperator.m_hpIsEmptyEvent += HPIsEmptyCallback;
        _m_unitAttributeOperator.m_mpIsFillEvent += MPIsFillCallback;
        _m_unitAttributeOperator.m_mpIsEmptyEvent += MPIsEmptyCallback;
    }

    protected void Update()
    {
        _m_unitAttributeOperator.Update();
    }

    private void HPIsFillCallback()
    {
    }

    private void HPIsEmptyCallback()
    {
        m_message = "IS DEAD!!";
    }

    private void MPIsFillCallback()
    {
        m_message = "MP is FILL!!";
    }

    private void MPIsEmptyCallback()
    {
    }
}
