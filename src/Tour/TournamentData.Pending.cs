internal partial class TournamentData
{
	// The human player's match that the week waits for (PlayRound stops at it): its draw slot and match index (-1: none).
	internal int PendingSlot = -1, PendingIndex = -1;

	// The players of the human player's pending match, or null when none is pending.
	internal int[] GetPendingMatch()
	{
		if (this.PendingSlot < 0)
			return null;
		MatchResult match = this.Brackets2[this.PendingSlot][0].Match[this.PendingIndex];
		return new int[] { match.Player[0], match.Player[1] };
	}

	// The human player's pending match was played on the court: its winner and its sets' games go into its draw
	// (MatchResult.Score[set][player]), where PlayRound takes them when the week goes on.
	internal void SetPendingResult(n.CCourt court)
	{
		MatchResult match = this.Brackets2[this.PendingSlot][0].Match[this.PendingIndex];
		match.Winner = (sbyte)(court.DoubleFaults[0] >= court.HomeSide ? 0 : 1);
		for (int set = 0; set <= court.CurrentSet2 && set < match.Score.Length; set++)
		{
			match.Score[set][0] = (sbyte)court.SetScores[set][0];
			match.Score[set][1] = (sbyte)court.SetScores[set][1];
		}
		this.PendingSlot = -1;
	}
}
