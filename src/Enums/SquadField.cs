// Script argument of the squad edit command.
internal enum SquadField
{
	/// <summary>
	/// Numbered 0 to 7 by position, so inserting a member renumbers the later ones.
	/// </summary>
	eda, edb, edc, edd, ede, edf, edg, edh,
}
