using UnityEngine;

// An adornment (magic circle) for one of the unit's three slots: its look is attached at
// m_refPoint on the unit's skin, and its optional XEquipmentAttribute joins the unit's attributes.
[AddComponentMenu("ProjectX/Unit/XAdornment")]
public class XAdornment : MonoBehaviour
{
	#region public data
	public XAttachedRefPoint m_refPoint = XAttachedRefPoint.Eye;
	public XAdornmentSkin m_adornmentSkin;
	#endregion
	#region private data
	private XUnit _m_unit;
	private XAdornmentSkin _m_adornmentSkin;
	private XEquipmentAttribute _m_equipmentAttribute;
	#endregion
	#region public function
	public void PlugUnit( XUnit unit )
	{
		if( _m_unit != null )
		{
			UnplugUnit();
		}

		_m_unit = unit;

		if( _m_unit != null )
		{
			if( _m_equipmentAttribute != null )
			{
				_m_unit.unitAttributeOp.AddAttribute( _m_equipmentAttribute );
			}

			if( _m_unit.skin != null && _m_adornmentSkin != null )
			{
				_m_unit.skin.AttachObject( m_refPoint, _m_adornmentSkin );
			}

			// The adornment follows the unit like a weapon does.
			transform.parent = _m_unit.thisTransform;
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.identity;
		}
	}

	public void UnplugUnit()
	{
		if( _m_unit != null )
		{
			if( _m_equipmentAttribute != null )
			{
				_m_unit.unitAttributeOp.RemoveAttribute( _m_equipmentAttribute );
			}

			if( _m_unit.skin != null )
			{
				_m_unit.skin.DetachAdornment( m_refPoint );
			}
		}

		transform.parent = null;
		_m_unit = null;
	}
	#endregion
	#region private function
	protected void Awake()
	{
		_m_equipmentAttribute = GetComponent< XEquipmentAttribute >();

		if( m_adornmentSkin != null )
		{
			_m_adornmentSkin = Object.Instantiate( m_adornmentSkin ) as XAdornmentSkin;
		}
	}

	protected void OnDestroy()
	{
		if( _m_adornmentSkin != null )
		{
			Object.Destroy( _m_adornmentSkin.gameObject );
		}
	}
	#endregion
}
