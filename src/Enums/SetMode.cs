/// <summary>
/// A single member, Current, which is the default value 0.
/// </summary>
internal enum SetMode
{
	Current,
}
