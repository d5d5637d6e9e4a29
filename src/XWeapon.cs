/*
 * Equips a weapon onto a unit and turns the unit's animation events into attacks. PlugUnit clones
 * the skill, registers attack clips, audio, the equipment attribute, animation-state callbacks and
 * the hand skins on the unit, then parents itself to it; UnplugUnit undoes each of these. Issuse
 * looks a command up in the combo table that Start builds, charges MP and starts the attack
 * animation. The callbacks then drive sliding, trails, effects and hits. Attack finds opposing
 * units inside a distance and angle cone, applies hits, EXP, events, hit freeze and MP gain.
 * Update feeds queued combo input, ends hit freeze and repeats per-frame attacks.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(XEquipmentAttribute))]
public class XWeapon : MonoBehaviour
{
    /// <summary>
    /// Set between PlugUnit and UnplugUnit; Attack and the animation callbacks dereference it
    /// without a null check.
    /// </summary>
    private XUnit _m_unit = null;
    public AnimationClip m_RunClip;
    public AnimationClip m_WaitClip;
    public XWeaponSkin m_LeftHand;
    public XWeaponSkin m_RightHand;
    /// <summary>
    /// Clones made in Awake from the public hand prefabs; these clones, not the prefabs, are
    /// attached to the unit, shown or hidden in OnEnable/OnDisable and destroyed in OnDestroy.
    /// </summary>
    private XWeaponSkin _m_LeftHand;
    private XWeaponSkin _m_RightHand;
    public Element m_element = Element.FIRE;
    public XSkill m_skill = null;
    public XAttackData[] m_attackData = null;
    public AudioClip[] m_audioData = null;
    private XEquipmentAttribute _m_equipmentAttribute = null;
    /// <summary>
    /// Set while an animation reports per-frame attacking; Update then calls Attack with it each
    /// time _m_AttackIntervalCount reaches m_attackInterval.
    /// </summary>
    private XAttackData _m_attackData = null;
    private Dictionary<string, XAttackData> _m_comboTable = new Dictionary<string, XAttackData>();
    private float _m_AttackIntervalCount = 0;
    /// <summary>
    /// Hit freeze: Attack sets Time.timeScale to 0 and _m_nextFire to real time plus _m_fireRate
    /// (0.06 s). Update restores scale 1 by checking realtimeSinceStartup, because scaled time
    /// stops while frozen.
    /// </summary>
    private bool _m_freeze = false;
    private float _m_nextFire = 0.0f;
    private float _m_fireRate = 0.06f;
    private int _m_currentLevel = 0;
    public int m_maxLevel = 5;
    /// <summary>
    /// A fresh clone of m_skill per PlugUnit, destroyed in UnplugUnit. The event accessors and
    /// currentLevel reach it only while it exists, so a handler added before PlugUnit is attached
    /// to this weapon alone.
    /// </summary>
    private XSkill _m_skill = null;
    /// <summary>
    /// Records that EnterAttackStateCallback raised the unit's layer by one, so UnplugUnit can
    /// lower it again if the attack never exits.
    /// </summary>
    private bool _m_isUnitChangeLayer = false;
    /// <summary>
    /// Target point for the current sliding attack, fixed when the attack state is entered.
    /// </summary>
    private Vector3 _m_slidingPos = Vector3.zero;
    private float _m_maxAttackDist = 0;
    /// <summary>
    /// Length of the command prefix consumed by the current combo; _m_isEnableCombo is the window
    /// in which Update may extend it.
    /// </summary>
    private int _m_comboIndex = 0;
    private bool _m_isEnableCombo = false;
    /// <summary>
    /// Effects spawned by the current attack; ExitAttackStateCallback stops and forgets them.
    /// </summary>
    private List<XSFX> _m_usedSFXList = new List<XSFX>();

    #region Event
    private event OnHitHandler      _m_onHitEvent;
    /// <summary>
    /// Each accessor adds or removes the handler on this weapon and also on the skill clone if one
    /// exists, so a subscriber hears hits from both sources.
    /// </summary>
    public event OnHitHandler onHitEvent
    {
        add
        {
            _m_onHitEvent += value;
            if (_m_skill != null)
                _m_skill.onHitEvent += value;
        }

        remove
        {
            _m_onHitEvent -= value;
            if (_m_skill != null)
                _m_skill.onHitEvent -= value;
        }
    }
    private event OnKillHandler _m_onKillEvent;
    public event OnKillHandler onKillEvent
    {
        add
        {
            _m_onKillEvent += value;
            if (_m_skill != null)
                _m_skill.onKillEvent += value;
        }

        remove
        {
            _m_onKillEvent -= value;
            if (_m_skill != null)
                _m_skill.onKillEvent -= value;
        }
    }
    private event OnShakeCameraHandler _m_onShakeCameraEvent;
    public event OnShakeCameraHandler onShakeCameraEvent
    {
        add
        {
            _m_onShakeCameraEvent += value;
            if (_m_skill != null)
                _m_skill.onShakeCameraEvent += value;
        }

        remove
        {
            _m_onShakeCameraEvent -= value;
            if (_m_skill != null)
                _m_skill.onShakeCameraEvent -= value;
        }
    }
    #endregion

    #region Property
    public int currentLevel
    {
        set
        {
            // Stored level is clamped to 0..m_maxLevel-1, e.g. 7 with m_maxLevel 5 gives 4, and
            // the skill receives the same level.
            _m_currentLevel = Mathf.Clamp(value, 0, m_maxLevel - 1);
            if (_m_skill != null)
                _m_skill.currentLevel = _m_currentLevel;
        }

        get
        {
            return _m_currentLevel;
        }
    }
    public float maxAttackDist
    {
        get
        {
            return _m_maxAttackDist;
        }
    }
    #endregion

    /// <summary>
    /// 装备到Unit上
    /// </summary>
    public void PlugUnit(XUnit unit)
    {
        // Replugging first unplugs from the previous unit, so its clips, attribute, callbacks and
        // attachments are removed before _m_unit is overwritten.
        if (_m_unit != null)
            UnplugUnit();

        _m_unit = unit;

        if (m_skill != null)
        {
            _m_skill = Object.Instantiate(m_skill) as XSkill;
            _m_unit.EquipSkill(_m_skill);
        }

        // Registration happens only when the unit has both a skin and an animation controller;
        // UnplugUnit tests the same pair, which keeps add and remove symmetric.
        if (_m_unit.skin != null && _m_unit.animaitonController != null)
        {
            // 添加动态动画
            foreach (XAttackData attack in m_attackData)
                _m_unit.animaitonController.AddAnimationClip(attack.m_clip, attack.m_tag, 0);

            // 添加动态音效
            foreach (AudioClip audio in m_audioData)
                _m_unit.animaitonController.AddAudioClip(audio);

            if (m_RunClip != null)
                _m_unit.animaitonController.AddAnimationClip(m_RunClip, m_RunClip.name, 0);

            if (m_WaitClip != null)
                _m_unit.animaitonController.AddAnimationClip(m_WaitClip, m_WaitClip.name, 0);

            // 添加动态属性
            _m_unit.unitAttributeOp.AddAttribute(_m_equipmentAttribute);

            // 添加动画回调
            SetupAnimationCallBack();

            // 将武器挂载上去
            if (_m_LeftHand != null)
                _m_unit.skin.AttachObject(XAttachedRefPoint.LHand, _m_LeftHand);

            if (_m_RightHand != null)
                _m_unit.skin.AttachObject(XAttachedRefPoint.RHand, _m_RightHand);
        }

        // With zero local position and rotation, the weapon object follows the unit's transform
        // exactly.
        transform.parent = _m_unit.thisTransform;
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
    }
    /// <summary>
    /// 从Unit上卸载
    /// </summary>
    public void UnplugUnit()
    {
        if (_m_isUnitChangeLayer)
        {
            _m_isUnitChangeLayer = false;
            _m_unit.gameObject.layer--;
        }

        if (_m_skill != null)
        {
            _m_unit.UnEquipSkill(_m_skill);
            Object.Destroy(_m_skill.gameObject);
            _m_skill = null;
        }

        if (_m_unit.skin != null && _m_unit.animaitonController != null)
        {
            // 移除动态动画
            foreach (XAttackData attack in m_attackData)
                _m_unit.animaitonController.RemoveAnimationClip(attack.m_tag);

            // 移除动态音效
            foreach (AudioClip audio in m_audioData)
                _m_unit.animaitonController.RemoveAudioClip(audio.name);

            if (m_RunClip != null)
                _m_unit.animaitonController.RemoveAnimationClip(m_RunClip.name);

            if (m_WaitClip != null)
                _m_unit.animaitonController.RemoveAnimationClip(m_WaitClip.name);

            // 移除动态属性
            _m_unit.unitAttributeOp.RemoveAttribute(_m_equipmentAttribute);

            // 移除动画回调
            RemoveAnimationCallBack();

            // 将武器卸载
            if (_m_LeftHand != null)
                _m_unit.skin.DetachWeapon(XAttachedRefPoint.LHand, _m_LeftHand);

            if (_m_RightHand != null)
                _m_unit.skin.DetachWeapon(XAttachedRefPoint.RHand, _m_RightHand);
        }

        // _m_skill is already null by this point, so only this weapon's own event lists are
        // cleared; subscribers must register again after the next PlugUnit.
        ClearEvent();

        // Ends a running hit freeze at once instead of waiting for Update.
        if (_m_freeze)
        {
            Time.timeScale = 1;
            _m_freeze = false;
        }

        transform.parent = null;
        // Clearing this stops Update from repeating a per-frame attack against a unit that is
        // about to be dropped.
        _m_attackData = null;
        _m_unit = null;
    }
    /// <summary>
    /// 清空事件
    /// </summary>
    public void ClearEvent()
    {
        _m_onHitEvent = null;
        _m_onKillEvent = null;
        _m_onShakeCameraEvent = null;

        if (_m_skill != null)
            _m_skill.ClearEvent();
    }
    /// <summary>
    /// 发出攻击指令
    /// </summary>
    public bool Issuse(ref string command)
    {
        XAttackData data;

        // All conditions are joined with short-circuit &&, so CheckAttackCondition, which deducts
        // MP, runs only for a known command on a plugged unit.
        if (_m_unit != null && _m_unit.animaitonController != null &&
            _m_comboTable.TryGetValue(command, out data) &&
            CheckAttackCondition(ref data))
        {
            _m_unit.animaitonController.ToAttackState(data.m_tag);
            _m_unit.animaitonController.CrossFade(data.m_tag, 0.3f, PlayMode.StopSameLayer);
            _m_unit.animaitonController.AnimationSpeed(data.m_tag, data.m_animationSpeed);
            _m_unit.isLockMove = !data.m_movable;
            _m_unit.enableOnHit = !data.m_invincible;

            if (data.m_attackSFX != null && data.m_attackSFX.Length > 0)
            {
                // Attack effects are picked by weapon level: level 2 plays m_attackSFX[2].
                XAttackData.SFXSpec sfx = data.m_attackSFX[currentLevel];

                if (sfx != null)
                {
                    XSFX instance = XMain.instance.sfxManager.Create(sfx.m_playSFX, _m_unit, sfx.m_playSFXat, data.m_animationSpeed);
                    _m_usedSFXList.Add(instance);
                }
            }

            // Each accepted command lengthens the combo by one. Closing the window stops Update
            // from issuing again until the animation reopens it.
            ++_m_comboIndex;
            _m_isEnableCombo = false;
            return true;
        }

        return false;
    }

    #region MonoBehaviour
    /// <summary>
    /// Per-instance setup that PlugUnit relies on: hand skin clones, the largest attack distance,
    /// and bullet emitter clones parented to this weapon, whose bullet events go to the
    /// three-argument Attack.
    /// </summary>
    protected void Awake()
    {
        _m_equipmentAttribute = GetComponent<XEquipmentAttribute>();

        if (m_LeftHand != null)
            _m_LeftHand = Object.Instantiate(m_LeftHand) as XWeaponSkin;

        if (m_RightHand != null)
            _m_RightHand = Object.Instantiate(m_RightHand) as XWeaponSkin;

        foreach (XAttackData attackData in m_attackData)
        {
            if (attackData.m_attackDist > _m_maxAttackDist)
                _m_maxAttackDist = attackData.m_attackDist;

            if (attackData.m_bulletEmitter != null)
            {
                attackData._m_bulletEmitterInst = Object.Instantiate(attackData.m_bulletEmitter) as XBulletEmitter;
                attackData._m_bulletEmitterInst.thisTransform.parent = this.transform;
                attackData._m_bulletEmitterInst.m_attackBulletEvent += Attack;
            }
        }
    }
    protected void Start()
    {
        // Keys are each attack's m_command, and Dictionary.Add throws on a duplicate. Until Start
        // has run, Issuse finds no command.
        foreach (XAttackData attackData in m_attackData)
            _m_comboTable.Add(attackData.m_command, attackData);
    }
    protected void Update()
    {
        // 输入队列
        if (_m_isEnableCombo && _m_unit != null && _m_comboIndex + 1 <= _m_unit.command.Length)
        {
            string command = _m_unit.command.Substring(0, _m_comboIndex + 1);
            Issuse(ref command);
        }
        // 定帧
        if (_m_freeze && Time.realtimeSinceStartup > _m_nextFire)
        {
            Time.timeScale = 1f;
            _m_freeze = false;
        }
        // 一次性攻击
        if (_m_attackData != null)
        {
            // The counter grows by deltaTime and fires at m_attackInterval, so an interval of 0.2
            // hits about every 0.2 s of game time. It stalls during a hit freeze, since deltaTime
            // is then 0.
            if (_m_AttackIntervalCount >= _m_attackData.m_attackInterval)
            {
                Attack(ref _m_attackData);
                _m_AttackIntervalCount = 0;
            }
            else
            {
                _m_AttackIntervalCount += Time.deltaTime;
            }
        }
    }
    /// <summary>
    /// The hand skin clones follow this component's enabled state.
    /// </summary>
    protected void OnEnable()
    {
        if (_m_LeftHand != null)
            _m_LeftHand.gameObject.active = true;

        if (_m_RightHand != null)
            _m_RightHand.gameObject.active = true;
    }
    protected void OnDisable()
    {
        if (_m_LeftHand != null)
            _m_LeftHand.gameObject.active = false;

        if (_m_RightHand != null)
            _m_RightHand.gameObject.active = false;
    }
    protected void OnDestroy()
    {
        if (_m_LeftHand != null)
            Object.Destroy(_m_LeftHand.gameObject);

        if (_m_RightHand != null)
            Object.Destroy(_m_RightHand.gameObject);
    }
    #endregion

    #region Private
    private int GetAttackDataIndex(string name)
    {
        for (int i = 0; i < m_attackData.Length; ++i)
            if (m_attackData[i].m_tag == name)
                return i;

        return -1;
    }
    /// <summary>
    /// Callbacks pass the playing animation's tag; the first attack with that m_tag is returned, or
    /// null when none matches.
    /// </summary>
    private XAttackData GetAttackData(string name)
    {
        for (int i = 0; i < m_attackData.Length; ++i)
            if (m_attackData[i].m_tag == name)
                return m_attackData[i];

        return null;
    }
    private bool CheckAttackCondition(ref XAttackData data)
    {
        // The cost is a fraction of attribute.GetMP(), truncated to int. GetMP 100 with m_MPCost
        // 0.15 needs 15, while 0.009 needs 0 and the attack is free.
        int needCost = (int)(_m_unit.unitAttributeOp.attribute.GetMP() * data.m_MPCost);

        if (_m_unit.unitAttributeOp.currentMP >= needCost)
        {
            _m_unit.unitAttributeOp.currentMP -= needCost;

            return true;
        }

        return false;
    }
    #endregion

    /// <summary>
    /// 动画回调
    /// </summary>
    #region AnimationCallBack       
    private void SetupAnimationCallBack()
    {
        // Each subscription here must have a matching removal in RemoveAnimationCallBack, or a
        // removed weapon keeps receiving the unit's animation events.
        if (_m_unit != null && _m_unit.animaitonController != null)
        {
            _m_unit.animaitonController.normalState.m_enterNormalStateEvent += EnterNormalStateCallback;

            _m_unit.animaitonController.attackState.m_enterAttackStateEvent += EnterAttackStateCallback;
            _m_unit.animaitonController.attackState.m_executeAttackStateEvent += ExecuteAttackStateCallback;
            _m_unit.animaitonController.attackState.m_exitAttackStateEvent += ExitAttackStateCallback;

            _m_unit.animaitonController.m_onEnableComboEvent += EnableComboCallBack;
            _m_unit.animaitonController.m_playWeaponTrailEvent += PlayWeaponTrailCallBack;
            _m_unit.animaitonController.m_playSFXEvent += PlaySFXCallback;
            _m_unit.animaitonController.m_weaponTrailStartOffsetEvent += WeaponTrailStartOffsetCallBack;
            _m_unit.animaitonController.m_weaponTrailEndOffsetEvent += WeaponTrailEndOffsetCallBack;
            _m_unit.animaitonController.m_playWeaponAttackEvent += PlayAttackCallBack;
            _m_unit.animaitonController.m_playWeaponAttackEachFrameEvent += PlayAttackEachFrameCallBack;
        }
    }
    private void RemoveAnimationCallBack()
    {
        if (_m_unit != null && _m_unit.animaitonController != null)
        {
            _m_unit.animaitonController.normalState.m_enterNormalStateEvent -= EnterNormalStateCallback;

            _m_unit.animaitonController.attackState.m_enterAttackStateEvent -= EnterAttackStateCallback;
            _m_unit.animaitonController.attackState.m_executeAttackStateEvent -= ExecuteAttackStateCallback;
            _m_unit.animaitonController.attackState.m_exitAttackStateEvent -= ExitAttackStateCallback;

            _m_unit.animaitonController.m_onEnableComboEvent -= EnableComboCallBack;
            _m_unit.animaitonController.m_playWeaponTrailEvent -= PlayWeaponTrailCallBack;
            _m_unit.animaitonController.m_playSFXEvent -= PlaySFXCallback;
            _m_unit.animaitonController.m_weaponTrailStartOffsetEvent -= WeaponTrailStartOffsetCallBack;
            _m_unit.animaitonController.m_weaponTrailEndOffsetEvent -= WeaponTrailEndOffsetCallBack;
            _m_unit.animaitonController.m_playWeaponAttackEvent -= PlayAttackCallBack;
            _m_unit.animaitonController.m_playWeaponAttackEachFrameEvent -= PlayAttackEachFrameCallBack;
        }
    }
    private void EnterNormalStateCallback()
    {
        // Returning to the normal state restarts the combo from its first key.
        _m_comboIndex = 0;
    }
    private void EnterAttackStateCallback(string anim)
    {
        XAttackData data = GetAttackData(anim);

        if (data != null)
        {
            // 锁定旋转
            if (data.m_rotatable)
                _m_unit.thisTransform.forward = _m_unit.inputForwardDir;

            // 是否能滑动
            if (data.m_sliding)
                _m_slidingPos = _m_unit.thisTransform.forward * data.m_slidingScale + _m_unit.thisTransform.position;

            // 是否支持穿透
            if (!data.m_slidingCollison)
            {
                _m_unit.gameObject.layer++;
                _m_isUnitChangeLayer = true;
            }
        }
    }
    private void ExecuteAttackStateCallback(string anim)
    {
        XAttackData data = GetAttackData(anim);

        // 执行滑动操作
        if (data != null && data.m_sliding)
        {
            // currentVelocity restarts at zero on every call, so each frame's SmoothDamp step
            // starts from rest toward _m_slidingPos, and only the resulting delta is passed to
            // Move.
            Vector3 currentVelocity = Vector3.zero;
            Vector3 nextPosition = Vector3.SmoothDamp(_m_unit.thisTransform.position, _m_slidingPos, ref currentVelocity, data.m_slidingSpeed);
            Vector3 delta = nextPosition - _m_unit.thisTransform.position;
            _m_unit.Move(delta, 1.0f, true);
        }
    }
    private void ExitAttackStateCallback(string anim)
    {
        // Leaving an attack stops its effects, turns off the trails and ends any per-frame attack.
        foreach (XSFX sfx in _m_usedSFXList)
            if (sfx != null && sfx.isPlaying)
                sfx.StopAll();
        _m_usedSFXList.Clear();

        PlayWeaponTrailCallBack(false);

        _m_attackData = null;

        XAttackData data = GetAttackData(anim);

        // Mirrors the layer raise in EnterAttackStateCallback for the same attack data.
        if (data != null && !data.m_slidingCollison)
        {
            _m_unit.gameObject.layer--;
            _m_isUnitChangeLayer = false;
        }
    }

    private void EnableComboCallBack(bool enable)
    {
        // Closing the window also resets the combo, so the next input starts again from the first
        // key.
        _m_isEnableCombo = enable;

        if (!_m_isEnableCombo)
            _m_comboIndex = 0;
    }
    private void PlayWeaponTrailCallBack(bool enable)
    {
        if (_m_LeftHand != null)
            _m_LeftHand.turnOnTrail = enable;

        if (_m_RightHand != null)
            _m_RightHand.turnOnTrail = enable; ;
    }
    private void PlaySFXCallback(string anim, int index)
    {
       foreach(XAttackData data in m_attackData)
       {
           // Matches on m_clip.name rather than m_tag, then plays the m_specSFX entry at the index
           // the event gives, for the first matching attack only.
           if (anim == data.m_clip.name && 
               data.m_specSFX != null && data.m_specSFX.Length > 0)
           {
               XAttackData.SFXSpec sfx = data.m_specSFX[index];

               if(sfx != null)
               {
                   XSFX instance = XMain.instance.sfxManager.Create(sfx.m_playSFX, _m_unit, sfx.m_playSFXat, data.m_animationSpeed);
                   _m_usedSFXList.Add(instance);
               }

               break;
           }
       }
    }
    private void WeaponTrailStartOffsetCallBack(float offset)
    {
        if (_m_LeftHand != null)
            _m_LeftHand.trailStartOffset = offset;

        if (_m_RightHand != null)
            _m_RightHand.trailStartOffset = offset;
    }
    private void WeaponTrailEndOffsetCallBack(float offset)
    {
        if (_m_LeftHand != null)
            _m_LeftHand.trailEndOffset = offset;

        if (_m_RightHand != null)
            _m_RightHand.trailEndOffset = offset;
    }
    private void PlayAttackCallBack(string anim)
    {
        XAttackData data = GetAttackData(anim);

        if (data != null)
        {
            // Applies the cone hit first, then fires this attack's bullet emitter, if it has one,
            // along the unit's facing.
            Attack(ref data);

            // 射击发射器
            if (data._m_bulletEmitterInst != null)
                data._m_bulletEmitterInst.ShootBullet(_m_unit.thisTransform.forward);
        }
    }
    private void PlayAttackEachFrameCallBack(bool enable, string anim)
    {
        if (enable)
            _m_attackData = GetAttackData(anim);
        else
            _m_attackData = null;
    }
    #endregion

    #region Attack
    /// <summary>
    /// Bullet variant: the emitter supplies the enemies already hit, so there is no search. Kill,
    /// hit effect, vibration and hit events fire once per enemy; camera shake, hit freeze and +2 MP
    /// fire once per call if any enemy was hit.
    /// </summary>
    private void Attack(ref XBullet bullet, ref XUnit[] enemies, ref XBulletAttackData data)
    {
        foreach (XUnit enemy in enemies)
        {
            // 命中单位后产生的效果
            if (enemy.OnHit(ref bullet, ref _m_unit, ref data))
            {
                // A true OnHit result counts as a kill. EXP gained is the enemy's m_EXP times the
                // attacker's EXB(), truncated: 50 × 1.5 gives 75.
                _m_unit.unitAttributeOp.currentEXP += (int)(enemy.unitAttributeOp.unitAttribute.m_EXP * _m_unit.unitAttributeOp.EXB());

                if (_m_onKillEvent != null)
                    _m_onKillEvent();
            }

            // 命中Hit音效
            Vector3 hitSFXPos;
            if (data.m_hitSFX != null && enemy.skin != null && enemy.skin.TryGetAttachedPointPos(XAttachedRefPoint.Body, out hitSFXPos))
                XMain.instance.sfxManager.Create(data.m_hitSFX.name, hitSFXPos, 1.0f);

            // 震动
            if (XMain.instance.m_setting.m_vibrate && data.m_vibrate)
                Handheld.Vibrate();

            if (_m_onHitEvent != null)
                _m_onHitEvent(data.m_score);
        }

        if (enemies.Length > 0)
        {
            // 震动屏幕
            if (_m_onShakeCameraEvent != null && data.m_shakeCameraTime > 0)
                _m_onShakeCameraEvent(data.m_shakeCameraTime);

            // 定帧
            if (data.m_hitFreeze)
            {
                _m_freeze = true;

                _m_nextFire = Time.realtimeSinceStartup + _m_fireRate;

                Time.timeScale = 0.0f;
            }

            // 命中获得MP
            _m_unit.unitAttributeOp.currentMP += 2f;
        }
    }
    /// <summary>
    /// Targets are objects tagged "Enemy" when the unit is tagged "Player", and "Player" otherwise.
    /// A target must accept hits, lie within m_attackDist on the XZ plane, and lie within
    /// m_attackRange degrees of the unit's facing.
    /// </summary>
    private void Attack(ref XAttackData data)
    {
        GameObject[] enemyObjs = null;

        if (_m_unit.tag == "Player")
            enemyObjs = GameObject.FindGameObjectsWithTag("Enemy");
        else
            enemyObjs = GameObject.FindGameObjectsWithTag("Player");

        // 获得符合条件的敌人
        List<XUnit> enemyUnits = new List<XUnit>();
        foreach (GameObject enemyObj in enemyObjs)
        {
            XUnit enemyUnit = enemyObj.GetComponent<XUnit>();

            if (enemyUnit.enableOnHit)
            {
                // Height is ignored. Unit at origin facing +Z, enemy at (3,2,4): XZ offset (3,4)
                // has length 5 and an angle of about 36.9° from (0,1). Vector2.Angle returns
                // 0–180°, so m_attackRange acts as a half-angle.
                Vector2 enemyPos = new Vector2(enemyUnit.thisTransform.position.x, enemyUnit.thisTransform.position.z);
                Vector2 myPos = new Vector2(_m_unit.thisTransform.position.x, _m_unit.thisTransform.position.z);
                Vector2 dir = enemyPos - myPos;

                if (dir.magnitude < data.m_attackDist)
                {
                    dir.Normalize();

                    float angle = Vector2.Angle(dir, new Vector2(_m_unit.thisTransform.forward.x, _m_unit.thisTransform.forward.z));

                    if (angle < data.m_attackRange)
                        enemyUnits.Add(enemyUnit);
                }
            }
        }

        // 执行攻击
        foreach (XUnit enemyUnit in enemyUnits)
        {
            if (enemyUnit.OnHit(ref _m_unit, ref data))
            {
                _m_unit.unitAttributeOp.currentEXP += (int)(enemyUnit.unitAttributeOp.unitAttribute.m_EXP * _m_unit.unitAttributeOp.EXB());

                if (_m_onKillEvent != null)
                    _m_onKillEvent();
            }

            // 命中Hit音效
            Vector3 hitSFXPos;
            if (data.m_hitSFX != null && enemyUnit.skin != null && enemyUnit.skin.TryGetAttachedPointPos(XAttachedRefPoint.Body, out hitSFXPos))
                XMain.instance.sfxManager.Create(data.m_hitSFX, hitSFXPos, 1.0f);

            // 震动
            if (XMain.instance.m_setting.m_vibrate && data.m_vibrate)
                Handheld.Vibrate();

            if (_m_onHitEvent != null)
                _m_onHitEvent(data.m_score);
        }

        // 命中目标，定帧，震动屏幕
        if (enemyUnits.Count > 0)
        {
            // 震动屏幕
            if (_m_onShakeCameraEvent != null && data.m_shakeCameraTime > 0)
                _m_onShakeCameraEvent(data.m_shakeCameraTime);

            // 定帧
            if (data.m_hitFreeze)
            {
                _m_freeze = true;

                _m_nextFire = Time.realtimeSinceStartup + _m_fireRate;

                Time.timeScale = 0.0f;
            }

            // 命中获得MP
            _m_unit.unitAttributeOp.currentMP += 2f;
        }
    }
    #endregion

}
