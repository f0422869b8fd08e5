/*
 * Serves script commands and scheduling helpers for tournaments, weekly calendars and the active
 * coaching squad. Commands read their arguments through args.hsj getters by slot index and answer
 * through args.hsj setters, output ScriptValues or named Telemetry.SaveStore sections.
 * FillWeekMatches and GetMatchIdAt rebuild the shared MatchIds array for one week, and
 * AssignMatchAt and AssignTournamentSlot index into it, so that array must be filled for the
 * intended week before those run. AssignTournamentSlot toggles singles or doubles entries in a
 * player's weekly calendar, mirrors doubles to a human partner and cancels follow-on weeks of
 * two-week events. The squad methods keep the TravelWith and PayFor bitmasks of each assignment,
 * whose bits index squad player slots, in step with any reordering or removal of those slots.
 */
using System;
using UnityEngine;

internal partial class TournamentData
{
	/// <summary>
	/// Searches brackets for the match a player plays next and answers with a page offset. Slot 0
	/// gives the starting draw type and receives the found one, slot 2 receives the page-aligned
	/// position, and slot 6 is a tour-kind filter. Slot -1 selects one tournament (1-based), or 0
	/// to scan all 45 bracket slots. If nothing pending is found, the first hit is kept as a
	/// fallback.
	/// </summary>
	internal void ComputeNextGame(ResourceHandle.CommandArgs args)
	{
		ScriptValue drawOut = args.hsj.fpc(0);
		ScriptValue positionOut = args.hsj.fpc(2);
		ScriptValue kindFilter = args.hsj.fpc(6);
		int playerNum = args.hsj.fpg(1);
		int pageSize = args.hsj.fpg(3);
		int doubleFlag = args.hsj.fpg(4);
		int yearOffset = args.hsj.fpg(5);
		int tourIndex = args.hsj.fpg(-1);
		// Clamping to -1..1 before the cast means only three TourKind values can come out of the
		// script argument.
		TourKind tourKind = (TourKind)(sbyte)Mathf.Clamp(kindFilter.fov(), -1, 1);
		int foundDraw = 0;
		int foundPosition = 0;
		int foundIndex = -1;
		int foundBank = -1;
		int drawType = 0;
		int offset = 0;
		bool yearAllowed = true;
		bool allTours = true;
		if (tourIndex != 0)
		{
			if (tourIndex < -1)
			{
				// Selectors below -1 are answered without searching, with -(tourIndex + 2); for
				// example -3 answers 1.
				args.hsj.fpl((double)(-(tourIndex + 1 - -1)), -1);
				return;
			}
			if (tourIndex == -1)
			{
				return;
			}
			// A year the chosen tournament does not allow skips the whole search. The offset then
			// starts at the count of matches before that tournament.
			yearAllowed = this.Tournaments[tourIndex - 1].IsYearAllowed(this.Calendar.StartYear + yearOffset);
			offset = this.CountMatchesBefore(tourIndex - 1, 53);
		}
		if (playerNum < 0)
		{
			playerNum = this.ResolveTourNum(-(playerNum + 1), -1);
			allTours = false;
		}
		// Re-read because slot 0 is also the draw-type output; the second pass flips this value.
		drawType = args.hsj.fpg(0);
		if (yearAllowed)
		{
			// Two passes try the requested draw type, then the other one with the offset restarted
			// at 0. Any early exit from the slot loop ends the passes.
			int pass = 0;
			while (pass < 2)
			{
				int slot;
				for (slot = 0; slot < 45; slot++)
				{
					Bracket bracket = (tourIndex != 0) ? this.LoadBracket(tourIndex - 1, drawType, doubleFlag != 0, yearOffset, 0, true) : this.Brackets2[slot][drawType];
					if (bracket.BnkNum != -1)
					{
						CategoryInfo category = this.Categories[(int)this.Tournaments[(int)bracket.BnkNum].Category];
						if (allTours || tourKind == TourKind.Any || category.Tour == tourKind)
						{
							// Entrants holds the start of each round inside Match, so this is
							// twice the first-round match count; for example 0 and 16 give 32
							// entries.
							int entryCount = (bracket.Entrants[1] - bracket.Entrants[0]) * 2;
							int groupSize = entryCount;
							int groupCount = 1;
							// In bpd mode the draw is split into groups of 2 (draw type 1) or 8
							// entries; for example Draw 32 with groups of 8 gives 4 groups. These
							// also drive the offset.
							if (category.bvw == BankMode.bpd)
							{
								groupSize = ((drawType == 1) ? 2 : 8);
								groupCount = bracket.Draw / groupSize;
							}
							// Matches list the named player of a doubles pair. A player found only
							// as a partner is therefore tracked through that named player.
							int searched = playerNum;
							int index;
							for (index = 0; index < entryCount; index++)
							{
								if (bracket.GetPlayer(index) == playerNum)
								{
									break;
								}
								if (drawType == 1 && bracket.Partner[index] == playerNum)
								{
									searched = bracket.GetPlayer(index);
									break;
								}
							}
							if (index < entryCount)
							{
								int matchIndex = index / 2;
								bool pending = false;
								// Walks the player's path up the rounds, halving matchIndex each
								// round to reach the next-round match. Missing from a match means
								// already out (not pending). A match with no winner means pending.
								// Finishing every round leaves pending false.
								for (int round = 0; round < (int)bracket.NbRound; round++)
								{
									MatchResult match = bracket.Match[matchIndex + (int)bracket.Entrants[round]];
									if (match.Player[0] != searched && match.Player[1] != searched)
									{
										pending = false;
										break;
									}
									if (match.Winner == -1)
									{
										pending = true;
										break;
									}
									matchIndex >>= 1;
								}
								// The first hit is stored as a fallback, and a pending hit always
								// replaces it. Only a pending hit, or a hit on LastRoundIndex,
								// stops the slot scan.
								if (foundIndex == -1 || pending)
								{
									if (category.bvw == BankMode.bpd && drawType == 0)
									{
										// For bpd singles the group is halved. The entry index
										// then splits into pages and position: groupSize 4, index
										// 13 and pageSize 2 add 3 to offset and give position 0.
										groupSize >>= 1;
									}
									offset += index / groupSize;
									index %= groupSize;
									foundDraw = drawType;
									foundPosition = index - index % pageSize;
									foundIndex = offset;
									foundBank = (int)bracket.BnkNum;
									if (pending || slot == this.LastRoundIndex)
									{
										break;
									}
								}
							}
							if (tourIndex == 0)
							{
								// When scanning all slots, every bracket's group count is added so
								// the offset counts pages across all earlier brackets.
								offset += groupCount;
							}
						}
					}
					if (tourIndex != 0)
					{
						break;
					}
				}
				// A break from the slot loop leaves slot below 45. That always happens for a
				// chosen tournament, so only one pass runs there.
				if (slot < 45)
				{
					break;
				}
				offset = 0;
				pass++;
				drawType ^= 1;
			}
		}
		if (foundIndex != -1)
		{
			drawOut.foz((float)foundDraw);
			positionOut.foz((float)foundPosition);
			args.hsj.fpl((double)foundIndex, -1);
			// Stores the round index for the found bank and draw under Board/LastResult; it is -1
			// for bpd categories.
			Telemetry.SaveStore.SetDouble("Board", "LastResult", (double)this.GetNextRoundIndex(this.GetPlayer(playerNum), this.Tournaments[foundBank], foundDraw));
		}
		else
		{
			if (tourIndex == 0)
			{
				args.hsj.fpl(0.0, -1);
			}
			else
			{
				// Not found with a chosen tournament answers that tournament's starting offset,
				// still the CountMatchesBefore value since no hit changed it.
				args.hsj.fpl((double)offset, -1);
			}
			Telemetry.SaveStore.SetDouble("Board", "LastResult", -1.0);
		}
		// The kind filter is reset to -1 only when it was not applied, and only after a hit or a
		// tournament-specific search.
		if (allTours && (foundIndex != -1 || tourIndex != 0))
		{
			kindFilter.foz(-1f);
		}
	}

	/// <summary>
	/// Moves to the country whose Comment comes next in case-insensitive order, forward for a
	/// positive direction and backward for a negative one. It writes back either an index or, when
	/// the argument was a name, that country's OpponentName. With no match and no wrap flag, the
	/// argument is left unchanged.
	/// </summary>
	internal void SelectSortedEntry(ResourceHandle handle, ref int index, int direction, ref bool changed, ref int state)
	{
		ResourceHandle.CommandArgs args = handle.hth[index];
		int countryId = Mathf.Clamp((int)args.hsj.fpf(-1), 0, CGame.Saves.CountryCount2 - 1);
		bool byName = false;
		int selected = -1;
		if (Localizer.hwt != -1f && (handle.grf & 65536) != 0)
		{
			// With flag 65536 and Localizer.hwt set, the pick is a fraction of the list: 0.5 over
			// 20 countries gives 10, and 1.0 is clamped to 19.
			selected = Mathf.Min((int)(Localizer.hwt * (float)this.CountryCount2), this.CountryCount2 - 1);
			// state is reset to 0 only when hzu was already nonzero; hzu is then set so later
			// calls see it.
			if (Localizer.hzu != 0L)
			{
				state = 0;
			}
			Localizer.hzu = 1L;
			args.hsj.fpo(this.countries[selected].OpponentName, -1, false);
			return;
		}
		// Id 0 lets the argument carry a name string instead. It is resolved to an id, and byName
		// makes the answer a name too.
		if (countryId == 0)
		{
			string text = args.hsj.fpn(-1);
			if (text != null && text != "0")
			{
				byName = true;
				countryId = this.FindCountryId(text, TournamentData.CodeScope.cbc, "unknown");
			}
		}
		string current = this.countries[countryId].Comment;
		// Keeps the closest Comment strictly beyond the current one. Multiplying each comparison
		// by direction reverses the order for backward moves, and ties with the current country
		// are never chosen.
		for (int i = 0; i < this.CountryCount2; i++)
		{
			if (selected == -1)
			{
				if (string.Compare(this.countries[i].Comment, current, true) * direction > 0)
				{
					selected = i;
				}
			}
			else if (string.Compare(this.countries[i].Comment, this.countries[selected].Comment, true) * direction < 0 && string.Compare(this.countries[i].Comment, current, true) * direction > 0)
			{
				selected = i;
			}
		}
		// Flag 256 wraps around to the first country in the chosen direction when nothing lies
		// beyond the current one.
		if (selected == -1 && (handle.grf & 256) != 0)
		{
			selected = 0;
			for (int j = 1; j < this.CountryCount2; j++)
			{
				if (string.Compare(this.countries[j].Comment, this.countries[selected].Comment, true) * direction < 0)
				{
					selected = j;
				}
			}
		}
		if (selected != -1)
		{
			if (byName)
			{
				args.hsj.fpo(this.countries[selected].OpponentName, -1, false);
				return;
			}
			args.hsj.fpl((double)selected, -1);
		}
	}

	/// <summary>
	/// Looks for the player's country among the first Phase teams of Brackets[1] and Brackets[0].
	/// The answer is bpj when present in both, bpa when only in Brackets[1], bpi when only in
	/// Brackets[0], and ve when in neither.
	/// </summary>
	internal CountryStatus GetCountryStatus(int playerNum)
	{
		int country = this.sb(playerNum).Country;
		int second;
		for (second = 0; second < this.Brackets[1].Phase; second++)
		{
			if (this.Brackets[1].Team[second].Country == country)
			{
				break;
			}
		}
		int first;
		for (first = 0; first < this.Brackets[0].Phase; first++)
		{
			if (this.Brackets[0].Team[first].Country == country)
			{
				break;
			}
		}
		if (second < this.Brackets[1].Phase)
		{
			if (first >= this.Brackets[0].Phase)
			{
				return CountryStatus.bpa;
			}
			return CountryStatus.bpj;
		}
		else
		{
			if (first >= this.Brackets[0].Phase)
			{
				return CountryStatus.ve;
			}
			return CountryStatus.bpi;
		}
	}

	/// <summary>
	/// Fills MatchIds with the tournaments of a week and returns their count. It also sets cqi from
	/// the player's country status, or ve when no player is given.
	/// </summary>
	internal int FillWeekMatches(int week, bool nextWeek, int playerNum, TourKind kind, int year = 0, int filterA = -1, int filterB = -1)
	{
		// Year 0 derives the year from the calendar. Weeks above 52 and weeks earlier than the
		// current calendar week each add a year, and the week is wrapped into 1..52; for example
		// week 55 becomes week 3 of a later year.
		if (year == 0)
		{
			year = this.Calendar.YearIndex + this.Calendar.StartYear;
			if (week > 52)
			{
				year++;
			}
			week = (week - 1) % 52 + 1;
			if (week < (int)this.Calendar.Week)
			{
				year++;
			}
		}
		// The next week of week 52 wraps to week 1.
		int targetWeek = nextWeek ? (week % 52 + 1) : week;
		int count = CollectWeekTournaments(this.MatchIds, year, 2, targetWeek, -1, kind, filterA, filterB, playerNum);
		// For the next week, tournaments the player cannot enter in either draw are removed from
		// the list.
		if (nextWeek && playerNum >= 0)
		{
			Assert.IsTrue(playerNum != -1, string.Empty);
			PlayerState player = this.GetPlayerAt(playerNum, -1);
			PlayerState partner = this.GetPlayer(player.Partner[0]);
			for (int i = 0; i < count; i++)
			{
				Tournament tour = this.SelectBank(this.MatchIds[i]);
				CategoryInfo category = this.Categories[(int)tour.Category];
				bool eligible = false;
				for (int j = 0; j < 2; j++)
				{
					int rank = (int)player.Compet[j].Rank[(int)((sbyte)category.Tour)][0].Pos;
					if (j == 1)
					{
						// The doubles draw is considered only with a partner. A partner still
						// alive in another competition (Placing set, LostRound -1) rules it out
						// unless the partner's Seed is this tournament. Otherwise the lower of the
						// two rank positions is used.
						if (player.Partner[0] == -1)
						{
							continue;
						}
						if (partner.Seed != this.MatchIds[i] && ((partner.Compet[0].Placing != -1 && (int)partner.Compet[0].LostRound == -1) || (partner.Compet[1].Placing != -1 && (int)partner.Compet[1].LostRound == -1)))
						{
							continue;
						}
						if ((int)partner.Compet[j].Rank[(int)((sbyte)category.Tour)][0].Pos < rank)
						{
							rank = (int)partner.Compet[j].Rank[(int)((sbyte)category.Tour)][0].Pos;
						}
					}
					if (tour.Draw[j] != 0 && this.Categories[(int)tour.Category].Qualif[j].Draw != 0)
					{
						for (int k = 0; k < 45; k++)
						{
							Bracket bracket = this.BracketsByPlayer[k][j];
							if (bracket.BnkNum == this.MatchIds[i])
							{
								// An Offset of -1 makes the draw eligible at once. Otherwise the
								// player's rank must be numerically greater than that of the
								// player Offset names. The qualifying rounds must also fit in the
								// 7 - (DayOfWeek + 1) days left; for example DayOfWeek 2 allows 4.
								if (bracket.Offset == -1)
								{
									eligible = true;
								}
								else
								{
									int lastRank = (int)this.GetPlayer((int)bracket.Offset).Compet[j].Rank[(int)((sbyte)category.Tour)][0].Pos;
									if (rank > lastRank && (int)category.Qualif[j].NbRound <= 7 - ((int)this.Calendar.DayOfWeek + 1))
									{
										eligible = true;
									}
								}
								break;
							}
						}
					}
				}
				if (!eligible)
				{
					// Removal shifts later ids down and puts -1 in the freed last cell. i--
					// re-checks the id that moved into this position.
					Array.Copy(this.MatchIds, i + 1, this.MatchIds, i, count - (i + 1));
					this.MatchIds[count - 1] = -1;
					count--;
					i--;
				}
			}
		}
		if (playerNum >= 0)
		{
			playerNum = this.ResolveTourNum(playerNum, -1);
		}
		if (playerNum >= 0)
		{
			this.cqi = this.GetCountryStatus(playerNum);
		}
		else
		{
			this.cqi = CountryStatus.ve;
		}
		return count;
	}

	/// <summary>
	/// Forwards the MatchIds entry at the given index to bcm, so MatchIds must already hold the
	/// intended week. An index outside 0..44 instead writes BnkNum -1 into the named section.
	/// </summary>
	internal void AssignMatchAt(ResourceHandle.CommandArgs args)
	{
		int index = args.hsj.fpg(0);
		int player = Mathf.Clamp(args.hsj.fpg(1), -1, this.PlayerCount - 1);
		string text = args.hsj.fpn(2);
		if (index < 0 || index >= 45)
		{
			Telemetry.SaveStore.SetDouble(text, "BnkNum", -1.0);
			return;
		}
		this.bcm(this.MatchIds[index], player, text, false);
	}

	/// <summary>
	/// For each draw bit set in the mask (bit 0 is draw type 0, bit 1 is draw type 1), toggles the
	/// entry for tourId using the negative id encoding. When the tournament falls in the current
	/// calendar week, FindReplacement is called as well.
	/// </summary>
	internal void RegisterWeekPlay(ResourceHandle.CommandArgs args)
	{
		int playerNum = Mathf.Clamp(args.hsj.fpg(0), 0, this.PlayerCount - 1);
		int drawMask = args.hsj.fpg(1);
		int tourId = args.hsj.fpg(2);
		PlayerState player = this.GetPlayerAt(playerNum, -1);
		for (int i = 0; i < 2; i++)
		{
			if ((drawMask & 1 << i) != 0)
			{
				this.AssignTournamentSlot(playerNum, i, -1, -(tourId + 1), 0, TourKind.Any, -1, -1);
				Tournament tour = this.SelectBank(tourId);
				if (tour.Week == this.Calendar.Week)
				{
					bool fromQual = this.bck(tourId, (int)player.TourNum, i);
					this.FindReplacement((int)player.TourNum, tourId, false, true, i, fromQual, false);
				}
			}
		}
	}

	/// <summary>
	/// Returns the round position reached in a past tournament from the player's weekly records, or
	/// -1 when unavailable.
	/// </summary>
	internal int GetNextRoundIndex(PlayerState player, Tournament tour, int drawType)
	{
		CategoryInfo category = this.Categories[(int)tour.Category];
		if (category.bvw == BankMode.bpd)
		{
			return -1;
		}
		// This is the age of the record in weeks; for example WeekSlot 10, Week 8 and Sets 1 give
		// 1. It is wrapped by 52 after the first year, and an archived career adds one. It must
		// fall in 0..51 to index CourtTiles.
		int weeks = (int)(this.Calendar.WeekSlot - tour.Week - tour.Sets[drawType]);
		if (weeks < 0 && (int)this.Calendar.YearIndex > 0)
		{
			weeks += 52;
		}
		if (player.Compet[drawType].CareerArchived)
		{
			weeks++;
		}
		if (weeks < 0 || weeks >= 52)
		{
			return -1;
		}
		global::MatchState state = this.sb((int)player.TourNum).CourtTiles[drawType][weeks];
		// The stored record must be this tournament, or one of the same Family, or the answer is
		// -1.
		if (state.PointsWon != tour.Num && (tour.Family == null || state.PointsWon < 0 || tour.Family != this.Tournaments[(int)state.PointsWon].Family))
		{
			return -1;
		}
		int lostRound = (int)state.LostRound;
		bool fromQual = state.Has(global::MatchState.ContractFlag.bpa);
		int playerNum = drawType;
		Tournament target = tour;
		bool returnWc = state.Has(global::MatchState.ContractFlag.bow);
		return this.GetRoundPosition(lostRound, fromQual, playerNum, target, false, 0, returnWc);
	}

	/// <summary>
	/// Offers a player as candidate for target. The first candidate, or any while aiCount is 0, is
	/// written directly. Later ones replace the current pick only when their overall is closer to
	/// level; for example with level 70, current 65 and new 72, gaps 5 and 2 mean a replacement.
	/// </summary>
	internal void TryAddCandidate(int playerNum, ScriptValue target, ref int count, ref int aiCount, float level)
	{
		// Players with Skill[24] below 30, incapacitated, or already flagged are skipped. Negative
		// numbers bypass these checks.
		if (playerNum >= 0 && (this.sb(playerNum).Skill[24] < 30f || this.GetPlayer(playerNum).Incapacitated || this.GetPlayer(playerNum).Compet[0].DisplayFlag))
		{
			return;
		}
		hs.PlayerScript script = target.jnk as hs.PlayerScript;
		if (script != null)
		{
			if (aiCount != 0)
			{
				int current = script.ick.fpg(-1);
				if (playerNum >= 0 && current >= 0)
				{
					float currentGap = Mathf.Abs(this.sb(current).ComputeOverall(-1, -1, null) - level);
					float newGap = Mathf.Abs(this.sb(playerNum).ComputeOverall(-1, -1, null) - level);
					if (newGap < currentGap)
					{
						script.ick.fpl((double)playerNum, -1);
					}
				}
			}
			else
			{
				script.ick.fpl((double)playerNum, -1);
			}
		}
		count++;
		if (!this.IsHuman(playerNum))
		{
			aiCount++;
		}
		if (playerNum >= 0)
		{
			// Setting DisplayFlag makes a second offer of the same player fail the check above.
			this.SetDisplayFlag(true, playerNum, 0);
		}
	}

	/// <summary>
	/// Unlike GetCountryStatus, this scans all 128 team entries of both brackets, not just the
	/// first Phase entries. It returns the first match or null.
	/// </summary>
	internal Bracket2.Placement FindTeamByCountry(int country)
	{
		for (int i = 0; i < 2; i++)
		{
			for (int j = 0; j < 128; j++)
			{
				if (this.Brackets[i].Team[j].Country == country)
				{
					return this.Brackets[i].Team[j];
				}
			}
		}
		return null;
	}

	internal void SetDisplayFlag(bool value, int playerNum = -1, int drawType = 0)
	{
		// Draw type 2 applies the value to both draws; player -1 applies it to the first
		// ActiveCount players.
		if (drawType == 2)
		{
			this.SetDisplayFlag(value, playerNum, 0);
			this.SetDisplayFlag(value, playerNum, 1);
			return;
		}
		if (playerNum != -1)
		{
			this.GetPlayer(playerNum).Compet[drawType].DisplayFlag = value;
			return;
		}
		for (int i = 0; i < this.ActiveCount; i++)
		{
			this.GetPlayer(i).Compet[drawType].DisplayFlag = value;
		}
	}

	/// <summary>
	/// Steps through tournaments in calendar order, starting at the first one in week and advancing
	/// steps times across weeks (53 wraps to 1). It returns the id or its MatchIds index, and week
	/// is updated by reference. For example, with two tournaments this week, steps 2 yields the
	/// first of the next week.
	/// </summary>
	internal int GetMatchIdAt(int playerNum, ref int week, int steps, bool returnIndex = false, TourKind kind = TourKind.Any, int filterA = -1, int filterB = -1)
	{
		bool reload = true;
		int index = 0;
		int available = 2;
		// The first pass only loads week, with index 0, because reload starts true. The body runs
		// steps + 1 times.
		do
		{
			index++;
			if (index >= available)
			{
				reload = true;
				week++;
				if (week == 53)
				{
					week = 1;
				}
			}
			if (reload)
			{
				// Week 52 while Calendar.Week is 0 is treated as empty, with -1 as its only id.
				if (week == 52 && (int)this.Calendar.Week == 0)
				{
					available = 0;
					this.MatchIds[0] = -1;
				}
				else
				{
					available = this.FillWeekMatches(week, false, playerNum, kind, 0, filterA, filterB);
				}
				index = 0;
				reload = false;
			}
		}
		while (steps-- != 0);
		Assert.IsTrue(index < 45, string.Empty);
		if (returnIndex)
		{
			return index;
		}
		return this.MatchIds[index];
	}

	/// <summary>
	/// Toggles one draw flag of the player's calendar entry for a tournament. A non-negative
	/// tourRef is a step count for GetMatchIdAt from week; a negative one encodes the id as
	/// -tourRef - 1, so -6 means 5.
	/// </summary>
	internal void AssignTournamentSlot(int playerNum, int drawType, int week, int tourRef, int cost = 0, TourKind kind = TourKind.Any, int filterA = -1, int filterB = -1)
	{
		int tourId;
		if (tourRef >= 0)
		{
			tourId = this.GetMatchIdAt(playerNum, ref week, tourRef, false, kind, filterA, filterB);
			if (tourId == -1)
			{
				Assert.IsTrue(false, string.Empty);
				return;
			}
		}
		else
		{
			tourId = -tourRef - 1;
		}
		Tournament tour = this.SelectBank(tourId);
		Assert.IsTrue(week == -1 || week == (int)tour.Week, string.Empty);
		PlayerState player = this.GetPlayerAt(playerNum, -1);
		CoachData.PlayerState state = this.GetTourDraw(player);
		CoachData.PlayerState.TournamentEntry entry = state.Tournaments[(int)tour.Week];
		// With a cost, removing an existing entry withdraws it from its bracket slot and deducts
		// the cost.
		if (cost != 0 && ((drawType == 0 && entry.Single) || (drawType == 1 && entry.Double)))
		{
			Assert.IsTrue(player.Seed != tourId, string.Empty);
			int i;
			for (i = 0; i < 45; i++)
			{
				if (this.BracketsByPlayer[i][drawType].BnkNum == tourId)
				{
					break;
				}
			}
			if (i < 45)
			{
				this.PlaceEntry((int)player.TourNum, BankMode.None, drawType, -1, true, -1, i);
			}
			this.DeductCash(state, CashAccount.djj, cost);
		}
		// Moving off another tournament that had doubles with a human partner clears the partner's
		// doubles flag, and their week when no flag remains.
		if (entry.Tournament != -1 && (int)entry.Tournament != tourId && entry.Double && this.IsHuman((int)player.Partner[1]))
		{
			PlayerState partner = this.GetPlayer((int)player.Partner[1]);
			CoachData.PlayerState.TournamentEntry partnerEntry = this.GetTourDraw(partner).Tournaments[(int)tour.Week];
			if (entry.Double)
			{
				Assert.IsTrue(partnerEntry.Tournament == entry.Tournament, string.Empty);
				if (partnerEntry.Tournament == entry.Tournament)
				{
					partnerEntry.Double = false;
					if (!partnerEntry.Single && !partnerEntry.Double)
					{
						partnerEntry.Tournament = -1;
					}
				}
			}
		}
		// A different tournament starts from no flags, so the toggle below always means entering.
		if (entry.Tournament == -1 || (int)entry.Tournament != tourId)
		{
			entry.Single = (entry.Double = false);
		}
		entry.Tournament = (short)tourId;
		if (drawType == 0)
		{
			entry.Single = !entry.Single;
		}
		else
		{
			entry.Double = !entry.Double;
			CategoryInfo category = this.Categories[(int)tour.Category];
			// Doubles are mirrored to a human partner except in bpd and bqh categories. The
			// partner's week follows this entry's tournament or is cleared when empty.
			if (this.IsHuman((int)player.Partner[1]) && category.bvw != BankMode.bpd && category.bvw != BankMode.bqh)
			{
				PlayerState partner = this.GetPlayer((int)player.Partner[1]);
				CoachData.PlayerState.TournamentEntry partnerEntry = this.GetTourDraw(partner).Tournaments[(int)tour.Week];
				if (partnerEntry.Tournament == -1 || ((int)partnerEntry.Tournament != tourId && entry.Double))
				{
					partnerEntry.Single = (partnerEntry.Double = false);
				}
				Assert.IsTrue(partnerEntry.Double == !entry.Double, string.Empty);
				partnerEntry.Double = entry.Double;
				if (!partnerEntry.Single && !partnerEntry.Double)
				{
					partnerEntry.Tournament = -1;
				}
				else
				{
					partnerEntry.Tournament = entry.Tournament;
				}
			}
		}
		if (!entry.Single && !entry.Double)
		{
			entry.Tournament = -1;
		}
		else if (tour.Sets[0] == 2 || tour.Sets[1] == 2)
		{
			int nextWeek = (int)tour.Week % 52 + 1;
			CoachData.PlayerState.TournamentEntry nextEntry = state.Tournaments[nextWeek];
			if ((int)nextEntry.Tournament != -1)
			{
				if (nextEntry.Single)
				{
					this.AssignTournamentSlot(playerNum, 0, nextWeek, -((int)nextEntry.Tournament + 1), 0, TourKind.Any, -1, -1);
				}
				if (nextEntry.Double)
				{
					this.AssignTournamentSlot(playerNum, 1, nextWeek, -((int)nextEntry.Tournament + 1), 0, TourKind.Any, -1, -1);
				}
			}
		}
	}

	/// <summary>
	/// Publishes the player's sponsor, objective and reputation values into the section named by
	/// argument 1.
	/// </summary>
	internal void WriteSponsorInfo(ResourceHandle.CommandArgs args)
	{
		int playerNum = args.hsj.fpg(0);
		string text = args.hsj.fpn(1);
		PlayerState player = this.GetPlayerAt(playerNum, -1);
		CoachData.PlayerState state = this.GetTourDraw(player);
		Telemetry.SaveStore.SetDouble(text, "Sponsor", (double)state.Sponsor);
		Telemetry.SaveStore.SetDouble(text, "SponsorWage", (double)state.SponsorWage);
		Telemetry.SaveStore.SetDouble(text, "SponsorNbWeek", (double)state.SponsorNbWeek);
		Telemetry.SaveStore.SetULong(text, "SponsorTaxes", (ulong)state.SponsorTaxes);
		// With no sponsor weeks left, the total is shown as years when 52 or more (104 gives 2,
		// LgtYear 1). Otherwise it is shown as whole months, 12 * weeks / 52 (26 gives 6).
		if (state.SponsorNbWeek != 0)
		{
			Telemetry.SaveStore.SetDouble(text, "SponsorTotalWeek", (double)state.SponsorTotalWeek);
		}
		else if (state.SponsorTotalWeek >= 52)
		{
			Telemetry.SaveStore.SetDouble(text, "LgtYear", 1.0);
			Telemetry.SaveStore.SetDouble(text, "SponsorTotalWeek", (double)((float)state.SponsorTotalWeek / 52f));
		}
		else
		{
			Telemetry.SaveStore.SetDouble(text, "LgtYear", 0.0);
			Telemetry.SaveStore.SetDouble(text, "SponsorTotalWeek", (double)(12 * state.SponsorTotalWeek / 52));
		}
		Telemetry.SaveStore.SetDouble(text, "Objective", (double)state.Objective);
		Telemetry.SaveStore.SetULong(text, "NbObjective", (ulong)state.NbObjective);
		Telemetry.SaveStore.SetULong(text, "NbObjectiveDone", (ulong)state.NbObjectiveDone);
		Telemetry.SaveStore.SetDouble(text, "ObjectiveWage", (double)state.ObjectiveWage);
		Telemetry.SaveStore.SetString(text, "SponsorWage", Telemetry.dkl(state.SponsorWage, null));
		Telemetry.SaveStore.SetString(text, "ObjectiveWage", Telemetry.dkl(state.ObjectiveWage, null));
		float reputation = this.GetCombinedReputation(player);
		// Reputation is divided by this scale, clamped to 0..1, square-rooted and scaled to
		// 0..100, so a ratio of 0.25 shows 50.
		float scale = this.ReputationParams[1] / (this.ReputationParams[2] * (1f - this.ReputationParams[0]));
		reputation = Mathf.Sqrt(Mathf.Clamp(reputation / scale, 0f, 1f)) * 100f;
		Telemetry.SaveStore.SetDouble(text, "Reputation", (double)reputation);
		// Without a sponsor, or then without an objective, the remaining keys are not written and
		// keep whatever the section held.
		if (state.Sponsor == -1)
		{
			return;
		}
		Sponsor sponsor = this.Sponsors[(int)state.Sponsor];
		Telemetry.SaveStore.SetString(text, "SponsorName", sponsor.Title);
		Telemetry.SaveStore.SetDouble(text, "SponsorAdvantage", (double)sponsor.Advantage);
		if (state.Objective == -1)
		{
			return;
		}
		Objective objective = this.Objectives[(int)state.Objective];
		Telemetry.SaveStore.SetDouble(text, "ObjectiveTrnType", (double)(sbyte)objective.TournamentType);
		Telemetry.SaveStore.SetULong(text, "ObjectiveRound", (ulong)objective.Round);
		Telemetry.SaveStore.SetULong(text, "ObjectiveNum", (ulong)objective.Num);
	}

	/// <summary>
	/// Writes 13 formatted scores into three sections, taken from rows 1 and 2 and from row 3 plus
	/// the requested year's distance from StartYear. A year two after the start reads row 5.
	/// </summary>
	internal void WriteHistoryTable(ResourceHandle.CommandArgs args)
	{
		int playerNum = args.hsj.fpg(0);
		int yearIndex = args.hsj.fpg(4) - (int)this.Calendar.StartYear;
		string text = args.hsj.fpn(1);
		string text2 = args.hsj.fpn(2);
		string text3 = args.hsj.fpn(3);
		PlayerState player = this.GetPlayerAt(playerNum, -1);
		CoachData.PlayerState state = this.GetTourDraw(player);
		for (int i = 0; i < 13; i++)
		{
			Telemetry.SaveStore.SetString(text, TournamentData.DrawNames[i], Telemetry.dkl(state.MatchScores[1, i], null));
			Telemetry.SaveStore.SetString(text2, TournamentData.DrawNames[i], Telemetry.dkl(state.MatchScores[2, i], null));
			Telemetry.SaveStore.SetString(text3, TournamentData.DrawNames[i], Telemetry.dkl(state.MatchScores[3 + yearIndex, i], null));
		}
	}

	/// <summary>
	/// Clears every one of the 53 weekly entries whose tournament belongs to a Junior-tour
	/// category. The player must be human.
	/// </summary>
	internal void ClearWorldTourEntries(PlayerState player)
	{
		Assert.IsTrue(player.Human, string.Empty);
		CoachData.PlayerState state = this.GetTourDraw(player);
		for (int i = 0; i <= 52; i++)
		{
			CoachData.PlayerState.TournamentEntry entry = state.Tournaments[i];
			if (entry.Tournament != -1)
			{
				Tournament tour = this.SelectBank((int)entry.Tournament);
				CategoryInfo category = this.Categories[(int)tour.Category];
				if (category.Tour == TourKind.Junior)
				{
					entry.Single = (entry.Double = false);
					entry.Tournament = -1;
				}
			}
		}
	}

	/// <summary>
	/// Counts with the same rules FindNthAvailableIndex selects by. Filter -1 counts used
	/// assignments among the first 31. Any other filter counts offers whose dqt or dqu matches it
	/// (0 matches all) and whose FromYear is not after Calendar.Slot.
	/// </summary>
	internal void CountAvailableOffers(ResourceHandle.CommandArgs args)
	{
		int filter = args.hsj.fpg(0);
		CoachData squad = this.Squads[this.ActiveSquadIndex];
		int i;
		int count = 0;
		if (filter == -1)
		{
			i = 0;
			while (i < 31)
			{
				if (squad.Assignments[i].Num != -1)
				{
					count++;
				}
				i++;
			}
		}
		else
		{
			i = 0;
			while (i < this.OfferCount)
			{
				PlayerRecord offer = this.Offers[i];
				if ((filter == 0 || (int)offer.dqt == filter || (int)offer.dqu == filter) && offer.FromYear <= this.Calendar.Slot)
				{
					count++;
				}
				i++;
			}
		}
		args.hsj.fpl((double)count, -1);
	}

	/// <summary>
	/// Returns the Num of the index-th used assignment, or the offer position of the index-th
	/// matching offer. For example, index 2 with used assignments at 0, 3 and 5 gives the Num at 5.
	/// Without a match the decremented count remains, and every result is clamped to 0..80.
	/// </summary>
	internal int FindNthAvailableIndex(int index, int filter)
	{
		CoachData squad = this.Squads[this.ActiveSquadIndex];
		if (filter == -1)
		{
			for (int i = 0; i < 31; i++)
			{
				if (squad.Assignments[i].Num != -1)
				{
					if (index <= 0)
					{
						index = squad.Assignments[i].Num;
						break;
					}
					index--;
				}
			}
		}
		else
		{
			for (int j = 0; j < this.OfferCount; j++)
			{
				PlayerRecord offer = this.Offers[j];
				if ((filter == 0 || (int)offer.dqt == filter || (int)offer.dqu == filter) && offer.FromYear <= this.Calendar.Slot)
				{
					if (index <= 0)
					{
						index = j;
						break;
					}
					index--;
				}
			}
		}
		return Mathf.Clamp(index, 0, 80);
	}

	/// <summary>
	/// Four bands map to their partners; every other band, including the targets, maps to dkb.
	/// </summary>
	internal PriceBand ToNextTier(PriceBand band)
	{
		switch (band)
		{
		case PriceBand.dki:
			return PriceBand.dkc;

		case PriceBand.dkj:
			return PriceBand.dkd;

		case PriceBand.dkk:
			return PriceBand.dke;

		case PriceBand.dkl:
			return PriceBand.dkf;

		default:
			return PriceBand.dkb;
		}
	}

	/// <summary>
	/// Resolves the index-th used assignment. Mode cfg makes the assignment travel with only this
	/// slot (and pay for it), or clears travel if it already did. Mode 0 toggles paying for the
	/// slot. Other modes change nothing.
	/// </summary>
	internal void ToggleTravelPayment(ResourceHandle.CommandArgs args)
	{
		int index = args.hsj.fpg(0);
		int slot = args.hsj.fpg(1);
		TravelMode mode = (TravelMode)args.hsj.fpg(2);
		CoachData squad = this.Squads[this.ActiveSquadIndex];
		index = this.FindNthAvailableIndex(index, -1);
		int assignmentIndex = squad.FindSlotByNum(index);
		Assert.IsTrue(assignmentIndex != -1, string.Empty);
		CoachData.PlayerAssignment assignment = squad.Assignments[assignmentIndex];
		if (mode == TravelMode.cfg)
		{
			if ((assignment.TravelWith & 1 << slot) != 0)
			{
				assignment.TravelWith = 0;
				return;
			}
			assignment.TravelWith = (short)(1 << slot);
			assignment.PayFor |= (short)(1 << slot);
			return;
		}
		else
		{
			if (mode != default(TravelMode))
			{
				return;
			}
			// Dropping the last paying slot settles the payment and frees the assignment, lowering
			// NbActivePlayers once.
			if ((int)(assignment.PayFor ^ (short)(1 << slot)) == 0)
			{
				squad.SettlePayment(assignmentIndex, false);
				if (squad.Assignments[assignmentIndex].Num != -1)
				{
					squad.Assignments[assignmentIndex].Num = -1;
					squad.NbActivePlayers--;
				}
			}
			// A slot no longer paid for also stops travelling.
			if ((assignment.PayFor & 1 << slot) != 0)
			{
				assignment.TravelWith &= (short)(~(short)(1 << slot));
			}
			assignment.PayFor ^= (short)(1 << slot);
			return;
		}
	}

	internal void SetSquadField(ResourceHandle.CommandArgs args)
	{
		// Argument 0 is read as a number, except for edh, which reads it as the coach name.
		// ApplyCoachSettings runs after every call, even for an unmatched field.
		float value = args.hsj.fph(0);
		SquadField field = (SquadField)args.hsj.fpg(1);
		CoachData squad = this.Squads[this.ActiveSquadIndex];
		switch (field)
		{
		case SquadField.eda:
			squad.Ambition = value;
			break;
		case SquadField.edb:
			squad.Discipline = value;
			break;
		case SquadField.edc:
			squad.Teamwork = value;
			break;
		case SquadField.edd:
			squad.Fitness = value;
			break;
		case SquadField.ede:
			squad.Morale = value;
			break;
		case SquadField.edf:
			squad.dts = (PriceBand)((int)value);
			break;
		case SquadField.edg:
			squad.Country = (int)value;
			break;
		case SquadField.edh:
			squad.CoachName = args.hsj.fpn(0);
			break;
		}
		squad.ApplyCoachSettings();
	}

	/// <summary>
	/// Removes a human player from the squad and stores them in an intern slot. player.Fitness
	/// holds the player's index in squad.Players, and every bit index in the assignment masks above
	/// it must shift down.
	/// </summary>
	internal void PromoteIntern(ResourceHandle.CommandArgs args)
	{
		CoachData squad = this.Squads[this.ActiveSquadIndex];
		int playerNum = args.hsj.fpg(0);
		PlayerState player = this.GetPlayer(playerNum);
		Assert.IsTrue(player.Human, string.Empty);
		if (!player.Human)
		{
			return;
		}
		CoachData.PlayerState state = this.GetTourDraw(player);
		if (args.hsj.fpg(1) == 0)
		{
			squad.BestIndex++;
			this.bdo(playerNum, ResultKind.dpx);
			float reputation = this.GetCombinedReputation(player);
			// The squad's Reputation2 shrinks when reputation misses ObjectiveScore or cash is
			// negative. For example, 60 against 100 with no debt gives ratio 0.45 and a factor of
			// 0.89. Debt scales the ratio by 1 - (debt / 40000)^1.25, floored at 0.
			if (reputation < state.ObjectiveScore || state.Cash < 0)
			{
				float ratio = reputation / state.ObjectiveScore * 0.75f;
				if (state.Cash < 0)
				{
					ratio *= Mathf.Max(0f, 1f - Mathf.Pow((float)(-(float)state.Cash) / 40000f, 1.25f));
				}
				if (ratio < 1f)
				{
					squad.Reputation2 *= 0.8f + 0.2f * ratio;
				}
			}
		}
		// Looks for another squad player on the same team. Without one, the team's assignments are
		// detached and a selection of that team is cleared. With one, they travel with and pay for
		// that player's slot.
		if (!player.InCoachCenter)
		{
			int i;
			for (i = 0; i < (int)squad.NbPlayers; i++)
			{
				if (i != (int)player.Fitness)
				{
					if (squad.Players[i].Team == state.Team)
					{
						break;
					}
				}
			}
			if (i == (int)squad.NbPlayers && squad.SelectedIndex == state.Team)
			{
				squad.Assignments[30].Team = (squad.SelectedIndex = -1);
			}
			int j;
			for (j = 0; j < 30; j++)
			{
				CoachData.PlayerAssignment assignment = squad.Assignments[j];
				if (assignment.Num != -1)
				{
					if (assignment.Team == state.Team)
					{
						if (i == (int)squad.NbPlayers)
						{
							assignment.Team = -1;
							assignment.TravelWith = 0;
						}
						else
						{
							assignment.TravelWith = (short)(1 << i);
							assignment.PayFor |= (short)(1 << i);
						}
					}
				}
			}
		}
		int k;
		for (k = 0; k < 30; k++)
		{
			CoachData.PlayerAssignment assignment = squad.Assignments[k];
			// Deletes the leaving slot's bit: lower bits stay and higher bits move down one.
			// Fitness 1 turns 0b1011 into 0b101. An empty PayFor falls back to slot 0.
			int lowMask = (player.Fitness != 0) ? ((1 << (int)player.Fitness) - 1) : 0;
			int highMask = ~((1 << (int)player.Fitness + 1) - 1);
			if (assignment.Num != -1)
			{
				assignment.TravelWith = (short)(((int)assignment.TravelWith & lowMask) + (((int)assignment.TravelWith & highMask) >> 1));
				assignment.PayFor = (short)(((int)assignment.PayFor & lowMask) + (((int)assignment.PayFor & highMask) >> 1));
				if (assignment.PayFor == 0)
				{
					assignment.PayFor = 1;
				}
			}
		}
		// Later players move down one place, and their Fitness follows so it keeps matching their
		// index.
		k = (int)player.Fitness + 1;
		while (k < (int)squad.NbPlayers)
		{
			Telemetry.dkh<CoachData.PlayerState>(ref squad.Players[k - 1], ref squad.Players[k]);
			PlayerState other = this.GetPlayer((int)squad.Players[k - 1].TourNum);
			Assert.IsTrue(other.Human && (int)other.Fitness == k, string.Empty);
			other.Fitness -= 1;
			k++;
		}
		squad.NbPlayers -= 1;
		player.Human = false;
		player.WasHuman = true;
		int slot = -1;
		// Takes the first intern slot with Tier 0, or else the lowest Tier. An evicted occupant
		// loses WasHuman. The new intern starts at Tier 52 with the player's skills, talents,
		// confidence and progress.
		for (int n = 0; n < 16; n++)
		{
			if (this.Interns[n].Tier == 0)
			{
				slot = n;
				break;
			}
			if (slot == -1 || this.Interns[n].Tier < this.Interns[slot].Tier)
			{
				slot = n;
			}
		}
		Intern intern = this.Interns[slot];
		if (intern.Tier != 0)
		{
			this.GetPlayer((int)intern.TourNum).WasHuman = false;
		}
		intern.TourNum = (short)playerNum;
		intern.Tier = 52;
		ArrayUtil.cih<float>(intern.Skill, this.sb(playerNum).Skill, 0);
		ArrayUtil.cih<float>(intern.Talent, state.Skills, 0);
		intern.Potential = state.Confidence;
		intern.Average = state.Progress;
		this.PlayerCount--;
		Telemetry.SaveStore.SetDouble("WT_Intern", "NbPlayer", (double)this.PlayerCount);
		this.bam("WorldTour", true, -1);
	}

	internal void GetPlayerCount(ResourceHandle.CommandArgs args)
	{
		CoachData squad = this.Squads[this.ActiveSquadIndex];
		args.hsj.fpl((double)squad.GoalIndex, -1);
	}

	/// <summary>
	/// Swaps two squad players' entries and their Fitness indices, then exchanges bits firstNum and
	/// secondNum in every used assignment's PayFor and TravelWith. had keeps the first bit before
	/// it is overwritten, so 0b01 becomes 0b10.
	/// </summary>
	internal void SwapPlayerSlots(ResourceHandle.CommandArgs args)
	{
		CoachData squad = this.Squads[this.ActiveSquadIndex];
		int firstNum = args.hsj.fpg(0);
		int secondNum = args.hsj.fpg(1);
		PlayerState first = this.GetPlayerAt(firstNum, -1);
		PlayerState second = this.GetPlayerAt(secondNum, -1);
		Telemetry.dkh<CoachData.PlayerState>(ref squad.Players[(int)first.Fitness], ref squad.Players[(int)second.Fitness]);
		byte slot = first.Fitness;
		first.Fitness = second.Fitness;
		second.Fitness = slot;
		short firstBit = (short)(1 << firstNum);
		short secondBit = (short)(1 << secondNum);
		int i = 0;
		while (i < 31)
		{
			CoachData.PlayerAssignment assignment = squad.Assignments[i];
			if (assignment.Num != -1)
			{
				int had = (int)(assignment.PayFor & firstBit);
				if ((int)(assignment.PayFor & secondBit) != 0)
				{
					assignment.PayFor |= firstBit;
				}
				else
				{
					assignment.PayFor &= (short)(~(short)firstBit);
				}
				if (had != 0)
				{
					assignment.PayFor |= secondBit;
				}
				else
				{
					assignment.PayFor &= (short)(~(short)secondBit);
				}
				had = (int)(assignment.TravelWith & firstBit);
				if ((int)(assignment.TravelWith & secondBit) != 0)
				{
					assignment.TravelWith |= firstBit;
				}
				else
				{
					assignment.TravelWith &= (short)(~(short)firstBit);
				}
				if (had != 0)
				{
					assignment.TravelWith |= secondBit;
				}
				else
				{
					assignment.TravelWith &= (short)(~(short)secondBit);
				}
			}
			i++;
		}
	}

	/// <summary>
	/// Reads a schedule statistic for the player at 0 in the given draw. EndOfGame sums edj through
	/// edm, each weighted by PointWeights. That loop relies on those enum values being contiguous,
	/// and edj sums as many Flags entries as GetGenderOf returns for the senior tour.
	/// </summary>
	internal int ComputeStat(ScheduleKind kind, int drawType)
	{
		CoachData squad = this.Squads[this.ActiveSquadIndex];
		PlayerState player = this.GetPlayerAt(0, -1);
		CoachData.PlayerState state = this.GetTourDraw(player);
		MatchList history = player.Compet[drawType].Histories[0][1];
		int total = 0;
		switch (kind)
		{
		case ScheduleKind.edi:
			return Mathf.RoundToInt(squad.Fatigue);
		case ScheduleKind.edj:
			for (int i = 0; i < (int)this.GetGenderOf(TourKind.Senior); i++)
			{
				total += (int)history.Flags[i];
			}
			break;
		case ScheduleKind.edk:
			return (int)state.RankHistory[0, drawType, 2, 18];
		case ScheduleKind.edl:
			return (int)history.Flags[0];
		case ScheduleKind.edm:
			return (int)state.RankHistory[0, drawType, 2, 19];
		case ScheduleKind.EndOfGame:
			for (ScheduleKind part = ScheduleKind.edj; part <= ScheduleKind.edm; part++)
			{
				total += (int)((float)this.ComputeStat(part, drawType) * TournamentData.PointWeights[(int)part]);
			}
			break;
		}
		return total;
	}
}
