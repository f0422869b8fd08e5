/// <summary>
/// Two values: dfx is 0 and dfz is 2, and 1 has no name.
/// </summary>
internal enum ActionKind2
{
	dfx, dfz = 2,
}
