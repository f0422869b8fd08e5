internal partial class TournamentData {
	/// <summary>
	/// Takes a player out of draws. With byPlayer false it clears the slot in the bracket named by
	/// the player's Placing, or by bracketIndex, and resets the player's entry. With byPlayer true
	/// it scans BracketsByPlayer and empties the slot it finds. Competition 2 runs the loop once
	/// for singles (0) and once for doubles (1). A singles entry whose bracket's BnkNum equals
	/// keepBank is located but left in place. mode decides whether a human partner gets a
	/// PartnerWithdrawn event, with 0 for bpd and 1 otherwise.
	/// </summary>
	internal void PlaceEntry(int player, TournamentData.BankMode mode = TournamentData.BankMode.None, int competition = 2, int slot = -1, bool byPlayer = false, int keepBank = -1, int bracketIndex = -1) {
		bool bothCompetitions = false;
		PlayerState state = GetPlayer(player);
		int requestedSlot = slot;
		// In byPlayer mode a slot given by the caller is not used directly; the search always
		// runs, and the slot it finds is asserted equal to the requested one.
		if (byPlayer && slot != -1) {
			slot = -1;
		}
		if (competition == 2) {
			bothCompetitions = true;
			competition = 0;
		} else if (!byPlayer && GetPlayer(player).Compet[competition].Placing == -1 && bracketIndex == -1) {
			return;
		}
		Assert.IsTrue(bracketIndex == -1 || !(competition == 2), string.Empty);
		// Runs once per competition; the continue at the bottom repeats it for doubles when both
		// were requested.
		while (true) {
			TournamentData.CompetitorSlot compet = state.Compet[competition];
			int placing = bracketIndex != -1 ? bracketIndex : compet.Placing;
			// In placing mode the same Brackets2 bracket is chosen on every pass, and the break
			// after a removal ends the scan. In byPlayer mode each index is a candidate bracket
			// until the player is found.
			for (int index = 0; index < BracketSize; index = index + 1) {
				if (placing != -1 || byPlayer) {
					TournamentData.Bracket bracket = byPlayer ? bracketIndex != -1 ? BracketsByPlayer[bracketIndex][competition] : BracketsByPlayer[index][competition] : Brackets2[placing][competition];
					if (bracket.BnkNum == -1) {
						continue;
					}
					if (slot == -1) {
						slot = FindMatchIndex(bracket, player, true);
					}
					Assert.IsTrue(slot != -1 || byPlayer || competition == 1, string.Empty);
					if (slot == -1 && !byPlayer && competition != 1) {
						UnityEngine.Debug.LogWarningFormat("k {0} ({1}) Not In !", player, sb(state.TourNum).Country);
					}
					// A doubles team may be filed under either member, so the partner's number is
					// searched for before this bracket is given up.
					if (slot == -1) {
						if (competition == 1) {
							if (state.Partner[byPlayer ? 1 : 0] != -1) {
								slot = FindMatchIndex(bracket, state.Partner[byPlayer ? 1 : 0], true);
								Assert.IsTrue(slot != -1 || byPlayer, string.Empty);
							}
						}
						// When nothing is found, an explicit bracket or a known placing ends the
						// search for this competition. A byPlayer scan moves on to the next index
						// with slot still -1.
						if (slot == -1) {
							if (byPlayer) {
								if (bracketIndex != -1) {
									break;
								}
							} else if (placing != -1) {
								break;
							}
							continue;
						}
					}
					if (!byPlayer) {
						// Removal is skipped only for a singles entry in the kept bank; doubles
						// entries are always removed.
						if (keepBank != bracket.BnkNum || competition != 0) {
							int previousPlacing = compet.Placing;
							// With an explicit bracketIndex, the player's Placing and Playing are
							// left unchanged unless Placing was already -1.
							if (bracketIndex == -1 || previousPlacing == -1) {
								Assert.IsTrue(state.Seed == bracket.BnkNum || previousPlacing == -1, string.Empty);
								Assert.IsTrue(compet.LostRound == -1, string.Empty);
								compet.Placing = -1;
								compet.Playing = false;
							}
							// -2 marks the position as vacated in both the seed and the player
							// tables, while the byPlayer branch writes -1 instead.
							bracket.Seed[slot] = -2;
							bracket.SetPlayer(slot, -2);
							bracket.Rank[slot][0] = -1;
							// The team's partner column, its second rank and the partner's own
							// placing state are cleared together, so the other member is not left
							// pointing at a slot that no longer holds the team.
							if (competition == 1) {
								if (state.Partner[byPlayer ? 1 : 0] != -1) {
									bool partnerMatches;
									if (bracket.Partner[slot] != -1 && bracket.Partner[slot] != state.Partner[byPlayer ? 1 : 0]) {
										partnerMatches = bracket.Partner[slot] == player;
									} else {
										partnerMatches = true;
									}
									Assert.IsTrue(partnerMatches, string.Empty);
									bracket.Rank[slot][1] = -1;
									bracket.Partner[slot] = -1;
									PlayerState partner = GetPlayer(state.Partner[byPlayer ? 1 : 0]);
									TournamentData.CompetitorSlot partnerCompet = partner.Compet[competition];
									if (bracketIndex == -1 || previousPlacing == -1) {
										Assert.IsTrue(partner.Seed == bracket.BnkNum || previousPlacing == -1, string.Empty);
										Assert.IsTrue(partnerCompet.LostRound == -1, string.Empty);
										partnerCompet.Placing = -1;
										partnerCompet.Playing = false;
									}
									if (IsHuman(state.Partner[byPlayer ? 1 : 0]) && mode != TournamentData.BankMode.None) {
										PostEvent(TournamentData.EventKind2.PartnerWithdrawn, previousPlacing, competition, state.Partner[byPlayer ? 1 : 0], mode == TournamentData.BankMode.bpd ? 0f : 1f, 0f, false);
									}
								}
							}
						}
					} else {
						Assert.IsTrue(requestedSlot == -1 || requestedSlot == slot, string.Empty);
						if (bracket.BnkNum != keepBank || competition != 0) {
							bracket.SetPlayer(slot, -1);
						}
						if (IsHuman(state.Partner[byPlayer ? 1 : 0]) && mode != TournamentData.BankMode.None) {
							// byPlayer indices are sent offset by BracketSize so they stay apart
							// from Brackets2 indices; for example, if BracketSize were 16, index 3
							// would be sent as 19.
							PostEvent(TournamentData.EventKind2.PartnerWithdrawn, (bracketIndex != -1 ? bracketIndex : index) + BracketSize, competition, state.Partner[byPlayer ? 1 : 0], mode == TournamentData.BankMode.bpd ? 0f : 1f, 0f, false);
						}
					}
					break;
				}
			}
			// This is the second pass for competition 2. The slot found in the singles bracket
			// does not apply to the doubles bracket, so it is reset before the next search.
			if (bothCompetitions && competition == 0) {
				competition = 1;
				slot = -1;
				continue;
			}
			// Seed is cleared only once neither competition holds a placing, and never when a
			// specific bracket was named.
			if (bracketIndex == -1 && state.Compet[0].Placing == -1 && state.Compet[1].Placing == -1) {
				state.Seed = -1;
			}
			break;
		}
	}
	/// <summary>
	/// Works out which qualifying draws a player may still enter (or the partner, with forPartner),
	/// posts an offer event, then reads a choice back from the "WT_Intern" store and enters the
	/// chosen tournament's qualifiers. The result is a flag set in which bit 1 &lt;&lt; side stands
	/// for side 0 (singles) and side 1 (doubles). Outside late mode, a custom category may enter or
	/// decline the player directly. Late mode starts from both sides and posts an event only when
	/// some draw is pending.
	/// </summary>
	internal TournamentData.QualifResult ResolveQualifiers(int player, int competition, int bracketIndex, bool forPartner, bool late = false) {
		TournamentData.QualifResult result = TournamentData.QualifResult.None;
		PlayerState state = GetPlayer(player);
		Assert.IsTrue(state.Partner[0] != -1 || !forPartner, string.Empty);
		if (forPartner && state.Partner[0] == -1) {
			return TournamentData.QualifResult.None;
		}
		PlayerState entrant = forPartner ? GetPlayer(state.Partner[0]) : state;
		CoachData.PlayerState coach = GetTourDraw(entrant);
		if (!late) {
			TournamentData.Bracket current = Brackets2[bracketIndex][competition];
			TournamentData.Tournament currentTournament = SelectBank(current.BnkNum);
			TournamentData.CategoryInfo currentCategory = Categories[(int)currentTournament.Category];
			if (currentCategory.IsCustom) {
				result = TryDrawNextOpponent(player, coach.DoQualif, competition, 0, bracketIndex);
			}
			// Entered or Declined settles the case, so no other qualifiers are offered.
			if (result == TournamentData.QualifResult.Entered || result == TournamentData.QualifResult.Declined) {
				return result;
			}
			// A doubles entrant whose team has no PlayerAssignments[0] record is offered doubles,
			// and also singles when GetTournamentForWeek finds a singles tournament that week. A
			// singles entrant is offered singles only when no doubles tournament is found for that
			// week.
			if (competition == 1 && PlayerAssignments[0][player] == -1 && state.Partner[0] != -1 && PlayerAssignments[0][state.Partner[0]] == -1) {
				if (GetTournamentForWeek(entrant, currentTournament.Week, 0) != -1) {
					result = TournamentData.QualifResult.Both;
				} else {
					result = TournamentData.QualifResult.Doubles;
				}
			} else if (competition == 0 && GetTournamentForWeek(entrant, currentTournament.Week, 1) == -1) {
				result = TournamentData.QualifResult.Singles;
			}
		} else {
			result = TournamentData.QualifResult.Both;
		}
		int pendingCount = 0;
		// sideQualified and pendingSlots collect results over both sides and all brackets, so they
		// are reset before the scan.
		global::ArrayUtil.cib(sideQualified);
		global::ArrayUtil.Fill(pendingSlots, -1, -1);
		for (int side = 0; side < 2; side = side + 1) {
			if (((int)result & 1 << side) == 0) {
				continue;
			}
			if (side == 1 && state.Partner[0] == -1) {
				continue;
			}
			if (side == 1 && state.Partner[0] != -1 && late) {
				Assert.IsTrue(entrant.Partner[0] != -1, string.Empty);
				if (HasActiveMatch(GetPlayer(entrant.Partner[0]), false)) {
					continue;
				}
			}
			// For each tour, bestRanks holds the smaller rank Index of the entrant and, in
			// doubles, the partner. This team value is compared against the draw below; for
			// example, ranks 40 and 25 give 25.
			for (int tour = 0; tour < 2; tour = tour + 1) {
				bestRanks[tour] = entrant.Compet[side].Rank[tour][0].Index;
				if (side == 1 && state.Partner[0] != -1) {
					bestRanks[tour] = UnityEngine.Mathf.Min(bestRanks[tour], GetPlayer(state.Partner[0]).Compet[side].Rank[tour][0].Index);
				}
			}
			for (int index = 0; index < BracketSize; index = index + 1) {
				global::ArrayUtil.cib(sidePending);
				TournamentData.Bracket bracket = Brackets2[index][side];
				// Only live qualifying brackets are considered, and categories with mode bpd are
				// skipped.
				if (bracket.BnkNum == -1 || !bracket.Qualif) {
					continue;
				}
				TournamentData.Tournament tournament = SelectBank(bracket.BnkNum);
				TournamentData.CategoryInfo category = Categories[(int)tournament.Category];
				if (category.bvw == TournamentData.BankMode.bpd) {
					continue;
				}
				// Reserved[1] is cleared during the singles pass, so it stays false if the doubles
				// pass never reaches this tournament.
				if (side == 0) {
					tournament.Reserved[1] = false;
				}
				bool blocked = false;
				// The same tournament's main draw decides whether qualifying applies. Offset names
				// a player in that draw, and an entrant whose best rank index is below that
				// player's is blocked; for example, a best index of 30 against 45 is blocked.
				int mainIndex = tournament.Brackets[side][0];
				TournamentData.Bracket mainDraw = BracketsByPlayer[mainIndex][side];
				Assert.IsTrue(mainDraw.BnkNum == bracket.BnkNum, string.Empty);
				Assert.IsTrue(!mainDraw.Qualif, string.Empty);
				if (late) {
					if (mainDraw.Offset == -1) {
						blocked = false;
					} else {
						int lastRank = GetPlayer(mainDraw.Offset).Compet[side].Rank[(int)category.Tour][0].Index;
						if (bestRanks[(int)category.Tour] < lastRank) {
							blocked = true;
						}
					}
				} else {
					// Before the late stage the qualifiers are also blocked while the main draw's
					// cursor DrawCursors[side][1] is below the tournament's QualifSeeds count.
					int seedLimit = tournament.QualifSeeds[competition];
					blocked = DrawCursors[side][1][mainIndex] < seedLimit;
					if (!blocked && mainDraw.Offset != -1) {
						int lastRank = GetPlayer(mainDraw.Offset).Compet[side].Rank[(int)category.Tour][0].Index;
						if (bestRanks[(int)category.Tour] < lastRank) {
							blocked = true;
						}
					}
				}
				bool full = false;
				// In late mode a draw counts as full when it sits at its last round and its
				// qualifying rounds still fit in the rest of the week (NbRound ≤ 7 − DayOfWeek;
				// for example, 3 rounds fit on day 4). Otherwise full means the draw cursor has
				// reached bracket.Draw.
				if (late) {
					if (!blocked && category.Qualif[side].NbRound <= 7 - Calendar.DayOfWeek && bracket.NbRound == bracket.Round) {
						full = true;
					}
				} else if (!blocked) {
					full = DrawCursors[side][0][index] >= bracket.Draw;
				}
				if (full && !category.IsCustom) {
					// The scan runs from the bottom of a full draw. The first non-human position
					// that is empty, or that holds a worse-ranked player not seeded -4, makes the
					// draw pending. Empty positions count whatever their seed.
					for (int position = bracket.Draw - 1; position >= 0; position = position - 1) {
						int occupant = bracket.GetPlayer(position);
						if (!IsHuman(occupant)) {
							if (occupant < 0 || GetPlayer(occupant).Compet[side].Rank[(int)category.Tour][0].Index > bestRanks[(int)category.Tour] && bracket.Seed[position] != -4) {
								sidePending[side] = true;
								break;
							}
						}
					}
				} else if (!blocked) {
					// A draw that is not full is always pending outside late mode. In late mode it
					// is pending only for a custom category at its last round with rounds still
					// fitting in the week.
					if (!late || category.IsCustom && bracket.NbRound == bracket.Round && category.Qualif[side].NbRound <= 7 - Calendar.DayOfWeek) {
						sidePending[side] = true;
					}
				}
				tournament.Reserved[side] = sidePending[side];
				if (sidePending[side]) {
					// When singles is also offered and the tournament has a singles qualifying
					// bracket, the singles flag stored during the side 0 pass is carried into this
					// doubles entry, so a tournament pending on both sides is recognised.
					if (side == 1 && (result & TournamentData.QualifResult.Singles) != 0 && tournament.Brackets[0][1] != -1) {
						TournamentData.Bracket singlesQualif = Brackets2[(int)tournament.Brackets[0][1]][0];
						Assert.IsTrue(singlesQualif.Qualif, string.Empty);
						sidePending[0] = tournament.Reserved[0];
					}
					for (int k = 0; k < 2; k = k + 1) {
						ref bool flag = ref sideQualified[k];
						flag = flag | sidePending[k];
					}
					// pendingSlots lists only draws pending on one side, encoded as index + side *
					// BracketSize so that doubles indices start at BracketSize; their count is
					// stored as NbOtherQualif.
					if (!sidePending[side ^ 1]) {
						pendingSlots[pendingCount] = index + side * BracketSize;
						pendingCount++;
					}
				}
			}
		}
		// Sides with no pending draw anywhere are dropped from the offer.
		for (int bit = 0; bit < 2; bit = bit + 1) {
			if (!sideQualified[bit]) {
				result = (TournamentData.QualifResult)((int)result & ~(1 << bit));
			}
		}
		Telemetry.SaveStore.SetDouble("WT_Intern", "NbOtherQualif", pendingCount);
		Telemetry.SaveStore.SetBool("WT_Intern", "NoPartner", state.Partner[0] == -1);
		// EnterOtherQualif is zeroed before the event is posted, and the stored value replaces
		// result afterwards. If it is still 0, no entry is made.
		Telemetry.SaveStore.SetULong("WT_Intern", "EnterOtherQualif", 0UL);
		if (late) {
			if (pendingCount != 0) {
				PostEvent(TournamentData.EventKind2.LateQualif, bracketIndex, competition, player, (int)result, 0f, false);
			}
		} else {
			PostEvent(TournamentData.EventKind2.QualifOffer, bracketIndex, competition, player, (int)result, 0f, false);
		}
		result = (TournamentData.QualifResult)Telemetry.SaveStore.GetInt("WT_Intern", "EnterOtherQualif", -1, true);
		if ((int)result != 0) {
			int bank = Telemetry.SaveStore.GetInt("WT_Intern", "BnkNum", 0, true);
			// The chosen bank must be a tournament index below CountryOffset; other values are
			// ignored and result is returned as read.
			if (bank >= 0 && bank < CountryOffset) {
				TournamentData.Tournament chosen = SelectBank(bank);
				// In late mode the qualifier brackets are recorded on the coach record directly.
				// With both sides chosen, singles goes to ChemistryC with Focus 0 and doubles to
				// RebookWeek; doubles alone goes to ChemistryC with Focus 1.
				if (late) {
					if ((result & TournamentData.QualifResult.Singles) != 0) {
						coach.ChemistryC = chosen.Brackets[0][1];
						coach.Focus = 0;
						FindReplacement(entrant.TourNum, bank, false, false, 0, false, true);
						if ((result & TournamentData.QualifResult.Doubles) != 0) {
							coach.RebookWeek = chosen.Brackets[1][1];
						}
					} else if ((result & TournamentData.QualifResult.Doubles) != 0) {
						coach.ChemistryC = chosen.Brackets[1][1];
						coach.Focus = 1;
					}
					if ((result & TournamentData.QualifResult.Doubles) != 0) {
						FindReplacement(entrant.TourNum, bank, false, false, 1, false, true);
						PlayerState partner = GetPlayer(entrant.Partner[0]);
						// The partner receives the doubles placing and the bank as Seed only when
						// not already seeded.
						if (partner.Seed == -1) {
							partner.Compet[1].Placing = (sbyte)chosen.Brackets[1][1];
							partner.Seed = (short)bank;
						}
					}
				} else {
					// When singles was not the current competition, the entrant goes through
					// FindReplacement; otherwise the manual draw path places them. In both cases
					// the entry round is then recorded.
					if ((result & TournamentData.QualifResult.Singles) != 0 && chosen.Brackets[0][1] != -1) {
						if (competition == 1) {
							FindReplacement(entrant.TourNum, bank, false, false, 0, false, false);
						} else {
							TryDrawNextOpponent(player, global::QualifKind.Manual, 0, 0, chosen.Brackets[0][1]);
						}
						RecordEntryRound(entrant, 0, chosen.Brackets[0][1]);
					}
					if ((result & TournamentData.QualifResult.Doubles) != 0) {
						// From a singles context, a doubles choice only marks that week's coach
						// schedule entry as doubles at this bank.
						if (competition == 0) {
							coach.Tournaments[(int)chosen.Week].Double = true;
							coach.Tournaments[(int)chosen.Week].Tournament = (short)bank;
						} else if (chosen.Brackets[1][1] != -1) {
							TryDrawNextOpponent(player, global::QualifKind.Manual, 1, 0, chosen.Brackets[1][1]);
						}
					}
				}
			}
		}
		return result;
	}
	/// <summary>
	/// Records a qualifying bracket on the coach record. The first one goes to ChemistryC with its
	/// competition in Focus, and a second one, which must be doubles, goes to RebookWeek. In
	/// doubles, the partner's PlayerAssignments[1] entry is set to the bank number plus
	/// CountryOffset, and a human partner's coach record is filled the same way.
	/// </summary>
	internal void RecordEntryRound(PlayerState player, int competition, int bracketIndex) {
		CoachData.PlayerState coach = GetTourDraw(player);
		if (coach.ChemistryC == -1) {
			coach.ChemistryC = (short)bracketIndex;
			coach.Focus = (byte)competition;
		} else {
			Assert.IsTrue(competition == 1, string.Empty);
			coach.RebookWeek = (short)bracketIndex;
		}
		if (competition == 1 && player.Partner[0] != -1) {
			PlayerAssignments[1][player.Partner[0]] = Brackets2[bracketIndex][competition].BnkNum + CountryOffset;
			if (IsHuman(player.Partner[0])) {
				CoachData.PlayerState partnerCoach = GetTourDraw(GetPlayer(player.Partner[0]));
				if (partnerCoach.ChemistryC == -1) {
					partnerCoach.ChemistryC = (short)bracketIndex;
					partnerCoach.Focus = (byte)competition;
				} else {
					partnerCoach.RebookWeek = (short)bracketIndex;
				}
			}
		}
	}
	/// <summary>
	/// Counts players of the given country in positions 0 to NbMatch*2 − 1 of the bracket, and also
	/// of Brackets2[Lane] when Lane is not -1. Position p maps to match p &gt;&gt; 1, side p &amp;
	/// 1; for example, 5 maps to match 2, side 1. Negative occupants are skipped.
	/// </summary>
	internal int CountCountryEntries(TournamentData.Bracket bracket, int country, int competition) {
		int count = 0;
		for (int pass = 0; pass < 2; pass = pass + 1) {
			TournamentData.Bracket current = pass != 0 ? Brackets2[bracket.Lane][competition] : bracket;
			for (int position = 0; position < current.NbMatch * 2; position = position + 1) {
				int occupant = current.Match[position >> 1].Player[position & 1];
				if (occupant >= 0 && sb(occupant).Country == country) {
					count++;
				}
			}
			if (bracket.Lane == -1) {
				break;
			}
		}
		return count;
	}
	internal bool IsStadiumIndoor(int stadium) {
		// The stadium number is zero-padded to two digits, so stadium 7 reads key "Stadium07"; a
		// missing value counts as not indoor.
		return Telemetry.SaveStore.GetBool("Stadium" + stadium.ToString("D2"), "Indoor", false);
	}
	/// <summary>
	/// Writes a bracket into its year's archive stream in the same field order that LoadBracket
	/// reads: offset, entrants with seeds and partners, ground table, later-round entrants and
	/// summaries, final winners, then match bits.
	/// </summary>
	internal void SaveBracket(TournamentData.Bracket bracket, int competition) {
		int index;
		int cursor;
		int extra;
		TournamentData.Tournament tournament = SelectBank(bracket.BnkNum);
		TournamentData.CategoryInfo category = Categories[(int)tournament.Category];
		int year = Calendar.YearIndex;
		// Qualifiers of a week-1 tournament belong to the following year's archive, unless the
		// calendar is at week 0.
		if (tournament.Week == 1 && bracket.Qualif && Calendar.Week != 0) {
			year++;
		}
		TournamentData.DrawSection section = tournament.Results[competition][bracket.Qualif ? 1 : 0];
		Assert.IsTrue(section.YearOffsets[year] != -1, string.Empty);
		Assert.IsTrue(CrcCache[year] != null, string.Empty);
		int currentYear = Calendar.GetYear();
		// Accumulates the current year's archive on demand when it is not cached yet.
		if (CrcCache[year] == null && year == currentYear - Calendar.StartYear) {
			AccumulateCrc(currentYear, Calendar.StartYear, 1, archiveMasks[CurrentBank2], true, -1);
		}
		ArchiveStream stream = CrcCache[year];
		stream.SeekTo(section.YearOffsets[year]);
		if (section.OffsetField != -1) {
			stream.dpt((int)bracket.Offset, (int)section.OffsetField, false);
			Assert.IsTrue(!bracket.Qualif || bracket.Offset == -1, string.Empty);
		} else {
			bracket.Offset = -1;
		}
		Assert.IsTrue(section.NbRound == bracket.NbRound, string.Empty);
		// Entrants[1] is the first match index of round two, which is the number of first-round
		// matches, so twice that is the player count.
		Assert.IsTrue(section.NbPlayer == bracket.Entrants[1] * 2, string.Empty);
		index = 0;
		for (; index < section.NbPlayer; index++) {
			stream.WriteElement((int)bracket.Match[index >> 1].Player[index & 1], (int)section.PlayerField, index);
			stream.WriteElement((int)bracket.Seed[index], (int)section.SeedField, index);
			if (competition == 1) {
				stream.WriteElement((int)bracket.Partner[index], (int)section.PartnerField, index);
			}
		}
		if (category.bvw == TournamentData.BankMode.bpd) {
			Assert.IsTrue(bracket.Offset == -1, string.Empty);
			int count = 64;
			// Older tour data (version ≤ 1) packs one element per entry, with the stadium in the
			// high byte and the masked ground below; stadium 5 gives 5 * 256 plus ground &
			// GroundMask. Newer data stores three elements per entry (ground, stadium, -1), so 64
			// entries take 192 elements.
			if (TourVersion[CurrentBank2] <= 1) {
				index = 0;
				for (; index < count; index++) {
					short packed = (short)(bracket.Ground[index] & GroundMask | bracket.Stadium[index] << 8);
					stream.WriteElement((int)packed, (int)section.GroundField, index);
				}
			} else {
				count *= 3;
				cursor = index = 0;
				while (index < count) {
					stream.WriteElement((int)bracket.Ground[cursor], (int)section.GroundField, index);
					stream.WriteElement((int)bracket.Stadium[cursor], (int)section.GroundField, index + 1);
					stream.WriteElement(-1, (int)section.GroundField, index + 2);
					index += 3;
					cursor++;
				}
			}
		}
		if (category.bvw == TournamentData.BankMode.bqh) {
			// Later rounds are stored as one flat list of entrants. With 16 first-round matches
			// and NbMatch 31, the list holds 31*2 − 32 = 30 values, which the assertion checks.
			cursor = 1;
			extra = 0;
			for (; cursor < bracket.NbRound; cursor++) {
				int matches = bracket.Entrants[cursor + 1] - bracket.Entrants[cursor];
				index = 0;
				while (index < matches * 2) {
					stream.WriteElement((int)bracket.Match[bracket.Entrants[cursor] + (index >> 1)].Player[index & 1], (int)section.RoundField, extra);
					index++;
					extra++;
				}
			}
			Assert.IsTrue(extra == section.NbMatch * 2 - section.NbPlayer, string.Empty);
			stream.SkipTo((int)section.SummaryPos);
			index = 0;
			for (; index < section.NbPlayer; index++) {
				tournament.Summaries[competition][index].SaveTo(stream);
			}
		}
		index = 0;
		// The final winners sit in the pseudo-match at Entrants[NbRound], just after the last real
		// match.
		for (; index < section.NbFinals; index++) {
			short winner = bracket.Match[bracket.Entrants[(int)bracket.NbRound] + (index >> 1)].Player[index & 1];
			stream.WriteElement((int)winner, (int)section.WinnerField, index);
			Assert.IsTrue((winner >= 0), string.Empty);
		}
		stream.SkipTo((int)section.MatchPos);
		index = 0;
		for (; index < section.NbMatch; index++) {
			// The last match is saved with NbSet[1]; every other match uses NbSet[0].
			bracket.Match[index].SaveBits(stream, section.NbSet[index == section.NbMatch - 1 ? 1 : 0]);
		}
		index = 0;
		for (; index < section.NbRound + 1; index++) {
			Assert.IsTrue(section.RoundStarts[index] == bracket.Entrants[index], string.Empty);
		}
	}
	/// <summary>
	/// Fills the scratch bracket chosen by scratch with an archived draw; a negative year means the
	/// current one. The cache key (bank, competition, qualif, year) is set before the validity
	/// checks, so a draw that cannot be loaded comes back with NbRound 0 on repeat calls as well.
	/// </summary>
	internal TournamentData.Bracket LoadBracket(int bank, int competition, bool qualif, int year, int scratch = 0, bool withRanks = true) {
		int index;
		int cursor;
		int extra;
		TournamentData.Tournament tournament = SelectBank(bank);
		TournamentData.CategoryInfo category = Categories[(int)tournament.Category];
		TournamentData.DrawSection section = tournament.Results[competition][qualif ? 1 : 0];
		TournamentData.Bracket bracket = scratchBrackets[scratch];
		if (year < 0) {
			year = Calendar.YearIndex;
		}
		if (bank == bracket.BnkNum && competition == bracket.Competition && qualif == bracket.Qualif && year == bracket.Year) {
			return bracket;
		}
		bracket.BnkNum = (short)bank;
		bracket.Competition = competition;
		bracket.Qualif = qualif;
		bracket.Year = (sbyte)year;
		if (!Tournaments[bank].IsYearAllowed(Calendar.StartYear + year)) {
			bracket.NbRound = 0;
			return bracket;
		}
		bracket.NbRound = section.NbRound;
		global::ArrayUtil.Fill(bracket.Entrants, (short)(-1), -1);
		index = 0;
		for (; index < section.NbRound + 1; index++) {
			bracket.Entrants[index] = section.RoundStarts[index];
		}
		// Round 0 spans Entrants[0] to Entrants[1], so values 0 and 16 give 16 first-round
		// matches.
		bracket.NbMatch = (short)(bracket.Entrants[1] - bracket.Entrants[0]);
		if (category.bvw == TournamentData.BankMode.bpd) {
			bracket.Draw = (short)(bracket.NbMatch * 2);
		} else if (qualif) {
			bracket.Draw = (short)ComputeDrawSize(category.Qualif[competition].Draw, category.Qualif[competition].NbRound, competition, tournament);
		} else {
			bracket.Draw = tournament.Draw[competition];
		}
		sbyte startWeek = tournament.Week;
		int setWeeks;
		if (qualif) {
			setWeeks = 0;
		} else {
			setWeeks = tournament.Sets[0];
		}
		// A main draw is read only once its last week, the start week plus Sets[0], has been
		// reached. A tournament starting in week 10 with 2 weeks is unavailable until the calendar
		// reaches week 12.
		int endWeek = startWeek + setWeeks;
		if (year > Calendar.YearIndex || year == Calendar.YearIndex && endWeek > Calendar.Week) {
			bracket.NbRound = 0;
			return bracket;
		}
		if (section.YearOffsets[year] == -1) {
			UnityEngine.Debug.LogErrorFormat("Error: requested a draw that is not archived (for tournament '{0}' on YearIndex #{1})\n", tournament, year);
			bracket.NbRound = 0;
			return bracket;
		}
		ArchiveStream stream = CrcCache[year];
		stream.SeekTo(section.YearOffsets[year]);
		if (section.OffsetField != -1) {
			bracket.Offset = stream.dpr((int)section.OffsetField, false);
		} else {
			bracket.Offset = -1;
		}
		int rankYear = year;
		int rankWeek = tournament.Week;
		// Qualifier ranks come from the week before the tournament. A rank week of 52 wraps to
		// week 0 of the following year, and a year at or past MaxSaveYear gives an empty bracket.
		if (bracket.Qualif && category.bvw != TournamentData.BankMode.bpd) {
			rankWeek--;
		}
		if (rankWeek == 52) {
			rankWeek = 0;
			rankYear++;
			if (rankYear >= MaxSaveYear) {
				bracket.NbRound = 0;
				return bracket;
			}
		}
		index = 0;
		int occupant;
		TournamentData.RankingEntry ranking;
		short winner;
		for (; index < section.NbPlayer; index++) {
			occupant = stream.ReadElement((int)section.PlayerField, index);
			bracket.Match[index >> 1].Player[index & 1] = (short)occupant;
			bracket.Seed[index] = stream.ReadSigned((int)section.SeedField, index);
			// Rank lookup is optional; with withRanks false, the rank columns keep whatever the
			// scratch bracket already held.
			if (withRanks) {
				if (occupant >= 0) {
					ranking = FindRanking(occupant, category.Tour, rankYear);
					Assert.IsTrue(ranking != null, string.Empty);
					if (ranking != null) {
						bracket.Rank[index][0] = ranking.Entries[rankWeek][competition][0].Pos;
					}
				} else {
					bracket.Rank[index][0] = -1;
				}
			}
			if (competition == 1) {
				occupant = bracket.Partner[index] = stream.ReadElement((int)section.PartnerField, index);
				if (withRanks) {
					if (occupant >= 0) {
						TournamentData.RankingEntry partnerRanking = FindRanking(occupant, category.Tour, rankYear);
						Assert.IsTrue(partnerRanking != null, string.Empty);
						if (partnerRanking != null) {
							bracket.Rank[index][1] = partnerRanking.Entries[rankWeek][competition][0].Pos;
						}
					} else {
						bracket.Rank[index][1] = -1;
					}
				}
			} else {
				bracket.Rank[index][1] = -1;
			}
		}
		if (competition == 0) {
			global::ArrayUtil.Fill(bracket.Partner, (short)(-1), -1);
		}
		// Reverses the ground table written by SaveBracket; the third element of each triple is
		// skipped.
		if (category.bvw == TournamentData.BankMode.bpd) {
			int count = 64;
			if (TourVersion[CurrentBank2] <= 1) {
				index = 0;
				for (; index < count; index++) {
					int packed = (ushort)stream.ReadElement((int)section.GroundField, index);
					bracket.Stadium[index] = (short)(packed >> 8);
					bracket.Ground[index] = (short)(packed & GroundMask);
				}
			} else {
				count *= 3;
				cursor = index = 0;
				while (index < count) {
					bracket.Ground[cursor] = stream.ReadElement((int)section.GroundField, index);
					bracket.Stadium[cursor] = stream.ReadElement((int)section.GroundField, index + 1);
					index += 3;
					cursor++;
				}
			}
		}
		index = 0;
		for (; index < section.NbFinals; index++) {
			bracket.Match[bracket.Entrants[(int)bracket.NbRound] + (index >> 1)].Player[index & 1] = stream.ReadElement((int)section.WinnerField, index);
		}
		stream.SkipTo((int)section.MatchPos);
		index = 0;
		for (; index < section.NbMatch; index++) {
			bracket.Match[index].ReadBits(stream, section.NbSet[index == section.NbMatch - 1 ? 1 : 0]);
		}
		// bqh draws store every later-round entrant, so matches past the archived ones are reset
		// and the entrant lists are read back directly.
		if (category.bvw == TournamentData.BankMode.bqh) {
			cursor = section.NbMatch + 1;
			for (; cursor < 128; cursor++) {
				bracket.Match[cursor].Reset();
			}
			cursor = 1;
			extra = 0;
			for (; cursor < bracket.NbRound; cursor++) {
				int matches = bracket.Entrants[cursor + 1] - bracket.Entrants[cursor];
				index = 0;
				while (index < matches * 2) {
					bracket.Match[bracket.Entrants[cursor] + (index >> 1)].Player[index & 1] = stream.ReadElement((int)section.RoundField, extra);
					index++;
					extra++;
				}
			}
			Assert.IsTrue(extra == section.NbMatch * 2 - section.NbPlayer, string.Empty);
			stream.SkipTo((int)section.SummaryPos);
			if (bracket.Summaries == null || bracket.Summaries.Length < section.NbPlayer) {
				bracket.Summaries = global::ArrayUtil.chq<TournamentData.DrawSchedule>((int)section.NbPlayer, true);
			}
			index = 0;
			for (; index < section.NbPlayer; index++) {
				bracket.Summaries[index].LoadFrom(stream);
			}
		} else {
			// Other draws rebuild later rounds from match winners. Match i of round r-1 feeds
			// match Entrants[r] + i/2 on side i&1, and an undecided match gives -2. With 16
			// first-round matches starting at 0, match 5 feeds match 18 on side 1.
			cursor = 1;
			for (; cursor <= bracket.NbRound; cursor++) {
				int matches = bracket.Entrants[cursor] - bracket.Entrants[cursor - 1];
				// With LittleFinal, the two semifinal losers also fill match Entrants[cursor] + 1,
				// the match right after the final.
				if (cursor == bracket.NbRound - 1 && category.bvw == TournamentData.BankMode.LittleFinal) {
					Assert.IsTrue(matches == 2, string.Empty);
					index = 0;
					for (; index < matches; index++) {
						TournamentData.MatchResult semi = bracket.Match[bracket.Entrants[cursor - 1] + index];
						bracket.Match[bracket.Entrants[cursor] + 1 + (index >> 1)].Player[index & 1] = semi.Winner >= 0 ? semi.Player[semi.Winner ^ 1] : (short)(-2);
					}
				}
				index = 0;
				for (; index < matches; index++) {
					TournamentData.MatchResult match = bracket.Match[bracket.Entrants[cursor - 1] + index];
					short[] players = bracket.Match[bracket.Entrants[cursor] + (index >> 1)].Player;
					int side = index & 1;
					winner = (short)(match.Winner >= 0 ? match.Player[(int)match.Winner] : -2);
					players[side] = (short)winner;
					int winnerIndex = winner;
					// Final-round winners are also written to WinnerField, skipping every slot but
					// the first when there is a little final.
					if (cursor == bracket.NbRound && index < section.NbFinals && (category.bvw != TournamentData.BankMode.LittleFinal || index == 0)) {
						stream.WriteElement(winnerIndex, (int)section.WinnerField, index);
					}
				}
			}
		}
		return bracket;
	}
	/// <summary>
	/// Returns the archived winner of a tournament's main draw for a year (the current year when
	/// -1). For doubles it also sets partner to the player listed beside the winner. It returns -1
	/// when the year is not allowed, the category is bpd, or the draw has not finished. The first
	/// WinnerField element is taken as the winner.
	/// </summary>
	internal int FindArchivedSeed(int bank, int competition, ref int partner, int year = -1) {
		int index;
		bool qualif = false;
		TournamentData.Tournament tournament = SelectBank(bank);
		TournamentData.CategoryInfo category = Categories[(int)tournament.Category];
		if (year == -1) {
			year = Calendar.YearIndex;
		}
		if (!tournament.IsYearAllowed(Calendar.StartYear + year)) {
			return -1;
		}
		sbyte startWeek = tournament.Week;
		int setWeeks;
		if (qualif) {
			setWeeks = 0;
		} else {
			setWeeks = tournament.Sets[qualif ? 1 : 0];
		}
		int endWeek = startWeek + setWeeks;
		if (category.bvw == TournamentData.BankMode.bpd || year >= Calendar.YearIndex && endWeek > Calendar.Week) {
			Assert.IsTrue(year == 0 && Calendar.Week < 4, string.Empty);
			return -1;
		}
		TournamentData.DrawSection section = tournament.Results[competition][qualif ? 1 : 0];
		ArchiveStream stream = CrcCache[year];
		Assert.IsTrue(section.YearOffsets[year] != -1, string.Empty);
		stream.SeekTo(section.YearOffsets[year]);
		short winner = stream.dpr((int)section.WinnerField, true);
		if (competition == 1) {
			for (index = 0; index < section.NbPlayer; index++) {
				if (winner == stream.ReadElement((int)section.PlayerField, index)) {
					partner = stream.ReadElement((int)section.PartnerField, index);
					break;
				}
			}
			Assert.IsTrue(index < section.NbPlayer, string.Empty);
		}
		return winner;
	}
	internal void ClearSeedBuffer() {
		ActiveOrderIndices = null;
		ActiveOrderCount = -1;
	}
	internal void LogEvent(global::EventKind kind, int number, int hours) {
		// Records only during the Recording phase and keeps at most 42 entries; later calls are
		// dropped.
		if (drawPhase != TournamentData.DrawPhase.Recording || eventLog.EntryCount >= 42) {
			return;
		}
		// Consecutive calls with the same kind and number add their hours to the last entry
		// instead of appending a new one.
		if (eventLog.EntryCount > 0) {
			TrainingSchedule.ScheduleEntry last = eventLog.Entries[eventLog.EntryCount - 1];
			if (kind == last.Mode && number == last.Num) {
				last.Hours += (byte)hours;
				return;
			}
		}
		TrainingSchedule.ScheduleEntry[] entries = eventLog.Entries;
		TrainingSchedule log = eventLog;
		TrainingSchedule.ScheduleEntry entry;
		int next;
		log.EntryCount = (next = log.EntryCount) + 1;
		entry = entries[next];
		entry.Mode = kind;
		entry.Num = (short)number;
		entry.Hours = (byte)hours;
	}
	/// <summary>
	/// Setting the flag also switches CurrentBank2 (1 for true, 0 for false), which selects the
	/// per-tour entries of arrays such as TourVersion and eventCounters.
	/// </summary>
	internal bool m_WTA {
		get {
			return wtaMode;
		}
		set {
			wtaMode = value;
			CurrentBank2 = (value ? 1 : 0);
		}
	}
	internal void Reset() {
		ClearArrays();
	}
	/// <summary>
	/// Releases the archive caches, result tables, tournament and category data, then clears the
	/// player and archive references through ClearPlayerLinks and ClearArchiveRefs.
	/// </summary>
	internal void ClearArrays() {
		ActiveIndices = null;
		int index = 0;
		for (; index < CrcCache.Length; index++) {
			CrcCache[index] = null;
		}
		index = 0;
		for (; index < DrawResultsTable.Length; index++) {
			DrawResultsTable[index] = null;
		}
		SortBuffer = null;
		seedCache = null;
		Tournaments = null;
		index = 0;
		for (; index < 2; index++) {
			CategoriesByGroup[index] = null;
			tournamentBanks[index] = null;
		}
		ClearPlayerLinks();
		index = 0;
		for (; index < drawsByYear.Length; index++) {
			drawsByYear[index] = null;
		}
		ClearArchiveRefs();
	}
	internal void ClearArchiveRefs() {
		for (int side = 0; side < 2; side = side + 1) {
			PlayerAssignments[side] = null;
		}
		for (int year = 0; year < drawsByYear.Length; year = year + 1) {
			drawsByYear[year] = null;
		}
		Players2 = null;
		rosterLookup = null;
	}
	/// <summary>
	/// Scales NextValue by range and truncates; 0.75 with range 10 gives 7.
	/// </summary>
	internal static int NextInt(int range) {
		return (int)(random.NextValue() * range);
	}
	internal static float NextFloat() {
		return random.NextValue();
	}
	internal void LoadTournaments() {
		Tournaments = global::ArrayFactory.CreateTournaments(CountryOffset);
	}
	/// <summary>
	/// Rewrites the first ".ATP." or ".WTA." segment to match the current mode; "x.ATP.bin" becomes
	/// "x.WTA.bin" in WTA mode. ".ATP." is searched for first. Paths that already match, or that
	/// contain neither segment, are returned unchanged.
	/// </summary>
	internal string SwapTourSegment(string path) {
		int position = path.IndexOf(".ATP.");
		if (position < 0) {
			position = path.IndexOf(".WTA.");
			if (position < 0) {
				return path;
			}
			if (m_WTA) {
				return path;
			}
		} else if (!m_WTA) {
			return path;
		}
		return path.Substring(0, position) + (m_WTA ? ".WTA." : ".ATP.") + path.Substring(position + 5);
	}
	internal void LoadSchoolWeeks() {
		SchoolWeekMask = ParseWeekMask(Telemetry.SaveStore.GetString("WT_Static", "SchoolWeek", string.Empty));
	}
	/// <summary>
	/// Week 0 counts as 52. A nonzero dayOffset is added to the day of the week: results below 1
	/// move to the previous week and above 7 to the next, wrapping between 1 and 52, by one week at
	/// most. Week 1, day 2, offset -3 gives -1, so week 52 is tested. The result is bit week of
	/// SchoolWeekMask.
	/// </summary>
	internal bool IsSchoolWeek(int dayOffset = 0) {
		int week = Calendar.Week == 0 ? 52 : Calendar.Week;
		if (dayOffset != 0) {
			dayOffset += Calendar.DayOfWeek;
			if (dayOffset < 1) {
				week--;
				if (week == 0) {
					week = 52;
				}
			} else if (dayOffset > 7) {
				week++;
				if (week > 52) {
					week = 1;
				}
			}
		}
		return (SchoolWeekMask & 1UL << week) != 0UL;
	}
	/// <summary>
	/// True only in a school week for ages below 2.
	/// </summary>
	internal bool CanPlayWeek(int age, int dayOffset = 0) {
		return IsSchoolWeek(dayOffset) && age < 2;
	}
	internal bool IsRosterLoaded() {
		return Players2 != null;
	}
	/// <summary>
	/// Rolls the current tour's state forward: the year index is taken from
	/// archiveYearIndex[..][1], each country's Counts are copied from its Histogram, and each
	/// cell's Left is set from its Top.
	/// </summary>
	internal void AdvanceYearIndex() {
		currentYearIndex[CurrentBank2] = archiveYearIndex[CurrentBank2][1];
		for (int country = 0; country < CountryCount2; country = country + 1) {
			TournamentData.CountryInfo info = countries[country];
			for (TournamentData.SectionSide side = TournamentData.SectionSide.First; (int)side < 2; side = (TournamentData.SectionSide)((int)side + 1)) {
				info.Counts[CurrentBank2][(int)side] = info.Histogram[CurrentBank2][(int)side];
				TournamentData.CellLink[] cells = info.Cells[CurrentBank2][(int)side];
				if (cells != null) {
					for (int cell = 0; cell < cells.Length; cell++) {
						cells[cell].Left = cells[cell].Top;
					}
				}
			}
		}
	}
	/// <summary>
	/// Returns the first tournament index whose Family equals family by string value and that is
	/// allowed in year, skipping exclude; a null family gives -1.
	/// </summary>
	internal int FindTournamentByFamily(string family, int year, int exclude = -1) {
		if (family == null) {
			return -1;
		}
		for (int index = 0; index < TournamentCount; index = index + 1) {
			if (index == exclude) {
				continue;
			}
			TournamentData.Tournament tournament = SelectBank(index);
			if (tournament.Family == family && tournament.IsYearAllowed(year)) {
				return index;
			}
		}
		return -1;
	}
	internal void IncrementEventCounter() {
		// Counts only while SaveStream.Active, using the current tour's counter;
		// GetTotalEventCount adds both tours' counters.
		if (SaveStream.Active) {
			eventCounters[CurrentBank2]++;
		}
	}
	internal int GetTotalEventCount() {
		return eventCounters[0] + eventCounters[1];
	}
	/// <summary>
	/// Divides the qualifying draw size by 2^rounds, which gives how many players remain after the
	/// qualifying rounds; 24 players over 3 rounds leaves 3.
	/// </summary>
	internal int GetQualifDrawSize(TournamentData.Tournament tournament, int competition) {
		TournamentData.CategoryInfo category = Categories[(int)tournament.Category];
		int size = ComputeDrawSize(category.Qualif[competition].Draw, category.Qualif[competition].NbRound, competition, tournament);
		return size >> category.Qualif[competition].NbRound;
	}
	/// <summary>
	/// A tournament's QualifDraw takes precedence: 0 means no draw, a positive value is used as it
	/// is, and a negative value falls through. Otherwise draw is rounded up to a multiple of
	/// 2^rounds, so 20 with 3 rounds gives (20+7)&amp;~7 = 24. A negative draw takes the main draw
	/// shifted right by -draw-1 and rounds it the same way: -2 with a main draw of 64 and 2 rounds
	/// gives 32. This case requires a tournament.
	/// </summary>
	internal int ComputeDrawSize(int draw, int rounds, int competition = -1, TournamentData.Tournament tournament = null) {
		if (tournament != null) {
			if (tournament.QualifDraw[competition] == 0) {
				return 0;
			}
			if (tournament.QualifDraw[competition] > 0) {
				return tournament.QualifDraw[competition];
			}
		}
		int mask = (1 << rounds) - 1;
		if (draw >= 0) {
			return draw + (1 << rounds) - 1 & ~mask;
		}
		Assert.IsTrue(tournament != null, string.Empty);
		int mainDraw = tournament.Draw[competition];
		return (mainDraw >> -draw - 1) + mask & ~mask;
	}
}
