internal enum SteerState
{
	dfa, dfb, dfc, dfd,
}
