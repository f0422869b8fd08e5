using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;
using System.Text;
using UnityEngine;

// Binary file stream of the saves, demos and match files: little-endian typed values, strings as
// (UTF-8 length + 1) then bytes (0 = null), Fixed as its raw long, DateTime as ticks, chunk headers.
internal class SaveStream
{
	/// <summary>
	/// Needs a seekable stream when chunks are written, since EndChunk moves back to patch the
	/// length.
	/// </summary>
	private Stream s;
	/// <summary>
	/// Scratch buffer shared by every typed read and write. The span Get returns is only valid
	/// until the next call, so one stream object must not be used from two threads at once.
	/// </summary>
	private readonly byte[] b = new byte[8];
	/// <summary>
	/// -1 while no chunk is open; otherwise the position of the length field still to patch.
	/// </summary>
	private long chunkStart = -1;
	/// <summary>
	/// Count of streams constructed and not yet closed, across all instances.
	/// </summary>
	private static int open;

	// True while a stream is open.
	internal static bool Active { get { return SaveStream.open > 0; } }

	internal SaveStream(Stream stream)
	{
		this.s = stream;
		SaveStream.open++;
	}

	private void Put(int n) { this.s.Write(this.b, 0, n); }
	private Span<byte> Get(int n) { this.s.ReadExactly(this.b, 0, n); return this.b.AsSpan(0, n); }

	// Chunk: ushort id, ushort version, int length of the body (patched when the next chunk starts or on Close).
	internal void WriteChunkHeader(ushort id, int version)
	{
		// The previous chunk is closed first, so chunks follow one another and never nest.
		this.EndChunk();
		this.duh((short)id);
		this.duh((short)version);
		this.chunkStart = this.s.Position;
		this.duj(0);
	}

	private void EndChunk()
	{
		if (this.chunkStart < 0)
			return;
		long end = this.s.Position;
		this.s.Position = this.chunkStart;
		// The length counts the body only, not its own 4 bytes: a placeholder at 10 and the stream
		// at 34 give 20.
		this.duj((int)(end - this.chunkStart - 4));
		this.s.Position = end;
		this.chunkStart = -1;
	}

	internal bool ReadChunkHeader(out ushort id, out int length, out int version)
	{
		id = 0;
		length = version = 0;
		// The header is eight bytes (id 2, version 2, length 4). Fewer left means no further
		// chunk, not an error.
		if (this.s.Length - this.s.Position < 8)
			return false;
		id = (ushort)this.dtq();
		version = this.dtr();
		length = this.dts();
		// Also false when the length is negative or runs past the end; the 8 header bytes are
		// consumed either way.
		return length >= 0 && length <= this.s.Length - this.s.Position;
	}

	internal void Flush() { this.s.Flush(); }

	internal void Close()
	{
		// A second Close does nothing, so the open count drops once per stream.
		if (this.s == null)
			return;
		// Patches the last chunk's length before the stream goes away.
		this.EndChunk();
		this.s.Dispose();
		this.s = null;
		SaveStream.open--;
	}

	internal static void Close(ref SaveStream a)
	{
		if (a != null)
			a.Close();
		a = null;
	}

	internal long dte(long a, SeekOrigin b) { return this.s.Seek(a, b); }
	internal long dtg() { return this.s.Length; }

	internal float dtp() { return BinaryPrimitives.ReadSingleLittleEndian(this.Get(4)); }
	internal short dtq() { return BinaryPrimitives.ReadInt16LittleEndian(this.Get(2)); }
	internal ushort dtr() { return BinaryPrimitives.ReadUInt16LittleEndian(this.Get(2)); }
	internal int dts() { return BinaryPrimitives.ReadInt32LittleEndian(this.Get(4)); }
	internal uint dtt() { return BinaryPrimitives.ReadUInt32LittleEndian(this.Get(4)); }
	internal bool dtu() { return this.Get(1)[0] != 0; }
	internal long ReadLong() { return BinaryPrimitives.ReadInt64LittleEndian(this.Get(8)); }
	internal ulong ReadUInt64() { return BinaryPrimitives.ReadUInt64LittleEndian(this.Get(8)); }
	internal Fixed dtx() { return new Fixed(this.ReadLong()); }
	internal byte dty() { return this.Get(1)[0]; }
	internal sbyte dtz() { return (sbyte)this.Get(1)[0]; }

	internal string dua()
	{
		// The stored value is length + 1: 0 for null, 1 for an empty string, 3 for "ab".
		int n = this.dtr();
		if (n == 0)
			return null;
		byte[] bytes = new byte[n - 1];
		this.s.ReadExactly(bytes, 0, bytes.Length);
		return Encoding.UTF8.GetString(bytes);
	}

	internal void dug(float a) { BinaryPrimitives.WriteSingleLittleEndian(this.b, a); this.Put(4); }
	internal void duh(short a) { BinaryPrimitives.WriteInt16LittleEndian(this.b, a); this.Put(2); }
	internal void dui(ushort a) { BinaryPrimitives.WriteUInt16LittleEndian(this.b, a); this.Put(2); }
	internal void duj(int a) { BinaryPrimitives.WriteInt32LittleEndian(this.b, a); this.Put(4); }
	internal void duk(uint a) { BinaryPrimitives.WriteUInt32LittleEndian(this.b, a); this.Put(4); }
	internal void dul(bool a) { this.b[0] = (byte)(a ? 1 : 0); this.Put(1); }
	internal void WriteLong(long a) { BinaryPrimitives.WriteInt64LittleEndian(this.b, a); this.Put(8); }
	internal void WriteUInt64(ulong a) { BinaryPrimitives.WriteUInt64LittleEndian(this.b, a); this.Put(8); }
	internal void duo(Fixed a) { this.WriteLong(a.vu); }
	internal void dup(byte a) { this.b[0] = a; this.Put(1); }
	internal void duq(sbyte a) { this.b[0] = (byte)a; this.Put(1); }

	internal void dus(string a)
	{
		byte[] bytes = a == null ? null : Encoding.UTF8.GetBytes(a);
		// The byte count + 1 must fit a ushort, so strings round-trip up to 65534 UTF-8 bytes.
		this.dui((ushort)(bytes == null ? 0 : bytes.Length + 1));
		if (bytes != null)
			this.s.Write(bytes, 0, bytes.Length);
	}

	// Raw text (match logs).
	internal void WriteText(string a)
	{
		// There is no length prefix, so text written here can't be read back with dua.
		byte[] bytes = Encoding.UTF8.GetBytes(a);
		this.s.Write(bytes, 0, bytes.Length);
	}

	private static bool Missing(Exception e, bool throw_if_access_error)
	{
		// Without throw_if_access_error every IO or access error counts as missing; with it, only
		// a missing file or folder does.
		if (e is FileNotFoundException || e is DirectoryNotFoundException || !throw_if_access_error)
			return true;
		return false;
	}

	// Text of a file, or null when it can't be read.
	internal static string drb(string path, bool throw_if_access_error = false)
	{
		try
		{
			return File.ReadAllText(path);
		}
		catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
		{
			if (Missing(e, throw_if_access_error))
				return null;
			throw;
		}
	}

	// Opens an existing file, or null when it's missing.
	internal static SaveStream drl(string path, FileAccess access, bool throw_if_access_error = true)
	{
		try
		{
			// Readers share the file with other readers; any other access locks it.
			return new SaveStream(new FileStream(path, FileMode.Open, access, access == FileAccess.Read ? FileShare.Read : FileShare.None));
		}
		catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
		{
			if (Missing(e, throw_if_access_error))
				return null;
			throw;
		}
	}

	// Creates (or truncates) a file for writing, its folder too; null when it can't.
	internal static SaveStream Create(string path, bool createFolder = true, FileAccess access = FileAccess.Write, FileShare share = FileShare.Read, int bufferSize = 4096)
	{
		// The game's platform takes none of <>:"|?* in a file name: such a name (the trial's match log "<none>",
		// CGameTe.GetMatchLogPath) is not created, on any system.
		if (Path.GetFileName(path).IndexOfAny("<>:\"|?*".ToCharArray()) >= 0)
			return null;
		try
		{
			if (createFolder)
				SaveStream.dsc(Path.GetDirectoryName(path));
			return new SaveStream(new FileStream(path, FileMode.Create, access, share, bufferSize));
		}
		catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
		{
			return null;
		}
	}

	internal static bool FileExists(string path, bool throw_if_access_error)
	{
		// The open only serves to throw on an access error when throw_if_access_error is set; the
		// answer comes from File.Exists.
		SaveStream file = SaveStream.drl(path, FileAccess.Read, throw_if_access_error);
		SaveStream.Close(ref file);
		return File.Exists(path);
	}

	internal static string ChangeExtension(string path, string extension = null)
	{
		return Path.ChangeExtension(path, extension);
	}

	// Folder part of a path with its trailing separator, or b when the path has none.
	internal static string dsu(string a, string b)
	{
		int i = Math.Max(a.LastIndexOf('/'), a.LastIndexOf('\\'));
		// Either separator counts: "a\b/c.txt" gives "a\b/".
		return i < 0 ? b : a.Substring(0, i + 1);
	}

	internal static void dsc(string folder)
	{
		if (!string.IsNullOrEmpty(folder))
			Directory.CreateDirectory(folder);
	}

	internal static void dsx(string from, string to)
	{
		// Overwrites an existing destination.
		File.Move(from, to, true);
	}

	// "Name.png" -> first free "Name.0000.png" .. "Name.<max>.png".
	internal static string dro(string name, int max)
	{
		string path = null;
		// When every number up to max is taken, the last name tried is returned though it exists;
		// a negative max gives null.
		for (int i = 0; i <= max; i++)
		{
			// "Shot.png" with i = 7 gives "Shot.0007.png".
			path = Path.ChangeExtension(name, null) + "." + i.ToString("D4") + Path.GetExtension(name);
			if (!File.Exists(path))
				break;
		}
		return path;
	}

	// The folder of the game's files (its install folder, the current directory), with a trailing '/'.
	internal static string drn() { return Directory.GetCurrentDirectory().Replace('\\', '/') + "/"; }

	// Bytes of a file (empty when missing), gzip-compressed when compress and longer than threshold.
	internal static byte[] dsh(string path, bool compress, int threshold)
	{
		byte[] data = File.Exists(path) ? File.ReadAllBytes(path) : new byte[0];
		// A file of exactly threshold bytes stays uncompressed.
		return compress && data.Length > threshold ? SaveStream.dsj(data) : data;
	}

	internal static byte[] dsj(byte[] data)
	{
		MemoryStream output = new MemoryStream();
		// The gzip stream must be disposed before ToArray, since disposing writes its last block
		// and footer. ToArray still works on the closed MemoryStream.
		using (GZipStream zip = new GZipStream(output, CompressionLevel.Optimal))
			zip.Write(data, 0, data.Length);
		return output.ToArray();
	}

	private static AssetBundle bundle;
	private static bool diskFirst;

	// Asset bundle of that name in the data folder, null (with a warning unless optional) when missing.
	internal static AssetBundle drj(string name, bool optional = false)
	{
		AssetBundle a = AssetBundle.LoadFromFile(name);
		if (a == null && !optional)
			UnityEngine.Debug.LogWarningFormat("Warning: can't load Asset Bundle '{0}'\n", name);
		return a;
	}

	// Textures are looked up in the bundle (after the Resources when diskFirst) until drh().
	internal static void drg(AssetBundle a, bool diskFirst)
	{
		SaveStream.bundle = a;
		SaveStream.diskFirst = diskFirst;
	}

	internal static void drh()
	{
		SaveStream.bundle = null;
	}

	// Texture by name (from the Resources only when resources); shared: the loaded object itself (not to be
	// destroyed), else a copy of it when not shareable; made unreadable when asked.
	internal static Texture2D drc(string name, out bool shared, bool warn, bool unreadable, bool shareable, bool resources)
	{
		// Lookup order: with diskFirst off, the bundle then Resources; with it on, Resources then
		// the bundle. Only Resources is used when resources is set or there is no bundle.
		bool bundleFirst = !resources && SaveStream.bundle != null && !SaveStream.diskFirst;
		Texture2D texture = bundleFirst ? SaveStream.bundle.LoadAsset<Texture2D>(name) : null;
		if (texture == null)
			texture = Resources.Load(name, typeof(Texture2D)) as Texture2D;
		if (texture == null && !resources && SaveStream.bundle != null && SaveStream.diskFirst)
			texture = SaveStream.bundle.LoadAsset<Texture2D>(name);
		// shared is false for a copy, so the caller owns it and may destroy it.
		shared = texture != null && shareable;
		if (texture == null)
		{
			if (warn)
				UnityEngine.Debug.LogWarningFormat("Warning: can't find texture '{0}'\n", name);
			return null;
		}
		if (!shareable)
		{
			Texture2D copy = new Texture2D(texture.width, texture.height);
			copy.SetPixels32(texture.GetPixels32());
			copy.name = texture.name;
			texture = copy;
		}
		// A shared texture is left untouched, so the loaded object itself is never changed.
		if (!shared)
			texture.Apply(true, unreadable);
		return texture;
	}

	// Folder name of an asset path or bundle name ("Scenes/Stadium01.unity" -> "Stadium01").
	internal static string ToFolder(string name)
	{
		return Path.GetFileNameWithoutExtension(name);
	}
}
