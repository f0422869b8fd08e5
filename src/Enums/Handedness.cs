/// <summary>
/// A single member, bqj, equal to 1; the value 0 has no name.
/// </summary>
internal enum Handedness
{
	bqj = 1,
}
