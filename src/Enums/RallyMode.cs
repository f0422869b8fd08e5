/// <summary>
/// A single member, bef, which is the default value 0.
/// </summary>
internal enum RallyMode
{
	bef,
}
