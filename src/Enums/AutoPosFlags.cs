/// <summary>
/// Flag bits 1, 2, 4 and 8 that can be combined; hq is 0, meaning no bit is set.
/// </summary>
[System.Flags]
internal enum AutoPosFlags
{
	hq = 0, deu = 1, dev = 2, dew = 4, dex = 8,
}
