/*
 * Arithmetic works on the raw longs. Multiply and divide widen to Int128 so the 16-bit fraction
 * shift cannot overflow in between. Conversions round half away from zero, and equality compares
 * raw values.
 */
using System;
using System.Globalization;

// Fixed-point number: raw value vu with 16 bits of fraction (1 = 65536).
internal struct Fixed
{
	internal const int Shift = 16;
	internal const long OneRaw = 1L << Shift;

	internal long vu;

	internal Fixed(long raw)
	{
		this.vu = raw;
	}

	/// <summary>
	/// An int shifted left by 16 always fits in a long. For example, 3 becomes raw 196608.
	/// </summary>
	internal Fixed(int value)
	{
		this.vu = (long)value << Shift;
	}

	internal Fixed(string text)
	{
		decimal d;
		// Parsing is culture-invariant and rounds half away from zero. "0.1" gives raw 6554 (from
		// 6553.6). Null, blank or unparsable text gives 0.
		this.vu = decimal.TryParse(text == null ? "" : text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (long)Math.Round(d * OneRaw, MidpointRounding.AwayFromZero) : 0;
	}

	internal int ToInt()
	{
		// Integer division truncates toward zero, so 1.5 gives 1 and -1.5 gives -1.
		return (int)(this.vu / OneRaw);
	}

	internal static Fixed FromDouble(double value)
	{
		return new Fixed((long)Math.Round((double)value * OneRaw, MidpointRounding.AwayFromZero));
	}

	internal float ToFloat()
	{
		return (float)((double)this.vu / OneRaw);
	}

	private static long Div(long a, long b)
	{
		// Shifting the dividend before dividing keeps the fraction bits. For 1/3, 65536<<16
		// divided by 196608 gives raw 21845. A zero divisor throws DivideByZeroException.
		return (long)(((Int128)a << Shift) / b);
	}

	public static implicit operator Fixed(int value) { return new Fixed(value); }
	public static explicit operator Fixed(float value) { return Fixed.FromDouble(value); }
	public static explicit operator int(Fixed a) { return a.ToInt(); }
	public static explicit operator bool(Fixed a) { return a.vu != 0; }
	public static bool operator true(Fixed a) { return a.vu != 0; }
	public static bool operator false(Fixed a) { return a.vu == 0; }
	public static bool operator !(Fixed a) { return a.vu == 0; }
	/// <summary>
	/// Adds one whole unit (raw 65536), not one raw step, through the implicit int conversion.
	/// </summary>
	public static Fixed operator ++(Fixed a) { return a + 1; }

	public static Fixed operator -(Fixed a) { return new Fixed(-a.vu); }
	public static Fixed operator +(Fixed a, Fixed b) { return new Fixed(a.vu + b.vu); }
	public static Fixed operator -(Fixed a, Fixed b) { return new Fixed(a.vu - b.vu); }
	/// <summary>
	/// The Int128 product is shifted right arithmetically, which rounds toward negative infinity.
	/// For 1.5·2, 98304·131072&gt;&gt;16 gives 196608, which is 3.
	/// </summary>
	public static Fixed operator *(Fixed a, Fixed b) { return new Fixed((long)(((Int128)a.vu * b.vu) >> Shift)); }
	public static Fixed operator /(Fixed a, Fixed b) { return new Fixed(Fixed.Div(a.vu, b.vu)); }
	/// <summary>
	/// Shifts act on the raw value, so x &lt;&lt; 1 doubles x.
	/// </summary>
	public static Fixed operator <<(Fixed a, int n) { return new Fixed(a.vu << n); }
	public static Fixed operator >>(Fixed a, int n) { return new Fixed(a.vu >> n); }

	public static bool operator ==(Fixed a, Fixed b) { return a.vu == b.vu; }
	public static bool operator !=(Fixed a, Fixed b) { return a.vu != b.vu; }
	public static bool operator <(Fixed a, Fixed b) { return a.vu < b.vu; }
	public static bool operator >(Fixed a, Fixed b) { return a.vu > b.vu; }
	public static bool operator <=(Fixed a, Fixed b) { return a.vu <= b.vu; }
	public static bool operator >=(Fixed a, Fixed b) { return a.vu >= b.vu; }

	public override bool Equals(object obj) { return obj is Fixed && ((Fixed)obj).vu == this.vu; }
	public override int GetHashCode() { return this.vu.GetHashCode(); }

	public override string ToString()
	{
		// Prints at most four decimals. Raw 98304 prints "1.5", and raw 1 (about 0.0000153) prints
		// "0".
		return ((decimal)this.vu / OneRaw).ToString("0.####", CultureInfo.InvariantCulture);
	}
}
