/*
 * Runs a multi-round battle. It holds the configured rounds, the player unit, one pooled weapon
 * per element, buff choices and treasure drop tables, and drives a small state machine whose
 * current state gets Execute once per frame from Update. Play sets the round index and enters the
 * start state; a finished round passes through the end state back into PlayNextRound, which plays
 * the next round or switches to the finish state. Awake must run before Play, since it sets the
 * round count and links each round back here. Prepare and ClearAll add and remove the same four
 * handlers, so each Prepare should be matched by one ClearAll.
 */
using UnityEngine;
using System.Collections.Generic;

public class XGameRuleManager : MonoBehaviour
{
	#region public member variables
	public XRound[]				m_rounds;
	public XSFX					m_levelUpSFX;
	public XSFX					m_deathSFX;
	public XTreasureData[] 		m_treasures;
	public XBuffInfo[] 			m_buffInfo;
	public Transform[] 			m_wayPoints;
	#endregion

	#region view game result
	public XGameResult m_gameResult = new XGameResult();
	#endregion
	
	#region private member variables
	private List<XBuffInfo> 	_m_buffInfoList = new List<XBuffInfo>();
	private XUnit				_m_player;
	private XWeapon[]			_m_playerWeapons = new XWeapon[3];
	private int[]				_m_randomBuffIndex;
	#endregion

	#region private/internal member variables
	/// <summary>
	/// -1 means no round has started yet; Play only stores indices from 0 to _m_maxRound - 1.
	/// </summary>
	internal int				_m_currentRound = -1;
	/// <summary>
	/// Set from m_rounds.Length in Awake; Play, PlayNextRound and isFinalRound all compare against
	/// it.
	/// </summary>
	internal int				_m_maxRound;
	internal XGameRuleState		_m_currentState;
	#endregion
	
	#region Parameters
	public XUnit player
	{
		get
		{
			return _m_player;
		}
	}
	
	/// <summary>
	/// With 3 rounds this is true only at index 2; the run state uses it to skip the buff window
	/// after the last round.
	/// </summary>
	public bool isFinalRound
	{
		get
		{
			if(_m_currentRound == _m_maxRound - 1)
				return true;
			else
				return false;
		}
	}
	#endregion
	
	#region XGameRuleManager member methods
	public void AddChild(GameObject GO)
	{
		GO.transform.parent = this.transform;
	}
	
	public void RemoveChild(GameObject GO)
	{
		if(GO.transform.parent == this.transform)
			GO.transform.parent = null;
	}
	
	/// <summary>
	/// An out-of-range index returns false and changes nothing. On success the start state's Enter
	/// starts the round, and the HUD shows the round 1-based, so index 0 displays 1.
	/// </summary>
	public bool Play(int round)
	{
		if(round >= 0 && round < _m_maxRound)
		{
			_m_currentRound = round;
			SwitchState(XStartGameRuleState.instance);

			XMain.instance.ui.mainPanelOperator.battlePanelOperator.hud.round = _m_currentRound + 1;
			
			return true;
		}
		return false;
	}

	/// <summary>
	/// Past the last round, the index is stepped back so it still points at the final round, which
	/// the finish state reads. With 3 rounds at index 2 it goes to 3, back to 2, then to the finish
	/// state.
	/// </summary>
	public void PlayNextRound()
	{
		_m_currentRound++;
		if(_m_currentRound < _m_maxRound)
		{
			Play(_m_currentRound);
		}
		else
		{
			_m_currentRound--;
			SwitchState(XFinishGameRuleState.instance);
		}
	}
	
	/// <summary>
	/// Builds the player from the current data slot: the unit prefab, its four skill points, the
	/// skin, the fire weapon from the pool, then any eye, back or tail adornment whose name is not
	/// empty. Finally the player is parented under this manager. Awake fills the weapon pool, so
	/// calling this before Awake equips no weapon.
	/// </summary>
	public void PreparePlayerData()
	{
		XDataSlot dataSlot = XMain.instance.commonData.currentDataSlot;
		GameObject go = (GameObject)Instantiate(Resources.Load(XResourcePaths.m_Unit + dataSlot.m_unit)); // always load unit by player choice
		if(go != null)
		{
			_m_player = go.GetComponent<XUnit>();
			if(_m_player != null)
			{
				// move skill points from data to player
				_m_player.unitAttributeOp.unitAttribute.m_skillPoint.m_CON = dataSlot.m_skillPoint.m_CON;
				_m_player.unitAttributeOp.unitAttribute.m_skillPoint.m_DEX = dataSlot.m_skillPoint.m_DEX;
				_m_player.unitAttributeOp.unitAttribute.m_skillPoint.m_INT = dataSlot.m_skillPoint.m_INT;
				_m_player.unitAttributeOp.unitAttribute.m_skillPoint.m_STR = dataSlot.m_skillPoint.m_STR;

				go = (GameObject)Instantiate(Resources.Load(XResourcePaths.m_UnitSkin + dataSlot.m_unitSkin)); // always load skin by player choice
				if(go != null)
				{
					XSkin skin = go.GetComponent<XSkin>();
					if(skin != null)
					{
						_m_player.EquipSkin(skin);
					}
				}

				// equip player's weapon
				XWeapon weapon = BorrowPlayerWeapon(Element.FIRE);
				if(weapon != null)
				{
					_m_player.EquipWeapon(weapon);
				}

				if(dataSlot.m_adoEye != string.Empty)
				{
					go = (GameObject)Instantiate(Resources.Load(XResourcePaths.m_Adornment + dataSlot.m_adoEye));
					if(go != null)
					{
						XAdornment eye = go.GetComponent<XAdornment>();
						if(eye != null)
						{
							_m_player.EquipAdornment(XAttachedRefPoint.Eye, eye);
						}
					}
				}

				if(dataSlot.m_adoBack != string.Empty)
				{
					go = (GameObject)Instantiate(Resources.Load(XResourcePaths.m_Adornment + dataSlot.m_adoBack));
					if(go != null)
					{
						XAdornment back = go.GetComponent<XAdornment>();
						if(back != null)
						{
							_m_player.EquipAdornment(XAttachedRefPoint.Back, back);
						}
					}
				}

				if(dataSlot.m_adoTail != string.Empty)
				{
					go = (GameObject)Instantiate(Resources.Load(XResourcePaths.m_Adornment + dataSlot.m_adoTail));
					if(go != null)
					{
						XAdornment tail = go.GetComponent<XAdornment>();
						if(tail != null)
						{
							_m_player.EquipAdornment(XAttachedRefPoint.Tail, tail);
						}
					}
				}

				AddChild(_m_player.gameObject); // attach child to GameRuleManger
			}
		}
		else
		{
			// Logged only when the unit instance is null; a prefab without an XUnit component is
			// skipped without a log.
			XDebug.LogError("XGameRuleManager::PrepareData(): Prepare player fail!!");
		}
	}

	public void Prepare()
	{
		// add delegate first!
		XHUD hud = XMain.instance.ui.mainPanelOperator.battlePanelOperator.hud;
		hud.buffWindow.m_showWindowEvent += GenerateRandomBuffCallback;
		hud.buffWindow.m_chooseBuffEvent += ChooseBuffCallback;
		hud.m_settleComboEvent += SettleComboCallback;

		XMain.instance.commonData.m_earnMoneyEvent += OnEarnMoneyCallback;
	}

	public void ClearAll()
	{
		// delete delegate
		XHUD hud = XMain.instance.ui.mainPanelOperator.battlePanelOperator.hud;
		hud.buffWindow.m_showWindowEvent -= GenerateRandomBuffCallback;
		hud.buffWindow.m_chooseBuffEvent -= ChooseBuffCallback;
		hud.m_settleComboEvent -= SettleComboCallback;
		
		XMain.instance.commonData.m_earnMoneyEvent -= OnEarnMoneyCallback;
	}

	/// <summary>
	/// Maps each element to a fixed pool slot, in the same order Awake fills it: 0 fire, 1 light, 2
	/// water. Any other element gives null. The weapon is switched on before it is returned, and it
	/// stays in the array; ReturnPlayerWeapon switches it off again.
	/// </summary>
	public XWeapon BorrowPlayerWeapon(Element ele)
	{
		XWeapon weapon = null;
		switch(ele)
		{
			case Element.FIRE:
			weapon = _m_playerWeapons[0];
			break;
			case Element.LIGHT:
			weapon = _m_playerWeapons[1];
			break;
			case Element.WATER:
			weapon = _m_playerWeapons[2];
			break;
		}
		
		if(weapon != null)
			weapon.gameObject.SetActiveRecursively(true);

		return weapon;
	}

	public void ReturnPlayerWeapon(ref XWeapon weapon)
	{
		if(weapon != null)
			weapon.gameObject.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Adds one skill use to the game result per call.
	/// </summary>
	public void IssuseSkill(ref List<XSkill> usedSkillList)
	{
		m_gameResult.totalUsedSkill += 1;
	}
	
	public void OnHitCallback(int score)
	{
		XMain.instance.ui.mainPanelOperator.battlePanelOperator.hud.score += score;
	}
	
	public void OnKillCallback()
	{
		m_gameResult.totalKill += 1;
	}
	
	/// <summary>
	/// Any death report ends the game: the finish state is entered and gamepad input is turned off.
	/// </summary>
	public void OnDeathCallback(XUnit unit)
	{
		SwitchState(XFinishGameRuleState.instance);
		XBattleRoot.instance.playerController.enableGamePad = false;
	}

	public void OnEarnMoneyCallback(int money)
	{
		m_gameResult.money += money;
	}
	#endregion
	
	#region Monobehavior override
	protected void	Awake()
	{
		_m_maxRound = m_rounds.Length;
		
		// set game rule to round
		foreach(XRound round in m_rounds)
		{
			// Each round reaches back through this link for the totals, treasure drops, waypoints
			// and the default death effect.
			round.gameRuleManager = this;
		}
		
		// prepare buff
		foreach(XBuffInfo info in m_buffInfo)
		{
			info.Initial();
			_m_buffInfoList.Add(info);
		}
		
		// preinstatiate all element weapon
		for(int i = 0; i < _m_playerWeapons.Length; ++i)
		{
			string objName = string.Empty;
			switch(i)
			{
				case 0:
				objName = XMain.instance.commonData.currentDataSlot.m_weaponFire;
				break;
				case 1:
				objName = XMain.instance.commonData.currentDataSlot.m_weaponLight;
				break;
				case 2:
				objName = XMain.instance.commonData.currentDataSlot.m_weaponWater;
				break;
			}
			
			GameObject go = (GameObject)Instantiate(Resources.Load(XResourcePaths.m_Weapon + objName));
			if(go != null)
			{
				_m_playerWeapons[i] = go.GetComponent<XWeapon>();
				_m_playerWeapons[i].gameObject.SetActiveRecursively(false);
			}
		}
	}
	
	protected void Update()
	{
		if(_m_currentState != null)
			_m_currentState.Execute(this);
	}

	protected void OnDrawGizmos()
	{
		foreach(Transform wayPoint in m_wayPoints)
		{
			Gizmos.DrawWireSphere(wayPoint.position, 0.5f);
		}
	}
	#endregion

	#region RuleState member functions
	/// <summary>
	/// Exit on the outgoing state always runs before Enter on the incoming one. Passing null leaves
	/// no state, and Update then does nothing.
	/// </summary>
	internal void SwitchState(XGameRuleState state)
	{
		if(_m_currentState != null)
			_m_currentState.Exit(this);
		
		_m_currentState = state;
		if(_m_currentState != null)
			_m_currentState.Enter(this);
	}
	#endregion
	
	#region Some function for object pool
	/// <summary>
	/// Weighted pick: one roll in 0..99 is matched against cumulative bands of m_percentage. With
	/// weights 30 and 50 the bands are 0-29 and 30-79, so a roll of 45 picks the second entry and a
	/// roll of 85 matches nothing and returns null. An empty table also returns null. The copy is
	/// put on layer 11 and parented here.
	/// </summary>
	internal XBaseTreasure CreateTreasure()
	{
		if(m_treasures.Length <= 0)
			return null;
		
		int lastPercentage = 0;
		int percentage = Random.Range(0, 100);
		XTreasureData data = null;
		foreach(XTreasureData treasure in m_treasures)
		{
			int range = lastPercentage + treasure.m_percentage;
			if(percentage < range && percentage >= lastPercentage)
			{
				data = treasure;
				break;
			}
			
			lastPercentage = range;
		}

		if(data != null)
		{
			XBaseTreasure treasure = Object.Instantiate(data.m_treasure) as XBaseTreasure; // I MUST cast down!!, or it will return PrefabType.GameObject
			treasure.gameObject.layer = 11;
			AddChild(treasure.gameObject);

			return treasure;
		}
		
		return null;
	}

	/// <summary>
	/// Copies the given treasure instead of rolling the table; XRound uses this for NPCs that have
	/// a fixed drop.
	/// </summary>
	internal XBaseTreasure InstTreasure(ref XBaseTreasure treasure)
	{
		XBaseTreasure newTreasure = Object.Instantiate(treasure) as XBaseTreasure; // I MUST cast down!!, or it will return PrefabType.GameObject
		newTreasure.gameObject.layer = 11;
		AddChild(newTreasure.gameObject);

		return newTreasure;
	}
	#endregion

	#region Const Class
	[System.Serializable]
	public class XTreasureData
	{
		public XBaseTreasure m_treasure;
		public int m_percentage;
	}
	#endregion

	#region Callbacks
	/// <summary>
	/// Runs when the buff window opens. It first drops entries that fail IsLegal, then picks three
	/// indices and fills buttons 0 to 2. With fewer than three entries left, no button is set up
	/// and _m_randomBuffIndex keeps its earlier value.
	/// </summary>
	private void GenerateRandomBuffCallback()
	{
		// remove all out-dated buff
		List<int> needRemoveIndex = new List<int>();
		for(int i=0; i< _m_buffInfoList.Count; ++i)
		{
			if(!_m_buffInfoList[i].IsLegal())
			{
				needRemoveIndex.Add(i);
			}
		}

		// Removing from the highest index down keeps the stored indices valid: removing 1 then 3
		// in forward order would hit the item that was at 4.
		for(int i = needRemoveIndex.Count - 1; i >= 0; --i)
		{
			_m_buffInfoList.RemoveAt(needRemoveIndex[i]);
		}

		if(_m_buffInfoList.Count >= 3)
		{
			_m_randomBuffIndex = XMath.RandomRange(0, _m_buffInfoList.Count, 3);
			
			XHUD hud = XMain.instance.ui.mainPanelOperator.battlePanelOperator.hud;
			for(int i=0; i < 3; ++i)
			{
				XBuffInfo buff = _m_buffInfoList[_m_randomBuffIndex[i]];
				hud.buffWindow.SetupButton(i, ref buff);
			}
		}
	}
	
	/// <summary>
	/// index is a button slot from 0 to 2. It maps through the indices picked in
	/// GenerateRandomBuffCallback to a buff, which is instantiated and equipped on the player.
	/// </summary>
	private void ChooseBuffCallback(int index)
	{
		if(_m_buffInfoList.Count >= 3)
		{
			XBuff buff = _m_buffInfoList[_m_randomBuffIndex[index]].InstantiateBuff();
			_m_player.EquipBuff(buff);
		}
		else
			XDebug.LogError("XGameRuleManager::ChooseBuffCallback: the count of buff less than 3!!");
	}

	private void SettleComboCallback(int combos)
	{
		// calculate max combos
		m_gameResult.maxCombos = combos;
	}
	#endregion
}
