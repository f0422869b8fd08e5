/// <summary>
/// Two values, dfp 1 and dfq 2; the value 0 is unnamed.
/// </summary>
internal enum Stroke
{
	dfp = 1, dfq,
}
