/*
 * Float helpers for squaring, wrapping, snapping, splines and rotation matrices, plus Fixed
 * helpers for sign tests, clamping, interpolation, roots and trigonometry. Most transcendental
 * Fixed functions convert to double through F, compute there, and round back with
 * Fixed.FromDouble. The results can therefore differ slightly from the table-based FixedConst.Sin
 * and cyj. The square root stays in integer arithmetic and gives an exact floor.
 */
using System;
using System.Globalization;
using UnityEngine;

// Math helpers; Fixed angles are in 4096 units per turn unless named Atan2 (radians).
internal static class MathUtil
{
	private static double F(Fixed a)
	{
		return (double)a.vu / Fixed.OneRaw;
	}

	internal static float cvd(float a)
	{
		return a * a;
	}

	internal static int cvt(int value)
	{
		// Counts the bits needed to hold the value, so 5 (binary 101) gives 3 and 0 gives 0. A
		// negative value is read as uint and gives 32.
		int bits = 0;
		for (uint v = (uint)value; v != 0; v >>= 1)
		{
			bits++;
		}
		return bits;
	}

	// Catmull-Rom spline through p1 (t = 0) and p2 (t = 1).
	internal static float cvv(float p0, float p1, float p2, float p3, float t)
	{
		return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t * t + (3f * p1 - p0 - 3f * p2 + p3) * t * t * t);
	}

	internal static float cwf(string text)
	{
		float value;
		// Parses culture-invariant text and gives 0 when the text is null or unparsable.
		return float.TryParse(text == null ? "" : text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0f;
	}

	internal static int cwh(int value, int period)
	{
		int r = value % period;
		// Makes the remainder non-negative, so -1 with period 4 gives 3. A period of 0 throws.
		return r < 0 ? r + period : r;
	}

	internal static float cwj(float value, float period)
	{
		float r = value % period;
		// The float form of the same wrap: -0.5 with period 2 gives 1.5.
		return r < 0f ? r + period : r;
	}

	// Snaps value to the grid origin + k * step.
	internal static float cwl(float value, float origin, float step)
	{
		// MathF.Round rounds halves to even. With origin 0 and step 0.5, the value 2.1 scales to
		// 4.2, rounds to 4 and gives 2.
		return origin + MathF.Round((value - origin) / step) * step;
	}

	// Rotations in degrees about the x axis (tilt) and the z axis (the game's up axis).
	internal static Matrix4x4 cwm(float degrees)
	{
		return Matrix4x4.Rotate(Quaternion.AngleAxis(degrees, Vector3.right));
	}

	internal static Matrix4x4 cwn(float degrees)
	{
		return Matrix4x4.Rotate(Quaternion.AngleAxis(degrees, Vector3.forward));
	}

	internal static Fixed cwo(Fixed a)
	{
		return a.vu < 0 ? -a : a;
	}

	internal static Fixed cwp(Fixed a, Fixed min, Fixed max)
	{
		return a < min ? min : (a > max ? max : a);
	}

	internal static bool cwr(Fixed a, Fixed b)
	{
		// The sign bit of the XOR is clear when both values have the same sign. Zero counts as
		// non-negative, so (0, 5) gives true and (0, -5) gives false.
		return (a.vu ^ b.vu) >= 0;
	}

	internal static bool OppositeSigns(Fixed a, Fixed b)
	{
		return (a.vu ^ b.vu) < 0;
	}

	internal static Fixed cwt(Fixed a)
	{
		return a * a;
	}

	internal static Fixed cwv(Fixed a)
	{
		// Natural logarithm computed in double and rounded back to Fixed.
		return Fixed.FromDouble(Math.Log(MathUtil.F(a)));
	}

	internal static Fixed cwx(Fixed a, Fixed b)
	{
		// A base of zero or less gives 0 instead of a power.
		return a.vu <= 0 ? new Fixed(0L) : Fixed.FromDouble(Math.Pow(MathUtil.F(a), MathUtil.F(b)));
	}

	// Square root by integer steps on the raw value (floor).
	internal static Fixed cwy(Fixed a)
	{
		if (a.vu <= 0)
		{
			return new Fixed(0L);
		}
		// √(raw/65536)·65536 equals √(raw·65536), so shifting the raw value by 16 once more and
		// taking an integer root gives the raw result directly.
		UInt128 n = (UInt128)(ulong)a.vu << Fixed.Shift;
		// The double estimate is only a start; the two loops correct it until r² ≤ n < (r+1)². For
		// the input 2 this yields raw 92681, about 1.41421.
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

	internal static int cxa(Fixed a)
	{
		// Rounds up to an int. Raw 65537 gives 2, and -1.5 gives -1, because the arithmetic shift
		// floors -32769/65536.
		return (int)((a.vu + Fixed.OneRaw - 1) >> Fixed.Shift);
	}

	internal static Fixed cxb(Fixed a)
	{
		// Gives -1, 0 or 1 as a Fixed.
		return new Fixed(a.vu > 0 ? Fixed.OneRaw : (a.vu < 0 ? -Fixed.OneRaw : 0L));
	}

	internal static Fixed cxc(Fixed a, Fixed b, Fixed t)
	{
		// t is not clamped, so t above 1 goes past b.
		return a + (b - a) * t;
	}

	// Moves value toward high (slider > 0) or low (slider < 0) by |slider| (-1..1).
	internal static Fixed cxd(Fixed value, Fixed low, Fixed high, Fixed slider)
	{
		// A slider of -0.5 with value 10 and low 0 gives lerp(10, 0, 0.5), which is 5.
		return slider >= 0 ? MathUtil.cxc(value, high, slider) : MathUtil.cxc(value, low, -slider);
	}

	internal static Fixed cxf(Fixed cosine)
	{
		// The cosine is clamped to -1..1 before acos, and the result is in turn units: cosine 0
		// gives 1024.
		return Fixed.FromDouble(Math.Acos(Math.Clamp(MathUtil.F(cosine), -1.0, 1.0)) * 2048 / Math.PI);
	}

	internal static Fixed cxh(Fixed angle)
	{
		// Unlike FixedConst.cyj, the angle may be fractional because it goes through double
		// instead of the table.
		return Fixed.FromDouble(Math.Cos(MathUtil.F(angle) * Math.PI / 2048));
	}

	internal static Fixed Sin(Fixed angle)
	{
		return Fixed.FromDouble(Math.Sin(MathUtil.F(angle) * Math.PI / 2048));
	}

	internal static Fixed Atan2(Fixed y, Fixed x)
	{
		// Unlike the other angle helpers here, the result is in radians.
		return Fixed.FromDouble(Math.Atan2(MathUtil.F(y), MathUtil.F(x)));
	}

	internal static Fixed Max(Fixed a, Fixed b)
	{
		return a > b ? a : b;
	}

	internal static Fixed Min(Fixed a, Fixed b)
	{
		return a < b ? a : b;
	}

	internal static Fixed MoveTowards(Fixed current, Fixed target, Fixed step)
	{
		// Steps by at most step without passing target. From 0 toward 3 with step 2, it gives 2
		// and then 3.
		return current < target ? MathUtil.Min(current + step, target) : MathUtil.Max(current - step, target);
	}

	internal static Fixed Saturate(Fixed a)
	{
		// Clamps to the range 0 to 1.
		return MathUtil.cwp(a, FixedConst.hlc, FixedConst.hld);
	}
}
