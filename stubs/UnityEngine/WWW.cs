// Stand-in for the Unity engine, written for this project: WWW for "file://" URLs, read from disk at once (the stand-in has no network).
using System;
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
            if (url == null || !url.StartsWith(scheme, StringComparison.OrdinalIgnoreCase))
            {
                _error = "Unsupported URL (only file:// in the stand-in): " + url;
                return;
            }
            string path = FilePath(url.Substring(scheme.Length));
            if (!File.Exists(path))
                path = FilePath(Uri.UnescapeDataString(url.Substring(scheme.Length)));
            if (!File.Exists(path))
            {
                _error = "Couldn't open file " + path;
                return;
            }
            _path = path;
        }

        // "file:///C:/x" names C:/x on Windows.
        private static string FilePath(string rest)
        {
            if (rest.Length > 2 && rest[0] == '/' && rest[2] == ':')
                return rest.Substring(1);
            return rest;
        }

        // The file is read in the constructor.
        public bool isDone
        {
            get { return true; }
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
