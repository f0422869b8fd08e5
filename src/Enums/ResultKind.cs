/// <summary>
/// A single member, dpx, which is the default value 0.
/// </summary>
internal enum ResultKind
{
	dpx,
}
