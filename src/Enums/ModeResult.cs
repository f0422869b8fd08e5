/// <summary>
/// Three values: None 0, Aborted 1, Played 2, in order.
/// </summary>
internal enum ModeResult
{
	None, Aborted, Played,
}
