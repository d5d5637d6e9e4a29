/*
 * A Unity component that owns a character's skin, weapon, adornments, skills and buffs, moves it
 * through its CharacterController, and resolves incoming hits into damage, knockback, death and
 * recycling. The equip methods unplug the previous item before plugging the new one and return the
 * old item undestroyed, and OnDestroy relies on that to collect and destroy everything. Attack
 * input builds a command string that the weapon and skills consume. The animation controller found
 * under the skin raises state events that set the move lock, hittable and damageable flags and
 * drive facing and knockback each frame. Those subscriptions must move with the controller
 * whenever the skin changes.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[RequireComponent(typeof(CharacterController))]
public class XUnit : MonoBehaviour
{
	#region delegate
	public delegate void RecycleHandler(XUnit sender);
	public delegate void IssuseSkillHandler(ref List<XSkill> usedSkillList);
	public delegate void EquipWeaponHandler(ref XWeapon newWeapon, ref XWeapon oldWeapon);
	public delegate void DeathHandler(XUnit unit);
	#endregion
	#region public data
	/// <summary>
	/// Templates only: Start instantiates a copy of each one and equips the copy, so this array is
	/// never plugged itself.
	/// </summary>
	public XSkill[] m_skills;									// 角色身上所帶技能
	public bool m_bLockY = true;								// 玩家鎖定 Y 座標變化
	#endregion
	#region private data
	private CharacterController _m_charController;				// 角色 CharacterController 元件
	private XAnimationController _m_animController;				// 角色動畫控制元件
	private XSkin _m_skin;										// 角色外觀元件
	private XWeapon _m_weapon;									// 角色手上所持武器
	private	Transform _m_thisTransform;							// 角色 Transform 元件
	private	bool _m_inputForwardInverseAnim;					// 設定角色動畫是否倒退
	private XUnitAttributeOperator _m_unitAttributeOperator;	// 角色狀態控制器
	/// <summary>
	/// Indexed by the integer value of XAttachedRefPoint, so only reference points whose value is 0
	/// to 2 fit here.
	/// </summary>
	private XAdornment[] _m_ados = new XAdornment[3];			// 三個可安裝魔法陣的掛載點
	/// <summary>
	/// Starts locked, so Move and MoveRotate ignore non-free movement until the normal-state
	/// callback clears it.
	/// </summary>
	private bool _m_lockmove = true;							// 是否鎖定行動
	/// <summary>
	/// Toggled by animation events through OnDam; while true, OnHit skips knockback and a light hit
	/// only flashes the skin.
	/// </summary>
	private bool _m_enableOnDam = false;						// 是否可接受傷害
	private Vector3 _m_inputForwardDir = Vector3.zero;			// 輸入搖桿所得到的角色前進方向
	/// <summary>
	/// Letters A, B and H accumulate for combos, and a skill digit replaces the whole string;
	/// entering the normal or hit state clears it.
	/// </summary>
	private string _m_command = string.Empty;					// 輸入指令字串
	/// <summary>
	/// World position the hit state slides the unit toward each frame; OnHit sets it.
	/// </summary>
	private Vector3 _m_punchStrengthPos = Vector3.zero;			// 角色衝撞力移動位置
	/// <summary>
	/// Keyed by buff name, so each list is a stack of same-named buffs and its first entry stands
	/// for all of them.
	/// </summary>
	private Dictionary<string, List<XBuff>> _m_buffMap = new Dictionary<string, List<XBuff>>();					// Buff List
	private List<XSkill> _m_skillList = new List<XSkill>();		// 角色已安裝技巧清單
	/// <summary>
	/// Cleared on entering the hit state and set again on leaving it.
	/// </summary>
	private bool _m_enableIssueAttackOrder = true;				// 是否可以執行攻擊指令
	private bool _m_enableOnHit = true;							// 是否可被敵方打到

	#endregion
	#region public function
	/// <summary>
	/// The old skin is returned still alive and detached. Callbacks are removed before the old
	/// controller is dropped; otherwise it would keep invoking this unit.
	/// </summary>
	public XSkin EquipSkin( XSkin skin )
	{
		// 更換角色外觀
		XWeapon oldWeapon = null;
		if( _m_skin != null )
		{
			// Taking the weapon off first lets it be plugged back onto the new skin below; when
			// the new skin is null it stays off.
			oldWeapon = EquipWeapon( null );
			
			RemoveAnimationCallBack();
			_m_skin.UnplugUnit();
			_m_animController = null;
		}
		
		XSkin oldSkin = _m_skin;
		_m_skin = skin;
		
		if( _m_skin != null )
		{
			_m_skin.PlugUnit( this );
			// Looked up only after PlugUnit, so the controller of the newly attached skin is found
			// among the children.
			_m_animController = GetComponentInChildren< XAnimationController >();
			SetupAnimationCallBack();
			
			if( oldWeapon != null )
			{
				EquipWeapon( oldWeapon );
			}
			
			// Buffs stay equipped across the swap; only their effects are replayed on the new
			// skin.
			foreach( List<XBuff> buffList in _m_buffMap.Values )
			{
				// 重新安裝 buff 效果
				foreach( XBuff buff in buffList )
				{
					buff.PlaySFX();
				}
			}
		}
		
		return oldSkin;
	}
	
	public XWeapon EquipWeapon( XWeapon weapon )
	{
		// 安裝武器
		if( _m_weapon != null )
		{
			_m_weapon.UnplugUnit();
		}
		
		XWeapon oldWeapon = _m_weapon;
		_m_weapon = weapon;
		
		if( _m_weapon != null )
		{
			_m_weapon.PlugUnit( this );
		}
		
		// Raised on every call, even null to null. Handlers receive both by reference and can
		// replace the stored weapon.
		if (m_equipWeapinEvent != null)
		{
			m_equipWeapinEvent(ref _m_weapon, ref oldWeapon);
		}
		
		return oldWeapon;
	}
	
	/// <summary>
	/// Returns true only when the buff passed the stack and exclusivity checks and was plugged in.
	/// </summary>
	public bool EquipBuff(XBuff buff)
	{
		// 安裝 buff
		List<XBuff> buffList = null;
		bool isExist = _m_buffMap.TryGetValue(buff.name, out buffList);
        if (isExist == false)//! We have to add a new buff List
        {
            // The list is added before the legality check, so a rejected first buff still leaves
            // an empty entry under its name.
            buffList = new List<XBuff>();

            _m_buffMap.Add(buff.name, buffList);
        }
		if (buffList != null && IsBuffLegal( ref buff, ref buffList) )
        {
            buff.PlugUnit( this );
            buffList.Add( buff );

			return true;
        }
		
		return false;
	}
	
	public void UnEquipBuff( XBuff buff )
	{
		// 卸下一個 buff
		if( buff != null )
		{
			List<XBuff> buffList = null;
			// The name entry stays in the map even when its list becomes empty; the buff is
			// unplugged whether or not it was found.
			if( buffMap.TryGetValue( buff.name, out buffList ) )
			{
				buffList.Remove( buff );
			}
			
			buff.UnPlugUnit();
		}
	}
	
	public void RemoveAllBuff()
	{
		// 卸下所有 buff
		foreach( List<XBuff> buffList in _m_buffMap.Values )
		{
			foreach( XBuff buff in buffList )
			{
				if( buff != null )
				{
                    buff.UnPlugUnit();
				}
			}
			
			// Each list is emptied before the map itself, so anyone holding a list reference also
			// sees it empty.
			buffList.Clear();
		}
		
		_m_buffMap.Clear();
	}
	
	/// <summary>
	/// A duplicate by name is ignored: not plugged, not added and not destroyed.
	/// </summary>
	public void EquipSkill( XSkill skill )
	{
		// 安裝技能
		if( IsExistSkill( skill ) == false )
		{
			skill.PlugUnit( this );
			_m_skillList.Add( skill );
			
			skill.transform.parent = thisTransform;
		}
	}
	
	/// <summary>
	/// Always unplugs the given skill, then removes the first stored entry whose name matches, with
	/// or without the "(Clone)" suffix; for example, passing "Fire" removes a stored "Fire(Clone)".
	/// </summary>
	public void UnEquipSkill( XSkill skill )
	{
		// 卸下技能
		skill.UnplugUnit();
		
		foreach( XSkill s in _m_skillList )
		{
			if(
				s.name == skill.name ||
				s.name == (skill.name + "(Clone)") )
			{
				// The break is required because removing from a list during foreach would make the
				// next iteration throw.
				_m_skillList.Remove( s );
				break;
			}
		}
	}
	
	private bool IsExistSkill( XSkill skill )
	{
		// 檢查此技能是否被安裝過
		foreach( XSkill s in _m_skillList )
		{
			// Matches equal names, or a stored "Fire" against an incoming "Fire(Clone)", so an
			// instantiated copy of an equipped template counts as present.
			if(
				s.name == skill.name ||
				(s.name + "(Clone)") == skill.name )
			{
				return true;
			}
		}
		
		return false;
	}
	
	public void RemoveAllSkill()
	{
		// 卸下所有技能
		foreach( XSkill skill in _m_skillList )
		{
			// A destroyed Unity object compares equal to null, which is the case this branch
			// reports.
			if( skill != null )
			{
				skill.UnplugUnit();
				UnityEngine.Object.Destroy( skill.gameObject );
			}
			else
			{
				XDebug.LogWarning ("XUnit::RemoveAllSkill(): There is a skill which is removed before.");
			}
		}
		
		_m_skillList.Clear();
	}
	
	public XAdornment EquipAdornment( XAttachedRefPoint refPoint, XAdornment ado )
	{
		// 安裝魔法陣
		int index = (int)refPoint;
		// An out-of-range point returns null and leaves the given adornment unplugged.
		if( index >= 0 && index < _m_ados.Length )
		{
			if( _m_ados[index] != null )
			{
				_m_ados[ index ].UnplugUnit();
			}
			
			XAdornment oldAdo = _m_ados[ index ];
			_m_ados[ index ] = ado;

			if( _m_ados[ index ] != null )
			{
				_m_ados[ index ].PlugUnit( this );
			}
			
			return oldAdo;
		}
		
		return null;
	}

	public void Move( Vector3 dir )
	{
		// Move to direction with default unitAttribute, and don't rotate this orientation
		Move( dir, unitAttributeOp.Speed() * Time.deltaTime );
	}
	
	public void Move( Vector3 dir, float delta )
	{
		// Move to direction with specified speed, and don't rotate this orientation
		Move( dir, delta, false );
	}
	
	public void Move( Vector3 dir, float delta, bool free )
	{
		// Move to direction with specified speed, and don't rotate this orientation
		if( free || isLockMove == false )
		{
            if (_m_charController.enabled)
            {
                _m_charController.Move(dir * delta);
            }
		}
	}
	
	public void MoveRotate( Vector3 dir )
	{
		// Move to direction with default unitAttribute, and rotate orientation
		MoveRotate(dir, unitAttributeOp.Speed() * Time.deltaTime, false, false );
	}

	public void MoveRotate( Vector3 dir, float delta )
	{
		// Move to direction with specified speed, and rotate orientation
		MoveRotate( dir, delta, false, false );
	}

	public void MoveRotate( Vector3 dir, float delta, bool inverseDir )
	{
		// Move to direction with specified speed, and rotate orientation
		MoveRotate( dir, delta, inverseDir, false );
	}
	
	/// <summary>
	/// The transform is not turned here: the input direction is only recorded, and the normal-state
	/// callback rotates toward it each frame.
	/// </summary>
	public void MoveRotate( Vector3 dir, float delta, bool inverseDir, bool free )
	{
		// Move to direction with specified speed, and rotate orientation
		if( dir != Vector3.zero )
		{
			_m_thisTransform.TransformDirection(dir);
			dir.Normalize();
			
			// With inverseDir, input more than 90 degrees from the facing keeps the unit facing
			// the opposite way and flags the run animation to play backwards, so the unit
			// backpedals.
			if( inverseDir && Vector3.Dot( _m_thisTransform.forward, dir ) < 0.0f )
			{
				_m_inputForwardInverseAnim = true;
				_m_inputForwardDir = -dir;
			}
			else
			{
				_m_inputForwardInverseAnim = false;
				_m_inputForwardDir = dir;
			}
		}
		
		if( free || isLockMove == false )
		{
            if (_m_charController.enabled)
            {
                // dir has been normalized when non-zero, so delta is the distance covered this
                // frame; a zero dir moves nothing.
                _m_charController.Move(dir * delta);
            }
		}
	}
	
	/// <summary>
	/// canIssue never changes, so every call returns true.
	/// </summary>
	public bool IssueAttackOrder( XAttackType type )
	{
		// 依輸入的技能觸發命令字串
		bool canIssue = true;
		
		switch( type )
		{
		case XAttackType.HEAVY_ATTACK:
			_m_command += "B";
			break;
		case XAttackType.LIGHT_ATTACK:
			_m_command += "A";
			// Only the first light attack of a chain is passed to the weapon; later letters just
			// extend the string, such as "AB" or "AH".
			if( _m_command.Length == 1 && _m_weapon != null )
			{
				_m_weapon.Issuse( ref _m_command );
			}
			break;
		case XAttackType.HOLD:
			_m_command += "H";
			break;
		case XAttackType.SKILL_1:
			// A skill digit discards any pending combo letters.
			_m_command = string.Empty;
			_m_command += "1";
			IssuseSkill( ref _m_command );
			break;
		case XAttackType.SKILL_2:
			_m_command = string.Empty;
			_m_command += "2";
			IssuseSkill( ref _m_command );
			break;
		case XAttackType.SKILL_3:
			_m_command = string.Empty;
			_m_command += "3";
			IssuseSkill( ref _m_command );
			break;
		default:
			break;
		}

		
		return canIssue;
	}
	
	/// <summary>
	/// Collects every equipped skill whose Issuse accepts the command. The command is kept and true
	/// is returned only when at least one skill matched and someone listens to the skill event;
	/// otherwise the command is cleared.
	/// </summary>
	private bool IssuseSkill( ref string command )
	{
		List<XSkill> issuedSkillList = new List<XSkill>();
		
		foreach( XSkill skill in _m_skillList )
		{
			if( skill.Issuse( ref command ) )
			{
				issuedSkillList.Add( skill );
			}
		}

		if (issuedSkillList.Count > 0 && m_issuseSkillEvent != null)
		{
			m_issuseSkillEvent(ref issuedSkillList);
			
			return true;
		}
		
		command = string.Empty;
		return false;
	}
	
	/// <summary>
	/// Returns true when this hit brought HP to zero or below. The attacker must hold a weapon,
	/// since its element feeds the damage formula.
	/// </summary>
	public bool OnHit( ref XBullet bullet, ref XUnit attacker, ref XBulletAttackData data )
	{
		// 被子彈打到
		float critialPercentage	= IsCritial( attacker.unitAttributeOp.Critical() );
		// Damage is truncated to int after scaling; for example, CalDemage 40 × critical 1.5 ×
		// hurt 0.5 gives 30.
		unitAttributeOp.currentHP -= (int)(CalDemage( ref attacker, attacker.weapon.m_element) * critialPercentage * data.m_hurtPercentage);
		
		if( unitAttributeOp.currentHP > 0.0f )
		{
			// Knockback and facing toward the bullet are applied only outside the damageable
			// window; heights are flattened so the push and turn stay horizontal.
			if( enableOnDam == false )
			{
				Vector3 forward = bullet.thisTransform.forward;
				forward.y = 0;
				_m_punchStrengthPos = forward * data.m_punchStrength + thisTransform.position;
				
				Vector3 pos1 = thisTransform.position;
				pos1.y = 0;
				Vector3 pos2 = bullet.thisTransform.position;
				pos2.y = 0;
				
				_m_inputForwardDir = Vector3.Normalize( pos2 - pos1 );
			}
			
			if( animaitonController != null )
			{
				// A strong punch plays hit_back at double speed even inside the damageable window;
				// a weaker one there only flashes the skin.
				if( data.m_punchStrength >= 2.0f )
				{
					animaitonController.ToHitState( BaseAnims.hit_back );
					AnimationState state = animaitonController.CrossFadeQueued( BaseAnims.hit_back, 0.1f, QueueMode.PlayNow );
					state.speed = 2.0f;
				}
				else if( enableOnDam == false )
				{
					animaitonController.ToHitState( BaseAnims.hit );
					animaitonController.CrossFadeQueued( BaseAnims.hit, 0.3f, QueueMode.PlayNow );
				}
				else
				{
					skin.flashSkin = true;
				}
			}
				
			return false;
		}
		
		// Unlike the surviving case, the death push uses the unflattened forward.
		_m_punchStrengthPos = bullet.thisTransform.forward * data.m_punchStrength + thisTransform.position;
		
		if( animaitonController != null )
		{
			animaitonController.ToDeathState( BaseAnims.death );
			animaitonController.CrossFadeQueued( BaseAnims.death, 0.3f, QueueMode.PlayNow );
		}
		
		if (m_deathEvent != null)
		{
			m_deathEvent( this );
		}
		// Also stops the attribute recovery coroutine started in OnEnable.
		StopAllCoroutines();
		
		return true;
	}
	
	/// <summary>
	/// Same flow as the bullet overload, but direction comes from the attacker's transform, and
	/// m_forcePunch can force the hit_back reaction.
	/// </summary>
	public bool OnHit( ref XUnit attacker, ref XAttackData data )
	{
		// 被劍打到
		float critialPercentage	= IsCritial( attacker.unitAttributeOp.Critical() );
		unitAttributeOp.currentHP -= (int)(CalDemage( ref attacker, attacker.weapon.m_element) * critialPercentage * data.m_hurtPercentage);
		
		if( unitAttributeOp.currentHP > 0.0f )
		{
			if( enableOnDam == false )
			{
				Vector3 forward = attacker.thisTransform.forward;
				forward.y = 0;
				_m_punchStrengthPos = forward * data.m_punchStrength + thisTransform.position;
				
				Vector3 pos1 = thisTransform.position;
				pos1.y = 0;
				Vector3 pos2 = attacker.thisTransform.position;
				pos2.y = 0;
				
				_m_inputForwardDir = Vector3.Normalize( pos2 - pos1 );
			}
			
			if( animaitonController != null )
			{
				// 設定受擊時產生的動畫
				if ( data.m_punchStrength >= 2.0f || data.m_forcePunch == true )
				{
					animaitonController.ToHitState( BaseAnims.hit_back );
					AnimationState state = animaitonController.CrossFadeQueued( BaseAnims.hit_back, 0.1f, QueueMode.PlayNow );
					state.speed = 2.0f;
				}
				else if( enableOnDam == false )
				{
					animaitonController.ToHitState( BaseAnims.hit );
					animaitonController.CrossFadeQueued( BaseAnims.hit, 0.3f, QueueMode.PlayNow );
				}
				else
				{
					skin.flashSkin = true;
				}
			}
			
			return false;
		}
		
		_m_punchStrengthPos = attacker.thisTransform.forward * data.m_punchStrength + thisTransform.position;

		if( animaitonController != null )
		{
			animaitonController.ToDeathState( BaseAnims.death );
			animaitonController.CrossFadeQueued( BaseAnims.death, 0.3f, QueueMode.PlayNow );
		}

		if (m_deathEvent != null)
		{
			m_deathEvent( this );
		}
		StopAllCoroutines();
		
		return true;
	}
	#endregion
	#region public high level accessor
	public XUnitAttributeOperator unitAttributeOp
	{ 
		get { return _m_unitAttributeOperator; }
	}
	
	public Dictionary<string, List<XBuff>> buffMap
	{ 
		get { return _m_buffMap; }
	}
	
	/// <summary>
	/// Recycle fires at the end of the death animation, death fires when OnHit kills the unit, and
	/// the other two come from skill issue and weapon changes.
	/// </summary>
	public event RecycleHandler				m_recycleEvent;
	public event IssuseSkillHandler			m_issuseSkillEvent;
	public event EquipWeaponHandler			m_equipWeapinEvent;
	public event DeathHandler				m_deathEvent;
	#endregion
	#region public low level accessor
	public bool enableOnHit
	{
		get
		{
			return _m_enableOnHit;
		}
		set
		{
			_m_enableOnHit = value;
		}
	}
	
	public bool enableOnDam
	{
		get
		{
			return _m_enableOnDam;
		}
		set
		{
			_m_enableOnDam = value;
		}
	}
	
	public XAnimationController animaitonController
	{
		get { return _m_animController; }
		set { _m_animController = value; }
	}
	
	public XSkin skin
	{
		get { return _m_skin; }
	}
	
	public XWeapon weapon
	{
		get { return _m_weapon; }
	}

	public List<XSkill> skills
	{
		get { return _m_skillList; }
	}

	public bool isLockMove
	{
		get { return _m_lockmove; }
		set { _m_lockmove = value; }
	}

	public Transform thisTransform
	{
		get { return _m_thisTransform; }
	}

	/// <summary>
	/// Desired facing: the input direction in the normal state, or the direction toward whatever
	/// last hit the unit.
	/// </summary>
	public Vector3 inputForwardDir
	{
		get { return _m_inputForwardDir; }
	}
	
	public string command
	{
		get { return _m_command; }
	}
	#endregion
	#region private function
	/// <summary>
	/// Order matters: the attribute operator must exist before its attribute is set, and the
	/// controller is taken only when a skin child exists, so callbacks subscribe to that controller
	/// or to nothing.
	/// </summary>
	protected void Awake()
	{
		_m_unitAttributeOperator = new XUnitAttributeOperator( this );
		
		_m_skin = GetComponentInChildren< XSkin >();
		_m_charController = GetComponent< CharacterController >();
		// Both fields refer to the same XUnitAttribute component.
		unitAttributeOp.attribute = unitAttributeOp.unitAttribute = GetComponent< XUnitAttribute >();
		
		_m_thisTransform = transform;
		_m_inputForwardDir = _m_thisTransform.forward;
		
		if( _m_skin != null )
		{
			animaitonController = GetComponentInChildren< XAnimationController >();
		}

		SetupAnimationCallBack();
	}

	/// <summary>
	/// m_skills must be assigned, or the foreach throws. Copies made by Instantiate get the
	/// "(Clone)" suffix, which the name checks account for.
	/// </summary>
	protected void Start()
	{
		// Initailize all skill to unit
		foreach( XSkill skill in m_skills )
		{
			XSkill s = UnityEngine.Object.Instantiate( skill ) as XSkill;
			EquipSkill( s );
		}
	}

	/// <summary>
	/// Runs after all Update movement, pinning the unit to y = 0 each frame when enabled.
	/// </summary>
	protected void LateUpdate()
	{
		if( m_bLockY )
		{
			Vector3 pos = thisTransform.position;
			pos.y = 0;
			thisTransform.position = pos;
		}
	}

	protected void OnEnable()
	{
		// Get the coroutine of unit attribute
		StartCoroutine( _m_unitAttributeOperator.RecoverValue() );
	}
	
	protected void OnDisable()
	{
		StopAllCoroutines();
	}
	
	/// <summary>
	/// Callbacks are removed before the skin goes away. The weapon is unequipped before the skin so
	/// EquipSkin has no weapon to carry over. Only items returned by the unequip calls are
	/// destroyed, while skills are destroyed inside RemoveAllSkill.
	/// </summary>
	protected void OnDestroy()
	{
		RemoveAnimationCallBack();
		XAdornment[] oldAdos = new XAdornment[3];
		oldAdos[ 0 ] = EquipAdornment( XAttachedRefPoint.Eye, null );
		oldAdos[ 1 ] = EquipAdornment( XAttachedRefPoint.Back, null );
		oldAdos[ 2 ] = EquipAdornment( XAttachedRefPoint.Tail, null );

		XWeapon oldWeapon = EquipWeapon( null );

		XSkin oldSkin = EquipSkin( null );
		
		RemoveAllSkill();
		RemoveAllBuff();
		
		foreach( XAdornment ado in oldAdos )
		{
			if( ado != null )
			{
				Destroy( ado.gameObject );
			}
		}
		
		if( oldWeapon != null )
		{
			Destroy( oldWeapon.gameObject );
		}
		
		if( oldSkin != null )
		{
			Destroy( oldSkin.gameObject );
		}
	}

	/// <summary>
	/// Physical part: attacker PD × own AC − own PDR; magic part uses the element's AC. Example: PD
	/// 50, AC 1.2, PDR 20 gives 40; fire MD 10 × FireAC 2 − MDR 5 gives 15, total 55. Neither part
	/// is clamped at zero.
	/// </summary>
	protected float CalDemage( ref XUnit attacker, Element ele )
	{
		// 計算受到多少傷 目前角色傷害公式
		float physicDemage = attacker.unitAttributeOp.attribute.GetPD() * unitAttributeOp.AC() - unitAttributeOp.attribute.GetPDR();
		
		float attackerMD = attacker.unitAttributeOp.attribute.GetMD();
		float defenderMDR = unitAttributeOp.attribute.GetMDR();
		float magicDemage = 0.0f;
		switch( ele )
		{
		case Element.FIRE:
			magicDemage = attackerMD * unitAttributeOp.FireAC() - defenderMDR;
			break;
		case Element.WIND:
			magicDemage = attackerMD * unitAttributeOp.WindAC() - defenderMDR;
			break;
		case Element.WATER:
			magicDemage = attackerMD * unitAttributeOp.WaterAC() - defenderMDR;
			break;
		case Element.LIGHT:
			magicDemage = attackerMD * unitAttributeOp.LightAC() - defenderMDR;
			break;
		// Any other element adds no magic damage.
		default:
			break;
		}
		
		return physicDemage + magicDemage;
	}
	
	private bool IsBuffLegal( ref XBuff buff, ref List<XBuff> inList )
	{
        // A stack limit of 0 means unlimited; with a limit of 3 and three stacked, the new buff is
        // rejected.
        if (buff.m_limitedStackCount == 0 || inList.Count < buff.m_limitedStackCount)//! Limit the stack of buff
        {
            foreach (List<XBuff> buffList in _m_buffMap.Values)
            {
                if (buffList.Count > 0)
                {
                    XBuff existBuff = buffList[0];

                    // Rejects the incoming buff when any stacked buff lists it as exclusive; the
                    // comparison expects the incoming buff to be a "(Clone)" instance of the
                    // listed one.
                    foreach (XBuff exclusiveBuff in existBuff.m_exclusiveBuff)
                    {
                        if (exclusiveBuff != null && exclusiveBuff.name + "(Clone)" == buff.name)//! Buff can't stack with exclusiveBuff
                        {
                            return false;
                        }
                    }
                }
            }

            List<XBuff> buffListToRemove = new List<XBuff>();

            foreach (XBuff exclusiveBuff in buff.m_exclusiveBuff)
            {
                foreach (List<XBuff> buffList in _m_buffMap.Values)
                {
                    if (buffList.Count > 0)
                    {
                        XBuff list0Buff = buffList[0];

                        // The reverse case: existing buffs that the incoming buff excludes are
                        // collected and their lists emptied.
                        if (exclusiveBuff != null && exclusiveBuff.name + "(Clone)" == list0Buff.name)//! If buff exclusive an existBuff, we should remove the existBuff
                        {
                            foreach (XBuff removedBuff in buffList)
                            {
                                buffListToRemove.Add(removedBuff);
                            }

                            buffList.Clear();
                        }
                    }
                }
            }

            // Unplugging happens after the loops; since the lists are already empty, UnEquipBuff's
            // Remove finds nothing and only UnPlugUnit takes effect.
            foreach (XBuff removedBuff in buffListToRemove)
            {
                UnEquipBuff(removedBuff);
            }

            return true;
        }
		
		return false;
	}
	
	/// <summary>
	/// Must be balanced by RemoveAnimationCallBack on the same controller; calling it twice would
	/// subscribe every handler twice.
	/// </summary>
	private void SetupAnimationCallBack()
	{
		if( animaitonController != null )
		{
			animaitonController.m_charLyingEvent		+= new XAnimationController.CharacterLyingHandler( CharacterLyingCallback );
			animaitonController.m_onHitableEvent		+= new XAnimationController.OnHitableHandler( OnHitable );
			animaitonController.m_onDamableEvent		+= new XAnimationController.OnDamableHandler( OnDam );
			animaitonController.normalState.m_enterNormalStateEvent		+= new XNormalState.EnterNoramlStateHandler( EnterNormalStateCallback );
			animaitonController.normalState.m_executeNormalStateEvent	+= new XNormalState.ExecuteNormalStateHandler( ExecuteNormalStateCallback );
			animaitonController.normalState.m_exitNormalStateEvent		+= new XNormalState.ExitNormalStateHandler( ExitNormalStateCallback );
			animaitonController.hitState.m_enterHitStateEvent			+= new XHitState.EnterHitStateHandler( EnterHitStateCallback );
			animaitonController.hitState.m_executeHitStateEvent			+= new XHitState.ExecuteHitStateHandler( ExecuteHitStateCallback );
			animaitonController.hitState.m_exitHitStateEvent			+= new XHitState.ExitHitStateHandler( ExitHitStateCallback );
			animaitonController.deathState.m_enterDeathStateEvent		+= new XDeathState.EnterDeathStateHandler( EnterDeathStateCallback );
			animaitonController.deathState.m_executeDeathStateEvent		+= new XDeathState.ExecuteDeathStateHandler( ExecuteDeathStateCallback );
			animaitonController.deathState.m_exitDeathStateEvent		+= new XDeathState.ExitDeathStateHandler( ExitDeathStateCallback );
			animaitonController.deathState.m_theEndEvent				+= new XDeathState.TheEndHandler( TheEndDeathStateCallback );
		}
	}
	
	private void RemoveAnimationCallBack()
	{
		if( animaitonController != null )
		{
			// Removing through fresh delegate instances works because delegate equality compares
			// target and method.
			animaitonController.m_charLyingEvent		-= new XAnimationController.CharacterLyingHandler( CharacterLyingCallback );
			animaitonController.m_onHitableEvent		-= new XAnimationController.OnHitableHandler( OnHitable );
			animaitonController.m_onDamableEvent		-= new XAnimationController.OnDamableHandler( OnDam );
			animaitonController.normalState.m_enterNormalStateEvent		-= new XNormalState.EnterNoramlStateHandler( EnterNormalStateCallback );
			animaitonController.normalState.m_executeNormalStateEvent	-= new XNormalState.ExecuteNormalStateHandler( ExecuteNormalStateCallback );
			animaitonController.normalState.m_exitNormalStateEvent		-= new XNormalState.ExitNormalStateHandler( ExitNormalStateCallback );
			animaitonController.hitState.m_enterHitStateEvent			-= new XHitState.EnterHitStateHandler( EnterHitStateCallback );
			animaitonController.hitState.m_executeHitStateEvent			-= new XHitState.ExecuteHitStateHandler( ExecuteHitStateCallback );
			animaitonController.hitState.m_exitHitStateEvent				-= new XHitState.ExitHitStateHandler( ExitHitStateCallback );
			animaitonController.deathState.m_enterDeathStateEvent		-= new XDeathState.EnterDeathStateHandler( EnterDeathStateCallback );
			animaitonController.deathState.m_executeDeathStateEvent		-= new XDeathState.ExecuteDeathStateHandler( ExecuteDeathStateCallback );
			animaitonController.deathState.m_exitDeathStateEvent			-= new XDeathState.ExitDeathStateHandler( ExitDeathStateCallback );
			animaitonController.deathState.m_theEndEvent					-= new XDeathState.TheEndHandler( TheEndDeathStateCallback );
		}
	}

	/// <summary>
	/// Disabling the controller blocks every Move until the normal-state callback re-enables it.
	/// </summary>
	private void CharacterLyingCallback()
	{
		enableOnHit = false;
		_m_charController.enabled = false;
	}
	
	private void OnHitable( int enable )
	{
		// Animation events pass an int, so any positive value means enabled.
		bool onHit = (enable <= 0) ? false : true;
		
		OnHitable( onHit );
	}

	private void OnHitable( bool enable )
	{
		// 動畫可讓角色被打到的動畫事件
		enableOnHit = enable;
	}

	private void OnDam( int enable )
	{
		// 動畫可讓角色受傷的動畫事件
		bool onDam = (enable <= 0) ? false : true;
		enableOnDam = onDam;
	}

	private float IsCritial( float percentage )
	{
		// 判定是否會爆擊
		float result = UnityEngine.Random.Range( 1, 10000);
		if( result <= percentage*10000.0f )
		{
			// The value returned is a damage multiplier, not a flag.
			result = 1.5f;
		}
		else
		{
			result = 1.0f;
		}
		return result;
	}

	private void EnterNormalStateCallback()
	{
		// 角色進入正常狀態 (待機或行動)
		_m_command = string.Empty;
		isLockMove = false;
		enableOnHit = true;
		
		if( skin != null )
		{
			skin.SwitchFacial( XFacialAnimation.Facial.NORMAL );
		}

		if( _m_charController.enabled == false )
		{
			_m_charController.enabled = true;
		}
		// A zero move at entry, also used each frame in the normal and hit callbacks.
		_m_charController.Move( Vector3.zero );
	}

	private void ExecuteNormalStateCallback()
	{
		// 自動調整角色朝向至移動方向
		float angle = Vector3.Angle( _m_thisTransform.forward, _m_inputForwardDir );
		
		// Turns only when more than 5 degrees off, at up to 25 radians per second.
		if( angle > 5.0f )
		{
			_m_thisTransform.forward = Vector3.RotateTowards( _m_thisTransform.forward, _m_inputForwardDir, 25.0f*Time.deltaTime, 0.3f );
		}
		
		// 依角色移動速度調整移動動畫的播放速度
		float speed = _m_charController.velocity.magnitude;

		if( animaitonController != null )
		{
			if( speed > 0 )
			{
				float maxSpeed = unitAttributeOp.Speed();
				// Clamp keeps the ratio within 0 to maxSpeed, and Lerp clamps it again to 0 to 1;
				// speed 3 against 6 gives 0.5 and a run speed of 0.625.
				float speedFactory = Mathf.Clamp( Mathf.Abs( speed/maxSpeed ), 0.0f, maxSpeed );
				float speedPower = Mathf.Lerp( 0.25f, 1.0f, speedFactory );
				// A negative speed plays the run clip backwards while backpedaling.
				speedPower = (_m_inputForwardInverseAnim)? -speedPower : speedPower;
				animaitonController.AnimationSpeed( BaseAnims.run, speedPower );
				animaitonController.CrossFade( BaseAnims.run );
			}
			else
			{
				animaitonController.CrossFade( BaseAnims.wait );
			}
		}
		
		_m_charController.Move( Vector3.zero );
	}

	private void ExitNormalStateCallback()
	{

	}

	private void EnterHitStateCallback( string anim )
	{
		// 角色進入受傷狀態
		_m_command = string.Empty;
		_m_enableIssueAttackOrder = false;
		
		if( skin != null )
		{
			skin.SwitchFacial( XFacialAnimation.Facial.PAIN );
		}
	}

	private void ExecuteHitStateCallback( string anim )
	{
		// 角色受傷時位置隨方向移動
		Vector3 velocity = Vector3.zero;
		// Velocity restarts at zero every frame, so each frame moves a fixed fraction of the
		// remaining gap toward the punch target.
		Vector3 forward = Vector3.SmoothDamp( thisTransform.position, _m_punchStrengthPos, ref velocity, 0.05f ) - thisTransform.position;

		// free = true lets knockback move the unit even while movement is locked.
		Move( forward, 1.0f, true );
		
		// Turns up to one radian per frame toward the attacker.
		_m_thisTransform.forward = Vector3.RotateTowards( _m_thisTransform.forward, _m_inputForwardDir, 1.0f, 0.3f );
		
		if( _m_charController.enabled )
		{
			_m_charController.Move( Vector3.zero );
		}
	}

	private void ExitHitStateCallback( string anim )
	{
		// 角色結束受傷狀態
		_m_enableIssueAttackOrder = true;
	}
	
	private void EnterDeathStateCallback( string anim )
	{
		// 角色死亡
		if( skin != null )
		{
			skin.SwitchFacial( XFacialAnimation.Facial.PAIN );
		}
		
		enableOnHit = false;
	}
	
	private void ExecuteDeathStateCallback( string anim )
	{

	}
	
	private void ExitDeathStateCallback( string anim )
	{

	}
	
	private void TheEndDeathStateCallback()
	{
		// Raised once the death animation has fully finished, so listeners can reuse or remove the
		// unit.
		if( m_recycleEvent != null )
		{
			m_recycleEvent( this );
		}
	}
	#endregion
}
