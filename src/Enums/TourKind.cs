// Ranking tour: (TourKind)Clamp(n, -1, 1).
internal enum TourKind
{
	Any = -1, Senior, Junior, Exhibition, Intern,
}
