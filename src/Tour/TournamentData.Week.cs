using UnityEngine;

internal partial class TournamentData
{
	// The week the tour's thread plays once CanAdvanceWeek lets it (RunTourLoop): the singles knockout tournaments
	// starting this week are drawn, then played day by day (a round on each day its draw's day pattern gives,
	// GetPlannedMatchCounts), each player's result is the week's entry of his results, the standings (the
	// doubles' and the singles') are made from them and the calendar moves a week on.
	// A human player's match stops the week on its day (the match waits to be played, CheckWeekPlayed); the next
	// call goes on from that day.
	internal void PlayWeek()
	{
		bool resumed = this.Calendar.DayOfWeek > 0;
		// The year's draw archive is made before a draw is saved in it (SaveBracket asserts it, APK/.../TournamentData.cs:357-361).
		if (this.CrcCache[this.Calendar.YearIndex] == null)
			this.AccumulateCrc(this.Calendar.GetYear(), this.Calendar.StartYear, 1, this.archiveMasks[this.CurrentBank2], true, -1);
		if (!resumed)
			this.StartWeekResults();
		int draws = 0;
		for (int t = 0; t < this.TournamentCount && draws < BracketSize; t++)
		{
			Tournament tournament = this.SelectBank(t);
			BankMode mode = this.Categories[tournament.Category].bvw;
			if (tournament.Week == this.Calendar.Week && tournament.Draw[0] >= 2 && (mode == BankMode.None || mode == BankMode.Fixed))
			{
				if (!resumed)
				{
					this.dayPlayed[draws] = 0;
					this.PlayDraw(draws, t);
				}
				draws++;
			}
		}
		for (int day = UnityEngine.Mathf.Max(1, this.Calendar.DayOfWeek); day <= DaysPerWeek; day++)
		{
			this.Calendar.DayOfWeek = day;
			for (int slot = 0; slot < draws; slot++)
			{
				if (this.dayPlayed[slot] == day)
					continue;
				if (!this.PlayDay(slot, day))
					return;
				this.dayPlayed[slot] = day;
			}
		}
		for (int slot = 0; slot < draws; slot++)
			this.RecordWeekResults(slot);
		this.RecalculateStandings(TourKind.Senior);
		this.RankSingles(TourKind.Senior);
		this.WeekUpkeep();
		if (++this.Calendar.Week >= 52)
		{
			this.Calendar.Week = 0;
			this.Calendar.YearIndex++;
		}
		this.Calendar.DayOfWeek = 0;
		this.Calendar.UpdateWeekSlot();
		this.SeasonStep();
	}

	// Draws a tournament from the best-ranked free players (GenerateDraw); its rounds are played by PlayDay.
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
	}

	private float MatchScore(int player)
	{
		n.CPlayerBnk bank = this.sb(player);
		return Mathf.Max(1f, this.zq(bank, 0, null, 0f, null, false, 0) + this.zp(bank, 0, null) + this.zt(bank, 0, null, 0f, null, null, 0f, 0));
	}

	// A player out of the tournament (injured: with the medical exemption, HandleRoundLoss TournamentData.cs:549-552).
	private void EndRun(Tournament tournament, int player, int lostRound, bool injured)
	{
		if (player < 0)
			return;
		this.HandleRoundLoss(player, 0, lostRound, false, injured);
		this.PayPlayerIncome(this.GetPlayer(player), this.CalculatePrizeMoney(tournament, false, 0, lostRound), tournament.Category);
	}
}
