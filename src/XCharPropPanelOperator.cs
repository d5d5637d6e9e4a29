/*
 * Lets the player spend unspent skill points on CON, DEX and STR of the character in the current
 * data slot. Points are first held in a temporary XSkillPoint and a remaining counter, and the
 * labels show the base value plus pending points. AddToAttr commits them to both the loaded unit
 * and the current data slot, then resets. OnBringIn must run before the Add methods, because they
 * read the slot character that it loads. The money label follows the shared cost-money event,
 * subscribed in Awake and removed in OnDestroy.
 */
using UnityEngine;

public class XCharPropPanelOperator : MonoBehaviour {
	
	public XCharLoader m_charLoader;
	public SpriteText m_Money;
	
	public SpriteText m_attrSTR;
	public SpriteText m_attrDEX;
	public SpriteText m_attrCON;
	public SpriteText m_skillpoint;
	
	public GameObject[] skillButtons;
	
	/// <summary>
	/// Points still available in this session; set from the shared SkillPoint value on each reset.
	/// </summary>
	private int _m_restskillpoints=0;
	/// <summary>
	/// Pending additions not yet written back.
	/// </summary>
	private XSkillPoint _m_temSP = new XSkillPoint();
	
	
	public void OnBringIn()
	{
		// The slot character is loaded first, since Reset reads it.
		m_charLoader.LoadSlotChar(XMain.instance.commonData.m_currentSlotDataIndex);
		ResetTempSkillPoints();
	}
	
	
	
	public void AddCON()
	{
		if(_m_restskillpoints>0)
		{
			_m_temSP.m_CON++; _m_restskillpoints--;
			// The label shows committed plus pending value, e.g. a base of 5 with 2 pending shows
			// 7.
			m_attrCON.Text = (GetCurrentUnitSkillPoint().m_CON + _m_temSP.m_CON).ToString();
			m_skillpoint.Text = _m_restskillpoints.ToString();
		}
	}
	public void AddDEX()
	{
		if(_m_restskillpoints>0)
		{
			_m_temSP.m_DEX++; _m_restskillpoints--;
			m_attrDEX.Text = (GetCurrentUnitSkillPoint().m_DEX + _m_temSP.m_DEX).ToString();
			m_skillpoint.Text = _m_restskillpoints.ToString();
		}
		
	}
	public void AddSTR()
	{
		if(_m_restskillpoints>0)
		{
			_m_temSP.m_STR++; _m_restskillpoints--;
			m_attrSTR.Text = (GetCurrentUnitSkillPoint().m_STR + _m_temSP.m_STR).ToString();
			m_skillpoint.Text = _m_restskillpoints.ToString();
		}
	}	
	
	public XSkillPoint GetCurrentUnitSkillPoint()
	{
		int slotIndex = XMain.instance.commonData.m_currentSlotDataIndex;
		// Expects the current slot's character to have been loaded into the loader.
		XUnit unit = m_charLoader.m_SlotChar[slotIndex];
		return unit.unitAttributeOp.unitAttribute.m_skillPoint;
	}
	
	public void AddToAttr()
	{
		XSkillPoint currentUnitSkillPoint = GetCurrentUnitSkillPoint();
	 	// The chained assignment first adds the pending points to the unit's skill point object,
	 	// then copies the new total into the current data slot.
	 	XMain.instance.commonData.currentDataSlot.m_skillPoint.m_CON = currentUnitSkillPoint.m_CON += _m_temSP.m_CON;
	  	XMain.instance.commonData.currentDataSlot.m_skillPoint.m_DEX = currentUnitSkillPoint.m_DEX += _m_temSP.m_DEX;
	  	XMain.instance.commonData.currentDataSlot.m_skillPoint.m_INT = currentUnitSkillPoint.m_INT += _m_temSP.m_INT;
	  	XMain.instance.commonData.currentDataSlot.m_skillPoint.m_STR = currentUnitSkillPoint.m_STR += _m_temSP.m_STR;
		// The shared pool keeps only what was not spent.
		XMain.instance.commonData.SkillPoint = _m_restskillpoints;
		ResetTempSkillPoints();
	}
	
	private void ResetTempSkillPoints()
	{
		_m_restskillpoints = XMain.instance.commonData.SkillPoint;
		_m_temSP.m_CON = 0;
		_m_temSP.m_DEX = 0;
		_m_temSP.m_INT =0;
		_m_temSP.m_STR = 0;
		// Labels show committed values only, since pending points are now zero.
		XSkillPoint temp = GetCurrentUnitSkillPoint();
		m_attrCON.Text = temp.m_CON.ToString();
		m_attrDEX.Text = temp.m_DEX.ToString();
		m_attrSTR.Text = temp.m_STR.ToString();
		m_skillpoint.Text = _m_restskillpoints.ToString();
		
		
		// 如果有剩余点数，按钮可以发亮点击
		if(_m_restskillpoints>0)
		{
			for(int i =0;i < skillButtons.GetLength(0);i++)
			{
				skillButtons[i].SetActiveRecursively(true);
			}
		}
		else
		{
			for(int i =0;i < skillButtons.GetLength(0);i++)
			{
				skillButtons[i].SetActiveRecursively(false);
			}
		}
	}
	
	private void CostMoneyHandler(int totalMoney)
	{
		// Ignores the argument and rereads the total from common data.
		m_Money.Text = XMain.instance.commonData.totalMoney.ToString();
	}
	
	void Awake()
	{
		XMain.instance.commonData.m_costMoneyEvent += this.CostMoneyHandler;
		m_Money.Text = XMain.instance.commonData.totalMoney.ToString();
	}
	
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	void OnEnable()
	{
	}
	
	void OnDisable()
	{
		// Hides every preview model when the panel closes.
		m_charLoader.HideAllChars();
	}
	
	void OnDestroy()
	{
		XMain.instance.commonData.m_costMoneyEvent -= this.CostMoneyHandler;
	}
}
