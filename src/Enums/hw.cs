/// <summary>
/// A single value, bki, which equals 0.
/// </summary>
internal enum hw
{
	bki,
}
