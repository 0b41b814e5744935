// Stand-in for the Unity engine, written for this project: WWW for "file://" URLs, read from disk at once (the stand-in has no network).
using System.IO;

namespace UnityEngine
{
    public sealed class WWW
    {
        private readonly string _path;
        private readonly string _error;
        private MovieTexture _movie;

        public WWW(string url)
        {
            const string scheme = "file://";
            string path = url.Substring(scheme.Length);
            if (!File.Exists(path))
            {
                _error = "Couldn't open file " + path;
                return;
            }
            _path = path;
        }

        // Null, or the message when the file could not be opened.
        public string error
        {
            get { return _error; }
        }

        public MovieTexture movie
        {
            get
            {
                if (_error != null)
                    return null;
                if (_movie == null)
                    _movie = new MovieTexture(_path);
                return _movie;
            }
        }
    }
}
