/// <summary>
/// Six values, dce to dcj, numbered 0 to 5 in declaration order.
/// </summary>
internal enum BrakeKind
{
	dce, dcf, dcg, dch, dci, dcj,
}
