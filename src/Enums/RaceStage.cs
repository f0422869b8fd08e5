// CGameTe.ezj ini value.
internal enum RaceStage
{
	bhm = 1, bhn,
}
