/*
 * Reads little-endian values from a byte array. Each read takes its bytes through Next, which
 * checks them against Length and then moves Position forward, so reading past the message throws
 * EndOfStreamException instead of touching bytes beyond Length. Strings come as a ushort holding
 * the byte count plus one, then the UTF-8 bytes.
 */
using System;
using System.Buffers.Binary;
using System.IO;
using System.Text;

// Reads what ByteWriter wrote, from a byte buffer and a position.
internal class ByteReader
{
	internal byte[] Buffer;
	internal int Position;
	internal int Length;
	internal long jpn;	// receive time (ms) of the message being read

	internal ByteReader(byte[] buffer, int length = -1)
	{
		this.Buffer = buffer;
		// A negative length means the whole buffer; a smaller length stops reads before the end of
		// the buffer.
		this.Length = length < 0 ? buffer.Length : length;
	}

	private ReadOnlySpan<byte> Next(int n)
	{
		if (this.Position + n > this.Length)
			throw new EndOfStreamException("ByteReader: read past the end of the message");
		this.Position += n;
		return this.Buffer.AsSpan(this.Position - n, n);
	}

	internal int fqc() { return this.Position; }
	/// <summary>
	/// Sets the position without any check; only the next read checks it against Length.
	/// </summary>
	internal void fqd(int a) { this.Position = a; }
	internal long fqf() { return BinaryPrimitives.ReadInt64LittleEndian(this.Next(8)); }
	internal int fqg() { return BinaryPrimitives.ReadInt32LittleEndian(this.Next(4)); }
	internal short fqi() { return BinaryPrimitives.ReadInt16LittleEndian(this.Next(2)); }
	internal ushort fqj() { return BinaryPrimitives.ReadUInt16LittleEndian(this.Next(2)); }
	internal byte ReadByte() { return this.Next(1)[0]; }
	internal sbyte fql() { return (sbyte)this.Next(1)[0]; }
	internal bool ReadBool() { return this.Next(1)[0] != 0; }

	internal string ReadString()
	{
		int n = this.fqj();
		// A count of 0 gives null and 1 gives an empty string; for example, 6 reads 5 bytes.
		return n == 0 ? null : Encoding.UTF8.GetString(this.Next(n - 1));
	}
}
