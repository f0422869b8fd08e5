/// <summary>
/// Three values: Open 0, Selected 1, Locked 2, in order.
/// </summary>
internal enum MatchStatus
{
	Open, Selected, Locked,
}
