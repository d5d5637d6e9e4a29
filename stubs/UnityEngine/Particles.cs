// Stand-in for UnityEngine's ParticleSystem (the engine is not available here): keeps its playing state over its duration and particle lifetime; no particles are simulated.
namespace UnityEngine
{
    [RequireComponent(typeof(ParticleSystemRenderer))]
    public class ParticleSystem : Component
    {
        public float duration = 5f;
        public float startLifetime = 5f;
        public bool loop = true;
        bool _playing;
        float _time;

        public bool isPlaying { get { return _playing; } }

        public void Play()
        {
            if (!_playing) _time = 0f;
            _playing = true;
        }

        public void Stop() { _playing = false; }

        public void Clear() { }

        // A system that does not loop plays until its last particles, emitted at the end of its duration, die.
        void Update()
        {
            if (!_playing || loop) return;
            _time += Time.deltaTime;
            if (_time >= duration + startLifetime) _playing = false;
        }
    }

    public class ParticleSystemRenderer : Renderer { }
}
