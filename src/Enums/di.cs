/// <summary>
/// A single member, dfh, equal to 3; values 0 to 2 are unnamed.
/// </summary>
internal enum di
{
	dfh = 3,
}
