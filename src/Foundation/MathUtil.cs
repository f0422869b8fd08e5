using System;

internal static class MathUtil
{
	internal static Fixed cwo(Fixed a)
	{
		return a.vu < 0 ? -a : a;
	}

	internal static Fixed cwt(Fixed a)
	{
		return a * a;
	}

	// Square root by integer Newton steps on the raw value (floor).
	internal static Fixed cwy(Fixed a)
	{
		if (a.vu <= 0)
		{
			return new Fixed(0L);
		}
		UInt128 n = (UInt128)(ulong)a.vu << Fixed.Shift;
		UInt128 r = (UInt128)Math.Sqrt((double)n) + 1;
		while (r * r > n)
		{
			r--;
		}
		while ((r + 1) * (r + 1) <= n)
		{
			r++;
		}
		return new Fixed((long)r);
	}
}
