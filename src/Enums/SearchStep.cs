/// <summary>
/// Three values: Forward 0, Backward 1, Rewind 2, in order.
/// </summary>
internal enum SearchStep
{
	Forward, Backward, Rewind,
}
