/// <summary>
/// Values are 0, 3 and 4; 1 and 2 have no names.
/// </summary>
internal enum PointPhase
{
	ve, vh = 3, vi,
}
