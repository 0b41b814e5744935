// Stand-in for the Unity engine, written for this project: AudioClip (a name and a length read from a .wav or .ogg file; no samples are kept).
using System;
using System.Collections.Generic;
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
        // NVorbis refuses files that also hold other streams (a movie's Theora video), so it is handed
        // only the pages of the Vorbis streams.
        internal static double OggVorbisLength(string fullPath)
        {
            try
            {
                MemoryStream vorbisPages = VorbisPagesOf(fullPath);
                if (vorbisPages == null)
                    return -1;
                using (VorbisReader reader = new VorbisReader(vorbisPages, true))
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

        // The Ogg pages whose logical stream starts with a Vorbis identification header; null if there are none.
        private static MemoryStream VorbisPagesOf(string fullPath)
        {
            MemoryStream result = new MemoryStream();
            HashSet<uint> vorbisStreams = new HashSet<uint>();
            using (FileStream file = File.OpenRead(fullPath))
            {
                byte[] header = new byte[27];
                while (ReadFully(file, header, 27))
                {
                    if (header[0] != 'O' || header[1] != 'g' || header[2] != 'g' || header[3] != 'S')
                        break;
                    uint serial = BitConverter.ToUInt32(header, 14);
                    int segments = header[26];
                    byte[] lacing = new byte[segments];
                    if (!ReadFully(file, lacing, segments))
                        break;
                    int bodySize = 0;
                    foreach (byte l in lacing)
                        bodySize += l;
                    byte[] body = new byte[bodySize];
                    if (!ReadFully(file, body, bodySize))
                        break;
                    bool beginsStream = (header[5] & 2) != 0;
                    if (beginsStream && bodySize >= 7 && body[0] == 1 && Encoding.ASCII.GetString(body, 1, 6) == "vorbis")
                        vorbisStreams.Add(serial);
                    if (vorbisStreams.Contains(serial))
                    {
                        result.Write(header, 0, 27);
                        result.Write(lacing, 0, segments);
                        result.Write(body, 0, bodySize);
                    }
                }
            }
            if (vorbisStreams.Count == 0)
                return null;
            result.Position = 0;
            return result;
        }

        private static bool ReadFully(Stream stream, byte[] buffer, int count)
        {
            int done = 0;
            while (done < count)
            {
                int n = stream.Read(buffer, done, count - done);
                if (n <= 0)
                    return false;
                done += n;
            }
            return true;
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
                        dataSize = size;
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
