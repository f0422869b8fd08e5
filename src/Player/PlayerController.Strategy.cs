/*
 * Reads and applies per-player strategy settings, which are two 18-entry sides (F and P). It turns
 * those settings into movement, braking and steering decisions. ParseStrategy fills Strategy and
 * DefaultStrategy from text, and ApplyStrategy later copies edited entries into Strategy.
 * ApplyStrategy also recomputes TotalCost from each entry's deviation from its default, plus a
 * change penalty. The rest of the class reads Strategy through GetStrategy when choosing
 * positions. ComputePitTime projects where the car ends up while slowing, and ComputeRemainingTime
 * measures time slack against a seven-segment speed profile. UpdateDriverTarget combines both to
 * set Flagged, the steering state fzv and the direction pair Boost2/OffsetY. ApplyBrakeAdjustment
 * sets PendingForce and zeroes the Countdown that UpdateDriverTarget later consumes.
 */
using System;

internal partial class PlayerController : ActorBase {

    /// <summary>
    /// Accepts an optional "key=" prefix followed by sections that each start with 'F' (side 0) or
    /// 'P' (side 1). Spaces are skipped. An 'F' or 'P' met later switches section and restarts its
    /// index at 0, so "F.. P.. F.." overwrites the first F values. Strategy is always written. The
    /// parallel copy goes to DefaultStrategy when storeAsDefault is set, otherwise it is pushed
    /// into StrategyEntries through cjx.
    /// </summary>
    internal void ParseStrategy(string text, bool storeAsDefault = true) {
        // Both sides of both arrays pass through ArrayUtil.cib before the text is checked, so this
        // happens even for empty or "-1" input.
        for (int side = 0; side < Strategy.Length; side++) {
            ArrayUtil.cib<int>(Strategy[side]);
            ArrayUtil.cib<int>(DefaultStrategy[side]);
        }
        // Only element 1 of Telemetry.dlx's result is kept, so the key part before '=' has no
        // effect on parsing.
        int equalsIndex = text.IndexOf('=');
        if (equalsIndex >= 0) {
            text = Telemetry.dlx(text, '=')[1];
        }
        if (string.IsNullOrEmpty(text) || text == "-1") {
            return;
        }
        int section;
        int count = 0;
        // A first character other than 'F' or 'P' rejects the whole string with a warning and
        // stores nothing further.
        switch (text[0]) {
        case 'F':
            section = 0;
            break;
        case 'P':
            section = 1;
            break;
        default:
            UnityEngine.Debug.LogWarningFormat(
                "Warning: Strategy '{0}' for player '{1}' should start by F or P\n", text,
                fso.Name);
            return;
        }
        // Telemetry.dmn takes position by reference, so each value read moves the cursor past its
        // characters before the loop's own increment.
        for (int position = 1; position < text.Length; position++) {
            if (text[position] == ' ') {
                continue;
            }
            switch (text[position]) {
            case 'F':
                section = 0;
                count = 0;
                break;
            case 'P':
                section = 1;
                count = 0;
                break;
            default:
                // Only indices 0..17 are stored. With 20 values in one section, the first 18 are
                // kept, the 19th (count 18) logs a single warning, and the 20th is dropped
                // silently because count has passed 18.
                if (count < 18) {
                    int value = Strategy[section][count] = Telemetry.dmn(text, ref position);
                    if (storeAsDefault) {
                        DefaultStrategy[section][count] = value;
                    } else {
                        StrategyEntries[section][count].cjx(value);
                    }
                } else if (count == 18) {
                    UnityEngine.Debug.LogWarningFormat(
                        "Warning: too many values in {0} section of Strategy '{1}' for player '{2}' (Max = {3})\n",
                        section == 0 ? 'F' : 'P', text, fso.Name, 18);
                }
                // count keeps growing past 18 so that the warning is not repeated for later
                // surplus values in the same section.
                count++;
                break;
            }
        }
    }

    /// <summary>
    /// In the ClipSet.can mode, only a computer-souled car with a tournament number whose saved
    /// player is Human counts. In every other mode, any soul except None counts.
    /// </summary>
    internal bool IsUserControlled() {
        if (CGame.Saves.cqj == TournamentData.ClipSet.can) {
            return Car.Soul == SoulKind.Computer
                && fso.TourNum != -1
                && CGame.Saves.GetPlayer(fso.TourNum).Human;
        }
        return !(Car.Soul == SoulKind.None);
    }

    /// <summary>
    /// With neither values nor keepCurrent, the UI entries (StrategyEntries via cju) are
    /// snapshotted into StrategyBuffer and compared against Strategy. With keepCurrent and no
    /// values, nothing is copied, but the cost is still recomputed. Returns true when at least one
    /// entry changed and was counted.
    /// </summary>
    internal bool ApplyStrategy(int[][] values = null, bool keepCurrent = false) {
        // ChangedMask is rebuilt on every call, so it only describes differences found by this
        // call.
        ChangedMask = 0L;
        if (values == null && !keepCurrent) {
            values = StrategyBuffer;
            for (int side = 0; side < 2; side++) {
                for (int index = 0; index < 18; index++) {
                    StrategyBuffer[side][index] = StrategyEntries[side][index].cju();
                }
            }
        }
        bool changed = false;
        Fixed previousTotal = TotalCost;
        // TotalCost is rebuilt from PreviousCost, and previousTotal keeps the old value so that
        // the score entry is updated only when the total actually moves.
        TotalCost = PreviousCost;
        for (int side = 0; side < 2; side++) {
            for (int index = 0; index < 18; index++) {
                if (values != null && values[side][index] != Strategy[side][index]) {
                    bool counted = true;
                    Strategy[side][index] = values[side][index];
                    // Some entries need immediate side effects: movement speed, opponent delay
                    // during an active call, energy saving, or the one-shot boost.
                    switch ((ModifierKind)index) {
                    case ModifierKind.bcg:
                        RecalculateMoveSpeed();
                        break;
                    case ModifierKind.ebg:
                        if (Game.CallIndex != 0
                            && (int)Game.oq < 4
                            && ActiveSide == Game.CurrentPlayer) {
                            PlayerController opponent = Game.Players[Game.Receiver];
                            ComputeDelay(opponent);
                            cgi(opponent, true);
                        }
                        break;
                    case ModifierKind.EnergySaving:
                        UpdateEnergySaving();
                        break;
                    case ModifierKind.Reserved:
                        // A nonzero Reserved entry is consumed as a boost. Boost, Tuning[35] and
                        // BoostPoints are set from it and matchRecord, the entry is pushed back to
                        // 0, and in demo mode av the stored strategy value is reset as well. A
                        // zero value is not counted as a change.
                        if (Strategy[side][index] != 0) {
                            Assert.IsTrue(Boost == 0, string.Empty);
                            Boost = Strategy[side][index] / Scale2;
                            StrategyEntries[side][index].cjx(0d);
                            Tuning[35] = MathUtil.Max(FixedConst.hlc, Tuning[35] - matchRecord.GetInt(
                                "XpBoostCost", 0, true));
                            BoostPoints = matchRecord.GetInt("XpBoostNbPoint", 0, true);
                            matchRecord.SetDouble("XpBoostChoice", Strategy[side][index], Telemetry.SaveStore);
                            if (CGameSys.m_DemoMode == DemoMode.av) {
                                Strategy[side][index] = 0;
                            }
                            changed = true;
                        } else {
                            counted = false;
                        }
                        break;
                    }
                    if (counted) {
                        // Shift has lower precedence than +, so the bit number is index + side*32.
                        // For example, side 1, index 3 sets bit 35. Side 0 uses bits 0..17 and
                        // side 1 uses bits 32..49.
                        ChangedMask |= 1L << index + side * 32;
                        // A change to a different index while an earlier change is still pending
                        // costs one PenaltyStep. Repeated edits of the same index do not.
                        if (HasPending && index != (int)fzn) {
                            Penalty += PenaltyStep;
                        }
                        fzn = (ModifierKind)index;
                        LastChangeTime = CGameTe.dao;
                        HasPending = true;
                    }
                }
                // Indices 0 and LastStatIndex are excluded from the cost. Every other index adds
                // its absolute distance from the default, scaled by hle and Weight. Side 1 is
                // included as well.
                if (index != 0 && index != LastStatIndex) {
                    TotalCost += UnityEngine.Mathf.Abs(Strategy[side][index] - DefaultStrategy[side][index]) * FixedConst.hle
                        * Weight;
                }
            }
        }
        // The pending state settles once more than 1500 units of CGameTe.dao pass after the last
        // change. It adds one more PenaltyStep, so a burst of edits always ends with at least one
        // step.
        if (HasPending && CGameTe.dao > LastChangeTime + 1500) {
            Penalty += PenaltyStep;
            HasPending = false;
        }
        TotalCost += Penalty;
        if (TotalCost != previousTotal) {
            // The value shown is capped at 15, while TotalCost itself is not.
            ScoreEntry.cjx(UnityEngine.Mathf.Min(TotalCost.ToFloat(), 15f));
            changed = true;
        }
        if (changed) {
            byc(true, false);
        }
        return !(ChangedMask == 0L);
    }

    /// <summary>
    /// Picks one of two range pairs depending on Game.Ball.bst(). They are -150..500 with the ebh
    /// strategy bonus, or -200..350 with the ebb bonus. The range and bonus go to MathUtil.cxd with
    /// the style offset.
    /// </summary>
    internal Fixed GetBoostPosition() {
        if (Game.Ball.bst()) {
            Fixed bonus = GetStrategy(ModifierKind.ebh) * FixedConst.hle;
            return MathUtil.cxd((Fixed)StyleOffsets[(int)fso.Style], (Fixed)(-150), (Fixed)500, bonus);
        }
        return MathUtil.cxd((Fixed)StyleOffsets[(int)fso.Style], (Fixed)(-200), (Fixed)350, GetStrategy(ModifierKind.ebb) * FixedConst.hle);
    }

    internal Fixed GetOverlapPosition(PlayerController other) {
        // The bonus is multiplied by MathUtil.cwo of itself, then passed with the other car's
        // StartX and ±5 times its DecayRate gain.
        Fixed bonus = GetStrategy(ModifierKind.ebd) * FixedConst.hle;
        return MathUtil.cxd(other.StartX, other.Gains[DecayRate] * 5, -other.Gains[DecayRate] * 5, bonus * MathUtil.cwo(bonus));
    }

    internal bool IsInFinalPhase() {
        return gax == ActionKind.hq || gax == ActionKind.dav || gax == ActionKind.dba
            || gax == ActionKind.dau;
    }

    /// <summary>
    /// Aggression is the weight passed to MathUtil.cxc, the same weight that InterpolateByLevel
    /// uses.
    /// </summary>
    internal Fixed Interpolate(Fixed from, Fixed to) {
        return MathUtil.cxc(from, to, Aggression);
    }

    internal Fixed InterpolateByLevel(Fixed[] table) {
        // Reads entries Level and Level+1, so the table needs at least Car.Level + 2 entries.
        return Interpolate(table[(int)Car.Level], table[Car.Level + 1]);
    }

    /// <summary>
    /// Passing fps as the limit makes limit &gt; fps false in ComputePitTime, so the step count is
    /// never capped here.
    /// </summary>
    internal Fixed ComputeMinTime(out Point3 target, bool useDefaults = false) {
        return ComputePitTime(out target, useDefaults, (Fixed)fps);
    }

    /// <summary>
    /// Projects the car forward while it loses a fixed deceleration every frame of length
    /// CGameTe.eyq. target receives the projected position and the return value is the time taken.
    /// useDefaults replaces the height-based rates with deceleration 7 and threshold 1.
    /// </summary>
    internal Fixed ComputePitTime(out Point3 target, bool useDefaults, Fixed limit) {
        Fixed deceleration;
        Fixed threshold;
        if (!useDefaults) {
            Fixed low;
            Fixed high;
            ComputeHeightLimits(out low, out high);
            Fixed unusedRate;
            ComputeRates(high, out unusedRate, out deceleration);
            threshold = 1 + low * FixedConst.cyk(HalfScale);
        } else {
            deceleration = (Fixed)7;
            threshold = (Fixed)1;
        }
        target = CarPosition;
        deceleration *= CGameTe.eyq;
        // stepLimit is the number of frames that fit in limit. It only applies when limit exceeds
        // fps.
        int stepLimit = (limit / CGameTe.eyq).ToInt();
        Point3 velocity = Velocity;
        Fixed speed = velocity.cns();
        // The number of frames needed is the speed above threshold divided by the per-frame
        // deceleration, passed through MathUtil.cxa.
        int steps = MathUtil.cxa(MathUtil.Max(FixedConst.hlc, speed - threshold) / deceleration);
        Fixed time = steps * CGameTe.eyq;
        int usedSteps = limit > fps ? UnityEngine.Mathf.Min(steps, stepLimit) : steps;
        // The triangular number of the frames used gives the total deceleration taken off over
        // those frames. For example, 4 frames give 4*5>>1 = 10, so the travel factor becomes
        // 4*speed - 10*deceleration.
        int triangle = usedSteps * (usedSteps + 1) >> 1;
        target += velocity
            * MathUtil.Max(FixedConst.hlc, usedSteps * speed - deceleration * triangle)
            * CGameTe.eyq * (Fixed)100;
        // Above the threshold, one extra frame is counted. The last frame's threshold-speed travel
        // is removed only when the run was not truncated by stepLimit and real rates were used.
        if (speed > threshold) {
            time += CGameTe.eyq;
            if (!useDefaults && usedSteps >= steps) {
                target -= velocity * threshold * CGameTe.eyq * (Fixed)100;
            }
        }
        return time;
    }

    /// <summary>
    /// Each kind sets a scale and an offset. The result is written to PendingForce as the
    /// level-interpolated LevelFactors scaled, minus the offset, plus a Tuning[22]-dependent term
    /// scaled the same way.
    /// </summary>
    internal void ApplyBrakeAdjustment(BrakeKind kind) {
        Fixed offset = (Fixed)0;
        Fixed scale = (Fixed)1;
        switch (kind) {
        case BrakeKind.dce:
        default:
            // The style/level/aggression offset applies only when MathUtil.cwo of the anchor's y
            // is under 500. Otherwise the default kind uses scale 1 and offset 0.
            if (MathUtil.cwo(AnchorPosition.y) < 500) {
                offset = StyleFactors[(int)fso.Style] * (Car.Level + Aggression) * CGameTe
                    .eyq;
            }
            break;
        case BrakeKind.dcg:
            scale = FixedConst.cyk(HalfScale);
            break;
        case BrakeKind.dcf:
            scale = FixedConst.cyk(75);
            offset = FixedConst.cym(-25);
            break;
        case BrakeKind.dch:
            scale = FixedConst.cyk(125);
            break;
        case BrakeKind.dci: {
                scale = FixedConst.cyk(HalfScale);
                Fixed gravity = ScaledBandGravity(BalanceConfig.eet, false);
                // spread is twice the gravity's excess over cyk(HalfScale). A negative excess uses
                // 4/(4+...), and a non-negative one uses 1 - spread*cyk(75). Together with a
                // random draw, this feeds the cxc interpolation between cym(-60) and cym(0).
                Fixed spread = (gravity - FixedConst.cyk(HalfScale)) * 2;
                spread = spread < 0 ? 4 / (4 + spread * FixedConst.cyk(MaxSpeedGap))
                    : 1 - spread * FixedConst.cyk(75);
                offset += MathUtil.cxc(FixedConst.cym(-60), FixedConst.cym(0), MathUtil.cwx(CGameTe
                    .NextRandomValue(), spread)) - FixedConst.cym(BaseOffset) + gravity * FixedConst.cym(DecayRate);
                offset += BrakeOffset;
            }
            break;
        case BrakeKind.dcj:
            scale = FixedConst.cyk(HalfScale);
            break;
        }
        PendingForce = InterpolateByLevel(LevelFactors) * scale;
        PendingForce -= offset;
        PendingForce += ((1 - Tuning[22] * FixedConst.hle) * FixedConst.cyk(5) + CGameTe.eyq * FixedConst
            .cyk(HalfScale)) * scale;
        // Zeroing Countdown makes the next UpdateDriverTarget skip its countdown branch until
        // something sets it again.
        Countdown = (Fixed)0;
    }

    /// <summary>
    /// Returns true when no steering is needed or when a wait is still running. Otherwise it sets
    /// Boost2/OffsetY toward target and returns false. quick uses the real-rate projection and
    /// skips both the Flagged test and the small-value dead zone.
    /// </summary>
    internal bool UpdateDriverTarget(Point3 target, bool quick = false, int stepOffset = 0) {
        // Flagged (or AimMode equal to fps) makes AimMode authoritative. Otherwise DefaultIndex is
        // used, and stepOffset moves the aim earlier.
        int aim = Flagged || AimMode == fps ? AimMode : DefaultIndex;
        aim -= stepOffset;
        Point3 projected;
        // The projection horizon is aim-1 frames (at least 1), or the uncapped fps when aim equals
        // fps. Real rates are used only when quick is set.
        ComputePitTime(out projected, !quick, aim != fps
            ? UnityEngine.Mathf.Max(1, aim - 1) * CGameTe.eyq : new Fixed(fps));
        // Flagged is raised when the braking plan leaves no remaining time and cbw() agrees. It is
        // only checked on the unshifted, non-quick call.
        if (stepOffset == 0 && !quick && aim != fps) {
            Fixed exitSpeed;
            Point3 minTarget;
            ComputeMinTime(out minTarget, false);
            if (ComputeRemainingTime(ref target, (aim - 1) * CGameTe.eyq, ref minTarget,
                out exitSpeed, BrakeMode.fmi) <= 0 && cbw()) {
                Flagged = true;
            }
        }
        Fixed speed = Velocity.cnq();
        Point3 delta = target - projected;
        Fixed distance = delta.cnq();
        Fixed tolerance = (Fixed)BaseMultiplier;
        Fixed low;
        Fixed high;
        ComputeHeightLimits(out low, out high);
        // At low speed the arrival tolerance doubles, so a slow car counts as arrived from twice
        // as far.
        if (speed <= GetAccelBase(low)) {
            tolerance *= 2;
        }
        // Near the target (or while stretching), steering stops (0) only if both velocity
        // components are within the per-AutoPos limits. Otherwise it is dfd.
        if (distance < tolerance || m_Stretching) {
            fzv = MathUtil.cwo(Velocity.x) <= MaxX[(int)Car.AutoPos] &&
                MathUtil.cwo(Velocity.y) <= MaxY[(int)Car.AutoPos]
                ? 0 : SteerState.dfd;
        } else if (m_Sliding) {
            fzv = SteerState.dfc;
        } else if ((int)fzv != 0 || distance >= BaseMultiplier * FixedConst.cyk(MaxSpeedGap)) {
            fzv = SteerState.dfa;
            if (aim != fps && (projected - target) * (CarPosition - target) < 0) {
                fzv = SteerState.dfc;
            }
        }
        // waitTime depends on animation, vertical gap and target depth. It is compared in
        // milliseconds below against the last attempt.
        Fixed waitTime = FixedConst.cyk(DecayRate);
        if (Behavior.Anim == AnimState.ya) {
            waitTime = MathUtil.cwo(AnchorPosition.y) >= 1189 ? FixedConst.cyk(20) : FixedConst.cyk(5);
        } else if (MathUtil.cwo(target.y - projected.y) > 350) {
            if (Behavior.Anim == AnimState.yz || Behavior.Anim == AnimState.yw) {
                waitTime = FixedConst.cyk(7);
            } else {
                waitTime = FixedConst.cyk(BonusRate);
            }
        } else if (MathUtil.cwo(target.y) < 600) {
            waitTime = FixedConst.cyk(DivisorB);
        }
        if ((int)fzv == 0 || fzv == SteerState.dfb) {
            return true;
        }
        if (!quick && bhz == CarClass.den && CGameTe.dao - LastAttemptTime <= waitTime * 1000) {
            return true;
        }
        // While Countdown runs, target.y is held at the car's own y, unless player state 3 is 8 or
        // 5 and the car is already 200 or more ahead along Circuit. When it expires, it is rearmed
        // and may start PendingAnim early by the aim horizon.
        if (Countdown > 0 && stepOffset == 0) {
            Countdown -= CGameTe.eyq;
            if (Countdown > 0) {
                bool holdDepth = Game.PlayerStates[3] == 8 || Game.PlayerStates[3] == 5;
                if (!holdDepth || (PosY - target.y) * Circuit < 200) {
                    target.y = this.PosY;
                }
            } else {
                Countdown = cbv() ? FixedConst.hlc : FixedConst.cym(1);
                if (bhz == CarClass.Locked && aim != fps
                    && (int)Behavior.Anim < HalfScale && PendingAnim != AnimState.None) {
                    Fixed startOffset = dah[(int)PendingAnim].Infos[0] - (aim - 1) * CGameTe.eyq;
                    Behavior.Begin(PendingAnim, true, -startOffset, AnimState.Default);
                }
            }
        }
        // Components under 5 are zeroed in the non-quick case, so tiny corrections do not cause
        // jitter.
        Boost2 = target.x - projected.x;
        OffsetY = -(target.y - projected.y);
        if (!quick) {
            if (MathUtil.cwo(Boost2) < 5) {
                Boost2 = (Fixed)0;
            }
            if (MathUtil.cwo(OffsetY) < 5) {
                OffsetY = (Fixed)0;
            }
        }
        if ((bool)Boost2 || (bool)OffsetY) {
            // Both components are divided by half of MathUtil.cwy of their squared sum taken via
            // cwt. This is skipped when both are zero, which avoids dividing by zero.
            Fixed length = MathUtil.cwy(MathUtil.cwt(Boost2) + MathUtil.cwt(OffsetY)) >> 1;
            Boost2 /= length;
            OffsetY /= length;
        }
        return false;
    }

    internal bool IsOvertakeSafe(Fixed from, Fixed to, Fixed gap) {
        // Gaps above Ceiling2 are always rejected before any distance check.
        if (gap > Ceiling2) {
            return false;
        }
        bool forward = from < to;
        // The comparison binds tighter than ^, so this is forward XOR (Circuit*gain > 0). If both
        // are true, the state is 20. If exactly one is, it is LastStatIndex.
        AnimState anim = (AnimState)(forward ^ Circuit * Gains[DecayRate] > 0 ? LastStatIndex : 20);
        return MathUtil.cwo(to - from) < MathUtil.cwo(GetHitOffset(anim).x) + 75 * Aggressiveness;
    }

    /// <summary>
    /// Returns available minus the estimated time to reach target. A positive result is slack and a
    /// negative one is lateness. exitSpeed receives the estimated speed on arrival. Mode fmk also
    /// plans braking to stop at target, and fmj pulls target back to where the car would be when
    /// available runs out.
    /// </summary>
    internal Fixed ComputeRemainingTime(ref Point3 target, Fixed available, ref Point3 origin, out Fixed exitSpeed,
        BrakeMode mode = BrakeMode.fmi) {
        int segment;
        Point3 toOrigin = origin - CarPosition;
        Point3 direction = target - CarPosition;
        direction.z = (Fixed)0;
        exitSpeed = (Fixed)0;
        Fixed distance = direction.cns();
        Fixed along = toOrigin * direction;
        Fixed elapsed = (Fixed)0;
        Fixed timeScale = (Fixed)1;
        Point3 projection = direction * along;
        Fixed low;
        Fixed high;
        ComputeHeightLimits(out low, out high);
        Fixed accel = GetAccelBase(low);
        if (Car.IsRetired) {
            timeScale += FixedConst.cyk(BaseMultiplier) * (ExtraLift - RearSlip);
        }
        // When origin is not ahead along the direction, timing restarts from origin, with a time
        // cost derived from the perpendicular offset and the segment's Acceleration2.
        if (along <= 0) {
            direction = target - origin;
            direction.z = (Fixed)0;
            Fixed offset = projection.cnq();
            elapsed = MathUtil.cwy(2 * offset / (100 * CurrentSegment.Acceleration2)) * timeScale;
            distance = direction.cns();
        } else {
            // If origin is ahead, the current forward speed is matched against the profile. Whole
            // segments below it are skipped, and their time is subtracted, so elapsed starts
            // negative. Their distance is added, so that the walk below can start from rest.
            Fixed covered = (direction * (Velocity * direction)).cnq();
            Point3 lateral = toOrigin - projection;
            direction = target - (CarPosition + lateral);
            direction.z = (Fixed)0;
            distance = direction.cns();
            Fixed spent = (Fixed)0;
            for (segment = 0; segment < 7; segment++) {
                SpeedSegment current = Segments[segment];
                if (current.RestDistance > covered) {
                    break;
                }
                covered -= current.RestDistance;
                spent += current.Time;
                distance += current.Dist;
            }
            // Inside the partial segment, the time already spent is solved from Drift,
            // Acceleration and the leftover covered value. Segment 6 is exempt from the range
            // asserts.
            if (segment < 7) {
                SpeedSegment partial = Segments[segment];
                Fixed discriminant = MathUtil.cwt(partial.Drift) + 2 * partial.Acceleration * covered;
                Assert.IsTrue(discriminant > 0 || segment == 6, string.Empty);
                Fixed partialTime = (-partial.Drift + MathUtil.cwy(MathUtil.Max(FixedConst.hlc, discriminant))) / partial
                    .Acceleration;
                Assert.IsTrue(partialTime >= 0 && partialTime <= partial.Time || segment == 6, string.Empty);
                spent += partialTime;
                distance += partial.Force(partialTime);
            }
            elapsed -= spent * timeScale;
        }
        Fixed unusedRate;
        Fixed brakeRate;
        ComputeRates(high, out unusedRate, out brakeRate);
        Point3 forward = direction * (Velocity * direction);
        Fixed doubleAccel = accel * 2;
        Fixed forwardSpeed = forward.cnq();
        Fixed speedLoss = (Fixed)0;
        Fixed turnPenalty = (Fixed)0;
        // Only below twice the base acceleration is heading misalignment penalised. misalignment
        // is 1 minus the dot of the facing unit vector (from angle 1024*(1+Circuit)+Midpoint) with
        // direction. It is 0 when aligned and up to 2 when reversed.
        if (forwardSpeed < doubleAccel) {
            int angle = 1024 * (1 + Circuit.Value) + (int)Midpoint;
            Fixed sine = -FixedConst.Sin(angle);
            Fixed cosine = FixedConst.cyj(angle);
            Fixed misalignment = 1 - (sine * direction.x + cosine * direction.y);
            // The weight shrinks with speed and grows with distance up to MaxSpeedGap, so short
            // hops at speed pay almost nothing.
            Fixed weight = MathUtil.Min(1 - forwardSpeed / doubleAccel, distance / MaxSpeedGap);
            Fixed factor = MathUtil.cwt(misalignment) * misalignment;
            speedLoss = factor * weight * accel;
            factor *= misalignment;
            factor = (factor - 1) / BonusRate;
            turnPenalty = FixedConst.cyk(BonusRate) * factor * weight;
            elapsed += turnPenalty;
        }
        bool done = false;
        for (segment = 0; segment < 7; segment++) {
            SpeedSegment current = Segments[segment];
            Fixed stepTime;
            Fixed remaining = distance;
            // The segment that contains the remaining distance ends the walk with a partial time.
            // Otherwise the whole segment is consumed, and exitSpeed becomes its end speed.
            if (distance <= current.Dist) {
                stepTime = current.SolveTime(-distance);
                done = true;
                exitSpeed = current.Position(stepTime);
                distance = (Fixed)0;
            } else {
                stepTime = current.Time;
                distance -= current.Dist;
                exitSpeed = current.Drift2 + current.RestDistance;
            }
            if (mode == BrakeMode.fmk) {
                // 14 is twice the deceleration 7 used in brakeTime. Braking starts when this
                // stopping distance reaches the remaining distance (±5) while time is still left.
                Fixed brakeDistance = 100 * MathUtil.cwt(exitSpeed) / 14;
                Fixed slack = available - (elapsed + stepTime * timeScale);
                if (brakeDistance >= distance - 5 && slack > 0) {
                    Fixed leftover = distance;
                    Fixed segmentTime = stepTime;
                    // When the stop distance exceeds the remaining distance, six bisection steps
                    // move the braking point earlier until the stopping-distance error is within
                    // ±5.
                    if (brakeDistance >= distance + 5) {
                        Fixed lower = (Fixed)0;
                        Fixed upper = stepTime;
                        int iteration;
                        for (iteration = 0; iteration < 6; iteration++) {
                            stepTime = lower + upper >> 1;
                            distance = remaining - current.Force(stepTime);
                            exitSpeed = current.Position(stepTime);
                            Fixed error = 100 * MathUtil.cwt(exitSpeed) / 14 - distance;
                            if (error > 5) {
                                upper = stepTime;
                            } else if (error < -5) {
                                lower = stepTime;
                            } else {
                                break;
                            }
                        }
                        Assert.IsTrue((iteration < 6), string.Empty);
                    }
                    done = true;
                    Fixed brakeTime = (exitSpeed - 1) / 7;
                    Fixed margin = available - (elapsed + (stepTime + brakeTime) * timeScale);
                    // If accelerating then braking misses the deadline, the search looks for the
                    // latest braking point that still fits, possibly one segment further. When
                    // bisection fails to converge, leftover overshoot is converted to extra time
                    // at exitSpeed.
                    if (margin < 0) {
                        Fixed lower = stepTime;
                        Fixed upper = available - elapsed;
                        Fixed overshoot = FixedConst.hlc;
                        int iteration;
                        SpeedSegment next = segment < 6 ? Segments[segment + 1] : null;
                        bool search = true;
                        if (upper > current.Time && next != null) {
                            Fixed nextTime = next.SolveTime(-leftover);
                            if (nextTime + current.Time >= upper) {
                                stepTime = nextTime + current.Time;
                                exitSpeed = next.Position(nextTime);
                                distance = (Fixed)0;
                                search = false;
                            }
                        }
                        if (search) {
                            for (iteration = 0; iteration < 6; iteration++) {
                                stepTime = lower + upper >> 1;
                                if (stepTime > current.Time && next != null) {
                                    Fixed nextTime = stepTime - current.Time;
                                    distance = remaining - (current.Dist + next.Force(nextTime));
                                    exitSpeed = next.Position(nextTime);
                                } else {
                                    distance = remaining - current.Force(stepTime);
                                    exitSpeed = current.Position(stepTime);
                                }
                                Fixed brakeWindow = MathUtil.Max(FixedConst.hlc, available - (elapsed + stepTime * timeScale));
                                overshoot = distance - 100 * (exitSpeed * brakeWindow - 7 * MathUtil.cwt(brakeWindow) / 2);
                                exitSpeed = exitSpeed - 7 * brakeWindow;
                                if (overshoot < -5) {
                                    upper = stepTime;
                                } else if (overshoot > 5) {
                                    lower = stepTime;
                                } else {
                                    break;
                                }
                            }
                            if (iteration == 6) {
                                if (leftover > 0 && overshoot > BaseMultiplier && exitSpeed > 0) {
                                    stepTime += overshoot / exitSpeed;
                                } else {
                                    Assert.IsTrue(iteration < 6 || overshoot < BaseMultiplier || leftover > 0, string.Empty);
                                }
                            }
                        }
                    } else {
                        // With time to spare but an early arrival, travel is stretched. A 4-step
                        // bisection finds where braking at brakeRate meets the target plus
                        // BaseMultiplier, and then time is added or removed from decelTime.
                        Fixed arrival = elapsed - turnPenalty + stepTime * timeScale;
                        if (arrival < 0 && arrival * exitSpeed < -10) {
                            Fixed lower = stepTime;
                            Fixed upper = segmentTime;
                            int iteration;
                            for (iteration = 0; iteration < 4; iteration++) {
                                stepTime = lower + upper >> 1;
                                distance = remaining + BaseMultiplier - current.Force(stepTime);
                                exitSpeed = current.Position(stepTime);
                                Fixed error = 100 * MathUtil.cwt(MathUtil.Max(FixedConst.hlc, exitSpeed - 1)) /
                                    (2 * brakeRate) - distance;
                                if (error > 5) {
                                    upper = stepTime;
                                } else if (error < -5) {
                                    lower = stepTime;
                                } else {
                                    break;
                                }
                            }
                            Assert.IsTrue((iteration < 4), string.Empty);
                            Fixed adjusted = elapsed - turnPenalty + stepTime * timeScale;
                            Fixed decelTime = (exitSpeed - 1) / brakeRate;
                            if (adjusted < 0) {
                                Fixed probe = stepTime + adjusted;
                                exitSpeed = current.Position(probe);
                                if (exitSpeed > 1 && elapsed < FixedConst.cyk(-4)) {
                                    stepTime += decelTime;
                                    stepTime += (decelTime - elapsed) * FixedConst.cyk(HalfScale);
                                } else {
                                    stepTime += -2 * elapsed;
                                }
                            } else {
                                exitSpeed = (Fixed)0;
                                stepTime -= decelTime * arrival / (adjusted - arrival);
                            }
                            // Arriving slower than accel earns a bonus of up to the smaller of
                            // available/2 and cyk(BaseMultiplier). The bonus is largest at
                            // exitSpeed = accel/2.
                            if (exitSpeed < accel) {
                                stepTime -= MathUtil.Min(available / 2, FixedConst.cyk(BaseMultiplier)) *
                                    (1 - MathUtil.cwo(exitSpeed - accel / 2) / (accel / 2));
                            }
                        } else {
                            exitSpeed = (Fixed)0;
                        }
                    }
                } else {
                    exitSpeed = (Fixed)0;
                }
            }
            elapsed += stepTime * timeScale;
            // fmj pulls target back along direction by the distance covered after available ran
            // out. Switching to fml stops this from being applied twice.
            if (mode == BrakeMode.fmj && elapsed > available) {
                Fixed cutTime = stepTime - (elapsed - available);
                Fixed cutDistance = current.Force(stepTime) - current.Force(cutTime);
                target -= direction * cutDistance;
                mode = BrakeMode.fml;
            }
            if (done) {
                break;
            }
        }
        // When all 7 segments are consumed, the rest is covered at GetMaxSpeed. In fmk, braking is
        // fitted at the end, and a negative margin sets the speed still carried at the deadline.
        if (segment == 7) {
            exitSpeed = GetMaxSpeed();
            if (mode == BrakeMode.fmk) {
                Fixed brakeDistance = 100 * MathUtil.cwt(exitSpeed) / 14;
                distance -= brakeDistance;
                Fixed cruiseTime = distance / (exitSpeed * 100);
                Fixed brakeTime = (exitSpeed - 1) / 7;
                Fixed margin = available - (elapsed + cruiseTime + brakeTime * timeScale);
                if (margin < 0) {
                    elapsed -= margin;
                    exitSpeed = -7 * margin;
                } else {
                    if (exitSpeed > 1) {
                        elapsed -= timeScale * (FixedConst.cyk(BaseMultiplier) / 1);
                    }
                    exitSpeed = (Fixed)0;
                }
                elapsed += cruiseTime;
            } else {
                Fixed cruiseTime = distance / (exitSpeed * 100);
                elapsed += cruiseTime;
                // If the deadline falls inside the cruise, only the overtime cruise distance is
                // removed. If it falls earlier, the rest of segment 6 is removed as well.
                if (mode == BrakeMode.fmj && elapsed > available) {
                    SpeedSegment last = Segments[6];
                    Fixed cutDistance;
                    Fixed cruiseStart = elapsed - cruiseTime;
                    if (available >= cruiseStart) {
                        cutDistance = Grip * 100 * (elapsed - available);
                    } else {
                        Fixed lastTime = last.Time - (cruiseStart - available);
                        cutDistance = Grip * 100 * cruiseTime;
                        cutDistance += last.Dist - last.Force(lastTime);
                    }
                    target = target - direction * cutDistance;
                }
            }
        }
        // Speed off the target line must be braked first. Elapsed is never less than three times
        // that braking time.
        Fixed brakeSpeed = (Velocity - forward).cnq();
        Fixed minimumBrake = MathUtil.Max(FixedConst.hlc, (brakeSpeed - 1) / (2 * brakeRate));
        elapsed = MathUtil.Max(elapsed, minimumBrake * 3);
        exitSpeed = MathUtil.Max(FixedConst.hlc, exitSpeed - speedLoss);
        return available - elapsed;
    }

    /// <summary>
    /// Returns the first trajectory index from the ball's current start (or startIndex) whose
    /// height is at or below the upper limit, or -1 when there is none. lookAhead raises the limit
    /// and stops at a deep point (|y| ≥ 1800). It then prefers the earliest index already below
    /// Ceiling.
    /// </summary>
    internal int FindNextWaypoint(bool lookAhead = false, int startIndex = -1) {
        Fixed limit = GetUpperLimit();
        ActorState state = Game.Ball;
        int side = state.fei != 0 ? 0 : 1;
        // An unset start index (-1) for the chosen side means there is no trajectory to search.
        if (state.ffi[side] == -1) {
            return -1;
        }
        if (lookAhead) {
            limit += DecayRate * Aggressiveness >> 2;
        }
        int candidate = -1;
        for (int index = startIndex < 0 ? state.ffi[side] : startIndex; index < state.fff; index++) {
            Point3 position = state.bsx(index, false, false).Pos;
            if (lookAhead) {
                if (candidate == -1 && position.z <= Ceiling) {
                    candidate = index;
                }
                if (MathUtil.cwo(position.y) >= 1800) {
                    if (candidate != -1) {
                        return candidate;
                    }
                    return index;
                }
                if (position.z <= limit) {
                    return index;
                }
            } else if (position.z <= limit) {
                return index;
            }
        }
        return -1;
    }

    /// <summary>
    /// On success, the anchor x is shifted by the difference between the old and new body offsets
    /// times Circuit, so the body stays put while the animation changes. Node is always cleared,
    /// and a Locked class is released.
    /// </summary>
    internal bool TryChangeLane(bool keepNode = false) {
        AnimState lane = cbs(keepNode);
        if (lane != AnimState.None) {
            AnchorPosition.x += GetBodyOffset(PendingAnim).x * Circuit;
            AnchorPosition.x -= GetBodyOffset(lane).x * Circuit;
            FaceTargetAnim(lane);
            PendingAnim = lane;
            Node = null;
            if (bhz == CarClass.Locked) {
                bhz = CarClass.None;
            }
            return true;
        }
        // On failure, Node survives only when keepNode is set.
        if (!keepNode) {
            Node = null;
        }
        return false;
    }

    /// <summary>
    /// Index 0 always gets 5. Later indices use a quarter of the vertical step from the previous
    /// point, passed to MathUtil.cwp with hld and 5.
    /// </summary>
    internal Fixed GetSteerLimit(int index, ref Point3 position) {
        return index > 0 ? MathUtil.cwp(MathUtil.cwo(position.y - Game.Ball.bsx(index - 1, false, false).Pos.y) / 4, FixedConst
            .hld, (Fixed)5) : (Fixed)5;
    }
}
