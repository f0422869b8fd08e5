/// <summary>
/// A single member, dbu, which is the default value 0.
/// </summary>
internal enum cz
{
	dbu,
}
