// PlayerController.InputState (= fxj = Flags).
[System.Flags]
internal enum InputFlags
{
	/// <summary>
	/// Values combine as bits; 64 to 512 have no names here.
	/// </summary>
	None = 0, def = 1, deg = 2, Committed = 4, Dodge = 8, Moving = 16, Yield = 32, dep = 1024,
}
