internal partial class TournamentData
{
	/// <summary>
	/// Resolves a draw slot index to a Bracket according to CurrentDraw.Mode, and sets
	/// CurrentDraw.SubDraw as a side effect that callers such as LoadDrawState read afterwards.
	/// Mode bpd, or a negative index, gives Brackets2[0][0]. Mode bpc walks the tournaments and
	/// lets bpd-category tournaments consume several indices, one per sub-draw, before loading the
	/// bracket. Mode bpb scans the Brackets2 rows for the given side, either by exact bank number
	/// or by counting entries that match the tour filter.
	/// </summary>
	internal TournamentData.Bracket FindDrawSlot(int slotIndex, int side, TourKind tour, bool qualif, int option, int mode = 0)
	{
		if (this.CurrentDraw.Mode == TournamentData.DrawMode.bpd || slotIndex < 0)
		{
			this.CurrentDraw.SubDraw = 0;
			Assert.IsTrue(this.CurrentDraw.Mode == TournamentData.DrawMode.bpd);
			return this.Brackets2[0][0];
		}
		if (this.CurrentDraw.Mode != TournamentData.DrawMode.bpb)
		{
			Assert.IsTrue(this.CurrentDraw.Mode == TournamentData.DrawMode.bpc);
			int remaining = slotIndex;
			// Shift binds looser than subtraction, so this is 1 << (Brackets[0].NbRound - 1); with
			// NbRound 5 it gives 16.
			int qualifDraws = 1 << this.Brackets[0].NbRound - 1;
			this.CurrentDraw.SubDraw = 0;
			int j;
			// Each tournament uses one index through j itself, and remaining shrinks by the extra
			// sub-draws of bpd-category tournaments, so the loop ends once j passes the reduced
			// index.
			for (j = 0; j <= remaining; j++)
			{
				if (j >= this.TournamentCount)
				{
					Assert.IsTrue(j < this.TournamentCount);
					return this.LoadBracket(j - 1, side, qualif, option, mode, true);
				}
				TournamentData.Tournament tournament = this.SelectBank(j);
				if (this.Categories[(int)tournament.Category].bvw == TournamentData.BankMode.bpd)
				{
					int subDraws;
					if (tournament.DavisRound == 0 || tournament.DavisRound > this.Brackets[1].NbRound)
					{
						// With no DavisRound, or one beyond the qualifying bracket's rounds, the
						// count comes from the main bracket: NbRound 5 and DavisRound 0 give 1 <<
						// 4 = 16 sub-draws.
						subDraws = 1 << this.Brackets[0].NbRound - tournament.DavisRound - 1;
					}
					else
					{
						// Otherwise qualifDraws is scaled by the qualifying rounds left and halved
						// below its last round: qualifDraws 16, Brackets[1].NbRound 3 and
						// DavisRound 2 give 16 << 1 = 32, halved to 16.
						subDraws = qualifDraws << this.Brackets[1].NbRound - tournament.DavisRound;
						if (tournament.DavisRound < this.Brackets[1].NbRound)
						{
							subDraws >>= 1;
						}
					}
					// One sub-draw is already counted by j, so only the extra ones are subtracted
					// from remaining.
					subDraws--;
					// The wanted slot lies inside this tournament. For example, remaining 10, j 2
					// and subDraws 15 give SubDraw 8. The j++ before break cancels the j-- after
					// the loop, so both ways out load tournament j.
					if (remaining - subDraws <= j)
					{
						this.CurrentDraw.SubDraw = remaining - j;
						j++;
						break;
					}
					remaining -= subDraws;
				}
			}
			j--;
			return this.LoadBracket(j, side, qualif, option, mode, true);
		}
		else
		{
			// Indices at or above CountryOffset * 2 carry a bank number, which must match BnkNum
			// and Qualif exactly. Lower indices count through the filtered entries instead.
			bool byBank = false;
			if (slotIndex >= this.CountryOffset * 2)
			{
				byBank = true;
				slotIndex -= this.CountryOffset * 2;
			}
			else
			{
				this.CurrentDraw.SubDraw = 0;
			}
			int j;
			for (j = 0; j < 45; j++)
			{
				TournamentData.Bracket bracket = this.Brackets2[j][side];
				if (byBank)
				{
					if (bracket.BnkNum == slotIndex && bracket.Qualif == qualif)
					{
						break;
					}
				}
				else if (bracket.BnkNum != -1)
				{
					TournamentData.CategoryInfo category = this.Categories[(int)this.Tournaments[(int)bracket.BnkNum].Category];
					if (tour == TourKind.Any || category.Tour == tour)
					{
						if (category.bvw == TournamentData.BankMode.bpd)
						{
							// A bpd-category bracket gives Draw / 8 sub-slots on side 0 and Draw /
							// 2 on side 1; a Draw of 32 on side 0 takes 4 indices. Other
							// categories take a single index.
							int subDraws = bracket.Draw / ((side != 1) ? 8 : 2);
							if (slotIndex < subDraws)
							{
								this.CurrentDraw.SubDraw = slotIndex;
								break;
							}
							slotIndex -= subDraws;
						}
						else
						{
							if (slotIndex == 0)
							{
								this.CurrentDraw.SubDraw = 0;
								break;
							}
							slotIndex--;
						}
					}
				}
			}
			Assert.IsTrue(j != 45 || !byBank);
			// If the scan ran past all 45 rows, row 44 is returned, so the index into Brackets2
			// stays in range.
			if (j == 45)
			{
				j = 44;
			}
			return this.Brackets2[j][side];
		}
	}

	internal int MapGround(int ground)
	{
		// Values from 0 to 519 are replaced through seedMap. Anything else, including -1, passes
		// through unchanged.
		return (ground >= 0 && ground < 520) ? this.seedMap[ground] : ground;
	}

	/// <summary>
	/// Reads the draw request from the script arguments into CurrentDraw and resolves the bracket
	/// through FindDrawSlot with mode 1. It writes the header values into the record opened from
	/// argument 6, and then writes one "RoundNN" section per visible column into
	/// Telemetry.SaveStore. In some bpd-category sub-draw cases it moves TrnNum, writes it back to
	/// argument 0, calls itself again and returns. wasQualifDraw and lastTrnNum are saved at the
	/// end, so those jumps can tell the direction of navigation on the next call.
	/// </summary>
	internal void LoadDrawState(ResourceHandle.CommandArgs args)
	{
		// Argument 7 decides whether MaxRound is recomputed and written back through argument 3.
		// It is cleared below when the slot has no bank.
		bool resetScroll = args.hsj.fpi(7);
		this.CurrentDraw.TrnNum = args.hsj.fpg(0);
		// Level2 is clamped to 0 or 1 because it serves as the side index into Brackets2 and
		// tournament.Summaries.
		this.CurrentDraw.Level2 = UnityEngine.Mathf.Clamp(args.hsj.fpg(1), 0, 1);
		this.CurrentDraw.Tour = (TourKind)UnityEngine.Mathf.Clamp(args.hsj.fpg(2), -1, 1);
		this.CurrentDraw.MaxRound = args.hsj.fpg(3);
		this.CurrentDraw.NbRound = args.hsj.fpg(4);
		this.CurrentDraw.Qualif = args.hsj.fpi(5);
		this.CurrentDraw.MinRound = args.hsj.fpg(8);
		this.CurrentDraw.Scroll = args.hsj.fpg(9);
		int option = args.hsj.fpg(10);
		string pageName = args.hsj.fpn(6);
		this.CurrentDraw.bzq = Telemetry.SaveStore.OpenRecord(pageName, true, false);
		int playerCount = 0;
		this.CurrentDraw.Schedule = this.FindDrawSlot(this.CurrentDraw.TrnNum, this.CurrentDraw.Level2, this.CurrentDraw.Tour, this.CurrentDraw.Qualif, option, 1);
		// A BnkNum of -1 marks an empty slot. In that case tournament stays null and category
		// falls back to Categories[0].
		TournamentData.Tournament tournament = (this.CurrentDraw.Schedule.BnkNum == -1) ? null : this.SelectBank(this.CurrentDraw.Schedule.BnkNum);
		TournamentData.CategoryInfo category = this.Categories[(this.CurrentDraw.Schedule.BnkNum == -1) ? 0 : tournament.Category];
		// In bpd mode the request's Qualif flag picks the bracket, otherwise the resolved slot's
		// flag does; true selects Brackets[1].
		TournamentData.Bracket2 drawBracket = this.Brackets[((this.CurrentDraw.Mode == TournamentData.DrawMode.bpd) ? this.CurrentDraw.Qualif : this.CurrentDraw.Schedule.Qualif) ? 1 : 0];
		// Match summaries are kept only for bqh categories. In bpb mode they come from the
		// tournament's per-side list, otherwise from the resolved bracket.
		if (category.bvw == TournamentData.BankMode.bqh)
		{
			if (this.CurrentDraw.Mode == TournamentData.DrawMode.bpb)
			{
				this.CurrentDraw.Matches = tournament.Summaries[this.CurrentDraw.Level2];
			}
			else
			{
				this.CurrentDraw.Matches = this.CurrentDraw.Schedule.Summaries;
			}
		}
		else
		{
			this.CurrentDraw.Matches = null;
		}
		// These keys get defaults before the branches, which overwrite only the keys that apply to
		// them.
		this.CurrentDraw.bzq.SetDouble("TrnBnkNum", (double)this.CurrentDraw.Schedule.BnkNum, Telemetry.SaveStore);
		this.CurrentDraw.bzq.SetDouble("DavisRound", -1.0, Telemetry.SaveStore);
		this.CurrentDraw.bzq.SetDouble("TrnLastYear", 0.0, Telemetry.SaveStore);
		this.CurrentDraw.bzq.SetDouble("JuniorTour", (double)category.Tour, Telemetry.SaveStore);
		bool isEmpty = false;
		bool qualif;
		int viewRound = -1;
		// The first shown round is Stage when it is set (not -1), otherwise Round.
		int round = (this.CurrentDraw.Schedule.Stage != -1) ? this.CurrentDraw.Schedule.Stage : this.CurrentDraw.Schedule.Round;
		// When the CpuMatch/View flag is on outside bpd mode, the draw is shown from round 0. The
		// real start is kept in viewRound, which shortens roundCount later if the scroll is reset.
		if (Telemetry.SaveStore.GetBool("CpuMatch", "View", false) && this.CurrentDraw.Mode != TournamentData.DrawMode.bpd)
		{
			viewRound = round;
			round = 0;
		}
		// roundCount counts the rounds from round through NbRound inclusive, and scrollRound
		// counts those beyond the visible columns. For example, NbRound 6 and round 1 give 6; with
		// 4 visible columns scrollRound is 2.
		int roundCount = this.CurrentDraw.Schedule.NbRound + 1 - round;
		int scrollRound = UnityEngine.Mathf.Max(0, roundCount - (int)this.CurrentDraw.NbRound);
		if (this.CurrentDraw.Mode == TournamentData.DrawMode.bpd)
		{
			this.CurrentDraw.bzq.SetDouble("TrnName", -1.0, Telemetry.SaveStore);
			// While Brackets[0] has no round yet and the calendar is past its first year, the
			// header shows week 52 of the previous year slot.
			if (this.Brackets[0].Round == -1 && this.Calendar.YearIndex != 0U)
			{
				this.CurrentDraw.bzq.SetDouble("TrnWeek", 52.0, Telemetry.SaveStore);
				this.CurrentDraw.bzq.SetDouble("TrnYear", (double)(this.Calendar.Slot - 1), Telemetry.SaveStore);
			}
			else
			{
				this.CurrentDraw.bzq.SetDouble("TrnWeek", (double)this.Calendar.WeekSlot, Telemetry.SaveStore);
				this.CurrentDraw.bzq.SetDouble("TrnYear", (double)this.Calendar.Slot, Telemetry.SaveStore);
			}
			this.CurrentDraw.bzq.SetDouble("Group", 0.0, Telemetry.SaveStore);
			this.CurrentDraw.bzq.SetDouble("Ground", -1.0, Telemetry.SaveStore);
			this.CurrentDraw.bzq.SetDouble("SurfaceType", -1.0, Telemetry.SaveStore);
			this.CurrentDraw.bzq.SetDouble("CatType", 3.0, Telemetry.SaveStore);
			this.CurrentDraw.bzq.SetString("CatName", category.Category2.fqa(false), Telemetry.SaveStore);
			this.CurrentDraw.bzq.SetDouble("Draw", (double)drawBracket.Phase, Telemetry.SaveStore);
			this.CurrentDraw.bzq.SetDouble("Team0", -1.0, Telemetry.SaveStore);
			this.CurrentDraw.bzq.SetDouble("Win", -2.0, Telemetry.SaveStore);
			// In bpd mode the round range is recomputed from drawBracket. The start round is one
			// earlier when bc[0] equals Bracket2.b.id.
			round = (int)drawBracket.Round;
			if (drawBracket.bc[0] == TournamentData.Bracket2.b.id)
			{
				round--;
			}
			roundCount = drawBracket.NbRound + 1 - round;
			scrollRound = UnityEngine.Mathf.Max(0, roundCount - (int)this.CurrentDraw.NbRound);
			if (drawBracket.Team[0].Country == -1)
			{
				isEmpty = true;
			}
			this.CurrentDraw.Lives = (int)drawBracket.NbRound;
			this.CurrentDraw.Rank3 = (int)drawBracket.NbRound;
			this.CurrentDraw.CatType = TournamentData.BankMode.hq;
			qualif = this.CurrentDraw.Qualif;
		}
		else
		{
			// A slot without a bank has no tournament to name, and it turns off scroll reset.
			if (this.CurrentDraw.Schedule.BnkNum == -1)
			{
				resetScroll = false;
				this.CurrentDraw.bzq.SetDouble("TrnName", -1.0, Telemetry.SaveStore);
			}
			else
			{
				// TrnLastYear becomes 1 in bpc mode when the tournament's week is not before the
				// current week, which is moved one week on for qualifying brackets.
				if (this.CurrentDraw.Mode == TournamentData.DrawMode.bpc && tournament.Week >= this.Calendar.Week + ((!this.CurrentDraw.Schedule.Qualif) ? 0 : 1))
				{
					this.CurrentDraw.bzq.SetDouble("TrnLastYear", 1.0, Telemetry.SaveStore);
				}
				this.CurrentDraw.bzq.SetString("TrnName", tournament.Name, Telemetry.SaveStore);
				this.CurrentDraw.bzq.SetDouble("Group", 0.0, Telemetry.SaveStore);
				this.CurrentDraw.bzq.SetDouble("CatType", (double)category.TypeRank, Telemetry.SaveStore);
				this.CurrentDraw.bzq.SetString("CatName", category.Category2.fqa(false), Telemetry.SaveStore);
				// This loop widens scrollRound while the leading columns hold more than half of
				// MinRound players. For example, with MinRound 16 and capacities 32, 16, 8, two
				// columns pass and scrollRound reaches 2. It stops early at roundCount - 1.
				int roundIndex = 0;
				while (roundIndex < this.CurrentDraw.NbRound)
				{
					if (scrollRound >= roundCount - 1)
					{
						break;
					}
					int capacity = this.GetRoundCapacity(this.CurrentDraw.Schedule, roundIndex, false);
					if (capacity <= this.CurrentDraw.MinRound * 0.5f)
					{
						break;
					}
					if (scrollRound < roundIndex + 1)
					{
						scrollRound++;
					}
					roundIndex++;
				}
				if (category.bvw == TournamentData.BankMode.bpd)
				{
					if (this.CurrentDraw.Schedule.Qualif)
					{
						// A qualifying sub-draw other than the first, with no DavisRound, is
						// skipped when argument 0 holds a script. Going forward it jumps past the
						// remaining sub-draws: qualifDraws 16, SubDraw 5 and TrnNum 20 give 31.
						// Otherwise it goes back to the first sub-draw, which gives 15.
						if (tournament.DavisRound == 0 && this.CurrentDraw.SubDraw != 0)
						{
							hs.PlayerScript qualifScript = args.hsj.fpc(0).jnk as hs.PlayerScript;
							if (qualifScript != null)
							{
								if (this.wasQualifDraw && this.CurrentDraw.TrnNum >= this.lastTrnNum)
								{
									Assert.IsTrue(this.CurrentDraw.TrnNum > this.lastTrnNum);
									int qualifDraws = 1 << this.Brackets[0].NbRound - 1;
									Assert.IsTrue(qualifDraws > this.CurrentDraw.SubDraw);
									this.CurrentDraw.TrnNum += qualifDraws - this.CurrentDraw.SubDraw;
								}
								else
								{
									this.CurrentDraw.TrnNum -= this.CurrentDraw.SubDraw;
								}
								qualifScript.ick.fpl((double)this.CurrentDraw.TrnNum, -1);
								this.LoadDrawState(args);
								return;
							}
						}
						// The sub-draw count is Phase shifted by DavisRound and halved below the
						// last round. For example, Phase 32, DavisRound 1 and NbRound 5 give 16,
						// then 8.
						int subDrawCount = drawBracket.Phase >> (int)tournament.DavisRound;
						if (tournament.DavisRound < drawBracket.NbRound)
						{
							subDrawCount >>= 1;
						}
						this.CurrentDraw.bzq.SetDouble("NbSubDraw", (double)subDrawCount, Telemetry.SaveStore);
						if (tournament.DavisRound != 0)
						{
							int davisRound = this.GetRoundPosition((int)(drawBracket.NbRound - tournament.DavisRound + 1), this.CurrentDraw.Schedule.Qualif, this.CurrentDraw.Level2, tournament, false, 0, false);
							this.CurrentDraw.bzq.SetDouble("DavisRound", (double)davisRound, Telemetry.SaveStore);
						}
					}
					else
					{
						// Main-draw sub-draws below firstQualif are shown here. NbRound 5 and
						// DavisRound 2 give 4, and higher SubDraw values cause a jump.
						int firstQualif = 1 << drawBracket.NbRound - tournament.DavisRound - 1;
						if (this.CurrentDraw.SubDraw >= firstQualif)
						{
							hs.PlayerScript mainScript = args.hsj.fpc(0).jnk as hs.PlayerScript;
							if (mainScript != null)
							{
								if (this.wasQualifDraw || this.CurrentDraw.TrnNum < this.lastTrnNum)
								{
									// Going back lands just before the first skipped sub-draw. For
									// example, SubDraw 6 and firstQualif 4 move TrnNum back by 3.
									this.CurrentDraw.TrnNum -= this.CurrentDraw.SubDraw - firstQualif + 1;
								}
								else
								{
									Assert.IsTrue(this.CurrentDraw.TrnNum > this.lastTrnNum);
									int subDraws = this.Brackets[1].Phase >> (int)tournament.DavisRound;
									if (tournament.DavisRound < this.Brackets[1].NbRound)
									{
										subDraws >>= 1;
									}
									Assert.IsTrue(subDraws > this.CurrentDraw.SubDraw);
									this.CurrentDraw.TrnNum += subDraws - this.CurrentDraw.SubDraw;
								}
								mainScript.ick.fpl((double)this.CurrentDraw.TrnNum, -1);
								this.LoadDrawState(args);
								return;
							}
						}
						int davisRound = this.GetRoundPosition((int)(drawBracket.NbRound - tournament.DavisRound), this.CurrentDraw.Schedule.Qualif, this.CurrentDraw.Level2, tournament, false, 0, false);
						this.CurrentDraw.bzq.SetDouble("DavisRound", (double)davisRound, Telemetry.SaveStore);
						this.CurrentDraw.bzq.SetDouble("NbSubDraw", (double)firstQualif, Telemetry.SaveStore);
					}
					// Side 0 shows four columns and side 1 shows one. Neither keeps a view offset.
					if (this.CurrentDraw.Level2 == 0)
					{
						roundCount = 4;
						this.CurrentDraw.bzq.SetDouble("Draw", 4.0, Telemetry.SaveStore);
						viewRound = -1;
					}
					else
					{
						roundCount = 1;
						this.CurrentDraw.bzq.SetDouble("Draw", 2.0, Telemetry.SaveStore);
						viewRound = -1;
					}
					// pointTally is static shared scratch, so it is cleared here before both sides
					// are tallied.
					TournamentData.pointTally[0] = TournamentData.pointTally[1] = 0;
					for (int sideIndex = 0; sideIndex < 2; sideIndex++)
					{
						int matchCount = (sideIndex == 0) ? 4 : 1;
						playerCount = (sideIndex == 0) ? 4 : 2;
						TournamentData.Bracket sideBracket;
						// The other side's bracket is looked up again through FindDrawSlot. That
						// call may rewrite CurrentDraw.SubDraw, which the slot arithmetic below
						// reads.
						if (sideIndex != this.CurrentDraw.Level2)
						{
							if (this.CurrentDraw.Mode == TournamentData.DrawMode.bpb)
							{
								sideBracket = this.FindDrawSlot(this.CurrentDraw.Schedule.BnkNum + this.CountryOffset * 2, sideIndex, this.CurrentDraw.Tour, this.CurrentDraw.Schedule.Qualif, option, 0);
							}
							else
							{
								sideBracket = this.FindDrawSlot(this.CurrentDraw.TrnNum, sideIndex, this.CurrentDraw.Tour, this.CurrentDraw.Schedule.Qualif, option, 0);
							}
						}
						else
						{
							sideBracket = this.CurrentDraw.Schedule;
						}
						for (int matchIndex = 0; matchIndex < matchCount; matchIndex++)
						{
							// Slots are paired per sub-draw, and matches 2 and 3 sit a quarter of
							// the draw further on. With 4 players, SubDraw 3 and Draw 32, matches
							// 0 to 3 use slots 6, 7, 14 and 15.
							int slot = (matchIndex & 1) + this.CurrentDraw.SubDraw * (playerCount >> 1);
							if (matchIndex >= 2)
							{
								slot += sideBracket.Draw / 4;
							}
							if (sideBracket.Match[slot].Winner != -1)
							{
								// Winner is used directly as an index into the two-entry tally, so
								// a set Winner must be 0 or 1.
								TournamentData.pointTally[(int)sideBracket.Match[slot].Winner]++;
							}
						}
					}
					playerCount = (this.CurrentDraw.Level2 == 0) ? 4 : 2;
					this.CurrentDraw.bzq.SetDouble("Point0", (double)TournamentData.pointTally[0], Telemetry.SaveStore);
					this.CurrentDraw.bzq.SetDouble("Point1", (double)TournamentData.pointTally[1], Telemetry.SaveStore);
					for (int teamIndex = 0; teamIndex < 2; teamIndex++)
					{
						// The two team entries are read at SubDraw * playerCount and the next
						// slot. The first missing player clears Team0 and stops the loop.
						int player = (int)this.CurrentDraw.Schedule.GetPlayer(this.CurrentDraw.SubDraw * playerCount + teamIndex);
						if (player <= -1)
						{
							this.CurrentDraw.bzq.SetDouble("Team0", -1.0, Telemetry.SaveStore);
							break;
						}
						int country = this.sb(player).Country;
						this.CurrentDraw.bzq.SetString((teamIndex != 0) ? "Team1" : "Team0", this.countries[country].Comment, Telemetry.SaveStore);
					}
					this.CurrentDraw.Lives = playerCount - 1;
					this.CurrentDraw.bzq.SetDouble("Ground", (double)this.MapGround((int)this.CurrentDraw.Schedule.Ground[this.CurrentDraw.SubDraw]), Telemetry.SaveStore);
					this.CurrentDraw.bzq.SetDouble("Stadium", (double)this.CurrentDraw.Schedule.Stadium[this.CurrentDraw.SubDraw], Telemetry.SaveStore);
					this.CurrentDraw.bzq.SetDouble("SurfaceType", (double)((int)this.CurrentDraw.Schedule.GetCourt(this.CurrentDraw.SubDraw)), Telemetry.SaveStore);
					this.CurrentDraw.bzq.SetDouble("SubDraw", (double)this.CurrentDraw.SubDraw, Telemetry.SaveStore);
					this.CurrentDraw.bzq.SetDouble("TrnWeek", (double)(MathUtil.cwh((int)(tournament.Week - 1), 52) + 1), Telemetry.SaveStore);
					this.CurrentDraw.bzq.SetDouble("TrnYear", (double)(this.CurrentDraw.Schedule.Year + this.Calendar.StartYear), Telemetry.SaveStore);
					// The team path clears CustomCourtBg, while the other path calls
					// ApplyCourtBackground instead.
					Telemetry.SaveStore.SetDouble("WT_Intern", "CustomCourtBg", -1.0);
				}
				else
				{
					this.CurrentDraw.Lives = (int)this.CurrentDraw.Schedule.NbRound;
					this.CurrentDraw.bzq.SetDouble("Draw", (double)this.CurrentDraw.Schedule.Draw, Telemetry.SaveStore);
					this.CurrentDraw.bzq.SetDouble("Ground", (double)this.MapGround((int)tournament.Ground), Telemetry.SaveStore);
					tournament.ApplyCourtBackground();
					this.CurrentDraw.bzq.SetDouble("Stadium", (double)tournament.GetStadium(0), Telemetry.SaveStore);
					this.CurrentDraw.bzq.SetDouble("SurfaceType", (double)((int)tournament.GetGround()), Telemetry.SaveStore);
					this.CurrentDraw.bzq.SetDouble("Team0", -1.0, Telemetry.SaveStore);
					// A qualifying draw is dated one week before the tournament. If that comes out
					// as week 52, the year is moved back by one.
					int week = MathUtil.cwh((int)(tournament.Week - ((!this.CurrentDraw.Qualif) ? 0 : 1) - 1), 52) + 1;
					this.CurrentDraw.bzq.SetDouble("TrnWeek", (double)week, Telemetry.SaveStore);
					int year = this.CurrentDraw.Schedule.Year + this.Calendar.StartYear;
					if (this.CurrentDraw.Qualif && week == 52)
					{
						year -= 1;
					}
					this.CurrentDraw.bzq.SetDouble("TrnYear", (double)year, Telemetry.SaveStore);
					if (category.bvw == TournamentData.BankMode.bqh)
					{
						// Capacity is the number of group columns: a Draw of 8 gives 3. It also
						// bounds the group checks in the round loop and in ResolvePlayerOut.
						this.CurrentDraw.Capacity = this.CurrentDraw.Schedule.Draw / 2 - 1;
						// When the draw starts past its first stage and exactly covers the group
						// columns plus one, the knockout column is dropped and no view offset is
						// applied.
						if (this.CurrentDraw.Schedule.Stage != this.CurrentDraw.Schedule.Round && roundCount == this.CurrentDraw.Capacity + 1)
						{
							roundCount = this.CurrentDraw.Capacity;
							viewRound = -1;
						}
						this.CurrentDraw.Lives += this.CurrentDraw.Capacity;
						if (roundCount > this.CurrentDraw.Capacity)
						{
							scrollRound = this.CurrentDraw.Capacity;
						}
						else
						{
							scrollRound = this.CurrentDraw.Capacity - 1;
						}
					}
				}
			}
			if (this.CurrentDraw.Schedule.BnkNum == -1 || this.CurrentDraw.Schedule.NbRound <= 0)
			{
				isEmpty = true;
			}
			this.CurrentDraw.Rank3 = (int)this.CurrentDraw.Schedule.NbRound;
			this.CurrentDraw.CatType = category.bvw;
			qualif = this.CurrentDraw.Schedule.Qualif;
			this.CurrentDraw.bzq.SetDouble("Win", -1.0, Telemetry.SaveStore);
		}
		// These two values are compared on the next call to decide which way a sub-draw jump goes.
		this.wasQualifDraw = this.CurrentDraw.Schedule.Qualif;
		this.lastTrnNum = this.CurrentDraw.TrnNum;
		// An empty draw zeroes the counters and sets NbDrawPage to -1, and returns before any
		// RoundNN section is written.
		if (isEmpty)
		{
			this.CurrentDraw.Rank3 = 0;
			this.CurrentDraw.bzq.SetDouble("NbTotalRound", 0.0, Telemetry.SaveStore);
			this.CurrentDraw.bzq.SetDouble("NbScrollRound", 0.0, Telemetry.SaveStore);
			this.CurrentDraw.bzq.SetDouble("NbRound", 0.0, Telemetry.SaveStore);
			this.CurrentDraw.bzq.SetDouble("NbPlayer", 0.0, Telemetry.SaveStore);
			this.CurrentDraw.bzq.SetDouble("NbDrawPage", -1.0, Telemetry.SaveStore);
			return;
		}
		if (resetScroll)
		{
			hs.PlayerScript scrollScript = args.hsj.fpc(3).jnk as hs.PlayerScript;
			if (scrollScript != null)
			{
				// In bqh categories, a view that has more columns than Capacity starts at the
				// knockout part. Otherwise the start is counted back from Rank3. Other categories
				// scroll so that the last NbRound columns fill the view. For example, roundCount 6
				// with 4 columns gives MaxRound 2.
				if (viewRound != -1)
				{
					roundCount -= viewRound;
				}
				if (this.CurrentDraw.CatType == TournamentData.BankMode.bqh)
				{
					if (roundCount > this.CurrentDraw.Capacity)
					{
						this.CurrentDraw.MaxRound = this.CurrentDraw.Capacity;
					}
					else
					{
						this.CurrentDraw.MaxRound = UnityEngine.Mathf.Max(0, this.CurrentDraw.Rank3 - (int)this.CurrentDraw.Schedule.Round - 1);
					}
				}
				else
				{
					this.CurrentDraw.MaxRound = UnityEngine.Mathf.Max(0, roundCount - (int)this.CurrentDraw.NbRound);
				}
				scrollScript.ick.fpl((double)this.CurrentDraw.MaxRound, -1);
			}
		}
		this.CurrentDraw.bzq.SetDouble("NbTotalRound", (double)this.CurrentDraw.Rank3, Telemetry.SaveStore);
		this.CurrentDraw.bzq.SetDouble("NbScrollRound", (double)scrollRound, Telemetry.SaveStore);
		// The visible column count is what remains after scrolling by MaxRound.
		this.CurrentDraw.bzq.SetDouble("NbRound", (double)(roundCount - this.CurrentDraw.MaxRound), Telemetry.SaveStore);
		this.CurrentDraw.bzq.SetDouble("Loss", -1.0, Telemetry.SaveStore);
		this.CurrentDraw.bzq.SetDouble("PartnerNum", -1.0, Telemetry.SaveStore);
		args.hsj.fpc(5).fpa(qualif);
		bool halfRound = false;
		round = (int)this.CurrentDraw.MaxRound;
		// bpd categories alternate full and half columns, starting on a half column when MaxRound
		// is odd. bqh group views take their player count from group round 0 and set Group to 1.
		if (this.CurrentDraw.CatType == TournamentData.BankMode.bpd)
		{
			halfRound = ((round & 1) != 0);
		}
		else if (this.CurrentDraw.CatType == TournamentData.BankMode.bqh && round < this.CurrentDraw.Capacity)
		{
			playerCount = this.GetRoundCapacity(this.CurrentDraw.Schedule, 0, false);
			this.CurrentDraw.bzq.SetDouble("Group", 1.0, Telemetry.SaveStore);
		}
		int entryPoint = -1;
		int racePoint = -1;
		int i;
		// Each visible column gets its own "RoundNN" section. After a full column, halfRound makes
		// the next one a half column with half the players.
		for (i = 0; i < this.CurrentDraw.NbRound; i++)
		{
			string sectionName = "Round" + i.ToString("D2");
			if (!halfRound)
			{
				if (this.CurrentDraw.CatType == TournamentData.BankMode.bpd)
				{
					halfRound = true;
				}
				else if (this.CurrentDraw.CatType == TournamentData.BankMode.bqh && round < this.CurrentDraw.Capacity)
				{
					halfRound = true;
				}
				else
				{
					playerCount = this.GetRoundCapacity(this.CurrentDraw.Schedule, round, false);
				}
				Telemetry.SaveStore.SetDouble(sectionName, "NbPlayer", (double)playerCount);
				if (round == this.CurrentDraw.MaxRound)
				{
					this.CurrentDraw.bzq.SetDouble("NbPlayer", (double)playerCount, Telemetry.SaveStore);
					// The page count is a ceiling division: 40 players with MinRound 16 give 3
					// pages.
					this.CurrentDraw.bzq.SetDouble("NbDrawPage", (double)((playerCount + this.CurrentDraw.MinRound - 1) / this.CurrentDraw.MinRound), Telemetry.SaveStore);
					this.CurrentDraw.Draws = 0;
					// Draws counts how often the first column can double and still fit MinRound.
					// For example, 4 players with MinRound 16 give 8, then 16, so Draws is 2.
					// ResolvePlayerOut adds Draws to its row shift.
					if (playerCount * 2 <= this.CurrentDraw.MinRound && playerCount != 0)
					{
						Telemetry.SaveStore.SetDouble(sectionName, "Odd", 1.0);
						int pageCount = playerCount;
						while (pageCount * 2 <= this.CurrentDraw.MinRound)
						{
							this.CurrentDraw.Draws++;
							pageCount <<= 1;
						}
					}
					else
					{
						Telemetry.SaveStore.SetDouble(sectionName, "Odd", 0.0);
					}
				}
				else
				{
					Telemetry.SaveStore.SetDouble(sectionName, "Odd", 1.0);
				}
				int roundValue;
				if (this.CurrentDraw.CatType == TournamentData.BankMode.bpd)
				{
					// In bpd categories the round label comes only from the column's absolute
					// index and the player count.
					roundValue = i + (int)this.CurrentDraw.MaxRound;
					if (roundValue == 0)
					{
						roundValue = 9;
					}
					else if (roundValue < playerCount)
					{
						roundValue = 8;
					}
					else
					{
						roundValue = -1;
					}
				}
				else
				{
					roundValue = this.GetRoundPosition(this.CurrentDraw.Rank3 - round, qualif, this.CurrentDraw.Level2, tournament, this.CurrentDraw.Mode == TournamentData.DrawMode.bpd, 0, false);
					// In a bqh group view, knockout columns and the last visible group column get
					// no label.
					if (this.CurrentDraw.CatType == TournamentData.BankMode.bqh && ((this.CurrentDraw.MaxRound < this.CurrentDraw.Capacity && round >= this.CurrentDraw.Capacity) || (round < this.CurrentDraw.Capacity && i == this.CurrentDraw.NbRound - 1)))
					{
						roundValue = -1;
					}
					if (roundValue != -1 && this.CurrentDraw.Mode != TournamentData.DrawMode.bpd)
					{
						int pointIndex;
						// Points are looked up by how far the column is from the final: round 0
						// uses index 7. Otherwise Rank3 6 and round 2 give index 4. The values
						// from the last labelled column stay for the RoundPoint section.
						if (round == 0)
						{
							pointIndex = 7;
						}
						else
						{
							pointIndex = this.CurrentDraw.Rank3 - round;
						}
						entryPoint = category.Rankings[(int)category.Tour][0][qualif ? 1 : 0][pointIndex];
						racePoint = category.Rankings[(int)category.Tour][1][qualif ? 1 : 0][pointIndex];
						Telemetry.SaveStore.SetDouble(sectionName, "EntryPoint", (double)entryPoint);
						Telemetry.SaveStore.SetDouble(sectionName, "RacePoint", (double)racePoint);
					}
					round++;
				}
				Telemetry.SaveStore.SetDouble(sectionName, "Round", (double)roundValue);
			}
			else
			{
				Telemetry.SaveStore.SetDouble(sectionName, "NbPlayer", (double)(playerCount >> 1));
				Telemetry.SaveStore.SetDouble(sectionName, "Odd", 1.0);
				// A half column is labelled 0 only while its absolute index is within Lives.
				Telemetry.SaveStore.SetDouble(sectionName, "Round", (double)((i + this.CurrentDraw.MaxRound <= this.CurrentDraw.Lives) ? 0f : -1f));
				halfRound = false;
				Telemetry.SaveStore.SetDouble(sectionName, "EntryPoint", -1.0);
			}
		}
		// The sections after the visible ones, up to Round04, are set to -1.
		for (; i < 5; i++)
		{
			string sectionName = "Round" + i.ToString("D2");
			Telemetry.SaveStore.SetDouble(sectionName, "Round", -1.0);
		}
		Telemetry.SaveStore.SetDouble("RoundPoint", "Entry", (double)entryPoint);
		Telemetry.SaveStore.SetDouble("RoundPoint", "Race", (double)racePoint);
	}

	internal int FindMatchIndex(TournamentData.Bracket bracket, int player, bool allMatches = false)
	{
		// With allMatches, both player slots of every match are searched. Otherwise the search
		// covers the first column's full capacity. The first matching slot is returned, and -1
		// when the player is absent.
		int count = allMatches ? (bracket.NbMatch * 2) : this.GetRoundCapacity(bracket, 0, true);
		for (int i = 0; i < count; i++)
		{
			if ((int)bracket.GetPlayer(i) == player)
			{
				return i;
			}
		}
		return -1;
	}

	internal string FormatScore(TournamentData.MatchResult match, bool withStatus = true)
	{
		string text = string.Empty;
		// Up to five sets are written, stopping at the first set whose games value is -1. Sets
		// (6,4,none) and (7,6,5) give "6/4 7/6(5)".
		for (int i = 0; i < 5; i++)
		{
			int games = (int)match.Score[i][0];
			int opponentGames = (int)match.Score[i][1];
			int tieBreak = (int)match.Score[i][2];
			if (games == -1)
			{
				break;
			}
			// When Winner is not 0, the two game counts are passed through Telemetry.dkh before
			// they are formatted.
			if (match.Winner != 0)
			{
				Telemetry.dkh<int>(ref games, ref opponentGames);
			}
			if (i != 0)
			{
				text += ' ';
			}
			if (tieBreak != -1)
			{
				text += string.Format("{0:D}/{1:D}({2:D})", games, opponentGames, tieBreak);
			}
			else
			{
				text += string.Format("{0:D}/{1:D}", games, opponentGames);
			}
		}
		if (withStatus)
		{
			// A walkover replaces the whole score text, while a retirement is appended to it.
			if (match.Wo)
			{
				text = Localizer2.ddx("DB_WO", true, 0);
			}
			else if (match.Retired)
			{
				text += Localizer2.ddx("DB_Retired", true, 0);
			}
		}
		return text;
	}

	internal int GetRoundCapacity(TournamentData.Bracket bracket, int round, bool fullDraw = false)
	{
		// In bpd mode the column sizes come from the cumulative RoundMatchNb table. Before the
		// last round a column holds twice the matches between two offsets: [0,16,24,...] gives 32
		// for round 0. The last round returns the plain difference, and any later round gives 0.
		if (this.CurrentDraw.Mode == TournamentData.DrawMode.bpd)
		{
			TournamentData.Bracket2 drawBracket = this.Brackets[(!this.CurrentDraw.Qualif) ? 0 : 1];
			if (round == (int)drawBracket.NbRound)
			{
				return (int)(drawBracket.RoundMatchNb[round] - drawBracket.RoundMatchNb[round - 1]);
			}
			if (round < (int)drawBracket.NbRound)
			{
				return (drawBracket.RoundMatchNb[round + 1] - drawBracket.RoundMatchNb[round]) * 2;
			}
			return 0;
		}
		else
		{
			TournamentData.CategoryInfo category = this.Categories[(int)this.Tournaments[(int)bracket.BnkNum].Category];
			// In bpd categories, unless the full draw is wanted, even columns hold the team size
			// and odd columns half of it. Side 0 gives 4, 2, 4, 2 and then 0.
			if (category.bvw == TournamentData.BankMode.bpd && !fullDraw)
			{
				int teamSize = (this.CurrentDraw.Level2 == 0) ? 4 : 2;
				if (round >= teamSize)
				{
					return 0;
				}
				if ((round & 1) != 0)
				{
					return teamSize >> 1;
				}
				return teamSize;
			}
			else
			{
				// Other brackets use the cumulative Entrants offsets in the same way as the
				// bpd-mode table.
				if (round == (int)bracket.NbRound)
				{
					return (int)(bracket.Entrants[round] - bracket.Entrants[round - 1]);
				}
				if (round < (int)bracket.NbRound)
				{
					return (bracket.Entrants[round + 1] - bracket.Entrants[round]) * 2;
				}
				return 0;
			}
		}
	}

	internal int ResolvePlayer(TournamentData.Bracket bracket, int round, int offset, ref int position, int shift)
	{
		bool isFinalSlot;
		return this.ResolvePlayerOut(bracket, round, offset, ref position, shift, out isFinalSlot);
	}

	/// <summary>
	/// Maps a display row position in a column to a player, and returns -6 when the row holds no
	/// slot. The row is centred by mask / 2, must be a multiple of mask + 1, and is then shifted
	/// down. For example, round 2 with Draws 0 gives mask 3, so position 5 becomes 4 and then slot
	/// 1. On exit, position holds -1 for the first column; otherwise it holds an offset based on
	/// the preceding column's entries.
	/// </summary>
	internal int ResolvePlayerOut(TournamentData.Bracket bracket, int round, int offset, ref int position, int shift, out bool isFinalSlot)
	{
		int capacity = this.GetRoundCapacity(bracket, round + offset, false);
		isFinalSlot = false;
		if (this.CurrentDraw.Mode == TournamentData.DrawMode.bpd)
		{
			TournamentData.Bracket2 drawBracket = this.Brackets[(!this.CurrentDraw.Qualif) ? 0 : 1];
			int mask = (1 << round + (int)this.CurrentDraw.Draws) - 1;
			position -= mask / 2;
			if ((position & mask) != 0)
			{
				return -6;
			}
			position += shift;
			position >>= round + (int)this.CurrentDraw.Draws;
			if (position >= capacity)
			{
				return -6;
			}
			int slot = drawBracket.RoundMatchNb[round + offset] * 2 + position;
			short[] matchPlayers = drawBracket.Match[slot >> 1].Player;
			// In a qualifying draw, a match with a -2 player is shown only when the other player's
			// value is at least qualifDraws. When both players are -2 it is never shown.
			if (this.CurrentDraw.Qualif && (matchPlayers[0] == -2 || matchPlayers[1] == -2))
			{
				if (matchPlayers[0] == -2 && matchPlayers[1] == -2)
				{
					return -6;
				}
				int otherPlayer = (matchPlayers[0] == -2) ? matchPlayers[1] : matchPlayers[0];
				int qualifDraws = 1 << this.Brackets[0].NbRound - 1;
				if (otherPlayer < qualifDraws)
				{
					return -6;
				}
			}
			slot = matchPlayers[slot & 1];
			if (round != 0)
			{
				position += (int)drawBracket.RoundMatchNb[round + offset - 1];
			}
			else
			{
				position = -1;
			}
			return slot;
		}
		TournamentData.CategoryInfo category = this.Categories[(int)this.Tournaments[(int)bracket.BnkNum].Category];
		if (category.bvw == TournamentData.BankMode.bpd)
		{
			// For bpd categories only the parity of the column matters, so even columns use the
			// full row spacing and odd ones use half.
			int mask = (1 << (round + offset & 1) + (int)this.CurrentDraw.Draws) - 1;
			position -= mask / 2;
			if ((position & mask) != 0)
			{
				return -6;
			}
			position += shift;
			position >>= (round + offset & 1) + (int)this.CurrentDraw.Draws;
			if (position >= capacity)
			{
				return -6;
			}
			if (round + offset >= 2)
			{
				// From column 2 onward the slots move to the second half of the draw, and
				// sub-draws are laid out one after another.
				position += (int)bracket.Draw / 2 >> (round + offset & 1);
			}
			position += (int)this.CurrentDraw.SubDraw * capacity;
			int player = (int)bracket.GetPlayer((bracket.Entrants[round + offset & 1] << 1) + position);
			if (round != 0 && (round + offset & 1) != 0)
			{
				position += (int)bracket.Entrants[(round + offset & 1) - 1];
			}
			else
			{
				position = -1;
			}
			return player;
		}
		if (category.bvw == TournamentData.BankMode.bqh && offset < this.CurrentDraw.Capacity)
		{
			// In a bqh group view each group round takes two display columns. Even ones list the
			// entrants and odd ones show the match winner; round 3 with offset 0 reads group round
			// 1 as winners.
			if (round + offset * 2 >= this.CurrentDraw.Capacity * 2)
			{
				return -6;
			}
			int half = round & 1;
			if (round == (int)(this.CurrentDraw.NbRound - 1) && half == 0)
			{
				return -6;
			}
			int mask = (1 << half + (int)this.CurrentDraw.Draws) - 1;
			position -= mask / 2;
			if ((position & mask) != 0)
			{
				return -6;
			}
			position += shift;
			position >>= half + (int)this.CurrentDraw.Draws;
			round = round + offset * 2 >> 1;
			capacity = this.GetRoundCapacity(bracket, round, false) >> half;
			if (position >= capacity)
			{
				return -6;
			}
			int player;
			if (half != 0)
			{
				TournamentData.MatchResult match = bracket.Match[(int)bracket.Entrants[round] + position];
				// An undecided match, with Winner -1, shows no player.
				player = ((match.Winner == -1) ? -1 : match.Player[(int)match.Winner]);
				position += (int)bracket.Entrants[round];
			}
			else
			{
				player = (int)bracket.GetPlayer(bracket.Entrants[round] * 2 + position);
				position = -1;
			}
			return player;
		}
		else
		{
			int mask = (1 << round + (int)this.CurrentDraw.Draws) - 1;
			int rest = position - mask;
			// For LittleFinal categories in a main draw, the first aligned row of the
			// second-to-last column (if the round is below 4) is the extra final slot. It returns
			// the player after the final's first slot and sets isFinalSlot.
			if (category.bvw == TournamentData.BankMode.LittleFinal && !bracket.Qualif && round + offset == (int)(bracket.NbRound - 1) && (rest & mask) == 0 && rest + shift >> round + (int)this.CurrentDraw.Draws == 0 && round < 4)
			{
				isFinalSlot = true;
				position = (int)bracket.Entrants[(int)(bracket.NbRound - 1)] + 1;
				return (int)bracket.GetPlayer(bracket.Entrants[(int)bracket.NbRound] * 2 + 1);
			}
			position -= mask / 2;
			if ((position & mask) != 0)
			{
				return -6;
			}
			position += shift;
			position >>= round + (int)this.CurrentDraw.Draws;
			if (position >= capacity)
			{
				return -6;
			}
			int player = (int)bracket.GetPlayer(bracket.Entrants[round + offset] * 2 + position);
			if (round != 0)
			{
				position += (int)bracket.Entrants[round + offset - 1];
			}
			else
			{
				position = -1;
			}
			return player;
		}
	}

	internal void FillRoundData(ResourceHandle.CommandArgs args)
	{
		float[] values = new float[9];
		// Argument 0 is the seed. The first value becomes the call's result and the other eight
		// are written into arguments 1 to 8.
		int seed = args.hsj.fpg(0);
		this.FillRandomFloats(seed, values);
		args.hsj.fpl((double)values[0], -1);
		for (int i = 1; i < 9; i++)
		{
			args.hsj.fpc(i).foz(values[i]);
		}
	}

	internal void FillRandomFloats(int seed, float[] values)
	{
		ArrayUtil.Fill<float>(values, 50f, -1);
	}

	internal TournamentData.RankingEntry FindRanking(int version, TourKind tour, int year)
	{
		// The search goes left when the table's Version is below the requested one, so it finds a
		// table only if Tables is ordered by descending Version.
		Assert.IsTrue((long)((ulong)((uint)year)) <= (long)this.Calendar.YearIndex);
		if (this.Matches[(int)tour][year].Tables == null)
		{
			return null;
		}
		int low = 0;
		int high = this.Matches[(int)tour][year].Tables.Length - 1;
		do
		{
			int middle = low + high >> 1;
			int difference = this.Matches[(int)tour][year].Tables[middle].Version - version;
			if (difference == 0)
			{
				return this.Matches[(int)tour][year].Tables[middle];
			}
			if (difference < 0)
			{
				high = middle - 1;
			}
			else
			{
				low = middle + 1;
			}
		}
		while (low <= high);
		return null;
	}

	/// <summary>
	/// Appends one Fixture for the result to the log at logIndex, reusing the log's preallocated
	/// entries. Once 150 entries are stored, later matches are dropped.
	/// </summary>
	internal void AddMatch(int logIndex, TournamentData.Bracket bracket, TournamentData.MatchResult result, int round, int matchIndex = -1, bool isExtra = false)
	{
		TournamentData.MatchLog log = this.matchLogs[logIndex];
		if (log.NbMatch >= 150)
		{
			return;
		}
		TournamentData.Tournament tournament = this.SelectBank(bracket.BnkNum);
		TournamentData.CategoryInfo category = this.Categories[(int)tournament.Category];
		TournamentData.Fixture fixture = log.Fixtures[(int)log.NbMatch];
		fixture.Year = bracket.Year;
		fixture.Week = (sbyte)(tournament.Week - ((!bracket.Qualif) ? 0 : 1));
		// Qualifying matches are dated a week early, and week 0 wraps to week 52 of the previous
		// year.
		if (fixture.Week == 0)
		{
			fixture.Week = 52;
			fixture.Year -= 1;
		}
		fixture.BnkNum = bracket.BnkNum;
		fixture.Qualif = bracket.Qualif;
		if (category.bvw == TournamentData.BankMode.bpd)
		{
			// In bpd categories the match index is mapped to a tie: NbMatch 32 gives 8 ties, so
			// matchIndex 19 is tie 9 % 8 = 1. The Category field then holds the tie's offset from
			// Byes.
			int tie = matchIndex / 2 % (bracket.NbMatch >> 2);
			fixture.Ground = bracket.Ground[tie];
			fixture.Stadium = bracket.Stadium[tie];
			fixture.Round = (byte)(this.Brackets[0].NbRound - tournament.DavisRound);
			TournamentData.Bracket2 drawBracket = this.Brackets[(!bracket.Qualif) ? 0 : 1];
			fixture.Category = (short)(drawBracket.Byes[(int)tournament.DavisRound] + tie);
		}
		else
		{
			fixture.Ground = tournament.Ground;
			fixture.Stadium = (short)tournament.GetStadium(0);
			if (isExtra)
			{
				fixture.Round = 23;
			}
			else
			{
				// When no round is given, it is found from matchIndex as the first round whose
				// next Entrants offset exceeds it. With Entrants [0,16,24,28], match 20 is round
				// 1.
				if (round == -1)
				{
					int roundIndex;
					for (roundIndex = 0; bracket.Entrants[roundIndex + 1] <= matchIndex; roundIndex++)
					{
						Assert.IsTrue(roundIndex < bracket.NbRound);
						if (roundIndex >= (int)bracket.NbRound)
						{
							break;
						}
					}
					round = roundIndex;
				}
				fixture.Round = (byte)(bracket.NbRound - round);
				// For bqh categories, every round further than two from the final is stored as 10.
				if (category.bvw == TournamentData.BankMode.bqh && fixture.Round > 2)
				{
					fixture.Round = 10;
				}
			}
		}
		int week = fixture.Week;
		int year = fixture.Year;
		// The ranking lookup treats week 52 as week 0 of the next year, so week 52 of year 3 reads
		// week 0 of year 4.
		if (week == 52)
		{
			week = 0;
			year++;
		}
		for (int i = 0; i < 2; i++)
		{
			TournamentData.RankingEntry ranking = this.FindRanking(log.Player[i], category.Tour, year);
			Assert.IsTrue(ranking != null);
			if (ranking != null)
			{
				fixture.Rank[i] = (short)(ranking.Entries[week][0][0].Pos + 1);
			}
		}
		fixture.Match.CopyFrom(result);
		// After a copy whose Winner is not 0, the players and the five set scores are passed
		// through Telemetry.dkh and the fixture's Winner is set to 0.
		if (result.Winner != 0)
		{
			Telemetry.dkh<short>(ref fixture.Match.Player[0], ref fixture.Match.Player[1]);
			for (int i = 0; i < 5; i++)
			{
				Telemetry.dkh<sbyte>(ref fixture.Match.Score[i][0], ref fixture.Match.Score[i][1]);
			}
			fixture.Match.Winner = 0;
		}
		// The counter is raised only after the fixture is filled, so a return above leaves the log
		// unchanged.
		log.NbMatch += 1;
	}

	internal void LoadPlayerName(ResourceHandle.CommandArgs args)
	{
		// Rank -1 gives a result of -1 and an empty name. Any other rank is clamped to below
		// NbRoundsLimit and resolved through bbx.
		int rank = UnityEngine.Mathf.Clamp(args.hsj.fpg(0), -1, this.NbRoundsLimit - 1);
		TourKind tour = (TourKind)UnityEngine.Mathf.Clamp(args.hsj.fpg(1), -1, 1);
		ScriptValue nameValue = args.hsj.fpc(2);
		if (rank != -1)
		{
			int playerIndex = this.bbx(null, rank, -1, tour, TournamentData.ck.cak, null);
			args.hsj.fpl((double)playerIndex, -1);
			nameValue.fpb(this.sb(this.players[playerIndex].Player).Name);
		}
		else
		{
			args.hsj.fpl(-1.0, -1);
			nameValue.fpb(string.Empty);
		}
	}

	internal void SetRoundTeam(ResourceHandle.CommandArgs args)
	{
		int first = args.hsj.fpg(0);
		int second = args.hsj.fpg(1);
		string name = args.hsj.fpn(2);
		// The tour value is clamped to the range from -1 to 1 before it is passed, together with
		// the three arguments, to bca.
		TourKind tour = (TourKind)UnityEngine.Mathf.Clamp(args.hsj.fpg(3), -1, 1);
		this.bca(first, second, name, tour);
	}
}
