internal abstract partial class CGameSys
{
	// The match is over (or a team gave up): it stops and the menus come back. Online, this side's ranking takes the
	// result against the other side's Elo (NW_Intern OtherELO): the Elo rule's expected score on the 400-point scale,
	// 32 points a game (the code holds no formula of its own), one game more.
	internal void OnMatchEnd()
	{
		if (NetBase.kio == NetBase.EStatus.kik)
		{
			n.CCourt court = CGameTe.Court;
			int elo = Telemetry.SaveStore.GetInt("OnlineRanking", "Elo", 1000, true);
			// Example: Elo 1000 against 1200 gives expected = 1 / (1 + 10^0.5) ≈ 0.24, so a win
			// adds round(32 × 0.76) = 24 and a loss takes round(32 × -0.24) = -8.
			float expected = 1f / (1f + UnityEngine.Mathf.Pow(10f, (Telemetry.SaveStore.GetInt("NW_Intern", "OtherELO", 1000, true) - elo) / 400f));
			// won is 1 when this side's DoubleFaults entry has reached HomeSide (set from
			// Match/Sets in StartMatch); otherwise it is 0.
			int won = Telemetry.Index(court.DoubleFaults[Telemetry.dkk(NetBase.IsHost)] >= court.HomeSide);
			this.SubmitOnlineResult(elo + UnityEngine.Mathf.RoundToInt(32f * (won - expected)), Telemetry.SaveStore.GetInt("OnlineRanking", "NbGame", 0, true) + 1, Telemetry.SaveStore.GetInt("OnlineRanking", "NbGiveUp", 0, true));
		}
		// Stop runs online and off, after the result is submitted.
		this.Stop(null);
	}
}
