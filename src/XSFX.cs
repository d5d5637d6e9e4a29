/*
 * Plays a three-phase effect (birth, stand and death), each an Animation prefab with particle
 * systems that Awake clones as a hidden child. Play starts birth, and Update waits until both its
 * animation and particles finish before starting stand. PlayDeath swaps stand for death, and
 * Update finishes once death is done. Finishing death or calling StopAll clears particles, returns
 * to NonState and calls the registered death handlers once. Each phase plays its audio by index 0,
 * 1 or 2 unless muted.
 */
using UnityEngine;

[AddComponentMenu("ProjectX/SystemModule/XSFX")]
public class XSFX : XAttachedItem
{
    public delegate void OnDeathHandler(XSFX sfx);

    public Animation m_birthSFX;
    private OnDeathHandler _m_onDeathHandelr = null;

    /// <summary>
    /// Handlers are combined, not replaced; all of them run at the next finish and are then
    /// dropped, so each registration lasts one cycle.
    /// </summary>
    public void SetTempOnDeathHandler(OnDeathHandler dele) { _m_onDeathHandelr += dele; }

    private Animation _m_birthSFX;
    private ParticleSystem[] _m_birthPss;
    public Animation m_standSFX;
    private Animation _m_standSFX;
    private ParticleSystem[] _m_standPss;
    public Animation m_deathSFX;
    private Animation _m_deathSFX;
    private ParticleSystem[] _m_deathPss;
    private XAudio _m_audio;
	
    private SFXState _m_state = SFXState.NonState;
	public SFXState state{ get{ return _m_state; } }

    private bool _m_mute = false;
    public bool mute { get { return _m_mute; } set { _m_mute = value; } }

    /// <summary>
    /// Shared by all three phases; Play sets it, and it is applied when stand and death start
    /// later.
    /// </summary>
    private float _m_speed = 1.0f;
    private Color _m_color = Color.white;
    /// <summary>
    /// Only the first particle system found under each phase is tinted, through its renderer's
    /// material; the colour is then stored for the getter.
    /// </summary>
    public Color color { get { return _m_color; } set { 
            if (_m_birthSFX != null)
            {
                ParticleSystem ps = _m_birthSFX.GetComponentInChildren<ParticleSystem>();
                if (ps != null)
                {
                    ps.renderer.material.SetColor("_TintColor", value);
                }
            }
            if (_m_standSFX != null)
            {
                ParticleSystem ps = _m_standSFX.GetComponentInChildren<ParticleSystem>();
                if (ps != null)
                {
                    ps.renderer.material.SetColor("_TintColor", value);
                }
            }
            if (_m_deathSFX != null)
            {
                ParticleSystem ps = _m_deathSFX.GetComponentInChildren<ParticleSystem>();
                if (ps != null)
                {
                    ps.renderer.material.SetColor("_TintColor", value);
                }
            }

            _m_color = value; } }
	
    public bool isPlaying
    {
        get
        {
        	
            // A phase counts as playing only while its animation and at least one of its particle
            // systems are both playing, so a phase with no particle systems never counts.
            if (_m_birthSFX != null && _m_birthSFX.isPlaying && IsPlayParticleSystem(_m_birthPss))
            {
                return true;
            }
            if (_m_standSFX != null && _m_standSFX.isPlaying && IsPlayParticleSystem(_m_standPss))
            {
                return true;
            }
            if (_m_deathSFX != null && _m_deathSFX.isPlaying && IsPlayParticleSystem(_m_deathPss))
            {
                return true;
            }

            return false;
        }
    }
	
    public void Play(float speed)
    {
        _m_speed = speed;

        // Awake creates the clone whenever the prefab is set, so _m_birthSFX is valid here.
        // Without a birth prefab only the state changes, and Update moves straight to stand.
        if (m_birthSFX != null)
        {
            _m_birthSFX.gameObject.SetActiveRecursively(true);
            // Speed is set on the clip's animation state on every play, so a later Play call can
            // change it.
            _m_birthSFX[_m_birthSFX.clip.name].speed = _m_speed;
            _m_birthSFX.Play();
            PlayParticleSystem(_m_birthPss);
            if (_m_audio != null && !_m_mute)
            {
                _m_audio.PlayWithIndex(0);
            }
        }

        _m_state = SFXState.BirthState;
    }

    public void PlayDeath()
    {
        if (_m_standSFX != null)
        {
            // Stand is stopped and hidden first so its particles do not overlap the death phase.
            _m_standSFX.Stop();
            StopParticleSystem(_m_standPss);
            _m_standSFX.gameObject.SetActiveRecursively(false);
        }

        _m_state = SFXState.DeathState;
        if (_m_deathSFX != null)
        {
            _m_deathSFX.gameObject.SetActiveRecursively(true);
            _m_deathSFX[_m_deathSFX.clip.name].speed = _m_speed;
            _m_deathSFX.Play();
            PlayParticleSystem(_m_deathPss);
            if (_m_audio != null && !_m_mute)
            {
                _m_audio.PlayWithIndex(2);
            }
        }
    }

    public void StopAll()
    {
        // NonState is set first so Update does no further phase work after this call.
        _m_state = SFXState.NonState;
        if (_m_birthSFX != null)
        {
            _m_birthSFX.Stop();
            StopParticleSystem(_m_birthPss);
            _m_birthSFX.gameObject.SetActiveRecursively(false);
        }
        if (_m_standSFX != null)
        {
            _m_standSFX.Stop();
            StopParticleSystem(_m_standPss);
            _m_standSFX.gameObject.SetActiveRecursively(false);
        }
        if (_m_deathSFX != null)
        {
            _m_deathSFX.Stop();
            StopParticleSystem(_m_deathPss);
            _m_deathSFX.gameObject.SetActiveRecursively(false);
        }
        ResetParticles();

        // The handler runs even on an early stop, so owners are told of the end either way.
        if (_m_onDeathHandelr != null)
        {
            _m_onDeathHandelr(this);
        }

        _m_onDeathHandelr = null;
    }

    public override void Detach()
    {
        // Hands the whole object to the sfx manager rather than detaching it in place.
        XMain.instance.sfxManager.Delete(this);
    }

    protected void Awake()
    {
        if (m_birthSFX != null)
        {
            // Clones are kept apart from the prefab fields, and the particle arrays are gathered
            // once here and reused by every play, stop and reset.
            _m_birthSFX = Instantiate(m_birthSFX) as Animation;
            _m_birthPss = _m_birthSFX.GetComponentsInChildren<ParticleSystem>();
            _m_birthSFX.transform.parent = transform;
            // Each clone stays hidden until its phase starts.
            _m_birthSFX.gameObject.SetActiveRecursively(false);
        }
        if (m_standSFX != null)
        {
            _m_standSFX = Instantiate(m_standSFX) as Animation;
            _m_standPss = _m_standSFX.GetComponentsInChildren<ParticleSystem>();
            _m_standSFX.transform.parent = transform;
            _m_standSFX.gameObject.SetActiveRecursively(false);
        }
        if (m_deathSFX != null)
        {
            _m_deathSFX = Instantiate(m_deathSFX) as Animation;
            _m_deathPss = _m_deathSFX.GetComponentsInChildren<ParticleSystem>();
            _m_deathSFX.transform.parent = transform;
            _m_deathSFX.gameObject.SetActiveRecursively(false);
        }

        _m_audio = GetComponent<XAudio>();
    }

    protected void Update()
    {
        if (_m_state == SFXState.BirthState)
        {
            if (_m_birthSFX != null)
            {
                // Waits for both the animation and every particle system to stop, so trailing
                // particles are not cut off.
                if (!_m_birthSFX.isPlaying && !IsPlayParticleSystem(_m_birthPss))
                {
                    _m_birthSFX.gameObject.SetActiveRecursively(false);
                    if (m_standSFX != null)
                    {
                        _m_standSFX.gameObject.SetActiveRecursively(true);
                        _m_standSFX[_m_standSFX.clip.name].speed = _m_speed;
                        _m_standSFX.Play();
                        PlayParticleSystem(_m_standPss);
                        if (_m_audio != null && !_m_mute)
                        {
                            _m_audio.PlayWithIndex(1);
                        }
                    }
                    _m_state = SFXState.StandState;
                }
            }
            else
            {
                if (m_standSFX != null)
                {
                    _m_standSFX.gameObject.SetActiveRecursively(true);
                    _m_standSFX[_m_standSFX.clip.name].speed = _m_speed;
                    _m_standSFX.Play();
                    PlayParticleSystem(_m_standPss);
                    if (_m_audio != null && !_m_mute)
                    {
                        _m_audio.PlayWithIndex(1);
                    }
                }
                _m_state = SFXState.StandState;
            }
        }
        else if (_m_state == SFXState.StandState)
        {
            // An effect with no stand prefab and no death clone ends as soon as birth is over,
            // instead of waiting for PlayDeath.
            if (m_standSFX == null && _m_deathSFX == null)
            {
                StopAll();
            }
        }
        else if (_m_state == SFXState.DeathState)
        {
            if (_m_deathSFX != null)
            {
                // The same two-part wait as for birth.
                if (!_m_deathSFX.isPlaying && !IsPlayParticleSystem(_m_deathPss))
                {
                    _m_deathSFX.gameObject.SetActiveRecursively(false);
                    _m_state = SFXState.NonState;
                    ResetParticles();

                    if (_m_onDeathHandelr != null)
                    {
                        _m_onDeathHandelr(this);
                    }

                    // Cleared after the call so the handler fires only once per cycle.
                    _m_onDeathHandelr = null;
                }
            }
            else
            {
                // With no death clone, the effect finishes on the next Update.
                _m_state = SFXState.NonState;
                ResetParticles();

                if (_m_onDeathHandelr != null)
                {
                    _m_onDeathHandelr(this);
                }

                _m_onDeathHandelr = null;
            }
        }
    }

    protected void OnEnable()
    {
        // Each enable unmutes, so a reused effect does not keep an old mute setting.
        mute = false;
    }

    protected void OnDestroy()
    {
        // Destroys the three clones made in Awake.
        if (_m_birthSFX != null)
        {
            Destroy(_m_birthSFX.gameObject);
        }
        if (_m_standSFX != null)
        {
            Destroy(_m_standSFX.gameObject);
        }
        if (_m_deathSFX != null)
        {
            Destroy(_m_deathSFX.gameObject);
        }
    }

    private bool IsPlayParticleSystem(ParticleSystem[] pss)
    {
        // An empty array returns false.
        foreach (ParticleSystem ps in pss)
        {
            if (ps.isPlaying)
            {
                return true;
            }
        }

        return false;
    }

    private void PlayParticleSystem(ParticleSystem[] pss)
    {
        foreach (ParticleSystem ps in pss)
        {
            ps.Play();
        }
    }

    private void StopParticleSystem(ParticleSystem[] pss)
    {
        foreach (ParticleSystem ps in pss)
        {
            ps.Stop();
        }
    }

    /// <summary>
    /// Clear removes particles already emitted, so a reused effect starts without leftovers.
    /// </summary>
    private void ResetParticles()
    {
        if (_m_birthPss != null)
        {
            foreach (ParticleSystem ps in _m_birthPss)
            {
                ps.Clear();
            }
        }

        if (_m_standPss != null)
        {
            foreach (ParticleSystem ps in _m_standPss)
            {
                ps.Clear();
            }
        }

        if (_m_deathPss != null)
        {
            foreach (ParticleSystem ps in _m_deathPss)
            {
                ps.Clear();
            }
        }
    }
}
