/// <summary>
/// Two values: Weekly 0 and Recompute 1, in declaration order.
/// </summary>
internal enum RankingMode
{
	Weekly, Recompute,
}
