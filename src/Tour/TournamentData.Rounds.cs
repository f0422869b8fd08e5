internal partial class TournamentData
{
	// Plays the draw's next round on a day its day pattern sets (the rounds left on the last day of the week):
	// the better player by skills wins more often, each loser goes out with its round (HandleRoundLoss) and its
	// prize money. Round counts the rounds left (TryAdvanceRound reads NbRound - Round as the round being played,
	// Assembly-CSharp/TournamentData.cs:981-1000); the finished draw is archived (SaveBracket).
	// False when the round has the human player's match without its result (WaitsForHumanMatch): the week waits.
	private bool PlayDay(int slot, int day)
	{
		Bracket bracket = this.Brackets2[slot][0];
		this.GetPlannedMatchCounts(slot, 0, out int first, out int last, day);
		for (bool play = first < last || day == DaysPerWeek; play && bracket.Round > 0; play = day == DaysPerWeek)
		{
			if (this.WaitsForHumanMatch(slot))
				return false;
			this.PlayRound(slot, bracket.NbRound - bracket.Round);
			bracket.Round--;
			this.TryAdvanceRound(slot, 0);
			if (bracket.Round == 0)
				this.SaveBracket(bracket, 0);
		}
		return true;
	}

	private void PlayRound(int slot, int round)
	{
		Bracket bracket = this.Brackets2[slot][0];
		Tournament tournament = this.SelectBank(bracket.BnkNum);
		for (int m = 0; m < bracket.NbMatch >> round; m++)
		{
			int index = bracket.Entrants[round] + m;
			MatchResult match = bracket.Match[index];
			// TryEnterMatch gives the player back, or -7 when he is injured (a walkover; TournamentData.cs:282-289)
			int first = this.TryEnterMatch(match.Player[0], slot, 0, index * 2), second = this.TryEnterMatch(match.Player[1], slot, 0, index * 2 + 1);
			match.Wo = first != match.Player[0] || second != match.Player[1];
			match.Winner = (sbyte)(second < 0 || (first >= 0 && NextFloat() * (this.MatchScore(first) + this.MatchScore(second)) < this.MatchScore(first)) ? 0 : 1);
			// The human player's match played (or its score given): its result.
			if (!match.Wo && this.IsCurrentMatch(match) && this.CurrentResult.Winner != -1)
			{
				match.Winner = this.CurrentResult.Winner;
				for (int set = 0; set < match.Score.Length; set++)
					ArrayUtil.cih<sbyte>(match.Score[set], this.CurrentResult.Score[set], 0);
				this.CurrentResult.Reset();
			}
			int winner = match.Player[match.Winner], loser = match.Player[match.Winner ^ 1];
			this.EndRun(tournament, loser, bracket.NbRound - round, match.Wo);
			bracket.SetPlayer(bracket.Entrants[round + 1] * 2 + m, winner);
			if (round + 1 == bracket.NbRound)
				this.EndRun(tournament, winner, 0, false);
		}
	}
}
