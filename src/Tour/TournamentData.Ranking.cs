using System.Collections;

// The players' weekly results and the singles standings made from them. A player's results are his bank's
// CourtTiles[compet][weeks ago] (index 0 = this week: RecalculateStandings writes the week's position at [0] and,
// once the week was archived ahead, at [1], internal/TournamentData.cs:1437, 1483-1495; GetNextRoundIndex counts
// weeks back from WeekSlot, CGame.cs:397-410): PointsWon = the tournament, LostRound = the round lost (0 = the
// winner, as IsActiveInTournament and WritePalmares read it, Assembly-CSharp/TournamentData.cs:176, 969),
// Points[tour][entry, race] = the ranking points (RecalculateStandings adds Points + Faults, :1300).
internal partial class TournamentData
{
	// A new week for every player's results (ArchiveCareer), unless his entry has already archived it
	// (CareerArchived, PlaceEntry TournamentData.cs:396); done at the start of the week. A result stays in the
	// tournament's last week (Week + Sets - 1), where GetNextRoundIndex and WritePalmares look for it
	// (CGame.cs:397, Assembly-CSharp/TournamentData.cs:173): last week's result of a tournament still on moves on.
	private void StartWeekResults()
	{
		for (int i = 0; i < this.Players2.Length; i++)
		{
			for (int k = 0; k < 2; k++)
			{
				if (this.Players2[i].Compet[k].CareerArchived)
				{
					// Clearing the flag means the week is skipped only once, and the following
					// week archives as usual.
					this.Players2[i].Compet[k].CareerArchived = false;
					continue;
				}
				this.ArchiveCareer(i, false, k);
				global::MatchState[] weeks = this.sb(i).CourtTiles[k];
				// A negative PointsWon means no tournament in that week's entry.
				Tournament last = weeks[1].PointsWon < 0 ? null : this.Tournaments[weeks[1].PointsWon];
				// Weeks since the tournament's start, minus one for last week. The +52 % 52
				// handles a start late in the previous year. For example, a tournament in week 10
				// with Sets 2 ends in week 11. In week 11 this gives 1 - 1 = 0 < 1, so the result
				// moves on. In week 12 it gives 1 < 1, which is false, so it stays.
				if (last != null && (this.Calendar.Week - last.Week + 52) % 52 - 1 < last.Sets[k] - 1)
					Telemetry.dkh(ref weeks[0], ref weeks[1]);
			}
		}
	}

	// Writes the result of each player of a played singles draw as this week's entry (pushing back a result moved
	// into this week, StartWeekResults): the round lost (Compet.LostRound, HandleRoundLoss) and its ranking points,
	// Rankings[tour][period][qualif][round lost] where the first round takes index 7 (LoadDrawState,
	// imported/.../TournamentData.cs:551-560).
	private void RecordWeekResults(int slot)
	{
		Bracket bracket = this.Brackets2[slot][0];
		Tournament tournament = this.SelectBank(bracket.BnkNum);
		CategoryInfo category = this.Categories[tournament.Category];
		int tour = (int)category.Tour;
		for (int i = 0; i < bracket.Draw; i++)
		{
			int player = bracket.GetPlayer(i);
			// This skips empty slots (player < 0) and players with no round lost recorded.
			int lost = player < 0 ? -1 : this.GetPlayer(player).Compet[0].LostRound;
			if (lost < 0)
				continue;
			global::MatchState[] weeks = this.sb(player).CourtTiles[0];
			if (weeks[0].PointsWon != -1)
				Telemetry.dkh(ref weeks[0], ref weeks[1]);
			global::MatchState week = weeks[0];
			week.PointsWon = (short)tournament.Num;
			week.Partner = -1;
			week.LostRound = (sbyte)lost;
			for (int period = 0; period < 2; period++)
				week.Points[tour][period] = category.Rankings[tour][period][bracket.Qualif ? 1 : 0][lost >= bracket.NbRound ? 7 : lost];
			// A squad's player keeps his whole career's results by year and week, read by WritePalmares (Schedules
			// [compet][week + year * 52], week = Week + Sets - 2, Assembly-CSharp/TournamentData.cs:173-175).
			int at = tournament.Week + tournament.Sets[0] - 2 + this.Calendar.YearIndex * 52;
			// Only human players keep this history, and only when the index falls inside
			// Schedules[0].
			if (this.GetPlayer(player).Human && at >= 0 && at < this.GetTourDraw(this.GetPlayer(player)).Schedules[0].Length)
				this.GetTourDraw(this.GetPlayer(player)).Schedules[0][at].CopyFrom(week);
		}
	}

	// The singles standings of a tour, as RecalculateStandings makes the doubles' (internal/TournamentData.cs:1045):
	// per period (0: the ranking, over the last 52 weeks; 1: the race, over this year's Calendar.Week + 1 weeks)
	// a player's TotalPoint is the sum of his best NbBestTrn results of the tour's categories, not counting a
	// tournament still played (Played, LostRound 0); the players are sorted by points (SortSlots, rows
	// Grid[tour][0][period] of the players as the screens read them, PixelPerfect/TournamentData.cs:581), equal
	// points keep the previous order; Pos = Index = the place, Rank2 = the places won (NoRankValue: newly ranked),
	// and the week's entry keeps the place (Pos[tour][period], as Tournament.cs:746 reads it).
	internal void RankSingles(TourKind kind)
	{
		// The Junior key is used for every kind except Senior. 11 is the fallback value passed in.
		int maxBest = Telemetry.SaveStore.GetInt(this.TourNames[this.CurrentBank2], kind != TourKind.Senior ? "NbBestTrnJunior" : "NbBestTrn", 11, true);
		int count = this.GetPlayerCount(kind);
		// Sized for the longest period (52 weeks) and shared by all players. Only the first n
		// values of each player are used.
		int[] points = new int[52];
		for (int period = 0; period < 2; period++)
		{
			// For example, in week 9 the race covers 10 weeks (0 to 9).
			int weeks = period == 0 ? 52 : System.Math.Min(52, this.Calendar.Week + 1);
			for (int i = 0; i < MaxSlots; i++)
			{
				// Slots past count get -1 so the sorted rows end with empty entries.
				int player = i < count ? this.ActiveIndices[i] : -1;
				this.DrawResultsTable[0][i].Grid[(int)kind][0][period] = player;
				if (player < 0)
					continue;
				global::MatchState[] results = this.sb(player).CourtTiles[0];
				int n = 0;
				for (int k = 0; k < weeks; k++)
				{
					global::MatchState result = results[k];
					if (result.PointsWon != -1 && this.Categories[this.Tournaments[result.PointsWon].Category].Tour == kind && !(result.Has(global::MatchState.ContractFlag.Played) && result.LostRound == 0))
						points[n++] = result.Points[(int)kind][period] + result.Faults[(int)kind][period];
				}
				// Sorts ascending over the first n only, so the best results sit at the end.
				System.Array.Sort(points, 0, n);
				int total = 0;
				// For example, with n = 15 and maxBest = 11, j runs from 14 down to 4. With n
				// below maxBest, all results are summed.
				for (int j = n - 1; j >= 0 && j >= n - maxBest; j--)
					total += points[j];
				PlayerRank rank = this.GetPlayer(player).Compet[0].Rank[(int)kind][period];
				rank.TotalPoint = (ushort)total;
				// Until the loop below, Rank2 holds the previous place. PointsComparer reads it to
				// break ties.
				rank.Rank2 = rank.Pos;
			}
			this.SortSlots(kind, 0, period, new PointsComparer { Data = this });
			for (int pos = 0; pos < count; pos++)
			{
				int player = this.DrawResultsTable[0][pos].Grid[(int)kind][0][period];
				PlayerRank rank = this.GetPlayer(player).Compet[0].Rank[(int)kind][period];
				// For example, a player previously 12th and now 9th gets Rank2 = 3. A previous
				// place of -1 gives NoRankValue.
				rank.Rank2 = rank.Rank2 == -1 ? (short)NoRankValue : (short)(rank.Rank2 - pos);
				rank.Pos = rank.Index = (short)pos;
				// Only this week's entry [0] records the place.
				this.sb(player).CourtTiles[0][0].Pos[(int)kind][period] = (short)pos;
			}
		}
	}

	// Orders players (SortSlots' rows) by the points of SortTour's period SortRound, most first, then by their
	// previous place (Rank2 before the sort; unranked last).
	private class PointsComparer : IComparer
	{
		internal TournamentData Data;

		public int Compare(object x, object y)
		{
			PlayerRank a = this.Data.GetPlayer((int)x).Compet[SortStep].Rank[(int)SortTour][SortRound];
			PlayerRank b = this.Data.GetPlayer((int)y).Compet[SortStep].Rank[(int)SortTour][SortRound];
			// b is compared before a, so higher points come first.
			int order = b.TotalPoint.CompareTo(a.TotalPoint);
			if (order == 0)
				order = (a.Rank2 < 0 ? int.MaxValue : a.Rank2).CompareTo(b.Rank2 < 0 ? int.MaxValue : b.Rank2);
			// The final tie-break on player index makes the order total, independent of the sort
			// algorithm.
			return order != 0 ? order : ((int)x).CompareTo((int)y);
		}
	}
}
