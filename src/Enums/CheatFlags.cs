/// <summary>
/// Eight single-bit cheat options from 1 to 128 that combine with OR; None is 0.
/// </summary>
[System.Flags]
internal enum CheatFlags
{
	None = 0, CheatAll = 1, CheatRun = 2, CheatWin = 4, CheatBozo = 8, CheatKill = 16, SweetSpots = 32, Hover = 64, hqt = 128,
}
