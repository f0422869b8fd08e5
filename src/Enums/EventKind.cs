/// <summary>
/// Five values, boc to dqj, numbered 0 to 4.
/// </summary>
internal enum EventKind
{
	boc, dqg, dqh, dqi, dqj,
}
