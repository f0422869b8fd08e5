internal abstract partial class CGameSys
{
	// A team gave up: the match stops (and is left for the menus).
	internal void OnMatchEnd()
	{
		this.Stop(null);
	}
}
