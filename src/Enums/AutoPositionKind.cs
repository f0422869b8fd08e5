// Player auto-positioning level (0 = off).
internal enum AutoPositionKind : byte
{
	dpe = 1, dqb,
}
