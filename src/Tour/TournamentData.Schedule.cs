/*
 * Career scheduling and results logic for a tournament calendar, with two kinds of members. Some
 * are command handlers that read arguments from ResourceHandle.CommandArgs and write rank, streak,
 * title and parsed-score values into Telemetry.SaveStore sections. The rest are helpers that book
 * players into weekly tournaments, keep partner links symmetric, fill or advance brackets, and
 * decide whether the week may advance. Several helpers share scratch fields (PartnerSlots,
 * RankBetter, SeedBuffer, MatchPairs) and the booking tables PlayerAssignments and DrawCursors.
 * Bookings for human players live in their CoachData state, reached through GetTourDraw. Week
 * numbers there are 1-based slots from 1 to 52.
 */
#define UNITY_ASSERTIONS
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

internal partial class TournamentData
{
	/// <summary>
	/// Arguments are a target section name, a ScheduleKind and a count. For an end-of-game kind
	/// whose weights are not yet loaded, it first merges the leaderboards of sections 1 to 4 into
	/// sections[5]. It then finds where the player's ComputeStat score falls among the stored
	/// scores of sections[(int)kind] and writes that position as "HumanRank".
	/// </summary>
	internal void ComputeHumanRank(ResourceHandle.CommandArgs args)
	{
		// Indices 1 to 4 of this table are the source leaderboards and index 5 is the merged one,
		// as used below.
		string[] sections = (m_WTA ? WtaSlotPrefixes : SlotPrefixes);
		string section = args.hsj.fpn(0);
		int index;
		int stat = 0;
		ScheduleKind kind = (ScheduleKind)args.hsj.fpg(1);
		int count = args.hsj.fpg(2);
		// When kind casts to 0, PointWeights is passed to ArrayUtil.cib before the guard below
		// reads PointWeights[0].
		if (kind == 0)
		{
			ArrayUtil.cib<float>(PointWeights);
		}
		// A zero PointWeights[0] gates the merge. The loop below reloads the weights with a
		// default of 1, so the merge normally runs once until something zeroes the weights again.
		if (kind == ScheduleKind.EndOfGame && PointWeights[0] == 0f)
		{
			string[] names = new string[101];
			int[] scores = new int[100];
			int found = 0;
			for (index = 0; index < 6; index++)
			{
				// The weight keys come from SlotPrefixes even when m_WTA selected WtaSlotPrefixes
				// for the section names.
				PointWeights[index] = Telemetry.SaveStore.GetFloat(sections[5], SlotPrefixes[index], 1f);
			}
			// playerCount, default 25, bounds both how many entries are read from each source and
			// how many merged entries are written back.
			int playerCount = Telemetry.SaveStore.GetInt(sections[5], "EOG_NbPlayer", 25, true);
			for (int source = 1; source <= 4 && found < 100; source++)
			{
				for (index = 0; index < playerCount; index++)
				{
					// Entry keys are "n" for name and "s" for score, plus the 1-based index in two
					// digits. Index 0 gives "n01" and "s01".
					string key = "n" + (index + 1).ToString("D2");
					names[found] = Telemetry.SaveStore.GetString(sections[source], key, string.Empty);
					// An empty name is skipped without advancing found, so the same slot is reused
					// for the next name.
					if (names[found].Length == 0)
					{
						continue;
					}
					int other;
					// A name already kept (compared without case) was already totalled across
					// every source, so it is skipped here.
					for (other = 0; other < found; other++)
					{
						if (names[other].Equals(names[found], StringComparison.OrdinalIgnoreCase))
						{
							break;
						}
					}
					if (other < found)
					{
						continue;
					}
					key = "s" + (index + 1).ToString("D2");
					// The total is this source's score times its weight, plus the first matching
					// entry's score in each other source times that source's weight. For example,
					// 100 in source 1 at weight 1 and 50 in source 3 at weight 2 give 200. The
					// result is truncated to int.
					float total = Telemetry.SaveStore.GetInt(sections[source], key, 0, true) * PointWeights[source];
					for (other = 1; other <= 4; other++)
					{
						if (other == source)
						{
							continue;
						}
						for (int entry = 0; entry < playerCount; entry++)
						{
							key = "n" + (entry + 1).ToString("D2");
							if (names[found].Equals(Telemetry.SaveStore.GetString(sections[other], key, string.Empty), StringComparison.OrdinalIgnoreCase))
							{
								key = "s" + (entry + 1).ToString("D2");
								total += Telemetry.SaveStore.GetInt(sections[other], key, 0, true) * PointWeights[other];
								break;
							}
						}
					}
					scores[found] = (int)total;
					if (++found >= 100)
					{
						break;
					}
				}
			}
			// Every score is compared with each later one, and Telemetry.dkh is called on the
			// score pair and the name pair together, so names stay aligned with their scores.
			for (index = 0; index < found; index++)
			{
				for (int next = index + 1; next < found; next++)
				{
					if (scores[index] < scores[next])
					{
						Telemetry.dkh(ref scores[index], ref scores[next]);
						Telemetry.dkh(ref names[index], ref names[next]);
					}
				}
			}
			found = Mathf.Min(found, playerCount);
			// The merged section is opened with OpenRecord before its entries are written. Keys
			// are written through Localizer.MakeKey, while the reads above use raw keys.
			Telemetry.SaveStore.OpenRecord(sections[5], true, true);
			for (index = 0; index < found; index++)
			{
				string key = "n" + (index + 1).ToString("D2");
				Telemetry.SaveStore.SetString(sections[5], Localizer.MakeKey(key), names[index]);
				key = "s" + (index + 1).ToString("D2");
				Telemetry.SaveStore.SetDouble(sections[5], Localizer.MakeKey(key), scores[index]);
			}
		}
		int score = ComputeStat(kind, stat);
		// Scans stored scores from index count-1 down to 1 and stops at the first one greater than
		// the player's score. If none is greater, the loop leaves index at 0. Example: count 4,
		// s03=50, s02=80, score 60 stops at 2.
		for (index = count - 1; index > 0; index--)
		{
			string key = "s" + index.ToString("D2");
			int rankScore = Telemetry.SaveStore.GetInt(sections[(int)kind], key, 0, true);
			if (rankScore > score)
			{
				break;
			}
		}
		Telemetry.SaveStore.SetDouble(section, "HumanRank", index);
	}
	/// <summary>
	/// Arguments are player index, slot, period, tour (clamped to 0 or 1) and section. It copies
	/// three RankHistory values, picked by the third index 0, 1 and 2, into the section.
	/// </summary>
	internal void ReportStreaks(ResourceHandle.CommandArgs args)
	{
		int playerIndex = args.hsj.fpg(0);
		int slot = args.hsj.fpg(1);
		int period = args.hsj.fpg(2);
		TourKind tour = (TourKind)Mathf.Clamp(args.hsj.fpg(3), 0, 1);
		string section = args.hsj.fpn(4);
		CoachData.PlayerState streak = GetTourDraw(GetPlayer(playerIndex));
		Telemetry.SaveStore.SetDouble(section, "CurrentStreak", streak.RankHistory[(int)tour, period, 0, slot]);
		Telemetry.SaveStore.SetDouble(section, "BestStreak", streak.RankHistory[(int)tour, period, 1, slot]);
		Telemetry.SaveStore.SetDouble(section, "Cumulative", streak.RankHistory[(int)tour, period, 2, slot]);
	}
	/// <summary>
	/// For each tour (0, then 1 with a junior tag on Grand Slam titles) and each Gender value used
	/// as a category rank, it builds a won-titles string. It writes that string, the number of
	/// winning years and the category label into the section, then the count of distinct
	/// tournaments won.
	/// </summary>
	internal void WritePalmares(ResourceHandle.CommandArgs args)
	{
		int playerIndex = args.hsj.fpg(0);
		int slot = args.hsj.fpg(1);
		string section = args.hsj.fpn(2);
		PlayerState player = GetPlayer(playerIndex);
		CoachData.PlayerState state = (player.Human ? GetTourDraw(player) : null);
		int titleTotal = 0;
		global::MatchState[][] history = null;
		// Non-human players have no CoachData schedule, so their results are rebuilt per year.
		// LoadHistory fills Players, and week w is copied into slot 51-w of that year's array.
		if (!player.Human)
		{
			history = ArrayUtil.chr<global::MatchState>(Calendar.YearIndex + 1, 52, false);
			for (int year = 0; year <= Calendar.YearIndex; year++)
			{
				LoadHistory(playerIndex, year, slot);
				for (int week = 0; week < history[year].Length; week++)
				{
					history[year][52 - week - 1].CopyFrom(Players[week]);
				}
			}
		}
		for (int tour = 0; tour < 2; tour++)
		{
			string title = null;
			for (Gender rank = Gender.First; rank < Gender.Count; rank++)
			{
				int titleCount = 0;
				int winCount = 0;
				string list = string.Empty;
				for (int i = 0; i < TournamentCount; i++)
				{
					Tournament tournament = SelectBank(i);
					CategoryInfo category = Categories[(int)tournament.Category];
					// Only tournaments whose category matches this rank and tour and has a
					// Category2 are counted.
					if (category.TypeRank != rank || (int)category.Tour != tour || category.Category2 == null)
					{
						continue;
					}
					// For categories in BankMode.bpd, only the tournament whose DavisRound equals
					// Brackets[0].NbRound - 1 can count as a title.
					if (category.bvw == BankMode.bpd && tournament.DavisRound != Brackets[0].NbRound - 1)
					{
						continue;
					}
					// title is reset only once per tour. A rank with no matching tournament
					// therefore writes, under its "_n" key, the label left from the previous rank
					// of that tour, or null.
					title = category.Category2.fqa(false);
					if (tour == 1 && category.Category2.Id == "GrandSlam")
					{
						title = title + " (" + Localizer.ddo("JuniorTag", true, false) + ")";
					}
					int wins = 0;
					// Checks the schedule slot at Week + Sets[0] - 2. Week 10 with Sets[0] of 2
					// checks slot 10, and for humans each later year adds 52.
					int week = tournament.Week + tournament.Sets[0] - 2;
					for (int year = 0; year < Calendar.YearIndex + 1; year++)
					{
						global::MatchState result = (player.Human ? state.Schedules[slot][week + year * 52] : history[year][week]);
						// A year counts as a title when that slot's PointsWon equals this
						// tournament index, LostRound is 0, and the entry is not flagged
						// InProgress.
						if (result.PointsWon == i && result.LostRound == 0 && !result.Has(global::MatchState.ContractFlag.InProgress))
						{
							if (wins == 0)
							{
								if (titleCount != 0)
								{
									list += ", ";
								}
								// The first winning year opens "Name (yy" and later years append
								// ", yy", using the last two digits of StartYear + year,
								// zero-padded. The closing ")" is added after the year loop.
								list = list + $"{tournament.Name} ({(Calendar.StartYear + year) % 100:D2}";
								titleCount++;
							}
							else
							{
								list += $", {(Calendar.StartYear + year) % 100:D2}";
							}
							wins++;
							winCount++;
						}
					}
					if (wins != 0)
					{
						list += ")";
					}
				}
				// Keys look like "Palmares03" or "PalmaresJ03". If no title was found, -1 is
				// stored under the key instead of a list.
				string key = $"{((tour == 1) ? "PalmaresJ" : "Palmares")}{(int)rank:D2}";
				if (titleCount != 0)
				{
					Telemetry.SaveStore.SetString(section, Localizer.MakeKey(key), list);
					Telemetry.SaveStore.SetDouble(section, $"Nb{key}", winCount);
					titleTotal += titleCount;
				}
				else
				{
					Telemetry.SaveStore.SetDouble(section, Localizer.MakeKey(key), -1.0);
				}
				key += "_n";
				Telemetry.SaveStore.SetString(section, Localizer.MakeKey(key), title);
			}
		}
		// titleTotal sums distinct tournaments won, not the number of winning years.
		Telemetry.SaveStore.SetDouble(section, "NbTotalTitle", titleTotal);
	}
	/// <summary>
	/// Builds the 36-entry Config2 table and the two 18-entry category flag arrays, only while
	/// Config2 is null, so repeated calls keep the first values. Each entry of SingleCategories or
	/// DoubleCategories sets the flag at that category's index.
	/// </summary>
	internal void InitConfig()
	{
		if (Config2 == null)
		{
			Config2 = new float[36]
			{
				0f, 0f, 0f, 0f, 2.5f, 1.25f, 0f, 0f, 0f, 0f,
				0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f,
				0f, 0f, 20f, 100f, 20f, 0f, 15f, 0f, BonusPointsHigh, BonusPointsLow,
				5f, 0f, DefaultBonus, 100f, 25f, 0f
			};
			Assert.IsTrue(Config2.Length == 36);
			Assert.IsTrue(Counts.Length == 18);
			Assert.IsTrue(CategoryLabels.Length == 18);
			IsSingleCategory = new bool[18];
			for (int i = 0; i < SingleCategories.Length; i++)
			{
				IsSingleCategory[(int)SingleCategories[i]] = true;
			}
			IsDoubleCategory = new bool[18];
			for (int j = 0; j < DoubleCategories.Length; j++)
			{
				IsDoubleCategory[(int)DoubleCategories[j]] = true;
			}
		}
	}
	/// <summary>
	/// month is 1-based. Month 1 reads MonthDays[0], and the value is passed back to args through
	/// fpl.
	/// </summary>
	internal void SetRankFromTable(ResourceHandle.CommandArgs args)
	{
		int month = args.hsj.fpg(0);
		args.hsj.fpl(MonthDays[month - 1], -1);
	}
	/// <summary>
	/// Changes Score[4][2] only for the 128 match entries whose Winner is -1, in the given bracket
	/// or by default CurrentDraw.Schedule. Toggle XORs the value with -1, which flips 0 to -1 and
	/// -1 to 0, and returns. Any other mark stores its numeric value minus one, so a mark of 1
	/// stores 0.
	/// </summary>
	internal void SetUnfinishedWinners(WinnerMark mark, Bracket bracket = null)
	{
		if (bracket == null)
		{
			bracket = CurrentDraw.Schedule;
		}
		if (bracket != null)
		{
			int i;
			if (mark == WinnerMark.Toggle)
			{
				for (i = 0; i < 128; i++)
				{
					if (bracket.Match[i].Winner == -1)
					{
						bracket.Match[i].Score[4][2] ^= -1;
					}
				}
				return;
			}
			mark = mark - 1;
			for (i = 0; i < 128; i++)
			{
				if (bracket.Match[i].Winner == -1)
				{
					bracket.Match[i].Score[4][2] = (sbyte)mark;
				}
			}
		}
	}
	/// <summary>
	/// Acts only when CurrentDraw has a schedule and Rank3 is positive. ResolvePlayer may rewrite
	/// match through ref. The flag of that match is toggled only when no player (-1) is found
	/// there.
	/// </summary>
	internal void ApplyWinnerOverride(ResourceHandle.CommandArgs args)
	{
		if (CurrentDraw.Schedule == null)
		{
			return;
		}
		int column = args.hsj.fpg(0);
		int match = args.hsj.fpg(1);
		if (CurrentDraw.Rank3 > 0)
		{
			int player = ResolvePlayer(CurrentDraw.Schedule, column, CurrentDraw.MaxRound, ref match, CurrentDraw.Scroll);
			if (player == -1)
			{
				CurrentDraw.Schedule.Match[match].Score[4][2] ^= -1;
			}
		}
	}
	/// <summary>
	/// Skips non-digit characters from pos, parses the value starting at the first digit with
	/// Telemetry.dmo, then moves pos past the whole digit run. With no digit left it returns 0 and
	/// leaves pos at the end. On "6-4" from pos 0 it parses at 0 and leaves pos at 1.
	/// </summary>
	private static int ReadNextNumber(string text, ref int pos)
	{
		while (pos < text.Length)
		{
			if (text[pos] >= '0' && text[pos] <= '9')
			{
				int result = Telemetry.dmo(text, pos);
				while (++pos < text.Length && text[pos] >= '0' && text[pos] <= '9')
				{
				}
				return result;
			}
			pos++;
		}
		return 0;
	}
	/// <summary>
	/// Parses a typed score of up to five sets from the argument string. Which column each number
	/// fills depends on Config.Finished. The result is applied to CurrentResult only when the whole
	/// text was consumed and one side won more sets.
	/// </summary>
	internal void ParseScoreString(ResourceHandle.CommandArgs args)
	{
		string text = args.hsj.fpn(-1);
		if (CurrentResult != null && SetWins != null)
		{
			int pos = 0;
			int first = (Config.Finished ? 1 : 0);
			int second = (Config.Finished ? 0 : 1);
			sbyte[][] sets = ArrayUtil.chr<sbyte>(5, 3, true);
			int[] setsWon = new int[2];
			// -1 marks sets that were not parsed.
			ArrayUtil.Fill2D<sbyte>(sets, -1);
			int set;
			for (set = 0; set < 5 && pos < text.Length; set++)
			{
				sets[set][first] = (sbyte)ReadNextNumber(text, ref pos);
				sets[set][second] = (sbyte)ReadNextNumber(text, ref pos);
				// A 7-6 set reads a third number as the tiebreak loser's points. The winner gets
				// max(points + 2, 7), so "7-6 5" gives 7-5 and "7-6 10" gives 12-10. GameIndex
				// records whether the last parsed set had a tiebreak.
				if (Mathf.Max(sets[set][first], sets[set][second]) == 7 && Mathf.Min(sets[set][first], sets[set][second]) == 6)
				{
					sets[set][2] = (sbyte)ReadNextNumber(text, ref pos);
					int winner;
					int loser;
					if (sets[set][first] > sets[set][second])
					{
						winner = first;
						loser = second;
					}
					else
					{
						winner = second;
						loser = first;
					}
					Config.Score[winner] = Mathf.Max(sets[set][2] + 2, 7);
					Config.Score[loser] = sets[set][2];
					Config.GameIndex = 1;
				}
				else
				{
					Config.GameIndex = 0;
				}
				// Equal game counts end parsing without crediting that set.
				if (sets[set][first] == sets[set][second])
				{
					break;
				}
				if (sets[set][first] > sets[set][second])
				{
					setsWon[first]++;
				}
				else
				{
					setsWon[second]++;
				}
			}
			// pos reaching the end means no text was left over. A set-count difference of zero
			// leaves the current result untouched.
			if (pos == text.Length && Mathf.Abs(setsWon[0] - setsWon[1]) > 0)
			{
				for (int s = 0; s < sets.Length; s++) ArrayUtil.cih<sbyte>(CurrentResult.Score[s], sets[s], 0);
				ArrayUtil.cih<int>(SetWins, setsWon, 0);
				// RoundIndex is the last parsed set. The loop counter has already stepped one past
				// it, or stopped on a tied set.
				Config.RoundIndex = set - 1;
				ApplyResult(CurrentResult, false);
			}
		}
		// The argument text is reset to an empty string whether or not the score was applied.
		args.hsj.fpo(string.Empty, -1, false);
	}
	/// <summary>
	/// Uses the player's singles booking if placed, otherwise doubles. It returns true when that
	/// tournament's end week, Week + Sets[0], is after the given week. Week 20 with 2 sets gives
	/// 22, which is later than 21.
	/// </summary>
	internal bool HasPendingRoundAfter(int tour, int week)
	{
		PlayerState player = GetPlayer(tour);
		int type = ((player.Compet[0].Placing != -1) ? 0 : 1);
		if (player.Compet[type].Placing == -1)
		{
			return false;
		}
		Bracket bracket = Brackets2[player.Compet[type].Placing][type];
		Assert.IsTrue(player.Seed != -1);
		Assert.IsTrue(player.Seed == bracket.BnkNum);
		Tournament tournament = SelectBank(player.Seed);
		int endWeek = tournament.Week + tournament.Sets[0];
		return endWeek > week;
	}
	/// <summary>
	/// References below CountryOffset are checked against the doubles assignment and the
	/// pending-round rule. Higher ones are checked against the player's Seed. Assignments are
	/// stored as BnkNum + CountryOffset, so modulo CountryOffset compares bank numbers.
	/// </summary>
	internal MatchStatus GetMatchStatus(int tour, int reference)
	{
		if (reference == -1)
		{
			return MatchStatus.Selected;
		}
		PlayerState player = GetPlayer(tour);
		if (reference < CountryOffset)
		{
			if (PlayerAssignments[1][tour] != -1)
			{
				return MatchStatus.Locked;
			}
			if (PlayerAssignments[0][tour] % CountryOffset == reference)
			{
				return MatchStatus.Selected;
			}
			if (HasPendingRoundAfter(tour, Calendar.Week + 1))
			{
				return MatchStatus.Locked;
			}
			if (PlayerAssignments[0][tour] == -1)
			{
				return MatchStatus.Open;
			}
		}
		else if (PlayerAssignments[0][tour] % CountryOffset == reference - CountryOffset || PlayerAssignments[0][tour] == -1)
		{
			if (player.Seed == -1 || player.Seed == reference - CountryOffset)
			{
				if (PlayerAssignments[0][tour] == -1)
				{
					return MatchStatus.Open;
				}
				return MatchStatus.Selected;
			}
		}
		return MatchStatus.Locked;
	}
	/// <summary>
	/// Keeps the Partner links of both players in step. The call recurses once with fromRecursion
	/// set to write the reverse link. An old partner's link is cleared first. With autoRemove, that
	/// old partner also loses its Seed if not placed in singles and booked in a non-bpd category. A
	/// partner of -1 clears only this side.
	/// </summary>
	internal void SetPartner(int player, int partner, int index = 0, bool autoRemove = false, bool fromRecursion = false)
	{
		PlayerState state = GetPlayer(player);
		if (state.Partner[index] != partner)
		{
			if (state.Partner[index] != -1)
			{
				PlayerState previous = GetPlayer(state.Partner[index]);
				if (autoRemove && previous.Compet[0].Placing == -1 && previous.Seed != -1 && Categories[(int)Tournaments[previous.Seed].Category].bvw != BankMode.bpd)
				{
					previous.Seed = -1;
				}
				previous.Partner[index] = -1;
			}
			state.Partner[index] = (short)partner;
		}
		if (fromRecursion || partner == -1)
		{
			return;
		}
		SetPartner(partner, player, index, autoRemove, true);
	}
	/// <summary>
	/// For each doubles match of this tournament, it looks up both teams through the draw's
	/// Points3[1] ordering. It re-links each team's Player[2] with Player[3] through SetPartner
	/// with autoRemove, which also drops stale seeds of replaced partners.
	/// </summary>
	internal void ClearTeamBookings(int tournament)
	{
		Bracket bracket = Brackets2[tournament][1];
		Bracket2 draw = Brackets[bracket.Qualif ? 1 : 0];
		for (int i = 0; i < bracket.NbMatch; i++)
		{
			int match = draw.Points3[1][i];
			Bracket2.Placement team1 = draw.Team[draw.Match[match].Player[0]];
			Bracket2.Placement team2 = draw.Team[draw.Match[match].Player[1]];
			Assert.IsTrue(bracket.Match[i].Player[0] == team1.Player[2]);
			Assert.IsTrue(bracket.Match[i].Player[1] == team2.Player[2]);
			if (team1.Player[2] != -1)
			{
				SetPartner(team1.Player[2], team1.Player[3], 0, true);
			}
			if (team2.Player[2] != -1)
			{
				SetPartner(team2.Player[2], team2.Player[3], 0, true);
			}
		}
	}
	/// <summary>
	/// Fills tournaments with indices of tournaments starting in week, or in nextWeek when that
	/// category has a qualifying draw, each only if allowed that year. It pads the rest with -1,
	/// reorders the list, and returns the number found.
	/// </summary>
	internal int CollectWeekTournaments(int[] tournaments, int year, int dealType, int week, int nextWeek = -1, TourKind requiredTour = TourKind.Any, int maxRank = -1, int minRank = -1, int playerTourNum = -1)
	{
		int index;
		int count;
		bool bothTypes = false;
		ArrayUtil.Fill(tournaments, -1, -1);
		// dealType 2 tests singles draws first and falls back to doubles draws.
		if (dealType == 2)
		{
			bothTypes = true;
			dealType = 0;
		}
		int nextYear = year;
		// After week 52, tournaments found through nextWeek are checked against the following
		// year.
		if (week == 52)
		{
			nextYear++;
		}
		PlayerState player = ((playerTourNum >= 0) ? GetPlayerAt(playerTourNum, -1) : null);
		index = (count = 0);
		while (index < TournamentCount)
		{
			Tournament tournament = Tournaments[index];
			CategoryInfo category = Categories[(int)tournament.Category];
			bool found = false;
			if (requiredTour != TourKind.Any && category.Tour != requiredTour)
			{
				index++;
				continue;
			}
			// maxRank -2 keeps only the tournament the player is booked into for that tournament's
			// week. Otherwise a non -1 maxRank keeps categories whose TypeRank lies between
			// minRank and maxRank.
			if (maxRank == -2)
			{
				if (GetTournamentForWeek(player, tournament.Week, -1) != index)
				{
					index++;
					continue;
				}
			}
			else if (maxRank != -1 && ((int)category.TypeRank > maxRank || (int)category.TypeRank < minRank))
			{
				index++;
				continue;
			}
			if ((tournament.Week == week && tournament.Draw[dealType] != 0 && tournament.IsYearAllowed(year)) || (tournament.Week == nextWeek && tournament.Draw[dealType] != 0 && Categories[(int)tournament.Category].Qualif[dealType].Draw != 0 && tournament.IsYearAllowed(nextYear)))
			{
				found = true;
			}
			else if (bothTypes && ((tournament.Week == week && tournament.Draw[1] != 0 && tournament.IsYearAllowed(year)) || (tournament.Week == nextWeek && tournament.Draw[1] != 0 && Categories[(int)tournament.Category].Qualif[1].Draw != 0 && tournament.IsYearAllowed(nextYear))))
			{
				found = true;
			}
			if (found)
			{
				// The list holds at most BracketSize entries. On overflow a warning is logged and
				// collection stops with what was gathered.
				Assert.IsTrue(count < BracketSize);
				if (count == BracketSize)
				{
					Debug.LogWarningFormat("Warning: too much tournaments for week {0:D}\n", week);
					break;
				}
				tournaments[count] = index;
				count++;
				// A bpd tournament in its qualifying rounds (DavisRound from 1 to the qualifying
				// NbRound) gets a second list entry, except when both deal types are collected.
				if (Categories[(int)tournament.Category].bvw == BankMode.bpd)
				{
					if (bothTypes)
					{
						index++;
						continue;
					}
					if (tournament.DavisRound != 0 && tournament.DavisRound <= Categories[(int)tournament.Category].Qualif[0].NbRound)
					{
						Assert.IsTrue(count < BracketSize);
						if (count == BracketSize)
						{
							Debug.LogWarningFormat("Warning: too much tournaments for week {0:D}\n", week);
							break;
						}
						tournaments[count] = index;
						count++;
					}
				}
			}
			index++;
		}
		int result = count;
		while (count < BracketSize)
		{
			tournaments[count] = -1;
			count++;
		}
		// Compares each entry with every later one and calls Telemetry.dkh on the pair when the
		// first is in nextWeek and the second in week. It also does so when either first is in
		// nextWeek or second is in week, and either the first has a higher tour value, or the
		// tours match and the first has no more prize money and a higher TypeRank.
		index = 0;
		while (index < BracketSize)
		{
			if (tournaments[index] == -1)
			{
				break;
			}
			count = index + 1;
			while (count < BracketSize)
			{
				if (tournaments[count] == -1)
				{
					break;
				}
				Tournament first = Tournaments[tournaments[index]];
				Tournament second = Tournaments[tournaments[count]];
				CategoryInfo firstCategory = Categories[(int)first.Category];
				CategoryInfo secondCategory = Categories[(int)second.Category];
				if ((first.Week == nextWeek && second.Week == week) || ((first.Week == nextWeek || second.Week == week) && (firstCategory.Tour > secondCategory.Tour || (firstCategory.Tour == secondCategory.Tour && first.GetPrizeMoney() <= second.GetPrizeMoney() && Categories[(int)first.Category].TypeRank > Categories[(int)second.Category].TypeRank))))
				{
					Telemetry.dkh(ref tournaments[index], ref tournaments[count]);
				}
				count++;
			}
			index++;
		}
		return result;
	}
	/// <summary>
	/// For each deal type, a placed player is active while not knocked out (LostRound -1) or after
	/// winning (LostRound 0) in a qualifying bracket. An unplaced human is active if CoachData
	/// shows a pending ChemistryC for the focus type, or a RebookWeek for doubles.
	/// playerPartnershipOnly ignores qualifying brackets and the human check.
	/// </summary>
	internal bool HasActiveMatch(PlayerState player, bool playerPartnershipOnly = false)
	{
		for (int i = 0; i < 2; i++)
		{
			if (player.Compet[i].Placing != -1)
			{
				Bracket bracket = Brackets2[player.Compet[i].Placing][i];
				if (playerPartnershipOnly && bracket.Qualif)
				{
					continue;
				}
				if (player.Compet[i].LostRound == -1)
				{
					return true;
				}
				if (player.Compet[i].LostRound == 0 && bracket.Qualif)
				{
					return true;
				}
			}
			else if (player.Human && !playerPartnershipOnly)
			{
				CoachData.PlayerState state = GetTourDraw(player);
				if ((i == state.Focus && state.ChemistryC != -1) || (i == 1 && state.RebookWeek != -1))
				{
					return true;
				}
			}
		}
		return false;
	}
	/// <summary>
	/// Only a human doubles partner is checked. For cur_week through Sets[0]+1 weeks later, wrapped
	/// to 1..52 so week 52 plus 1 gives 1, any other doubles booking of the partner makes the round
	/// not free unless a rank exception applies.
	/// </summary>
	internal bool IsRoundFree(PlayerState player, int battle, int cur_week)
	{
		if (player.Partner[1] != -1 && IsHuman(player.Partner[1]))
		{
			Tournament tournament = SelectBank(battle);
			PlayerState partner = GetPlayer(player.Partner[1]);
			for (int last = tournament.Sets[0] + 1, offset = 0; offset <= last; offset++)
			{
				int week = (cur_week - 1 + offset) % 52 + 1;
				int booked = GetTournamentForWeek(partner, week, 1);
				if (booked == -1 || booked == battle)
				{
					continue;
				}
				Tournament other = Tournaments[booked];
				if (offset == last)
				{
					CategoryInfo category = Categories[(int)other.Category];
					// Limit is GetBestPlayerCount plus QualifSeeds[1] × 2 × (0.5 +
					// 0.5/TopPresence). A count of 16, 4 seeds and TopPresence 2 give 16 + 8 ×
					// 0.75 = 22, and either player's doubles rank index at or below it lets the
					// clash pass.
					int limit = (int)(other.GetBestPlayerCount() + (float)other.QualifSeeds[1] * 2f * (0.5f + 0.5f / (float)other.TopPresence));
					if (player.Compet[1].Rank[(int)category.Tour][0].Index <= limit || partner.Compet[1].Rank[(int)category.Tour][0].Index <= limit)
					{
						continue;
					}
				}
				int endWeek = other.Sets[0] + other.Week;
				if (endWeek <= tournament.Week)
				{
					CategoryInfo category2 = Categories[(int)tournament.Category];
					int limit2 = (int)(tournament.GetBestPlayerCount() + (float)tournament.QualifSeeds[1] * 2f * (0.5f + 0.5f / (float)tournament.TopPresence));
					if (player.Compet[1].Rank[(int)category2.Tour][0].Index <= limit2 || partner.Compet[1].Rank[(int)category2.Tour][0].Index <= limit2)
					{
						continue;
					}
				}
				return false;
			}
		}
		return true;
	}
	/// <summary>
	/// Looks for a main-draw booking in a ForcedRank, non-bqh category where the player ranks
	/// inside the qualifying seeds for singles or doubles. It posts a ForcedEntry event, then
	/// enters or withdraws per deal type from the "Enter" setting. It returns after the first such
	/// bracket and returns false when none qualifies.
	/// </summary>
	internal bool TryAssignTournament(int slot, bool requireUnplayed = false)
	{
		int lastBank = -1;
		int tourNum = ResolveTourNum(slot, -1);
		PlayerState player = GetPlayer(tourNum);
		if (requireUnplayed)
		{
			// With requireUnplayed, any nonzero entry status for either type means the week was
			// already handled.
			for (int i = 0; i < 2; i++)
			{
				if (GetEntryStatus(player.TourNum, -1, i) != 0)
				{
					return false;
				}
			}
		}
		for (int type = 0; type < 2; type++)
		{
			for (int k = 0; k < BracketSize; k++)
			{
				Bracket bracket = BracketsByPlayer[k][type];
				// lastBank skips a bank just processed, since the same bank can appear in both
				// type loops.
				if (bracket.BnkNum == -1 || bracket.Qualif || bracket.BnkNum == lastBank)
				{
					continue;
				}
				Tournament tournament = SelectBank(bracket.BnkNum);
				CategoryInfo category = Categories[(int)tournament.Category];
				if ((requireUnplayed && tournament.Week != Calendar.Week) || category.bvw == BankMode.bqh || !category.ForcedRank)
				{
					continue;
				}
				lastBank = bracket.BnkNum;
				int booked = GetTournamentForWeek(player, tournament.Week, type);
				// If the player is already booked here, this type is done and the next type is
				// searched.
				if (booked == bracket.BnkNum)
				{
					break;
				}
				// PartnerSlots keep this bracket's offset and the offset of the other type's
				// bracket for the same bank, or -1, for the partner-rank check below.
				PartnerSlots[type] = bracket.Offset;
				PartnerSlots[type ^ 1] = -1;
				for (int l = 0; l < BracketSize; l++)
				{
					Bracket other = BracketsByPlayer[l][type ^ 1];
					if (other.BnkNum == bracket.BnkNum)
					{
						PartnerSlots[type ^ 1] = other.Offset;
						break;
					}
				}
				for (int m = 0; m < 2; m++)
				{
					RankBetter[m] = player.Compet[m].Rank[(int)category.Tour][0].Index < tournament.QualifSeeds[m];
				}
				if (!RankBetter[0] && !RankBetter[1])
				{
					continue;
				}
				CoachData.PlayerState state = GetTourDraw(player);
				// Saves the two week slots after the tournament week (Week 52 maps to slot 1) so
				// they can be restored if nothing is entered.
				CoachData.PlayerState.TournamentEntry nextEntry = state.Tournaments[tournament.Week % 52 + 1];
				CoachData.PlayerState.TournamentEntry afterEntry = state.Tournaments[(tournament.Week + 1) % 52 + 1];
				if (!Telemetry.SaveStore.GetBool("WT_Intern", "SkipTillSelectedTournament", false))
				{
					// The last event value is a bitmask: 1 for a better singles rank, 2 for
					// doubles.
					PostEvent(EventKind2.ForcedEntry, k + BracketSize, type, tourNum, (RankBetter[0] ? 1 : 0) + (RankBetter[1] ? 2 : 0), 0f, false);
				}
				// Bit n of "Enter" chooses entry for deal type n, so 3 means both.
				int enter = Telemetry.SaveStore.GetInt("WT_Intern", "Enter", 0, true);
				bool entered = false;
				for (int n = 0; n < 2; n++)
				{
					int current = GetTournamentForWeek(player, tournament.Week, n);
					if ((enter & (1 << n)) != 0)
					{
						if (current == bracket.BnkNum)
						{
							continue;
						}
						// Bookings are passed as -(bank + 1), so bank 0 becomes -1 and bank 5
						// becomes -6.
						AssignTournamentSlot(slot, n, tournament.Week, -(bracket.BnkNum + 1), 0, TourKind.Any, -1, -1);
						int partnerRank;
						if (PartnerSlots[n] != -1)
						{
							partnerRank = GetPlayer(PartnerSlots[n]).Compet[n].Rank[(int)category.Tour][0].Index;
						}
						else
						{
							partnerRank = -1;
						}
						// Only with requireUnplayed, a replacement is sought when the rank is
						// inside the seeds. Outside bqh categories, it is also sought when there
						// is no partner slot or the partner ranks below the player or below the
						// doubles partner.
						if (requireUnplayed && (RankBetter[n] || (category.bvw != BankMode.bqh && (PartnerSlots[n] == -1 || partnerRank > player.Compet[n].Rank[(int)category.Tour][0].Index || (n == 1 && player.Partner[1] != -1 && partnerRank > GetPlayer(player.Partner[1]).Compet[n].Rank[(int)category.Tour][0].Index)))))
						{
							FindReplacement(player.TourNum, bracket.BnkNum, false, true, n, false, false);
							entered = true;
						}
					}
					else if (RankBetter[n] && current != -1)
					{
						// Declined entry with a better rank and an existing booking passes that
						// booking as -(current + 1) and calls PlaceEntry.
						AssignTournamentSlot(slot, n, tournament.Week, -(current + 1), 0, TourKind.Any, -1, -1);
						PlaceEntry(player.TourNum, BankMode.None, n, -1, true, -1, -1);
					}
				}
				bool skip = Telemetry.SaveStore.GetBool("WT_Intern", "SkipTillSelectedTournament", false);
				if (requireUnplayed && !skip)
				{
					// Unless skipping, every week slot is reset, sparing the tournament week only
					// when something was entered.
					for (int w = 0; w < state.Tournaments.Length; w++)
					{
						if (w != tournament.Week || !entered)
						{
							state.Tournaments[w].Reset();
						}
					}
				}
				// Nothing entered restores the saved following-week slots, the second only for
				// multi-week tournaments. The return is then false while skipping.
				if (requireUnplayed && !entered)
				{
					state.Tournaments[tournament.Week % 52 + 1] = nextEntry;
					if (tournament.Sets[0] > 1)
					{
						state.Tournaments[(tournament.Week + 1) % 52 + 1] = afterEntry;
					}
					return !skip;
				}
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// While the direction's cursor is below the draw size, the player takes the next free position
	/// and the cursor advances. Otherwise it searches down from cursor-1 for a non-human to
	/// replace, skipping doubles entries whose partner in this direction is human. A position of -1
	/// means the draw is full of protected entries.
	/// </summary>
	internal QualifResult TryDrawNextOpponent(int player, QualifKind kind, int sex, int direction, int battle)
	{
		QualifResult result = QualifResult.None;
		Bracket bracket = Brackets2[battle][sex];
		int position;
		int replaced = 0;
		if (DrawCursors[sex][direction][battle] < bracket.Draw)
		{
			position = DrawCursors[sex][direction][battle];
			replaced = -1;
			DrawCursors[sex][direction][battle]++;
		}
		else
		{
			for (position = DrawCursors[sex][direction][battle] - 1; position >= 0; position--)
			{
				replaced = bracket.GetPlayer(position);
				if (!IsHuman(replaced))
				{
					if (sex == 1 && replaced >= 0)
					{
						PlayerState other = GetPlayer(replaced);
						if (IsHuman(other.Partner[direction]))
						{
							continue;
						}
					}
					break;
				}
			}
		}
		if (position >= 0)
		{
			if (kind == QualifKind.Qualifying)
			{
				PostEvent(EventKind2.QualifEntry, battle, sex, player, 0f, 0f, false);
				// Qualifying entry posts an event first, and a false "EnterQualif" setting
				// declines without touching the bracket.
				if (!Telemetry.SaveStore.GetBool("WT_Intern", "EnterQualif", true))
				{
					result = QualifResult.Declined;
				}
			}
			if (result != QualifResult.Declined)
			{
				bracket.SetPlayer(position, player);
				// The assignment stores BnkNum + CountryOffset, which GetMatchStatus reads back
				// modulo CountryOffset. A displaced entrant's assignment is cleared.
				PlayerAssignments[sex][player] = bracket.BnkNum + CountryOffset;
				if (replaced != -1)
				{
					PlayerAssignments[sex][replaced] = -1;
				}
				result = QualifResult.Entered;
			}
		}
		return result;
	}
	/// <summary>
	/// Only incapacitated or human players go through the check. When injury days reach the
	/// earliest free day, an incapacitated player withdraws (true), and humans get an event that
	/// carries either the day or the forced target. A healthy human gets a training prompt and
	/// returns the negation of "TrainWhenInjured".
	/// </summary>
	internal bool CanPlayInjured(int day, int battle, PlayerState player, int forced_targetPlayer = -1)
	{
		if (!player.Incapacitated && !player.Human)
		{
			return false;
		}
		int freeDay = FindEarliestFreeDay(day, battle);
		if (GetInjuryDays(player.TourNum, false, true) >= freeDay)
		{
			if (player.Incapacitated)
			{
				if (player.Human)
				{
					PostEvent(EventKind2.InjuryWithdrawal, (forced_targetPlayer != -1) ? (-1) : day, battle, player.TourNum, (forced_targetPlayer != -1) ? forced_targetPlayer : 0f, 0f, false);
				}
				return true;
			}
			if (player.Human)
			{
				PostEvent(EventKind2.InjuryTraining, day, battle, player.TourNum, 3f, 1f, false);
				return !Telemetry.SaveStore.GetBool("WT_Intern", "TrainWhenInjured", false);
			}
		}
		return false;
	}
	/// <summary>
	/// True for a seeded player in a doubles bracket that has not reached its last round, when that
	/// draw spans more than one week. Sets index 1 is used for qualifying brackets.
	/// </summary>
	internal bool IsWaitingForPartner(PlayerState player)
	{
		if (player.Seed != -1 && player.Compet[1].Placing != -1)
		{
			Bracket bracket = Brackets2[player.Compet[1].Placing][1];
			Tournament tournament = SelectBank(bracket.BnkNum);
			return tournament.Sets[bracket.Qualif ? 1 : 0] > 1 && bracket.NbRound != bracket.Round;
		}
		return false;
	}
	/// <summary>
	/// Non-humans have no bookings and get -1. A given week wraps to 1..52, so 53 gives 1 and 104
	/// gives 52. dealType 0 or 1 requires the Single or Double flag, and -1 accepts either. Without
	/// a week, the first booked slot from 1 to 52 is returned.
	/// </summary>
	internal int GetTournamentForWeek(PlayerState player, int week = -1, int dealType = -1)
	{
		if (!player.Human)
		{
			return -1;
		}
		CoachData.PlayerState state = GetTourDraw(player);
		if (week != -1)
		{
			week = (week - 1) % 52 + 1;
			if (dealType == 0 && !state.Tournaments[week].Single)
			{
				return -1;
			}
			if (dealType == 1 && !state.Tournaments[week].Double)
			{
				return -1;
			}
			return state.Tournaments[week].Tournament;
		}
		for (int i = 1; i <= 52; i++)
		{
			if (state.Tournaments[i].Tournament != -1)
			{
				if (dealType == 0 && !state.Tournaments[i].Single)
				{
					continue;
				}
				if (dealType == 1 && !state.Tournaments[i].Double)
				{
					continue;
				}
				return state.Tournaments[i].Tournament;
			}
		}
		return -1;
	}
	internal bool CanAdvanceWeek()
	{
		ModeResult result = ModeResult.None;
		// A pending mode is closed here instead of checking the week, so result stays
		// ModeResult.None for the checks below.
		if (ModeState.Mode != 0)
		{
			PostEvent(EventKind2.PendingMode, -1, ModeState.Compet, ModeState.Sequence, (int)ModeState.Mode, 0f, false);
			ModeState.Mode = global::DrawMode.None;
			NotifyMode(ModeEvent.Finished);
		}
		else
		{
			result = CheckWeekPlayed(false);
			if (ErrorStatus == ErrorState.Failed)
			{
				return false;
			}
			if (ModeState.Mode != 0)
			{
				if (result == 0)
				{
					ShowMessage("WT_NotPlayed", false);
				}
				return false;
			}
		}
		// SkipIntro is set before the remaining checks, so it stays set even when false is
		// returned.
		CGame.SkipIntro = true;
		// In dev mode, years below m_DevModeTest advance without the not-played check.
		if (CGameSys.m_pDevMode.cjv() && Calendar.YearIndex < CGameSys.m_DevModeTest)
		{
			return true;
		}
		if (result == 0)
		{
			ShowMessage("WT_NotPlayed", false);
			return false;
		}
		if (result == ModeResult.Aborted)
		{
			return false;
		}
		return true;
	}
	/// <summary>
	/// A failed error state clears NeedsSave and reports an error code. A pending mode is closed
	/// the same way as in CanAdvanceWeek, with the final event flag true. The menu is backed out
	/// unless the current menu is "WT_NextMatch".
	/// </summary>
	internal void CheckPendingMode()
	{
		if (ErrorStatus == ErrorState.Failed)
		{
			Debug.LogError("Bug #741");
			NeedsSave = false;
			CGameSys.m_pCurrent.ReportError(ErrorCode.Bug741);
		}
		if (ModeState.Mode != 0)
		{
			PostEvent(EventKind2.PendingMode, -1, ModeState.Compet, ModeState.Sequence, (int)ModeState.Mode, 0f, true);
			ModeState.Mode = global::DrawMode.None;
			NotifyMode(ModeEvent.Finished);
			if (Localizer.hxj != null && !Localizer.hxj.Name.Equals("WT_NextMatch", StringComparison.OrdinalIgnoreCase))
			{
				Localizer.MenuBack(false, true);
			}
		}
	}
	/// <summary>
	/// PointsWon holds a tournament index here, as in WritePalmares. The entry counts as active
	/// only while flagged InProgress, not lost, and outside bpd categories.
	/// </summary>
	internal bool IsActiveInTournament(global::MatchState firstPlayer)
	{
		if (firstPlayer.PointsWon == -1)
		{
			return false;
		}
		Tournament tournament = SelectBank(firstPlayer.PointsWon);
		CategoryInfo category = Categories[(int)tournament.Category];
		return firstPlayer.Has(global::MatchState.ContractFlag.InProgress) && firstPlayer.LostRound == 0 && category.bvw != BankMode.bpd;
	}
	/// <summary>
	/// bpd categories go to TryAdvanceDavisRound. In bqh categories, once the group stage is filled
	/// and exactly Draw/2 - 1 rounds remain, each half of the draw is ranked by its summaries and
	/// its top two move on. Everyone else in the groups is eliminated and true is returned.
	/// </summary>
	internal bool TryAdvanceRound(int tour, int sex)
	{
		Bracket bracket = Brackets2[tour][sex];
		Tournament tournament = SelectBank(bracket.BnkNum);
		CategoryInfo category = Categories[(int)tournament.Category];
		if (category.bvw == BankMode.bpd)
		{
			return TryAdvanceDavisRound(tour, sex);
		}
		if (category.bvw == BankMode.bqh)
		{
			if (bracket.NbMatch * 2 >= tournament.Draw[sex])
			{
				if (bracket.NbRound - bracket.Round == tournament.Draw[sex] / 2 - 1)
				{
					for (int i = 0; i < tournament.Draw[sex]; i++)
					{
						SeedBuffer[i] = bracket.GetPlayer(i);
					}
					for (int group = 0; group < 2; group++)
					{
						int start = ((group != 0) ? (tournament.Draw[sex] >> 1) : 0);
						int end = ((group != 0) ? tournament.Draw[sex] : (tournament.Draw[sex] >> 1));
						for (int k = start; k < end; k++)
						{
							for (int j = k + 1; j < end; j++)
							{
								int seed1 = GetPlayer(SeedBuffer[k]).Compet[sex].Seed;
								int seed2 = GetPlayer(SeedBuffer[j]).Compet[sex].Seed;
								DrawSchedule first = tournament.Summaries[sex][seed1];
								DrawSchedule second = tournament.Summaries[sex][seed2];
								// Ranking order: more Wins first, then lower Bonus, then higher
								// Points2. Telemetry.dkh is called on the pair whenever the later
								// entry ranks higher.
								if (second.Wins > first.Wins || (second.Wins == first.Wins && (second.Bonus < first.Bonus || (second.Bonus == first.Bonus && second.Points2 > first.Points2))))
								{
									Telemetry.dkh(ref SeedBuffer[k], ref SeedBuffer[j]);
								}
							}
						}
						// Group 0's first goes to slot and its second to slot+3. Group 1's second
						// goes to slot+1 and its first to slot+2.
						int slot = bracket.Entrants[bracket.NbRound - bracket.Round] * 2;
						MatchPairs[0, 0] = slot + group;
						MatchPairs[0, 1] = SeedBuffer[group + start];
						MatchPairs[1, 0] = slot + 3 - group;
						MatchPairs[1, 1] = SeedBuffer[1 - group + start];
						for (int k = 0; k < 2; k++)
						{
							bracket.SetPlayer(MatchPairs[k, 0], MatchPairs[k, 1]);
							// Round is raised only while the event is posted, then restored. A
							// doubles team whose partner is human also gets the event.
							bracket.Round++;
							if (IsHuman(MatchPairs[k, 1]))
							{
								PostEvent(EventKind2.RoundRobinDraw, tour, sex, MatchPairs[k, 1], 0f, 0f, false);
							}
							else if (sex == 1 && IsHuman(GetPlayer(MatchPairs[k, 1]).Partner[0]))
							{
								PostEvent(EventKind2.RoundRobinDraw, tour, sex, GetPlayer(MatchPairs[k, 1]).Partner[0], 0f, 0f, false);
							}
							bracket.Round--;
						}
						for (int k = start + 2; k < end; k++)
						{
							// Each non-qualifier gets HandleRoundLoss with 10. Humans also have
							// four stats reset, one of them ground-specific at StatKind 12 +
							// ground.
							HandleRoundLoss(SeedBuffer[k], sex, 10, false, false, false);
							if (IsHuman(SeedBuffer[k]))
							{
								PlayerState player = GetPlayer(SeedBuffer[k]);
								int ground = (int)tournament.GetGround();
								ResetStat(player, StatKind.TournamentsPlayed, category.Tour, sex);
								ResetStat(player, StatKind.MatchesPlayed, category.Tour, sex);
								ResetStat(player, (StatKind)(12 + ground), category.Tour, sex);
								ResetStat(player, StatKind.RoundsPlayed, category.Tour, sex);
							}
						}
					}
					return true;
				}
			}
			else
			{
				Assert.IsTrue(bracket.Round <= 2);
			}
		}
		return false;
	}
}
