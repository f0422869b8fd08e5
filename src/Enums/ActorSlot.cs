// Animators[0..9] of the officials: 5 slots and their mirrors (+5); bcl, bcm, bcq, bcr sit on chairs: the side judges
// 3, 4, 8, 9, that the chairs (LineJudgeSpares, judgeIndex = k % 2 + k / 2 * 5 + 3, b/n/CCourt.cs:179) stand under.
internal enum ActorSlot
{
	bcl = 3, bcm = 4, bcq = 8, bcr = 9,
}
