// Player style (CPlayerBnk.Style, StyleOffsets index) and the tiers of GetTierByRoll.
internal enum Condition
{
	None = -1, hn, eew, eil, eim, Defensive,
	Level1 = 10, Level2, Level3, Level4, Level5, Level6, Level7, Level8,
}
