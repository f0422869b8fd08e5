/*
 * Each write reserves its bytes through Next, which grows the buffer if needed and advances
 * Position, then fills them. Position is both the next write point and the number of valid bytes,
 * while the Buffer may be longer. Buffer is replaced when it grows, so references to the old array
 * go stale.
 */
using System;
using System.Buffers.Binary;
using System.Text;

// Network form: little-endian values appended to a growing byte buffer.
internal class ByteWriter
{
	internal byte[] Buffer;
	internal int Position;

	internal ByteWriter(int capacity = 256)
	{
		// Capacities below 16 are raised to 16 bytes.
		this.Buffer = new byte[Math.Max(capacity, 16)];
	}

	private Span<byte> Next(int n)
	{
		if (this.Position + n > this.Buffer.Length)
			Array.Resize(ref this.Buffer, Math.Max(this.Buffer.Length * 2, this.Position + n));
		this.Position += n;
		return this.Buffer.AsSpan(this.Position - n, n);
	}

	internal void WriteBool(bool a) { this.Next(1)[0] = (byte)(a ? 1 : 0); }
	internal void dfn(sbyte a) { this.Next(1)[0] = (byte)a; }
	internal void WriteByte(byte a) { this.Next(1)[0] = a; }
	internal void dfp(short a) { BinaryPrimitives.WriteInt16LittleEndian(this.Next(2), a); }
	internal void dfq(ushort a) { BinaryPrimitives.WriteUInt16LittleEndian(this.Next(2), a); }
	internal void dfr(int a) { BinaryPrimitives.WriteInt32LittleEndian(this.Next(4), a); }
	internal void dft(long a) { BinaryPrimitives.WriteInt64LittleEndian(this.Next(8), a); }

	// Length + 1 as ushort (0 = null), then the UTF-8 bytes.
	internal void WriteString(string a)
	{
		byte[] bytes = a == null ? null : Encoding.UTF8.GetBytes(a);
		// An empty string writes the count 1 and no bytes, so a reader can tell it apart from
		// null.
		this.dfq((ushort)(bytes == null ? 0 : bytes.Length + 1));
		if (bytes != null)
			bytes.CopyTo(this.Next(bytes.Length));
	}
}
