/// <summary>
/// Two values: Normal 0 and Dump 1, in declaration order.
/// </summary>
internal enum PlayMode
{
	Normal, Dump,
}
