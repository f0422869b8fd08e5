/*
 * Simulates one match's serve and rally statistics for two sides and writes them into two
 * MatchState objects, and also handles match telemetry, scheduling checks, round-position codes
 * and stepping through draws and rankings. SimulateMatch first clears the per-side accumulators
 * (Momentum, AttackRates, DefenseRates, LastRatio, Pressure). Its player loop adds each player's
 * share into side i & 1, and players 2 and 3 halve the side's running value so a doubles side ends
 * up with the average of its two players. Later passes turn these accumulators into counts in a
 * fixed order: momentum damping, pending points, the first/second serve split, net approaches,
 * then winners and unforced errors. The command-driven methods read their inputs with hsj.fpg or
 * fpi and write their result back with hsj.fpl.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

internal partial class TournamentData
{
    /// <summary>
    /// Array a holds one MatchState per side and array c one count per side. Array b supplies index
    /// 42 and is passed to InterpolateSkill. When d is not -1, the player whose index XOR 2 equals
    /// d skips the serve block. The counters in a are added to, not reset, so they must already
    /// hold their totals, such as FirstServe[1], before the call.
    /// </summary>
    internal void SimulateMatch(TournamentData.MatchState[] a, float[] b, int[] c, int d = -1)
    {
        // Every accumulator is built with += or *= per side in the loop below, so values left from
        // an earlier call would leak into this match.
        System.Array.Clear(this.Momentum);
        global::ArrayUtil.cib<float>(this.AttackRates);
        global::ArrayUtil.cib<float>(this.DefenseRates);
        global::ArrayUtil.cib<float>(this.LastRatio);
        System.Array.Clear(this.Pressure);
        for (int i = 0; i < this.Config.NbPlayer; i++)
        {
            // Players 0 and 2 feed side 0 and players 1 and 3 feed side 1, so i ^ 1 is the direct
            // opponent and i ^ 3 is the opponent's partner.
            int num = i & 1;
            TournamentData.MatchState obj = a[num];
            // Skill[7] minus Skill[6], plus a fifth of Skill[8] minus Skill[6]. For skills 50, 70
            // and 60 at indices 6, 7 and 8 this gives 20 + 2 = 22.
            float num2 = this.Modifiers[i].cdx.Skill[7] - this.Modifiers[i].cdx.Skill[6] + (this.Modifiers[i].cdx.Skill[8] - this.Modifiers[i].cdx.Skill[6]) * 0.2f;
            float num3 = this.Modifiers[i].Energy;
            // When Mood is zero the energy is used unscaled. Otherwise Mood - 1 picks the divisor
            // from row 0 of LevelMultipliers.
            if (this.Modifiers[i].Mood != 0)
            {
                num3 /= TournamentData.LevelMultipliers[0, this.Modifiers[i].Mood - 1];
            }
            if (d == -1 || (i ^ 2) != d)
            {
                // Only the second player of a side, and only when it is not d itself, averages
                // with the partner. Each such step halves the side's existing total and the new
                // share, so x followed by y becomes (x + y) / 2.
                bool flag = i >= 2 && i != d;
                float num4 = num2;
                num2 *= 0.01f;
                // Both branches give 0.6 at a difference of zero, so the curve is continuous.
                // Negative differences fall below 0.6 and positive ones rise toward 1. For 22, x
                // is 0.22, 0.9^3.85 is about 0.667, and the result is about 0.733.
                num2 = (num2 < 0f) ? (0.6f * Mathf.Pow(0.875f, -num2 * 10f)) : (1f - 0.4f * Mathf.Pow(0.9f, num2 * 17.5f));
                num2 *= Telemetry.dka(1f, 0.06f, 0.03f);
                if (flag)
                {
                    obj.FirstServe[0] >>= 1;
                    num2 *= 0.5f;
                }
                // FirstServe[0] gains that fraction of FirstServe[1], and the next line sets
                // SecondServeWins[1] to whatever part of FirstServe[1] is left.
                obj.FirstServe[0] += Mathf.RoundToInt((float)obj.FirstServe[1] * num2);
                obj.SecondServeWins[1] = obj.FirstServe[1] - obj.FirstServe[0];
                // Ratio of the opposing side's Quads[0] to this side's Quads[0], indexed by side
                // rather than by player. It is reused below and passed to ClampFactor.
                float num5 = this.Modifiers[num ^ 1].Quads[0] / this.Modifiers[num].Quads[0];
                float num6 = this.ClampFactor(this.Modifiers[i].Quads[1], num5);
                num2 = 1f - num6;
                // The second factor is 1 minus a percentage clamped to 25..95. For a skill
                // difference of 22 the percentage is 80 + 15.4 = 95.4, clamped to 95, so the
                // factor is 0.05.
                num2 *= 1f - Mathf.Clamp(80f + num4 * 35f / 50f, 25f, 95f) * 0.01f;
                if (flag)
                {
                    obj.DoubleFault >>= 1;
                    num2 *= 0.5f;
                    this.LastRatio[num] = (this.LastRatio[num] + num6) * 0.5f;
                }
                else
                {
                    this.LastRatio[num] = num6;
                }
                // Double faults are only added when some serves fall into the second bucket. The
                // rate is capped at 15 percent, and the three values handed to Telemetry.dka are a
                // half, a half and a quarter of the expected count.
                if (obj.SecondServeWins[1] != 0)
                {
                    float num7 = (float)obj.SecondServeWins[1] * Mathf.Min(0.15f, num2 * 2f);
                    obj.DoubleFault += Mathf.RoundToInt(Telemetry.dka(num7 * 0.5f, num7 * 0.5f, num7 * 0.25f));
                }
                // Skill[6] and Skill[8] are halved only for the zt call and put back right after
                // it. Restoring them must come after zt and before the ace loop, which reads the
                // full values.
                float num8 = this.Modifiers[i].cdx.Skill[6];
                float num9 = this.Modifiers[i].cdx.Skill[8];
                this.Modifiers[i].cdx.Skill[6] *= 0.5f;
                this.Modifiers[i].cdx.Skill[8] *= 0.5f;
                // In doubles mode (Compet 1) zt also gets the opponent's partner. The last
                // argument is the side index.
                num2 = this.zt(this.Modifiers[i].cdx, this.Config.Compet, b, this.Modifiers[i].Pair[0] * this.Modifiers[i].Form, this.Modifiers[i ^ 1].cdx, (this.Config.Compet == 1) ? this.Modifiers[i ^ 3].cdx : null, this.Modifiers[i ^ 1].Quads[2], i & 1);
                num2 = this.ClampFactor(num2, num5);
                this.Modifiers[i].cdx.Skill[6] = num8;
                this.Modifiers[i].cdx.Skill[8] = num9;
                // Adding 0.001 keeps the division finite when zt returns zero. The result is a
                // percentage between 50 and 200.
                num2 = Mathf.Clamp(num6 / (num2 + 0.001f), 0.5f, 2f) * 100f;
                if (flag)
                {
                    obj.SecondServeWins[0] >>= 1;
                    num2 *= 0.5f;
                }
                obj.SecondServeWins[0] += Mathf.RoundToInt(num2);
                if (flag)
                {
                    obj.Ace >>= 1;
                    obj.Serves >>= 1;
                }
                // Pass j = 0 adds aces drawn from the first-serve bucket. Pass j = 1 adds them
                // from the second bucket and also counts them in Serves. The second pass halves
                // the skill sum and bends it by the Skill[7] - Skill[6] gap.
                for (int j = 0; j < 2; j++)
                {
                    num2 = this.Modifiers[i].cdx.Skill[6] + this.Modifiers[i].cdx.Skill[8];
                    if (j != 0)
                    {
                        float num10 = (this.Modifiers[i].cdx.Skill[7] - this.Modifiers[i].cdx.Skill[6]) * 0.01f;
                        num2 *= 0.5f * (1f + num10 * 0.75f);
                    }
                    // The rate has a floor of 5 percent on the first pass and 0 on the second,
                    // before it goes through MathUtil.cvd, energy and the InterpolateSkill factor.
                    num2 = Mathf.Max((j != 0) ? 0f : 5f, num2 * 0.45f + 0.1f - this.Modifiers[i ^ 1].Quads[2] * 0.5f) * 0.01f;
                    num2 = MathUtil.cvd(num2) * 2f;
                    num2 *= num3 * 2.5f;
                    num2 *= InterpolateSkill(b, TournamentData.cur);
                    // A positive b[42] raises the rate in proportion to Talent[4], but never above
                    // 0.4.
                    if (b[42] > 0f)
                    {
                        num2 = Mathf.Min(0.4f, num2 * (1f + 0.25f * MathUtil.cvd(b[42] * (float)this.Modifiers[i].cdx.Talent[4] / 100f)));
                    }
                    if (flag)
                    {
                        num2 *= 0.5f;
                    }
                    // The second-bucket share is half of FirstServeWins[1] or SecondServeWins[1] *
                    // SecondServeWins[0] / 100, whichever is smaller, truncated. For 60, 20 and
                    // 120 this is min(30, 24) = 24, so pass 0 uses 36 and pass 1 uses 24.
                    // FirstServeWins[1] still holds its value from before the call here.
                    int num11 = (int)Mathf.Min((float)obj.FirstServeWins[1] * 0.5f, (float)(obj.SecondServeWins[1] * obj.SecondServeWins[0]) * 0.01f);
                    int num12 = (j != 0) ? num11 : (obj.FirstServeWins[1] - num11);
                    num12 = Mathf.RoundToInt((float)num12 * num2);
                    obj.Ace += num12;
                    if (j != 0)
                    {
                        obj.Serves += num12;
                    }
                }
            }
            Condition en = this.Modifiers[i].cdx.Style;
            // In doubles mode the player's own style is replaced: eil and eim become hn, and every
            // other style becomes eim.
            if (this.Config.Compet == 1)
            {
                if (en == Condition.eil || en == Condition.eim)
                {
                    en = Condition.hn;
                }
                else
                {
                    en = Condition.eim;
                }
            }
            for (int k = 0; k < 2; k++)
            {
                // Momentum[side, 0] comes from the home style table and Momentum[side, 1] from the
                // away table.
                num2 = ((k != 0) ? TournamentData.StyleScoresAway : TournamentData.StyleScoresHome)[(int)en];
                if (this.m_WTA)
                {
                    num2 *= 0.75f;
                }
                // Style hn is not scaled by the tactics weights and instead gets a shift of (b[42]
                // - 1) * 0.1.
                if (en != Condition.hn)
                {
                    num2 *= InterpolateSkill(b, TournamentData.TacticsWeights);
                }
                else
                {
                    num2 += (b[42] - 1f) * 0.1f;
                }
                if (i >= 2)
                {
                    float[,] array = this.Momentum;
                    int num13 = num;
                    int num14 = k;
                    array[num13, num14] *= 0.5f;
                    num2 *= 0.5f;
                }
                float[,] array2 = this.Momentum;
                int num15 = num;
                int num16 = k;
                array2[num15, num16] += num2;
            }
            for (int l = 0; l < 2; l++)
            {
                // Pass 0 averages the PrimarySkillsHome skills into AttackRates and pass 1
                // averages the PrimarySkillsAway skills into DefenseRates, weighting each skill by
                // its table Weight. For skills 80 (weight 2) and 60 (weight 1) the average is
                // 73.3, which adds 0.733.
                TournamentData.PointTable[] array3 = (l != 0) ? TournamentData.PrimarySkillsAway : TournamentData.PrimarySkillsHome;
                float[] array4 = (l != 0) ? this.DefenseRates : this.AttackRates;
                int num17 = 0;
                float num18 = 0f;
                for (int m = 0; m < array3.Length; m++)
                {
                    num18 += (float)this.Modifiers[i].cdx.Skill[(int)array3[m].Skill] * (float)array3[m].Weight;
                    num17 += array3[m].Weight;
                }
                num18 /= (float)num17;
                if (i >= 2)
                {
                    array4[num] *= 0.5f;
                    num18 *= 0.5f;
                }
                array4[num] += num18 * 0.01f;
            }
            // Base scale for this player's pressure and bonus shares. It is halved for the second
            // player of a side so both partners count equally.
            float num19 = 10f;
            if (i >= 2)
            {
                float[,] array5 = this.Pressure;
                int num20 = num;
                int num21 = 0;
                array5[num20, num21] *= 0.5f;
                float[,] array6 = this.Pressure;
                int num22 = num;
                int num23 = 1;
                array6[num22, num23] *= 0.5f;
                num19 *= 0.5f;
            }
            // Pressure[side, 0] uses PressureWeights and this player's style defense weight.
            // Pressure[side, 1] uses the opponent's style attack weight.
            for (int n = 0; n < 2; n++)
            {
                num2 = num19 * 0.1f;
                if (n == 0)
                {
                    num2 *= InterpolateSkill(b, TournamentData.PressureWeights);
                    num2 *= TournamentData.StyleDefenseWeights[(int)en];
                }
                else
                {
                    num2 *= TournamentData.StyleAttackWeights[(int)this.Modifiers[i ^ 1].cdx.Style];
                }
                float num24 = 0f;
                float num25 = 0f;
                int num26 = 0;
                int num27 = 0;
                TournamentData.PointTable[] array7 = (n != 0) ? TournamentData.SecondarySkillsAway : TournamentData.SecondarySkillsHome;
                for (int num28 = 0; num28 < array7.Length; num28++)
                {
                    // Here Weight only sorts entries. Zero-weight entries average this player's
                    // own skill, and other entries average 100 minus the opponent's skill. Each
                    // group adds half of its average and is skipped when empty.
                    if (array7[num28].Weight == 0)
                    {
                        num26++;
                        num24 += this.Modifiers[i].cdx.Skill[(int)array7[num28].Skill] * num2;
                    }
                    else
                    {
                        num27++;
                        num25 += (100f - this.Modifiers[i ^ 1].cdx.Skill[(int)array7[num28].Skill]) * num2;
                    }
                }
                if (num26 != 0)
                {
                    float[,] array8 = this.Pressure;
                    int num29 = num;
                    int num30 = n;
                    array8[num29, num30] += 0.5f * num24 / (float)num26;
                }
                if (num27 != 0)
                {
                    float[,] array9 = this.Pressure;
                    int num31 = num;
                    int num32 = n;
                    array9[num31, num32] += 0.5f * num25 / (float)num27;
                }
            }
            for (int num33 = 0; num33 < TournamentData.BonusEntries.Length; num33++)
            {
                // BonusFlags[side] is a bit mask. Each BonusEntries item whose bit is set adds
                // scale * Min to Pressure[side, 0] and scale * Max to Pressure[side, 1].
                if ((TournamentData.BonusFlags[num] & (int)TournamentData.BonusEntries[num33].Bonus) != 0)
                {
                    float[,] array10 = this.Pressure;
                    int num34 = num;
                    int num35 = 0;
                    array10[num34, num35] += num19 * TournamentData.BonusEntries[num33].Min;
                    float[,] array11 = this.Pressure;
                    int num36 = num;
                    int num37 = 1;
                    array11[num36, num37] += num19 * TournamentData.BonusEntries[num33].Max;
                }
            }
            float num38 = (float)this.Modifiers[i].cdx.Skill[6] * 0.01f;
            float num39 = (float)this.Modifiers[i].cdx.Skill[7] * 0.01f;
            // Base serve speed rises linearly with Skill[6]. At 50 it is 95 + 53 = 148, and after
            // the 1.135 factor it is about 168.
            float num40 = 95f + 106f * num38;
            if (this.m_WTA)
            {
                num40 *= this.AdjustPressure(this.ProgressFactor, num38);
            }
            num40 *= 1.135f;
            num39 -= num38;
            // Exponent from the Skill[7] - Skill[6] gap, clamped to ±0.99. A gap of 0 gives 1,
            // +0.5 gives about 0.415 and -0.5 gives 2, so a larger gap lifts the random term
            // raised to this power.
            float num41 = Mathf.Log(Mathf.Clamp(num39, -0.99f, 0.99f) * 0.5f + 0.5f) / Mathf.Log(0.5f);
            num2 = 0.9f + 0.05f * (1f + b[42]) * 0.5f + 0.05f * Mathf.Pow(NextFloat(), num41);
            // FastestServe keeps the largest value seen over the side's players, while the two
            // averages are summed and then halved for the second player.
            obj.FastestServe = Mathf.Max(obj.FastestServe, num40 * num2);
            num2 = 0.8f + 0.025f * (1f + b[42]) * 0.5f + 0.1f * Mathf.Pow(0.45f + 0.1f * NextFloat(), num41);
            obj.AvrFirstServeSpeed += num40 * num2;
            num2 = 0.65f + 0.0125f * (1f + b[42]) * 0.5f + 0.15f * Mathf.Pow(0.45f + 0.1f * NextFloat(), num41);
            obj.AvrSecondServeSpeed += num40 * num2;
            if (i >= 2)
            {
                obj.AvrFirstServeSpeed *= 0.5f;
                obj.AvrSecondServeSpeed *= 0.5f;
            }
        }
        for (int num42 = 0; num42 < 2; num42++)
        {
            for (int num43 = 0; num43 < 2; num43++)
            {
                // Attack against opposing defense, each plus 0.35 and clamped to 0.3..1. Column 0
                // uses the softened (r + 1) / 2. For 0.5 against 0.9, r is 0.68, so column 0 is
                // scaled by 0.84 and column 1 by 0.68.
                float num44 = Mathf.Clamp((this.AttackRates[num42] + 0.35f) / (this.DefenseRates[num42 ^ 1] + 0.35f), 0.3f, 1f);
                if (num43 == 0)
                {
                    num44 = (num44 + 1f) * 0.5f;
                }
                float[,] array12 = this.Momentum;
                int num45 = num42;
                int num46 = num43;
                array12[num45, num46] *= num44;
            }
        }
        for (int num47 = 0; num47 < 2; num47++)
        {
            // When one side's column 0 plus the other side's column 1 reaches 0.4, both are
            // damped. The opponent value is saved first so the second multiply uses its undamped
            // value. The two iterations touch different cells, so their order does not change the
            // result.
            if (this.Momentum[num47, 0] + this.Momentum[num47 ^ 1, 1] >= 0.4f)
            {
                float num48 = this.Momentum[num47 ^ 1, 1];
                float[,] array13 = this.Momentum;
                int num49 = num47 ^ 1;
                int num50 = 1;
                array13[num49, num50] *= 1f - this.Momentum[num47, 0] * 0.4f;
                float[,] array14 = this.Momentum;
                int num51 = num47;
                int num52 = 0;
                array14[num51, num52] *= 1f - num48 * 0.2f;
            }
        }
        for (int num54 = 0; num54 < 2; num54++)
        {
            TournamentData.MatchState obj2 = a[num54];
            // PendingGoals is the side's FirstServe[1] total minus double faults and aces, and
            // both later passes use it.
            this.PendingGoals[num54] = obj2.FirstServe[1] - obj2.DoubleFault - obj2.Ace;
        }
        for (int num55 = 0; num55 < 2; num55++)
        {
            TournamentData.MatchState obj3 = a[num55];
            // The old FirstServeWins[1] is kept as the total number of wins to share out, and
            // FirstServeWins[1] becomes the first-serve count FirstServe[0]. If either bucket is
            // empty, all the wins go to the other one.
            int num56 = obj3.FirstServeWins[1];
            obj3.FirstServeWins[1] = obj3.FirstServe[0];
            if (obj3.FirstServeWins[1] == 0 || obj3.SecondServeWins[1] == 0)
            {
                if (obj3.FirstServeWins[1] == 0)
                {
                    obj3.SecondServeWins[0] = num56;
                }
                else
                {
                    obj3.FirstServeWins[0] = num56;
                }
            }
            else
            {
                // SecondServeWins[0] still holds the 50..200 percentage from the loop, so num57 is
                // a relative first-bucket rate. For 40 wins, 50 and 30 serves and 120 percent:
                // 1.25, then 40 / 92.5 = 0.432, 27 first-serve wins and 13 second-serve wins.
                float num57 = (float)obj3.SecondServeWins[0] / 100f + 0.05f;
                float num58 = (float)num56 / ((float)obj3.FirstServeWins[1] * num57 + (float)obj3.SecondServeWins[1]);
                // Each step lowers num58 by 0.04 until the first-bucket win rate is below 95
                // percent.
                while (num58 * num57 >= 0.95f)
                {
                    num58 -= 0.04f;
                }
                obj3.FirstServeWins[0] = Mathf.FloorToInt(num58 * num57 * (float)obj3.FirstServeWins[1]);
                obj3.SecondServeWins[0] = num56 - obj3.FirstServeWins[0];
                // Second-serve wins that exceed the second-serve count are moved back to the first
                // bucket.
                if (obj3.SecondServeWins[0] > obj3.SecondServeWins[1])
                {
                    obj3.FirstServeWins[0] += obj3.SecondServeWins[0] - obj3.SecondServeWins[1];
                    obj3.SecondServeWins[0] = obj3.SecondServeWins[1];
                }
                // Double faults must stay below the second-serve count. On equality one is
                // subtracted so the divisor SecondServeWins[1] - num59 below stays positive.
                int num59 = obj3.DoubleFault;
                Assert.IsTrue(num59 < obj3.SecondServeWins[1], string.Empty);
                if (num59 == obj3.SecondServeWins[1])
                {
                    num59--;
                }
                // Wins move from the second bucket to the first until the first-serve win rate is
                // above the second-serve rate (counted without double faults), the first bucket is
                // full, or the second is empty. With 27/50 against 13/26 no move happens.
                while ((float)obj3.FirstServeWins[0] / (float)obj3.FirstServeWins[1] <= (float)obj3.SecondServeWins[0] / (float)(obj3.SecondServeWins[1] - num59) && obj3.FirstServeWins[0] < obj3.FirstServeWins[1] && obj3.SecondServeWins[0] != 0)
                {
                    obj3.FirstServeWins[0]++;
                    obj3.SecondServeWins[0]--;
                }
                Assert.IsTrue(obj3.FirstServeWins[0] <= obj3.FirstServeWins[1], string.Empty);
            }
        }
        for (int num60 = 0; num60 < 2; num60++)
        {
            TournamentData.MatchState obj4 = a[num60];
            TournamentData.MatchState obj5 = a[num60 ^ 1];
            // NetApproaches[1] mixes this side's pending points with Momentum column 0 and the
            // opponent's pending points with column 1, truncated.
            obj4.NetApproaches[1] = (int)((float)this.PendingGoals[num60] * this.Momentum[num60, 0] + (float)this.PendingGoals[num60 ^ 1] * this.Momentum[num60, 1]);
            float num61 = (float)this.PendingGoals[num60] * this.LastRatio[num60] * this.Momentum[num60, 0] * 2f * (float)(obj4.FirstServeWins[0] + obj4.SecondServeWins[0]) / (float)Mathf.Max(1, obj4.FirstServeWins[1] + obj4.SecondServeWins[1]);
            float num62 = Mathf.Clamp(this.Modifiers[num60 ^ 1].Quads[0] / this.Modifiers[num60].Quads[0], 0.5f, 2f);
            float num63 = Mathf.Clamp((this.AttackRates[num60] + 0.5f) / (this.DefenseRates[num60 ^ 1] + 0.4f), 0.5f, 2f);
            // Both ratios are clamped to 0.5..2, so their product is 0.25..4 and num64 falls
            // between 0.4 and 0.7. Mathf.Max(1, ...) keeps each win-share division defined when a
            // side served nothing.
            float num64 = 0.3f + Mathf.Sqrt(Mathf.Clamp(num62 * num63, 0f, 4f)) * 0.2f;
            num61 += (float)this.PendingGoals[num60 ^ 1] * this.Momentum[num60, 1] * num64 * 1.5f * (float)(obj5.FirstServeWins[1] + obj5.SecondServeWins[1] - (obj5.FirstServeWins[0] + obj5.SecondServeWins[0])) / (float)Mathf.Max(1, obj5.FirstServeWins[1] + obj5.SecondServeWins[1]);
            // The cap NetApproaches[1] * 0.95 + 0.25 truncates to at most NetApproaches[1] when
            // that count is not negative.
            obj4.NetApproaches[0] = (int)Mathf.Min(num61 + 0.75f, (float)obj4.NetApproaches[1] * 0.95f + 0.25f);
        }
        for (int num65 = 0; num65 < 2; num65++)
        {
            TournamentData.MatchState obj6 = a[num65];
            TournamentData.MatchState obj7 = a[num65 ^ 1];
            float[,] array15 = this.Pressure;
            int num66 = num65;
            int num67 = 0;
            // A baseline of 10 on both pressure entries makes each side's split include a fixed
            // even share.
            array15[num66, num67] += 10f;
            float[,] array16 = this.Pressure;
            int num68 = num65;
            int num69 = 1;
            array16[num68, num69] += 10f;
            float num70 = this.Pressure[num65, 0] + this.Pressure[num65, 1];
            // Remaining points are c minus own aces and opponent double faults, floored at zero.
            // The Pressure[side, 0] share becomes this side's Winner2, and the rest becomes the
            // opponent's UnforcedError. For 40 points and pressures 30 and 20, that is 24 and 16.
            int num71 = c[num65] - obj6.Ace - obj7.DoubleFault;
            if (num71 < 0)
            {
                num71 = 0;
            }
            int num72 = (int)((float)num71 * this.Pressure[num65, 0] / num70);
            obj6.Winner2 += num72;
            obj7.UnforcedError += num71 - num72;
        }
    }

    /// <summary>
    /// Above b = 0.5 the result is a unchanged. Below that it blends from 1 - (1 - a) / 4 at b = 0
    /// to a at b = 0.5. For a = 0.8 and b = 0.25 the result is 0.875.
    /// </summary>
    internal float AdjustPressure(float a, float b)
    {
        if (b > 0.5f)
        {
            return a;
        }
        return Mathf.Lerp(1f - (1f - a) * 0.25f, a, b * 2f);
    }

    internal void LogMatchEvent(int a, TournamentData.MatchEventType b)
    {
        // Team index a picks the second key when nonzero and the first otherwise. When
        // Config.Finished, both names first go by ref through Telemetry.dkh.
        string text = "Match_t1";
        string text2 = "Match_t2";
        if (this.Config.Finished)
        {
            Telemetry.dkh<string>(ref text, ref text2);
        }
        // The event type is written as a number, and Telemetry.iiz is written under "EventTime"
        // for the same key.
        Telemetry.SaveStore.SetDouble((a != 0) ? text2 : text, "Event", (double)((int)b), -1);
        Telemetry.SaveStore.SetDouble((a != 0) ? text2 : text, "EventTime", Telemetry.iiz, -1);
    }

    /// <summary>
    /// Each player's cdx.Skill and Skill2 go through Telemetry.dkh before the menu thread is
    /// signalled and again after the wait, so the same pairs are treated before and after the call.
    /// The wait's result is returned.
    /// </summary>
    internal bool RunWithSkillSwap()
    {
        for (int i = 0; i < this.Config.NbPlayer; i++)
        {
            Telemetry.dkh<float[]>(ref this.Modifiers[i].cdx.Skill, ref this.Modifiers[i].Skill2);
        }
        bool result = CGameTe.SignalMenuThreadAndWait(null, true);
        for (int j = 0; j < this.Config.NbPlayer; j++)
        {
            Telemetry.dkh<float[]>(ref this.Modifiers[j].cdx.Skill, ref this.Modifiers[j].Skill2);
        }
        return result;
    }

    /// <summary>
    /// Adds b scaled by the player's Fatigue to Endurance, and in doubles mode does the same for
    /// the partner at a + 2.
    /// </summary>
    private void AddScore(int a, float b)
    {
        this.Modifiers[a].Endurance += b * this.Modifiers[a].Fatigue;
        if (this.Config.Compet == 1)
        {
            this.Modifiers[a + 2].Endurance += b * this.Modifiers[a + 2].Fatigue;
        }
    }

    /// <summary>
    /// Returns true when the player has an active match, unless Season.Progress is 0 and DayOfWeek
    /// is 7 or more. Otherwise b is set to true only for players with training hours in a tour that
    /// is not junior-only, and is left as passed in every other case.
    /// </summary>
    internal bool CanSchedule(PlayerState a, ref bool b)
    {
        if (this.HasActiveMatch(a, false) && (this.Season.Progress != 0 || this.Calendar.DayOfWeek < 7))
        {
            return true;
        }
        if (a.NbTrainingHour != 0 && !this.sb(a.TourNum).IsJuniorOnly())
        {
            b = true;
        }
        return false;
    }

    internal void ReportStatistics()
    {
        Telemetry.SaveStore.SetDouble("WT_Intern", "NbPlayer", (double)this.PlayerCount, -1);
        Telemetry.SaveStore.SetDouble("WT_Intern", "NbPlayersActive", (double)this.EntryLimit, -1);
        Telemetry.SaveStore.SetDouble("WT_Intern", "NbActiveJunior", (double)this.NbActiveJunior, -1);
        Telemetry.SaveStore.SetDouble("WT_Intern", "NbPlayersTotal", (double)this.ActiveCount, -1);
        Telemetry.SaveStore.SetDouble("WT_Intern", "GameMode", (double)((int)this.cmd), -1);
        Telemetry.SaveStore.SetDouble("WT_Intern", "YearStart", (double)this.Calendar.StartYear, -1);
        Telemetry.SaveStore.SetULong("WT_Intern", "Week", (ulong)this.Calendar.WeekSlot, -1);
        Telemetry.SaveStore.SetDouble("WT_Intern", "Year", (double)this.Calendar.YearIndex, -1);
        Telemetry.SaveStore.SetULong("WT_Intern", "YearDate", (ulong)this.Calendar.Slot, -1);
        // FirstWeek is 52 minus the current week in year index 0, so week 10 gives 42. It is 0 in
        // later years.
        Telemetry.SaveStore.SetDouble("WT_Intern", "FirstWeek", (double)((this.Calendar.YearIndex != 0) ? 0 : (52 - this.Calendar.Week)), -1);
    }

    internal void ReportPartnerChanges(PlayerState a, string b, bool c = false)
    {
        // "PartnerChanged" is first written as the draw's bool. The checks below may overwrite the
        // same key with the number 2.
        CoachData.PlayerState c2 = this.GetTourDraw(a);
        Telemetry.SaveStore.SetBool(b, "PartnerChanged", c2.PartnerChanged, -1);
        int num = -1;
        if (a.Compet[1].Placing != -1)
        {
            // For a placed second competition, num keeps that bracket's bank number so next week's
            // entry can be compared with it. A still-running entry in a qualifier or multi-set
            // event is marked 2.
            TournamentData.Bracket bl = this.Brackets2[(int)a.Compet[1].Placing][1];
            TournamentData.Tournament bh = this.SelectBank((int)bl.BnkNum);
            num = (int)bl.BnkNum;
            if (a.Compet[1].LostRound == -1 && (bl.Qualif || bh.Sets[0] > 1))
            {
                Telemetry.SaveStore.SetULong(b, "PartnerChanged", 2uL, -1);
            }
        }
        // An entry this week that is unplaced or still running is marked 2. Otherwise next week's
        // entry is marked 2 when it is a different bank or the current one is still running.
        if (this.GetTournamentForWeek(a, this.Calendar.Week, 1) != -1 && (a.Compet[1].Placing == -1 || a.Compet[1].LostRound == -1))
        {
            Telemetry.SaveStore.SetULong(b, "PartnerChanged", 2uL, -1);
        }
        else
        {
            int num2 = this.GetTournamentForWeek(a, this.Calendar.Week + 1, 1);
            if (num2 != -1 && (num2 != num || a.Compet[1].LostRound == -1))
            {
                Telemetry.SaveStore.SetULong(b, "PartnerChanged", 2uL, -1);
            }
        }
    }

    /// <summary>
    /// Maps round index a to a code. Negative values give -1 and g gives 23. For b (the second
    /// bracket), round 0 gives 12, round 1 in bpd or e mode gives ConsolationCode, and other rounds
    /// give 15 - a plus a round count. Main-draw rounds past 3 (or 4 in draws of 64 or more) up to
    /// 7 give 9 - (rounds - a). With 7 rounds, round 5 gives 7.
    /// </summary>
    internal int GetRoundPosition(int a, bool b, int c, TournamentData.Tournament d, bool e = false, int f = 0, bool g = false)
    {
        int result = a;
        if (result < 0)
        {
            return -1;
        }
        if (g)
        {
            return 23;
        }
        TournamentData.CategoryInfo bi = this.Categories[(int)d.Category];
        bool flag = d.Draw[c] >= 64 && bi.bvw != TournamentData.BankMode.bpd;
        // In bpd banks or with e, the round count comes from Brackets rather than from the
        // tournament's NbRound, and with e the 64-draw test uses the bracket's Phase.
        int num = (bi.bvw == TournamentData.BankMode.bpd || e) ? this.Brackets[b ? 1 : 0].NbRound : d.NbRound[c];
        if (e)
        {
            flag = (this.Brackets[b ? 1 : 0].Phase >= 64);
        }
        if (b)
        {
            if ((bi.bvw == TournamentData.BankMode.bpd || e) && result == 1)
            {
                result = TournamentData.ConsolationCode;
            }
            else if (result == 0)
            {
                result = 12;
            }
            else
            {
                result = 15 - result;
                if (e)
                {
                    result += num;
                }
                else
                {
                    result += bi.Qualif[c].NbRound;
                }
            }
        }
        else if (!e && result == 1 && f == 1)
        {
            result = 14;
        }
        else if (!e && bi.Group != 0 && num - result <= 0 && result < 7)
        {
            // Group categories shift rounds at or past the round count into the group stage. With
            // a draw of 8 (num2 = 2), 3 rounds and round 3, the code is 9 - 2 = 7.
            int num2 = d.Draw[c] / 2 - 2;
            result = 9 - (num + num2 - result);
        }
        else if (result > 3 + (flag ? 1 : 0) && result <= 7)
        {
            result = 9 - (num - result);
        }
        else if (result == -1)
        {
            result = 11;
        }
        return result;
    }

    internal void UpdateRankingSeed(ResourceHandle.CommandArgs a)
    {
        // Arguments 0 and 1 are reduced to 0 or 1 and pick the grid cell. A nonzero argument 3
        // leaves the value unchanged. Argument 4 picks the tour kind, clamped to 0..1.
        int num = a.hsj.fpg(0) & 1;
        int num2 = a.hsj.fpg(1) & 1;
        int num3 = a.hsj.fpg(3);
        TourKind en = (TourKind)((sbyte)Mathf.Clamp(a.hsj.fpg(4), 0, 1));
        if (num3 != 0)
        {
            return;
        }
        // In the 1/1 cell each row points to a DrawSlot, and the scan ends at the first row with
        // no slot or no players, capped at 200 rows. The first slot that includes a human gives
        // its row, rounded down to a multiple of argument 2, so row 23 with step 10 gives 20. If
        // no human is found the value is 0.
        if (num == 1 && num2 == 1)
        {
            int num4;
            for (num4 = 0; num4 < 200; num4++)
            {
                if (this.DrawResultsTable[0][num4].Grid[(int)((sbyte)en)][num][num2] == -1)
                {
                    num4 = 200;
                    break;
                }
                TournamentData.DrawSlot br = this.DrawSlots[(int)((sbyte)en)][(int)this.DrawResultsTable[0][num4].Grid[(int)((sbyte)en)][num][num2]];
                if (br.Wins == -1 || br.Losses == -1)
                {
                    num4 = 200;
                    break;
                }
                if (this.IsHuman((int)br.Wins) || this.IsHuman((int)br.Losses))
                {
                    int num5 = a.hsj.fpg(2);
                    a.hsj.fpl((double)(num4 - num4 % num5), -1);
                    break;
                }
            }
            if (num4 == 200)
            {
                a.hsj.fpl(0.0, -1);
                return;
            }
        }
        else
        {
            // Other cells hold player indices directly, and the scan covers EntryLimit rows with
            // the same rounding and the same 0 fallback.
            int num6 = 0;
            while (num6 < this.EntryLimit)
            {
                int num7 = (int)this.DrawResultsTable[0][num6].Grid[(int)((sbyte)en)][num][num2];
                if (this.IsHuman(num7))
                {
                    int num8 = a.hsj.fpg(2);
                    a.hsj.fpl((double)(num6 - num6 % num8), -1);
                    break;
                }
                num6++;
            }
            if (num6 == this.EntryLimit)
            {
                a.hsj.fpl(0.0, -1);
            }
        }
    }

    internal void PickNextRankedOpponent(ResourceHandle a, ref int b, int c, ref bool d, ref int e)
    {
        // Argument -1 is the current player. Argument 3 picks the competition, where 2 counts as
        // 0, and argument 4 picks the ranking column. With argument 6 set, the loop keeps stepping
        // past players whose DisplayFlag is off. The sign of c sets the direction.
        ResourceHandle.CommandArgs @f = a.hth[b];
        int num = @f.hsj.fpg(-1);
        int num2 = @f.hsj.fpg(3);
        int num3 = @f.hsj.fpg(4);
        bool flag = @f.hsj.fpi(6);
        int num4 = num;
        int num5 = -1;
        bool flag2 = true;
        if (num2 == 2)
        {
            num2 = 0;
        }
        TourKind en = (TourKind)((sbyte)Mathf.Clamp(@f.hsj.fpg(5), 0, 1));
        TournamentData.MatchMode bf = (TournamentData.MatchMode)((@f.hsj.joe > 7) ? @f.hsj.fpg(7) : 0);
        this.bau(en, 0, num2, num3, -1);
        int num6;
        int num7;
        // The loop stops once a displayed player is reached, the player is unchanged from the
        // start of the pass, or the walk returns to the starting player.
        do
        {
            num6 = num;
            // Order-list mode works on positions: the current player is turned into its position
            // (or 0 if absent), Localizer.dbr steps the value, and the new position is mapped back
            // through the same list.
            if (bf == TournamentData.MatchMode.bug || (this.ActiveOrderCount >= 0 && (num2 != 1 || num3 != 1)))
            {
                int num8 = (this.ActiveOrderCount >= 0) ? this.ActiveOrderCount : this.NbOrderSlots;
                short[] conflit = (this.ActiveOrderCount >= 0) ? this.ActiveOrderIndices : this.OrderIndices;
                int i;
                for (i = 0; i < num8; i++)
                {
                    if (conflit[i] == num)
                    {
                        break;
                    }
                }
                num = ((i < num8) ? i : 0);
                @f.hsj.fpl((double)num, -1);
                Localizer.dbr(a, ref b, c, ref d, ref e);
                num = @f.hsj.fpg(-1);
                Assert.IsTrue(num >= 0 && num < num8, string.Empty);
                num = conflit[num];
            }
            else if (num2 == 1 && num3 == 1)
            {
                Assert.IsTrue(!flag, string.Empty);
                int pos = this.GetPlayer(num).Compet[num2].Rank[(int)((sbyte)en)][num3].Pos;
                int pos2 = this.GetPlayer(num).Compet[num2].Rank[(int)((sbyte)en)][0].Pos;
                int j;
                int num9 = -1;
                int num10 = -1;
                for (j = 0; j < this.EntryLimit; j++)
                {
                    int num11 = (int)this.ActiveIndices[j];
                    Assert.IsTrue(num11 != -1, string.Empty);
                    PlayerState fn = this.GetPlayer(num11);
                    TournamentData.PlayerRank bm = fn.Compet[num2].Rank[(int)((sbyte)en)][num3];
                    TournamentData.PlayerRank bm2 = fn.Compet[num2].Rank[(int)((sbyte)en)][0];
                    if (!(en == TourKind.Junior && !this.sb(num11).Junior))
                    {
                        if (bm.Pos != -1 || pos == -1)
                        {
                            if (c >= 0)
                            {
                                if (pos == -1)
                                {
                                    if (bm.Pos == -1 && bm2.Pos > pos2 && (num10 == -1 || bm2.Pos < num10))
                                    {
                                        num9 = num11;
                                        num10 = bm2.Pos;
                                    }
                                }
                                else if ((bm.Pos > pos || (bm.Pos == pos && num11 > num)) && (num10 == -1 || bm.Pos < num10 || (bm.Pos == num10 && num11 < num9)))
                                {
                                    num9 = num11;
                                    num10 = bm.Pos;
                                }
                            }
                            else if (pos == -1)
                            {
                                if (bm.Pos == -1 && bm2.Pos < pos2 && (num10 == -1 || bm2.Pos > num10))
                                {
                                    num9 = num11;
                                    num10 = bm2.Pos;
                                }
                            }
                            else if ((bm.Pos < pos || (bm.Pos == pos && num11 < num)) && (num10 == -1 || (bm.Pos > num10 || (bm.Pos == num10 && num11 > num9))))
                            {
                                num9 = num11;
                                num10 = bm.Pos;
                            }
                        }
                    }
                }
                // When nothing is found in that direction, the choice wraps around to the first
                // unranked entry or the top of the grid going forward, or to the last grid row
                // going backward. Junior mode limits these fallbacks to junior players.
                if (num9 == -1)
                {
                    if (c >= 0)
                    {
                        if (pos != -1)
                        {
                            for (j = 0; j < this.EntryLimit; j++)
                            {
                                int num12 = (int)this.DrawResultsTable[0][j].Grid[(int)((sbyte)en)][num2][0];
                                if (en != TourKind.Junior || this.sb(num12).Junior)
                                {
                                    if (this.GetPlayer(num12).Compet[1].Rank[(int)((sbyte)en)][num3].Pos == -1)
                                    {
                                        num9 = num12;
                                        break;
                                    }
                                }
                            }
                        }
                        if (num9 == -1)
                        {
                            if (this.DrawResultsTable[0][0].Grid[(int)((sbyte)en)][num2][num3] != -1)
                            {
                                TournamentData.DrawSlot br = this.DrawSlots[(int)((sbyte)en)][(int)this.DrawResultsTable[0][0].Grid[(int)((sbyte)en)][num2][num3]];
                                num9 = Mathf.Min((int)br.Wins, (int)br.Losses);
                            }
                            else
                            {
                                num9 = Mathf.Min((int)this.DrawResultsTable[0][0].Grid[(int)((sbyte)en)][num2][0], (int)this.DrawResultsTable[0][1].Grid[(int)((sbyte)en)][num2][0]);
                                if (en == TourKind.Junior)
                                {
                                    for (j = 0; j < this.EntryLimit; j++)
                                    {
                                        int num13 = (int)this.DrawResultsTable[0][j].Grid[(int)((sbyte)en)][num2][0];
                                        if (this.sb(num13).Junior)
                                        {
                                            num9 = j;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        for (j = 0; j < this.EntryLimit; j++)
                        {
                            int num14 = (int)this.ActiveIndices[j];
                            if (!(en == TourKind.Junior && !this.sb(num14).Junior))
                            {
                                int pos3 = this.GetPlayer(num14).Compet[1].Rank[(int)((sbyte)en)][num3].Pos;
                                if (pos != -1 && pos3 == -1)
                                {
                                    break;
                                }
                                if (num10 == -1 || pos3 > num10)
                                {
                                    num9 = num14;
                                    num10 = pos3;
                                }
                            }
                        }
                        if (j < this.EntryLimit)
                        {
                            num9 = (int)this.DrawResultsTable[0][this.EntryLimit - 1].Grid[(int)((sbyte)en)][num2][0];
                            if (en == TourKind.Junior)
                            {
                                for (j = this.EntryLimit - 1; j >= 0; j--)
                                {
                                    int num15 = (int)this.DrawResultsTable[0][j].Grid[(int)((sbyte)en)][num2][0];
                                    if (this.sb(num15).Junior)
                                    {
                                        num9 = j;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                Assert.IsTrue(num9 != -1, string.Empty);
                num = num9;
            }
            else
            {
                // Otherwise the player's stored Index is stepped by Localizer.dbr, clamped to
                // NbRoundsLimit and mapped through the grid. The loop breaks if a later pass
                // returns to the first grid result.
                num = this.GetPlayer(num).Compet[num2].Rank[(int)((sbyte)en)][num3].Index;
                if (num == -1)
                {
                    Assert.IsTrue(false, string.Empty);
                    num = (int)this.DrawResultsTable[0][0].Grid[(int)((sbyte)en)][num2][num3];
                }
                @f.hsj.fpl((double)num, -1);
                Localizer.dbr(a, ref b, c, ref d, ref e);
                num = @f.hsj.fpg(-1);
                Assert.IsTrue(num >= 0 && num < this.NbRoundsLimit, string.Empty);
                num = Mathf.Clamp(num, 0, this.NbRoundsLimit);
                num = (int)this.DrawResultsTable[0][num].Grid[(int)((sbyte)en)][num2][num3];
                if (flag2)
                {
                    num5 = num;
                    flag2 = false;
                }
                else if (num == num5)
                {
                    break;
                }
            }
            num7 = num;
        }
        while (flag && !this.GetPlayer(num7).Compet[0].DisplayFlag && num7 != num4 && num7 != num6);
        @f.hsj.fpl((double)num, -1);
    }

    internal int CountMatchesBefore(int a, int b = 53)
    {
        int num = 0;
        // The shift count is NbRound - 1 because - binds tighter than <<. A 5-round bracket gives
        // 16.
        int num2 = 1 << this.Brackets[0].NbRound - 1;
        for (int i = 0; i < this.TournamentCount; i++)
        {
            TournamentData.Tournament bh = this.SelectBank(i);
            // The scan stops at the first tournament in week b or later, or at index a, so only
            // earlier entries before any such tournament count. Each counts as one match.
            if (bh.Week >= b)
            {
                break;
            }
            if (i >= a)
            {
                break;
            }
            num++;
            TournamentData.CategoryInfo bi = this.Categories[(int)bh.Category];
            if (bi.bvw == TournamentData.BankMode.bpd)
            {
                // Team-format tournaments (bpd) add the rest of their matches. With 5 main rounds
                // and DavisRound 0 that is 15 more, 16 in total. Otherwise the count comes from
                // the second bracket's depth and is halved before its final round.
                if (bh.DavisRound == 0 || bh.DavisRound > this.Brackets[1].NbRound)
                {
                    num += (1 << this.Brackets[0].NbRound - bh.DavisRound - 1) - 1;
                }
                else
                {
                    int num3 = num2 << this.Brackets[1].NbRound - bh.DavisRound;
                    if (bh.DavisRound < this.Brackets[1].NbRound)
                    {
                        num3 >>= 1;
                    }
                    num += num3 - 1;
                }
            }
        }
        return num;
    }

    internal int GetMatchCount(ResourceHandle.CommandArgs a)
    {
        // Argument 0 sets the draw mode, which stays stored in CurrentDraw. Mode bpd always counts
        // 1.
        this.CurrentDraw.Mode = (TournamentData.DrawMode)a.hsj.fpg(0);
        int num = Mathf.Clamp(a.hsj.fpg(1), 0, 1);
        int num2 = a.hsj.fpg(3);
        TourKind en = (TourKind)((sbyte)Mathf.Clamp(a.hsj.fpg(2), -1, 1));
        int num3 = 0;
        if (this.CurrentDraw.Mode == TournamentData.DrawMode.bpd)
        {
            a.hsj.fpl(1.0, -1);
            return 1;
        }
        if ((int)this.CurrentDraw.Mode == 0)
        {
            // Mode 0 counts over all 45 bracket slots of the chosen column, optionally filtered by
            // tour kind. bpd banks count their draw divided by 2 in column 1 or by 8 in column 0,
            // and other banks count 1.
            for (int i = 0; i < 45; i++)
            {
                TournamentData.Bracket currentview = this.Brackets2[i][num];
                if (currentview.BnkNum != -1)
                {
                    TournamentData.CategoryInfo bi = this.Categories[(int)this.Tournaments[(int)currentview.BnkNum].Category];
                    if (en == TourKind.Any || bi.Tour == en)
                    {
                        if (bi.bvw == TournamentData.BankMode.bpd)
                        {
                            num3 += currentview.Draw / ((num == 1) ? 2 : 8);
                        }
                        else
                        {
                            num3++;
                        }
                    }
                }
            }
            a.hsj.fpl((double)num3, -1);
            return num3;
        }
        // Every other mode is stored as bpc. It counts matches for the whole year when the stored
        // year index is past argument 3, and otherwise through the current week.
        this.CurrentDraw.Mode = TournamentData.DrawMode.bpc;
        if (this.Calendar.YearIndex > num2)
        {
            num3 = this.CountMatchesBefore(this.TournamentCount, 53);
        }
        else
        {
            num3 = this.CountMatchesBefore(this.TournamentCount, this.Calendar.Week + 1);
        }
        a.hsj.fpl((double)num3, -1);
        return num3;
    }

    /// <summary>
    /// Walks the slots in the same order as GetMatchCount and returns the running count when the
    /// slot with bank argument 1 and the matching qualifier flag is reached, adding argument 0 for
    /// bpd banks. Only a match writes its value back with fpl, and every other path returns -1.
    /// </summary>
    internal int FindBankMatch(ResourceHandle.CommandArgs a)
    {
        int num = a.hsj.fpg(0);
        int champ = a.hsj.fpg(1);
        this.CurrentDraw.Mode = (TournamentData.DrawMode)a.hsj.fpg(2);
        int num2 = Mathf.Clamp(a.hsj.fpg(3), 0, 1);
        bool qualif = a.hsj.fpi(4);
        TourKind en = (TourKind)((sbyte)Mathf.Clamp(a.hsj.fpg(5), -1, 1));
        int num3 = 0;
        if (this.CurrentDraw.Mode == TournamentData.DrawMode.bpd)
        {
            a.hsj.fpl(0.0, -1);
            return 0;
        }
        if ((int)this.CurrentDraw.Mode == 0)
        {
            for (int i = 0; i < 45; i++)
            {
                TournamentData.Bracket currentview = this.Brackets2[i][num2];
                if (currentview.BnkNum != -1)
                {
                    TournamentData.CategoryInfo bi = this.Categories[(int)this.Tournaments[(int)currentview.BnkNum].Category];
                    if (currentview.BnkNum == champ && currentview.Qualif == qualif)
                    {
                        if (bi.bvw == TournamentData.BankMode.bpd)
                        {
                            num3 += num;
                        }
                        a.hsj.fpl((double)num3, -1);
                        return num3;
                    }
                    if (en == TourKind.Any || bi.Tour == en)
                    {
                        if (bi.bvw == TournamentData.BankMode.bpd)
                        {
                            num3 += currentview.Draw / ((num2 == 1) ? 2 : 8);
                        }
                        else
                        {
                            num3++;
                        }
                    }
                }
            }
            return -1;
        }
        this.CurrentDraw.Mode = TournamentData.DrawMode.bpc;
        return -1;
    }
}
