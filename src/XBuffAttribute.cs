/*
 * Treats a buff as a decorator node that adds its own gain and bonus to every stat in the
 * attribute chain. Each Value override passes straight to the child, so the base value comes from
 * the node at the end of the chain. Each Gain and Bonus override adds this buff's field to its
 * child's result. Reading a stat at the head therefore sums the gains and bonuses of all stacked
 * buffs, and the base-class formula then applies them once.
 */
using System;
using UnityEngine;

[Serializable]
public class XBuffProperties
{
	public float	m_HPGain = 0f;
	public float 	m_HPBonus = 0f;
	
	public float 	m_DEFGain = 0f;
	public float 	m_DEFBonus = 0f;
	
	public float 	m_SPOGain = 0f;
	public float 	m_SPOBonus = 0f;
	
	public float 	m_CRTGain = 0f;
	public float 	m_CRTBonus = 0f;
	
	public float	m_MPGain = 0f;
	public float 	m_MPBonus = 0f;
	
	public float 	m_MDGain = 0f;
	public float 	m_MDBonus = 0f;
	
	public float 	m_PDGain = 0f;
	public float 	m_PDBonus = 0f;
	
	public float 	m_AHGain = 0f;
	public float 	m_AHBonus = 0f;
	
	public float 	m_HPRGain = 0f;
	public float 	m_HPRBonus = 0f;
	
	public float 	m_MPRGain = 0f;
	public float 	m_MPRBonus = 0f;
	
	public float	m_RES_FGain = 0f;
	public float 	m_RES_FBonus = 0f;
	
	public float 	m_RES_WGain = 0f;
	public float 	m_RES_WBonus = 0f;
	
	public float 	m_RES_WDGain = 0f;
	public float 	m_RES_WDBonus = 0f;
	
	public float 	m_RES_LGain = 0f;
	public float 	m_RES_LBonus = 0f;
	
	public float 	m_PDRGain = 0f;
	public float 	m_PDRBonus = 0f;
	
	public float 	m_MDRGain = 0f;
	public float 	m_MDRBonus = 0f;
	
	public float 	m_EXBGain = 0f;
	public float	m_EXBBonus = 0f;
	
	public float 	m_MOBGain = 0f;
	public float 	m_MOBBonus = 0f;
}

public class XBuffAttribute : XAttributeDecorator
{
	/// <summary>
	/// Initialised inline, so a buff created at runtime without serialized data has all-zero
	/// fields.
	/// </summary>
	public XBuffProperties m_buffProperties = new XBuffProperties();
	
	/// <summary>
	/// Every getter in this class reads _m_child, so a buff must be linked to a child before any
	/// stat is read. Reading one while unlinked throws a NullReferenceException.
	/// </summary>
	public override float GetHPValue()
	{
		return _m_child.GetHPValue();
	}
	
	/// <summary>
	/// Gains add across buffs rather than multiply. For example, buffs with HP gains of 0.1 and 0.2
	/// over a base of 200 give 200 × 1.3 = 260, not 200 × 1.1 × 1.2 = 264.
	/// </summary>
	public override float GetHPGain()
	{
		return m_buffProperties.m_HPGain + _m_child.GetHPGain();
	}
	
	/// <summary>
	/// Bonuses are summed the same way and added after scaling, so two buffs with HP bonuses of 5
	/// and 15 add 20 whatever the gain is.
	/// </summary>
	public override float GetHPBonus()
	{
		return m_buffProperties.m_HPBonus + _m_child.GetHPBonus();
	}
	
	public override float GetDEFValue()
	{
		return _m_child.GetDEFValue();
	}
	
	public override float GetDEFGain()
	{
		return m_buffProperties.m_DEFGain + _m_child.GetDEFGain();
	}
	
	public override float GetDEFBonus()
	{
		return m_buffProperties.m_DEFBonus + _m_child.GetDEFBonus();
	}
	
	public override float GetSPOValue()
	{
		return _m_child.GetSPOValue();
	}
	
	public override float GetSPOGain()
	{
		return m_buffProperties.m_SPOGain + _m_child.GetSPOGain();
	}
	
	public override float GetSPOBonus()
	{
		return m_buffProperties.m_SPOBonus + _m_child.GetSPOBonus();
	}
	
	public override float GetCRTValue()
	{
		return _m_child.GetCRTValue();
	}
	
	public override float GetCRTGain()
	{
		return m_buffProperties.m_CRTGain + _m_child.GetCRTGain();
	}
	
	public override float GetCRTBonus()
	{
		return m_buffProperties.m_CRTBonus + _m_child.GetCRTBonus();
	}
	
	public override float GetMPValue()
	{
		return _m_child.GetMPValue();
	}
	
	public override float GetMPGain()
	{
		return m_buffProperties.m_MPGain + _m_child.GetMPGain();
	}
	
	public override float GetMPBonus()
	{
		return m_buffProperties.m_MPBonus + _m_child.GetMPBonus();
	}
	
	public override float GetMDValue()
	{
		return _m_child.GetMDValue();
	}
	
	public override float GetMDGain()
	{
		return m_buffProperties.m_MDGain + _m_child.GetMDGain();
	}
	
	public override float GetMDBonus()
	{
		return m_buffProperties.m_MDBonus + _m_child.GetMDBonus();
	}
	
	public override float GetPDValue()
	{
		return _m_child.GetPDValue();
	}
	
	public override float GetPDGain()
	{
		return m_buffProperties.m_PDGain + _m_child.GetPDGain();
	}
	
	public override float GetPDBonus()
	{
		return m_buffProperties.m_PDBonus + _m_child.GetPDBonus();
	}
	
	public override float GetAHValue()
	{
		return _m_child.GetAHValue();
	}
	
	public override float GetAHGain()
	{
		return m_buffProperties.m_AHGain + _m_child.GetAHGain();
	}
	
	public override float GetAHBonus()
	{
		return m_buffProperties.m_AHBonus + _m_child.GetAHBonus();
	}
	
	public override float GetHPRValue()
	{
		return _m_child.GetHPRValue();
	}
	
	public override float GetHPRGain()
	{
		return m_buffProperties.m_HPRGain + _m_child.GetHPRGain();
	}
	
	public override float GetHPRBonus()
	{
		return m_buffProperties.m_HPRBonus + _m_child.GetHPRBonus();
	}
	
	public override float GetMPRValue()
	{
		return _m_child.GetMPRValue();
	}
	
	public override float GetMPRGain()
	{
		return m_buffProperties.m_MPRGain + _m_child.GetMPRGain();
	}
	
	public override float GetMPRBonus()
	{
		return m_buffProperties.m_MPRBonus + _m_child.GetMPRBonus();
	}
	
	/// <summary>
	/// Resistance stats follow the same pattern: the child supplies the value, and this buff adds
	/// its own gain and bonus on top.
	/// </summary>
	public override float GetRES_FValue()
	{
		return _m_child.GetRES_FValue();
	}
	
	public override float GetRES_FGain()
	{
		return m_buffProperties.m_RES_FGain + _m_child.GetRES_FGain();
	}
	
	public override float GetRES_FBonus()
	{
		return m_buffProperties.m_RES_FBonus + _m_child.GetRES_FBonus();
	}
	
	public override float GetRES_WValue()
	{
		return _m_child.GetRES_WValue();
	}
	
	public override float GetRES_WGain()
	{
		return m_buffProperties.m_RES_WGain + _m_child.GetRES_WGain();
	}
	
	public override float GetRES_WBonus()
	{
		return m_buffProperties.m_RES_WBonus + _m_child.GetRES_WBonus();
	}
	
	public override float GetRES_WDValue()
	{
		return _m_child.GetRES_WDValue();
	}
	
	public override float GetRES_WDGain()
	{
		return m_buffProperties.m_RES_WDGain + _m_child.GetRES_WDGain();
	}
	
	public override float GetRES_WDBonus()
	{
		return m_buffProperties.m_RES_WDBonus + _m_child.GetRES_WDBonus();
	}
	
	public override float GetRES_LValue()
	{
		return _m_child.GetRES_LValue();
	}
	
	public override float GetRES_LGain()
	{
		return m_buffProperties.m_RES_LGain + _m_child.GetRES_LGain();
	}
	
	public override float GetRES_LBonus()
	{
		return m_buffProperties.m_RES_LBonus + _m_child.GetRES_LBonus();
	}
	
	public override float GetPDRValue()
	{
		return _m_child.GetPDRValue();
	}

	/// <summary>
	/// Summed like the other gains. The base getter's 1 - -gain factor still comes to 1 + the total
	/// gain.
	/// </summary>
	public override float GetPDRGain()
	{
		return m_buffProperties.m_PDRGain + _m_child.GetPDRGain();
	}
	
	public override float GetPDRBonus()
	{
		return m_buffProperties.m_PDRBonus + _m_child.GetPDRBonus();
	}

	public override float GetMDRValue()
	{
		return _m_child.GetMDRValue();
	}

	public override float GetMDRGain()
	{
		return m_buffProperties.m_MDRGain + _m_child.GetMDRGain();
	}
	
	public override float GetMDRBonus()
	{
		return m_buffProperties.m_MDRBonus + _m_child.GetMDRBonus();
	}
	
	public override float GetEXBValue()
	{
		return _m_child.GetEXBValue();
	}
	
	public override float GetEXBGain()
	{
		return m_buffProperties.m_EXBGain + _m_child.GetEXBGain();
	}
	
	public override float GetEXBBonus()
	{
		return m_buffProperties.m_EXBBonus + _m_child.GetEXBBonus();
	}
	
	public override float GetMOBValue()
	{
		return _m_child.GetMOBValue();
	}
	
	/// <summary>
	/// The recursion stops at the first node that does not pass the call on; there the base hooks,
	/// or that node's own overrides, supply the final numbers.
	/// </summary>
	public override float GetMOBGain()
	{
		return m_buffProperties.m_MOBGain + _m_child.GetMOBGain();
	}
	
	public override float GetMOBBonus()
	{
		return m_buffProperties.m_MOBBonus + _m_child.GetMOBBonus();
	}
}
