/*
 * Runs a unit's animation as a small state machine on top of a Unity Animation and relays the
 * clips' AnimationEvents. XAnimationController holds one object per XAnimState subclass plus a
 * current state, and Update calls Execute on the current state each frame. SwitchState calls Exit
 * on the old state before Enter on the new one, and each call raises that state's event. The
 * attack and hit states go back to normal by themselves once their clip stops playing. The death
 * state stays current and raises m_theEndEvent once. Clip events arrive through private methods
 * called by name and are forwarded to public C# events.
 */
using UnityEngine;

// Base of the animation states. A state keeps the clip it was entered with; Enter, Execute and
// Exit raise the state's events.
public abstract class XAnimState
{
	/// <summary>
	/// Null until the first Enter. Only the attack, hit and death states read it, and they become
	/// current only through SwitchState, which enters them first.
	/// </summary>
	protected XAnimationController _m_controller;
	/// <summary>
	/// Empty for the normal state, because ToNormalState enters it with string.Empty.
	/// </summary>
	protected string _m_anim = string.Empty;

	public string anim
	{
		get { return _m_anim; }
	}

	/// <summary>
	/// Each subclass returns a fixed value, which XAnimationController.currentState passes on.
	/// </summary>
	public abstract AnimState state { get; }

	/// <summary>
	/// Every subclass calls this first, so handlers of its enter event already see the new
	/// controller and clip.
	/// </summary>
	internal virtual void Enter( XAnimationController controller, string anim )
	{
		_m_controller = controller;
		_m_anim = anim;
	}

	internal virtual void Execute()
	{
	}

	internal virtual void Exit()
	{
	}
}

public class XNormalState : XAnimState
{
	public delegate void EnterNoramlStateHandler();
	public delegate void ExecuteNormalStateHandler();
	public delegate void ExitNormalStateHandler();

	/// <summary>
	/// These events take no arguments, since the normal state carries no clip.
	/// </summary>
	public event EnterNoramlStateHandler	m_enterNormalStateEvent;
	public event ExecuteNormalStateHandler	m_executeNormalStateEvent;
	public event ExitNormalStateHandler		m_exitNormalStateEvent;

	public override AnimState state
	{
		get { return AnimState.NORMAL; }
	}

	internal override void Enter( XAnimationController controller, string anim )
	{
		base.Enter( controller, anim );
		if( m_enterNormalStateEvent != null )
		{
			m_enterNormalStateEvent();
		}
	}

	/// <summary>
	/// Raised on every Update while the normal state is current.
	/// </summary>
	internal override void Execute()
	{
		if( m_executeNormalStateEvent != null )
		{
			m_executeNormalStateEvent();
		}
	}

	internal override void Exit()
	{
		if( m_exitNormalStateEvent != null )
		{
			m_exitNormalStateEvent();
		}
	}
}

public class XAttackState : XAnimState
{
	public delegate void EnterAttackStateHandler( string anim );
	public delegate void ExecuteAttackStateHandler( string anim );
	public delegate void ExitAttackStateHandler( string anim );

	public event EnterAttackStateHandler	m_enterAttackStateEvent;
	public event ExecuteAttackStateHandler	m_executeAttackStateEvent;
	public event ExitAttackStateHandler		m_exitAttackStateEvent;

	public override AnimState state
	{
		get { return AnimState.ATTACK; }
	}

	internal override void Enter( XAnimationController controller, string anim )
	{
		base.Enter( controller, anim );
		if( m_enterAttackStateEvent != null )
		{
			m_enterAttackStateEvent( anim );
		}
	}

	internal override void Execute()
	{
		// The attack is over when its clip stops playing.
		if( _m_controller.IsPlaying( _m_anim ) == false )
		{
			// SwitchState runs Exit here before entering normal, so the exit event still gets this
			// clip's name. The execute event is not raised on the frame the clip ends.
			_m_controller.ToNormalState();
		}
		else if( m_executeAttackStateEvent != null )
		{
			m_executeAttackStateEvent( _m_anim );
		}
	}

	internal override void Exit()
	{
		if( m_exitAttackStateEvent != null )
		{
			m_exitAttackStateEvent( _m_anim );
		}
	}
}

public class XHitState : XAnimState
{
	public delegate void EnterHitStateHandler( string anim );
	public delegate void ExecuteHitStateHandler( string anim );
	public delegate void ExitHitStateHandler( string anim );

	public event EnterHitStateHandler		m_enterHitStateEvent;
	public event ExecuteHitStateHandler		m_executeHitStateEvent;
	public event ExitHitStateHandler		m_exitHitStateEvent;

	public override AnimState state
	{
		get { return AnimState.HIT; }
	}

	internal override void Enter( XAnimationController controller, string anim )
	{
		base.Enter( controller, anim );
		if( m_enterHitStateEvent != null )
		{
			m_enterHitStateEvent( anim );
		}
	}

	internal override void Execute()
	{
		// Same rule as the attack state: the state ends on the first frame its clip is no longer
		// playing.
		if( _m_controller.IsPlaying( _m_anim ) == false )
		{
			_m_controller.ToNormalState();
		}
		else if( m_executeHitStateEvent != null )
		{
			m_executeHitStateEvent( _m_anim );
		}
	}

	internal override void Exit()
	{
		if( m_exitHitStateEvent != null )
		{
			m_exitHitStateEvent( _m_anim );
		}
	}
}

public class XDeathState : XAnimState
{
	public delegate void EnterDeathStateHandler( string anim );
	public delegate void ExecuteDeathStateHandler( string anim );
	public delegate void ExitDeathStateHandler( string anim );
	public delegate void TheEndHandler();

	public event EnterDeathStateHandler		m_enterDeathStateEvent;
	public event ExecuteDeathStateHandler	m_executeDeathStateEvent;
	public event ExitDeathStateHandler		m_exitDeathStateEvent;
	public event TheEndHandler				m_theEndEvent;

	private bool _m_isEnd = false;

	public override AnimState state
	{
		get { return AnimState.DEATH; }
	}

	internal override void Enter( XAnimationController controller, string anim )
	{
		base.Enter( controller, anim );
		// Cleared on every entry, so entering death again after leaving it reports the end again.
		_m_isEnd = false;
		if( m_enterDeathStateEvent != null )
		{
			m_enterDeathStateEvent( anim );
		}
	}

	internal override void Execute()
	{
		// The unit stays dead; the end of the death clip is reported once.
		if( _m_isEnd )
		{
			return;
		}

		// Unlike attack and hit, no switch happens here; the state stays current until a caller
		// switches away.
		if( _m_controller.IsPlaying( _m_anim ) == false )
		{
			_m_isEnd = true;
			if( m_theEndEvent != null )
			{
				m_theEndEvent();
			}
		}
		else if( m_executeDeathStateEvent != null )
		{
			m_executeDeathStateEvent( _m_anim );
		}
	}

	/// <summary>
	/// Runs only when a caller switches away from death.
	/// </summary>
	internal override void Exit()
	{
		if( m_exitDeathStateEvent != null )
		{
			m_exitDeathStateEvent( _m_anim );
		}
	}
}

// Sits on the skin beside its Animation: wraps the Animation, runs the unit's animation states and
// relays the clips' AnimationEvents (sent to this GameObject by name) to its events.
[AddComponentMenu("ProjectX/Unit/XAnimationController")]
[RequireComponent(typeof(XAudio))]
public class XAnimationController : MonoBehaviour
{
	#region delegate
	public delegate void PlaySFXHandler( string anim, int index );
	public delegate void PlayWeaponAttackHandler( string anim );
	public delegate void PlayWeaponAttackEachFrameHandler( bool enable, string anim );
	public delegate void OnEnableComboHandler( bool enable );
	public delegate void PlayWeaponTrailHandler( bool enable );
	public delegate void WeaponTrailOffsetHandler( float offset );
	public delegate void LerpAmbLightHandler();
	public delegate void CharacterLyingHandler();
	/// <summary>
	/// Both take the int as given, unlike combo and trail, whose int is turned into a bool.
	/// </summary>
	public delegate void OnHitableHandler( int enable );
	public delegate void OnDamableHandler( int enable );
	#endregion
	#region public data
	/// <summary>
	/// Each event is raised only by the matching clip-event method below, and only if it has
	/// subscribers.
	/// </summary>
	public event PlaySFXHandler						m_playSFXEvent;
	public event PlayWeaponAttackHandler			m_playWeaponAttackEvent;
	public event PlayWeaponAttackEachFrameHandler	m_playWeaponAttackEachFrameEvent;
	public event OnEnableComboHandler				m_onEnableComboEvent;
	public event PlayWeaponTrailHandler				m_playWeaponTrailEvent;
	public event WeaponTrailOffsetHandler			m_weaponTrailStartOffsetEvent;
	public event WeaponTrailOffsetHandler			m_weaponTrailEndOffsetEvent;
	public event OnShakeCameraHandler				m_shakeCameraEvent;
	public event LerpAmbLightHandler				m_lerpAmbLightBeginEvent;
	public event LerpAmbLightHandler				m_lerpAmbLightEndEvent;
	public event CharacterLyingHandler				m_charLyingEvent;
	public event OnHitableHandler					m_onHitableEvent;
	public event OnDamableHandler					m_onDamableEvent;
	#endregion
	#region private data
	private Animation _m_animation;
	private XAudio _m_audio;
	/// <summary>
	/// One object per state is created with the controller and reused on every switch, so handlers
	/// attached once through the accessors stay attached.
	/// </summary>
	private XNormalState _m_normalState = new XNormalState();
	private XAttackState _m_attackState = new XAttackState();
	private XHitState _m_hitState = new XHitState();
	private XDeathState _m_deathState = new XDeathState();
	private XAnimState _m_currentState;
	#endregion
	#region public function
	public void AddAnimationClip( AnimationClip clip, string name )
	{
		_m_animation.AddClip( clip, name );
	}

	/// <summary>
	/// The layer is set only when the Animation holds a state under that name after AddClip;
	/// otherwise the clip keeps its default layer.
	/// </summary>
	public void AddAnimationClip( AnimationClip clip, string name, int layer )
	{
		_m_animation.AddClip( clip, name );
		AnimationState state = _m_animation[ name ];
		if( state != null )
		{
			state.layer = layer;
		}
	}

	public void RemoveAnimationClip( string name )
	{
		_m_animation.RemoveClip( name );
	}

	public void AddAudioClip( AudioClip clip )
	{
		_m_audio.AddAudioClip( clip );
	}

	public void RemoveAudioClip( string name )
	{
		_m_audio.RemoveAudioClip( name );
	}

	public void CrossFade( string name )
	{
		_m_animation.CrossFade( name );
	}

	public void CrossFade( string name, float fadeLength, PlayMode mode )
	{
		_m_animation.CrossFade( name, fadeLength, mode );
	}

	public AnimationState CrossFadeQueued( string name, float fadeLength, QueueMode queue )
	{
		return _m_animation.CrossFadeQueued( name, fadeLength, queue );
	}

	/// <summary>
	/// The name must already be a clip on the Animation, since the looked-up state is used without
	/// a null check.
	/// </summary>
	public void AnimationSpeed( string name, float speed )
	{
		_m_animation[ name ].speed = speed;
	}

	// A queued copy of the clip counts as the clip playing.
	public bool IsPlaying( string name )
	{
		return _m_animation.IsPlaying( name );
	}

	/// <summary>
	/// Only switches state and does not play anim. If the caller has not started that clip, the
	/// next Execute finds it not playing and returns to normal at once.
	/// </summary>
	public void ToAttackState( string anim )
	{
		SwitchState( _m_attackState, anim );
	}

	public void ToHitState( string anim )
	{
		SwitchState( _m_hitState, anim );
	}

	public void ToDeathState( string anim )
	{
		SwitchState( _m_deathState, anim );
	}

	public void ToNormalState()
	{
		SwitchState( _m_normalState, string.Empty );
	}
	#endregion
	#region public accessor
	/// <summary>
	/// _m_currentState is set in Awake, so this reads a null state before then.
	/// </summary>
	public AnimState currentState
	{
		get { return _m_currentState.state; }
	}

	/// <summary>
	/// These accessors expose the single state objects so that callers can subscribe to their
	/// events.
	/// </summary>
	public XNormalState normalState
	{
		get { return _m_normalState; }
	}

	public XAttackState attackState
	{
		get { return _m_attackState; }
	}

	public XHitState hitState
	{
		get { return _m_hitState; }
	}

	public XDeathState deathState
	{
		get { return _m_deathState; }
	}
	#endregion
	#region private function
	protected void Awake()
	{
		_m_animation = GetComponent< Animation >();
		// XAudio is required on this GameObject by the class attribute.
		_m_audio = GetComponent< XAudio >();
		// Made current without Enter; Start does the entering.
		_m_currentState = _m_normalState;
	}

	// The normal state is entered on the first frame, after the unit that equips this skin has
	// hooked its callbacks.
	protected void Start()
	{
		// A switch made between Awake and Start has already run Exit on the unentered normal state
		// and entered the new one; this check then skips the deferred Enter.
		if( _m_currentState == _m_normalState )
		{
			_m_normalState.Enter( this, string.Empty );
		}
	}

	protected void Update()
	{
		// Attack, hit and death check their clip here, so their end is noticed on the next Update
		// after the clip stops.
		_m_currentState.Execute();
	}

	private void SwitchState( XAnimState state, string anim )
	{
		// Exit runs before the state is replaced, so the old state's exit event reports its own
		// clip. Switching to the state already current exits it and enters it again.
		_m_currentState.Exit();
		_m_currentState = state;
		_m_currentState.Enter( this, anim );
	}
	#endregion
	#region animation events
	// Called by name from the clips' AnimationEvents. The attack events carry the clip of the
	// current state.
	private void PlaySFX( int index )
	{
		if( m_playSFXEvent != null )
		{
			// The name is empty during the normal state. A clip event that fires after a switch
			// carries the new state's clip.
			m_playSFXEvent( _m_currentState.anim, index );
		}
	}

	private void PlayWeaponAttack()
	{
		if( m_playWeaponAttackEvent != null )
		{
			m_playWeaponAttackEvent( _m_currentState.anim );
		}
	}

	private void PlayWeaponAttackEachFrame( int enable )
	{
		if( m_playWeaponAttackEachFrameEvent != null )
		{
			// The int becomes a bool by enable > 0: 1 means on, while 0 or a negative value means
			// off.
			m_playWeaponAttackEachFrameEvent( enable > 0, _m_currentState.anim );
		}
	}

	private void EnableCombo( int enable )
	{
		if( m_onEnableComboEvent != null )
		{
			m_onEnableComboEvent( enable > 0 );
		}
	}

	private void PlayWeaponTrail( int enable )
	{
		if( m_playWeaponTrailEvent != null )
		{
			m_playWeaponTrailEvent( enable > 0 );
		}
	}

	private void WeaponTrailStartOffset( float offset )
	{
		if( m_weaponTrailStartOffsetEvent != null )
		{
			m_weaponTrailStartOffsetEvent( offset );
		}
	}

	private void WeaponTrailEndOffset( float offset )
	{
		if( m_weaponTrailEndOffsetEvent != null )
		{
			m_weaponTrailEndOffsetEvent( offset );
		}
	}

	private void ShakeCamera( float sec )
	{
		if( m_shakeCameraEvent != null )
		{
			m_shakeCameraEvent( sec );
		}
	}

	private void LerpAmbLightBegin()
	{
		if( m_lerpAmbLightBeginEvent != null )
		{
			m_lerpAmbLightBeginEvent();
		}
	}

	private void LerpAmbLightEnd()
	{
		if( m_lerpAmbLightEndEvent != null )
		{
			m_lerpAmbLightEndEvent();
		}
	}

	private void CharLying()
	{
		if( m_charLyingEvent != null )
		{
			m_charLyingEvent();
		}
	}

	private void OnHitable( int enable )
	{
		if( m_onHitableEvent != null )
		{
			// Passed on unchanged, so a value of 2 stays 2.
			m_onHitableEvent( enable );
		}
	}

	private void OnDamable( int enable )
	{
		if( m_onDamableEvent != null )
		{
			m_onDamableEvent( enable );
		}
	}

	private void PlayAudio( string name )
	{
		// Goes straight to XAudio; no C# event is raised for it.
		_m_audio.PlayWithName( name );
	}
	#endregion
}
