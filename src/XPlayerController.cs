/*
 * Turns player input into attack, skill and movement orders for one unit, each frame. Setting
 * target moves all HUD, rule-manager and camera event handlers from the old unit to the new one,
 * and EquipWeaponCallback keeps the weapon handlers following weapon swaps. On devices whose model
 * string matches, a coroutine polls the Android configuration every two seconds to choose between
 * the on-screen pad and hardware input. Elsewhere, the on-screen pad stays selected. LateUpdate
 * runs the ambient-light fades that animation events start.
 */
using System;
using UnityEngine;
using System.Collections;

[AddComponentMenu("ProjectX/AI/XPlayerController")]
public class XPlayerController : MonoBehaviour 
{
	/// <summary>
	/// Fade state used by LateUpdate. LerpAmbLight overwrites all of it, so the grey defaults only
	/// matter before the first fade.
	/// </summary>
	private bool _m_lerpAmbColor = false;
	private float _m_lerpAmbTime = 1.0f;
	private float _m_lerpAmbTimeCount = 0.0f;
	private Color _m_currentAmbColor = new Color(0.3f, 0.3f, 0.3f, 1.0f);
	private Color _m_targetAmbColor = new Color(0.3f, 0.3f, 0.3f, 1.0f);

    private XUnit _m_target;
	public XUnit target
	{
		get { return _m_target; }
		set
		{
            // Both singletons are fetched before the null checks, so they must exist even when the
            // target is being cleared.
            XHUD _tempHUD = XMain.instance.ui.mainPanelOperator.battlePanelOperator.hud;
            XGameRuleManager _tempRuleMgr = XBattleRoot.instance.gameRuleManager;

            // The old unit is detached first. Its tag and layer are reset, its object is handed to
            // the rule manager, and every handler added below is removed. The removals mirror the
            // additions one for one, so an event added to only one list would leave a stale
            // handler.
            if (_m_target != null)
			{
				_m_target.gameObject.tag = "Untagged";
                _m_target.gameObject.layer = 0;
                _tempRuleMgr.AddChild(_m_target.gameObject);

                _m_target.unitAttributeOp.m_levelUpEvent -= _tempHUD.infoBar.OnLvUpCallback;
                _m_target.unitAttributeOp.m_levelUpEvent -= OnLvUpCallback;
                _m_target.unitAttributeOp.m_changeEXPEvent -= _tempHUD.infoBar.ChangeEXPCallback;
                _m_target.unitAttributeOp.m_changeHPEvent -= _tempHUD.infoBar.ChangeHPCallback;
				_m_target.unitAttributeOp.m_changeMPEvent -= _tempHUD.infoBar.ChangeMPCallback;
                _m_target.unitAttributeOp.m_changeMPEvent -= _tempHUD.virtualGamePad.ChangeMPCallback;
				_m_target.m_issuseSkillEvent -= _tempRuleMgr.IssuseSkill;
				_m_target.m_deathEvent -= _tempRuleMgr.OnDeathCallback;
				_m_target.m_equipWeapinEvent -= EquipWeaponCallback;
				// Weapon handlers come off the weapon the unit holds now. EquipWeaponCallback
				// moved them onto that weapon at each swap.
				_m_target.weapon.onHitEvent -= _tempHUD.OnHitCallback;
				_m_target.weapon.onHitEvent -= _tempRuleMgr.OnHitCallback;
				_m_target.weapon.onKillEvent -= _tempRuleMgr.OnKillCallback;
				_m_target.weapon.onShakeCameraEvent -= ShakeCameraCallback;
                _m_target.animaitonController.m_shakeCameraEvent -= ShakeCameraCallback;
                _m_target.animaitonController.m_lerpAmbLightBeginEvent -= LerpAmbLightBegin;
                _m_target.animaitonController.m_lerpAmbLightEndEvent -= LerpAmbLightEnd;
            }

			_m_target = value;
			
			if (_m_target != null)
			{
				_m_target.gameObject.tag = "Player";
                _m_target.gameObject.layer = (int)XCommonData.XLayer.PLAYER_RANGE;
				_m_target.transform.parent = transform;

                _m_target.unitAttributeOp.m_levelUpEvent += _tempHUD.infoBar.OnLvUpCallback;
                _m_target.unitAttributeOp.m_levelUpEvent += OnLvUpCallback;
                _m_target.unitAttributeOp.m_changeEXPEvent += _tempHUD.infoBar.ChangeEXPCallback;
                _m_target.unitAttributeOp.m_changeHPEvent += _tempHUD.infoBar.ChangeHPCallback;
				_m_target.unitAttributeOp.m_changeMPEvent += _tempHUD.infoBar.ChangeMPCallback;
                _m_target.unitAttributeOp.m_changeMPEvent += _tempHUD.virtualGamePad.ChangeMPCallback;
				_m_target.m_issuseSkillEvent += _tempRuleMgr.IssuseSkill;
				_m_target.m_deathEvent += _tempRuleMgr.OnDeathCallback;
				_m_target.m_equipWeapinEvent += EquipWeaponCallback;
				_m_target.weapon.onHitEvent += _tempHUD.OnHitCallback;
				_m_target.weapon.onHitEvent += _tempRuleMgr.OnHitCallback;
				_m_target.weapon.onKillEvent += _tempRuleMgr.OnKillCallback;
				_m_target.weapon.onShakeCameraEvent += ShakeCameraCallback;
                _m_target.animaitonController.m_shakeCameraEvent += ShakeCameraCallback;
                _m_target.animaitonController.m_lerpAmbLightBeginEvent += LerpAmbLightBegin;
                _m_target.animaitonController.m_lerpAmbLightEndEvent += LerpAmbLightEnd;
				// The new unit starts at full HP and half MP, so the skill button fires SKILL_1
				// until MP is full.
				_m_target.unitAttributeOp.currentHPScale = 1.0f;
				_m_target.unitAttributeOp.currentMPScale = 0.5f;
                _tempHUD.infoBar.level = _m_target.unitAttributeOp.currentLV;
			}
		}
	}

	public void LerpAmbLightBegin()
	{
		LerpAmbLight(new Color(0.5f, 0.5f, 0.5f, 1.0f), 0.25f);
	}
	public void LerpAmbLightEnd()
	{
		LerpAmbLight(new Color(1.0f, 1.0f, 1.0f, 1.0f), 0.25f);
	}

	/// <summary>
	/// A new call restarts from the current ambient colour, so a fade already under way blends on
	/// without a jump. The elapsed-time counter starts again, so each call gets its whole time.
	/// </summary>
	public void LerpAmbLight(Color targetColor, float time)
	{
		_m_lerpAmbColor = true;
		_m_lerpAmbTimeCount = 0.0f;
		_m_currentAmbColor = RenderSettings.ambientLight;
		_m_targetAmbColor = targetColor;
		_m_lerpAmbTime = time;
	}

	/// <summary>
	/// Only a matching model captures the Android configuration, which the polling coroutine needs.
	/// The component disables itself here, so Update and LateUpdate run only once something enables
	/// it.
	/// </summary>
	protected void Awake()
	{
		_m_isR800 = SystemInfo.deviceModel.Contains("R800");
		if (_m_isR800)
		{
			InitAndroidConfigLink();
		}
		enabled = false;
	}

	private bool _m_isR800;
	protected void OnEnable()
	{
		if (_m_isR800)
		{
			// Started by name so that OnDisable can stop the same coroutine by that name.
			StartCoroutine("CheckForVirtualGamePadStatus");
		}
	}

	protected void OnDisable()
	{
		if (_m_isR800)
		{
			StopCoroutine("CheckForVirtualGamePadStatus");
		}
	}

	private bool _m_enableGamePad = true;
	public bool enableGamePad
	{
		get
		{
			return _m_enableGamePad;
		}
		// On other devices the value goes straight to the HUD pad. On matching devices the HUD
		// changes only while the on-screen pad is selected. The flag is stored even when there is
		// no battle panel.
		set
		{
			_m_enableGamePad = value;
			if (!_m_isR800)
			{
				XBattlePanelOpeartor g_BPO = XMain.instance.ui.mainPanelOperator.battlePanelOperator; 
				if (g_BPO != null)
				{
					if (_m_enableGamePad)
					{
						g_BPO.hud.virtualGamePad.turnOn = true;
					}
					else
					{
						g_BPO.hud.virtualGamePad.turnOn = false;
					}
				}
			}
			else
			{
				XBattlePanelOpeartor g_BPO = XMain.instance.ui.mainPanelOperator.battlePanelOperator; 
				if (g_BPO != null)
				{
					if (_m_enableGamePad)
					{
						if (_m_VirtualGamePad)
						{
							g_BPO.hud.virtualGamePad.turnOn = true;
						}
					}
					else
					{
						if (_m_VirtualGamePad)
						{
							g_BPO.hud.virtualGamePad.turnOn = false;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Centre of the secondary touch area. Touches count when their x is at most twice this x,
	/// which is 340.
	/// </summary>
	private Vector2 _m_XperiaTouchPadLCenter = new Vector2(170, 180);
	/// <summary>
	/// _m_VirtualGamePad changes only in the polling coroutine, so on non-matching devices the
	/// on-screen branch always runs.
	/// </summary>
	protected void Update()
	{
		if (!_m_enableGamePad)
		{
			return;
		}
		XBattlePanelOpeartor g_BPO = XMain.instance.ui.mainPanelOperator.battlePanelOperator; 
		if (g_BPO == null || _m_target == null)
		{
			return;
		}

		if (_m_VirtualGamePad)
		{
			if (g_BPO.hud.virtualGamePad.GetButtonDown(XGamePadButtonType.ATTACK))
			{
				_m_target.IssueAttackOrder(XAttackType.LIGHT_ATTACK);
			}
			if (g_BPO.hud.virtualGamePad.GetButtonDown(XGamePadButtonType.SKILL_1))
			{
				// A full MP bar turns the skill button into SKILL_2; below 1.0 it issues SKILL_1.
				if (_m_target.unitAttributeOp.currentMPScale >= 1.0f)
				{
					_m_target.IssueAttackOrder(XAttackType.SKILL_2);
				}
				else
				{
					_m_target.IssueAttackOrder(XAttackType.SKILL_1);
				}
			}
			
			if (g_BPO.hud.virtualGamePad.GetButtonDown(XGamePadButtonType.MENU))
			{	
				g_BPO.hud.pauseWindow.Show(true);
			}
			
			Vector3 g_Dir = g_BPO.hud.virtualGamePad.GetDirectionPad();
			float g_Magnitude = g_Dir.magnitude;
			if (g_Magnitude > 0)
			{   
				// Pad x and y map to world x and z, so movement stays on the ground plane.
				Vector3 g_TargetDir = new Vector3(g_Dir.x, 0, g_Dir.y);
				_m_target.MoveRotate(g_TargetDir);
			}
		}
		else
		{
			if (Input.GetKeyDown("joystick button 1") == true )
			{
				_m_target.IssueAttackOrder(XAttackType.LIGHT_ATTACK);
			}
			
			if (Input.GetKeyDown("joystick button 2") == true )
			{
				if (_m_target.unitAttributeOp.currentMPScale >= 1.0f)
				{
					_m_target.IssueAttackOrder(XAttackType.SKILL_2);
				}
				else
				{
					_m_target.IssueAttackOrder(XAttackType.SKILL_1);
				}
			}
			
			Vector3 g_Dir = Vector3.zero;
			float hm = new Vector3(Input.GetAxis("Horizontal"), 0, 0).magnitude;
			float vm = new Vector3(0, Input.GetAxis("Vertical"), 0).magnitude;
			if (hm > 0 || vm > 0)
			{
				g_Dir.x = Input.GetAxis("Horizontal");
				g_Dir.y = Input.GetAxis("Vertical");
				// Both axes active: normalise, then scale to their average magnitude. For example,
				// h 1 and v 1 give length 1 instead of about 1.41.
				if (hm > 0 && vm > 0)
				{
					g_Dir.Normalize();
					g_Dir *= (hm + vm) * 0.5f;
				}
			}
			else if (AndroidInput.secondaryTouchEnabled)
			{
				// Touch is read only when no axis input arrived, and only with exactly one touch.
				int touchCount = AndroidInput.touchCountSecondary;
				if (touchCount == 1)
				{
					Vector2 pos = AndroidInput.GetSecondaryTouch(0).position;
					// The offset from the centre is normalised, its y is flipped, and it is scaled
					// by at least 1. A touch at (170, 0) gives offset (0, -180), mult 1 and
					// direction (0, 1), which is world +z. A touch exactly at the centre
					// normalises to zero and causes no move.
					if (pos.x <= _m_XperiaTouchPadLCenter.x * 2.0f)
					{
						Vector2 offset = pos - _m_XperiaTouchPadLCenter;
						float mult = Mathf.Max(1.0f, offset.magnitude / 180.0f);
						offset.Normalize();
						g_Dir.x = offset.x;
						g_Dir.y = -offset.y;
						g_Dir *= mult;
					}
				}
			}
			
			if (Input.GetKeyDown(KeyCode.Return) == true )
			{	
				g_BPO.hud.pauseWindow.Show(true);
			}
			
			float magnitude = g_Dir.magnitude;
			if (magnitude > 0)
			{   
				Vector3 targetDir = new Vector3(g_Dir.x, 0, g_Dir.y);
				_m_target.MoveRotate(targetDir);
			}
		}
	}

	/// <summary>
	/// Color.Lerp clamps t, so the overshooting frame lands exactly on the target. With time 0.25
	/// and 0.1 s frames, t runs 0.4, 0.8, then 1.2 (clamped to 1); the next frame, with the count
	/// at 0.3, ends the fade.
	/// </summary>
	protected void LateUpdate()
	{
		if (_m_lerpAmbColor)
		{
			if (_m_lerpAmbTimeCount <= _m_lerpAmbTime)
			{
				_m_lerpAmbTimeCount += Time.deltaTime;
				float t = _m_lerpAmbTimeCount / _m_lerpAmbTime;
				RenderSettings.ambientLight = Color.Lerp(_m_currentAmbColor, _m_targetAmbColor, t);
			}
			else
			{
				_m_lerpAmbTimeCount = 0.0f;
				_m_lerpAmbColor = false;
			}
		}
	}

	/// <summary>
	/// Either weapon may be null. Moving the handlers keeps them on the weapon the unit holds,
	/// which is where the target setter removes them. The ambient light then fades back to white
	/// over 0.25 s.
	/// </summary>
	private void EquipWeaponCallback(ref XWeapon newWeapon, ref XWeapon oldWeapon)
	{
		XHUD g_TempHUD = XMain.instance.ui.mainPanelOperator.battlePanelOperator.hud;
		XGameRuleManager g_TempRuleMgr = XBattleRoot.instance.gameRuleManager;

		if (newWeapon != null)
		{
			newWeapon.onHitEvent += g_TempHUD.OnHitCallback;
			newWeapon.onHitEvent += g_TempRuleMgr.OnHitCallback;
			newWeapon.onKillEvent += g_TempRuleMgr.OnKillCallback;
			newWeapon.onShakeCameraEvent += ShakeCameraCallback;
		}
		
		if (oldWeapon != null)
		{
			oldWeapon.onHitEvent -= g_TempHUD.OnHitCallback;
			oldWeapon.onHitEvent -= g_TempRuleMgr.OnHitCallback;
			oldWeapon.onKillEvent -= g_TempRuleMgr.OnKillCallback;
			oldWeapon.onShakeCameraEvent -= ShakeCameraCallback;
		}
		LerpAmbLightEnd();
	}

	private void ShakeCameraCallback(float sec)
	{
		XBattleRoot.instance.director.m_camera.ShakeCamera(sec);
	}


	/// <summary>
	/// Skipped when the rule manager or its level-up effect is absent.
	/// </summary>
	private void OnLvUpCallback(XUnit unti, int level)
	{
		XGameRuleManager g_TempRuleMgr = XBattleRoot.instance.gameRuleManager;
		if (g_TempRuleMgr != null)
		{
			if (g_TempRuleMgr.m_levelUpSFX != null)
				XMain.instance.sfxManager.Create(g_TempRuleMgr.m_levelUpSFX.name, unti, XAttachedRefPoint.Body, 1.0f);
		}
	}

	private AndroidJavaObject _m_currentConfig = null;
	/// <summary>
	/// The using block disposes only the UnityPlayer class handle; the Configuration object is kept
	/// for the coroutine.
	/// </summary>
	private void InitAndroidConfigLink()
	{
		using(var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			_m_currentConfig = activity.Call<AndroidJavaObject>("getResources").Call<AndroidJavaObject>("getConfiguration");
		}
	}
	
	/// <summary>
	/// In Android's Configuration, 0 is NAVIGATIONHIDDEN_UNDEFINED and 2 is NAVIGATIONHIDDEN_YES,
	/// and both select the on-screen pad. Any other value selects hardware input. The HUD is
	/// written only when the choice changes.
	/// </summary>
	private IEnumerator CheckForVirtualGamePadStatus()
	{
		while (true)
		{
			XBattlePanelOpeartor g_BPO = XMain.instance.ui.mainPanelOperator.battlePanelOperator;
			int nav = _m_currentConfig.Get<int>("navigationHidden");
			
			if (nav == 2 || nav == 0)
			{
				if (!_m_VirtualGamePad)
				{
					_m_VirtualGamePad = true;
					g_BPO.hud.virtualGamePad.turnOn = true;
				}
			}
			else
			{
				if (_m_VirtualGamePad)
				{
					_m_VirtualGamePad = false;
					g_BPO.hud.virtualGamePad.turnOn = false;
				}
			}
			yield return new WaitForSeconds(2.0f);
		}
	}
	
	/// <summary>
	/// Starts true, so the on-screen pad is used until the coroutine reports otherwise.
	/// </summary>
	private bool _m_VirtualGamePad = true;
}
