/*
 * A three-component Fixed vector with componentwise +, - and scaling; * between two points is
 * their dot product. cnr is the point dotted with itself, cnq passes that value through
 * MathUtil.cwy, and cns divides each component by cnq's result in place and returns that result.
 * cnk writes x, y and z in that order through SaveStream, and Load reads them back in the same
 * order.
 */
using System;

// A point or vector of three Fixed (cm); z is the height.
internal struct Point3
{
	internal Fixed x;
	internal Fixed y;
	internal Fixed z;

	internal Point3(Fixed x, Fixed y, Fixed z)
	{
		this.x = x;
		this.y = y;
		this.z = z;
	}

	internal Fixed this[int axis]
	{
		// Any axis other than 0 or 1, negatives included, selects z.
		get { return axis == 0 ? this.x : (axis == 1 ? this.y : this.z); }
		set { if (axis == 0) this.x = value; else if (axis == 1) this.y = value; else this.z = value; }
	}

	// Size in bytes of a saved point (three raw longs).
	internal static int cnj()
	{
		return 24;
	}

	internal void cnk(SaveStream stream)
	{
		stream.duo(this.x);
		stream.duo(this.y);
		stream.duo(this.z);
	}

	internal void Load(SaveStream stream)
	{
		this.x = stream.dtx();
		this.y = stream.dtx();
		this.z = stream.dtx();
	}

	internal Fixed cnq()
	{
		return MathUtil.cwy(this.cnr());
	}

	internal Fixed cnr()
	{
		return this * this;
	}

	/// <summary>
	/// Changes this struct in place, so calling it on a copy leaves the original unchanged.
	/// </summary>
	internal Fixed cns()
	{
		Fixed length = this.cnq();
		// If the result is zero, the components stay as they are and no division takes place.
		if (length.vu != 0)
		{
			this.x /= length;
			this.y /= length;
			this.z /= length;
		}
		return length;
	}

	public static Point3 operator +(Point3 a, Point3 b) { return new Point3(a.x + b.x, a.y + b.y, a.z + b.z); }
	public static Point3 operator -(Point3 a, Point3 b) { return new Point3(a.x - b.x, a.y - b.y, a.z - b.z); }
	public static Point3 operator -(Point3 a) { return new Point3(-a.x, -a.y, -a.z); }
	public static Fixed operator *(Point3 a, Point3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
	public static Point3 operator *(Point3 a, Fixed b) { return new Point3(a.x * b, a.y * b, a.z * b); }
	public static Point3 operator /(Point3 a, Fixed b) { return new Point3(a.x / b, a.y / b, a.z / b); }
}
