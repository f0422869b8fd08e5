/// <summary>
/// Values are 0, 1, 3 and 4; 2 has no name.
/// </summary>
internal enum HitResult
{
	dfj, dfk, dfm = 3, dfn,
}
