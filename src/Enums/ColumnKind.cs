internal enum ColumnKind
{
	bel, bem, bfg = 21, bfh, bfi,
}
