/// <summary>
/// Values run from 0 to 3, then 5 and 6; 4 has no name.
/// </summary>
internal enum GaitKind
{
	dbh, dbi, dbj, dbk, dbm = 5, dbn,
}
