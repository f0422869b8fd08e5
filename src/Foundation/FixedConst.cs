/*
 * Prebuilds Fixed constants and a 4096-entry sine table with one entry per angle unit. The
 * integer-angle Sin and cyj functions read that table, masking the angle to 0-4095 so any int,
 * negative ones included, wraps around the turn. cyk and cym build values from percent and
 * permille by rounded integer division. cyr and cyt convert between Point3 and Unity's Vector3
 * through floats.
 */
using System;
using UnityEngine;

// Fixed constants and conversions; angles are in 4096 units per turn.
internal static class FixedConst
{
	internal static readonly Fixed hlc = new Fixed(0L);
	internal static readonly Fixed hld = new Fixed(Fixed.OneRaw);
	/// <summary>
	/// One percent: (65536·1 + 50)/100 gives raw 655. hlf, ten percent, comes to raw 6554.
	/// </summary>
	internal static readonly Fixed hle = FixedConst.cyk(1);
	internal static readonly Fixed hlf = FixedConst.cyk(10);
	internal static readonly Fixed hlg = new Fixed(Fixed.OneRaw / 2);
	/// <summary>
	/// The smallest step a Fixed can take, raw 1, about 0.0000153.
	/// </summary>
	internal static readonly Fixed Epsilon = new Fixed(1L);
	/// <summary>
	/// π rounded to raw 205887.
	/// </summary>
	internal static readonly Fixed Pi = new Fixed((long)Math.Round(Math.PI * Fixed.OneRaw));
	private static readonly long[] SinTable = FixedConst.BuildSinTable();

	private static long[] BuildSinTable()
	{
		long[] table = new long[4096];
		for (int i = 0; i < 4096; i++)
		{
			// Entry i is sin(i·2π/4096), so index 1024 (a quarter turn) holds raw 65536, which is
			// 1.
			table[i] = (long)Math.Round(Math.Sin(i * Math.PI / 2048) * Fixed.OneRaw);
		}
		return table;
	}

	internal static Fixed cyi(int value)
	{
		return new Fixed(value);
	}

	internal static Fixed cyj(int angle)
	{
		// Cosine as sine a quarter turn (1024) ahead. The mask wraps the index, so -1 reads entry
		// 4095.
		return new Fixed(FixedConst.SinTable[(angle + 1024) & 4095]);
	}

	internal static Fixed Sin(int angle)
	{
		return new Fixed(FixedConst.SinTable[angle & 4095]);
	}

	internal static Fixed cyk(int percent)
	{
		return new Fixed(FixedConst.Ratio(percent, 100));
	}

	internal static Fixed cym(int permille)
	{
		return new Fixed(FixedConst.Ratio(permille, 1000));
	}

	/// <summary>
	/// The int 100 converts implicitly to Fixed, so this is a Fixed division: 50 gives 0.5.
	/// </summary>
	internal static Fixed cyl(Fixed percent)
	{
		return percent / 100;
	}

	internal static Vector3 cyr(ref Point3 a)
	{
		return new Vector3(a.x.ToFloat(), a.y.ToFloat(), a.z.ToFloat());
	}

	internal static Point3 cyt(ref Vector3 a)
	{
		return new Point3(Fixed.FromDouble(a.x), Fixed.FromDouble(a.y), Fixed.FromDouble(a.z));
	}

	private static long Ratio(long n, long d)
	{
		long raw = n << Fixed.Shift;
		// Adding or subtracting half the divisor, matched to the sign, makes the truncating
		// division round half away from zero.
		return (raw + (raw < 0 ? -d / 2 : d / 2)) / d;
	}
}
