/// <summary>
/// A single member, None, with the default value 0.
/// </summary>
internal enum DrawMode
{
	None,
}
