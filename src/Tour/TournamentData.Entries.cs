/*
 * Handles a player's tournament entries: prize money, court names, how many matches are planned
 * for each day, skill blending, and the entry, withdrawal and loss handling that moves players
 * between brackets. A bracket is found by category index and sex index, in Brackets2, or in
 * BracketsByPlayer for indices at or above BracketSize; SelectBank then gives its Tournament and
 * CategoryInfo. TryEnterMatch uses GetEntryStatus to decide whether a player enters, is withdrawn
 * or is excluded. HandleRoundLoss records a loss, repeats once for a doubles partner, and calls
 * ResolvePlannedMatches, which uses FindEarliestFreeDay to keep, drop or travel to a human's
 * planned entries. That plan is held in the CoachData.PlayerState from GetTourDraw: ChemistryC
 * with Focus as its sex index, and RebookWeek as a second entry, always in doubles.
 */
using System;
using UnityEngine;
using TMPro;
using Object = UnityEngine.Object;

internal partial class TournamentData
{
	/// <summary>
	/// Picks a base amount by mode, then scales it by currency and by round. Example:
	/// Gain[lostRound] of 1000 with currency 163 gives 1500, and round 1 cuts that to 300.
	/// </summary>
	internal int CalculatePrizeMoney(TournamentData.Tournament bnk, bool forceLost, int round, int lostRound)
	{
		TournamentData.CategoryInfo category = this.Categories[(int)bnk.Category];
		int result;
		// A forced loss reads the Prizes table, not Gain, and the assert requires lostRound to be
		// a valid Prizes index.
		if (forceLost)
		{
			Assert.IsTrue(lostRound >= 0 && lostRound < bnk.Prizes.Length, "Wrong lost round (Q)");
			result = ((lostRound < 0) ? 0 : bnk.Prizes[lostRound]);
		}
		else if (category.bvw == TournamentData.BankMode.Fixed)
		{
			// In Fixed mode the gain index is capped at NbRound[round]. Example: with
			// NbRound[round] of 5, a lostRound of 7 reads Gain[5].
			if (lostRound < (int)bnk.NbRound[round])
			{
				result = (int)bnk.Gain[lostRound];
			}
			else
			{
				result = (int)bnk.Gain[(int)bnk.NbRound[round]];
			}
		}
		else
		{
			Assert.IsTrue(lostRound >= 0, "No lost round");
			result = ((lostRound < 0) ? 0 : bnk.Gain[lostRound]);
		}
		// Each int-to-float scaling truncates toward zero when cast back, so small amounts can
		// lose their fraction at every step.
		if (bnk.Currency == 8364)
		{
			result = (int)((float)result * 1.2f);
		}
		else if (bnk.Currency == 163)
		{
			result = (int)((float)result * 1.5f);
		}
		if (round == 1)
		{
			result = (int)((float)result * 0.2f);
		}
		return result;
	}

	/// <summary>
	/// Adds a prefix and a two-digit number, then a trailing '/'. Example: 512 gives
	/// "CoachCenterCourt02/"; with the default auto count of 4, 6 gives "CustomCourt02/" and 4
	/// gives "Court04/".
	/// </summary>
	internal string GetCourtName(int iNbBaseCourt)
	{
		string text;
		if (iNbBaseCourt >= 510)
		{
			text = "CoachCenterCourt";
			iNbBaseCourt -= 510;
		}
		else
		{
			// Reads the auto court count from the save store, defaulting to 4. A value equal to
			// the count still counts as a plain "Court".
			int nbAutoCourt = Telemetry.SaveStore.GetInt("Intern", "AutoNbBaseCourt", 4, true);
			if (iNbBaseCourt > nbAutoCourt)
			{
				text = "CustomCourt";
				iNbBaseCourt -= nbAutoCourt;
			}
			else
			{
				text = "Court";
			}
		}
		return text + iNbBaseCourt.ToString("D2") + '/';
	}

	/// <summary>
	/// Works out, for one day, how many matches are planned in two counters, using two 64-bit
	/// patterns in which each day has a four-bit group and each week has seven groups. Only bit 0
	/// of the chosen group is tested. A set bit gives nwMatch 0 and nbMatch the full NbMatch; a
	/// clear bit gives half of NbMatch in each.
	/// </summary>
	internal void GetPlannedMatchCounts(int iCategory, int iSex, out int nwMatch, out int nbMatch, int iRound)
	{
		// Category indices below BracketSize read Brackets2; higher indices read BracketsByPlayer
		// after subtracting BracketSize, matching the offset TryEnterQualifier adds.
		TournamentData.Bracket bracket = (iCategory < TournamentData.BracketSize) ? this.Brackets2[iCategory][iSex] : this.BracketsByPlayer[iCategory - TournamentData.BracketSize][iSex];
		TournamentData.Tournament tournament = this.SelectBank((int)bracket.BnkNum);
		TournamentData.CategoryInfo category = this.Categories[(int)tournament.Category];
		long pattern = 0L;
		long pattern2 = 0L;
		nwMatch = 0;
		nbMatch = (int)bracket.NbMatch;
		// Qualifying brackets look one week further ahead, while Playoff mode sets this back to 0.
		int weekShift = bracket.Qualif ? 1 : 0;
		if (category.bvw == TournamentData.BankMode.Playoff)
		{
			Assert.IsTrue(bracket.NbRound == 1, string.Empty);
			pattern = TournamentData.PlayoffPatterns[iSex * 2];
			pattern2 = TournamentData.PlayoffPatterns[1 + iSex * 2];
			weekShift = 0;
		}
		else if (category.bvw == TournamentData.BankMode.Fixed)
		{
			Assert.IsTrue((int)tournament.NbRound[iSex] <= 6, string.Empty);
			pattern = TournamentData.FixedPatterns[0];
			pattern2 = TournamentData.FixedPatterns[1];
		}
		else
		{
			// The longest draw across both sexes, or across both qualifying draws, decides whether
			// the early or the late pattern table applies.
			int maxRound = bracket.Qualif ? Mathf.Max((int)category.Qualif[0].NbRound, (int)category.Qualif[1].NbRound) : Mathf.Max((int)tournament.NbRound[0], (int)tournament.NbRound[1]);
			int row = (int)(bracket.NbRound - 1);
			Assert.IsTrue(row < 7, string.Empty);
			// The normal table is used when no draw is longer than 6 rounds, or when this bracket
			// is the final round; a draw of 96 moves one row down. Example: maxRound 7 and NbRound
			// 3 give row 2, which is not the last row, so LatePatterns row max(0, 3 + 1 - 6) = 0
			// is used.
			if (maxRound <= 6 || row == maxRound - 1)
			{
				if (Mathf.Max((int)tournament.Draw[0], (int)tournament.Draw[1]) == 96)
				{
					row++;
				}
				pattern = TournamentData.RoundPatterns[row, 0];
				pattern2 = TournamentData.RoundPatterns[row, 1];
			}
			else
			{
				row = Mathf.Max(0, row + 1 - 6);
				pattern = TournamentData.LatePatterns[row, 0];
				pattern2 = TournamentData.LatePatterns[row, 1];
			}
		}
		int qualifIndex = bracket.Qualif ? 1 : 0;
		// Per-category totals replace the table patterns only when both totals have a nonzero
		// four-bit group for at least NbRound groups.
		if (category.Totals[iSex, qualifIndex, 0] != 0L)
		{
			bool complete = true;
			// With the first limit the loop tests 14 four-bit groups; with the second it tests 7.
			long limit = (bracket.NbRound <= 6) ? 72057594037927935L : 268435455L;
			for (int j = 0; j < 2; j++)
			{
				long total = category.Totals[iSex, qualifIndex, j];
				int count = 0;
				for (long mask = 15L; mask <= limit; mask <<= 4)
				{
					if ((mask & total) != 0L)
					{
						count++;
					}
				}
				if (count < (int)bracket.NbRound)
				{
					complete = false;
					break;
				}
			}
			if (complete)
			{
				pattern = category.Totals[iSex, qualifIndex, 0];
				pattern2 = category.Totals[iSex, qualifIndex, 1];
			}
		}
		// Example: iRound 3 and a week offset of 1 give shift 4 * (2 + 7) = 36, so bit 36 of each
		// pattern is tested.
		byte shift = (byte)(4 * (iRound - 1 + 7 * MathUtil.cwh(this.Calendar.Week - tournament.Week + weekShift, 52)));
		if ((pattern >> (int)shift & 1L) != 0L)
		{
			nwMatch = 0;
		}
		else
		{
			nwMatch = (int)(bracket.NbMatch >> 1);
		}
		if ((pattern2 >> (int)shift & 1L) != 0L)
		{
			nbMatch = (int)bracket.NbMatch;
		}
		else
		{
			nbMatch = (int)(bracket.NbMatch >> 1);
		}
	}

	/// <summary>
	/// Tries days 1 to 7 and returns the first day on which nwMatch is below nbMatch. It falls back
	/// to 7 when no day qualifies.
	/// </summary>
	internal int FindEarliestFreeDay(int iCategory, int iSex)
	{
		for (int i = 1; i <= 7; i++)
		{
			this.GetPlannedMatchCounts(iCategory, iSex, out int nwMatch, out int nbMatch, i);
			if (nwMatch < nbMatch)
			{
				return i;
			}
		}
		return 7;
	}

	/// <summary>
	/// Clamps the country index to 0..519 before indexing ClubLevels, so any out-of-range value
	/// maps to the first or the last entry.
	/// </summary>
	internal City GetCityInfo(int iCountry, int iSex)
	{
		City city = (City)CGame.Saves.ClubLevels[Mathf.Clamp(iCountry, 0, 519)];
		return city;
	}

	/// <summary>
	/// Stores fQualif in slot 42 and rebuilds slots 0 to 41 from BlendTable. Row 1 of the table is
	/// used for a non-negative value and row 0 for a negative one; only the magnitude scales the
	/// blend. afSkill must have at least 43 entries.
	/// </summary>
	internal void ApplyCoefficients(float[] afSkill, float fQualif)
	{
		afSkill[42] = fQualif;
		int side = afSkill[42] < 0f ? 0 : 1;
		for (int i = 0; i < 42; i++)
		{
			// Slots 6 to 9 blend linearly from 1 toward the table value. Example: a table value of
			// 3 and a magnitude of 0.5 give 0.5 + 1.5 = 2.
			if (i == 6 || i == 7 || i == 8 || i == 9)
			{
				afSkill[i] = 1f * (1f - Mathf.Abs(afSkill[42])) + this.BlendTable[side, i] * Mathf.Abs(afSkill[42]);
			}
			else if (this.BlendTable[side, i] > -1f)
			{
				afSkill[i] = this.BlendTable[side, i] * Mathf.Abs(afSkill[42]);
			}
			else
			{
				// Table entries of -1 or lower use a reciprocal form. Example: -2 with a magnitude
				// of 0.5 gives factor 1 - 0.5 * 0.5 = 0.75 and a result of about -1.333; a
				// magnitude of 0 gives exactly -1.
				float factor = 1f / -this.BlendTable[side, i];
				factor = 1f - factor * Mathf.Abs(afSkill[42]);
				afSkill[i] = -1f / factor;
			}
		}
	}

	/// <summary>
	/// True only when both tournaments are in National categories and share a Country. The first
	/// bank goes through SelectBank, while the second is read directly from Tournaments.
	/// </summary>
	internal bool IsSameCountryPair(int iBnk1, int iBnk2)
	{
		TournamentData.Tournament first = this.SelectBank(iBnk1);
		TournamentData.Tournament second = this.Tournaments[iBnk2];
		TournamentData.CategoryInfo firstCategory = this.Categories[(int)first.Category];
		TournamentData.CategoryInfo secondCategory = this.Categories[(int)second.Category];
		return firstCategory.TypeRank == TournamentData.Gender.National && secondCategory.TypeRank == TournamentData.Gender.National && first.Country == second.Country;
	}

	/// <summary>
	/// iPartner is used as the sex index into Compet. The checks run in a fixed order, so Entered
	/// takes precedence over either Blocked result.
	/// </summary>
	internal TournamentData.EntryStatus GetEntryStatus(int iPlayer, int iBnk2, int iPartner)
	{
		Assert.IsTrue(iPlayer >= 0, string.Empty);
		if (iPlayer < 0)
		{
			return TournamentData.EntryStatus.Available;
		}
		PlayerState player = this.GetPlayer(iPlayer);
		TournamentData.CompetitorSlot slot = player.Compet[iPartner];
		TournamentData.CompetitorSlot otherSlot = player.Compet[iPartner ^ 1];
		// A placing in another bank that still has no lost round (-1) means the player is active
		// in that bank for this sex.
		if (slot.Placing != -1)
		{
			TournamentData.Bracket bracket = this.Brackets2[(int)slot.Placing][iPartner];
			if ((int)bracket.BnkNum != iBnk2 && slot.LostRound == -1)
			{
				return TournamentData.EntryStatus.Entered;
			}
		}
		if (otherSlot.Placing != -1)
		{
			TournamentData.Bracket otherBracket = this.Brackets2[(int)otherSlot.Placing][iPartner ^ 1];
			if ((int)otherBracket.BnkNum != iBnk2 && otherSlot.LostRound == -1)
			{
				return TournamentData.EntryStatus.Blocked;
			}
		}
		// For a human, a planned entry in ChemistryC pointing at another bank also blocks, even
		// when it has not been entered yet.
		if (player.Human)
		{
			CoachData.PlayerState state = this.GetTourDraw(player);
			if (state.ChemistryC != -1)
			{
				TournamentData.Bracket planned = this.Brackets2[(int)state.ChemistryC][(int)state.Focus];
				if ((int)planned.BnkNum != iBnk2)
				{
					return TournamentData.EntryStatus.Blocked;
				}
			}
		}
		return TournamentData.EntryStatus.Available;
	}

	/// <summary>
	/// Returns iPlayer when the player can play, -7 when injury rules them out, and -2 when they
	/// are withdrawn or excluded. Negative input is passed back unchanged.
	/// </summary>
	internal int TryEnterMatch(int iPlayer, int iCategory, int iSex, int iBnk)
	{
		if (iPlayer < 0)
		{
			return iPlayer;
		}
		TournamentData.Bracket bracket = this.Brackets2[iCategory][iSex];
		PlayerState player = this.GetPlayer(iPlayer);
		Assert.IsTrue(bracket.BnkNum != -1, string.Empty);
		bool hasPartner = iSex == 1 && (int)player.Partner[0] != -1;
		PlayerState partner = hasPartner ? this.GetPlayer((int)player.Partner[0]) : null;
		// Fast path: the player, and any doubles partner, are either unseeded or seeded in this
		// bank, and this sex slot is already playing.
		if (player.Seed == -1 || (int)player.Seed == (int)bracket.BnkNum)
		{
			if (player.Compet[iSex].Playing)
			{
				if (!hasPartner || partner.Seed == -1 || (int)partner.Seed == (int)bracket.BnkNum)
				{
					// Incapacitation is cleared for computer-controlled players only in day phase
					// 0; humans keep the flag so the injury event below can fire.
					if (this.DayPhase == 0)
					{
						if (player.Incapacitated && !player.Human)
						{
							player.Incapacitated = false;
						}
						if (hasPartner && partner.Incapacitated && !partner.Human)
						{
							partner.Incapacitated = false;
						}
					}
					// (NbTrainingHour + 5) / 6 rounds the hours up to whole days. Example: 13
					// hours needs 3 injury days before the player is ruled out.
					if (this.GetInjuryDays(player.TourNum, true, true) >= (int)(player.NbTrainingHour + 6 - 1) / 6 || (hasPartner && this.GetInjuryDays(partner.TourNum, true, true) >= (int)(partner.NbTrainingHour + 6 - 1) / 6))
					{
						if ((player.Human && player.Incapacitated) || (hasPartner && partner.Human && partner.Incapacitated))
						{
							this.PostEvent(TournamentData.EventKind2.Injured, iCategory, iSex, iPlayer, 1f, 0f, false);
						}
						return -7;
					}
					return iPlayer;
				}
			}
		}
		// Everything below handles a player who is not yet placed here, which the asserts allow
		// only in a qualifier at its final round.
		Assert.IsTrue(bracket.Qualif, string.Empty);
		Assert.IsTrue((int)bracket.NbRound == (int)bracket.Round, string.Empty);
		TournamentData.Tournament tournament = this.SelectBank((int)bracket.BnkNum);
		TournamentData.CategoryInfo category = this.Categories[(int)tournament.Category];
		TournamentData.CompetitorSlot slot = player.Compet[iSex];
		TournamentData.EntryStatus status = this.GetEntryStatus(iPlayer, (int)bracket.BnkNum, iSex);
		TournamentData.EntryStatus partnerStatus = hasPartner ? this.GetEntryStatus((int)player.Partner[0], (int)bracket.BnkNum, iSex) : TournamentData.EntryStatus.Available;
		if (status != TournamentData.EntryStatus.Available || partnerStatus != TournamentData.EntryStatus.Available)
		{
			// The bank the player belongs to now is the player's seed, then the partner's seed,
			// and otherwise this bracket's bank.
			int currentBnk = (player.Seed != -1) ? (int)player.Seed : ((hasPartner && partner.Seed != -1) ? (int)partner.Seed : (int)bracket.BnkNum);
			TournamentData.CategoryInfo currentCategory = this.Categories[(int)this.Tournaments[currentBnk].Category];
			// A withdrawal with a replacement is allowed when nobody is Blocked, the tour is the
			// same and this category's type rank is at most one below the current one's; otherwise
			// the player is excluded.
			if (status != TournamentData.EntryStatus.Blocked && partnerStatus != TournamentData.EntryStatus.Blocked && category.Tour == currentCategory.Tour && (int)category.TypeRank >= (int)currentCategory.TypeRank - 1)
			{
				if (player.Human || (hasPartner && partner.Human))
				{
					this.PostEvent(TournamentData.EventKind2.Withdrawn, iCategory, iSex, iPlayer, 0f, 0f, false);
				}
				this.FindReplacement(iPlayer, (int)bracket.BnkNum, false, true, iSex, true, false);
				if ((int)slot.Placing == iCategory)
				{
					slot.Placing = -1;
					slot.Playing = false;
				}
			}
			else
			{
				float partnerFlag = (hasPartner && partnerStatus != TournamentData.EntryStatus.Blocked) ? 1f : 0f;
				if (player.Human || (hasPartner && partner.Human))
				{
					this.PostEvent(TournamentData.EventKind2.Excluded, iCategory, iSex, iPlayer, partnerFlag, 0f, false);
				}
				if ((int)slot.Placing == iCategory)
				{
					slot.Placing = -1;
					slot.Playing = false;
					if (hasPartner)
					{
						partner.Compet[iSex].Placing = -1;
						partner.Compet[iSex].Playing = false;
						if (partner.Compet[0].Placing == -1)
						{
							partner.Seed = -1;
						}
					}
				}
			}
			// Updates a human's plan: in doubles the RebookWeek entry is dropped, along with
			// ChemistryC if it was a doubles plan; in singles the doubles RebookWeek becomes the
			// main plan.
			if (player.Human)
			{
				CoachData.PlayerState state = this.GetTourDraw(player);
				if (iSex == 1)
				{
					state.RebookWeek = -1;
					if (state.Focus == 1)
					{
						state.ChemistryC = -1;
					}
				}
				else
				{
					state.ChemistryC = state.RebookWeek;
					state.Focus = 1;
					state.RebookWeek = -1;
				}
			}
			if (hasPartner && this.IsHuman((int)player.Partner[0]))
			{
				CoachData.PlayerState partnerState = this.GetTourDraw(partner);
				if (iSex == 1)
				{
					partnerState.RebookWeek = -1;
					if (partnerState.Focus == 1)
					{
						partnerState.ChemistryC = -1;
					}
				}
				else
				{
					partnerState.ChemistryC = partnerState.RebookWeek;
					partnerState.Focus = 1;
					partnerState.RebookWeek = -1;
				}
			}
			iPlayer = -2;
		}
		else
		{
			Assert.IsTrue(category.bvw != TournamentData.BankMode.Playoff, string.Empty);
			// Placement happens only if the player is seeded elsewhere or this slot is not
			// playing, so a repeat call leaves an existing entry alone.
			if ((player.Seed != -1 && (int)player.Seed != (int)bracket.BnkNum) || !slot.Playing)
			{
				// The career is not archived when this entry is exactly what a human planned,
				// either the main plan or the doubles RebookWeek.
				bool archive = true;
				if (player.Human)
				{
					CoachData.PlayerState playerState = this.GetTourDraw(player);
					if ((int)playerState.ChemistryC == iCategory && (int)playerState.Focus == iSex)
					{
						archive = false;
					}
					else if (iSex == 1 && (int)playerState.RebookWeek == iCategory)
					{
						archive = false;
					}
				}
				if (archive && !slot.CareerArchived)
				{
					this.ArchiveCareer(iPlayer, true, iSex);
				}
				player.Seed = bracket.BnkNum;
				slot.Placing = (sbyte)iCategory;
				slot.Playing = true;
				// Seed codes from the bracket: 0 or more is a real seed, -3 marks a qualifier and
				// -4 a wildcard. Any other negative value leaves all three cleared.
				slot.Seed = (sbyte)((bracket.Seed[iBnk] >= 0) ? bracket.Seed[iBnk] : -1);
				slot.Qualified = (bracket.Seed[iBnk] == -3);
				slot.Wildcard = (bracket.Seed[iBnk] == -4);
			}
			if (hasPartner)
			{
				if ((partner.Seed != -1 && (int)partner.Seed != (int)bracket.BnkNum) || !partner.Compet[1].Playing)
				{
					TournamentData.CompetitorSlot partnerSlot = partner.Compet[iSex];
					bool archivePartner = true;
					if (partner.Human)
					{
						CoachData.PlayerState partnerDraw = this.GetTourDraw(partner);
						if ((int)partnerDraw.ChemistryC == iCategory && (int)partnerDraw.Focus == iSex)
						{
							archivePartner = false;
						}
						else if (iSex == 1 && (int)partnerDraw.RebookWeek == iCategory)
						{
							archivePartner = false;
						}
					}
					if (archivePartner && !partnerSlot.CareerArchived)
					{
						this.ArchiveCareer((int)player.Partner[0], true, iSex);
					}
					partner.Seed = bracket.BnkNum;
					partnerSlot.Placing = (sbyte)iCategory;
					partnerSlot.Playing = true;
					// The partner copies the player's seed flags so both halves of the team enter
					// with the same status.
					partnerSlot.Seed = slot.Seed;
					partnerSlot.Qualified = slot.Qualified;
					partnerSlot.Wildcard = slot.Wildcard;
				}
			}
		}
		return iPlayer;
	}

	/// <summary>
	/// iType sets how far below the current category a main-draw offer may go: 0 allows one rank
	/// lower, 1 allows one rank lower only on a draw below 0.5, and 2 allows equal or higher only.
	/// Returns true only when the stored setting accepts the entry.
	/// </summary>
	internal bool TryEnterQualifier(int iPlayer, int iSex, int iType)
	{
		if (iType > 2)
		{
			return false;
		}
		PlayerState player = this.GetPlayer(iPlayer);
		TournamentData.Bracket bracket = this.Brackets2[(int)player.Compet[iSex].Placing][iSex];
		TournamentData.Tournament tournament = this.SelectBank((int)bracket.BnkNum);
		TournamentData.CategoryInfo category = this.Categories[(int)tournament.Category];
		// The better, that is lower, ranking position of the player and the doubles partner is
		// used. If the partner's is better, iPlayer switches to the partner for the replacement
		// below.
		int bestPos = (int)player.Compet[iSex].Rank[(int)((sbyte)category.Tour)][0].Pos;
		// A player who already has a tournament next week gets no offer.
		if (this.GetTournamentForWeek(player, this.Calendar.Week + 1, -1) != -1)
		{
			return false;
		}
		if (iSex == 1 && player.Partner[0] != -1)
		{
			int partnerPos = (int)this.GetPlayer((int)player.Partner[0]).Compet[iSex].Rank[(int)((sbyte)category.Tour)][0].Pos;
			if (partnerPos < bestPos)
			{
				bestPos = partnerPos;
				iPlayer = (int)player.Partner[0];
			}
		}
		for (int i = 0; i < TournamentData.BracketSize; i++)
		{
			TournamentData.Bracket other = this.BracketsByPlayer[i][iSex];
			if (other.BnkNum != -1 && !other.Qualif)
			{
				TournamentData.Tournament otherTournament = this.SelectBank((int)other.BnkNum);
				TournamentData.CategoryInfo otherCategory = this.Categories[(int)otherTournament.Category];
				if (other.Offset != -1)
				{
					// Compares the ranking index of the player referenced by other.Offset with
					// bestPos, so only brackets whose reference player ranks below bestPos are
					// considered.
					int index = (int)this.GetPlayer((int)other.Offset).Compet[iSex].Rank[(int)((sbyte)category.Tour)][0].Index;
					if (index < bestPos)
					{
						// A Senior player is never offered a Junior draw; a Junior player gets a
						// Senior draw only with iType 0 and a type rank at least one above.
						if (otherCategory.Tour != TourKind.Junior || category.Tour != TourKind.Senior)
						{
							bool enter = false;
							if (otherCategory.Tour == TourKind.Senior && category.Tour == TourKind.Junior)
							{
								if (iType == 0 && (int)otherCategory.TypeRank >= (int)category.TypeRank + 1)
								{
									enter = true;
								}
							}
							else if (iType == 0)
							{
								if ((int)otherCategory.TypeRank >= (int)category.TypeRank - 1)
								{
									enter = true;
								}
							}
							else if (iType == 1)
							{
								if ((int)otherCategory.TypeRank == (int)category.TypeRank - 1)
								{
									enter = (NextFloat() < 0.5f);
								}
								else if ((int)otherCategory.TypeRank >= (int)category.TypeRank)
								{
									enter = true;
								}
							}
							else if (iType == 2 && (int)otherCategory.TypeRank >= (int)category.TypeRank)
							{
								enter = true;
							}
							if (enter)
							{
								// The bracket index is passed plus BracketSize so that readers
								// such as GetPlannedMatchCounts resolve it into BracketsByPlayer.
								this.PostEvent(TournamentData.EventKind2.InternOffer, i + TournamentData.BracketSize, iSex, player.TourNum, 0f, 0f, false);
								if (Telemetry.SaveStore.GetBool("WT_Intern", "Enter", false))
								{
									this.AssignTournamentSlot(player.Fitness, iSex, otherTournament.Week, -(other.BnkNum + 1), 0, TourKind.Intern, -1, -1);
									this.FindReplacement(iPlayer, (int)other.BnkNum, false, true, iSex, true, false);
									return true;
								}
								// When the offer is not taken, a draw below 0.5 stops the scan, so
								// later brackets are offered only some of the time.
								if (NextFloat() < 0.5f)
								{
									break;
								}
							}
						}
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Records a loss and returns true when a human's follow-up was resolved. In doubles it repeats
	/// once for the partner with bNoCoachBoost set, which stops that call from repeating back.
	/// </summary>
	internal bool HandleRoundLoss(int iPlayer, int iSex, int iLostRound, bool bInterTour = false, bool bMedicalExempt = false, bool bNoCoachBoost = false)
	{
		if (iPlayer < 0)
		{
			return false;
		}
		PlayerState player = this.GetPlayer(iPlayer);
		if (player.Compet[iSex].Placing == -1)
		{
			Assert.IsTrue(player.Compet[iSex].Placing != -1, string.Empty);
			return false;
		}
		TournamentData.Bracket bracket = this.Brackets2[(int)player.Compet[iSex].Placing][iSex];
		TournamentData.Tournament tournament = this.SelectBank((int)bracket.BnkNum);
		TournamentData.CategoryInfo category = this.Categories[(int)tournament.Category];
		// A second loss in the same slot is allowed only in Playoff mode.
		Assert.IsTrue(player.Compet[iSex].LostRound == -1 || category.bvw == TournamentData.BankMode.Playoff, string.Empty);
		player.Compet[iSex].LostRound = (sbyte)iLostRound;
		if (bMedicalExempt)
		{
			player.Compet[iSex].Set(TournamentData.CompetitorSlot.SlotAction.MedicalExempt);
		}
		// The player is eliminated only when no other active match remains; a player still alive
		// in the other draw stays in the tournament.
		bool eliminated = !this.HasActiveMatch(player, !bracket.Qualif);
		bool handled = player.Human && eliminated;
		if (eliminated)
		{
			this.ReleaseFromTournament(iPlayer, false);
			if (category.bvw == TournamentData.BankMode.Playoff && iLostRound == 0)
			{
				this.AdjustPlayerStat(iPlayer, 50f, 100f, BalanceConfig.LossPenalty);
			}
		}
		// Hours are read before ResolvePlannedMatches runs, so the logged training uses the value
		// held before that call.
		int trainingHours = player.NbTrainingHour;
		if (handled)
		{
			CoachData.PlayerState state = this.GetTourDraw(player);
			// After a qualifier loss, plan entries pointing at the lost placing are dropped, and
			// the doubles RebookWeek moves up into ChemistryC.
			if (bracket.Qualif)
			{
				if ((int)state.RebookWeek == (int)player.Compet[1].Placing)
				{
					state.RebookWeek = -1;
				}
				if ((int)state.ChemistryC == (int)player.Compet[(int)state.Focus].Placing)
				{
					state.ChemistryC = state.RebookWeek;
					state.Focus = 1;
				}
			}
			else if (this.Calendar.DayOfWeek < 4)
			{
				int partnerIndex = (int)player.Partner[0];
				if (partnerIndex != -1 && this.HasActiveMatch(this.GetPlayer(partnerIndex), true))
				{
					handled = false;
					state.SkipTraining = true;
				}
			}
			if (handled)
			{
				bool moved = this.ResolvePlannedMatches(iPlayer, bracket, iSex, true, bNoCoachBoost);
				if (moved && trainingHours != 0)
				{
					this.LogActivity(iPlayer, TournamentData.EventKind.Training, trainingHours);
				}
			}
		}
		if (player.Human && !bracket.Qualif && !bInterTour)
		{
			this.UpdateObjectiveProgress(player, category, iLostRound, iSex);
		}
		if (iSex == 1 && !bNoCoachBoost && category.bvw != TournamentData.BankMode.Playoff)
		{
			int partnerIndex = (int)player.Partner[0];
			Assert.IsTrue(partnerIndex != -1, string.Empty);
			if (partnerIndex != -1)
			{
				Assert.IsTrue((int)this.GetPlayer(partnerIndex).Partner[0] == iPlayer, string.Empty);
				handled |= this.HandleRoundLoss(partnerIndex, iSex, iLostRound, bInterTour, bMedicalExempt, true);
			}
		}
		// Resumes a human partner's deferred rescheduling once this side is eliminated, and clears
		// the SkipTraining marker so it runs only once.
		if (eliminated && (int)player.Partner[0] != -1)
		{
			PlayerState partner = this.GetPlayer((int)player.Partner[0]);
			if (partner.Human)
			{
				CoachData.PlayerState partnerState = this.GetTourDraw(partner);
				if (partnerState.SkipTraining)
				{
					handled = true;
					partnerState.SkipTraining = false;
					trainingHours = partner.NbTrainingHour;
					bool moved = this.ResolvePlannedMatches((int)player.Partner[0], bracket, iSex, true, bNoCoachBoost);
					if (moved && trainingHours != 0)
					{
						this.LogActivity(partner.TourNum, TournamentData.EventKind.Training, trainingHours);
					}
				}
			}
		}
		return handled;
	}

	/// <summary>
	/// Reschedules a human's plan after a loss and returns true when the player travels to a
	/// planned entry or to the coach center. If the plan can no longer be reached it is cut back or
	/// withdrawn, and the player rests for the rest of the week.
	/// </summary>
	internal bool ResolvePlannedMatches(int iPlayer, TournamentData.Bracket bnm, int iSex, bool bForce, bool bNoCoachBoost = false)
	{
		PlayerState player = this.GetPlayer(iPlayer);
		CoachData.PlayerState state = this.GetTourDraw(player);
		bool sameCountry = false;
		bool travelled = false;
		TournamentData.Tournament tournament = this.SelectBank((int)bnm.BnkNum);
		TournamentData.CategoryInfo category = this.Categories[(int)tournament.Category];
		if (state.ChemistryC != -1)
		{
			// The earliest free day over both planned entries decides reachability; with bForce
			// and no plan, the player simply rests until day 7.
			int day = this.FindEarliestFreeDay((int)state.ChemistryC, state.Focus);
			int firstDay = day;
			int secondDay = -1;
			if (state.RebookWeek != -1)
			{
				secondDay = this.FindEarliestFreeDay((int)state.RebookWeek, 1);
				day = Mathf.Min(day, secondDay);
			}
			TournamentData.Bracket planned = this.Brackets2[(int)state.ChemistryC][state.Focus];
			sameCountry = this.IsSameCountryPair((int)bnm.BnkNum, (int)planned.BnkNum);
			// Entries in the same country give one day of slack. Example: on day 3 a planned day 2
			// is missed, but with the same country only days up to 2 are missed, so day 3 is still
			// reachable.
			if (day <= this.Calendar.DayOfWeek - (sameCountry ? 1 : 0) || (player.Incapacitated && (int)state.CurrentEnergy > day - this.Calendar.DayOfWeek))
			{
				bool withdrawAll = true;
				// With two entries on different days, the later one is kept if it is still
				// reachable. The player rests until then and only the earlier entry is withdrawn.
				if (state.RebookWeek != -1 && firstDay != secondDay)
				{
					day = Mathf.Max(firstDay, secondDay);
					if (day > this.Calendar.DayOfWeek - (sameCountry ? 1 : 0) && (!player.Incapacitated || (int)state.CurrentEnergy <= day - this.Calendar.DayOfWeek))
					{
						this.RestPlayer(player, day - this.Calendar.DayOfWeek, false);
						withdrawAll = false;
						state.IsResting = false;
						if (secondDay > firstDay)
						{
							this.PlaceEntry(iPlayer, TournamentData.BankMode.Withdraw, state.Focus, -1, false, -1, state.ChemistryC);
							state.ChemistryC = state.RebookWeek;
							state.RebookWeek = -1;
							state.Focus = 1;
						}
						else
						{
							this.PlaceEntry(iPlayer, TournamentData.BankMode.Withdraw, 1, -1, false, -1, state.RebookWeek);
							state.RebookWeek = -1;
						}
					}
				}
				if (withdrawAll)
				{
					int nextCategory = (int)state.ChemistryC;
					int otherCategory = (int)state.RebookWeek;
					int nextSex = (int)state.Focus;
					// Goes through the main plan and then RebookWeek as doubles. For each it finds
					// whether the player or the partner holds the match, then withdraws with a
					// replacement or posts an exclusion.
					for (int sex = 0; sex < 2; sex++)
					{
						int entryCategoryIndex = nextCategory;
						sex = nextSex;
						if (entryCategoryIndex == -1)
						{
							break;
						}
						int entrant = iPlayer;
						TournamentData.Bracket entry = this.Brackets2[entryCategoryIndex][sex];
						if (entry.BnkNum == -1)
						{
							Assert.IsTrue(entry.BnkNum != -1, string.Empty);
						}
						else
						{
							PlayerState partner = this.GetPlayer((int)player.Partner[0]);
							bool hasPartner = sex == 1 && (int)player.Partner[0] != -1;
							if (hasPartner)
							{
								Assert.IsTrue((int)partner.Partner[0] == iPlayer, string.Empty);
								if ((int)entry.BnkNum != -1)
								{
									int matchIndex = this.FindMatchIndex(entry, entrant, true);
									if (matchIndex == -1)
									{
										matchIndex = this.FindMatchIndex(entry, (int)player.Partner[0], true);
										Assert.IsTrue(matchIndex != -1, string.Empty);
										if (matchIndex != -1)
										{
											Assert.IsTrue((int)entry.Partner[matchIndex] == iPlayer, string.Empty);
											entrant = (int)player.Partner[0];
										}
									}
									else
									{
										Assert.IsTrue((int)entry.Partner[matchIndex] == (int)player.Partner[0], string.Empty);
									}
								}
							}
							TournamentData.CategoryInfo entryCategory = this.Categories[(int)this.Tournaments[(int)entry.BnkNum].Category];
							// A replacement is used only for the same tour, a type rank at least
							// the entry's and the same sex, and not when a human partner is
							// handled in the nested partner call.
							if (category.Tour == entryCategory.Tour && (int)category.TypeRank >= (int)entryCategory.TypeRank && sex == iSex && (!hasPartner || !partner.Human || !bNoCoachBoost))
							{
								this.PostEvent(TournamentData.EventKind2.Withdrawn, entryCategoryIndex, sex, iPlayer, 0f, 0f, false);
								this.FindReplacement(entrant, (int)entry.BnkNum, false, true, sex, true, false);
							}
							else
							{
								if (sex == iSex || player.Compet[sex].Placing == -1)
								{
									this.PostEvent(TournamentData.EventKind2.Excluded, entryCategoryIndex, sex, entrant, 2f, 0f, false);
								}
							}
							nextCategory = otherCategory;
							nextSex = 1;
						}
					}
					this.PlaceEntry(iPlayer, TournamentData.BankMode.Withdraw, state.Focus, -1, false, -1, state.ChemistryC);
					if (state.RebookWeek != -1)
					{
						this.PlaceEntry(iPlayer, TournamentData.BankMode.Withdraw, 1, -1, false, -1, state.RebookWeek);
					}
					state.RebookWeek = -1;
					state.ChemistryC = -1;
					this.RestPlayer(player, 7 - this.Calendar.DayOfWeek, false);
					state.IsResting = false;
				}
			}
		}
		else if (bForce)
		{
			this.RestPlayer(player, 7 - this.Calendar.DayOfWeek, false);
			state.IsResting = false;
		}
		// Travel is handled before day 7, or at any time when the plan is in the same country.
		if (this.Calendar.DayOfWeek < 7 || sameCountry)
		{
			if (state.ChemistryC != -1)
			{
				travelled = true;
				this.PostEvent(TournamentData.EventKind2.TravelPlanned, -1, -1, iPlayer, this.GetTravelCost(player, false, this.Brackets2[(int)state.ChemistryC][(int)state.Focus].BnkNum), 1f, false);
				// An unseeded player is moved straight into the planned placings. A seeded one
				// first has current entries archived and cleared, keeping a qualifier entry when
				// the loss was in the main draw.
				if (player.Seed == -1)
				{
					if (player.Compet[(int)state.Focus].Placing == -1)
					{
						player.Compet[(int)state.Focus].Placing = (sbyte)state.ChemistryC;
					}
					if (player.Compet[1].Placing == -1 && state.RebookWeek != -1)
					{
						player.Compet[1].Placing = (sbyte)state.RebookWeek;
					}
					state.RebookWeek = -1;
					state.ChemistryC = -1;
				}
				else
				{
					ArrayUtil.cib<bool>(TournamentData.ProcessedFlags);
					for (int k = 0; k < 2; k++)
					{
						if (!bnm.Qualif && player.Compet[k].Placing != -1)
						{
							TournamentData.Bracket current = this.Brackets2[(int)player.Compet[k].Placing][k];
							if (current.Qualif)
							{
								continue;
							}
						}
						if (!player.Compet[k].CareerArchived)
						{
							this.ArchiveCareer(iPlayer, true, k);
						}
						player.Compet[k].Playing = false;
						TournamentData.ProcessedFlags[k] = true;
					}
					// Placings are cleared only after the archive pass over both sexes has
					// finished.
					for (int l = 0; l < 2; l++)
					{
						if (TournamentData.ProcessedFlags[l])
						{
							player.Compet[l].Placing = -1;
						}
					}
					player.Seed = this.Brackets2[(int)state.ChemistryC][(int)state.Focus].BnkNum;
				}
				player.Compet[0].Qualified = (player.Compet[1].Qualified = false);
			}
			else
			{
				// Without a plan, a player who lost a qualifier but is already in the main draw of
				// this bank for the other sex stays put; otherwise they go to the coach center.
				bool alreadyEntered = false;
				if (bnm.Qualif)
				{
					for (int m = 0; m < TournamentData.BracketSize; m++)
					{
						TournamentData.Bracket other = this.BracketsByPlayer[m][iSex ^ 1];
						if (other.BnkNum != -1 && !other.Qualif)
						{
							int index = this.FindMatchIndex(other, player.TourNum, true);
							if (index == -1 && iSex == 0 && player.Partner[1] != -1)
							{
								index = this.FindMatchIndex(other, (int)player.Partner[1], true);
							}
							if (index != -1)
							{
								if (other.BnkNum == bnm.BnkNum)
								{
									alreadyEntered = true;
								}
								break;
							}
						}
					}
				}
				if (!alreadyEntered)
				{
					travelled = this.EnterCoachCenter(player);
				}
			}
		}
		return travelled;
	}

	/// <summary>
	/// Counts one objective step when the loss round reaches the objective's round in a low enough
	/// tournament type. It pays ObjectiveWage and posts the event only when the count reaches
	/// NbObjective exactly.
	/// </summary>
	internal void UpdateObjectiveProgress(PlayerState plr, TournamentData.CategoryInfo cat, int iLostRound, int iSex)
	{
		CoachData.PlayerState state = this.GetTourDraw(plr);
		if ((int)state.Objective != -1 && state.SponsorNbWeek != 0 && (int)state.NbObjectiveDone < (int)state.NbObjective)
		{
			TournamentData.Objective objective = this.Objectives[(int)state.Objective];
			int round = (int)objective.Round;
			if (iSex == 1)
			{
				// A doubles loss in Playoff mode with both sexes placed in the same category
				// counts nothing.
				if (cat.bvw == TournamentData.BankMode.Playoff && plr.Compet[0].Placing == plr.Compet[1].Placing)
				{
					return;
				}
				// Doubles must reach one round less, but never below 0. Example: objective round 2
				// becomes 1, so a loss in round 1 counts.
				if (round != 0)
				{
					round--;
				}
			}
			// The increment sits last in the condition, so the count rises only when every earlier
			// test passes.
			if (iLostRound <= round && (int)cat.TypeRank <= (int)objective.TournamentType && (cat.Tour == TourKind.Senior || this.sb(plr.TourNum).Junior) && (state.NbObjectiveDone = (byte)((int)state.NbObjectiveDone + 1)) == state.NbObjective)
			{
				this.PayPlayerIncome(plr, state.ObjectiveWage, -1, true);
				this.PostEvent(TournamentData.EventKind2.ObjectiveReached, -1, -1, plr.TourNum, 0f, 0f, false);
			}
		}
	}
}
