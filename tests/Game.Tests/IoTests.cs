/*
 * Round-trips game data through the binary and text stores: OutfitData through ByteWriter and
 * ByteReader, SOutfitCfg through a chunked SaveStream in the current and an older layout, chunk
 * headers against a truncated stream, and SaveStore ini values through a flush and a reload.
 */
using System.IO;
using Xunit;

namespace Game.Tests
{
using Assert = Xunit.Assert;

public class IoTests
{
	[Fact]
	public void OutfitDataThroughByteWriterAndReader()
	{
		OutfitData a = new OutfitData { Code = "Nike7", Number = 65000, Rating = -3, Warmth = 1, Comfort = 2, Durability = 3, Price = 250, IsOwned = true };
		OutfitData empty = new OutfitData();
		// A capacity of 4 is less than the two records need, so the writes must grow Buffer. The
		// reader is bounded by Position, not by the buffer's length, so reading past the second
		// record throws.
		ByteWriter writer = new ByteWriter(4);
		a.Write(writer);
		empty.Write(writer);
		ByteReader reader = new ByteReader(writer.Buffer, writer.Position);
		// c starts with Code "x", so IsEmpty holds only if reading the empty record overwrites it.
		OutfitData b = new OutfitData(), c = new OutfitData { Code = "x" };
		b.Read(reader);
		c.Read(reader);
		Assert.True(a == b);
		Assert.True(c.IsEmpty());
		Assert.Throws<EndOfStreamException>(() => reader.ReadByte());
	}

	[Fact]
	public void OutfitCfgSavedAndLoadedWithSaveStreamAndItsOldVersion()
	{
		DataFolder.Enter();
		n.SOutfitCfg a = new n.SOutfitCfg { Name = "Shirt", Code = "A12", Number = 7, Rating = -1, Warmth = 9, Comfort = 8, Durability = 25, Price = 3, IsOwned = true };
		SaveStream file = SaveStream.Create("Saves/Outfit.sav");
		file.WriteChunkHeader(1, 9);
		a.Write(file);
		// A record written by hand in the layout that version 8 loads: 12 comes back as Code "12",
		// "Old" as Name and 9 as Warmth.
		file.dui(12); file.dus("Old"); file.dui(7); file.duq(-1); file.dup(9); file.dup(8); file.dup(25); file.dup(3); file.dul(false);
		file.Close();
		file = SaveStream.drl("Saves/Outfit.sav", FileAccess.Read, true);
		Assert.True(file.ReadChunkHeader(out ushort id, out int length, out int version));
		Assert.Equal(1, id);
		Assert.Equal((36, 9), (length, version));
		n.SOutfitCfg b = new n.SOutfitCfg(), old = new n.SOutfitCfg();
		b.Load(file, version);
		old.Load(file, 8);
		file.Close();
		Assert.True(a == b);
		Assert.Equal("Shirt", b.Name);
		Assert.Equal(("Old", "12", (byte)9, false), (old.Name, old.Code, old.Warmth, old.IsOwned));
		Assert.Null(SaveStream.drl("Saves/Missing.sav", FileAccess.Read, true));
	}

	[Fact]
	public void ChunkHeaderPastTheEndIsRefused()
	{
		MemoryStream memory = new MemoryStream();
		SaveStream file = new SaveStream(memory);
		file.WriteChunkHeader(18688, 3);
		// The first header's length is read back as 4 even though it was written before this
		// value, so the length is filled in once the chunk ends.
		file.duj(5);
		file.WriteChunkHeader(18689, 1);
		file.Close();
		byte[] bytes = memory.ToArray();
		// The stream is one byte short, so the second chunk header is incomplete and reading it
		// must return false.
		file = new SaveStream(new MemoryStream(bytes, 0, bytes.Length - 1));
		Assert.True(file.ReadChunkHeader(out ushort id, out int length, out int version) && id == 18688 && length == 4 && version == 3);
		Assert.Equal(5, file.dts());
		Assert.False(file.ReadChunkHeader(out id, out length, out version));
	}

	[Fact]
	public void IniStoreDefaultsFlushAndReload()
	{
		DataFolder.Enter();
		File.WriteAllText("Test.Ini", "; comment\n[Game]\nAutosave = 2\nName=Pro Tour\n[3dEngine]\nRenderTexCoeff=0.25\n");
		SaveStore ini = new SaveStore("Test.Ini");
		// Section and key lookups ignore case, and the spaces around = are dropped.
		Assert.Equal(2, ini.GetInt("game", "autosave", 3, true));
		Assert.Equal(3, ini.GetInt("Game", "Missing", 3));
		Assert.Equal(0.25f, ini.GetFloat("3dEngine", "RenderTexCoeff", 0.5f));
		Assert.Equal("Pro Tour", ini.GetString("Game", "Name", null));
		Assert.True(ini.GetBool("Game", "Flag", true));
		ini.SetBool("Game", "SaveCorrupted", true);
		ini.SetDouble("WT_Intern", "Week", 12.5);
		ini.SetULong("WT_Intern", "Crc", ulong.MaxValue);
		ini.OpenRecord("InGame_p1", true, true).SetDouble("InjuryNum", -1, ini);
		ini.Flush();
		SaveStore again = new SaveStore("Test.Ini");
		Assert.True(again.GetBool("Game", "SaveCorrupted", false));
		Assert.Equal("12.5", again.GetString("WT_Intern", "Week", null));
		Assert.Equal(ulong.MaxValue.ToString(), again.GetString("WT_Intern", "Crc", null));
		Assert.Null(again.GetString("InGame_p1", "InjuryNum", null));
		Assert.Equal(-1, ini.OpenRecord("InGame_p1", false, false).GetInt("InjuryNum", 0, false));
	}
}
}
