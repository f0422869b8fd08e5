internal partial class PlayerController : ActorBase
{
	/// <summary>
	/// When the car is retired and ExtraLift is nonzero, Grip is reduced by a penalty that grows
	/// with ExtraLift and with how far ReferenceHeight sits below FixedConst.hlg. The penalty is
	/// capped at FixedConst.hlg before being subtracted, so the reduction cannot exceed that cap.
	/// Otherwise Grip is returned unchanged. SimulateRace reads this once as the target speed of
	/// its acceleration phase.
	/// </summary>
	internal Fixed GetMaxSpeed()
	{
		if (Car.IsRetired && ExtraLift != 0)
		{
			Fixed penalty = ExtraLift * FixedConst.cyk(16);
			penalty += MathUtil.Max(FixedConst.hlc, FixedConst.cyk(10) * (FixedConst.hlg - ReferenceHeight) << 1);
			return Grip * (FixedConst.hld - MathUtil.Min(penalty, FixedConst.hlg));
		}
		return Grip;
	}

	/// <summary>
	/// Grows linearly with value. SimulateRace divides the result for BaseHeight by Grip to get the
	/// first segment threshold.
	/// </summary>
	internal Fixed GetAccelBase(Fixed value)
	{
		return FixedConst.cyk(150) + value * FixedConst.cyk(75);
	}

	/// <summary>
	/// Both outputs carry the same +9 offset on different slopes. The upper rate is then scaled by
	/// Game.ForehandAnim and floored at 9, so it never drops below 9 even when ForehandAnim is zero
	/// or negative.
	/// </summary>
	internal void ComputeRates(Fixed input, out Fixed low, out Fixed high)
	{
		low = input * FixedConst.cyk(100) + 9;
		high = input * FixedConst.cyk(120) + 9;
		high = MathUtil.Max(new Fixed(9), high * Game.ForehandAnim);
	}

	internal void UpdateStrategy()
	{
		// Reads the other side's entry, because (ActiveSide + 1) & 1 flips 0 and 1.
		bool serving = Game.PlayerActive[(ActiveSide + 1) & 1];
		// Which Game.Players entry is passed as the opponent depends on that flag: ActiveSide ^ 1
		// when it is set, and (ActiveSide & 1) ^ 1 when it is not. The flag also selects mode 1 or
		// mode 0 of GetEffectiveStat.
		recoveryRate = GetEffectiveStat(serving ? 1 : 0, ModifierTable, 0, Game.Players[serving ? ActiveSide ^ 1 : (ActiveSide & 1) ^ 1], true);
		Fixed band = ScaledBand(BalanceConfig.efk, false);
		baseDrag = FixedConst.cyk(150) - band * FixedConst.cyk(75);
		sprintLimit = MathUtil.cxc(FixedConst.hlc, FixedConst.cyk(10), (band - FixedConst.cyk(50)) * 2);
		pushForce = 0;
		effortRatio = 0f;
		// The effort term is only added outside doubles and when staminaState.vu is non-negative.
		// A higher fso.Skill[29] shrinks it, because that skill sits in the divisor.
		if (!Game.IsDoublesPair && staminaState.vu >= 0)
		{
			float deficit = (1f - staminaState.ToFloat()) * 50f;
			effortRatio = deficit / (fso.Skill[29] + 50f);
			effortRatio *= 5f;
		}
		// Push force only applies when previousStats[29] is below Game.Gravity. It is clamped to
		// pushLimit before pushBonus is added, and the final value also feeds effortRatio.
		if (previousStats[29] < Game.Gravity)
		{
			pushForce = MathUtil.Min(pushLimit, (Game.Gravity - previousStats[29]) * FixedConst.hle);
			pushForce += pushBonus;
			effortRatio += pushForce.ToFloat() * 100f;
			// Halved when this side has fewer double faults than the other side. The halving comes
			// after effortRatio has already used the full value.
			if (Game.DoubleFaults[ActiveSide & 1] < Game.DoubleFaults[(ActiveSide & 1) ^ 1])
			{
				pushForce >>= 1;
			}
		}
	}

	/// <summary>
	/// Decays Tuning by the push and corner forces and snapshots the result. It then derives the
	/// derived stats (StartX, Patience, Grip, BaseHeight, stride and kick terms) and calls
	/// UpdateRates. Finally it runs a self-contained simulated run that fills Segments,
	/// finishSplit, CurrentSegment and endSplit, then restores every field it touched.
	/// </summary>
	internal void SimulateRace()
	{
		if (CGame.DebugMode && Car.Soul == SoulKind.Human)
		{
			pushForce = 0;
			effortRatio = 0f;
		}
		else
		{
			// Each stat loses a fraction of itself equal to pushForce times its weight. With a
			// product of 0.1, a stat of 80 drops to 72.
			for (int i = 0; i < 42; i++)
			{
				Fixed loss = Tuning[i] * pushForce * WeightTable[i];
				Tuning[i] -= loss;
			}
		}
		if (!CGame.DebugMode || Car.Soul != SoulKind.Human)
		{
			if (cornerForce != 0)
			{
				for (int j = 0; j < 42; j++)
				{
					// Corner loss only hits stats that have a positive weight in row 0 of
					// SkillTable.
					if (TournamentData.SkillTable[0, j] > 0)
					{
						Fixed cornerLoss = Tuning[j] * cornerForce * WeightTable[j];
						Tuning[j] -= cornerLoss;
					}
				}
			}
		}
		// The snapshot is taken after both decays, so it holds the post-loss values.
		for (int k = 0; k < 42; k++)
		{
			statsSnapshot[k] = Tuning[k];
		}
		UpdateEnergySaving();
		StartX = FixedConst.cyk(10);
		if (Gains[32] != 0)
		{
			StartX -= FixedConst.cyk(5);
		}
		for (int l = 0; l < 3; l++)
		{
			StartX += (previousStats[l] - previousStats[3 + l]) * FixedConst.hle / FixedConst.cyk(45);
		}
		// StartX is rebuilt from the asymmetry between previousStats[0..2] and
		// previousStats[3..5], starting from a base that is lowered when Gains[32] is set.
		StartX = MathUtil.cxb(StartX) * MathUtil.cwy(MathUtil.cwo(StartX));
		StartX *= Gains[30];
		// High-level computer players get zero Patience and tirednessTerm. Everyone else derives
		// Patience from Tuning[20] plus a per-style bonus from styleBonus, indexed by the style's
		// byte value.
		if (Car.Level >= 5 && Car.Soul == SoulKind.Computer)
		{
			Patience = 0;
			tirednessTerm = 0;
		}
		else
		{
			int bonus = styleBonus[(int)(byte)fso.Style];
			Patience = (Tuning[20] + FixedConst.cyk(50)) / 25 + 1 + bonus;
			tirednessTerm = 1 + FixedConst.cyk(150) * ScaledBand(BalanceConfig.efb, false);
		}
		Fixed gravityBand = ScaledBandGravity(BalanceConfig.efa, false);
		Grip = MathUtil.cxc((Fixed)20, (Fixed)31, gravityBand) / FixedConst.cyk(360);
		accelBase = MathUtil.cxc((Fixed)3, (Fixed)2, gravityBand);
		BaseHeight = (ScaledBandGravity(BalanceConfig.efa, false) + ScaledBandGravity(BalanceConfig.efc, false)) * FixedConst.cyk(50);
		// The two branches use different centre and clamp values for Gains[33]: 155, 40 and 35
		// when Gravity is set, and 170, 45 and 30 otherwise.
		if (Gravity != 0)
		{
			BaseHeight += FixedConst.cym(65) * (1 - 2 * MathUtil.Min(Gains[33] - 155, (Fixed)40) / 35);
		}
		else
		{
			BaseHeight += FixedConst.cym(65) * (1 - 2 * MathUtil.Min(Gains[33] - 170, (Fixed)45) / 30);
		}
		// Only computer players get level-based grip changes, stride and kick interpolation and a
		// RecalculateMoveSpeed call. Human players just get Scale 1.
		if (Car.Soul == SoulKind.Computer)
		{
			ActionCode = 0;
			if (Car.Level >= 2)
			{
				Grip *= 1 - FixedConst.cyl(10 * (Car.Level + Aggression - 2));
			}
			else if (Car.Level == 0)
			{
				Grip += (1 - Aggression) * 2;
			}
			Scale = InterpolateByLevel(strideTableA);
			strideRemainder = InterpolateByLevel(strideTableB);
			Fixed strideAdjust = (Tuning[33] - 80) * FixedConst.hle * FixedConst.cyk(130);
			Fixed strideCap = ((strideRemainder < FixedConst.cyk(15)) ? (strideRemainder * FixedConst.cym(667)) : FixedConst.cyk(10));
			strideRemainder -= MathUtil.cxc(FixedConst.hlc, strideCap, strideAdjust);
			kickFactor = InterpolateByLevel(kickTableA);
			kickRemainder = InterpolateByLevel(kickTableB);
			RecalculateMoveSpeed();
		}
		else
		{
			Scale = 1;
		}
		// UpdateRates must run after Tuning has decayed, because it reads Tuning[19], [20], [21]
		// and [32].
		UpdateRates();
		RearSlip = ExtraLift;
		CaptureAimIkTarget();
		if (CGameSys.m_pCurrent.m_LogGameplay >= 10)
		{
			UnityEngine.Debug.LogFormat("\tLastReset.{0} - GetAccl: MaxSpeed = {1:g}; Tiredness = {2:g}; AccCoeff = {3:g}; Court->HiDecl = {4:g}\n", ActiveSide, Grip.ToFloat(), ExtraLift.ToFloat(), BaseHeight.ToFloat(), Game.ForehandAnim.ToFloat());
		}
		// From here the method simulates a run in place. It clears the hqt bit in Game.mc, saves
		// position, velocity, Boost2 and OffsetY, and restores all of them after the loop, so the
		// caller's state is left as it was.
		CheatFlags savedFlags = Game.mc;
		Game.mc &= ~CheatFlags.hqt;
		Fixed savedX = this.PosX;
		Fixed savedY = this.PosY;
		Fixed savedVelocityX = Velocity.x;
		Fixed savedVelocityY = Velocity.y;
		Fixed savedBoost = Boost2;
		Fixed savedOffset = OffsetY;
		this.PosX = 0;
		// Boost2 acts as the phase marker. It is positive while accelerating, negative while
		// waiting for Velocity.x to turn negative, and zero while coasting to a stop.
		this.PosY = (Fixed)(Circuit * 1189);
		Velocity.y = 0;
		Velocity.x = 0;
		Boost2 = 1;
		OffsetY = 0;
		Fixed elapsed = 0;
		Fixed maxSpeed = GetMaxSpeed();
		int segmentIndex = 0;
		Fixed threshold = GetAccelBase(BaseHeight) / Grip;
		Fixed segmentStartTime = 0;
		Fixed segmentStartDist = 0;
		Fixed segmentStartSpeed = 0;
		Fixed previousSpeed = 0;
		Fixed previousAccel = 0;
		bool refineDrift = false;
		// Every segment is reset so that stale Drift values don't bypass the first-tick
		// initialisation below.
		for (int i = 0; i < Segments.Length; i++)
		{
			Segments[i].ResetState();
		}
		// The loop only exits from the zero-Boost2 phase, once the value returned by cey is
		// exactly zero.
		while (true)
		{
			Fixed speed = cey(AutoPosFlags.dew, false, 0);
			elapsed += CGameTe.eyq;
			if (Boost2 > 0)
			{
				SpeedSegment segment = Segments[segmentIndex];
				Fixed accel = (speed - previousSpeed) / CGameTe.eyq;
				// On a segment's first tick, Drift takes the measured acceleration. On the next
				// tick it is shifted by half the difference from the new acceleration, and after
				// that it is left alone.
				if (segment.Drift == 0)
				{
					segment.Drift = accel;
					refineDrift = true;
				}
				else if (refineDrift)
				{
					refineDrift = false;
					segment.Drift += (segment.Drift - accel) / 2;
				}
				// Segments 0 to 5 close when speed passes maxSpeed times a threshold that is
				// advanced after each close. The seventh segment (index 6) closes only at full
				// maxSpeed, so Segments needs at least seven entries.
				if (segmentIndex < 6)
				{
					if (speed >= maxSpeed * threshold)
					{
						segment.Time = elapsed - segmentStartTime;
						segment.Dist = MathUtil.cwo(this.PosX) - segmentStartDist;
						segment.RestDistance = speed - segmentStartSpeed;
						segment.Drift2 = segmentStartSpeed;
						segmentStartTime = elapsed;
						segmentStartDist = MathUtil.cwo(this.PosX);
						segmentStartSpeed = speed;
						segment.ComputeLaunchSpeed();
						segment.SolveTrajectory(accel, previousAccel);
						segmentIndex++;
						threshold = MathUtil.cxc(threshold, FixedConst.hld, FixedConst.cyk(50));
					}
				}
				else if (speed >= maxSpeed)
				{
					segment.Time = elapsed - segmentStartTime;
					segment.Dist = MathUtil.cwo(this.PosX) - segmentStartDist;
					segment.RestDistance = speed - segmentStartSpeed;
					segment.Drift2 = segmentStartSpeed;
					segment.ComputeLaunchSpeed();
					segment.SolveTrajectory(accel, previousAccel);
					finishSplit.Time = elapsed;
					finishSplit.Dist = MathUtil.cwo(this.PosX);
					finishSplit.ComputeLaunchSpeed();
					// Clears both the clock and PosX, so the next phase measures from zero.
					elapsed = this.PosX = 0;
					Boost2 = -1;
				}
				previousSpeed = speed;
				previousAccel = accel;
			}
			else if (Boost2 < 0)
			{
				if (Velocity.x < 0)
				{
					CurrentSegment.Time = elapsed;
					CurrentSegment.Dist = MathUtil.cwo(this.PosX);
					CurrentSegment.ComputeLaunchSpeed();
					Velocity.x = Grip;
					elapsed = this.PosX = 0;
					Boost2 = 0;
				}
			}
			else if (speed == 0)
			{
				endSplit.Time = elapsed;
				endSplit.Dist = MathUtil.cwo(this.PosX);
				endSplit.ComputeLaunchSpeed();
				break;
			}
		}
		this.PosX = savedX;
		this.PosY = savedY;
		Velocity.x = savedVelocityX;
		Velocity.y = savedVelocityY;
		Boost2 = savedBoost;
		OffsetY = savedOffset;
		Game.mc = savedFlags;
	}

	/// <summary>
	/// Scales value by the SkillTable weight for this style and index. A positive modifier is added
	/// to the weight, and for indices 14 to 17 the weight is first divided by a lane-bias term. A
	/// negative modifier divides the product instead: value 10, weight 2, modifier -4 gives 20 / 4
	/// = 5. A null modifiers array uses FixedConst.hlc as the modifier.
	/// </summary>
	internal Fixed GetStatValue(Fixed value, int index, int style, Fixed[] modifiers)
	{
		Fixed modifier = ((modifiers != null) ? modifiers[index] : FixedConst.hlc);
		Fixed weight = TournamentData.SkillTable[style, index];
		if (modifier > 0)
		{
			if (index >= 14 && index <= 17)
			{
				weight /= 1 + LaneBiasTable[style] * FixedConst.hlg;
			}
			weight += modifier;
		}
		value *= weight;
		if (modifier < 0)
		{
			value /= -modifier;
		}
		return value;
	}

	internal Fixed GetEffectiveStat(int mode, Fixed[] modifiers, Fixed bonus, PlayerController opponent, bool allStats = true)
	{
		Condition style = fso.Style;
		// Modes 1 and -2 replace the player's style. eil and eim become hn, and every other style
		// becomes eim.
		if (mode == 1 || mode == -2)
		{
			style = ((style == Condition.eil || style == Condition.eim) ? Condition.hn : Condition.eim);
		}
		// Tuning[0..2] and Tuning[3..5] are each scored under their own indices and under the
		// other group's indices. Only the better-summing pairing is kept below.
		Fixed primaryA = GetStatValue(Tuning[0], 0, (byte)style, modifiers) + GetStatValue(Tuning[1], 1, (byte)style, modifiers) + GetStatValue(Tuning[2], 2, (byte)style, modifiers);
		Fixed crossA = GetStatValue(Tuning[0], 3, (byte)style, modifiers) + GetStatValue(Tuning[1], 4, (byte)style, modifiers) + GetStatValue(Tuning[2], 5, (byte)style, modifiers);
		Fixed primaryB = GetStatValue(Tuning[3], 3, (byte)style, modifiers) + GetStatValue(Tuning[4], 4, (byte)style, modifiers) + GetStatValue(Tuning[5], 5, (byte)style, modifiers);
		Fixed crossB = GetStatValue(Tuning[3], 0, (byte)style, modifiers) + GetStatValue(Tuning[4], 1, (byte)style, modifiers) + GetStatValue(Tuning[5], 2, (byte)style, modifiers);
		// In mode 0, an opponent whose Tuning[31] is more than 25 above this player's flattens
		// each pair to its minimum. Beyond a 50-point lead, one side of each pair is additionally
		// scaled by cyk(90).
		if (mode == 0 && opponent != null && opponent.Tuning[31] > Tuning[31] + 25)
		{
			if (opponent.Tuning[31] > Tuning[31] + 50)
			{
				if (primaryA < primaryB)
				{
					primaryB = primaryA;
					primaryA *= FixedConst.cyk(90);
				}
				else
				{
					primaryA = primaryB;
					primaryB *= FixedConst.cyk(90);
				}
				if (crossA < crossB)
				{
					crossB = crossA;
					crossA *= FixedConst.cyk(90);
				}
				else
				{
					crossA = crossB;
					crossB *= FixedConst.cyk(90);
				}
			}
			else
			{
				primaryA = (primaryB = MathUtil.Min(primaryA, primaryB));
				crossA = (crossB = MathUtil.Min(crossA, crossB));
			}
		}
		bool useCross = primaryA + primaryB < crossA + crossB;
		// When Tuning[15] is below Tuning[14], the values at those two indices are swapped before
		// scoring. Each value is therefore weighted under the other's slot.
		bool swapPair = Tuning[15] < Tuning[14];
		Fixed total = (useCross ? (crossA + crossB) : (primaryA + primaryB));
		// The loop covers indices 10 to 26 when allStats is false, or 10 to 41 when it is true.
		// Indices 6 to 9 are never summed.
		int statCount = ((!allStats) ? 27 : 42);
		for (int i = 10; i < statCount; i++)
		{
			Fixed stat = ((swapPair && (i == 15 || i == 14)) ? Tuning[(i == 15) ? 14 : 15] : Tuning[i]);
			total += GetStatValue(stat, i, (byte)style, modifiers);
		}
		if (mode > -1 && opponent != null && opponent.Gains[30] == -1)
		{
			total *= FixedConst.cyk(96);
		}
		total /= 4;
		if (mode == -2)
		{
			total *= FixedConst.cyk(65) + FixedConst.cyk(35) * Tuning[36] * FixedConst.hle;
		}
		else if (mode != 1 && modifiers != null)
		{
			Fixed deficit = (50 - Tuning[18]) * FixedConst.hle;
			Fixed skew = deficit * MathUtil.cwo(modifiers[42]) * modifiers[42];
			total *= 1 + skew * FixedConst.cyk(25);
			bonus *= 1 + skew * FixedConst.cyk(15);
		}
		total += bonus;
		// Negative modes normalise the result by (10000 + bonus) times FixedConst.hle.
		if (mode <= -1)
		{
			total /= (10000 + bonus) * FixedConst.hle;
		}
		return total;
	}

	/// <summary>
	/// Moves Tuning[Game.py] toward 100 by the fraction gain. If gain were 0.25, a stat of 60 would
	/// become 70. Mode 1 halves gain, and Gains[17] rescales it.
	/// </summary>
	internal void ApplyBoost(int mode, int amount, bool doubled)
	{
		Fixed gain = ((doubled ? FixedConst.cyk(2) : FixedConst.cyk(1)) * amount);
		if (mode == 1)
		{
			gain >>= 1;
		}
		gain *= MathUtil.cxc(FixedConst.cyk(80), FixedConst.cyk(120), Gains[17] / 100);
		// A nonzero Game.qq also raises the neighbour on the side of its sign by the full gain.
		// Otherwise both neighbours get half gain, but only within 37 to 41: py 37 raises only 38,
		// and py 41 raises only 40.
		if (Game.qq != 0)
		{
			int target = ((Game.qq < 0) ? (-1) : 1) + Game.py;
			Tuning[target] += (100 - Tuning[target]) * gain;
		}
		else
		{
			if (Game.py > 37)
			{
				int lower = Game.py - 1;
				Tuning[lower] += (100 - Tuning[lower]) * gain / 2;
			}
			if (Game.py < 41)
			{
				int upper = Game.py + 1;
				Tuning[upper] += (100 - Tuning[upper]) * gain / 2;
			}
		}
		Tuning[Game.py] += (100 - Tuning[Game.py]) * gain;
	}

	/// <summary>
	/// Fills rateTable[0..2], which ApplyFatigue indexes by FatigueKind.
	/// </summary>
	internal void UpdateRates()
	{
		Fixed rate = (Tuning[19] - Tuning[20]) * FixedConst.hle;
		if (Gravity != 0)
		{
			rate += FixedConst.cyk(4);
		}
		rateTable[2] = MathUtil.cwx((Fixed)2, rate << 1);
		// Scaled by the tick length CGameTe.eyq over 40, so this rate is per tick.
		rateTable[2] *= CGameTe.eyq * 1 / 40;
		if (HasFlag(ConditionKind.eii))
		{
			rateTable[2] *= FixedConst.cyk(95);
		}
		Fixed recovery = MathUtil.cxc(FixedConst.cyk(875), FixedConst.cyi(20), Tuning[20] * FixedConst.hle);
		rateTable[0] = 1 / (recovery * FixedConst.cyk(50) + FixedConst.cyk(750)) * FixedConst.cyk(5);
		int bonus = styleBonus[(int)(byte)fso.Style];
		recovery *= 1 + new Fixed(bonus) / 10;
		rateTable[1] = 1 / recovery;
		// The balance term is exactly 1 when Tuning[32] equals the average of Tuning[19] and
		// Tuning[21]. It scales rates 0 and 1 up or down from there.
		Fixed balance = 1 + FixedConst.cyk(10) * (Tuning[32] - (Tuning[19] + Tuning[21]) / 2) / 20;
		rateTable[0] *= balance;
		rateTable[1] *= balance;
	}

	internal void ApplyFatigueEvent(GaitKind kind)
	{
		ApplyGait(kind, 1);
	}

	/// <summary>
	/// Looks up height and fatigue gains for this gait from effectTables[1] and effectTables[0] and
	/// applies kind-specific adjustments. Each gain is applied using the average of the curve value
	/// before and after the step. ReferenceHeight is then capped by GetFatigueFactor, fatigue by
	/// GetTirednessCap, and ExtraLift is recomputed from fatigue.
	/// </summary>
	internal void ApplyGait(GaitKind kind, Fixed scale)
	{
		Fixed heightGain = effectTables[1][(int)kind] * scale;
		Fixed fatigueGain = effectTables[0][(int)kind] * scale;
		switch (kind)
		{
		case GaitKind.dbj:
			fatigue = MathUtil.Max(FixedConst.cyk(15), fatigue);
			break;
		case GaitKind.dbi:
		case GaitKind.dbh:
			if (kind == GaitKind.dbi)
			{
				int[] scores = Game.SetScores[Game.CurrentSet2];
				// When the current set's two scores sum to 1, the gains are averaged with the
				// gait-0 entries.
				if (scores[0] + scores[1] == 1)
				{
					heightGain = (heightGain + effectTables[1][0] * scale) >> 1;
					fatigueGain = (fatigueGain + effectTables[0][0] * scale) >> 1;
				}
				heightGain *= 1 + MathUtil.Max(FixedConst.hlc, (1 - ReferenceHeight * 3) * 3);
			}
			fatigueGain *= FixedConst.hld + FixedConst.cyk(10) * MathUtil.cwp((Tuning[20] - Tuning[19]) / 20, FixedConst.hlc, FixedConst.hld);
			break;
		}
		heightGain *= (Game.BallSpeed + 2) / new Fixed(8);
		Fixed before = MathUtil.cxc(FixedConst.hld, FixedConst.cyk(60), ReferenceHeight);
		Fixed after = MathUtil.cxc(FixedConst.hld, FixedConst.cyk(60), ReferenceHeight + heightGain);
		heightGain *= FixedConst.cyk(85);
		fatigueGain *= FixedConst.cyk(90);
		ReferenceHeight = MathUtil.Min(FixedConst.hld, ReferenceHeight + heightGain * (before + after) * FixedConst.cyk(50));
		ReferenceHeight = MathUtil.Min(ReferenceHeight, GetFatigueFactor());
		before = MathUtil.cxc(FixedConst.hld, FixedConst.cyk(50), fatigue);
		after = MathUtil.cxc(FixedConst.hld, FixedConst.cyk(50), fatigue + fatigueGain);
		fatigue += fatigueGain * (before + after) >> 1;
		// Only dbk may leave fatigue below FixedConst.hlc. ApplyFatigue relies on this when it
		// passes dbk.
		if (kind != GaitKind.dbk)
		{
			fatigue = MathUtil.Max(FixedConst.hlc, fatigue);
		}
		fatigue = MathUtil.Min(fatigue, GetTirednessCap());
		// ExtraLift maps fatigueFloor to 1 and fatigueLimit to 0, so the two must differ. Fatigue
		// below the floor gives a value above 1, which cwy then reshapes.
		ExtraLift = MathUtil.Max(FixedConst.hlc, 1 - (fatigue - fatigueFloor) / (fatigueLimit - fatigueFloor));
		if (ExtraLift > 1)
		{
			ExtraLift = MathUtil.cwy(ExtraLift);
		}
	}

	internal Fixed GetTirednessCap()
	{
		return MathUtil.cwy(ReferenceHeight);
	}

	internal void ApplyFatigueKind(FatigueKind kind)
	{
		ApplyFatigue(kind, 1);
	}

	/// <summary>
	/// Returns before changing anything in state yn or difficulty xu. The kind is cast to an index
	/// into rateTable, so it must be 0, 1 or 2.
	/// </summary>
	internal void ApplyFatigue(FatigueKind kind, Fixed amount)
	{
		Fixed heightLoss = FixedConst.cym(70);
		if (Game.oq == GameState.yn || Game.aes == Difficulty2.xu)
		{
			return;
		}
		amount *= rateTable[(int)kind];
		fatigue -= amount;
		ReferenceHeight = MathUtil.Max(FixedConst.hlc, ReferenceHeight - amount * heightLoss);
		// The drain is taken from the scaled amount before the dbq branch overwrites amount.
		Fixed drain = amount * Game.Acceleration;
		// On easy difficulty xp, a small dbq event near the fatigue limit feeds a recovery back
		// through ApplyGait as dbk. Smaller events and lower fatigue give a larger recovery.
		if (kind == FatigueKind.dbq && fatigue < fatigueLimit * FixedConst.cyk(110) && amount < FixedConst.cyk(12) && Game.aes == Difficulty2.xp)
		{
			amount = 1 - amount * 8;
			amount *= 1 - FixedConst.cyk(50) * MathUtil.cwp(fatigue / fatigueLimit, FixedConst.hlc, FixedConst.hld);
			ApplyGait(GaitKind.dbk, amount);
		}
		else if (fatigue < fatigueLimit)
		{
			// Between zero and the limit, ExtraLift falls linearly: fatigue at half of
			// fatigueLimit gives 0.5.
			ExtraLift = MathUtil.Max(FixedConst.hlc, 1 - fatigue / fatigueLimit);
			if (ExtraLift > 1)
			{
				ExtraLift = MathUtil.cwy(ExtraLift);
			}
		}
		else
		{
			ExtraLift = 0;
		}
		drain *= GetStrategy(ModifierKind.EnergySaving) * FixedConst.hle;
		Tuning[24] -= drain;
		Tuning[25] -= drain * FixedConst.cyk(33);
	}

	/// <summary>
	/// Copies viewPosition and viewRotation onto both frp.SlotThird.fh and this object's
	/// SlotThird.fh, only when the checked references are non-null.
	/// </summary>
	internal void ApplyViewTransform()
	{
		if (frp != null && frp.SlotThird != null && SlotThird.fh != null)
		{
			UnityEngine.Transform targetTransform = frp.SlotThird.fh;
			UnityEngine.Vector3 position = viewPosition;
			SlotThird.fh.localPosition = position;
			targetTransform.localPosition = position;
			UnityEngine.Transform rotationTransform = frp.SlotThird.fh;
			UnityEngine.Quaternion rotation = viewRotation;
			SlotThird.fh.localRotation = rotation;
			rotationTransform.localRotation = rotation;
		}
	}
}
