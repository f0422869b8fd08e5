internal partial class Localizer
{
	// Set when a played demo ends before its first point: the game leaves the match for the menus (CGameTe.Update).
	internal static bool ExitRequested;
}
