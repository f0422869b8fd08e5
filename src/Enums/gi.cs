// Object kinds given to CGameSys.GetCollisionFlags / GetIndexForKind (ordered: <= dmw, dmz..dnc, >= dpb).
internal enum gi
{
	dms, dmu, dmv, dmw, dmz, dnc, dpb, dpc,
}
