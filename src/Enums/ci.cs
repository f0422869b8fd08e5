/// <summary>
/// Two values: bhr 0 and bhs 1, in declaration order.
/// </summary>
internal enum ci
{
	bhr, bhs,
}
