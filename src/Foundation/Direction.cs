/// <summary>
/// Wraps a sign of -1, 0 or 1, stored as an sbyte, so code can flip it in place and apply it to
/// numbers through operators. Set stores and checks the value, and Negate flips it. The
/// multiplication overloads for int, sbyte, short and Fixed return the operand or its negation,
/// depending only on whether Value is below zero. The comparison operators read Value directly.
/// </summary>
internal class Direction
{
	internal sbyte Value;

	public override string ToString()
	{
		return Value.ToString();
	}

	internal Direction Set(int value)
	{
		// The cast keeps only the low byte, and the assertion after it accepts only -1, 0 or 1, so
		// Set(2) stores 2 and then fails the check.
		Value = (sbyte)value;
		Assert.IsTrue(UnityEngine.Mathf.Abs(value) == 1 || value == 0, string.Empty);
		return this;
	}

	public static int operator -(Direction direction)
	{
		return -direction.Value;
	}

	public static implicit operator int(Direction direction)
	{
		return direction.Value;
	}

	internal void Negate()
	{
		Value = (sbyte)(-Value);
	}

	public static int operator *(int value, Direction direction)
	{
		// A Value of 0 acts like 1 here: 5 times a zero direction gives 5, while 5 times a
		// direction of -1 gives -5.
		return (direction.Value < 0) ? (-value) : value;
	}

	public static int operator *(Direction direction, int value)
	{
		return (direction.Value < 0) ? (-value) : value;
	}

	public static Fixed operator *(Fixed value, Direction direction)
	{
		return (direction.Value < 0) ? (-value) : value;
	}

	public static Fixed operator *(Direction direction, Fixed value)
	{
		return (direction.Value < 0) ? (-value) : value;
	}

	public static sbyte operator *(Direction direction, sbyte value)
	{
		return (direction.Value < 0) ? ((sbyte)(-value)) : value;
	}

	public static sbyte operator *(sbyte value, Direction direction)
	{
		return (direction.Value < 0) ? ((sbyte)(-value)) : value;
	}

	public static short operator *(Direction direction, short value)
	{
		return (direction.Value < 0) ? ((short)(-value)) : value;
	}

	public static short operator *(short value, Direction direction)
	{
		return (direction.Value < 0) ? ((short)(-value)) : value;
	}

	public static int operator *(Direction left, Direction right)
	{
		return (left.Value >= 0) ? right.Value : (-right.Value);
	}

	public static bool operator >(Direction direction, int value)
	{
		return direction.Value > value;
	}

	public static bool operator <(Direction direction, int value)
	{
		return direction.Value < value;
	}

	public static bool operator ==(Direction left, Direction right)
	{
		return left.Value == right.Value;
	}

	public override bool Equals(object obj)
	{
		return this == obj as Direction;
	}

	public override int GetHashCode()
	{
		return base.GetHashCode();
	}

	public static bool operator !=(Direction left, Direction right)
	{
		return left.Value != right.Value;
	}
}
