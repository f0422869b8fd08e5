/// <summary>
/// Values run from 0 to 2, then 7 and 8; 3 to 6 have no names.
/// </summary>
internal enum GameState
{
	ym, yn, yo, yt = 7, aaj,
}
