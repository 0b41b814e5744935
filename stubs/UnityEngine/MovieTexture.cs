// Stand-in for the Unity engine, written for this project: MovieTexture (from WWW.movie; shows nothing, plays for the length of the file's Vorbis stream).
using System.IO;

namespace UnityEngine
{
    public sealed class MovieTexture : Texture
    {
        private readonly float _length;
        private readonly AudioClip _audioClip;
        private bool _playing;
        private float _since;

        // Length: the file's Vorbis audio stream, read with NVorbis; 0 when it has none or can't be read.
        internal MovieTexture(string fullPath)
        {
            double seconds = AudioClip.OggVorbisLength(fullPath);
            _length = seconds > 0 ? (float)seconds : 0f;
            name = Path.GetFileNameWithoutExtension(fullPath);
            _audioClip = new AudioClip(name, _length);
        }

        // The file is read when the movie is made.
        public bool isReadyToPlay
        {
            // Always true in this stub. In Unity it turns true only once enough of the movie has
            // loaded to play.
            get { return true; }
        }

        // The movie's sound track, as long as the movie.
        public AudioClip audioClip
        {
            get { return _audioClip; }
        }

        // True from Play() until the movie's length has passed, or until Stop().
        public bool isPlaying
        {
            get
            {
                if (_playing && Time.time - _since >= _length)
                    _playing = false;
                return _playing;
            }
        }

        public void Play()
        {
            if (isPlaying)
                return;
            _playing = true;
            _since = Time.time;
        }

        public void Stop()
        {
            _playing = false;
        }
    }
}
