/*
 * Builds and edits tournament draws, where draw slot s is Match[s >> 1].Player[s & 1], −1 marks an
 * open slot and −2 a bye. GenerateDraw is the main path: it gathers or sorts entrants, lays seed
 * numbers into the matches with FillBracketTree or BuildByeDraw, permutes seed bands with
 * ShuffleRange, scatters unseeded entrants at random, and stamps each placed player with
 * AssignRankSlot. AssignSlots copies a Bracket's players into the Brackets draws in a similar way.
 * FindReplacement and ReplaceEntry put single players into draws that already exist, and displaced
 * players are moved through PlaceEntry. PickStadium separately chooses a venue for a placement,
 * NextInt and NextFloat supply the random choices here, and matchBuffer and identityOrder are
 * scratch arrays reused across calls.
 */
using System;
using UnityEngine;

internal partial class TournamentData
{
    /// <summary>
    /// Copies a Bracket's players into Brackets[1] for qualifying or Brackets[0] otherwise. Players
    /// numbered below Phase &gt;&gt; rounds keep their bracket slot and get Seed player + 1, and
    /// qualifying seeds also block neighbouring slots as byes. Every other player lands in a random
    /// empty draw slot, and for qualifying the placed non-seed numbers are then renumbered into one
    /// consecutive range.
    /// </summary>
    internal void AssignSlots(Bracket bracket)
    {
        int slot;
        int index;
        Bracket2 draw = Brackets[bracket.Qualif ? 1 : 0];
        // A main draw uses one round here, so the fixed range is players below Phase >> 1;
        // qualifying uses NbRound, e.g. Phase 32 with 3 rounds fixes players 0-3.
        int rounds = bracket.Qualif ? draw.NbRound : 1;
        foreach (MatchResult match in draw.Match)
        {
            match.Reset();
        }
        // Counts the draw slots still open for random placement; the assert after the loop expects
        // exactly Phase >> 1 such placements.
        int remaining = draw.Phase >> 1;
        // Seed order is laid into bracket.Match before its slots are read back through GetPlayer
        // below.
        FillBracketTree(draw.Phase, draw.Phase >> 1, bracket.Match, 0, 0, false, 0);
        for (slot = 0; slot < draw.Phase; slot++)
        {
            int player = bracket.GetPlayer(slot);
            if (player > -1 && player < draw.Phase >> rounds)
            {
                // Slot s maps to match s >> 1, side s & 1, so slot 5 is match 2, side 1.
                draw.Match[slot >> 1].Player[slot & 1] = (short)player;
                draw.Team[player].Seed = (sbyte)(player + 1);
                if (bracket.Qualif)
                {
                    // Byes spread away from the seed: an even slot walks upward and an odd slot
                    // downward over (1 << (rounds − 1)) − 1 neighbours. With 3 rounds, a seed at
                    // slot 8 marks slots 9, 10 and 11 as −2 in both the bracket and the draw.
                    int step = (slot & 1) != 0 ? -1 : 1;
                    int offset = step;
                    for (int byes = (1 << rounds - 1) - 1, k = 0; k < byes; k++)
                    {
                        bracket.SetPlayer(slot + offset, -2);
                        draw.Match[slot + offset >> 1].Player[slot + offset & 1] = -2;
                        offset += step;
                    }
                }
            }
            // Outside qualifying, every bracket slot must already hold a player.
            Assert.IsTrue(bracket.Qualif || player > -1, string.Empty);
        }
        for (slot = 0; slot < draw.Phase; slot++)
        {
            int player = bracket.GetPlayer(slot);
            // Fixed seeds and bye slots were handled in the first pass; only the remaining players
            // are scattered.
            if (player > -1 && player < draw.Phase >> rounds || player == -2)
            {
                continue;
            }
            // count = NextInt(remaining) + 1, and the loop stops at the count-th draw slot still
            // −1. With open slots 1, 4, 6 and 9 and count 3, the player goes to slot 6.
            int count = NextInt(remaining) + 1;
            for (index = 0; index < draw.Phase && count > 0; index++)
            {
                if (draw.Match[index >> 1].Player[index & 1] == -1)
                {
                    count--;
                    if (count == 0)
                    {
                        draw.Match[index >> 1].Player[index & 1] = (short)player;
                        remaining--;
                        break;
                    }
                }
            }
            // Reaching Phase means fewer open slots were found than count asked for.
            Assert.IsTrue(index < draw.Phase, string.Empty);
        }
        Assert.IsTrue(remaining == 0, string.Empty);
        if (bracket.Qualif)
        {
            // Each pass finds the smallest placed value not below minimum and rewrites it to
            // (Phase >> NbRound) + slot, then moves minimum past the old value. With base 2,
            // values 9, 4, 7 and 12 become 4→2, 7→3, 9→4 and 12→5, so their order is kept. A new
            // value is never above the old one, so rewritten entries are not picked again, and −1
            // and −2 always stay below minimum.
            int minimum = draw.Phase >> draw.NbRound;
            for (slot = 0; slot < draw.Phase >> 1; slot++)
            {
                int best = -1;
                int bestValue = -1;
                for (int k = 0; k < draw.Phase; k++)
                {
                    int value = draw.Match[k >> 1].Player[k & 1];
                    if (value >= minimum && (best == -1 || value < bestValue))
                    {
                        best = k;
                        bestValue = value;
                    }
                }
                // Phase >> 1 passes expect that many placed values at or above the base.
                Assert.IsTrue(best != -1, string.Empty);
                minimum = bestValue + 1;
                draw.Match[best >> 1].Player[best & 1] = (short)((draw.Phase >> draw.NbRound) + slot);
            }
        }
    }

    /// <summary>
    /// Picks ground and stadium for a placement from tournaments in the placement's country whose
    /// Ground is below groundLimit. Candidates are filtered by the indoor or outdoor need that the
    /// country's zone has in the current week, and a matching ground level is preferred to a random
    /// chance at a different one.
    /// </summary>
    internal void PickStadium(Bracket2.Placement placement, int groundLimit)
    {
        int sameGround = -1;
        int samePrize = 0;
        int otherGround = -1;
        int otherPrize = 0;
        int fallbackStadium = -1;
        int zone = countries[(int)placement.Country].Zone;
        bool needIndoor = false;
        bool needOutdoor = false;
        // Zones 2 and 7 need indoor venues in weeks 21-34 and outdoor ones before week 18 or after
        // week 40. Zones 0, 4 and 6 need indoor before week 10 or after BracketSize and outdoor in
        // weeks 15-45. Every other zone and week accepts either.
        if (zone == 2 || zone == 7)
        {
            needIndoor = Calendar.Week > 20 && Calendar.Week < 35;
            needOutdoor = Calendar.Week < 18 || Calendar.Week > 40;
        }
        else if (zone == 0 || zone == 4 || zone == 6)
        {
            needIndoor = Calendar.Week < 10 || Calendar.Week > BracketSize;
            needOutdoor = Calendar.Week > 14 && Calendar.Week < 46;
        }
        for (int i = 0; i < TournamentCount; i++)
        {
            Tournament tournament = Tournaments[i];
            // A tournament with the wrong Indoor flag is skipped completely, including as a
            // fallback source.
            if (needIndoor && !tournament.Indoor || needOutdoor && tournament.Indoor)
            {
                continue;
            }
            if (tournament.Country == placement.Country && tournament.Ground < groundLimit)
            {
                // Home tournaments whose ClubLevels entry equals placement.Ground compete for
                // sameGround and the rest for otherGround. Each keeps the highest GetPrizeMoney,
                // and the strict comparison lets the earlier tournament win ties.
                if (ClubLevels[(int)tournament.Ground] == placement.Ground)
                {
                    if (sameGround < 0 || tournament.GetPrizeMoney() > samePrize)
                    {
                        sameGround = i;
                        samePrize = tournament.GetPrizeMoney();
                    }
                }
                else if (otherGround < 0 || tournament.GetPrizeMoney() > otherPrize)
                {
                    otherGround = i;
                    otherPrize = tournament.GetPrizeMoney();
                }
            }
            else if (fallbackStadium < 0)
            {
                CategoryInfo category = Categories[(int)tournament.Category];
                // Only the first other tournament passing a 5% roll supplies the fallback, and
                // only when its category TypeRank, cast to sbyte, is at least 5. The random draw
                // is consumed only for those categories.
                if ((sbyte)category.TypeRank >= 5 && NextFloat() < 0.05f)
                {
                    fallbackStadium = tournament.GetStadium(0);
                }
            }
        }
        if (sameGround >= 0)
        {
            // A matching-ground tournament wins outright and supplies both its Ground and its
            // stadium 0.
            placement.Ground = Tournaments[sameGround].Ground;
            placement.Stadium = (short)Tournaments[sameGround].GetStadium(0);
        }
        else
        {
            // Otherwise the stadium is the rolled fallback, or 3 when none was rolled.
            placement.Stadium = (short)(fallbackStadium < 0 ? 3 : fallbackStadium);
            if (otherGround >= 0)
            {
                // The ground index is clamped to 519 before it is looked up in ClubLevels.
                int otherLevel = ClubLevels[Mathf.Min((int)Tournaments[otherGround].Ground, 519)];
                // chance = max(0, 0.5 × (1 − |weight difference|)): equal weights give 0.5, a
                // difference of 0.4 gives 0.3, and a difference of 1 or more gives 0.
                float chance = otherGround >= 0 ? Mathf.Max(0f, 0.5f * (1f - Mathf.Abs(GroundWeights[(int)placement.Ground] - GroundWeights[otherLevel]))) : 0f;
                if (NextFloat() < chance)
                {
                    placement.Ground = Tournaments[otherGround].Ground;
                    placement.Stadium = (short)Tournaments[otherGround].GetStadium(0);
                }
            }
        }
    }

    /// <summary>
    /// Recursively writes seed numbers into match sides so that each first-round pair sums to 2 ×
    /// span − 1. For limit 8 and span 4: match 0 gets 0 and 7, match 1 gets 4 and 3, match 2 gets 2
    /// and 5, match 3 gets 6 and 1, so seeds 0 and 1 can meet only in the last round. Seeds at or
    /// above limit are not written, and those sides keep their old values.
    /// </summary>
    internal void FillBracketTree(int limit, int span, MatchResult[] matches, int start = 0, int depth = 0, bool lower = false, int baseSeed = 0)
    {
        int mask = (1 << depth) - 1;
        // The new seed is the partner of baseSeed within the top 2^depth, e.g. depth 2 with base 1
        // gives 3 − 1 = 2.
        int seed = mask - baseSeed;
        if (seed >= limit)
        {
            return;
        }
        if (span == 0)
        {
            return;
        }
        // An upper section takes the seed on side 0 of its first match; a lower section takes it
        // on side 1 of its last match, which keeps paired seeds at opposite ends.
        if (!lower)
        {
            matches[start].Player[0] = (short)seed;
        }
        else
        {
            matches[start + span - 1].Player[1] = (short)seed;
        }
        depth++;
        // At depth 1 the span is not halved, so seed 1 goes to the last match of the whole draw.
        // From depth 2 on, each call splits its section, fills the upper half first, and passes
        // down the seed of the half it came from.
        if (depth > 1)
        {
            span >>= 1;
            FillBracketTree(limit, span, matches, start + span, depth, false, lower ? seed : baseSeed);
        }
        FillBracketTree(limit, span, matches, start, depth, true, lower ? baseSeed : seed);
    }

    /// <summary>
    /// With bits set, value is rounded up to a multiple of 2^bits and halved, e.g. value 5 with
    /// bits 2 gives (5 + 3) &amp; ~3 = 8, then 4. With bits 0, the result is 1 shifted left by one
    /// less than MathUtil.cvt(value − 1), because subtraction binds tighter than the shift.
    /// </summary>
    internal int NextPowerOfTwo(int value, int bits = 0)
    {
        if (bits != 0)
        {
            int mask = (1 << bits) - 1;
            return (value + mask & ~mask) >> 1;
        }
        return 1 << MathUtil.cvt(value - 1) - 1;
    }

    /// <summary>
    /// Lays out qualifying seed numbers when the match count is not a power of two. It builds the
    /// standard order for players = (matchCount × 2) &gt;&gt; rounds in matchBuffer, keeps only the
    /// seeds below players, and then doubles the layout once per round until it covers the whole
    /// qualifying draw.
    /// </summary>
    internal void BuildByeDraw(int matchCount, MatchResult[] matches, int rounds)
    {
        int slot;
        int filled;
        int players = matchCount << 1 >> rounds;
        matchCount = NextPowerOfTwo(players, 0);
        FillBracketTree(matchCount * 2, matchCount, matchBuffer, 0, 0, false, 0);
        filled = slot = 0;
        for (; slot < matchCount * 2; slot++)
        {
            int seed = matchBuffer[slot >> 1].Player[slot & 1];
            // Seeds at or above players are dropped and later positions close up, because filled
            // advances only on kept seeds.
            if (seed < players)
            {
                matches[filled >> 1].Player[filled & 1] = (short)seed;
                filled++;
            }
        }
        int size = players;
        for (int round = 0; round < rounds; round++)
        {
            // Each round turns slot k of the current layout into match k and pairs seed s with
            // mirror − s; with size 3, mirror is 5, so seed 1 faces 4 and seed 0 faces 5.
            int mirror = (size << 1) - 1;
            bool upper = true;
            // k runs downward because match k is read by slots 2k and 2k + 1, which must be
            // expanded before match k is overwritten; slot 0 reads its own match before writing
            // it.
            for (slot = size - 1; slot >= 0; slot--)
            {
                if (slot == 0)
                {
                    // upper alternates so that neighbouring matches carry the kept seed on
                    // opposite sides, and slot 0 is forced to side 0 so its seed stays first.
                    upper = false;
                }
                int seed = matches[slot >> 1].Player[slot & 1];
                matches[slot].Player[upper ? 1 : 0] = (short)seed;
                matches[slot].Player[upper ? 0 : 1] = (short)(mirror - seed);
                upper = !upper;
            }
            size <<= 1;
        }
    }

    /// <summary>
    /// Puts player into slot and makes them the bracket's Offset when they are not a wildcard and
    /// their rank index exceeds the current Offset's. With Offset −1 the threshold is −1, so any
    /// non-wildcard with an index of 0 or more takes it, and whatever the slot held before is not
    /// examined.
    /// </summary>
    internal void ReplaceEntry(Bracket bracket, int slot, int player, int kind)
    {
        CategoryInfo category = bracket.GetTournamentType();
        int worstRank;
        if (bracket.Offset == -1)
        {
            worstRank = -1;
        }
        else
        {
            worstRank = GetPlayer(bracket.Offset).Compet[kind].Rank[(int)category.Tour][0].Index;
        }
        bracket.SetPlayer(slot, player);
        CompetitorSlot competitor = GetPlayer(player).Compet[kind];
        if (!competitor.Wildcard && competitor.Rank[(int)category.Tour][0].Index > worstRank)
        {
            bracket.Offset = (short)player;
        }
    }

    /// <summary>
    /// taken is read up to its first −1, so every caller must terminate it. In mode 1, slot indexes
    /// DrawSlots, and a conflict means either pair member (Wins or Losses) equals a taken player or
    /// that player's Partner[0]. In any other mode, slot itself is compared with the taken values.
    /// </summary>
    internal bool HasConflict(TourKind kind, int slot, int[] taken, int mode)
    {
        DrawSlot pair = DrawSlots[(int)kind][slot];
        for (int i = 0; taken[i] != -1; i++)
        {
            if (mode == 1)
            {
                int player = taken[i];
                int partner = GetPlayer(player).Partner[0];
                if (pair.Wins == player || pair.Wins == partner || pair.Losses == player || pair.Losses == partner)
                {
                    return true;
                }
            }
            else if (taken[i] == slot)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Only positions below count are touched: last is capped at count − 1, and nothing happens
    /// when first ≥ count, so count 6 with range 4..7 touches only 4 and 5. Walking i down from
    /// last, order[i] is passed with order[first + NextInt(i − first + 1)] to Telemetry.dkh.
    /// </summary>
    internal void ShuffleRange(int first, int last, int[] order, int count)
    {
        if (first < count)
        {
            if (last > count - 1)
            {
                last = count - 1;
            }
            for (int i = last; i >= first; i--)
            {
                int pick = NextInt(i - first + 1) + first;
                Telemetry.dkh<int>(ref order[pick], ref order[i]);
            }
        }
    }

    /// <summary>
    /// Rebuilds bracket Brackets2[tourNum][kind], where kind 1 entries are pairs. BankMode.bpd
    /// leaves the slots as they are. BankMode.bqh fills entries from DrawResultsTable and lays them
    /// out with SeedMatrix, and every other mode sorts the given entries by ranking, seeds them
    /// through the tree and scatters the rest. Each path ends by turning open slots into byes and
    /// passing every placed player to AssignRankSlot.
    /// </summary>
    internal void GenerateDraw(int tourNum, int[] entries, int kind)
    {
        Bracket bracket = Brackets2[tourNum][kind];
        Tournament tournament = SelectBank(bracket.BnkNum);
        CategoryInfo category = Categories[(int)tournament.Category];
        int index;
        int slot;
        int player;
        int entered = 0;
        // entered counts occupied slots before the draw is cleared and later caps drawSize; Seed
        // −4 in a slot marks its player as a wildcard.
        for (slot = 0; slot < bracket.NbMatch * 2; slot++)
        {
            player = bracket.GetPlayer(slot);
            if (player >= 0)
            {
                GetPlayer(player).Compet[kind].Wildcard = bracket.Seed[slot] == -4;
                entered++;
            }
        }
        if (category.bvw == BankMode.bpd)
        {
        }
        else if (category.bvw == BankMode.bqh)
        {
            // Players scheduled here this week get LostRound and Placing cleared, and Placing is
            // compared with tourNum at the end to find those left out.
            for (index = 0; index < PlayerCount; index++)
            {
                PlayerState state = GetPlayerAt(index, -1);
                if (GetTournamentForWeek(state, tournament.Week, kind) == bracket.BnkNum)
                {
                    CompetitorSlot competitor = state.Compet[kind];
                    competitor.LostRound = -1;
                    competitor.Placing = -1;
                }
            }
            int position = 0;
            int startIndex = tournament.GetBestPlayerCount();
            // The extra −1 after Draw[kind] entries keeps HasConflict's scan terminated even when
            // every place is filled.
            ArrayUtil.Fill<int>(entries, -1, tournament.Draw[kind] + 1);
            bool lookForQualifier = true;
            // position advances on every pass, including skipped candidates, so at most EntryLimit
            // table rows are read; index advances only when an entrant is accepted.
            for (index = 0; index < tournament.Draw[kind] && position < EntryLimit; position++)
            {
                // For kind 1 this value is a DrawSlots pair index, not a player.
                player = DrawResultsTable[0][position + startIndex].Grid[(int)category.Tour][kind][1];
                if (kind == 1 && HasConflict(category.Tour, player, entries, kind))
                {
                    continue;
                }
                // Once only, when the last place is about to be filled and the scan began at the
                // top of the table, the candidate may be swapped for one drawn from a BankMode.bqg
                // category on the same tour.
                if (index == tournament.Draw[kind] - 1 && startIndex == 0 && lookForQualifier)
                {
                    lookForQualifier = false;
                    for (slot = 0; slot < 100; slot++)
                    {
                        CategoryInfo other = Categories[slot];
                        if (other.bvw == BankMode.bqg && other.Tour == category.Tour)
                        {
                            Tournament candidate = other.Next as Tournament;
                            // best restarts for each category, so a later category that finds a
                            // candidate overrides an earlier one.
                            int best = -1;
                            while (candidate != null)
                            {
                                int candidatePlayer = candidate.Num;
                                int partner = -1;
                                candidatePlayer = FindArchivedSeed(candidatePlayer, kind, ref partner, -1);
                                if (candidatePlayer != -1)
                                {
                                    PlayerState candidateState = GetPlayer(candidatePlayer);
                                    if (kind == 0)
                                    {
                                        int rank = candidateState.Compet[kind].Rank[(int)other.Tour][1].Index;
                                        // A singles candidate needs a Rank[...][1] index of at
                                        // least 7, must not be Incapacitated or flagged by bfc,
                                        // and must not already be seeded into this bank; the
                                        // lowest such index wins.
                                        if (rank >= 7 && !candidateState.Incapacitated && !bfc(candidatePlayer, true, false) && candidateState.Seed != bracket.BnkNum && (best == -1 || GetPlayer(best).Compet[kind].Rank[(int)other.Tour][1].Index > rank))
                                        {
                                            best = candidatePlayer;
                                        }
                                    }
                                    else
                                    {
                                        int pairSlot = FindSlot(other.Tour, candidatePlayer, partner);
                                        Assert.IsTrue(pairSlot != -1, string.Empty);
                                        if (pairSlot != -1)
                                        {
                                            int rank = DrawSlots[(int)other.Tour][pairSlot].Pos;
                                            // A pair needs Pos of at least 7, both members
                                            // available and no conflict with entries already
                                            // taken; the lowest Pos wins.
                                            if (rank >= 7 && !candidateState.Incapacitated && !GetPlayer(partner).Incapacitated && !bfc(candidatePlayer, true, false) && !bfc(partner, true, false) && !HasConflict(other.Tour, pairSlot, entries, kind) && (best == -1 || DrawSlots[(int)other.Tour][best].Pos > rank))
                                            {
                                                best = pairSlot;
                                            }
                                        }
                                    }
                                }
                                candidate = candidate.Next as Tournament;
                            }
                            if (best != -1)
                            {
                                player = best;
                            }
                        }
                    }
                }
                // Country and zone limits apply to singles only; a candidate from another country
                // or zone is skipped.
                if (tournament.CountryPlayer != -1 && kind == 0 && tournament.CountryPlayer != sb(player).Country)
                {
                    continue;
                }
                int zone = tournament.GetZone();
                if (zone != -1 && kind == 0 && zone != countries[(int)sb(player).Country].Zone)
                {
                    continue;
                }
                if (kind == 1)
                {
                    Assert.IsTrue(player != -1, string.Empty);
                    if (player == -1)
                    {
                        continue;
                    }
                    int firstPlayer = DrawSlots[(int)category.Tour][player].Wins;
                    int secondPlayer = DrawSlots[(int)category.Tour][player].Losses;
                    PlayerState firstState = GetPlayer(firstPlayer);
                    PlayerState secondState = GetPlayer(secondPlayer);
                    // If either member is unavailable, the pair is skipped. A human member gets a
                    // bsa event, and Partner[0] names the other member only during that call
                    // before it is restored.
                    if (firstState.Incapacitated || secondState.Incapacitated || bfc(firstPlayer, true, false) || bfc(secondPlayer, true, false))
                    {
                        if (IsHuman(firstPlayer) || IsHuman(secondPlayer))
                        {
                            int previousPartner = firstState.Partner[0];
                            firstState.Partner[0] = (short)secondPlayer;
                            PostEvent(EventKind2.bsa, tourNum, kind, firstPlayer, 0f, 0f, false);
                            firstState.Partner[0] = (short)previousPartner;
                        }
                        continue;
                    }
                    // A member already bound to another bank is moved with PlaceEntry before the
                    // two are tied to each other.
                    if (firstState.Seed != bracket.BnkNum)
                    {
                        PlaceEntry(firstPlayer, BankMode.bqh, 2, -1, false, -1, -1);
                    }
                    if (secondState.Seed != bracket.BnkNum)
                    {
                        PlaceEntry(secondPlayer, BankMode.bqh, 2, -1, false, -1, -1);
                    }
                    firstState.Partner[0] = (short)secondPlayer;
                    secondState.Partner[0] = (short)firstPlayer;
                    if ((IsHuman(firstPlayer) && GetTournamentForWeek(firstState, tournament.Week, kind) != bracket.BnkNum) || (IsHuman(secondPlayer) && GetTournamentForWeek(secondState, tournament.Week, kind) != bracket.BnkNum))
                    {
                        PostEvent(EventKind2.brj, tourNum, kind, firstPlayer, 0f, 0f, false);
                    }
                    // The pair is recorded under the member with the lower rank index; on a tie,
                    // the second member is used.
                    player = firstState.Compet[1].Rank[(int)category.Tour][0].Index < secondState.Compet[1].Rank[(int)category.Tour][0].Index ? firstPlayer : secondPlayer;
                }
                PlayerState entrant = GetPlayer(player);
                if (kind != 1)
                {
                    if (GetPlayer(player).Incapacitated || bfc(player, true, false))
                    {
                        if (IsHuman(player))
                        {
                            PostEvent(EventKind2.bsa, tourNum, kind, player, 0f, 0f, false);
                        }
                        continue;
                    }
                    // A singles entrant bound to another bank is moved off it first.
                    if (entrant.Seed != -1 && entrant.Seed != bracket.BnkNum)
                    {
                        PlaceEntry(player, BankMode.bqh, 2, -1, false, -1, -1);
                    }
                    if (IsHuman(player))
                    {
                        PostEvent(EventKind2.brj, tourNum, kind, player, 0f, 0f, false);
                    }
                }
                // Humans may still carry another bank's Seed here; everyone else must be free or
                // already bound to this bank.
                Assert.IsTrue(entrant.Seed == -1 || entrant.Seed == bracket.BnkNum || IsHuman(player), string.Empty);
                entrant.Seed = bracket.BnkNum;
                entrant.Compet[kind].bxa = default(CompetitorSlot.SlotAction);
                entrant.Compet[kind].LostRound = -1;
                entrant.Compet[kind].Placing = (sbyte)tourNum;
                // The Seed stays −1 until SeedMatrix assigns one below.
                entrant.Compet[kind].Seed = -1;
                entries[index] = player;
                tournament.Summaries[kind][index].Reset();
                index++;
            }
            for (index = 0; index < tournament.Draw[kind]; index++)
            {
                // SeedMatrix row 0 holds a 1-based entry number for each slot. Entries still −1
                // become byes, and the stored seed is the zero-based entry number.
                int entry = entries[SeedMatrix[0, index] - 1];
                if (entry < 0)
                {
                    bracket.SetPlayer(index, -2);
                    continue;
                }
                PlayerState state = GetPlayer(entry);
                bracket.SetPlayer(index, entry);
                sbyte seed = (sbyte)(SeedMatrix[0, index] - 1);
                state.Compet[kind].Seed = seed;
                bracket.Seed[index] = seed;
            }
            int offset = 0;
            // Entrants holds block starts in match units: Draw/2 − 1 blocks of Draw/2 matches,
            // then one start per round. Draw 8 gives blocks at 0, 4 and 8 with rounds from 12, and
            // NbRound grows by 2.
            for (index = 0; index < tournament.Draw[kind] / 2 - 1; index++)
            {
                bracket.Entrants[index] = (short)offset;
                offset += tournament.Draw[kind] / 2;
            }
            int roundStart = index;
            for (index = 0; index < bracket.NbRound; index++)
            {
                bracket.Entrants[index + roundStart] = (short)offset;
                offset += 1 << bracket.NbRound - index - 2;
            }
            bracket.NbRound += (sbyte)(tournament.Draw[kind] / 2 - 2);
            bracket.Round = bracket.NbRound;
            // Each further SeedMatrix row rearranges players already in the bracket into block
            // index: column c receives the player at slot SeedMatrix[index, c].
            for (index = 1; index < tournament.Draw[kind] / 2 - 1; index++)
            {
                for (int column = 0; column < tournament.Draw[kind]; column++)
                {
                    int moved = bracket.GetPlayer(SeedMatrix[index, column]);
                    bracket.SetPlayer(column + bracket.Entrants[index] * 2, moved);
                }
            }
            for (index = 0; index < PlayerCount; index++)
            {
                PlayerState state = GetPlayerAt(index, -1);
                // Players scheduled here whose Placing is not tourNum were not admitted and get a
                // brk event.
                if (GetTournamentForWeek(state, tournament.Week, kind) == bracket.BnkNum && state.Compet[kind].Placing != tourNum)
                {
                    PostEvent(EventKind2.brk, tourNum, kind, ResolveTourNum(index, -1), 0f, 0f, false);
                }
            }
        }
        else
        {
            int drawSize = bracket.Draw;
            int offset = 0;
            // Entrants holds each round's first match, so round r starts after NbMatch >> r
            // matches of the previous round. A BankMode.LittleFinal main draw has one extra match
            // before the last round: NbMatch 8 and NbRound 4 give 0, 8, 12, 14, 16 instead of 0,
            // 8, 12, 14, 15.
            for (index = 0; index <= bracket.NbRound; index++)
            {
                bracket.Entrants[index] = (short)offset;
                offset += bracket.NbMatch >> index;
                if (category.bvw == BankMode.LittleFinal && !bracket.Qualif && index == bracket.NbRound - 1)
                {
                    offset++;
                }
            }
            // Exchange sort ascending by ranking Pos over drawSize entries. A negative entry
            // counts as 999999 so it sinks to the end, and for pairs the partner's Pos (999999 if
            // none) is added, so a pair sorts by the sum.
            for (index = 0; index < drawSize; index++)
            {
                for (slot = index + 1; slot < drawSize; slot++)
                {
                    PlayerState first = GetPlayer(entries[index]);
                    PlayerState second = GetPlayer(entries[slot]);
                    int rankFirst = entries[index] >= 0 ? first.Compet[kind].Rank[(int)category.Tour][0].Pos : 999999;
                    int rankSecond = entries[slot] >= 0 ? second.Compet[kind].Rank[(int)category.Tour][0].Pos : 999999;
                    if (kind == 1 && entries[index] >= 0 && entries[slot] >= 0)
                    {
                        PlayerState firstPartner = GetPlayer(first.Partner[0]);
                        PlayerState secondPartner = GetPlayer(second.Partner[0]);
                        rankFirst += first.Partner[0] >= 0 ? firstPartner.Compet[kind].Rank[(int)category.Tour][0].Pos : 999999;
                        rankSecond += second.Partner[0] >= 0 ? secondPartner.Compet[kind].Rank[(int)category.Tour][0].Pos : 999999;
                    }
                    if (rankFirst > rankSecond)
                    {
                        Telemetry.dkh<int>(ref entries[index], ref entries[slot]);
                    }
                }
            }
            // identityOrder maps a seed number to an entry position. With UseSeedSwaps, entries
            // are mixed within bands 2-3, 4-7, 8-11, 12-15, 16-23 and 24-31, each capped at Phase,
            // while seed numbers 0 and 1 never move.
            for (index = 0; index < 128; index++)
            {
                identityOrder[index] = index;
            }
            if (UseSeedSwaps)
            {
                ShuffleRange(2, 3, identityOrder, bracket.Phase);
                ShuffleRange(4, 7, identityOrder, bracket.Phase);
                ShuffleRange(8, 11, identityOrder, bracket.Phase);
                ShuffleRange(12, 15, identityOrder, bracket.Phase);
                ShuffleRange(16, 23, identityOrder, bracket.Phase);
                ShuffleRange(24, 31, identityOrder, bracket.Phase);
            }

            for (index = 0; index < bracket.NbMatch * 2; index++)
            {
                bracket.SetPlayer(index, -1);
            }
            // Qualifying draws with a match count that is not a power of two use the bye layout;
            // all others get the plain tree over every side.
            if (bracket.Qualif && !Mathf.IsPowerOfTwo((int)bracket.NbMatch))
            {
                BuildByeDraw(bracket.NbMatch, bracket.Match, bracket.NbRound);
            }
            else
            {
                FillBracketTree(bracket.NbMatch * 2, bracket.NbMatch, bracket.Match, 0, 0, false, 0);
            }
            // Unity's Mathf.Clamp tests the minimum first, and a positive drawSize is never below
            // (drawSize >> 1) + 1, so this caps drawSize at entered. Draw 32 with 27 entered gives
            // 27, and with 16 matches byeCount is then 5.
            drawSize = Mathf.Clamp(drawSize, (drawSize >> 1) + 1, entered);
            int byeCount = bracket.NbMatch * 2 - drawSize;
            for (index = 0; index < bracket.NbMatch; index++)
            {
                for (int side = 0; side < 2; side++)
                {
                    int position = bracket.Match[index].Player[side];
                    if (position > -1)
                    {
                        position = identityOrder[position];
                        // A seed number below byeCount gives the opponent a bye. With 16 matches
                        // and 5 byes, seeds 0-4 face seeds 31-27, which lie beyond drawSize
                        // anyway. A side already set to −2 fails the position test and is not
                        // processed.
                        if (position < byeCount)
                        {
                            bracket.Match[index].Player[side ^ 1] = -2;
                        }
                        // Seed numbers at or above Phase are left −1 for random placement. The
                        // assert expects their entrant's provisional Seed to be −2, and it is
                        // reset to −1.
                        if (position >= bracket.Phase)
                        {
                            bracket.Match[index].Player[side] = -1;
                            if (position < drawSize && entries[position] >= 0)
                            {
                                Assert.IsTrue(GetPlayer(entries[position]).Compet[kind].Seed == -2, string.Empty);
                                GetPlayer(entries[position]).Compet[kind].Seed = -1;
                            }
                        }
                        else if (position < drawSize)
                        {
                            // A seeded position receives its entry, and the entrant's Seed becomes
                            // that seed number.
                            bracket.Match[index].Player[side] = (short)entries[position];
                            if (entries[position] >= 0)
                            {
                                Assert.IsTrue(GetPlayer(entries[position]).Compet[kind].Seed == -2, string.Empty);
                                GetPlayer(entries[position]).Compet[kind].Seed = (sbyte)position;
                            }
                        }
                        else
                        {
                            // Seed numbers beyond drawSize have no entrant and become byes.
                            bracket.Match[index].Player[side] = -2;
                        }
                    }
                }
                bracket.Match[index].Winner = -1;
            }
            int remaining = drawSize - bracket.Phase;
            for (index = bracket.Phase; index < drawSize; index++)
            {
                // Each unseeded entry walks to the count-th −1 slot, with count =
                // NextInt(remaining) + 1. The loop steps one past the match, hence slot − 1 below,
                // and remaining shrinks so later picks range over fewer slots.
                int count = NextInt(remaining) + 1;
                remaining--;
                for (slot = 0; count != 0 && slot < bracket.NbMatch * 2; slot++)
                {
                    if (bracket.GetPlayer(slot) == -1)
                    {
                        count--;
                    }
                }
                Assert.IsTrue(count == 0, string.Empty);
                bracket.SetPlayer(slot - 1, entries[index]);
            }
        }
        int byes = 0;
        for (slot = 0; slot < bracket.NbMatch * 2; slot++)
        {
            player = bracket.GetPlayer(slot);
            // Open slots left over become byes without being counted; only slots that were already
            // −2 count toward byes.
            if (player == -1)
            {
                bracket.SetPlayer(slot, -2);
            }
            else if (player >= 0)
            {
                AssignRankSlot(tourNum, kind, slot, player);
            }
            else
            {
                byes++;
            }
        }
        if (bracket.Qualif && byes > 0)
        {
            Debug.LogWarningFormat("Info: qualies draw of {0}-{1} has {2} byes{3}\n", tournament.Name, kind, byes, category.Tour == TourKind.Junior ? " (Junior)" : string.Empty);
        }
    }

    /// <summary>
    /// Binds a placed player to this slot, and for kind 1 also the partner as member 1. The
    /// player's Seed and Placing are claimed unless an earlier booking takes priority. Member 0
    /// sets the slot's seed marker, member 1 copies that marker back, and each member's ranking Pos
    /// goes into Rank[slot].
    /// </summary>
    internal void AssignRankSlot(int tourNum, int kind, int slot, int player)
    {
        Bracket bracket = Brackets2[tourNum][kind];
        Tournament tournament = SelectBank(bracket.BnkNum);
        CategoryInfo category = Categories[(int)tournament.Category];
        for (int member = 0; member <= kind; member++)
        {
            bool primary = true;
            PlayerState state = GetPlayer(player);
            CompetitorSlot competitor = state.Compet[kind];
            // A doubles entry counts as human if either member is, and the asserts below are
            // relaxed for human entries.
            bool human = state.Human || kind == 1 && state.Partner[0] != -1 && GetPlayer(state.Partner[0]).Human;
            if (competitor.LostRound != -1)
            {
                Assert.IsTrue(category.bvw != BankMode.bpd, string.Empty);
                // A leftover LostRound leads to ArchiveCareer, and the assert below expects it to
                // be −1 afterwards.
                ArchiveCareer(player, true, kind);
            }
            Assert.IsTrue(state.Seed == -1 || state.Seed == bracket.BnkNum || human, string.Empty);
            Assert.IsTrue(competitor.Placing == -1 || competitor.Placing == tourNum || human, string.Empty);
            Assert.IsTrue(competitor.LostRound == -1, string.Empty);
            if (state.Seed != -1 && state.Seed != bracket.BnkNum)
            {
                // The earlier booking is found through whichever kind has Placing set.
                int otherKind = state.Compet[kind].Placing != -1 ? kind : kind ^ 1;
                Assert.IsTrue(state.Compet[otherKind].Placing != -1, string.Empty);
                if (state.Compet[otherKind].Placing != -1)
                {
                    Bracket previous = Brackets2[(int)state.Compet[otherKind].Placing][otherKind];
                    if (bracket.Qualif)
                    {
                        // A qualifying slot does not take over a player booked into a main draw
                        // that has started (Round differs from NbRound), nor a singles booking
                        // from doubles qualifying; in that case Seed, Placing and Playing stay as
                        // they are.
                        if (!previous.Qualif && (previous.NbRound != previous.Round || (kind == 1 && otherKind == 0)))
                        {
                            primary = false;
                        }
                    }
                }
            }
            if (primary)
            {
                state.Seed = bracket.BnkNum;
                competitor.Placing = (sbyte)tourNum;
                competitor.Playing = true;
            }
            if (member == 0)
            {
                // Marker priority: real seed number, then −3 for a qualifier in a main draw, −4
                // for a wildcard, −5 for the Offset when the category has a qualifying draw, else
                // −1. BankMode.bpd clears the seed number first.
                if (category.bvw == BankMode.bpd)
                {
                    competitor.Seed = -1;
                }
                if (competitor.Seed != -1)
                {
                    bracket.Seed[slot] = competitor.Seed;
                }
                else if (competitor.Qualified && !bracket.Qualif)
                {
                    // Qualified player
                    bracket.Seed[slot] = -3;
                }
                else if (competitor.Wildcard)
                {
                    // Wildcard player
                    bracket.Seed[slot] = -4;
                }
                else if (player == bracket.Offset && category.Qualif[kind].Draw != 0)
                {
                    bracket.Seed[slot] = -5;
                }
                else
                {
                    bracket.Seed[slot] = -1;
                }
            }
            else
            {
                // The partner inherits the slot's markers, and bracket.Partner records them.
                competitor.Seed = bracket.Seed[slot] >= 0 ? bracket.Seed[slot] : (sbyte)-1;
                competitor.Qualified = bracket.Seed[slot] == -3;
                competitor.Wildcard = bracket.Seed[slot] == -4;
                bracket.Partner[slot] = (short)player;
            }
            bracket.Rank[slot][member] = competitor.Rank[(int)category.Tour][0].Pos;
            // The loop follows Partner[0]; singles stop after one pass because member only goes up
            // to kind.
            player = state.Partner[0];
            if (player < 0)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Puts player into a bracket of bank bankNum for each kind they are Playing, or for onlyKind
    /// alone, and returns the slot chosen for the last kind handled, or −1. Categories with
    /// TypeRank bpd or bqj return −1 at once. fromQualif targets BracketsByPlayer instead of
    /// Brackets2, and useArchive takes ranks from archived data and writes them straight into the
    /// bracket.
    /// </summary>
    internal int FindReplacement(int player, int bankNum, bool viaQualifying, bool fromQualif = false, int onlyKind = -1, bool wildcard = false, bool useArchive = false)
    {
        Tournament tournament = SelectBank(bankNum);
        CategoryInfo category = Categories[(int)tournament.Category];
        int result = -1;
        if (category.TypeRank == Gender.bpd || category.TypeRank == Gender.bqj)
        {
            return result;
        }
        PlayerState state = GetPlayer(player);
        for (int kind = 0; kind < 2; kind++)
        {
            CompetitorSlot competitor = state.Compet[kind];
            int rank = useArchive ? sb(player).CourtTiles[kind][0].Pos[(int)category.Tour][0] : competitor.Rank[(int)category.Tour][0].Index;
            int partnerRank = -1;
            int partnerPlayer = -1;
            if (onlyKind != -1)
            {
                if (kind != onlyKind)
                {
                    continue;
                }
            }
            else if (!competitor.Playing)
            {
                continue;
            }
            if (kind == 1)
            {
                // The doubles partner comes from Partner[1] when fromQualif is set, else from
                // Partner[0].
                Assert.IsTrue(state.Partner[fromQualif ? 1 : 0] != -1, string.Empty);
                PlayerState partner = GetPlayer(state.Partner[fromQualif ? 1 : 0]);
                if (fromQualif)
                {
                    bool found = false;
                    int limit = -1;
                    // Only the first singles bracket of this bank in BracketsByPlayer is checked.
                    // limit is its Offset's rank index, and found tells whether the partner is
                    // among its first QualifSeeds[0] entrants.
                    for (int i = 0; i < BracketSize; i++)
                    {
                        Bracket entry = BracketsByPlayer[i][0];
                        if (entry.BnkNum != bankNum)
                        {
                            continue;
                        }
                        if (entry.Offset != -1)
                        {
                            limit = GetPlayer(entry.Offset).Compet[0].Rank[(int)category.Tour][0].Index;
                        }
                        for (int s = 0; s < tournament.QualifSeeds[0]; s++)
                        {
                            int entrant = entry.GetPlayer(s);
                            if (entrant == state.Partner[fromQualif ? 1 : 0])
                            {
                                found = true;
                                break;
                            }
                        }
                        break;
                    }
                    if (!found && state.Partner[fromQualif ? 1 : 0] != -1)
                    {
                        PlaceEntry(state.Partner[fromQualif ? 1 : 0], BankMode.None, 0, -1, true, -1, -1);
                        int partnerBest = partner.Compet[0].Rank[(int)category.Tour][0].Index;
                        // A partner missing there is moved with PlaceEntry and, if within 10% of
                        // limit, entered into singles qualifying recursively, flagged as wildcard
                        // when above limit. With limit 200, index 210 enters as a wildcard, 190
                        // enters normally, and 230 does not enter.
                        if (limit != -1 && partnerBest <= limit * 1.1f)
                        {
                            FindReplacement(state.Partner[fromQualif ? 1 : 0], bankNum, false, fromQualif, 0, partnerBest > limit, false);
                        }
                    }
                }
                // The pair enters under the member with the lower rank index, and the original
                // player's rank and number go to partnerRank and partnerPlayer for the archived
                // record.
                if (state.Partner[fromQualif ? 1 : 0] != -1 && partner.Compet[kind].Rank[(int)category.Tour][0].Index < rank)
                {
                    partnerRank = rank;
                    partnerPlayer = player;
                    player = state.Partner[fromQualif ? 1 : 0];
                    rank = useArchive ? sb(player).CourtTiles[kind][0].Pos[(int)category.Tour][0] : partner.Compet[kind].Rank[(int)category.Tour][0].Index;
                }
            }
            for (int i = 0; i < BracketSize; i++)
            {
                int tourNum;
                if (viaQualifying)
                {
                    Bracket qualifying = BracketsByPlayer[i][kind];
                    if (qualifying.BnkNum != bankNum)
                    {
                        continue;
                    }
                    if (qualifying.Offset == -1)
                    {
                        break;
                    }
                    CategoryInfo qualifCategory = Categories[(int)Tournaments[(int)qualifying.BnkNum].Category];
                    int cutoff = GetPlayer(qualifying.Offset).Compet[kind].Rank[(int)qualifCategory.Tour][0].Index;
                    // Through qualifying, the bracket's Offset rank is a cutoff. A rank index at
                    // or below it, or a category with no qualifying draw, ends the search for this
                    // kind; otherwise Lane gives the target bracket.
                    if (rank <= cutoff || qualifCategory.Qualif[kind].Draw == 0)
                    {
                        break;
                    }
                    tourNum = qualifying.Lane;
                    Assert.IsTrue(tourNum != -1, string.Empty);
                }
                else
                {
                    tourNum = i;
                }
                Bracket target = fromQualif ? BracketsByPlayer[tourNum][kind] : Brackets2[tourNum][kind];
                if (target.BnkNum != bankNum)
                {
                    continue;
                }
                // The target draw must not have started.
                Assert.IsTrue(target.NbRound == target.Round, string.Empty);
                int replacedRank = 0;
                int replaced = -1;
                int lastEmpty = -1;
                int seed = -1;
                // Slot choice in main draws: displace the best-ranked seeded entrant who ranks
                // worse than player and inherit their seed number. Failing that, take the last
                // empty slot scanned. Failing that, take the worst-ranked non-Offset entrant found
                // before any empty slot. Humans and pairs with a human are never displaced.
                for (int count = fromQualif ? tournament.QualifSeeds[kind] : target.NbMatch * 2, s = 0; s < count; s++)
                {
                    int entrant = target.GetPlayer(s);
                    if (entrant <= -1)
                    {
                        lastEmpty = s;
                        if (seed == -1)
                        {
                            replaced = entrant;
                            result = s;
                        }
                    }
                    else
                    {
                        if (IsHuman(entrant) || (kind == 1 && IsHuman(GetPlayer(entrant).Partner[0])))
                        {
                            continue;
                        }
                        int entrantRank = GetPlayer(entrant).Compet[kind].Rank[(int)category.Tour][0].Index;
                        if (!fromQualif && entrantRank > rank && target.Seed[s] >= 0 && (seed == -1 || entrantRank < replacedRank))
                        {
                            replaced = entrant;
                            replacedRank = entrantRank;
                            result = s;
                            seed = target.Seed[s];
                            continue;
                        }
                        if (seed == -1 && lastEmpty == -1 && (replaced == -1 || entrantRank > replacedRank) && entrant != target.Offset)
                        {
                            replaced = entrant;
                            replacedRank = entrantRank;
                            result = s;
                        }
                    }
                }
                // A displaced real player is moved with PlaceEntry before the slot is overwritten;
                // an empty slot needs no move.
                if (replaced > -1)
                {
                    PlaceEntry(replaced, BankMode.None, kind, result, fromQualif, -1, -1);
                }
                target.SetPlayer(result, player);
                // The slot's marker is −4 for a wildcard, else the inherited seed number or −1.
                target.Seed[result] = (sbyte)(wildcard ? -4 : seed);
                // useArchive writes ranks and the partner straight into the bracket; otherwise a
                // main-draw placement updates the competitor's flags and goes through
                // AssignRankSlot.
                if (useArchive)
                {
                    Assert.IsTrue(!fromQualif, string.Empty);
                    target.Rank[result][0] = (short)rank;
                    if (kind == 1)
                    {
                        target.Rank[result][1] = (short)partnerRank;
                        target.Partner[result] = (short)partnerPlayer;
                    }
                }
                else if (!fromQualif)
                {
                    competitor.Wildcard = wildcard;
                    competitor.Seed = (sbyte)seed;
                    AssignRankSlot(tourNum, kind, result, player);
                }
                // Only the first matching bracket is used for each kind.
                break;
            }
        }
        return result;
    }
}
