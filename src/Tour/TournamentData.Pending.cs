internal partial class TournamentData
{
	// The day each draw last played (PlayWeek goes on from a human's match without playing a draw's day twice).
	private int[] dayPlayed = new int[BracketSize];

	// Whether the round the draw plays next has the human player's match (not a walkover, TryEnterMatch) and its
	// result isn't given yet: it becomes the current match (CurrentResult: its players and round, no winner;
	// ParseScoreString or the court gives the result), for which the week waits.
	private bool WaitsForHumanMatch(int slot)
	{
		Bracket bracket = this.Brackets2[slot][0];
		int round = bracket.NbRound - bracket.Round;
		for (int m = 0; m < bracket.NbMatch >> round; m++)
		{
			int index = bracket.Entrants[round] + m;
			MatchResult match = bracket.Match[index];
			if (!this.IsHuman(match.Player[0]) && !this.IsHuman(match.Player[1]) || this.IsCurrentMatch(match) && this.CurrentResult.Winner != -1
				|| this.TryEnterMatch(match.Player[0], slot, 0, index * 2) != match.Player[0] || this.TryEnterMatch(match.Player[1], slot, 0, index * 2 + 1) != match.Player[1])
				continue;
			this.CurrentResult.Reset();
			this.CurrentResult.Player[0] = match.Player[0];
			this.CurrentResult.Player[1] = match.Player[1];
			this.CurrentResult.Round = (sbyte)round;
			return true;
		}
		return false;
	}

	private bool IsCurrentMatch(MatchResult match)
	{
		return this.CurrentResult.Player[0] == match.Player[0] && this.CurrentResult.Player[1] == match.Player[1];
	}

	// The players of the human player's match that waits to be played, or null when none waits.
	internal int[] GetPendingMatch()
	{
		if (this.CurrentResult.Player[0] == -1 || this.CurrentResult.Winner != -1)
			return null;
		return new int[] { this.CurrentResult.Player[0], this.CurrentResult.Player[1] };
	}

	// The court's score so far into the current match's result: each set's games (and a tie-break's loser's points),
	// the set being played too when the match goes on (saved mid-way, Stop("SaveMatch")).
	internal void TakeScore(n.CCourt court, bool ongoing)
	{
		for (int set = 0; set < this.CurrentResult.Score.Length; set++)
		{
			sbyte[] score = this.CurrentResult.Score[set];
			bool played = set < court.CurrentSet2 || set == court.CurrentSet2 && (ongoing || court.SetScores[set][0] + court.SetScores[set][1] > 0);
			score[0] = (sbyte)(played ? court.SetScores[set][0] : -1);
			score[1] = (sbyte)(played ? court.SetScores[set][1] : -1);
			score[2] = (sbyte)(played ? UnityEngine.Mathf.Max(court.PenaltyTable[set][0], court.PenaltyTable[set][1]) : -1);
		}
	}

	// A saved match's score back on the court (its result loaded by LoadMatch): the sets' games, the tie-breaks'
	// points, the sets won, the set being played (the last one) and its server; nothing for a match not begun.
	internal void GiveScore(n.CCourt court)
	{
		int games = 0;
		for (int set = 0; set < this.CurrentResult.Score.Length && this.CurrentResult.Score[set][0] >= 0; set++)
		{
			sbyte[] score = this.CurrentResult.Score[set];
			if (set > 0)
				court.DoubleFaults[Telemetry.Index(court.SetScores[set - 1][1] > court.SetScores[set - 1][0])]++;
			court.SetScores[set][0] = score[0];
			court.SetScores[set][1] = score[1];
			court.PenaltyTable[set][Telemetry.Index(score[0] > score[1])] = score[2];
			court.CurrentSet2 = set;
			games += score[0] + score[1];
		}
		court.PrevPrevPlayer = games & 1;
		court.PrevPlayer = court.PrevPrevPlayer ^ 1;
	}

	// The pending match was played on the court: each set's games (and a tie-break's loser's points) and the sets
	// won give its result (ApplyResult), which PlayRound takes when the week goes on.
	internal void SetPendingResult(n.CCourt court)
	{
		this.TakeScore(court, false);
		this.SetWins[0] = court.DoubleFaults[0];
		this.SetWins[1] = court.DoubleFaults[1];
		this.ApplyResult(this.CurrentResult, court.GiveUpTeam != -1);
	}
}
