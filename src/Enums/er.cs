/// <summary>
/// A single member, dpc, which is the default value 0.
/// </summary>
internal enum er
{
	dpc,
}
