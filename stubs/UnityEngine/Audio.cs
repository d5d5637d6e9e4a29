// Stand-in for UnityEngine's AudioSource and AudioClip (the engine is not available here): sources keep their clip, volume, playing state and one-shots; nothing sounds.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool playOnAwake = true;
        bool _playing, _paused;
        float _time;

        public bool isPlaying { get { return _playing; } }

        // Play after Pause resumes where the clip was paused.
        public void Play()
        {
            if (!_paused) _time = 0f;
            _paused = false;
            _playing = clip != null;
        }

        public void Stop()
        {
            _playing = _paused = false;
            _time = 0f;
        }

        public void Pause()
        {
            _paused = _playing;
            _playing = false;
        }

        // One-shots overlap the clip; each sounds for its length.
        internal readonly List<KeyValuePair<AudioClip, float>> m_shots = new List<KeyValuePair<AudioClip, float>>();
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { if (clip != null) m_shots.Add(new KeyValuePair<AudioClip, float>(clip, clip.length)); }

        // Audio runs on unscaled time; a clip that is not looping stops at its length.
        void Update()
        {
            for (int i = m_shots.Count - 1; i >= 0; i--)
                if (m_shots[i].Value <= Time.unscaledDeltaTime) m_shots.RemoveAt(i);
                else m_shots[i] = new KeyValuePair<AudioClip, float>(m_shots[i].Key, m_shots[i].Value - Time.unscaledDeltaTime);
            if (!_playing || loop) return;
            _time += Time.unscaledDeltaTime;
            if (clip == null || _time >= clip.length) Stop();
        }
    }
}
