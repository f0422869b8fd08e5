// Sound/action codes played through CGameTe.PlayAction; scripts see (int)code - 3.
internal enum ActionCode
{
	None = 0, Blocked = 1,
	ServeLeft = 3, ServeRight, SwipeLeft, SwipeRight, LobLeft, LobRight, DropLeft, DropRight,
	we = 13, wf, wg, wh, wi,
	xk = 45, xn = 48,
}
