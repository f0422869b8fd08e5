// Game phase (CGameTe.faw/fax); bfz is the normal running phase.
internal enum Cue
{
	bfy, bfz, bga, bgb, bgc, bgd, bge,
}
