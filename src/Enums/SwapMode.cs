/// <summary>
/// Two bits, Serve and Strokes; 3 means both are swapped.
/// </summary>
[System.Flags]
internal enum SwapMode
{
	Serve = 1, Strokes = 2,
}
