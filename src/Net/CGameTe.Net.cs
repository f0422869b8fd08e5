// The game's online session: FixedStep steps it (exx.UpdateInterface) in an online match.
internal partial class CGameTe
{
	/// <summary>
	/// One session object for the whole process.
	/// </summary>
	internal static PeerSync exx = new PeerSync();

	// Unity's first call: hosts ("-host [port]") or joins ("-join address[:port]") when the command line says so.
	private void Awake()
	{
		exx.Launch(System.Environment.GetCommandLineArgs(), this);
	}

	// Each frame of an online match: a step that waited for the other side's inputs (UpdateInterface gave false, which
	// stopped the match: eyk) is tried again; when the other side has left (its Quit, or the connection lost: fad is
	// then this side's + 1), this side takes the quit penalty's ranking and the match stops.
	private void UpdateOnlineMatch()
	{
		if (CGameSys.m_Menu != gp.None || Court.aes == Difficulty2.xs || Court.aes == Difficulty2.xt)
		{
			return;
		}
		if (CGameTe.fad == Telemetry.dkk(NetBase.IsHost) + 1)
		{
			// Cleared first so the penalty is taken once.
			CGameTe.fad = 0;
			CGameTe.ApplyQuitPenalty();
			this.Stop(null);
		}
		else if (PeerSync.IsPaused && NetBase.kio == NetBase.EStatus.kik)
		{
			CGameTe.eyk = true;
		}
	}
}
