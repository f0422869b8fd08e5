/*
 * Every reader and writer goes through At, which adds the offset to the cursor and, when advance
 * is set, moves the cursor past the value. So a run of advancing calls with offset 0 handles
 * consecutive fields, while calls that don't advance address fields relative to an unchanged
 * cursor. WriteElement, ReadElement and ReadSigned ignore the cursor and index from the section
 * base. A vector is stored as three scaled, rounded and clamped shorts, and a quaternion as four
 * shorts of 1/32767.
 */
using System;
using System.Buffers.Binary;
using UnityEngine;

// Fixed-size history buffer (draw archives, replays): little-endian values at a cursor (offset from it,
// advancing it when asked) or at a field of the current section (SeekTo sets its base).
internal class ArchiveStream
{
	/// <summary>
	/// The size is fixed in the constructor and nothing grows it, so any access past the end
	/// throws.
	/// </summary>
	internal byte[] Buffer;
	private int start;
	private int cursor;

	internal ArchiveStream(int size)
	{
		this.Buffer = new byte[size];
	}

	/// <summary>
	/// Sets both the base and the cursor, so field offsets and element indexes afterwards count
	/// from offset.
	/// </summary>
	internal void SeekTo(int offset) { this.start = this.cursor = offset; }
	internal void SkipTo(int position) { this.cursor = this.start + position; }

	/// <summary>
	/// Example: with cursor 10, offset 4 and size 2 it returns 14; with advance the cursor becomes
	/// 16, and without it the cursor stays 10.
	/// </summary>
	private int At(int offset, int size, bool advance)
	{
		int p = this.cursor + offset;
		if (advance)
			this.cursor = p + size;
		return p;
	}

	/// <summary>
	/// Rounds first, then saturates to the short range: 40000.4 becomes 32767 and -3.6 becomes -4.
	/// </summary>
	private static short Clip(float a) { return (short)Mathf.Clamp(Mathf.RoundToInt(a), short.MinValue, short.MaxValue); }

	internal short dpr(int offset, bool advance) { return BinaryPrimitives.ReadInt16LittleEndian(this.Buffer.AsSpan(this.At(offset, 2, advance))); }
	/// <summary>
	/// The cast keeps only the low 16 bits, so 70000 is stored as 4464.
	/// </summary>
	internal void dpt(int value, int offset, bool advance) { BinaryPrimitives.WriteInt16LittleEndian(this.Buffer.AsSpan(this.At(offset, 2, advance)), (short)value); }

	internal void dpv(Vector3 a, float scale, int offset, bool advance)
	{
		this.dpt(Clip(a.x * scale), offset, advance);
		// When advancing, each component follows the previous one, so only x uses offset;
		// otherwise the components go at offset, +2 and +4.
		this.dpt(Clip(a.y * scale), advance ? 0 : offset + 2, advance);
		this.dpt(Clip(a.z * scale), advance ? 0 : offset + 4, advance);
	}

	/// <summary>
	/// Reverses dpv by multiplying with the reciprocal of the write scale; for example, a stored
	/// 150 read with scale 0.01 gives 1.5.
	/// </summary>
	internal Vector3 dpw(float scale, int offset, bool advance)
	{
		float x = this.dpr(offset, advance) * scale;
		float y = this.dpr(advance ? 0 : offset + 2, advance) * scale;
		return new Vector3(x, y, this.dpr(advance ? 0 : offset + 4, advance) * scale);
	}

	internal void dpx(Quaternion a, int offset, bool advance)
	{
		// Components in -1..1 map to -32767..32767; w goes after x, y and z at +6, for 8 bytes in
		// all.
		this.dpv(new Vector3(a.x, a.y, a.z), 32767f, offset, advance);
		this.dpt(Clip(a.w * 32767f), advance ? 0 : offset + 6, advance);
	}

	internal Quaternion dpy(int offset, bool advance)
	{
		Vector3 v = this.dpw(1f / 32767f, offset, advance);
		return new Quaternion(v.x, v.y, v.z, this.dpr(advance ? 0 : offset + 6, advance) / 32767f);
	}

	/// <summary>
	/// Only the low byte is kept, so 300 is stored as 44.
	/// </summary>
	internal void dqb(int value, int offset, bool advance) { this.Buffer[this.At(offset, 1, advance)] = (byte)value; }
	internal sbyte dqd(int offset, bool advance) { return (sbyte)this.Buffer[this.At(offset, 1, advance)]; }
	internal void dqf(sbyte value, int offset, bool advance) { this.Buffer[this.At(offset, 1, advance)] = (byte)value; }
	internal void dqh(bool value, int offset, bool advance) { this.Buffer[this.At(offset, 1, advance)] = (byte)(value ? 1 : 0); }
	/// <summary>
	/// Any nonzero byte reads as true, not only 1.
	/// </summary>
	internal bool dqj(int offset, bool advance) { return this.Buffer[this.At(offset, 1, advance)] != 0; }

	// Element index of the 16-bit array at field (from the section's base).
	internal void WriteElement(int value, int field, int index) { BinaryPrimitives.WriteInt16LittleEndian(this.Buffer.AsSpan(this.start + field + index * 2), (short)value); }
	/// <summary>
	/// Uses the section base, not the cursor: field 8, index 3 reads bytes start+14 and start+15.
	/// </summary>
	internal short ReadElement(int field, int index) { return BinaryPrimitives.ReadInt16LittleEndian(this.Buffer.AsSpan(this.start + field + index * 2)); }
	/// <summary>
	/// Keeps the element's low byte as a signed value, so a stored 200 reads as -56.
	/// </summary>
	internal sbyte ReadSigned(int field, int index) { return (sbyte)this.ReadElement(field, index); }
}
