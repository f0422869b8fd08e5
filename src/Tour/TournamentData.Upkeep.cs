// The weekly upkeep of the squads' players and staff, once per PlayWeek: after the week's tournaments, before the
// calendar moves (it charges and judges the week just played, Calendar.Week still being that week).
internal partial class TournamentData
{
	internal void WeekUpkeep()
	{
		// The weeks played: UpdateTravelState / UpdateFormAndMood stamp it (RankSum, SlotC) and count weeks from it.
		this.Calendar.Remaining++;
		bool yearEnd = this.Calendar.Week + 1 >= 52;
		foreach (CoachData squad in this.Squads)
		{
			for (int i = 0; i < squad.NbPlayers; i++)
			{
				CoachData.PlayerState state = squad.Players[i];
				PlayerState player = this.GetPlayer(state.TourNum);
				// A week without a tournament nor the coach center is spent at home: no hotel (SettleCoachCosts skips
				// and clears HasBye) and the weeks away end (UpdateTravelState).
				state.HasBye = !player.InCoachCenter && !this.PlaysThisWeek(player);
				if (state.HasBye)
					this.UpdateTravelState(player);
				// A junior of age 18 plays his last junior year (CPlayerBnk.UpdateAgeStatus): older next year, his
				// junior entries go.
				if (yearEnd && this.sb(state.TourNum).GetAge(false) >= 18)
					this.ClearWorldTourEntries(player);
			}
			squad.SettleAllPayments();
		}
		this.SettleCoachCosts();
		foreach (CoachData squad in this.Squads)
			for (int i = 0; i < squad.NbPlayers; i++)
				this.UpdateFormAndMood(squad.Players[i].TourNum);
	}

	// Whether a player is in the draw of a tournament running this week (its Week to Week + NbWeek - 1, Sets = NbWeek).
	private bool PlaysThisWeek(PlayerState player)
	{
		for (int k = 0; k < 2; k++)
		{
			if (player.Compet[k].Placing == -1)
				continue;
			Bracket bracket = this.Brackets2[player.Compet[k].Placing][k];
			if (bracket.BnkNum == -1)
				continue;
			Tournament tournament = this.SelectBank(bracket.BnkNum);
			if (tournament.Week > this.Calendar.Week || this.Calendar.Week >= tournament.Week + tournament.Sets[k])
				continue;
			// In the draw, or a doubles partner (as ApplySeedSwaps looks for him, csharp/.../TournamentData.cs:622).
			for (int slot = 0; slot < bracket.NbMatch * 2; slot++)
				if (bracket.GetPlayer(slot) == player.TourNum || (k == 1 && bracket.Partner[slot] == player.TourNum))
					return true;
		}
		return false;
	}
}
