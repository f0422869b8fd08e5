// The players' evolution over the career (the player bank, n.CPlayerBnk), once per PlayWeek after the calendar has
// moved: on the first week of a year (Calendar.Week 0, GetYearStartDay's -7) each player's finished year is ranked,
// he ages a year (UpdateAgeStatus), his physical potential decays past the peak age (RefreshPotential ->
// ApplyAgeDecay) and his skills are solved again from the year's rank (RecalculateSkills).
internal partial class TournamentData
{
	internal void SeasonStep()
	{
		if (this.Calendar.Week != 0)
			return;
		int year = this.Calendar.GetYear();
		for (int i = 0; i < this.ActiveCount; i++)
		{
			n.CPlayerBnk bank = this.sb(i);
			this.CloseRankYear(bank, this.GetPlayer(i).GetRank(0, TourKind.Senior) + 1, year);
			bank.UpdateAgeStatus(year);
			bank.RefreshPotential(false);
			bank.RecalculateSkills(-2, -1f);
		}
	}

	// The ranks per year from the first one (Calendar[4]), Calendar[5] of them (GetYearRank): the finished year gets
	// the player's rank (Pos + 1; -1: unranked, as GetYearRank skips it), the new year starts from it.
	private void CloseRankYear(n.CPlayerBnk bank, int rank, int year)
	{
		int index = year - bank.Calendar[4];
		if (index < 1)
			return;
		if (bank.RankPerYear == null || bank.RankPerYear.Length <= index)
			System.Array.Resize(ref bank.RankPerYear, index + 1);
		for (int y = bank.Calendar[5]; y < index - 1; y++)
			bank.RankPerYear[y] = -2f;
		bank.RankPerYear[index - 1] = bank.RankPerYear[index] = rank > 0 ? rank : -1f;
		bank.Calendar[5] = (short)(index + 1);
	}
}
