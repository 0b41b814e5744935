// Stand-in for the Unity engine, written for this project: AudioSource (plays nothing; keeps the playing state for the clip's length, timed by Time.time).
namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        private AudioClip _clip;
        private float _volume = 1f;
        private bool _loop;
        private bool _playOnAwake = true;
        private bool _playing;
        // Position in the clip at the moment of the last change, and the Time.time of that moment.
        private float _position;
        private float _since;

        // A new clip stops what is playing, as in Unity.
        public AudioClip clip
        {
            get { return _clip; }
            set
            {
                if (value == _clip)
                    return;
                _playing = false;
                _position = 0f;
                _clip = value;
            }
        }

        public float volume
        {
            get { return _volume; }
            set { _volume = value < 0f ? 0f : (value > 1f ? 1f : value); }
        }

        public bool loop
        {
            get { return _loop; }
            set
            {
                _loop = value;
            }
        }

        public bool playOnAwake
        {
            get { return _playOnAwake; }
            set { _playOnAwake = value; }
        }

        // True from Play() until the clip's length has passed, or until Stop/Pause; always while looping.
        public bool isPlaying
        {
            get
            {
                if (_playing && !_loop && Position >= ClipLength)
                {
                    _playing = false;
                    _position = 0f;
                }
                return _playing;
            }
        }

        // Starts the clip from the beginning, or resumes it after Pause().
        public void Play()
        {
            if (_clip == null)
                return;
            if (_playing)
                _position = 0f;
            _playing = true;
            _since = Time.time;
        }

        public void Stop()
        {
            _playing = false;
            _position = 0f;
        }

        // Keeps the position; Play() goes on from it.
        public void Pause()
        {
            if (!isPlaying)
                return;
            _position = Position;
            _playing = false;
        }

        private float ClipLength
        {
            get { return _clip == null ? 0f : _clip.length; }
        }

        private float Position
        {
            get { return _playing ? _position + (Time.time - _since) : _position; }
        }
    }
}
