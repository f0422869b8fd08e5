// The game's online session: FixedStep steps it (exx.UpdateInterface) in an online match.
internal partial class CGameTe
{
	internal static PeerSync exx = new PeerSync();

	// Unity's first call: hosts ("-host [port]") or joins ("-join address[:port]") when the command line says so.
	private void Awake()
	{
		exx.Launch(System.Environment.GetCommandLineArgs(), this);
	}
}
