/*
 * Combines character stats from a chain of linked attribute nodes. Each stat is read as value × (1
 * + gain) + bonus, and the three parts come from virtual hooks that return zero here and are
 * overridden in subclasses. Link on a decorator makes the argument its child and points the
 * child's parent back at it. The outermost node therefore has no parent, and GetFirstOne finds it
 * by climbing. UnLink takes a decorator out of that chain, and ToStringInfo prints every combined
 * stat.
 */
using System;
using UnityEngine;

[Serializable]
public class XProperties
{
	public float	m_HP = 100f;
	public float	m_DEF = 0;
	public float	m_SPO = 0;
	public float	m_CRT = 0;
	
	public float	m_MP = 100f;
	public float	m_MD = 0;
	public float	m_PD = 0;
	public float 	m_AH = 0;
	
	public float 	m_HPR = 0;
	public float 	m_MPR = 0;
	public float	m_RES_F = 0;
	public float	m_RES_W = 0;
	public float 	m_RES_WD = 0;
	public float 	m_REF_L = 0;
	public float	m_PDR = 0f;
	public float 	m_MDR = 0f;
	
	public float	m_EXB = 0;
	public float	m_MOB = 0;
}

public abstract class XAttribute : MonoBehaviour
{
	public XProperties m_properties = new XProperties();
	
	/// <summary>
	/// The gain multiplies the value only, and the bonus is added afterwards, so a bonus is never
	/// scaled by the gain.
	/// </summary>
	public float GetHP()
	{
		// For example, a base of 100 with a gain of 0.2 and a bonus of 10 gives 100 * 1.2 + 10 = 130.
		return GetHPValue() * (1 + GetHPGain()) + GetHPBonus();
	}
	
	/// <summary>
	/// The base hooks return zero. With a value of zero, any gain is multiplied away and only the
	/// bonus is left: value 0, gain 0.5 and bonus 10 give 10.
	/// </summary>
	public virtual float GetHPValue()
	{
		return 0f;
	}

	public virtual float GetHPGain()
	{
		return 0f;
	}
	
	public virtual float GetHPBonus()
	{
		return 0f;
	}
	public float GetDEF()
	{
		return GetDEFValue() * (1 + GetDEFGain()) + GetDEFBonus();
	}
	
	public virtual float GetDEFValue()
	{
		return 0f;
	}
	
	public virtual float GetDEFGain()
	{
		return 0f;
	}
	
	public virtual float GetDEFBonus()
	{
		return 0f;
	}
	
	public float GetSPO()
	{
		return GetSPOValue() * (1 + GetSPOGain()) + GetSPOBonus();
	}
	
	public virtual float GetSPOValue()
	{
		return 0f;
	}
	
	public virtual float GetSPOGain()
	{
		return 0f;
	}
	
	public virtual float GetSPOBonus()
	{
		return 0f;
	}
	
	public float GetCRT()
	{
		return GetCRTValue() * (1 + GetCRTGain()) + GetCRTBonus();
	}
	
	public virtual float GetCRTValue()
	{
		return 0f;
	}
	
	public virtual float GetCRTGain()
	{
		return 0f;
	}
	
	public virtual float GetCRTBonus()
	{
		return 0f;
	}
	
	public float GetMP()
	{
		return GetMPValue() * (1 + GetMPGain()) + GetMPBonus();
	}
	
	public virtual float GetMPValue()
	{
		return 0f;
	}
	
	public virtual float GetMPGain()
	{
		return 0f;
	}
	
	public virtual float GetMPBonus()
	{
		return 0f;
	}
	public float GetMD()
	{
		return GetMDValue() * (1 + GetMDGain()) + GetMDBonus();
	}
	
	public virtual float GetMDValue()
	{
		return 0f;
	}
	
	public virtual float GetMDGain()
	{
		return 0f;
	}
	
	public virtual float GetMDBonus()
	{
		return 0f;
	}
	public float GetPD()
	{
		return GetPDValue() * (1 + GetPDGain()) + GetPDBonus();
	}
	
	public virtual float GetPDValue()
	{
		return 0f;
	}
	
	public virtual float GetPDGain()
	{
		return 0f;
	}
	
	public virtual float GetPDBonus()
	{
		return 0f;
	}
	public float GetAH()
	{
		return GetAHValue() * (1 + GetAHGain()) + GetAHBonus();
	}
	
	public virtual float GetAHValue()
	{
		return 0f;
	}
	
	public virtual float GetAHGain()
	{
		return 0f;
	}
	
	public virtual float GetAHBonus()
	{
		return 0f;
	}
	public float GetHPR()
	{
		return GetHPRValue() * (1 + GetHPRGain()) + GetHPRBonus();
	}
	
	public virtual float GetHPRValue()
	{
		return 0f;
	}
	
	public virtual float GetHPRGain()
	{
		return 0f;
	}
	
	public virtual float GetHPRBonus()
	{
		return 0f;
	}
	public float GetMPR()
	{
		return GetMPRValue() * (1 + GetMPRGain()) + GetMPRBonus();
	}
	
	public virtual float GetMPRValue()
	{
		return 0f;
	}
	
	public virtual float GetMPRGain()
	{
		return 0f;
	}
	
	public virtual float GetMPRBonus()
	{
		return 0f;
	}
	public float GetRES_F()
	{
		return GetRES_FValue() * (1 + GetRES_FGain()) + GetRES_FBonus();
	}
	
	public virtual float GetRES_FValue()
	{
		return 0f;
	}
	
	public virtual float GetRES_FGain()
	{
		return 0f;
	}
	
	public virtual float GetRES_FBonus()
	{
		return 0f;
	}
	public float GetRES_W()
	{
		return GetRES_WValue() * (1 + GetRES_WGain()) + GetRES_WBonus();
	}
	
	public virtual float GetRES_WValue()
	{
		return 0f;
	}
	
	public virtual float GetRES_WGain()
	{
		return 0f;
	}
	
	public virtual float GetRES_WBonus()
	{
		return 0f;
	}
	public float GetRES_WD()
	{
		return GetRES_WDValue() * (1 + GetRES_WDGain()) + GetRES_WDBonus();
	}
	
	public virtual float GetRES_WDValue()
	{
		return 0f;
	}
	
	public virtual float GetRES_WDGain()
	{
		return 0f;
	}
	
	public virtual float GetRES_WDBonus()
	{
		return 0f;
	}
	public float GetRES_L()
	{
		return GetRES_LValue() * (1 + GetRES_LGain()) + GetRES_LBonus();
	}
	
	public virtual float GetRES_LValue()
	{
		return 0f;
	}
	
	public virtual float GetRES_LGain()
	{
		return 0f;
	}
	
	public virtual float GetRES_LBonus()
	{
		return 0f;
	}
	
	/// <summary>
	/// Subtracting the negated gain is the same as adding it, so this matches the other stats:
	/// value 20, gain 0.25 and bonus 0 give 20 × 1.25 = 25.
	/// </summary>
	public float GetPDR()
	{
		return GetPDRValue() * (1f - -GetPDRGain()) + GetPDRBonus();
	}
	
	public virtual float GetPDRValue()
	{
		return 0f;
	}
	
	public virtual float GetPDRGain()
	{
		return 0f;
	}
	
	public virtual float GetPDRBonus()
	{
		return 0f;
	}
	
	public float GetMDR()
	{
		return GetMDRValue() * (1f - -GetMDRGain()) + GetMDRBonus();
	}
	
	public virtual float GetMDRValue()
	{
		return 0f;
	}
	
	public virtual float GetMDRGain()
	{
		return 0f;
	}
	
	public virtual float GetMDRBonus()
	{
		return 0f;
	}
	
	public float GetEXB()
	{
		return GetEXBValue() * (1 + GetEXBGain()) + GetEXBBonus();
	}

	public virtual float GetEXBValue()
	{
		return 0f;
	}

	public virtual float GetEXBGain()
	{
		return 0f;
	}

	public virtual float GetEXBBonus()
	{
		return 0f;
	}

	public float GetMOB()
	{
		return GetMOBValue() * (1 + GetMOBGain()) + GetMOBBonus();
	}
	
	public virtual float GetMOBValue()
	{
		return 0f;
	}
	
	public virtual float GetMOBGain()
	{
		return 0f;
	}

	public virtual float GetMOBBonus()
	{
		return 0f;
	}

	public virtual XAttribute GetLastOne()
	{
		return null;
	}

	/// <summary>
	/// Recurses through parent links until it reaches the node with no parent, which is the head of
	/// the chain. Reading stats there includes every decorator's share.
	/// </summary>
	public virtual XAttribute GetFirstOne()
	{
		if (_m_parent == null)
		{
			return this;
		}
		return _m_parent.GetFirstOne();
	}
	
	/// <summary>
	/// A plain attribute keeps no child, so linking to it does nothing.
	/// </summary>
	public virtual void Link(XAttribute att)
	{
	}
	
	public virtual XAttribute UnLink()
	{
		return null;
	}

	/// <summary>
	/// Each line calls the combined getter, so on a decorator the text reflects the whole chain
	/// below it. The last line has no trailing newline.
	/// </summary>
	public virtual string ToStringInfo()
	{
		string str = string.Empty;
		str += "HP: " + GetHP().ToString() + "\n";
		str += "DEF: " + GetDEF().ToString() + "\n";
		str += "SPO: " + GetSPO().ToString() + "\n";
		str += "CRT: " + GetCRT().ToString() + "\n";
		
		str += "MP: " + GetMP().ToString() + "\n";
		str += "MD: " + GetMD().ToString() + "\n";
		str += "PD: " + GetPD().ToString() + "\n";
		str += "AH: " + GetAH().ToString() + "\n";
		
		str += "HPR: " + GetHPR().ToString() + "\n";
		str += "MPR: " + GetMPR().ToString() + "\n";
		str += "RED_F: " + GetRES_F().ToString() + "\n";
		str += "RED_W: " + GetRES_W().ToString() + "\n";
		str += "RED_WD: " + GetRES_WD().ToString() + "\n";
		str += "RED_L: " + GetRES_L().ToString() + "\n";
		str += "PDR: " + GetPDR().ToString() + "\n";
		str += "MDR: " + GetMDR().ToString() + "\n";

		str += "EXB: " + GetEXB().ToString() + "\n";
		str += "MOB: " + GetMOB().ToString();

		return str;
	}

	/// <summary>
	/// Sets only the back-reference and leaves the parent's own child field unchanged.
	/// </summary>
	internal virtual void LinkParent(XAttribute parent)
	{
		_m_parent = parent;
	}
	/// <summary>
	/// _m_parent points toward the head of the chain and _m_child toward its end. Link and UnLink
	/// keep the two in step.
	/// </summary>
	protected XAttribute _m_parent;
	protected XAttribute _m_child;
}

public abstract class XAttributeDecorator : XAttribute
{
	public override XAttribute GetLastOne()
	{
		if (_m_child != null)
		{
			return _m_child.GetLastOne();
		}
		return null;
	}
	
	/// <summary>
	/// A null argument is ignored and the existing child is kept. A new child replaces the old one,
	/// and the old child's parent pointer is left as it was.
	/// </summary>
	public override void Link(XAttribute child)
	{
		if (child != null)
		{
			_m_child = child;
			_m_child.LinkParent(this);
			return;
		}
	}
	
	/// <summary>
	/// With a parent, the parent relinks straight to this node's child, closing the gap, and null
	/// is returned because the head is unchanged. With no parent, this node is the head: the
	/// child's parent is cleared and the child is returned as the new head, so callers must keep
	/// that result.
	/// </summary>
	public override XAttribute UnLink()
	{
		XAttribute first = null;
		if (_m_parent!= null)
		{
			_m_parent.Link(_m_child);
			_m_parent = null;
			_m_child = null;
		}
		else
		{
			_m_child.LinkParent(null);
			first = _m_child;
		}
		return first;
	}
}
