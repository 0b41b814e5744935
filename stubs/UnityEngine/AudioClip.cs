// Stand-in for the Unity engine, written for this project: AudioClip (a name and a length read from a .wav or .ogg file; no samples are kept).
using System;
using System.IO;
using System.Text;
using NVorbis;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private readonly float _length;

        internal AudioClip(string clipName, float lengthSeconds)
        {
            name = clipName;
            _length = lengthSeconds;
        }

        // Seconds.
        public float length
        {
            get { return _length; }
        }

        // Read by Resources.Load: a .wav (RIFF header) or .ogg (Vorbis) file, named after the file; null when it can't be read.
        internal static AudioClip LoadFromFile(string fullPath)
        {
            try
            {
                if (!File.Exists(fullPath))
                    return null;
                string clipName = Path.GetFileNameWithoutExtension(fullPath);
                string ext = Path.GetExtension(fullPath).ToLowerInvariant();
                double seconds;
                if (ext == ".wav")
                    seconds = WavLength(fullPath);
                else if (ext == ".ogg")
                    seconds = OggVorbisLength(fullPath);
                else
                    return null;
                if (seconds < 0)
                    return null;
                return new AudioClip(clipName, (float)seconds);
            }
            catch (Exception)
            {
                return null;
            }
        }

        // Length of the first Vorbis stream of an Ogg file, or -1 when it has none or can't be read.
        internal static double OggVorbisLength(string fullPath)
        {
            try
            {
                using (VorbisReader reader = new VorbisReader(fullPath))
                {
                    if (reader.Channels <= 0 || reader.SampleRate <= 0)
                        return -1;
                    return reader.TotalTime.TotalSeconds;
                }
            }
            catch (Exception)
            {
                return -1;
            }
        }

        // Data length / (rate x block size) from the RIFF chunks "fmt " and "data"; -1 when they are missing.
        private static double WavLength(string fullPath)
        {
            using (FileStream file = File.OpenRead(fullPath))
            using (BinaryReader reader = new BinaryReader(file))
            {
                if (file.Length < 12)
                    return -1;
                if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "RIFF")
                    return -1;
                reader.ReadUInt32();
                if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "WAVE")
                    return -1;
                int channels = 0, rate = 0, blockAlign = 0;
                long dataSize = -1;
                while (file.Position + 8 <= file.Length)
                {
                    string id = Encoding.ASCII.GetString(reader.ReadBytes(4));
                    long size = reader.ReadUInt32();
                    long next = file.Position + size + (size & 1);
                    if (id == "fmt ")
                    {
                        reader.ReadUInt16();                // format tag
                        channels = reader.ReadUInt16();
                        rate = (int)reader.ReadUInt32();
                        reader.ReadUInt32();                // bytes per second
                        blockAlign = reader.ReadUInt16();
                        int bits = reader.ReadUInt16();
                        if (blockAlign == 0)
                            blockAlign = channels * ((bits + 7) / 8);
                    }
                    else if (id == "data")
                    {
                        // A streamed writer may leave the size open; the rest of the file is then the data.
                        dataSize = (size == 0 || size == 0xFFFFFFFF || file.Position + size > file.Length)
                            ? file.Length - file.Position : size;
                        if (channels > 0)
                            break;
                    }
                    file.Position = next;
                }
                if (channels <= 0 || rate <= 0 || blockAlign <= 0 || dataSize < 0)
                    return -1;
                return (double)(dataSize / blockAlign) / rate;
            }
        }
    }
}
