/// <summary>
/// Three values: Default 0, Summary 1, Career 2, in order.
/// </summary>
internal enum StatOptions
{
	Default, Summary, Career,
}
