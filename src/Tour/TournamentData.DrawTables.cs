/*
 * Computes the byte layout of each tournament's draw sections, then turns those layouts into
 * per-year storage offsets, sizes and checksums; the rest of the file holds lookup, parsing,
 * sorting, date and balancing helpers. BuildDrawTables fills each DrawSection's player, match and
 * round counts and its field offsets, ending in TotalSize. AccumulateCrc reads the TotalSize,
 * MatchSize, NbMatch and NbPlayer fields that BuildDrawTables writes, so the layouts must be built
 * first. Both methods walk a two-by-two grid of sections per tournament and apply matching skip
 * rules. BackupState and RestoreState form a pair around a temporary change of the active state.
 */
using System;
using UnityEngine;

internal partial class TournamentData
{
    /// <summary>
    /// For every tournament returned by SelectBank, fills the four DrawSections Results[j][k],
    /// where k is 0 for the main draw and 1 for qualifying. Sections that are skipped keep whatever
    /// values they already had.
    /// </summary>
    internal void BuildDrawTables()
    {
        // Loop on Tournaments
        for (int i = 0; i < TournamentCount; ++i)
        {
            Tournament tourn = SelectBank(i);
            CategoryInfo categ = Categories[(int)tourn.Category];
            for (int j = 0; j < 2; ++j)
            {
                for (int k = 0; k < 2; ++k) // main or qual Draw
                {
                    DrawSection pBD = tourn.Results[j][k];
                    // In bpd (Davis) mode, qualifying is dropped when Brackets[0].NbRound minus
                    // the tournament's DavisRound is larger than the category's qualifying round
                    // count.
                    if (categ.bvw == BankMode.bpd)
                    {
                        if (k != 0)
                        {
                            if (Brackets[0].NbRound - tourn.DavisRound > (int)Categories[(int)tourn.Category].Qualif[0].NbRound)
                            {
                                continue;
                            }
                        }
                    }
                    else if (k != 0 && categ.Qualif[j].Draw == 0 || k == 0 && (int)tourn.NbRound[j] == 0)
                    {
                        continue;
                    }
                    // These are sets needed to win. Qualifying outside Davis mode always uses 2;
                    // the loop further down turns each value into the maximum number of sets
                    // played.
                    pBD.NbSet[0] = (byte)((k == 0 || categ.bvw == BankMode.bpd) ? ((int)categ.NbSetRound) : 2);
                    pBD.NbSet[1] = (byte)((k == 0 || categ.bvw == BankMode.bpd) ? ((int)categ.NbSetFinal) : 2);
                    if (categ.bvw == BankMode.bpd) // Davis
                    {
                        Bracket2 draw = Brackets[k];
                        pBD.NbRound = 1;
                        // Worked example with Phase 8 and j 0: num4 is 4*4 = 16. For the main draw
                        // with DavisRound 1, NbPlayer is 32>>1 = 16, NbMatch is 8, NbSubDraw is 2
                        // and NbFinals is 16>>1 = 8.
                        int num4 = (int)(draw.Phase >> 1) * ((j == 0) ? 4 : 1);
                        if (k != 0 && tourn.DavisRound < Categories[(int)tourn.Category].Qualif[0].NbRound)
                        {
                            num4 >>= 1;
                        }
                        // Shift binds looser than * and -, so this is (num4*2) >> (DavisRound -
                        // k).
                        pBD.NbPlayer = (byte)(num4 * 2 >> tourn.DavisRound - k);
                        pBD.NbMatch = (byte)((int)pBD.NbPlayer >> 1);
                        pBD.NbSubDraw = (byte)((int)pBD.NbMatch / ((j == 0) ? 4 : 1));
                        pBD.NbFinals = (byte)((int)pBD.NbPlayer >> (int)pBD.NbRound);
                        int num5;
                        int num6;
                        // With NbRound fixed at 1, only two starts are written: 0 and NbMatch.
                        for (num5 = (num6 = 0); num5 <= (int)pBD.NbRound; ++num5)
                        {
                            pBD.RoundStarts[num5] = (byte)num6;
                            num6 += (int)pBD.NbMatch >> num5;
                        }
                    }
                    else
                    {
                        int num7 = 0;
                        pBD.NbSubDraw = 1;
                        if (k != 0) // qual
                        {
                            pBD.NbRound = categ.Qualif[j].NbRound;
                            // num7 is the first-round match count, and each later round halves it.
                            // With 32 players over 3 rounds, NbMatch is 16+8+4 = 28 and NbFinals
                            // is 32>>3 = 4.
                            pBD.NbPlayer = (byte)this.ComputeDrawSize((int)categ.Qualif[j].Draw, (int)categ.Qualif[j].NbRound, j, tourn);
                            num7 = (int)pBD.NbPlayer >> 1;
                            pBD.NbMatch = 0;
                            for (int l = 0; l < (int)pBD.NbRound; ++l)
                            {
                                pBD.NbMatch += (byte)(num7 >> l);
                            }
                            pBD.NbFinals = (byte)((int)pBD.NbPlayer >> (int)pBD.NbRound);
                        }
                        else
                        {
                            pBD.NbFinals = 1;
                            pBD.NbRound = tourn.NbRound[j];
                            if (categ.bvw == BankMode.bqh) // RR
                            {
                                pBD.NbPlayer = (byte)tourn.Draw[j];
                                // For 8 players this gives 4*3+3 = 15 matches.
                                pBD.NbMatch = (byte)((int)(pBD.NbPlayer >> 1) * ((int)(pBD.NbPlayer >> 1) - 1) + 3);
                                int num8;
                                int num9;
                                // The first Draw/2 - 1 starts are spaced Draw/2 apart, and the
                                // knockout starts follow after them. With Draw 8 and NbRound 2,
                                // the starts are 0, 4, 8, then 12 and 13, and NbRound ends up as
                                // 4.
                                for (num8 = (num9 = 0); num8 < (tourn.Draw[j] >> 1) - 1; ++num8)
                                {
                                    pBD.RoundStarts[num8] = (byte)num9;
                                    num9 += tourn.Draw[j] >> 1;
                                }
                                int num10 = num8;
                                for (num8 = 0; num8 < (int)pBD.NbRound; ++num8)
                                {
                                    pBD.RoundStarts[num8 + num10] = (byte)num9;
                                    num9 += 1 << (int)pBD.NbRound - num8 - 2;
                                }
                                pBD.NbRound += (sbyte)((tourn.Draw[j] >> 1) - 2);
                            }
                            else
                            {
                                // Plain knockout: with NbRound 5 there are 32 players, 31 matches
                                // and 16 first-round matches.
                                pBD.NbPlayer = (byte)(1 << (int)pBD.NbRound);
                                pBD.NbMatch = (byte)((1 << (int)pBD.NbRound) - 1);
                                num7 = (byte)(1 << (int)pBD.NbRound - 1);
                            }
                        }
                        if (categ.bvw != BankMode.bqh) // not RR
                        {
                            int num11;
                            int num12;
                            // Writes NbRound+1 cumulative starts, and the last one is the total.
                            // With NbRound 5 the starts are 0, 16, 24, 28, 30, 31.
                            for (num11 = (num12 = 0); num11 <= (int)pBD.NbRound; ++num11)
                            {
                                pBD.RoundStarts[num11] = (byte)num12;
                                num12 += num7 >> num11;

                                // Little Finals Case
                                if (categ.bvw == BankMode.LittleFinal && k == 0 && num11 == (int)(pBD.NbRound - 1))
                                {
                                    num12++;
                                }
                            }
                            if (categ.bvw == BankMode.LittleFinal && k == 0)   // finale little
                            {
                                pBD.NbFinals += 1;
                                pBD.NbMatch += 1;
                            }
                        }
                    }
                    // Converts sets-to-win n into maximum sets 2n-1, so 2 becomes 3 and 3 becomes
                    // 5.
                    for (int m = 0; m < 2; ++m)
                    {
                        pBD.NbSet[m] = (byte)((int)(pBD.NbSet[m] * 2) - 1);
                    }
                    // num13 is a running byte offset. Each field takes its position and then
                    // advances num13 by its size; what is reached at the end becomes HeaderSize.
                    int num13 = 0;
                    // Reset is needed because MatchSize is built with += below; without it,
                    // running the build again would keep growing the sizes.
                    pBD.MatchSize = (pBD.FinalMatchSize = 0);
                    if (k == 0 && categ.bvw != BankMode.bpd)
                    {
                        // Only non-Davis main draws have a 2-byte offset field; the others mark it
                        // with -1.
                        pBD.OffsetField = (short)num13;
                        num13 += 2;
                    }
                    else
                    {
                        pBD.OffsetField = -1;
                    }
                    pBD.PlayerField = (short)num13;
                    num13 += 2 * (int)pBD.NbPlayer;
                    pBD.SeedField = (short)num13;
                    num13 += 2 * (int)pBD.NbPlayer;
                    // Only the j == 1 sections reserve partner slots, 2 bytes per player.
                    if (j == 1)
                    {
                        pBD.PartnerField = (short)num13;
                        num13 += 2 * (int)pBD.NbPlayer;
                    }
                    if (categ.bvw == BankMode.bpd)
                    {
                        pBD.GroundField = (short)num13;
                        // The Davis ground block is 128 bytes when the current bank's TourVersion
                        // is 1, and 384 bytes otherwise.
                        if (TourVersion[CurrentBank2] == 1)
                        {
                            num13 += 128;
                        }
                        else
                        {
                            num13 += 384;
                        }
                    }
                    if (categ.bvw == BankMode.bqh)
                    {
                        pBD.RoundField = (short)num13;
                        num13 += 2 * ((int)pBD.NbMatch * 2 - (int)pBD.NbPlayer);
                        pBD.SummaryPos = (short)num13;
                        num13 += TournamentData.DrawSchedule.GetSerializedSize() * (int)pBD.NbPlayer;
                    }
                    // Example for a plain main draw with 32 players and j 0: PlayerField 2,
                    // SeedField 66, WinnerField 130, and HeaderSize 130+2+4 = 136.
                    pBD.WinnerField = (short)num13;
                    num13 += 2 * (int)pBD.NbFinals;
                    num13 += 4;
                    pBD.HeaderSize = (short)num13;
                    pBD.MatchSize += (short)(TournamentData.MatchResult.GetSerializedSize());
                    // FinalMatchSize copies the base MatchResult size before the per-set bytes are
                    // added. Main draws then add CoachRoomCount, while qualifying uses the full
                    // MatchSize.
                    pBD.FinalMatchSize = pBD.MatchSize;
                    pBD.MatchSize += (short)(3 * (int)pBD.NbSet[0]);
                    if (k != 0)
                    {
                        pBD.FinalMatchSize = pBD.MatchSize;
                    }
                    else
                    {
                        pBD.FinalMatchSize += CoachRoomCount;
                    }
                    pBD.MatchPos = (short)num13;
                    // Regular matches use MatchSize and the NbFinals last matches use
                    // FinalMatchSize, so TotalSize is the header plus both parts.
                    num13 += (int)pBD.MatchSize * ((int)pBD.NbMatch - (int)pBD.NbFinals) + (int)pBD.FinalMatchSize * (int)pBD.NbFinals;
                    pBD.TotalSize = (uint)num13;
                }
            }
        }
    }

    /// <summary>
    /// y is a year and year is the base year; the checksum for slot y - year is computed into
    /// CrcAccumulator and returned from there.
    /// </summary>
    internal ulong ComputeCrc(int y, int year, bool check = true, int wta = -1)
    {
        AccumulateCrc(y, year, 1, CrcAccumulator, check, wta);
        return CrcAccumulator[y - year];
    }

    /// <summary>
    /// Computes checksums for nb consecutive years starting at y, writing into crcs[y - year + i].
    /// When check is set, it also records each section's byte offset for that year and prepares the
    /// matching CrcCache buffer.
    /// </summary>
    internal void AccumulateCrc(int y, int year, int nb, ulong[] crcs, bool check = true, int wta = -1)
    {
        if (wta == -1)
        {
            wta = (this.m_WTA ? 1 : 0);
        }
        else
        {
            // An explicit group index is accepted only with check off, so offsets and caches are
            // written only for the group chosen by m_WTA.
            Assert.IsTrue(!check, string.Empty);
        }
        // Clamps the count so slots stay below MaxSaveYear; with MaxSaveYear 10, a start slot of 8
        // and nb 5, only 2 years are done.
        nb = Mathf.Min(nb, MaxSaveYear - (y - year));
        for (int i = 0; i < nb; ++i)
        {
            int n = y + i - year;
            int size = 0;
            crcs[n] = 0UL;
            for (int j = 0; j < GroupSizes[wta]; ++j)
            {
                // Loop on Tournaments
                Tournament tourn = tournamentBanks[wta][j];
                // Tournaments not held that year take no space and add nothing to the checksum;
                // with check on, all four of their offsets are set to -1.
                if (!tourn.IsYearAllowed(y + i))
                {
                    if (check)
                    {
                        for (int k = 0; k < 2; ++k)
                        {
                            for (int l = 0; l < 2; ++l) // mainDraw or Qual
                            {
                                tourn.Results[k][l].YearOffsets[n] = -1;
                            }
                        }
                    }
                    continue;
                }
                CategoryInfo categ = CategoriesByGroup[wta][(int)tourn.Category];
                for (int m = 0; m < 2; ++m)
                {
                    for (int num = 0; num < 2; ++num) // main or qual Draw
                    {
                        DrawSection pBD = tourn.Results[m][num];
                        if (categ.bvw == BankMode.bpd) // Davis
                        {
                            // Same skip rules as BuildDrawTables, except that the Davis round
                            // limit comes from DavisRounds for the group.
                            if (num != 0 && DavisRounds[wta, 0] - tourn.DavisRound > (int)categ.Qualif[0].NbRound)
                            {
                                continue;
                            }
                        }
                        else if (num != 0 && categ.Qualif[m].Draw == 0 || num == 0 && (int)tourn.NbRound[m] == 0)
                        {
                            continue;
                        }
                        if (check)
                        {
                            // Offsets accumulate in tournament, then j, then k order, so each
                            // year's sections lie back to back and size ends up as the total.
                            pBD.YearOffsets[n] = size;
                        }
                        size += (int)pBD.TotalSize;
                        CrcWords[0] = pBD.TotalSize;
                        CrcWords[1] = (uint)pBD.MatchSize;
                        CrcWords[2] = pBD.NbMatch;
                        CrcWords[3] = pBD.NbPlayer;
                        for (int z = 0; z < CrcWords.Length; ++z)
                        {
                            // Rotates the 64-bit value left by one bit and adds the word, so the
                            // checksum depends on the order of both sections and words.
                            uint lastHighBit = (uint)((crcs[n] >> 63 & 1UL));
                            crcs[n] <<= 1;
                            crcs[n] += lastHighBit + CrcWords[z];
                        }
                    }
                }
            }
            if (check)
            {
                uint num2 = (uint)(crcs[n] >> 32);
                uint num3 = (uint)crcs[n];
                // Size is shown in whole KB with integer division, and the checksum as two 8-digit
                // hex halves.
                Debug.LogFormat("\tTournamentDb Size for Year {0:D} = {1:D} KB; CRC = 0x{2:X8}{3:X8}\n", new object[]
                {
                    year + n,
                    size / 1024,
                    num2,
                    num3
                });
                // A cached buffer is reused only when its length already equals the computed size
                // for that year.
                if (this.CrcCache[n] == null || size != this.CrcCache[n].Buffer.Length)
                {
                    this.CrcCache[n] = new ArchiveStream(size);
                }
            }
        }
    }

    /// <summary>
    /// Drops the Tables reference for both match sets in every save-year slot.
    /// </summary>
    internal void ClearPlayerLinks()
    {
        for (int i = 0; i < MaxSaveYear; ++i)
        {
            for (int j = 0; j < 2; ++j)
            {
                this.Matches[j][i].Tables = null;
            }
        }
    }

    /// <summary>
    /// Must come before RestoreState, which reads these saved fields.
    /// </summary>
    internal void BackupState()
    {
        this.SavedStadiums = this.Players2;
        this.SavedPlayerIds = this.PlayerIds;
        this.SavedTrack = this.ActiveIndices;
        this.SavedCount = this.ActiveCount;
        this.SavedWeekCount = this.NbRoundsLimit;
    }

    internal void RestoreState()
    {
        this.Players2 = this.SavedStadiums;
        this.PlayerIds = this.SavedPlayerIds;
        this.ActiveIndices = this.SavedTrack;
        this.ActiveCount = this.SavedCount;
        this.NbRoundsLimit = this.SavedWeekCount;
        // The saved slots are cleared, so a second RestoreState without a new BackupState would
        // load nulls and zeros.
        this.SavedStadiums = null;
        this.SavedPlayerIds = null;
        this.SavedTrack = null;
        this.SavedCount = (this.SavedWeekCount = 0);
    }

    /// <summary>
    /// Returns -1 when no countries are loaded. When a code is not found, it logs a warning (except
    /// in trial mode) and returns 0, which a caller cannot tell apart from country 0.
    /// </summary>
    internal int FindCountryId(string x, TournamentData.CodeScope when = CodeScope.Auto, string loc = "unknown")
    {
        if (this.CountryCount2 == 0)
        {
            return -1;
        }
        // Any 3-character code under Auto is looked up in the Iso3 table.
        if (x.Length == 3 && when == CodeScope.Auto)
        {
            when = CodeScope.Iso3;
        }
        int val;
        // The code is lower-cased before lookup, so table keys must be stored in lower case.
        if (this.CountryLookup[(int)when].TryGetValue(x.ToLowerInvariant(), out val))
        {
            return val;
        }
        if (!CGameSys.m_Trial)
        {
            Debug.LogWarningFormat("Warning: can't find country with code '{0}' (For {1})\n", new object[]
            {
                x,
                loc
            });
        }
        return 0;
    }

    /// <summary>
    /// Counts each country's players with CountByCountry, orders country indices by count in
    /// CountryOrder, and optionally logs the ranking. The returned array is indexed by country id,
    /// not by rank.
    /// </summary>
    internal int[] RankCountries(bool dump = true)
    {
        // The arrays are allocated only on the first call and sized by the CountryCount2 of that
        // moment.
        if (this.CountryTotals == null)
        {
            this.CountryTotals = new int[this.CountryCount2];
            this.CountryOrder = new int[this.CountryCount2];
        }
        bool flag = false;
        int i;
        for (i = 0; i < this.CountryCount2; ++i)
        {
            this.CountryTotals[i] = this.CountByCountry(i, true, false);
            this.CountryOrder[i] = i;
        }
        // Each pass compares adjacent CountryOrder entries by total and hands the pair to
        // Telemetry.dkh when the later one has the higher total; the pass runs CountryCount2
        // times.
        for (i = 0; i < this.CountryCount2; ++i)
        {
            for (int j = 0; j < this.CountryCount2 - 1; ++j)
            {
                if (this.CountryTotals[this.CountryOrder[j]] < this.CountryTotals[this.CountryOrder[j + 1]])
                {
                    Telemetry.dkh<int>(ref this.CountryOrder[j], ref this.CountryOrder[j + 1]);
                }
            }
        }
        if (dump)
        {
            Debug.Log("\n=====> Nb Players per Country\n");
            for (i = 0; i < this.CountryCount2; ++i)
            {
                // flag makes this line print once, at the first ranked entry whose total is 1 or
                // less; i is then the number of entries ranked before it.
                if (!flag && this.CountryTotals[this.CountryOrder[i]] <= 1)
                {
                    flag = true;
                    Debug.LogFormat("==> NbCountries with 2 or more players = {0:D}\n", new object[]
                    {
                        i
                    });
                }
                Debug.LogFormat("\t{0,3:D} - {1} ({2}): {3,2:D}\n", new object[]
                {
                    i + 1,
                    this.countries[this.CountryOrder[i]].Summary,
                    this.countries[this.CountryOrder[i]].OpponentName,
                    this.CountryTotals[this.CountryOrder[i]]
                });
            }
        }
        return this.CountryTotals;
    }

    /// <summary>
    /// Builds a 64-bit week mask from values read with Telemetry.dmo. A '.' separates single
    /// values, '-' forms inclusive ranges, and the first ',' ends parsing. An empty string yields
    /// 0.
    /// </summary>
    internal ulong ParseWeekMask(string x)
    {
        if (x.Length == 0)
        {
            return 0UL;
        }
        int i = 0;
        int num = -1;
        // A leading '-' starts a range at 0, so "-" followed by n sets bits 1 through n and leaves
        // bit 0 clear.
        if (x[0] == '-')
        {
            num = 0;
            i = 1;
        }
        ulong num2 = 0UL;
        for (; ; )
        {
            int num3 = Telemetry.dmo(x, i);
            while (i < x.Length)
            {
                char c = x[i];
                if (c == '.' || c == '-' || c == ',')
                {
                    break;
                }
                i++;
            }
            // A range's start bit was already set on the previous pass, so only start+1 through
            // the current value are added. With values 3 and 5 around a '-', the result is bits 3,
            // 4 and 5.
            if (num >= 0)
            {
                for (int num4 = num + 1; num4 <= num3; num4++)
                {
                    num2 |= 1UL << num4;
                }
                num = -1;
            }
            else
            {
                num2 |= 1UL << num3;
            }
            if (i >= x.Length || x[i] == ',')
            {
                break;
            }
            if (x[i] == '-')
            {
                num = num3;
            }
            i++;
            // A '-' at the end of the text or just before ',' leaves the range open and sets every
            // bit from start+1 to 52.
            if (i >= x.Length || x[i] == ',')
            {
                if (num != 0)
                {
                    for (int j = num + 1; j <= 52; j++)
                    {
                        num2 |= 1UL << j;
                    }
                }
                break;
            }
        }
        return num2;
    }

    /// <summary>
    /// Caches file presence in a three-state slot: only an Unknown slot checks whether
    /// SaveStream.drb returns non-null for the path, and later calls reuse the stored answer.
    /// </summary>
    internal bool ResolveState(ref TournamentData.CountryState sw, string inifile)
    {
        if (sw == CountryState.Unknown)
        {
            sw = ((SaveStream.drb(inifile) != null) ? CountryState.Present : CountryState.Missing);
        }
        return sw == CountryState.Present;
    }

    /// <summary>
    /// Keeps the path when the file exists or when the bank's TourVersion is 2. Otherwise every
    /// "Ini/" is rewritten with the version, so version 1 turns "Ini/a.ini" into "Ini/v1/a.ini".
    /// </summary>
    internal string ResolveIniPath(string inifile, TournamentData.DataSlot sw)
    {
        if (this.ResolveState(ref this.dataStates[this.CurrentBank2][(int)sw], inifile))
        {
            return inifile;
        }
        if (this.TourVersion[this.CurrentBank2] == 2)
        {
            return inifile;
        }
        return inifile.Replace("Ini/", string.Format("Ini/v{0}/", this.TourVersion[this.CurrentBank2]));
    }

    /// <summary>
    /// Linear scan for an exact, case-sensitive name; returns -1 when no stadium matches.
    /// </summary>
    internal int FindStadiumIndex(string name)
    {
        for (int i = 0; i < this.StadiumCount; ++i)
        {
            if (this.GetStadium(i).Name == name)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Exhibition is tested first, so an exhibition category never falls into the other groups
    /// whatever its TypeRank.
    /// </summary>
    internal static CategoryGroup GetCategoryGroup(TournamentData.CategoryInfo a)
    {
        if (a.Tour == TourKind.Exhibition)
        {
            return CategoryGroup.Exhibition;
        }
        if ((sbyte)a.TypeRank <= 6)
        {
            return CategoryGroup.Standard;
        }
        if (a.TypeRank == TournamentData.Gender.Mixed)
        {
            return CategoryGroup.Mixed;
        }
        return CategoryGroup.Other;
    }

    /// <summary>
    /// Reorders Tournaments in place using a chain of tie-breaking keys, then renumbers Num to
    /// match the new positions. SortOrder.None leaves everything untouched.
    /// </summary>
    internal void SortPlayers(TournamentData.SortOrder method)
    {
        if (method == SortOrder.None)
        {
            return;
        }
        for (int i = 0; i < this.TournamentCount; ++i)
        {
            for (int j = i + 1; j < this.TournamentCount; ++j)
            {
                // A negative num means tournament j should come before i, and the pair is then
                // handed to Telemetry.dkh. Keys computed as j minus i sort ascending, and keys
                // computed as i minus j sort descending.
                int num = 1;
                if (method == SortOrder.ByCountry)
                {
                    num = string.CompareOrdinal(this.countries[(int)this.Tournaments[j].Country].OpponentName, this.countries[(int)this.Tournaments[i].Country].OpponentName);
                }
                if (method == SortOrder.ByCategory)
                {
                    num = (int)(TournamentData.GetCategoryGroup(this.Categories[(int)this.Tournaments[j].Category]) - TournamentData.GetCategoryGroup(this.Categories[(int)this.Tournaments[i].Category]));
                }
                // ByWeek skips the country and category keys; the other orders use week only to
                // break ties.
                if (num == 0 || method == SortOrder.ByWeek)
                {
                    num = (int)(this.Tournaments[j].Week - this.Tournaments[i].Week);
                }
                if (num == 0)
                {
                    num = (sbyte)((sbyte)this.Categories[(int)this.Tournaments[j].Category].Tour - (sbyte)this.Categories[(int)this.Tournaments[i].Category].Tour);
                }
                if (num == 0)
                {
                    num = (sbyte)((sbyte)this.Categories[(int)this.Tournaments[j].Category].TypeRank - (sbyte)this.Categories[(int)this.Tournaments[i].Category].TypeRank);
                }
                if (num == 0)
                {
                    // Higher prize money ranks first. Differences that round to zero fall through
                    // to the next key.
                    num = Mathf.RoundToInt((float)(this.Tournaments[i].GetPrizeMoney() - this.Tournaments[j].GetPrizeMoney()));
                }
                if (num == 0)
                {
                    num = (int)(this.Tournaments[i].Gain[8] - this.Tournaments[j].Gain[8]);
                }
                if (num == 0)
                {
                    num = (int)(this.Tournaments[i].YearOffset - this.Tournaments[j].YearOffset);
                }
                if (num == 0)
                {
                    num = string.CompareOrdinal(this.Tournaments[j].Name, this.Tournaments[i].Name);
                }
                if (num < 0)
                {
                    Telemetry.dkh<TournamentData.Tournament>(ref this.Tournaments[j], ref this.Tournaments[i]);
                }
            }
        }
        for (int num2 = 0; num2 < this.TournamentCount; ++num2)
        {
            this.Tournaments[num2].Num = num2;
        }
    }

    /// <summary>
    /// When monthName is given it overrides month; an unrecognized name logs a warning and falls
    /// back to the twelfth month. No leap day is added.
    /// </summary>
    internal int ConvertMonthToWeek(int day, int month, string monthName)
    {
        if (monthName != null)
        {
            int num = 0;
            while (num < TournamentData.MonthNames.Length && !TournamentData.MonthNames[num].Equals(monthName, StringComparison.OrdinalIgnoreCase))
            {
                num++;
            }
            if (num == TournamentData.MonthNames.Length)
            {
                Debug.LogWarningFormat("Warning: '{0}' is not a recognized month !\n", new object[]
                {
                    monthName
                });
                num = 11;
            }
            month = num + 1;
        }
        // Adds the lengths of the months before the target one. If MonthDays starts 31, 28, then
        // March 10 gives day 69 and week 69/7+1 = 10.
        for (int i = 1; i < month; ++i)
        {
            day += MonthDays[i - 1];
        }
        return day / 7 + 1;
    }

    /// <summary>
    /// Week 1 day 1 is the first Monday on or after January 1, and day 1 is Monday. The returned
    /// year can differ from the one passed in.
    /// </summary>
    internal int WeekToDate(int year, int week, int day, out int month, out int day2)
    {
        DateTime firstDayOfTheYear = new DateTime(year, 1, 1);
        // DayOfWeek counts Sunday as 0. If January 1 is a Wednesday (3), num is -3+7 = 4 and week
        // 1 day 1 falls on January 6. A Sunday start gives January 2, and a Monday start gives
        // January 1.
        int num = -(int)firstDayOfTheYear.DayOfWeek;
        if (firstDayOfTheYear.DayOfWeek != DayOfWeek.Monday && firstDayOfTheYear.DayOfWeek != DayOfWeek.Sunday)
        {
            num += 7;
        }
        DateTime dateTime = firstDayOfTheYear.AddDays((double)(num + 1 + (week - 1) * 7 + day - 1));
        month = dateTime.Month;
        day2 = dateTime.Day;
        return dateTime.Year;
    }

    internal bool IsLeapYear(int year)
    {
        // Gregorian rule: years divisible by 4, except centuries that are not divisible by 400.
        return (year & 3) == 0 && (year % 100 != 0 || year % 400 == 0);
    }

    /// <summary>
    /// Shortens a name to initials up to a split point, which defaults to the last space, then a
    /// '.' and the rest of the name. The result never exceeds max characters. "John Smith" becomes
    /// "J.Smith".
    /// </summary>
    internal string TruncateName(string text, int max = 16, int loc = -1)
    {
        string text2 = string.Empty;
        if (loc < 0)
        {
            loc = text.LastIndexOf(' ');
        }
        // flag means copy the next character; it starts true so the first initial is kept. flag2
        // switches to full copying and starts true when there is no split point.
        bool flag = loc > 0;
        bool flag2 = !flag;
        int i;
        int num;
        for (i = (num = 0); i < text.Length; ++i)
        {
            if (flag || flag2)
            {
                text2 += text[i];
                num++;
                flag = false;
            }
            // A '~' in the initials part marks the next character as another initial, so
            // "Jean~Pierre Dupont" gives "JP.Dupont".
            if (text[i] == '~')
            {
                Assert.IsTrue(!flag2, string.Empty);
                flag = true;
            }
            else if (flag2)
            {
                // In full-copy mode, reaching max-1 characters with text still left ends the name
                // with '.', which brings it to max.
                if (num == max - 1 && i < text.Length - 1)
                {
                    text2 += '.';
                    num++;
                    break;
                }
            }
            else if (i >= loc)
            {
                text2 += '.';
                num++;
                flag2 = true;
            }
            if (num == max - 1)
            {
                break;
            }
        }
        return text2;
    }

    /// <summary>
    /// Returns 0 both for a missing name or list and for an unknown stadium; only the unknown case
    /// logs a warning.
    /// </summary>
    internal short FindStadiumId(string name, string loc)
    {
        if (name == null || this.StadiumList == null)
        {
            return 0;
        }
        int num = this.StadiumList.FindIndex(name, -1, true);
        if (num < 0)
        {
            Debug.LogWarningFormat("Can't find Stadium '{0}' (in {1})", new object[]
            {
                name,
                loc
            });
            num = 0;
        }
        return (short)num;
    }

    internal float GetPlayerSpeed(TournamentData.Tournament tourn)
    {
        // A per-tournament SurfaceSpeed within [-1, 1] wins; otherwise the speed is looked up by
        // Ground, clamped to indices 0 through 519.
        return (Mathf.Abs(tourn.SurfaceSpeed) <= 1f) ? tourn.SurfaceSpeed : this.SurfaceSpeeds[Mathf.Clamp((int)tourn.Ground, 0, 519)];
    }

    internal static bool IsSkillEnabled(BalanceConfig config)
    {
        return !DisabledSkills[(int)config];
    }

    /// <summary>
    /// Returns a triangular index for a pair. After ordering so first ≤ second, it adds
    /// NbRoundsLimit, NbRoundsLimit-1 and so on for first terms, then adds second. With
    /// NbRoundsLimit 5 and the pair (2, 3), the result is 5+4+3 = 12.
    /// </summary>
    internal int ComputeWeekSum(int first, int second)
    {
        if (first > second)
        {
            Telemetry.dkh<int>(ref first, ref second);
        }
        int sum = 0;
        int count = NbRoundsLimit;
        for (int i = 0; i < first; ++i)
        {
            sum += count;
            count--;
        }
        // Requires first to be at most NbRoundsLimit.
        Assert.IsTrue(count >= 0, string.Empty);
        return sum + second;
    }

    /// <summary>
    /// weights[42] is a position t. A negative t blends values[1] toward values[0], reaching
    /// values[0] at -1; otherwise it blends toward values[2], reaching values[2] at 1. At t = -0.5
    /// the result is the mean of values[0] and values[1].
    /// </summary>
    private static float InterpolateSkill(float[] weights, float[] values)
    {
        if (weights[42] < 0f)
        {
            return values[1] * (1f + weights[42]) - values[0] * weights[42];
        }
        return values[1] * (1f - weights[42]) + values[2] * weights[42];
    }

    /// <summary>
    /// Scales value by the SkillTable factor for the condition and config. A positive override adds
    /// to the factor, while a negative one divides the result by its magnitude: factor 1.2 with
    /// override -2 gives value*0.6. A null or zero override uses the factor alone.
    /// </summary>
    internal float ApplyModifier(float value, BalanceConfig config, Condition condition, float[] overrides)
    {
        float bonus = (overrides != null) ? overrides[(int)config] : 0f;
        float factor = SkillTable[(byte)condition, (int)config];
        // For configs from 14 to HighRangeEnd, the factor is softened by half of the condition's
        // ConditionFactor.
        if ((int)config >= 14 && (int)config <= HighRangeEnd)
        {
            factor /= 1f + ConditionFactor[(byte)condition] * 0.5f;
        }
        if (bonus > 0f)
        {
            factor += bonus;
        }
        value *= factor;
        if (bonus < 0f)
        {
            value /= -bonus;
        }
        return value;
    }

    /// <summary>
    /// Scales the distance from 1 by scale. Results below 0.35 are pulled up along 0.35/(1.35 - r),
    /// which meets 0.35 at r = 0.35 and stays positive: r = 0 gives about 0.259 and r = -1 about
    /// 0.149.
    /// </summary>
    internal float ClampFactor(float value, float scale)
    {
        float result = 1f + (value - 1f) * scale;
        if (result < 0.35f)
        {
            float divisor = -result + 1f + 0.35f;
            result = Mathf.Max(0.35f / divisor, result);
        }
        return result;
    }

    /// <summary>
    /// Checks 2 entries of Modifiers, or 4 when double_side is 1. The first eligible entry is
    /// taken, and each later eligible one replaces it with probability one half. Even indices map
    /// to 1 and odd ones to 0; -1 means none was eligible.
    /// </summary>
    internal int PickSeedIndex(int double_side, int rand, int sel, float rain, bool already = false)
    {
        int result = -1;
        for (int i = 0; i < 2 + double_side * 2; ++i)
        {
            float num = 1f;
            if (this.Modifiers[i].Mood != 0)
            {
                num = TournamentData.LevelMultipliers[1, (int)(this.Modifiers[i].Mood - 1)];
            }
            if (this.IsEligible(this.Modifiers[i], double_side, sel, rain, num, already))
            {
                if (result == -1 || NextFloat() < 0.5f)
                {
                    result = ((i & 1) ^ 1);
                }
            }
        }
        return result;
    }

    internal bool AdjustRating(TournamentData.ChampionEntry C, int inc, int rand, bool first)
    {
        // The step is 0.02 on first and 0.01 otherwise, halved when inc is 1, then multiplied by
        // rand. With first set, inc 1 and rand 3, the stat gains 0.03. The method always returns
        // false.
        float num = first ? 0.02f : 0.01f;
        if (inc == 1)
        {
            num *= 0.5f;
        }
        this.AddToStat(C.Stats, num * (float)rand);
        this.RefreshChampion(C);
        return false;
    }
}
