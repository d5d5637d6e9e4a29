/*
 * Plays a list of clips in one of two modes, plus an optional looping ambient clip. Awake adds one
 * AudioSource for the list and, when m_ambinentClip is set, a second looping one for ambience. In
 * continuous mode Play only raises a flag, and Update walks the list in order, waiting m_delayTime
 * seconds between clips. Otherwise PlayWithIndex and PlayWithName fire one-shot clips. Every frame
 * Update also sets each source's volume to a shared static factor times this instance's own
 * factor.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("ProjectX/SystemModule/XAudio")]
public class XAudio : MonoBehaviour {
    //-------------------------------------------------------------------------
    public void AddAudioClip( AudioClip clip ) {
        // Clips are keyed by name, so a second clip with the same name is ignored even if it is a
        // different asset.
        if ( GetAudioClip( clip.name ) == null ) {
            m_audioClips.Add( clip );
        }
    }

    //-------------------------------------------------------------------------
    public void RemoveAudioClip( string name ) {
        AudioClip clip = GetAudioClip( name );
        if ( clip != null ) {
            // Removes the first clip with that name; because AddAudioClip keeps names unique, that
            // is the only one.
            m_audioClips.Remove( clip );
        }
    }

    //-------------------------------------------------------------------------
    public void Play() {
        // Playback starts in the next Update, and only when m_continuousPlay is set; in one-shot
        // mode this flag has no effect.
        _m_play = true;
    }

    public void PlayAmbinent() {
        if ( m_ambinentClip != null ) {
            _m_ambinentAudioSource.clip = m_ambinentClip;
            _m_ambinentAudioSource.Play();
        }
    }

    //-------------------------------------------------------------------------
    public void PlayWithIndex( int index ) {
        if ( m_continuousPlay ) {
            return; //this function is only valiable when disable m_continuousPlay
        }

        if ( index >= 0 && index < m_audioClips.Count ) {
            // Out-of-range indices, including negative ones, are ignored without notice.
            _Play( m_audioClips[index] );
        }

    }

    //-------------------------------------------------------------------------
    public void PlayWithName( string name ) {
        if ( m_continuousPlay ) {
            return; //this function is only valiable when disable m_continuousPlay
        }

        foreach ( AudioClip clip in m_audioClips ) {
            if ( name == clip.name ) {
                _Play( clip );
                break;
            }
        }
    }

    //-------------------------------------------------------------------------
    public void Stop() {
        // Clearing the flag keeps Update from starting the next playlist clip after the stop.
        _m_audioSource.Stop();
        _m_play = false;
    }

    public void StopAmbinent() {
        if ( m_ambinentClip != null ) {
            _m_ambinentAudioSource.Stop();

        }
    }

    //-------------------------------------------------------------------------
    public void Pause() {
        _m_audioSource.Pause();
    }

    public void PauseAmbinent() {
        if ( m_ambinentClip != null ) {
            _m_ambinentAudioSource.Pause();
        }

    }


    //-------------------------------------------------------------------------
    protected void Awake() {
        _m_audioSource = gameObject.AddComponent<AudioSource>();
        _m_audioSource.playOnAwake = false;

        if ( m_ambinentClip != null ) {
            // This source is created only when an ambient clip exists at Awake. The ambient
            // methods test m_ambinentClip before touching it.
            _m_ambinentAudioSource = gameObject.AddComponent<AudioSource>();
            _m_ambinentAudioSource.loop = true;
        }

    }

    //-------------------------------------------------------------------------
    protected void Update() {

        if ( m_ambinentClip != null ) {
            // Example: a global factor of 0.5 and an instance factor of 0.8 give 0.4. The static
            // factors are shared by every XAudio, so changing one rescales all instances on their
            // next Update.
            _m_ambinentAudioSource.volume = m_g_ambientSourceVolume * m_ambientSourceVolume;
        }

        if ( m_continuousPlay ) {
            _m_audioSource.volume = m_g_backgroundSourceVolume * m_backgroundSourceVolume;
        } else {
            _m_audioSource.volume = m_g_sfxSourceVolume * m_sfxSourceVolume;
        }

        if ( m_continuousPlay && _m_play ) {
            if ( !_m_audioSource.isPlaying ) {
                // The delay only runs down while the source is silent, so m_delayTime is the gap
                // after a clip ends, not between starts. _m_curDelay starts at 0, so the first
                // clip plays on the first idle frame.
                _m_curDelay -= Time.deltaTime;

                if ( _m_curDelay <= 0f && m_audioClips.Count > 0 ) {
                    // A clip removed from the list can leave the index past its end.
                    _m_curPlay %= m_audioClips.Count;
                    _Play( m_audioClips[_m_curPlay] );
                    _m_curDelay = m_delayTime;

                    // Example with three clips: index 2 plays, becomes 3 and wraps to 0.
                    ++_m_curPlay;
                    if ( _m_curPlay >= m_audioClips.Count ) {
                        _m_curPlay = 0;
                    }
                }
            }
        } else {
            if ( _m_audioSource.clip != null ) {
                // Outside an active playlist the list source keeps no assigned clip. One-shot
                // sounds do not use the clip field, so they are unaffected.
                _m_audioSource.clip = null;
            }

        }
    }

    private void _Play( AudioClip clip ) {
        if ( clip == null ) {
            return;
        }

        if ( m_continuousPlay ) {

            _m_audioSource.clip = clip;
            _m_audioSource.Play();
        } else {
            // PlayOneShot lets several clips overlap on the one source.
            _m_audioSource.PlayOneShot( clip );
        }

    }

    private AudioClip GetAudioClip( string name ) {
        foreach ( AudioClip clip in m_audioClips ) {
            if ( clip.name == name ) {
                return clip;
            }
        }
        return null;
    }
    //-------------------------------------------------------------------------
    // public members
    //-------------------------------------------------------------------------
    public static float m_g_ambientSourceVolume = 1f;
    public static float m_g_backgroundSourceVolume = 1f;
    public static float m_g_sfxSourceVolume = 1f;

    public float m_ambientSourceVolume = 1f;
    public float m_backgroundSourceVolume = 1f;
    public float m_sfxSourceVolume = 1f;
    public float m_delayTime = 5f;
    public bool m_continuousPlay = false;

    public List<AudioClip> m_audioClips = new List<AudioClip>();
    public AudioClip m_ambinentClip;

    //-------------------------------------------------------------------------
    // private members
    //-------------------------------------------------------------------------
    private bool _m_play = false;
    private float _m_curDelay = 0;
    private int _m_curPlay = 0;
    private AudioSource _m_audioSource;
    private AudioSource _m_ambinentAudioSource;
}
