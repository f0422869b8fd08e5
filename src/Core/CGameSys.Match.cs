internal abstract partial class CGameSys
{
	// The match is over (or a team gave up): it stops and the menus come back.
	internal void OnMatchEnd()
	{
		this.Stop(null);
	}
}
