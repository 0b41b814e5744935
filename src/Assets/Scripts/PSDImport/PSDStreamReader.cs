using System;
using System.IO;
using System.Text;

/// <summary>
/// Reads the big-endian values of a Photoshop (.psd) file from a seekable stream.
/// </summary>
public class PSDStreamReader
{
	protected BinaryReader reader;

	public PSDStreamReader(Stream stream)
	{
		reader = new BinaryReader(stream);
	}

	/// <summary>
	/// Position in the stream
	/// </summary>
	public long Position
	{
		get { return reader.BaseStream.Position; }
		set { reader.BaseStream.Position = value; }
	}

	/// <summary>
	/// Skips count bytes
	/// </summary>
	public void Advance(int count)
	{
		reader.BaseStream.Seek(count, SeekOrigin.Current);
	}

	public byte ReadByte()
	{
		return reader.ReadByte();
	}

	public bool ReadBoolean()
	{
		return reader.ReadBoolean();
	}

	public byte[] ReadBytes(int count)
	{
		return reader.ReadBytes(count);
	}

	public short ReadInt16()
	{
		return (short)((ReadByte() << 8) | ReadByte());
	}

	public int ReadInt32()
	{
		return (int)ReadUInt32();
	}

	public uint ReadUInt32()
	{
		byte[] b = ReadExactly(4);
		return ((uint)b[0] << 24) | ((uint)b[1] << 16) | ((uint)b[2] << 8) | b[3];
	}

	/// <summary>
	/// Reads count one-byte (ASCII) characters, as the signatures and keys of the file
	/// </summary>
	public string ReadString(int count)
	{
		return Encoding.ASCII.GetString(ReadExactly(count));
	}

	/// <summary>
	/// Reads a length byte and that many characters; the whole is padded to an even number of bytes.
	/// </summary>
	public string ReadPascalString()
	{
		int length = ReadByte();
		string result = Encoding.Latin1.GetString(ReadExactly(length));
		if (length % 2 == 0)
		{
			ReadByte(); // padding: length byte + characters make an odd count
		}
		return result;
	}

	/// <summary>
	/// Reads a 4-byte count of characters and that many UTF-16 big-endian characters
	/// </summary>
	public string ReadUnicodeString()
	{
		int length = ReadInt32();
		string result = Encoding.BigEndianUnicode.GetString(ReadExactly(2 * length));
		return result.TrimEnd('\0');
	}

	protected byte[] ReadExactly(int count)
	{
		byte[] b = reader.ReadBytes(count);
		if (b.Length != count)
		{
			throw new EndOfStreamException("Unexpected end of the PSD stream");
		}
		return b;
	}
}
