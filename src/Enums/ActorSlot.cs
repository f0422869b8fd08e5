// Animators[0..9] of the officials: 5 slots and their mirrors (+5); bcl, bcm, bcq, bcr sit on chairs.
internal enum ActorSlot
{
	bcl, bcm, bcq = 5, bcr,
}
