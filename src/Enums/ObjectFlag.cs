// Options of a phase (CCourt.nk, tested with HasOption: nk & flag).
[System.Flags]
internal enum ObjectFlag
{
	bgf = 0, bgg = 1, bgh = 2, bgi = 4, bgj = 8, bgk = 16, bgl = 32, bgm = 64,
}
