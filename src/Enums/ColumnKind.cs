/// <summary>
/// Column kinds: bel is 3 and bem is 4, then bfg, bfh and bfi are 24 to 26.
/// </summary>
internal enum ColumnKind
{
	bel = 3, bem = 4, bfg = 24, bfh, bfi,
}
