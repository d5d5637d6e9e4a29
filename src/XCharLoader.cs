/*
 * Builds character preview models from slot data and keeps two fixed sets of four: characters
 * loaded from saved data slots and preset new-character choices. LoadCharBySlotInfo instantiates
 * the unit prefab from Resources, copies the slot's skill points, equips skin, weapon and up to
 * three adornments, then parents the unit under this object. LoadNewChar and LoadSlotChar fill the
 * arrays lazily and leave each model inactive. ShowSelectedChar and ShowNewCharater hide every
 * model in both arrays before activating one, so only the chosen one stays active. The camera
 * viewport is set separately through SetUpCamera.
 */
using UnityEngine;
using System.Xml.Serialization;

public class XCharLoader : MonoBehaviour {

	public Camera m_camera;

	/// <summary>
	/// Index matches the data slot id passed to LoadSlotChar; entries stay null until that slot is
	/// loaded.
	/// </summary>
	public XUnit[] m_SlotChar = new XUnit[4];

    /// <summary>
    /// Preset choices filled in Start; index 0 to 3 selects the fixed unit and skin set in
    /// LoadNewChar.
    /// </summary>
    public XUnit[] m_NewChars = new XUnit[4];	
	
	void Start () {
	  // Loads every preset at startup, so each later ShowNewCharater finds its model already
	  // built.
	  for(int i =0;i< m_NewChars.GetLength(0);i++)
	  {
		   LoadNewChar( i);
	  }
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void SetUpCamera(Vector3 center,float width,float height)
	{
		// The half-screen offsets treat center as relative to the screen middle. With width 200,
		// height 100 and center (0,0) on an 800x600 screen, the rect starts at (300, 250) and is
		// 100 wide (half of width) and 100 high.
		Rect _viewPort = new Rect(center.x - width/2 +Screen.width/2, center.y -height/2+Screen.height/2,
					width/2, height);
		m_camera.pixelRect = _viewPort;
	}
	
	public void HideAllChars()
	{
		for(int i =0;i <m_SlotChar.GetLength(0);i++)
		{
			if(m_SlotChar[i]!=null)
			{
				m_SlotChar[i].gameObject.SetActiveRecursively(false);
			}
		}
		
		for(int i =0;i <m_NewChars.GetLength(0);i++)
		{
			if(m_NewChars[i] != null)
			{
				m_NewChars[i].gameObject.SetActiveRecursively(false);
			}
		}
	}
	
	public void ShowSelectedChar(int id)
	{
		HideAllChars();
		// id is not range checked, and the slot must already have been loaded by LoadSlotChar, or
		// the entry is null.
		m_SlotChar[id].gameObject.SetActiveRecursively(true);
	}
	
	public void ShowNewCharater(int id)
	{
		HideAllChars();
		m_NewChars[id].gameObject.SetActiveRecursively(true);
	}
	
	public void ImposterSetup(Transform trans,int id)
	{
		 // Reparents the preset model under the given transform and zeroes only its local x,
		 // keeping the y and z it has relative to the new parent.
		 m_NewChars[id].gameObject.transform.parent = trans;
		 Vector3 tran = m_NewChars[id].gameObject.transform.localPosition;
		 m_NewChars[id].gameObject.transform.localPosition = new Vector3(0f,tran.y,tran.z);
	}
	
	
	// 动态加载
	public XUnit LoadCharBySlotInfo(XDataSlot slot)
	{
		// The path is the unit folder prefix plus the slot's unit name, and the cast expects the
		// loaded asset to be a GameObject.
		GameObject tempobj = (GameObject)GameObject.Instantiate(Resources.Load( XResourcePaths.m_Unit + slot.m_unit  ));
		if(tempobj!=null)
		{
			XUnit temp = tempobj.GetComponent<XUnit>();
			if(temp != null)
			{
				//加载技能点数
				temp.unitAttributeOp.unitAttribute.m_skillPoint.m_CON = slot.m_skillPoint.m_CON;
				temp.unitAttributeOp.unitAttribute.m_skillPoint.m_DEX = slot.m_skillPoint.m_DEX;
				temp.unitAttributeOp.unitAttribute.m_skillPoint.m_INT = slot.m_skillPoint.m_INT;
				temp.unitAttributeOp.unitAttribute.m_skillPoint.m_STR = slot.m_skillPoint.m_STR;
				
				
				// load skin
				tempobj = (GameObject)GameObject.Instantiate(Resources.Load(XResourcePaths.m_UnitSkin + slot.m_unitSkin));
				if(tempobj!= null)
				{
					XSkin skin = tempobj.GetComponent<XSkin>();
					if(skin!=null)
					{
						temp.EquipSkin( skin);
					}
				}
				
				// load weapon
				tempobj =  (GameObject)GameObject.Instantiate(Resources.Load(XResourcePaths.m_Weapon + slot.m_weaponFire));
				if(tempobj!=null)
				{
					XWeapon tempweapon = tempobj.GetComponent<XWeapon>();
					if(tempweapon != null)
					{
						 temp.EquipWeapon( tempweapon);
					}
				}
			
				//load adornment
				if(slot.m_adoEye!= string.Empty)
				{
					tempobj =  (GameObject)GameObject.Instantiate(Resources.Load(XResourcePaths.m_Adornment + slot.m_adoEye));
					if(tempobj!=null)
					{
							XAdornment tempado = tempobj.GetComponent<XAdornment>();
							if(tempado != null)
							{
									temp.EquipAdornment(XAttachedRefPoint.Eye, tempado);
							}
					}
				}
				
				if(slot.m_adoBack!= string.Empty)
				{
					tempobj =  (GameObject)GameObject.Instantiate(Resources.Load(XResourcePaths.m_Adornment + slot.m_adoBack));
					if(tempobj!=null)
					{
							XAdornment tempado = tempobj.GetComponent<XAdornment>();
							if(tempado != null)
							{
									temp.EquipAdornment(XAttachedRefPoint.Back, tempado);
							}
					}
				}
				
				if(slot.m_adoTail!= string.Empty)
				{
					tempobj =  (GameObject)GameObject.Instantiate(Resources.Load(XResourcePaths.m_Adornment + slot.m_adoTail));
					if(tempobj!=null)
					{
							XAdornment tempado = tempobj.GetComponent<XAdornment>();
							if(tempado != null)
							{
									temp.EquipAdornment(XAttachedRefPoint.Tail, tempado);
							}
					}
				}
				
				temp.m_bLockY = false;// Player角色不再锁住y坐标，允许执行轴动画
				// The local transform is reset and the scale set to 100 before the model is placed
				// at this loader's x and z with a world y of 1000.
				temp.gameObject.transform.localPosition = new Vector3(0,0,0);
				temp.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0,0,0));
				temp.gameObject.transform.localScale = new Vector3(100,100,100);
				// Turns the unit to face negative z through its own MoveRotate.
				temp.MoveRotate(new Vector3(0,0,-1));
				temp.gameObject.transform.position = new Vector3(gameObject.transform.position.x, 1000f, gameObject.transform.position.z);
				// Parenting after setting the world position keeps that world position, so the
				// model becomes a child still at height 1000.
				temp.gameObject.transform.parent = gameObject.transform;
				
				return temp;
			}
		}
		else
		{
			// Reached only when the instantiated unit object is null; a prefab without an XUnit
			// component returns null without logging.
			XDebug.LogError("XCharLoader::PrepareData(): Prepare player fail!!");
		}
		
		return null;
	}
	
	public void LoadNewChar(int id)
	{
		// Presets already loaded are kept, so repeated calls do not create duplicates.
		if(m_NewChars[id]!=null)
			return;
		
		XDataSlot newDS = new XDataSlot();
		switch(id)
		{
        // Case 0 keeps the defaults of a fresh XDataSlot; cases 1 to 3 share one unit and differ
        // only in skin.
        case 0:
			break;	
		case 1:
			newDS.m_unit = "8003001";
			newDS.m_unitSkin = "ChinaFishSkin1_1";
			break;
		case 2:
			newDS.m_unit = "8003001";
			newDS.m_unitSkin = "ChinaFishSkin2_1";
			break;
		case 3:
			newDS.m_unit = "8003001";
			newDS.m_unitSkin = "ChinaFishSkin2_2";
			break;
		}
		m_NewChars[id] = LoadCharBySlotInfo(newDS);
		// Models start hidden until a Show method activates them.
		m_NewChars[id].gameObject.SetActiveRecursively(false);
	}
	
	public void LoadSlotChar(int id)
	{
		// Loads only when the slot has data and no model exists yet for that index.
		XDataSlot slot = XMain.instance.commonData.GetDataSolt(id);
		if(slot!= null && m_SlotChar[id]== null)
		{
			m_SlotChar[id] = LoadCharBySlotInfo(slot);
			m_SlotChar[id].gameObject.SetActiveRecursively(false);
		}
	}
	
	public void UnLoadChars()
	{
		// Destroys only the preset models; slot models are left in place.
		for(int i =0;i <m_NewChars.GetLength(0);i++)
		{
			if(m_NewChars[i] != null)
			{
				GameObject.Destroy(m_NewChars[i].gameObject);
			}
		}
	}
	
}
