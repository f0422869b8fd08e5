// Career stat index; 12 + ground gives the per-surface stats.
internal enum StatKind
{
	TournamentsPlayed, MatchesPlayed, RoundsPlayed,
}
