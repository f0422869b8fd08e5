// Officials: (ActorRole)(slot % 5); roles <= 2 have a mirrored slot (+5).
internal enum ActorRole
{
	bcg,
}
