/// <summary>
/// Five values: None 0, then dfa to dfd as 1 to 4.
/// </summary>
internal enum SteerState
{
	None, dfa, dfb, dfc, dfd,
}
