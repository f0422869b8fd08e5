/// <summary>
/// A single member, foo, which is the default value 0.
/// </summary>
internal enum ScanMode
{
	foo,
}
