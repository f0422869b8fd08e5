// Price/fee tier: dki..dkl step down to dkc..dkf (CGame.ToNextTier); coaches draw 1-5.
internal enum PriceBand
{
	None = -1, dkb, dkc, dkd, dke, dkf, dki = 7, dkj, dkk, dkl,
	Band1 = 11, Band2, Band3, Band4, Band5, Band6, Coach,
}
