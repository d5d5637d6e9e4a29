/*
 * Keeps a unit's current HP and MP within maxima read from the head of a chain of attribute
 * objects. Each added attribute links to the previous head and becomes the new head. Setting HP or
 * MP clamps the value and may raise a fill or empty event. attributeData must be set before either
 * setter or ToStringInfo is used.
 */
using UnityEngine;

public class UnitAttributeOperator
{
    public delegate void HPIsFillHandler();
    public delegate void HPIsEmptyHandler();

    public delegate void MPIsFillHandler();
    public delegate void MPIsEmptyHandler();

    public event HPIsFillHandler    m_hpIsFillEvent;
    public event MPIsFillHandler    m_mpIsFillEvent;

    public event HPIsEmptyHandler   m_hpIsEmptyEvent;
    public event MPIsEmptyHandler   m_mpIsEmptyEvent;

    private XAttribute              _m_attribute = null;

    private XUnitAttribute          _m_unitAttribute = null;



    public float                    m_recoverTime = 1.0f;

    /// <summary>
    /// These starting values are not clamped until they are first assigned.
    /// </summary>
    private float                   _m_currentHP = 1.0f;

    private float                   _m_currentMP = 1.0f;



    public float currentHP
    {
        get
        {
            return _m_currentHP;
        }

        set
        {
            // Example with a maximum of 100: setting 150 stores 100 and raises the fill event, and
            // setting -10 stores 0 and raises the empty event. Fill is tested first, so a maximum
            // of 0 raises only fill. The events fire on every assignment that lands on a bound,
            // not only when the value changes.
            _m_currentHP = Mathf.Clamp( value, 0.0f, _m_attribute.GetHP() );
            if( _m_currentHP == _m_attribute.GetHP() && m_hpIsFillEvent != null )
            {
                m_hpIsFillEvent();
            }
            else if( _m_currentHP == 0.0f && m_hpIsEmptyEvent != null )
            {
                m_hpIsEmptyEvent();
            }
        }
    }

    public float currentMP
    {
        get
        {
            return _m_currentMP;
        }

        set
        {
            _m_currentMP = Mathf.Clamp( value, 0.0f, _m_attribute.GetMP() );
            if( _m_currentMP == _m_attribute.GetMP() && m_mpIsFillEvent != null )
            {
                m_mpIsFillEvent();
            }
            else if( _m_currentMP == 0.0f && m_mpIsEmptyEvent != null )
            {
                m_mpIsEmptyEvent();
            }
        }
    }
    
    public XAttribute attributeData
    {
        get
        {
            return _m_attribute;
        }

        set
        {
            _m_attribute = value;
        }
    }

    public XUnitAttribute unitAttributeData
    {
        get
        {
            return _m_unitAttribute;
        }

        set
        {
            _m_unitAttribute = value;
        }
    }
    
    public void AddAttribute( XAttribute data )
    {
        // The new attribute wraps the current head, so the maxima then come from the new top of
        // the chain.
        data.Link( _m_attribute );
        _m_attribute = data;
    }

    public void RemoveAttribute( XAttributeDecorator data )
    {
        // The head is set to whatever UnLink returns; a null result leaves the head unchanged.
        XAttribute orig = data.UnLink();
        if( orig != null )
        {
            _m_attribute = orig;
        }
    }

    public string ToStringInfo()
    {
        string info = _m_attribute.ToStringInfo();
        info += "\n";
        info += "Current HP: " + currentHP + "\n";
        info += "Current MP: " + currentMP + "\n";
        return info;
    }

    internal void Update()
    {
    }
}
