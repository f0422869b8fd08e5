/*
 * Coaching-mode rules for TournamentData: finances, morale, history statistics and save-file
 * validation for players whose per-tour state comes from GetTourDraw. Money enters through
 * PayPlayerIncome and leaves through SettleCoachCosts. Both post through DeductCash, which keeps
 * Cash and row 0 of the MatchScores ledger in step. LoadSaveFile reads two chunks and may reload
 * the tournament database. It gets a DrawRound check from CreateSaveCheck or SaveChecks and
 * compares that check's per-year CRCs with those stored in the file. Both methods temporarily
 * switch shared state (m_WTA, TourVersion, loaded tables) and restore it afterwards. The morale
 * helpers pass an amount and a second value to LowerMorale or RaiseMorale, always tagged
 * BalanceConfig.Lifestyle.
 */
using UnityEngine;
using System;
using System.IO;
using UnityEngine.UI;
using System.Runtime.CompilerServices;

internal partial class TournamentData
{
	/// <summary>
	/// Returns -1 when nothing is to be shown, or a small marker for special cases. Non-human
	/// players get 0 if Incapacitated and -1 otherwise. A human with an ignored or absent injury
	/// gets 1 only if injured and withdrawn. Otherwise it returns the energy still to regain,
	/// measured against all of MaxEnergy (fullRecovery) or about a third of it.
	/// </summary>
	internal int GetInjuryDays(int playerIndex, bool ignoreMinor = true, bool fullRecovery = true)
	{
		PlayerState player = this.GetPlayer(playerIndex);
		if (!player.Human)
		{
			if (player.Incapacitated)
			{
				return 0;
			}
			return -1;
		} else
        {
			CoachData.PlayerState state = this.GetTourDraw(player);
			if (!state.HasInjury() || (ignoreMinor && state.InjuryGravity == InjuryGravity2.Minor))
			{
				if (state.HasInjury() && state.Forfeit == ForfeitKind.Withdrawn)
				{
					return 1;
				}
				return -1;
			} else
            {
				// Factor is 1.0 for full recovery and 0.333 otherwise. Example: MaxEnergy 30,
				// CurrentEnergy 20 gives 30 - 10 = 20 days in full mode, and CeilToInt(9.99) - 10
				// = 0 in partial mode. Partial results can be zero or negative.
				float factor = (float)((!fullRecovery) ? 333 : 1000) * 0.001f;
				int days = Mathf.CeilToInt((float)state.MaxEnergy * factor / 1f);
				days -= Mathf.FloorToInt((float)(state.MaxEnergy - state.CurrentEnergy) / 1f);
				return days;
			}
		}
	}

	/// <summary>
	/// Walks cumulative thresholds on one NextFloat roll, so each level's chance is the gap to the
	/// previous threshold. Example: roll 0.30 passes 0.18 and 0.25 and stops below 0.39, giving
	/// Level3. Rolls of 0.9 or more fall through to Condition.None.
	/// </summary>
	private Condition GetTierByRoll()
	{
		float roll = NextFloat();
		// The two tables match except for the Level6 and Level7 bounds: 0.75 and 0.83 here, 0.74
		// and 0.81 in the else branch.
		if (this.m_WTA)
		{
			if (roll < 0.18f)
			{
				return Condition.Level1;
			}
			if (roll < 0.25f)
			{
				return Condition.Level2;
			}
			if (roll < 0.39f)
			{
				return Condition.Level3;
			}
			if (roll < 0.45f)
			{
				return Condition.Level4;
			}
			if (roll < 0.63f)
			{
				return Condition.Level5;
			}
			if (roll < 0.75f)
			{
				return Condition.Level6;
			}
			if (roll < 0.83f)
			{
				return Condition.Level7;
			}
			if (roll < 0.9f)
			{
				return Condition.Level8;
			}
		} else
        {
			if (roll < 0.18f)
			{
				return Condition.Level1;
			}
			if (roll < 0.25f)
			{
				return Condition.Level2;
			}
			if (roll < 0.39f)
			{
				return Condition.Level3;
			}
			if (roll < 0.45f)
			{
				return Condition.Level4;
			}
			if (roll < 0.63f)
			{
				return Condition.Level5;
			}
			if (roll < 0.74f)
			{
				return Condition.Level6;
			}
			if (roll < 0.81f)
			{
				return Condition.Level7;
			}
			if (roll < 0.9f)
			{
				return Condition.Level8;
			}
		}
		return Condition.None;
	}

	internal void ResetSlots()
	{
		ArrayUtil.Fill<short>(this.ActiveIndices, -1, -1);
	}

	/// <summary>
	/// Clears every active slot's pending state, then resets CurrentSlot to -1 after the loop so no
	/// slot stays selected.
	/// </summary>
	internal void ClearAllPending()
	{
		for (int i = 0; i < this.ActiveCount; i++)
		{
			this.ClearPending(i, false);
		}
		this.CurrentSlot = -1;
	}

	/// <summary>
	/// Clears the Winner flag on every country, then sets it again for the country of each winner
	/// in the last round. The last round's matches occupy indices RoundMatchNb[NbRound-1] up to
	/// RoundMatchNb[NbRound]. Example: values 62 and 63 mean one final at index 62.
	/// </summary>
	internal void MarkWinningCountries(int year, bool second)
	{
		TournamentData.Bracket2 bracket = this.Brackets[(!second) ? 0 : 1];
		for (int i = 0; i < TournamentData.CountryCount; i++)
		{
			this.countries[i].Winner = false;
		}
		int finalCount = bracket.RoundMatchNb[bracket.NbRound] - bracket.RoundMatchNb[bracket.NbRound - 1];
		// The current or a later year reads the live bracket, with countries taken from Team.
		// Earlier years read the archived Matches[year], with countries taken from Gains[year] and
		// indexed by the winner.
		TournamentData.MatchResult[] matches = (year >= this.Calendar.YearIndex) ? bracket.Match : bracket.Matches[year];
		for (int j = 0; j < finalCount; j++)
        {
			TournamentData.MatchResult match = matches[j + bracket.RoundMatchNb[bracket.NbRound - 1]];
			// Winner -1 marks a match with no result, so it contributes no country.
			if (match.Winner != -1)
			{
				int winner = (int)match.Player[(int)match.Winner];
				int country = (year >= this.Calendar.YearIndex) ? ((int)bracket.Team[winner].Country) : ((int)bracket.Gains[year][winner]);
				this.countries[country].Winner = true;
			}
		}
	}

	/// <summary>
	/// A negative FirstRound marks the save as locked; LoadSaveFile rejects such saves.
	/// </summary>
	internal bool Locked(TournamentData.DrawResults save)
	{
		return save.FirstRound < 0;
	}

	/// <summary>
	/// Keeps a most-recent-first list of save paths. Switching between the two tours passes the
	/// list to ArrayUtil.cib and records the new tour in lastWta. Otherwise entries shift down one
	/// place, dropping the last, and any shifted copy equal to path is nulled. Example: [A,B,C]
	/// plus B becomes [B,A,null].
	/// </summary>
	internal void AddRecentPath(string path, bool wta)
	{
		if (wta != this.lastWta)
		{
			ArrayUtil.cib<string>(this.recentSavePaths);
			this.lastWta = wta;
		} else
        {
			for (int i = this.recentSavePaths.Length - 1; i > 0; i--)
            {
				this.recentSavePaths[i] = this.recentSavePaths[i-1];
				if (this.recentSavePaths[i] == path)
                {
					this.recentSavePaths[i] = null;
                }
            }
                
		}
		this.recentSavePaths[0] = path;
	}

	/// <summary>
	/// Counts seasons started so far. Week 0 of a year is treated as the close of the previous one.
	/// Example: YearIndex 3 gives 3 at week 0 and 4 at week 10.
	/// </summary>
	internal int GetTournamentCount()
	{
		int count = this.Calendar.YearIndex;
		if (this.Calendar.Week == 0)
		{
			count--;
		}
		return count + 1;
	}

	/// <summary>
	/// Builds the reference data used to validate a save file: per-year CRCs, the maximum
	/// tournament count, the player bank size and the first year. Only version 1 has built-in
	/// tables, with one set per tour. Custom data then overrides the matching fields.
	/// </summary>
	internal TournamentData.DrawRound CreateSaveCheck(int version, bool wta)
	{
		TournamentData.DrawRound check = null;
		if (version == 1)
		{
			check = (!wta) ? new TournamentData.DrawRound
			{
				YearCrcs = new ulong[]
				{
					18388427127122584321UL,
					18388427127122584321UL,
					18388427127122584321UL,
					4136796696182367679UL,
					18388427127122584321UL,
					18388427127122584321UL,
					18388427127122584321UL,
					4136796696182367679UL,
					18388427127122584321UL,
					18388427127122584321UL,
					18388427127122584321UL,
					4136796696182367679UL,
					18388427127122584321UL,
					18388427127122584321UL,
					18388427127122584321UL,
					4136796696182367679UL,
					18388427127122584321UL,
					18388427127122584321UL,
					18388427127122584321UL,
					4136796696182367679UL,
					18388427127122584321UL,
					18388427127122584321UL,
					18388427127122584321UL,
					4136796696182367679UL,
					18388427127122584321UL,
					18388427127122584321UL,
					18388427127122584321UL,
					4136796696182367679UL,
					18388427127122584321UL,
					18388427127122584321UL,
					18388427127122584321UL,
					4136796696182367679UL,
					18388427127122584321UL,
					18388427127122584321UL,
					18388427127122584321UL,
					4136796696182367679UL,
					18388427127122584321UL,
					18388427127122584321UL,
					18388427127122584321UL,
					4136796696182367679UL,
					18388427127122584321UL,
					18388427127122584321UL,
					18388427127122584321UL,
					4136796696182367679UL,
					18388427127122584321UL,
					18388427127122584321UL,
					18388427127122584321UL,
					4136796696182367679UL,
					18388427127122584321UL,
					18388427127122584321UL,
					18388427127122584321UL,
					4136796696182367679UL,
					18388427127122584321UL,
					18388427127122584321UL,
					18388427127122584321UL,
					4136796696182367679UL,
					18388427127122584321UL,
					18388427127122584321UL,
					18388427127122584321UL,
					4136796696182367679UL,
					18388427127122584321UL,
					18388427127122584321UL,
					18388427127122584321UL,
					4136796696182367679UL,
					18388427127122584321UL,
					18388427127122584321UL,
					18388427127122584321UL,
					4136796696182367679UL,
					18388427127122584321UL,
					18388427127122584321UL
				},
				TournamentCount = 438,
				PlayerBankCount = 4100,
				FirstYear = 1973
			} : new TournamentData.DrawRound
			{
				YearCrcs = new ulong[]
				{
					2147447821117024075UL,
					3172422618832555811UL,
					2147447821117024075UL,
					2147447821117024075UL,
					2147447821117024075UL,
					3172422618832555811UL,
					2147447821117024075UL,
					2147447821117024075UL,
					2147447821117024075UL,
					3172422618832555811UL,
					2147447821117024075UL,
					2147447821117024075UL,
					2147447821117024075UL,
					3172422618832555811UL,
					2147447821117024075UL,
					2147447821117024075UL,
					2147447821117024075UL,
					3172422618832555811UL,
					2147447821117024075UL,
					2147447821117024075UL,
					2147447821117024075UL,
					3172422618832555811UL,
					2147447821117024075UL,
					2147447821117024075UL,
					2147447821117024075UL,
					3172422618832555811UL,
					2147447821117024075UL,
					2147447821117024075UL,
					2147447821117024075UL,
					3172422618832555811UL,
					2147447821117024075UL,
					2147447821117024075UL,
					2147447821117024075UL,
					3172422618832555811UL,
					2147447821117024075UL,
					2147447821117024075UL,
					2147447821117024075UL,
					3172422618832555811UL,
					2147447821117024075UL,
					2147447821117024075UL,
					2147447821117024075UL,
					3172422618832555811UL,
					2147447821117024075UL,
					2147447821117024075UL,
					2147447821117024075UL,
					3172422618832555811UL,
					2147447821117024075UL,
					2147447821117024075UL,
					2147447821117024075UL,
					3172422618832555811UL,
					2147447821117024075UL,
					2147447821117024075UL,
					2147447821117024075UL,
					3172422618832555811UL,
					2147447821117024075UL,
					2147447821117024075UL,
					2147447821117024075UL,
					3172422618832555811UL,
					2147447821117024075UL,
					2147447821117024075UL
				},
				TournamentCount = 432,
				PlayerBankCount = 3432,
				FirstYear = 1983
			};
		}
		else
		{
			// Unsupported versions log and return null, leaving the caller with no check object.
			Debug.LogErrorFormat("Error: requested a SavCheck for the unsupported {0} version ! (Wta = {1})", new object[]
			{
				version,
				wta
			});
			return null;
		}
		int index = Telemetry.Index(wta);
		// Slot 2 of dataStates gates LoadTournaments below and slot 1 gates LoadCategories. A
		// custom slot 2 replaces the tournament limit with GroupSizes.
		if (this.dataStates[index][2] == TournamentData.CountryState.Custom)
		{
			check.TournamentCount = this.GroupSizes[index];
		}
		// Custom categories or tournaments invalidate the built-in CRCs, so they are recomputed
		// from real tables. The code switches m_WTA and TourVersion to the requested tour, reloads
		// only the non-custom tables, rebuilds the draw tables and hashes them. It then restores
		// the previous tour and reloads again so the live tables match the current tour.
		// ComputeYearCrcs must run before the restore.
		if (this.dataStates[index][2] == TournamentData.CountryState.Custom || this.dataStates[index][1] == TournamentData.CountryState.Custom)
		{
			int previousVersion = this.TourVersion[index];
			bool previousWta = this.m_WTA;
			this.m_WTA = wta;
			this.TourVersion[index] = version;
			if (this.dataStates[index][1] != TournamentData.CountryState.Custom)
			{
				this.LoadCategories("Ini/TourCategory.ATP.Ini");
			}
			if (this.dataStates[index][2] != TournamentData.CountryState.Custom)
			{
				this.LoadTournaments(null, 0);
			}
			this.BuildDrawTables();
			check.ComputeYearCrcs(wta);
			this.m_WTA = previousWta;
			this.TourVersion[index] = previousVersion;
			if (this.dataStates[index][1] != TournamentData.CountryState.Custom)
			{
				this.LoadCategories("Ini/TourCategory.ATP.Ini");
			}
			if (this.dataStates[index][2] != TournamentData.CountryState.Custom)
			{
				this.LoadTournaments(null, 0);
			}
			this.BuildDrawTables();
		}
		// A custom slot 0 replaces the player bank count and first year with the loaded custom
		// values.
		if (this.dataStates[index][0] == TournamentData.CountryState.Custom)
		{
			check.PlayerBankCount = this.playerCounts[index];
			check.FirstYear = this.firstYears[index];
		}
		return check;
	}

	/// <summary>
	/// Opens a save file, checks it against the tournament data, and returns the open stream
	/// positioned after the stored CRC table, or null on any rejection. The save's header chunk is
	/// loaded into save, and the stored per-year CRCs go into tournamentCrcs. The database may be
	/// loaded temporarily and restored before returning; quick skips the backup.
	/// </summary>
	internal SaveStream LoadSaveFile(string path, TournamentData.DrawResults save, int tour = -1, bool quick = false)
	{
		int playerTotal = this.ActiveCount;
		SaveStream stream = SaveStream.drl(path, System.IO.FileAccess.Read, true);
		if (stream == null)
		{
			save.Reset();
			return null;
		}
		ushort chunkId;
		int chunkLength;
		int chunkVersion;
		// The first chunk must carry the expected id before its body is parsed.
		bool invalid = !stream.ReadChunkHeader(out chunkId, out chunkLength, out chunkVersion) || chunkId != 18688;
		if (!invalid)
		{
			try
			{
				save.Load(stream, chunkVersion);
				// After loading, the label must match saveLabel and a second chunk with its own
				// expected id must follow. That chunk holds one ulong CRC per year up to MaxYear.
				invalid = (this.CurrentSave.Label != TournamentData.saveLabel || !stream.ReadChunkHeader(out chunkId, out chunkLength, out chunkVersion) || chunkId != 18689);
				if (!invalid)
				{
					if ((int)save.MaxYear != TournamentData.MaxSaveYear)
					{
						Debug.LogWarningFormat("Warning: Savefile '{0}' has a different MaxYear ({1:D} instead of {2:D}) !!\n", new object[]
						{
							path,
							save.MaxYear,
							TournamentData.MaxSaveYear
						});
						stream.Close();
						return null;
					}
					if (this.tournamentCrcs == null)
					{
						this.tournamentCrcs = new ulong[TournamentData.MaxSaveYear];
					}
					for (int i = 0; i < (int)save.MaxYear; i++)
					{
						this.tournamentCrcs[i] = stream.ReadUInt64();
					}
				}
			}
			catch
			{
				// Any exception during parsing is treated the same as a bad header.
				invalid = true;
			}
		}
		if (invalid)
		{
			Debug.LogWarningFormat("Warning: file '{0}' is not a correct Savefile for WorldTour !!\n", new object[]
			{
				path
			});
			stream.Close();
			return null;
		}
		// tour -1 uses the tour flag stored in the save. Any other value selects the second bank
		// when it is nonzero.
		bool wtaSave = (tour != -1) ? (tour != 0) : save.Wta;
		bool wta = this.m_WTA;
		bool backedUp = false;
		int bankIndex = wtaSave ? 1 : 0;
		int previousVersion = this.TourVersion[this.CurrentBank2];
		TournamentData.DrawRound check = null;
		if (this.Locked(save))
		{
			stream.Close();
			return null;
		}
		// EndSlot is clamped to 1..2. Slot 2 uses the check stored at index 0 of SaveChecks; slot
		// 1 uses a version-1 check built by CreateSaveCheck.
		save.EndSlot = (short)Mathf.Clamp((int)save.EndSlot, 1, 2);
		if (save.EndSlot == 2 || this.tournamentBanks[bankIndex] == null)
		{
			// The database is loaded when the bank is empty, or when its version is not 2 and no
			// check with CRCs exists. The current bank is backed up first unless quick is set, so
			// it can be restored at the end.
			if (this.tournamentBanks[bankIndex] == null || (this.TourVersion[bankIndex] != 2 && (this.SaveChecks[bankIndex][0] == null || this.SaveChecks[bankIndex][0].YearCrcs == null)))
			{
				backedUp = (!quick && this.tournamentBanks[this.CurrentBank2] != null);
				if (backedUp)
				{
					this.BackupState();
				}
				this.LoadDatabase(wtaSave, !quick, "Ini/Players.ATP.Ini", "Ini/Tour.ATP.Ini", (int)save.EndSlot, backedUp);
			}
		}
		if (save.EndSlot != 2)
		{
			if (this.SaveChecks[bankIndex][(int)save.EndSlot] == null)
			{
				this.SaveChecks[bankIndex][(int)save.EndSlot] = this.CreateSaveCheck((int)save.EndSlot, wtaSave);
			}
		}
		check = this.SaveChecks[bankIndex][(save.EndSlot != 2) ? ((int)save.EndSlot) : 0];
		// Too many tournaments rejects the save only while the WT_Static/SavCheckNbTrnt setting is
		// true (default true). A player bank size mismatch below always rejects.
		if (save.RankingPoints > check.TournamentCount)
		{
			Debug.LogWarningFormat("Warning: Savefile '{0}' has too many tournaments ({1:D}, max = {2:D}) !!\n", new object[]
			{
				path,
				save.RankingPoints,
				check.TournamentCount
			});
			if (Telemetry.SaveStore.GetBool("WT_Static", "SavCheckNbTrnt", true))
			{
				SaveStream.Close(ref stream);
			}
		}
		if (save.EndBank != check.PlayerBankCount)
		{
			Debug.LogWarningFormat("Warning: Savefile '{0}' doesn't have same NbPlayerBnk ({1:D}, it should be = {2:D}) !!\n", new object[]
			{
				path,
				save.EndBank,
				check.PlayerBankCount
			});
			SaveStream.Close(ref stream);
		}
		// Streams closed through SaveStream.Close(ref ...) above are how rejection is signalled;
		// the CRC comparison runs only while stream is still non-null.
		if (stream != null)
		{
			// Years covered by the save, plus one more at week 0 or 52, capped to the stored CRC
			// table. Example: FirstYear 1990 and BaseYear 1995 give 6 years at week 20 and 7 at
			// week 52.
			int yearCount = (int)(save.BaseYear - save.FirstYear + 1);
			if (save.Week == 0 || save.Week == 52)
			{
				yearCount++;
			}
			yearCount = Mathf.Min(this.tournamentCrcs.Length, yearCount);
			for (int j = 0; j < yearCount; j++)
			{
				ulong crc;
				if (check.YearCrcs != null)
				{
					// Built-in tables are indexed from the check's own FirstYear, and years
					// outside the table are skipped. Without a table the CRC is computed from the
					// loaded database.
					int yearIndex = (int)(save.FirstYear + j - check.FirstYear);
					if (yearIndex < 0 || yearIndex >= check.YearCrcs.Length)
					{
						continue;
					}
					crc = check.YearCrcs[yearIndex];
				}
				else
				{
					crc = this.ComputeCrc((int)save.FirstYear + j, (int)save.FirstYear + j, false, bankIndex);
				}
				if (crc != this.tournamentCrcs[j])
				{
					// For saves whose Checksum is below the threshold, a zero stored CRC in the
					// last compared year ends the check without rejecting the file.
					if (save.Checksum < 20190610u && this.tournamentCrcs[j] == 0UL && j >= yearCount - 1)
					{
						break;
					}
					Debug.LogWarningFormat("Warning: Savefile '{0}' has different TournamentDbCRC for Year {1:D} (because of changes in the Tour.ini ?)({2} != {3})\n", new object[]
					{
						path,
						(int)save.FirstYear + j,
						crc,
						this.tournamentCrcs[j]
					});
					SaveStream.Close(ref stream);
					break;
				}
			}
		}
		if (backedUp)
		{
			this.RestoreState(wta, false, true, previousVersion);
		}
		// Loading must not change ActiveCount unless quick is set.
		Assert.IsTrue(playerTotal == this.ActiveCount || quick, "CheckSav destroyed m_NbPlayerTotal !");
		return stream;
	}

	/// <summary>
	/// Copies the name up to and including its first space unchanged, then maps each later
	/// character through charMap pairs (from, to). An exact match takes the replacement. A match
	/// after OR-ing 0x20 takes the replacement with bit 0x20 cleared. A name without a space yields
	/// an empty result and is returned unchanged.
	/// </summary>
	internal string RemapCharacters(string name)
	{
		bool afterSpace = false;
		string result = string.Empty;
		for (int i = 0; i < name.Length; i++)
		{
			char c = name[i];
			if (!afterSpace)
			{
				if (name[i] == ' ')
				{
					afterSpace = true;
					result = name.Substring(0, i + 1);
				}
			} else
            {
				for (int j = 0; j < this.charMap.Length; j += 2)
				{
					if (c == this.charMap[j])
					{
						c = this.charMap[j + 1];
						break;
					}
					if ((int)(c | ' ') == (int)this.charMap[j])
					{
						c = (char)(this.charMap[j + 1] & '\uffdf');
						break;
					}
				}
				result += c;
			}
		}
		if (result.Length == 0)
		{
			return name;
		}
		return result;
	}

	/// <summary>
	/// nameAliases holds (name, alias) pairs. The first case-insensitive ordinal match returns its
	/// alias; no match returns the input.
	/// </summary>
	internal string LookupAlias(string name)
	{
		for (int i = 0; i < this.nameAliases.Length; i += 2)
		{
			if (this.nameAliases[i].Equals(name, StringComparison.OrdinalIgnoreCase))
			{
				return this.nameAliases[i + 1];
			}
		}
		return name;
	}

	/// <summary>
	/// With a chance of coach.Morale times MomentumCap, moves the player's opponent in each
	/// competition's draw, singles (0) and doubles (1), so the player faces an unseeded non-human
	/// instead. It runs only in placed, non-team, non-exhibition brackets whose Round equals
	/// NbRound, and does nothing when Morale is 0.
	/// </summary>
	internal void ApplySeedSwaps(PlayerState player)
	{
		CoachData coach = this.Squads[(int)player.CoachNum];
		if (coach.Morale == 0f)
		{
			return;
		}
		for (int i = 0; i < 2; i++)
		{
			if (player.Compet[i].Placing != -1)
			{
				TournamentData.Bracket bracket = this.Brackets2[(int)player.Compet[i].Placing][i];
				TournamentData.Tournament tournament = this.SelectBank((int)bracket.BnkNum);
				TournamentData.CategoryInfo category = this.Categories[(int)tournament.Category];
				if (category.bvw != TournamentData.BankMode.TeamEvent && category.bvw != TournamentData.BankMode.Exhibition)
				{
					if ((int)bracket.NbRound == (int)bracket.Round)
					{
						if (NextFloat() < coach.Morale * TournamentData.MomentumCap)
						{
							int slot;
							// Slot s lies in match s>>1, side s&1. For doubles the partner array
							// is searched as well.
							for (slot = 0; slot < (int)bracket.NbMatch * 2; slot++)
							{
								if ((int)bracket.Match[slot >> 1].Player[slot & 1] == (int)player.TourNum || (i == 1 && bracket.Partner[slot] == player.TourNum))
								{
									break;
								}
							}
							Assert.IsTrue(slot < (int)bracket.NbMatch * 2, string.Empty);
							if (slot != (int)bracket.NbMatch * 2)
							{
								int opponent = slot ^ 1;
								// A swap is tried only if the opponent slot has a seed other than
								// -3, -4 or -5 and a player other than -2, or if the opponent is
								// human.
								if ((bracket.Seed[opponent] != -3 && bracket.Seed[opponent] != -4 && bracket.Seed[opponent] != -5 && (int)bracket.Match[opponent >> 1].Player[opponent & 1] != -2) || this.IsHuman((int)bracket.Match[opponent >> 1].Player[(int)opponent & 1]))
								{
									bool seeded = bracket.Seed[opponent] >= 0;
									int best = -1;
									// Scans for a replacement among non-human slots. It stops at
									// the first slot outside the player's own that carries seed
									// -3, -4 or -5 and uses that slot. Otherwise it keeps the
									// unseeded occupied slot with the largest Rank[slot][0]. When
									// the opponent is seeded, only slots whose neighbour is
									// unseeded qualify.
									for (slot = 0; slot < (int)bracket.NbMatch * 2; slot++)
									{
										if (!seeded || bracket.Seed[slot ^ 1] < 0)
										{
											if (!this.IsHuman((int)bracket.Match[slot >> 1].Player[slot & 1]))
											{
												if (slot != (opponent ^ 1) && (bracket.Seed[slot] == -3 || bracket.Seed[slot] == -4 || bracket.Seed[slot] == -5))
												{
													break;
												}
												if (bracket.Seed[slot] < 0 && (int)bracket.Match[slot >> 1].Player[slot & 1] >= 0)
												{
													if (best == -1 || (int)bracket.Rank[slot][0] > (int)bracket.Rank[best][0])
													{
														best = slot;
													}
												}
											}
										}
									}
									// No stop and no candidate means no swap in this competition.
									if (slot == (int)bracket.NbMatch * 2)
									{
										if (best == -1)
										{
											continue;
										}
										slot = best;
									}
									// A seeded opponent stays in place. Instead the player's own
									// slot is exchanged with the candidate's neighbour, so in both
									// cases the player ends up facing the candidate.
									if (seeded)
									{
										slot ^= 1;
										opponent ^= 1;
									}
									// The five per-slot fields are passed in pairs to
									// Telemetry.dkh, keeping a slot's seed, partner, both ranks
									// and player together.
									Telemetry.dkh<sbyte>(ref bracket.Seed[slot], ref bracket.Seed[opponent]);
									Telemetry.dkh<short>(ref bracket.Partner[slot], ref bracket.Partner[opponent]);
									Telemetry.dkh<short>(ref bracket.Rank[slot][0], ref bracket.Rank[opponent][0]);
									Telemetry.dkh<short>(ref bracket.Rank[slot][1], ref bracket.Rank[opponent][1]);
									Telemetry.dkh<short>(ref bracket.Match[slot >> 1].Player[slot & 1], ref bracket.Match[opponent >> 1].Player[(int)opponent & 1]);
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Only config modulo 1000 matters. Example: 1012 becomes 12 and maps to Band3, as does
	/// Special. Values outside every range, including negative remainders, assert and return None.
	/// </summary>
	internal PriceBand GetEventCategory(BalanceConfig config)
	{
		config = (BalanceConfig)((int)config % 1000);
		if ((int)config >= 0 && (int)config <= 5)
		{
			return PriceBand.Band1;
		}
		if ((int)config >= 6 && (int)config <= 8)
		{
			return PriceBand.Band2;
		}
		if ((int)config >= 9 && (int)config <= 13 || config == BalanceConfig.Special)
		{
			return PriceBand.Band3;
		}
		if ((int)config >= 14 && (int)config <= 17)
		{
			return PriceBand.Band4;
		}
		if ((int)config >= 19 && (int)config <= 26)
		{
			return PriceBand.Band5;
		}
		if ((int)config >= 27 && (int)config <= 35)
		{
			return PriceBand.Band6;
		}
		Assert.IsTrue(false, string.Empty);
		return PriceBand.None;
	}

	internal static bool IsPlayable(TournamentData.EventKind kind)
	{
		return kind != TournamentData.EventKind.None && kind != TournamentData.EventKind.Cancelled;
	}

	/// <summary>
	/// The surcharge reduces to (fee skill level - 1) * ReputationScale. Bargaining and Management
	/// factors add up into a discount that divides the result. Example: level 3, scale 0.1 and
	/// discount 0.2 give 1.2 / 0.8 = 1.5.
	/// </summary>
	internal float GetCoachFeeFactor(int playerIndex)
	{
		float surcharge = ((float)this.GetSkillLevel(this.sb(playerIndex), PriceBand.Coach, TournamentData.CoachSkill.Fees) - 1f) * 10f * this.ReputationScale / 10f;
		float discount = 0f;
		CoachData coach = this.Squads[(int)this.GetPlayer(playerIndex).CoachNum];
		if (coach.HasFlag(SkillKind.Bargaining))
		{
			discount = coach.GetSkillFactor(SkillKind.Bargaining, 0);
		}
		if (coach.HasFlag(SkillKind.Management))
		{
			discount += coach.GetSkillFactor(SkillKind.Management, 0);
		}
		return 1f * (1f + surcharge) / (1f - discount);
	}

	/// <summary>
	/// Maps rating onto 0..4 and stores the nearest step plus 37 in Fatigue and the remainder in
	/// Confidence. Remainders under 0.2 in size are snapped to 0. Example: rating 0.3 gives 2.6,
	/// step 3, Fatigue 40, Confidence -0.4.
	/// </summary>
	internal void SetTrainingRating(PlayerState player, float rating)
	{
		float level = (rating + 1f) * 0.5f * 4f;
		int step = Mathf.Clamp(Mathf.RoundToInt(level), 0, 4);
		level -= (float)step;
		step += 37;
		if (Mathf.Abs(level) < 0.2f)
		{
			level = 0f;
		}
		player.Fatigue = (sbyte)step;
		player.Confidence = level;
	}

	/// <summary>
	/// Rounds up to keep digits significant digits, then up to a multiple of step in that unit.
	/// Example: 123456 with 3 and 25 has 6 digits, unit 1000, 124, then 5 steps of 25, so 125000.
	/// Prices with no more digits than digits use unit 1: 80 becomes 100.
	/// </summary>
	internal static int RoundPrice(int price, int digits, int step)
	{
		int scale = (int)Mathf.Log10((float)price) + 1;
		scale = Mathf.Max(0, scale - digits);
		int unit = (int)Mathf.Pow(10f, (float)scale);
		price = (price + unit - 1) / unit;
		price = (price + step - 1) / step;
		price *= unit * step;
		return price;
	}

	/// <summary>
	/// Only humans are paid. Tournament money is taxed at the category's first or second rate and
	/// its gross goes to MatchScores column 0. Other income uses SponsorTaxes and column 3.
	/// Example: 1000 taxed 20% and with a 10% coach share leaves 720 credited to Income.
	/// </summary>
	internal void PayPlayerIncome(PlayerState player, int amount, int category = -1, bool secondRate = true)
	{
		if (!player.Human)
		{
			return;
		}
		CoachData.PlayerState state = this.GetTourDraw(player);
		CoachData coach = this.Squads[(int)player.CoachNum];
		int taxes;
		if (category != -1)
		{
			TournamentData.CategoryInfo info = this.Categories[category];
			taxes = (int)((float)amount * (float)info.Taxes[(int)(secondRate ? 1 : 0)] / 100f);
			state.MatchScores[0, 0] += amount;
		} else
        {
			taxes = (int)((float)amount * (float)state.SponsorTaxes / 100f);
			state.MatchScores[0, 3] += amount;
		}
		state.MatchScores[0, 1] -= taxes;
		amount -= taxes;
		// The coach's share is a percentage of the after-tax amount. It is booked negative in
		// column 5 and added to the coach's StartCash.
		int coachShare = Mathf.RoundToInt((float)((float)amount * (float)state.PercentForCoach / 100f));
		state.MatchScores[0, 5] -= coachShare;
		coach.StartCash += coachShare;
		amount -= coachShare;
		this.DeductCash(state, CashAccount.Income, -amount);
	}

	/// <summary>
	/// A negative amount credits the player, as PayPlayerIncome does. Every account except Income
	/// is also accumulated in column 12.
	/// </summary>
	internal void DeductCash(CoachData.PlayerState state, CashAccount account, int amount)
	{
		state.Cash -= amount;
		state.MatchScores[0, (int)account] -= amount;
		if (account != CashAccount.Income)
		{
			state.MatchScores[0, 12] -= amount;
		}
	}

	/// <summary>
	/// Charges the active squad's lodging in three passes. The first pass charges each present
	/// player basePayment times HotelStar and collects star totals for reserved players. The second
	/// splits each assigned room among its PayFor players of that team. The third shares the
	/// reserved cost by stars. Players in the coach centre or on a bye keep Salary 0.
	/// </summary>
	internal void SettleCoachCosts()
	{
		CoachData coach = this.Squads[(int)this.ActiveSquadIndex];
		int totalStars = 0;
		int maxStars = 0;
		int roomRate = (int)this.basePayment;
		int j = 0;
		for (j = 0; j < (int)coach.NbPlayers; j++)
		{
			CoachData.PlayerState state = coach.Players[j];
			PlayerState player = this.GetPlayer((int)state.TourNum);
			state.Salary = 0;
			if (!player.InCoachCenter && !state.HasBye)
			{
				int rate = (int)this.basePayment;
				if (state.Sponsor != -1 && state.SponsorNbWeek != 0 && this.Sponsors[(int)state.Sponsor].Advantage == TournamentData.Sponsor.SponsorAdvantage.HalfHotel)
				{
					roomRate = (rate = ((int)this.basePayment + 1 >> 1));
				}
				state.Salary = (short)rate;
				this.DeductCash(state, CashAccount.Hotel, rate * (int)state.HotelStar);
				if (state.HasReserved)
				{
					if (maxStars < (int)state.HotelStar)
					{
						maxStars = (int)state.HotelStar;
					}
					totalStars += (int)state.HotelStar;
					// Records the reserving player's team in the extra assignment slot at
					// CoachRoomCount and in SelectedIndex. ApplyRoommateEffect then counts both
					// for later players in this loop.
					coach.Assignments[TournamentData.CoachRoomCount].Team = coach.SelectedIndex = state.Team;
				}
				this.ApplyRoommateEffect(player);
			}
		}
		for (j = 0; j < TournamentData.CoachRoomCount; j++)
		{
			CoachData.PlayerAssignment assignment = coach.Assignments[j];
			if ((int)assignment.Num != -1)
			{
				if (assignment.Team != -1)
				{
					PlayerRecord offer = this.Offers[(int)assignment.Num];
					int sharers = 0;
					for (int k = 0; k < (int)coach.NbPlayers; k++)
					{
						CoachData.PlayerState mate = coach.Players[k];
						// Bit k of PayFor marks squad player k as a payer for this room.
						if ((assignment.PayFor & 1 << k) != 0)
						{
							if ((int)assignment.Team == (int)mate.Team && !mate.HasBye)
							{
								sharers++;
							}
						}
					}
					if (sharers != 0)
					{
						for (int k = 0; k < (int)coach.NbPlayers; k++)
						{
							CoachData.PlayerState mate = coach.Players[k];
							if ((assignment.PayFor & 1 << k) != 0 && (int)assignment.Team == (int)mate.Team && !mate.HasBye)
							{
								// Each sharer pays Salary times the offer's Hotel value divided by
								// sharers, rounded up. Example: 100 * 3 split between 2 is 150.
								// Salary 0 yields 0.
								this.DeductCash(mate, CashAccount.SharedRoom, (mate.Salary * (int)offer.Hotel + sharers - 1) / sharers);
							}
						}
					}
				}
			}
		}
		for (j = 0; j < (int)coach.NbPlayers; j++)
		{
			CoachData.PlayerState state = coach.Players[j];
			PlayerState player = this.GetPlayer((int)state.TourNum);
			if (player.InCoachCenter || state.HasBye)
			{
				state.HasBye = false;
			}
			else if (state.HasReserved)
			{
				// Same players as the reserved ones counted in the first pass, so totalStars
				// covers them. Example: roomRate 100, maxStars 4, stars 2 and 4 give shares 133
				// and 266.
				this.DeductCash(state, CashAccount.Hotel, roomRate * maxStars * (int)state.HotelStar / totalStars);
			}
		}
	}

	/// <summary>
	/// Returns true once the player is in the coach centre. A human first posts a request event and
	/// stays out unless the WT_Intern/Yes setting is true. The training surface comes from the
	/// draw's Seed, falling back to the coach's first flag if the coach lacks that skill.
	/// Non-humans enter directly.
	/// </summary>
	internal bool EnterCoachCenter(PlayerState player)
	{
		if (player.InCoachCenter)
		{
			return true;
		}
		if (this.IsHuman((int)player.TourNum))
		{
			this.PostEvent(TournamentData.EventKind2.CoachCenterRequest, -1, -1, (int)player.TourNum, 0f, 0f, false);
			if (!Telemetry.SaveStore.GetBool("WT_Intern", "Yes", false))
			{
				return false;
			}
			CoachData coach = this.Squads[(int)player.CoachNum];
			player.TrainingSurface = (short)this.GetTourDraw(player).Seed;
			if (!coach.HasFlag(CoachData.DecodeSkill(player.TrainingSurface)))
			{
				player.TrainingSurface = (short)coach.GetFirstFlag();
			}
			this.PostEvent(TournamentData.EventKind2.CoachCenterEntered, -1, -1, (int)player.TourNum, this.GetCoachCenterCost(player, true, -1), 0f, false);
		}
		player.InCoachCenter = true;
		this.SetTrainingRating(player, this.GetSurfaceRating(player.TrainingSurface, null, 2f));
		return true;
	}

	/// <summary>
	/// Ids below CountryOffset have no entry and return null.
	/// </summary>
	internal string GetCountryName(int country)
	{
		if (country < this.CountryOffset)
		{
			return null;
		}
		return this.countries[country - this.CountryOffset].Comment;
	}

	/// <summary>
	/// The higher of the two reputations counts fully and the other half. Example: 40 and 30 give
	/// 55. Equal values give the same result on either branch.
	/// </summary>
	internal float GetCombinedReputation(PlayerState player)
	{
		if (player.Compet[0].Reputation > player.Compet[1].Reputation)
		{
			return (float)player.Compet[0].Reputation + (float)player.Compet[1].Reputation * 0.5f;
		}
		return (float)player.Compet[0].Reputation * 0.5f + (float)player.Compet[1].Reputation;
	}

	/// <summary>
	/// Recomputes the objective wage and count, and resets NbObjectiveDone. No objective leaves the
	/// other fields untouched.
	/// </summary>
	internal void UpdateObjectiveWage(CoachData.PlayerState state)
	{
		state.NbObjectiveDone = 0;
		if (state.Objective != -1)
		{
			TournamentData.Objective objective = this.Objectives[(int)state.Objective];
			float wage = (float)state.SponsorRate * this.ReputationParams[5] * this.Sponsors[(int)state.Sponsor].ObjectivePercent * objective.MoneyScale;
			// The bonus grows as SponsorRate falls toward ReputationMin. It is clamped to 0..1,
			// then scaled to a 1.0..1.1 multiplier. Example: Min 10, Max 50, rate 20 give 31/41,
			// so about 1.076.
			float bonus = ((float)objective.ReputationMax - (float)state.SponsorRate + 1f) / ((float)objective.ReputationMax - (float)objective.ReputationMin + 1f);
			bonus = 1f + Mathf.Clamp(bonus, 0f, 1f) / 10f;
			wage *= bonus;
			if (this.sb((int)state.TourNum).Junior)
			{
				wage *= this.ReputationParams[6];
			}
			// Fewer than 52 weeks prorates the wage and rounds the objective count up. Example:
			// Num 4 over 26 weeks gives (104 + 51) / 52 = 2.
			int weeks = (state.SponsorNbWeek != 0) ? ((int)state.SponsorNbWeek) : ((int)state.SponsorTotalWeek);
			if (weeks >= 52)
			{
				state.ObjectiveWage = TournamentData.RoundPrice((int)wage, 3, 25);
				state.NbObjective = objective.Num;
			} else
            {
				state.ObjectiveWage = TournamentData.RoundPrice((int)(wage * (float)weeks / 52f), 3, 25);
				state.NbObjective = (byte)(((int)objective.Num * weeks + 52 - 1) / 52);
			}
		}
	}

	/// <summary>
	/// Restarts the sponsor's remaining weeks and divides SponsorWage by the total weeks, rounding
	/// up in unsigned arithmetic. Example: 1000 over 12 weeks is 84.
	/// </summary>
	internal void ResetSponsorWeeks(int playerIndex)
	{
		PlayerState player = this.GetPlayer(playerIndex);
		CoachData.PlayerState state = this.GetTourDraw(player);
		Assert.IsTrue(state.Sponsor != -1, string.Empty);
		if (state.Sponsor == -1)
		{
			return;
		}
		state.SponsorNbWeek = state.SponsorTotalWeek;
		state.SponsorWage = (int)((state.SponsorWage + (uint)(int)state.SponsorTotalWeek - 1U) / (uint)state.SponsorTotalWeek);
	}

	internal void UpdateFormAndMood(int playerIndex)
	{
		PlayerState player = this.GetPlayer(playerIndex);
		CoachData.PlayerState state = this.GetTourDraw(player);
		// A zero in MatchScores[1,11] decays Weight1 by 5% after a morale loss scaled by its
		// excess over 5 (full at 20). Otherwise Weight1 is halved.
		if (state.MatchScores[1, 11] == 0)
		{
			if (state.Weight1 > 5f)
			{
				float excess = Mathf.Min(1f, (state.Weight1 - 5f) / 15f);
				this.LowerMorale(playerIndex, excess * 5f, 20f, BalanceConfig.Lifestyle);
			}
			state.Weight1 *= 0.95f;
		} else
        {
			state.Weight1 *= 0.5f;
		}
		// RankSum holds the Remaining value stamped by UpdateTravelState. More than 5 weeks since
		// then costs morale, reaching the full 15 at 30 weeks.
		int weeksAway = this.Calendar.Remaining - (int)state.RankSum;
		if (weeksAway > 5)
		{
			float factor = Mathf.Min(1f, (float)(weeksAway - 5) / 25f);
			this.LowerMorale(playerIndex, factor * 15f, 10f, BalanceConfig.Lifestyle);
		}
		// Weight3 of 18 or more stamps SlotC with the current Remaining. This takes the raise
		// branch below instead of growing Weight2.
		if (state.Weight3 >= 18f)
		{
			state.SlotC = (short)this.Calendar.Remaining;
		}
		if (state.SlotC != this.Calendar.Remaining)
		{
			state.Weight2 += 1f;
			if (state.Weight2 > 5f)
			{
				float boredom = Mathf.Min(1f, (state.Weight2 - 5f) / 25f);
				this.LowerMorale(playerIndex, boredom * 15f, 10f, BalanceConfig.Lifestyle);
			}
		} else
        {
			// Training is capped at 2, so Weight2 is cut by at most half. Example: Weight3 36
			// gives a raise of 30 and halves Weight2. Weight3 is cleared afterwards in both
			// branches.
			float routine = Mathf.Min(1f, state.Weight2 / 10f);
			float training = Mathf.Min(2f, state.Weight3 / 18f);
			this.RaiseMorale(playerIndex, 15f * training, 25f * (1f - routine) + 80f * routine, BalanceConfig.Lifestyle);
			state.Weight2 *= 1f - 0.25f * training;
		}
		state.Weight3 = 0f;
	}

	/// <summary>
	/// Raises morale by up to 30 (full at 30 weeks since the last stamp), with the second value
	/// blended from 40 to 80 by travel comfort. It then stamps RankSum, which UpdateFormAndMood
	/// also reads.
	/// </summary>
	internal void UpdateTravelState(PlayerState player)
	{
		CoachData.PlayerState state = this.GetTourDraw(player);
		int weeks = this.Calendar.Remaining - (int)state.RankSum;
		if (weeks != 0)
		{
			float comfort = this.GetTravelComfort(player, -1, 1f);
			float factor = Mathf.Min(1f, (float)weeks / 30f);
			this.RaiseMorale((int)player.TourNum, factor * 30f, 40f * (1f - comfort) + 80f * comfort, BalanceConfig.Lifestyle);
		}
		state.RankSum = (short)this.Calendar.Remaining;
	}

	/// <summary>
	/// Plane class 1 lowers morale by the full amount; class 4 raises it by half. Other classes
	/// have no effect.
	/// </summary>
	internal void ApplyPlaneClassEffect(PlayerState player, float amount)
	{
		CoachData.PlayerState state = this.GetTourDraw(player);
		if (state.PlaneClass == 1)
		{
			this.LowerMorale((int)player.TourNum, amount * 1f, 40f, BalanceConfig.Lifestyle);
			return;
		}
		if (state.PlaneClass == 4)
		{
			this.RaiseMorale((int)player.TourNum, amount * 0.5f, 60f, BalanceConfig.Lifestyle);
		}
	}

	/// <summary>
	/// Applies a hotel-star effect, then counts company sharing the player's Team. Company means
	/// other squad players, SelectedIndex and assigned rooms. Fewer than 3 lowers morale by (3 -
	/// count)/3. More than 3 raises it, reaching the full 1 at 5. Exactly 3 changes nothing.
	/// </summary>
	internal void ApplyRoommateEffect(PlayerState player)
	{
		CoachData.PlayerState state = this.GetTourDraw(player);
		if (state.HotelStar == 1)
		{
			this.LowerMorale((int)player.TourNum, 2f, 30f, BalanceConfig.Lifestyle);
		} else
		{
			if (state.HotelStar == 4)
			{
				this.RaiseMorale((int)player.TourNum, 1f, 70f, BalanceConfig.Lifestyle);
			}
		}
		CoachData coach = this.Squads[(int)player.CoachNum];
		int mates = 0;
		for (int i = 0; i < (int)coach.NbPlayers; i++)
		{
			CoachData.PlayerState mate = coach.Players[i];
			if (mate.TourNum != player.TourNum)
			{
				if (mate.Team == state.Team)
				{
					mates++;
				}
			}
		}
		if (coach.SelectedIndex == state.Team)
		{
			mates++;
		}
		for (int i = 0; i < TournamentData.CoachRoomCount; i++)
		{
			CoachData.PlayerAssignment assignment = coach.Assignments[i];
			if ((int)assignment.Num != -1)
			{
				if ((int)assignment.Team == (int)state.Team)
				{
					mates++;
				}
			}
		}
		if (mates < 3)
		{
			float shortage = (float)(3 - mates) / 3f;
			this.LowerMorale((int)player.TourNum, shortage * 1f, 20f, BalanceConfig.Lifestyle);
			return;
		}
		if (mates > 3)
		{
			float surplus = Mathf.Min(1f, (float)(mates - 3) / 2f);
			this.RaiseMorale((int)player.TourNum, surplus * 1f, 80f, BalanceConfig.Lifestyle);
		}
	}

	/// <summary>
	/// Kind 0 is Male and any other value Female.
	/// </summary>
	internal TournamentData.Gender GetGenderOf(TourKind kind)
	{
		if ((sbyte)kind == 0)
		{
			return TournamentData.Gender.Male;
		}
		return TournamentData.Gender.Female;
	}

	/// <summary>
	/// Clears only layer 0 of RankHistory for this stat. Layers 1 and 2, which RecordStatIncrement
	/// maintains, are kept.
	/// </summary>
	internal void ResetStat(PlayerState player, StatKind stat, TourKind kind, int slot)
	{
		CoachData.PlayerState state = this.GetTourDraw(player);
		state.RankHistory[(sbyte)kind, slot, 0, (int)stat] = 0;
	}

	/// <summary>
	/// Layer 2 counts every increment and is never cleared here. Layer 0 is the count that
	/// ResetStat clears, and layer 1 keeps the highest value layer 0 has reached. Example: layer 0
	/// 4 and layer 1 6 become 5 and 6.
	/// </summary>
	internal void RecordStatIncrement(PlayerState player, StatKind stat, TourKind kind, int slot)
	{
		CoachData.PlayerState state = this.GetTourDraw(player);
		ref short total = ref state.RankHistory[(sbyte)kind, slot, 2, (int)stat];
		total += 1;
		ref short current = ref state.RankHistory[(sbyte)kind, slot, 0, (int)stat];
		current += 1;
		state.RankHistory[(sbyte)kind, slot, 1, (int)stat] = (short)Mathf.Max(state.RankHistory[(sbyte)kind, slot, 0, (int)stat], state.RankHistory[(sbyte)kind, slot, 1, (int)stat]);
	}

	/// <summary>
	/// Overwrites the single row for this entry kind, so only the latest occurrence is kept.
	/// Columns hold year, week, detail1, detail2, value, detail3 and detail4, each truncated to
	/// short.
	/// </summary>
	internal void RecordHistoryEntry(PlayerState player, TourKind kind, int slot, HistoryKind entry, int value, int detail1 = -1, int detail2 = -1, int detail3 = -1, int detail4 = -1)
	{
		CoachData.PlayerState state = this.GetTourDraw(player);
		state.RankTables[(sbyte)kind, slot, (int)entry, 0] = (short)(this.Calendar.YearIndex + this.Calendar.StartYear);
		state.RankTables[(sbyte)kind, slot, (int)entry, 1] = (short)this.Calendar.Week;
		state.RankTables[(sbyte)kind, slot, (int)entry, 2] = (short)detail1;
		state.RankTables[(sbyte)kind, slot, (int)entry, 3] = (short)detail2;
		state.RankTables[(sbyte)kind, slot, (int)entry, 4] = (short)value;
		state.RankTables[(sbyte)kind, slot, (int)entry, 5] = (short)detail3;
		state.RankTables[(sbyte)kind, slot, (int)entry, 6] = (short)detail4;
	}
}
