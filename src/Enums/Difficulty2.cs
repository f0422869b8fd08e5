// Match state (CCourt.aes); ordered: >= xr once the point is over.
internal enum Difficulty2
{
	xo, xp, Rally, xr, xs, xt, xu, xv, Abandoned, Disconnected, Easy, Lowest,
}
