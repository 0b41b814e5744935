// Stand-in for the Unity engine, written for this project: ParticleSystem (play state only; no particles are simulated).
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        // Unity's default duration of a system; one that doesn't loop stops playing after it.
        private const float Duration = 5f;

        private bool _playing;
        private float _startTime;
        private bool _loop = true;
        private bool _playOnAwake = true;

        public bool loop
        {
            get { return _loop; }
            set { _loop = value; }
        }

        public bool playOnAwake
        {
            get { return _playOnAwake; }
            set { _playOnAwake = value; }
        }

        // From Play until Stop; without loop, until the duration has passed.
        public bool isPlaying
        {
            get
            {
                if (_playing && !_loop && Time.time - _startTime >= Duration)
                    _playing = false;
                return _playing;
            }
        }

        public void Play()
        {
            if (!isPlaying)
            {
                _playing = true;
                _startTime = Time.time;
            }
        }

        public void Stop()
        {
            _playing = false;
        }

        // No particles exist to remove.
        public void Clear()
        {
        }

        public void Clear(bool withChildren)
        {
        }
    }
}
