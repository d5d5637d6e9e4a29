// Stand-in for UnityEngine's AudioSource and AudioClip (the engine is not available here): sources keep their clip, volume and playing state; nothing sounds.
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

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }

        // Audio runs on unscaled time; a clip that is not looping stops at its length.
        void Update()
        {
            if (!_playing || loop) return;
            _time += Time.unscaledDeltaTime;
            if (clip == null || _time >= clip.length) Stop();
        }
    }
}
