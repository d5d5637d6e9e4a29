/*
 * Adds the XBuffAttribute found on the same object to a unit's attribute chain while plugged in,
 * and removes it on UnPlugUnit. Awake must run first so that the attribute has been fetched.
 */
using UnityEngine;

public class Buff : MonoBehaviour
{
    // PRIVATE MEMBERS
    private Unit _m_unit = null;
    private XBuffAttribute _m_buffAttribute = null;
	
    // PUBLIC METHODS
    public void PlugUnit( Unit unit )
    {
        _m_unit = unit;
        // A null unit only clears the link, and nothing is added.
        if( _m_unit != null )
        {
            _m_unit.unitAttributeOp.AddAttribute( _m_buffAttribute );
        }
    }

    public void UnPlugUnit()
    {
        if( _m_unit != null )
        {
            _m_unit.unitAttributeOp.RemoveAttribute( _m_buffAttribute );
            _m_unit = null;
        }
    }
	
    protected void Awake()
    {
        _m_buffAttribute = this.GetComponent<XBuffAttribute>();
    }
	
    protected void Update()
    {
    }
}
