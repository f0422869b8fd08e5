/// <summary>
/// A single member, fdt, which is the default value 0.
/// </summary>
internal enum fw
{
	fdt,
}
