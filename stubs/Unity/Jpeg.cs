// Stand-in for Unity (not the real engine): a baseline JPEG encoder (4:4:4, the standard tables) for Texture2D.EncodeToJPG.
using System;
using System.IO;

namespace UnityEngine
{
	static class Jpeg
	{
		static readonly byte[] Zig = { 0, 1, 8, 16, 9, 2, 3, 10, 17, 24, 32, 25, 18, 11, 4, 5, 12, 19, 26, 33, 40, 48, 41, 34, 27, 20, 13, 6, 7, 14, 21, 28,
			35, 42, 49, 56, 57, 50, 43, 36, 29, 22, 15, 23, 30, 37, 44, 51, 58, 59, 52, 45, 38, 31, 39, 46, 53, 60, 61, 54, 47, 55, 62, 63 };
		static readonly byte[] QLum = { 16, 11, 10, 16, 24, 40, 51, 61, 12, 12, 14, 19, 26, 58, 60, 55, 14, 13, 16, 24, 40, 57, 69, 56, 14, 17, 22, 29, 51, 87, 80, 62,
			18, 22, 37, 56, 68, 109, 103, 77, 24, 35, 55, 64, 81, 104, 113, 92, 49, 64, 78, 87, 103, 121, 120, 101, 72, 92, 95, 98, 112, 100, 103, 99 };
		static readonly byte[] QChr = { 17, 18, 24, 47, 99, 99, 99, 99, 18, 21, 26, 66, 99, 99, 99, 99, 24, 26, 56, 99, 99, 99, 99, 99, 47, 66, 99, 99, 99, 99, 99, 99,
			99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99 };
		static readonly byte[] DcLumBits = { 0, 1, 5, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0, 0, 0 }, DcChrBits = { 0, 3, 1, 1, 1, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0 };
		static readonly byte[] DcVals = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 };
		static readonly byte[] AcLumBits = { 0, 2, 1, 3, 3, 2, 4, 3, 5, 5, 4, 4, 0, 0, 1, 0x7d }, AcChrBits = { 0, 2, 1, 2, 4, 4, 3, 4, 7, 5, 4, 4, 0, 1, 2, 0x77 };
		static readonly byte[] AcLumVals = Hex("010203000411051221314106135161072271143281 91a1082342b1c11552d1f02433627282090a161718191a25262728292a3435363738393a434445464748494a535455565758595a636465666768696a737475767778797a838485868788898a92939495969798999aa2a3a4a5a6a7a8a9aab2b3b4b5b6b7b8b9bac2c3c4c5c6c7c8c9cad2d3d4d5d6d7d8d9dae1e2e3e4e5e6e7e8e9eaf1f2f3f4f5f6f7f8f9fa");
		static readonly byte[] AcChrVals = Hex("0001020311040521310612415107617113223281081442 91a1b1c109233352f0156272d10a162434e125f11718191a262728292a35363738393a434445464748494a535455565758595a636465666768696a737475767778797a82838485868788898a92939495969798999aa2a3a4a5a6a7a8a9aab2b3b4b5b6b7b8b9bac2c3c4c5c6c7c8c9cad2d3d4d5d6d7d8d9dae2e3e4e5e6e7e8e9eaf2f3f4f5f6f7f8f9fa");
		static byte[] Hex(string s) => Convert.FromHexString(s.Replace(" ", ""));

		static (int[] code, int[] size) Huff(byte[] bits, byte[] vals)
		{
			int[] code = new int[256], size = new int[256];
			int c = 0, k = 0;
			for (int len = 1; len <= 16; len++, c <<= 1)
				for (int i = 0; i < bits[len - 1]; i++, c++, k++) { code[vals[k]] = c; size[vals[k]] = len; }
			return (code, size);
		}

		sealed class Bits
		{
			readonly Stream s; int acc, n;
			internal Bits(Stream s) { this.s = s; }
			internal void Put(int v, int len)
			{
				for (int i = len - 1; i >= 0; i--)
				{
					acc = acc << 1 | (v >> i & 1);
					if (++n == 8) { s.WriteByte((byte)acc); if (acc == 0xFF) s.WriteByte(0); acc = n = 0; }
				}
			}
			internal void Flush() { while (n != 0) Put(1, 1); }
		}

		// pixels: Unity's order (bottom row first).
		internal static byte[] Encode(Color32[] px, int w, int h, int quality)
		{
			quality = Math.Clamp(quality, 1, 100);
			int scale = quality < 50 ? 5000 / quality : 200 - 2 * quality;
			byte[][] q = { new byte[64], new byte[64] };
			for (int i = 0; i < 64; i++)
			{
				q[0][i] = (byte)Math.Clamp((QLum[i] * scale + 50) / 100, 1, 255);
				q[1][i] = (byte)Math.Clamp((QChr[i] * scale + 50) / 100, 1, 255);
			}
			var o = new MemoryStream();
			void W(params byte[] b) => o.Write(b, 0, b.Length);
			void Seg(int marker, params byte[][] parts)
			{
				int len = 2; foreach (byte[] p in parts) len += p.Length;
				W(0xFF, (byte)marker, (byte)(len >> 8), (byte)len);
				foreach (byte[] p in parts) W(p);
			}
			W(0xFF, 0xD8);
			Seg(0xE0, new byte[] { (byte)'J', (byte)'F', (byte)'I', (byte)'F', 0, 1, 1, 0, 0, 1, 0, 1, 0, 0 });
			for (int t = 0; t < 2; t++)
			{
				byte[] z = new byte[65]; z[0] = (byte)t;
				for (int i = 0; i < 64; i++) z[i + 1] = q[t][Zig[i]];
				Seg(0xDB, z);
			}
			Seg(0xC0, new byte[] { 8, (byte)(h >> 8), (byte)h, (byte)(w >> 8), (byte)w, 3, 1, 0x11, 0, 2, 0x11, 1, 3, 0x11, 1 });
			Seg(0xC4, new byte[] { 0x00 }, DcLumBits, DcVals, new byte[] { 0x10 }, AcLumBits, AcLumVals,
				new byte[] { 0x01 }, DcChrBits, DcVals, new byte[] { 0x11 }, AcChrBits, AcChrVals);
			Seg(0xDA, new byte[] { 3, 1, 0x00, 2, 0x11, 3, 0x11, 0, 63, 0 });
			var dc = new[] { Huff(DcLumBits, DcVals), Huff(DcChrBits, DcVals) };
			var ac = new[] { Huff(AcLumBits, AcLumVals), Huff(AcChrBits, AcChrVals) };
			double[] cos = new double[64];
			for (int x = 0; x < 8; x++) for (int u = 0; u < 8; u++) cos[x * 8 + u] = Math.Cos((2 * x + 1) * u * Math.PI / 16) * (u == 0 ? Math.Sqrt(0.5) : 1) / 2;
			var bits = new Bits(o);
			int[] prev = new int[3];
			double[] blk = new double[64], tmp = new double[64];
			for (int by = 0; by < h; by += 8)
				for (int bx = 0; bx < w; bx += 8)
					for (int c = 0; c < 3; c++)
					{
						for (int y = 0; y < 8; y++)
							for (int x = 0; x < 8; x++)
							{
								Color32 p = px[(h - 1 - Math.Min(by + y, h - 1)) * w + Math.Min(bx + x, w - 1)];
								blk[y * 8 + x] = c == 0 ? 0.299 * p.r + 0.587 * p.g + 0.114 * p.b - 128
									: c == 1 ? -0.168736 * p.r - 0.331264 * p.g + 0.5 * p.b : 0.5 * p.r - 0.418688 * p.g - 0.081312 * p.b;
							}
						for (int y = 0; y < 8; y++) for (int u = 0; u < 8; u++) { double s = 0; for (int x = 0; x < 8; x++) s += blk[y * 8 + x] * cos[x * 8 + u]; tmp[y * 8 + u] = s; }
						for (int v = 0; v < 8; v++) for (int u = 0; u < 8; u++) { double s = 0; for (int y = 0; y < 8; y++) s += tmp[y * 8 + u] * cos[y * 8 + v]; blk[v * 8 + u] = s; }
						int t = c == 0 ? 0 : 1, run = 0;
						for (int i = 0; i < 64; i++)
						{
							int val = (int)Math.Round(blk[Zig[i]] / q[t][Zig[i]]);
							if (i == 0) { int d = val - prev[c]; prev[c] = val; Emit(bits, dc[t], 0, d); continue; }
							if (val == 0) { run++; continue; }
							while (run > 15) { bits.Put(ac[t].code[0xF0], ac[t].size[0xF0]); run -= 16; }
							Emit(bits, ac[t], run, val);
							run = 0;
						}
						if (run > 0) bits.Put(ac[t].code[0], ac[t].size[0]);
					}
			bits.Flush();
			W(0xFF, 0xD9);
			return o.ToArray();
		}

		static void Emit(Bits bits, (int[] code, int[] size) table, int run, int v)
		{
			int a = Math.Abs(v), n = 0;
			while (a >> n != 0) n++;
			int sym = run << 4 | n;
			bits.Put(table.code[sym], table.size[sym]);
			if (n > 0) bits.Put(v < 0 ? v - 1 & (1 << n) - 1 : v, n);
		}
	}
}
