/*
 * Runs one melee skill for the unit it is plugged into: PlugUnit registers the skill's animation
 * and audio clips, hooks the controller's attack-state and animation events, and equips an
 * EQUIP-point buff. Issuse starts the attack when the single-character command matches and there
 * is enough MP. The controller's events then drive the skill: facing and sliding on entry,
 * movement while the state runs, sounds and effects, single hits, and a per-frame hit window that
 * Update services. Each hit picks opposing-tag units inside a distance and angle on the XZ plane,
 * and raises hit, kill and camera-shake events. It can also freeze time briefly. UnplugUnit undoes
 * the layer change, buff, clips, callbacks, subscribers and freeze.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class XSkill : MonoBehaviour
{
    private XUnit _m_unit;
    
#region Buff Data
    
    private XBuff _m_buff;

    /// <summary>
    /// Selects when something is issued; the skill's own m_issusePoint gates Issuse, while
    /// BuffData's separate copy gates the buff equipped in PlugUnit.
    /// </summary>
    public enum IssusePoint
    {
        COMMAND,
        HIT,
        EQUIP
    }

    [Serializable]
    public class BuffData : object
    {
        public float m_issuseProb;

        public IssusePoint m_issusePoint = IssusePoint.EQUIP;

        public bool m_equipOnSelf;

        public XBuff m_buff;

        public BuffData() 
            : base()
        {
        }

        /// <summary>
        /// Rolls an integer from 1 to 99, since Unity's int Range excludes its upper bound, and
        /// succeeds when the roll is at least m_issuseProb; with m_issuseProb 30, rolls 30 to 99
        /// succeed, which is 70 of the 99 values.
        /// </summary>
        public virtual bool IssuseCondition()
        {
            int nProb = UnityEngine.Random.Range(1, 100);
            if (nProb >= m_issuseProb)
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Buff settings; the buff is only created and equipped when its own issue point is EQUIP.
    /// </summary>
    public BuffData m_buffdata = new BuffData();

#endregion
    
#region Attack Data
    
    public IssusePoint m_issusePoint;

    public AudioClip[] m_audioData;

    /// <summary>
    /// Slide destination fixed on attack-state entry and approached each frame while the state
    /// executes.
    /// </summary>
    private Vector3 _m_slidingPos = Vector3.zero;

    public int m_maxLevel = 5;
    
    /// <summary>
    /// Indexes m_attackSFX in Issuse, so it is kept inside 0 to m_maxLevel - 1 by the currentLevel
    /// setter.
    /// </summary>
    private int _m_currentLevel = 0;
    
    public XAttackData m_attackData = new XAttackData();
    
    /// <summary>
    /// Non-null only while a per-frame hit window is open; Update attacks with it every
    /// m_attackInterval of scaled time.
    /// </summary>
    private XAttackData _m_attackData;

    /// <summary>
    /// Not reset when a window opens, so a leftover value at or above the interval makes the first
    /// Update of a new window hit at once.
    /// </summary>
    private float _m_AttackIntervalCount = 0.0f;
    
    private bool _m_freeze = false;
    
    /// <summary>
    /// Length of a hit freeze in real seconds; _m_nextFire holds the realtime moment it ends.
    /// </summary>
    private float _m_fireRate = 0.06f;
    
    private float _m_nextFire = 0.0f;
    

    /// <summary>
    /// Records that the unit's layer was raised by one on entry, so exit or UnplugUnit lowers it
    /// exactly once.
    /// </summary>
    private bool _m_isUnitChangeLayer = false;
    
    /// <summary>
    /// Effects started by this skill, stopped and forgotten whenever any attack state exits.
    /// </summary>
    private List<XSFX> _m_usedSFXList = new List<XSFX>();

    private event OnHitHandler _m_onHitEvent;

    private event OnKillHandler _m_onKillEvent;

    private event OnShakeCameraHandler _m_onShakeCameraEvent;
    
    /// <summary>
    /// Public wrappers over the private events, so outside code can subscribe and unsubscribe while
    /// only this class raises them or clears them in ClearEvent.
    /// </summary>
    public event OnHitHandler onHitEvent
    {
        add
        {
            _m_onHitEvent += value;
        }

        remove
        {
            _m_onHitEvent -= value;
        }
    }

    public event OnKillHandler onKillEvent
    {
        add
        {
            _m_onKillEvent += value;
        }

        remove
        {
            _m_onKillEvent -= value;
        }
    }

    public event OnShakeCameraHandler onShakeCameraEvent
    {
        add
        {
            _m_onShakeCameraEvent += value;
        }

        remove
        {
            _m_onShakeCameraEvent -= value;
        }
    }

    public int currentLevel
    {
        set
        {
            // With m_maxLevel 5, setting 7 stores 4 and setting -1 stores 0.
            _m_currentLevel = Mathf.Clamp(value, 0, m_maxLevel - 1);
        }
        get
        {
            return _m_currentLevel;
        }
    }
#endregion

    /// <summary>
    /// Detaches any previous unit first, so one skill never holds callbacks, clips or a buff on two
    /// units at once.
    /// </summary>
    public void PlugUnit(XUnit unit)
    {
        if (_m_unit != null)
        {
            UnplugUnit();
        }

        _m_unit = unit;

        if (_m_unit != null)
        {
            if (_m_unit.animaitonController != null)
            {
                // The clip is registered under m_tag, the same tag every callback below compares
                // against to ignore other animations.
                _m_unit.animaitonController.AddAnimationClip(m_attackData.m_clip, m_attackData.m_tag);

                for (int i = 0; i < m_audioData.Length; ++i)
                {
                    _m_unit.animaitonController.AddAudioClip(m_audioData[i]);
                }
            }

            SetupAnimationCallBack();

            if (m_buffdata.m_buff != null && 
                m_buffdata.m_issusePoint == IssusePoint.EQUIP)
            {
                // The buff manager creates a new instance by the template's name, so the unit
                // holds its own copy and UnplugUnit can unequip exactly that one.
                _m_buff = XMain.instance.buffManager.Create(m_buffdata.m_buff.name);
                if (_m_buff != null)
                {
                    _m_unit.EquipBuff(_m_buff);
                }
            }
        }
    }

    public void UnplugUnit()
    {
        if (_m_isUnitChangeLayer)
        {
            _m_isUnitChangeLayer = false;
            // Reverses the +1 done in EnterAttackStateCallback when the unit is unplugged
            // mid-attack.
            _m_unit.gameObject.layer -= 1;
        }
        
        if (_m_buff != null && 
            m_buffdata.m_issusePoint == IssusePoint.EQUIP)
        {
            _m_unit.UnEquipBuff(_m_buff);
            _m_buff = null;
        }

        if (_m_unit.animaitonController != null)
        {
            _m_unit.animaitonController.RemoveAnimationClip(m_attackData.m_tag);

            foreach (AudioClip clip in m_audioData)
            {
                _m_unit.animaitonController.RemoveAudioClip(clip.name);
            }
        }

        RemoveAnimationCallBack();
        // Drops every outside subscriber too, so the next owner must subscribe again after
        // PlugUnit.
        ClearEvent();

        // Restores normal time if a hit freeze was running, since Update would no longer be
        // certain to end it.
        if (_m_freeze)
        {
            Time.timeScale = 1.0f;
            _m_freeze = false;
        }
        
        // An each-frame attack window still open would otherwise keep attacking with no unit.
        _m_attackData = null;
        _m_unit = null;
    }

    public void ClearEvent()
    {
        _m_onHitEvent = null;
        _m_onKillEvent = null;
        _m_onShakeCameraEvent = null;
    }

    /// <summary>
    /// Only COMMAND skills respond; the command must be exactly one character and equal
    /// m_attackData.m_command, and a success spends MP through CheckAttackCondition.
    /// </summary>
    public bool Issuse(ref string command)
    {
        if (m_issusePoint == IssusePoint.COMMAND)
        {
            if (_m_unit == null || 
                _m_unit.animaitonController == null ||
                command.Length != 1)
            {
                return false;
            }
            
            if (CheckAttackCondition(ref command, ref m_attackData))
            {
                // Switches the controller to its attack state before cross-fading over 0.3
                // seconds, stopping other animations on the same layer, then sets the clip's
                // playback speed.
                _m_unit.animaitonController.ToAttackState(m_attackData.m_tag);
                _m_unit.animaitonController.CrossFade(m_attackData.m_tag, 0.30f, PlayMode.StopSameLayer);
                _m_unit.animaitonController.AnimationSpeed(m_attackData.m_tag, m_attackData.m_animationSpeed);

                // These two flags follow the attack data; nothing in this class sets them back
                // afterwards.
                _m_unit.isLockMove = !m_attackData.m_movable;
                _m_unit.enableOnHit = !m_attackData.m_invincible;


                if (m_attackData.m_attackSFX != null &&
                    m_attackData.m_attackSFX.Length > 0)
                {
                    // The start effect is chosen by the current level, so m_attackSFX needs an
                    // entry for each level up to m_maxLevel - 1.
                    XAttackData.SFXSpec sfx = m_attackData.m_attackSFX[currentLevel];
                    if (sfx != null)
                    {
                        XSFX xsfx = XMain.instance.sfxManager.Create(
                            sfx.m_playSFX,
                            _m_unit,
                            sfx.m_playSFXat,
                            m_attackData.m_animationSpeed
                        );

                        _m_usedSFXList.Add(xsfx);
                    }
                }
                
                return true;
            }
        }

        return false;
    }
    
    /// <summary>
    /// Instantiates the bullet emitter under this skill and routes its bullet hits into the bullet
    /// overload of Attack, independent of the command flow.
    /// </summary>
    protected void Awake()
    {
        // bullet emitter
        if (m_attackData.m_bulletEmitter != null)
        {
            m_attackData._m_bulletEmitterInst = Instantiate(m_attackData.m_bulletEmitter) as XBulletEmitter;

            m_attackData._m_bulletEmitterInst.thisTransform.parent = transform;

            m_attackData._m_bulletEmitterInst.m_attackBulletEvent += Attack;
        }
    }

    protected void Update()
    {
        if (_m_freeze)
        {
            // Uses real time because Time.timeScale is 0 during a freeze, and scaled time would
            // then never advance.
            if (Time.realtimeSinceStartup > _m_nextFire)
            {
                Time.timeScale = 1.0f;
                _m_freeze = false;
            }
        }

        if (_m_attackData != null)
        {
            // Time.deltaTime is scaled, so the per-frame hit timer stops while a hit freeze holds
            // timeScale at 0.
            if (_m_AttackIntervalCount >= _m_attackData.m_attackInterval)
            {
                Attack(ref _m_attackData);
                _m_AttackIntervalCount = 0.0f;
            }
            else
            {
                _m_AttackIntervalCount += Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// Every callback fires for all animations on the controller, so each handler filters by
    /// m_attackData.m_tag itself.
    /// </summary>
    private void SetupAnimationCallBack()
    {
        if (_m_unit != null && _m_unit.animaitonController != null)
        {
            _m_unit.animaitonController.attackState.m_enterAttackStateEvent +=
                EnterAttackStateCallback;
            _m_unit.animaitonController.attackState.m_executeAttackStateEvent +=
                ExecuteAttackStateCallback;
            _m_unit.animaitonController.attackState.m_exitAttackStateEvent +=
                ExitAttackStateCallback;
            _m_unit.animaitonController.m_playSFXEvent += PlaySFXCallback;
            _m_unit.animaitonController.m_playWeaponAttackEvent += PlayAttackCallBack;
            _m_unit.animaitonController.m_playWeaponAttackEachFrameEvent += PlayAttackEachFrameCallBack;
        }
    }

    private void RemoveAnimationCallBack()
    {
        if (_m_unit != null && _m_unit.animaitonController != null)
        {
            _m_unit.animaitonController.attackState.m_enterAttackStateEvent -=
                EnterAttackStateCallback;
            _m_unit.animaitonController.attackState.m_executeAttackStateEvent -=
                ExecuteAttackStateCallback;
            _m_unit.animaitonController.attackState.m_exitAttackStateEvent -=
                ExitAttackStateCallback;
            _m_unit.animaitonController.m_playSFXEvent -= PlaySFXCallback;
            _m_unit.animaitonController.m_playWeaponAttackEvent -= PlayAttackCallBack;
            _m_unit.animaitonController.m_playWeaponAttackEachFrameEvent -= PlayAttackEachFrameCallBack;
        }
    }

    /// <summary>
    /// The cost is the value GetMP returns times m_MPCost, truncated; with GetMP 100 and cost 0.25
    /// the cost is 25, so 30 current MP drops to 5, and 20 MP fails with nothing spent.
    /// </summary>
    private bool CheckAttackCondition(ref string command, ref XAttackData data)
    {
        if (command == data.m_command)
        {
            int enrgy = (int) (_m_unit.unitAttributeOp.attribute.GetMP() * data.m_MPCost);
            if (_m_unit.unitAttributeOp.currentMP >= enrgy)
            {
                _m_unit.unitAttributeOp.currentMP -= enrgy;
                return true;
            }
        }

        return false;
    }
    
    private void EnterAttackStateCallback(string anim)
    {
        if (m_attackData.m_tag != anim)
        {
            return;
        }

        // Turning to the input direction comes before the slide target is computed, so the slide
        // follows the new facing.
        if (m_attackData.m_rotatable)
        {
            _m_unit.thisTransform.forward = _m_unit.inputForwardDir;
        }

        if (m_attackData.m_sliding)
        {
            _m_slidingPos = _m_unit.thisTransform.forward * m_attackData.m_slidingScale + _m_unit.thisTransform.position;
        }
        
        // With sliding collision off, the unit moves to the next layer number for the whole attack
        // state; layer 8 becomes 9 until exit.
        if (!m_attackData.m_slidingCollison)
        {
            _m_unit.gameObject.layer += 1;
            _m_isUnitChangeLayer = true;
        }
    }

    private void ExecuteAttackStateCallback(string anim)
    {
        if (m_attackData.m_tag != anim)
        {
            return;
        }

        if (m_attackData.m_sliding)
        {
            // The velocity starts at zero on every call, so each frame takes a fresh damped step
            // toward the target and moves the unit by that difference.
            Vector3 v = new Vector3();
            Vector3 delta = Vector3.SmoothDamp(_m_unit.thisTransform.position, _m_slidingPos, ref v, m_attackData.m_slidingSpeed) - _m_unit.thisTransform.position;
            _m_unit.Move(delta, 1.0f, true);
        }
    }

    private void ExitAttackStateCallback(string anim)
    {
        // Runs before the tag check, so leaving any attack state stops this skill's effects, not
        // only its own.
        foreach (XSFX sfx in _m_usedSFXList)
        {
            if (sfx != null && sfx.isPlaying)
            {
                sfx.StopAll();
            }
        }
        
        _m_usedSFXList.Clear();
   
        if (m_attackData.m_tag != anim)
        {
            return;
        }

        // Closes any per-frame hit window so Update stops attacking once this skill's animation
        // ends.
        _m_attackData = null;

        if (!m_attackData.m_slidingCollison)
        {
            _m_unit.gameObject.layer -= 1;
            _m_isUnitChangeLayer = false;
        }
    }
    
    private void PlaySFXCallback(string anim, int index)
    {
        if (m_attackData.m_tag != anim)
        {
            return;
        }

        if (m_attackData.m_specSFX != null &&
            m_attackData.m_specSFX.Length > 0)
        {
            // The animation event supplies the index into m_specSFX; the effect is tied to the
            // unit and plays at the animation's speed.
            XAttackData.SFXSpec sfx = m_attackData.m_specSFX[index];
            if (sfx != null)
            {
                XSFX xsfx = XMain.instance.sfxManager.Create(
                    sfx.m_playSFX,
                    _m_unit,
                    sfx.m_playSFXat,
                    m_attackData.m_animationSpeed
                );
                _m_usedSFXList.Add(xsfx);
            }
        }
    }
    
    private void PlayAttackCallBack(string anim)
    {
        if (m_attackData.m_tag != anim)
        {
            return;
        }

        if (m_attackData != null)
        {
            Attack(ref m_attackData);
        }
    }

    /// <summary>
    /// Opens or closes the per-frame hit window that Update services for this skill's animation.
    /// </summary>
    private void PlayAttackEachFrameCallBack(bool enable, string anim)
    {
        if (m_attackData.m_tag != anim)
        {
            return;
        }

        if (enable)
        {
            _m_attackData = m_attackData;
        }
        else
        {
            _m_attackData = null;
        }
    }
    
    /// <summary>
    /// Bullet version of the hit logic; the emitter supplies the targets, so no distance or angle
    /// test happens here.
    /// </summary>
    private void Attack(ref XBullet bullet, ref XUnit[] enemies, ref XBulletAttackData data)
    {
        foreach (XUnit unit in enemies)
        {
            if (unit.OnHit(ref bullet, ref _m_unit, ref data))
            {
                // A true OnHit result counts as a kill: the attacker gains the victim's EXP times
                // its EXB multiplier, and the kill event fires.
                _m_unit.unitAttributeOp.currentEXP +=
                    (int) (unit.unitAttributeOp.unitAttribute.m_EXP * _m_unit.unitAttributeOp.EXB());

                if (_m_onKillEvent != null)
                {
                    _m_onKillEvent();
                }
            }

            Vector3 pos;
            if (data.m_hitSFX != null &&
                unit.skin != null && 
                unit.skin.TryGetAttachedPointPos(XAttachedRefPoint.Body, out pos))
            {
                XMain.instance.sfxManager.Create(
                    data.m_hitSFX.name,
                    pos,
                    1.0f
                );
            }

            if (XMain.instance.m_setting.m_vibrate && data.m_vibrate)
            {
                Handheld.Vibrate();
            }
            
            if (_m_onHitEvent != null)
            {
                _m_onHitEvent(data.m_score);
            }
        }

        // Shake, freeze and the +2 MP apply once per call that hit anything, however many units it
        // hit.
        if (enemies.Length > 0)
        {
            if (_m_onShakeCameraEvent != null && data.m_shakeCameraTime > 0.0f)
            {
                _m_onShakeCameraEvent(data.m_shakeCameraTime);
            }

            if (data.m_hitFreeze)
            {
                _m_freeze = true;
                _m_nextFire = Time.realtimeSinceStartup + _m_fireRate;
                Time.timeScale = 0.0f;
            }

            _m_unit.unitAttributeOp.currentMP += 2.0f;
        }
    }
    
    /// <summary>
    /// Targets the opposite tag: a Player attacks every Enemy and any other unit attacks Players;
    /// units with enableOnHit off are skipped.
    /// </summary>
    private void Attack(ref XAttackData data)
    {
        GameObject[] enemies = null;

        if (_m_unit.tag == "Player")
        {
            enemies = GameObject.FindGameObjectsWithTag("Enemy");
        }
        else
        {
            enemies = GameObject.FindGameObjectsWithTag("Player");
        }

        List<XUnit> attackedUnits = new List<XUnit>();

        if (enemies != null)
        {
            foreach (GameObject go in enemies)
            {
                XUnit unit = go.GetComponent<XUnit>();
                if (unit.enableOnHit)
                {
                    // Heights are ignored; distance and angle are measured on the XZ plane only.
                    Vector2 en = new Vector2(unit.thisTransform.position.x, unit.thisTransform.position.z);
                    Vector2 hero = new Vector2(_m_unit.thisTransform.position.x, _m_unit.thisTransform.position.z);
                    
                    Vector2 toEn = en - hero;
                    if (toEn.magnitude < data.m_attackDist)
                    {
                        toEn.Normalize();
                        // The angle is between 0 and 180 degrees from facing, so m_attackRange is
                        // a half-angle: 60 gives a 120-degree cone, and both tests are strict.
                        float angle = Vector2.Angle(
                            toEn, 
                            new Vector2(_m_unit.thisTransform.forward.x, _m_unit.thisTransform.forward.z)
                        );
                        if (angle < data.m_attackRange)
                        {
                            attackedUnits.Add(unit);
                        }
                    }    
                }
           }
        }

        foreach (XUnit unit in attackedUnits)
        {
            if (unit.OnHit(ref _m_unit, ref data))
            {
                // Same kill reward as the bullet overload; the hit effect here is created from the
                // asset rather than from its name.
                _m_unit.unitAttributeOp.currentEXP += 
                    (int)(unit.unitAttributeOp.unitAttribute.m_EXP * _m_unit.unitAttributeOp.EXB());

                if (_m_onKillEvent != null)
                {
                    _m_onKillEvent();
                }
            }

            Vector3 pos;
            if (data.m_hitSFX != null &&
                unit.skin != null && 
                unit.skin.TryGetAttachedPointPos(XAttachedRefPoint.Body, out pos))
            {
                XMain.instance.sfxManager.Create(
                    data.m_hitSFX,
                    pos,
                    1.0f
                );
            }

            if (XMain.instance.m_setting.m_vibrate && data.m_vibrate)
            {
                Handheld.Vibrate();
            }

            if (_m_onHitEvent != null)
            {
                _m_onHitEvent(data.m_score);
            }
        }

        if (attackedUnits.Count > 0)
        {
            if (_m_onShakeCameraEvent != null && data.m_shakeCameraTime > 0.0f)
            {
                _m_onShakeCameraEvent(data.m_shakeCameraTime);
            }

            if (data.m_hitFreeze)
            {
                _m_freeze = true;
                _m_nextFire = Time.realtimeSinceStartup + _m_fireRate;
                // Freezes the game for _m_fireRate real seconds; Update restores timeScale 1 once
                // realtime passes _m_nextFire.
                Time.timeScale = 0.0f;
            }

            _m_unit.unitAttributeOp.currentMP += 2.0f;
        }
    }
}
