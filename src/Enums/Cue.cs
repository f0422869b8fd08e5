// Game phase (CGameTe.faw/fax): bfz (0) is the normal running phase, the others fast-forward (faw != 0);
// bfy keeps the phase (BeginPhase only sets its flags).
internal enum Cue
{
	bfy = -1, bfz, bga, bgb, bgc, bgd, bge,
}
