/// <summary>
/// Two values: dbq 0 and Sprint 1, in declaration order.
/// </summary>
internal enum FatigueKind
{
	dbq, Sprint,
}
