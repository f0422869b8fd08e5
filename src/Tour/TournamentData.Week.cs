using UnityEngine;

internal partial class TournamentData
{
	// The week the tour's thread plays once CanAdvanceWeek lets it (RunTourLoop): the singles knockout tournaments
	// starting this week are drawn and played out, the standings are recomputed and the calendar moves a week on.
	internal void PlayWeek()
	{
		int slot = 0;
		for (int t = 0; t < this.TournamentCount && slot < BracketSize; t++)
		{
			Tournament tournament = this.SelectBank(t);
			BankMode mode = this.Categories[tournament.Category].bvw;
			if (tournament.Week == this.Calendar.Week && tournament.Draw[0] >= 2 && (mode == BankMode.None || mode == BankMode.Fixed))
				this.PlayDraw(slot++, t);
		}
		this.RecalculateStandings(TourKind.Senior);
		this.WeekUpkeep();
		if (++this.Calendar.Week >= 52)
		{
			this.Calendar.Week = 0;
			this.Calendar.YearIndex++;
		}
		this.Calendar.DayOfWeek = 0;
		this.Calendar.UpdateWeekSlot();
	}

	// Draws a tournament from the best-ranked free players (GenerateDraw) and plays its rounds: the better player
	// by skills wins more often, each loser goes out with its round (HandleRoundLoss) and its prize money.
	private void PlayDraw(int slot, int t)
	{
		Tournament tournament = this.SelectBank(t);
		Bracket bracket = this.Brackets2[slot][0];
		bracket.Reset();
		bracket.BnkNum = (short)t;
		bracket.Competition = 0;
		bracket.Qualif = false;
		bracket.Draw = tournament.Draw[0];
		bracket.NbMatch = (short)(bracket.Draw / 2);
		bracket.NbRound = bracket.Round = tournament.NbRound[0];
		int[] entries = new int[MaxDrawSize + 1];
		ArrayUtil.Fill(entries, -1, -1);
		int count = 0;
		for (int i = 0; i < this.ActiveCount && count < bracket.Draw; i++)
		{
			PlayerState player = this.GetPlayer(i);
			if (player == null || player.Incapacitated || player.Seed != -1)
				continue;
			player.Seed = bracket.BnkNum;
			player.Compet[0].Placing = (sbyte)slot;
			player.Compet[0].Playing = true;
			player.Compet[0].LostRound = -1;
			player.Compet[0].Seed = -2;
			bracket.SetPlayer(count, i);
			entries[count++] = i;
		}
		this.GenerateDraw(slot, entries, 0);
		for (int round = 0; round < bracket.NbRound; round++)
		{
			for (int m = 0; m < bracket.NbMatch >> round; m++)
			{
				MatchResult match = bracket.Match[bracket.Entrants[round] + m];
				int first = match.Player[0], second = match.Player[1];
				match.Winner = (sbyte)(second < 0 || (first >= 0 && NextFloat() * (this.MatchScore(first) + this.MatchScore(second)) < this.MatchScore(first)) ? 0 : 1);
				int winner = match.Player[match.Winner], loser = match.Player[match.Winner ^ 1];
				this.EndRun(tournament, loser, bracket.NbRound - round);
				bracket.SetPlayer(bracket.Entrants[round + 1] * 2 + m, winner);
				if (round + 1 == bracket.NbRound)
					this.EndRun(tournament, winner, 0);
			}
		}
		bracket.Round = 0;
		this.SaveBracket(bracket, 0);
	}

	private float MatchScore(int player)
	{
		n.CPlayerBnk bank = this.sb(player);
		return Mathf.Max(1f, this.zq(bank, 0, null, 0f, null, false, 0) + this.zp(bank, 0, null) + this.zt(bank, 0, null, 0f, null, null, 0f, 0));
	}

	private void EndRun(Tournament tournament, int player, int lostRound)
	{
		if (player < 0)
			return;
		this.HandleRoundLoss(player, 0, lostRound);
		this.PayPlayerIncome(this.GetPlayer(player), this.CalculatePrizeMoney(tournament, false, 0, lostRound), tournament.Category);
	}
}
