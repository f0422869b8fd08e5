internal partial class PlayerController : ActorBase {
	/// <summary>
	/// Plans where and when this player meets the ball's sampled path. It writes AnchorPosition,
	/// PendingAnim, AimMode and Reward, and returns false when no plan is made. It returns true
	/// when it plans a hit, stands still or yields to the partner. It works in phases: an optional
	/// serve-return probe, a stepped search for players deep in the court, a forward scan from
	/// firstStep that keeps a best-so-far fallback, and, in doubles, a split of the ball between
	/// this player and the partner.
	/// </summary>
	internal bool PlanIntercept() {
		ActorState ball = Game.Ball;
		// ball.fff is the upper bound for every step scan below, so zero leaves nothing to search.
		if (ball.fff == 0) {
			return false;
		}
		// In this case the player anchors on its own position with AimMode fps and returns true
		// without searching any steps.
		if (ball.fei == 0 && ball.ffj[0] != -1 && ball.feb.y * Circuit < 0) {
			AnchorPosition.x = this.PosX;
			AnchorPosition.y = this.PosY;
			AnchorPosition.z = (Fixed)0;
			AimMode = fps;
			return true;
		}
		// ActiveSide ^ 2 flips bit 1, so side 0 pairs with 2 and side 1 with 3. PlayerActive is
		// indexed by ActiveSide & 1.
		PlayerController partner = Game.Players[ActiveSide ^ 2];
		// In assisted doubles on Easy with a non-human partner, this player makes no plan at all.
		if (Game.PlayerActive[ActiveSide & 1] && Game.AssistMode && partner.Car.Soul != SoulKind.Human && Game.aes == Difficulty2.Easy) {
			return false;
		}
		// These values are reset before any branch runs. Later, only the forward scan sets
		// HoldTicks and CurveTicks again, and only for a sample ahead of the player.
		HoldTicks = CurveTicks = 0;
		Flagged = true;
		DefaultIndex = fps;
		// backoff feeds depthLimit. It starts at 100, the serve-return probe can replace it, and
		// the deep search sets it to 400 or 0 when it ends without a plan.
		Fixed backoff = (Fixed)100;
		Point3 moveDir = Velocity;
		Point3 reachPoint, candidate;
		Fixed timeLeft;
		// minTime and reachPoint are computed once and reused for every candidate. When a
		// candidate's timeLeft is shorter than minTime, reach is pulled back from reachPoint along
		// moveDir, scaled by CurrentSegment.Acceleration2 and MathUtil.cwt of the shortfall.
		Fixed minTime = ComputeMinTime(out reachPoint, false);
		AnimState anim = PendingAnim;
		AnimState bestAnim = AnimState.None;
		// firstStep turns ball.cb into a step index through StepsPerSecond. No scan starts before
		// it.
		int firstStep = (ball.cb * CGameTe.StepsPerSecond).ToInt();
		int bestStep = -1;
		// bounceIndex picks which ffi/ffj entry bounds the searches: entry 0 when fei is nonzero,
		// otherwise entry 1.
		int bounceIndex = ball.fei != 0 ? 0 : 1;
		int step;
		// The best* locals hold the highest-cost candidate seen so far, so a loop that ends
		// without passing its threshold can fall back on it. bestStep -1 means none has been
		// recorded.
		Fixed cost = new Fixed();
		Fixed bestCost = new Fixed();
		Fixed planPoint = new Fixed();
		Fixed bestPlanPoint = new Fixed();
		Fixed lowerLimit = new Fixed();
		Point3 bestTarget = new Point3();
		Point3 bestReach = new Point3();
		Point3 bestSample = new Point3();
		Point3 reach = new Point3();
		moveDir.cns();
		candidate.z = (Fixed)0;
		int earlyStep = -1;
		// serveReturn is true only while PlayerStates[3] is 8 or 5. It later limits which steps
		// the deep search accepts.
		bool serveReturn = Game.PlayerStates[3] == 8 || Game.PlayerStates[3] == 5;
		if (Game.PlayerActive[ActiveSide & 1] && serveReturn && ball.fei == 0 && ball.ffi[0] != -1 && ball.ffj[0] != -1) {
			// PendingAnim is cleared so the later searches pick a fresh animation.
			PendingAnim = AnimState.None;
			step = UnityEngine.Mathf.Max(firstStep, ball.ffi[0]);
			for (; step < ball.ffj[0]; step++) {
				candidate = ball.bsx(step, false, false).Pos;
				// Samples at or above FarRange are skipped, and the first sample below
				// Ceiling*cyk(75) ends the probe.
				if (candidate.z >= FarRange) {
					continue;
				}
				if (candidate.z < Ceiling * FixedConst.cyk(75)) {
					break;
				}
				// z is zeroed so ComputeRemainingTime costs the ground position under the ball.
				candidate.z = (Fixed)0;
				timeLeft = step * CGameTe.eyq - ball.cb;
				if ((cost = ComputeRemainingTime(ref candidate, timeLeft, ref reachPoint, out planPoint, BrakeMode.fmi)) >= FixedConst.cyk(BaseMultiplier)) {
					earlyStep = step;
					// backoff becomes the signed depth gap between the player and the probe hit,
					// which later shifts depthLimit.
					backoff = (this.PosY - candidate.y) * Circuit;
					break;
				}
			}
		}
		// The deep search runs only when MathUtil.cwo(PosY) exceeds 1000, or exceeds 800 while the
		// signed y velocity is above cyk(-50).
		if (MathUtil.cwo(this.PosY) > 1000 || MathUtil.cwo(this.PosY) > 800 && Velocity.y * Circuit > FixedConst.cyk(-50)) {
			if (Game.Ball.biw.z < 1200 && earlyStep == -1) {
				step = -1;
				// When ball.bst() holds, this finds the first sample past the player's signed y,
				// starting after the first bounce when there is one. The sample's height decides
				// the start: below the lower limit uses the next waypoint, below Ceiling*cyk(90)
				// uses that sample, and anything higher uses the waypoint after it.
				if (ball.bst()) {
					int scanStep;
					int scanEnd = ball.fff;
					if (ball.fei == 0 && ball.ffj[0] != -1) {
						scanStep = ball.ffj[0];
						if (ball.ffj[1] != -1) {
							scanEnd = ball.ffj[1];
						}
					} else {
						scanStep = firstStep;
					}
					for (; scanStep < scanEnd; scanStep++) {
						Point3 samplePos = ball.bsx(scanStep, false, false).Pos;
						if (samplePos.y * Circuit > this.PosY * Circuit) {
							if (samplePos.z < GetLowerLimit()) {
								step = FindNextWaypoint(true, -1);
							} else if (samplePos.z < Ceiling * FixedConst.cyk(90)) {
								step = scanStep;
							} else {
								step = FindNextWaypoint(true, scanStep);
							}
							break;
						}
					}
					// If no sample passes the player, FindNextWaypoint is still used when
					// MathUtil.cwo(biw.y) is under 4000, or when the bounce lands more than 100
					// nearer than the player.
					if (step == -1) {
						if (MathUtil.cwo(ball.biw.y) < 4000 || ball.ffj[bounceIndex] != -1 && MathUtil.cwo(ball.bsx(ball.ffj[bounceIndex], false, false).Pos.y) < MathUtil.cwo(this.PosY) - 100) {
							step = FindNextWaypoint(true, -1);
						}
					}
				} else {
					step = FindNextWaypoint(true, -1);
				}
				if (step == -1) {
					return false;
				}
				// firstCandidate keeps the unadjusted start step. While serveReturn stays true,
				// the main loop rejects earlier steps unless the sample is above Ceiling.
				int firstCandidate = step;
				// When the first bounce lands at MathUtil.cwo depth 1239 or more, the start moves
				// past the bounce by BonusRate's share of a second. If that passes fff, there is
				// no plan.
				if (ball.fei == 0 && ball.ffj[0] != -1 && MathUtil.cwo(ball.bsx(ball.ffj[0], false, false).Pos.y) >= 1239) {
					step = (ball.ffj[0] + FixedConst.cyk(BonusRate) * CGameTe.StepsPerSecond + FixedConst.cyk(HalfScale)).ToInt();
					if (step >= ball.fff) {
						return false;
					}
				}
				Fixed blend = (Fixed)1;
				if (MathUtil.cwo(ball.bsx(step, false, false).Pos.y) >= 1800) {
					blend = FixedConst.cyk(HalfScale);
				} else {
					if (IsCurrentStyle(Condition.Defensive)) {
						blend = FixedConst.cyk(75);
					}
					Fixed apexHeight = ball.bsx(ball.ffi[bounceIndex], false, false).Pos.z;
					if (apexHeight <= GetUpperLimit() * FixedConst.cyk(115)) {
						blend = 1 - Gains[0] * FixedConst.cym(1);
					}
				}
				PlayerController server = Game.Players[Game.PlayerStates[0]];
				bool useBallDepth = false;
				// serveReturn survives only if Tuning[16] is within 65 of Tuning[0] and the sample
				// at ffi[bounceIndex] is at least Ceiling high. Otherwise it is cleared, which
				// lifts the firstCandidate restriction.
				if (serveReturn) {
					if (Tuning[16] >= Tuning[0] - 65 && ball.ffi[bounceIndex] != -1 && ball.bsx(ball.ffi[bounceIndex], false, false).Pos.z >= Ceiling) {
						useBallDepth = true;
						blend = (Fixed)0;
					} else {
						serveReturn = false;
					}
				} else if (Game.PlayerStates[3] == 9 && server.Velocity.y * server.Circuit < 0) {
					useBallDepth = true;
					blend = MathUtil.Min(blend, FixedConst.cyk(80));
				}
				if (blend != 1) {
					step = (ball.ffi[bounceIndex] * blend).ToInt();
					if (ball.fei == 0) {
						step += (int)(ball.ffj[0] * (1 - blend));
					}
				}
				step = UnityEngine.Mathf.Max(firstStep, step);
				SearchStep direction = SearchStep.Forward;
				int startStep = step;
				Point3 startPos = ball.bsx(step, false, false).Pos;
				// The two depths are compared against baseline. The start step then slides along
				// the path toward where the ball's depth brackets ownDepth.
				Fixed baseline = 1189 + Offset;
				Fixed ballDepth = MathUtil.cwo(startPos.y);
				Fixed ownDepth = MathUtil.cwo(useBallDepth ? startPos.y : this.PosY);
				Fixed depthSkill = Tuning[32] * FixedConst.hle;
				int edgeStep = step;
				// spread and bias come from Tuning[32]. The random factor
				// spread*NextRandomValue()+bias sets how far back from the found edge the start
				// lands.
				Fixed spread = FixedConst.cyk(80) - FixedConst.cyk(DecayRate) * depthSkill;
				Fixed bias = FixedConst.cyk(-10) + FixedConst.cyk(DivisorB) * depthSkill;
				lowerLimit = GetLowerLimit();
				// The ball is short of the baseline and the player is deeper, so this walks
				// forward until the depths bracket ownDepth. If the ball drops under
				// lowerLimit*cyk(85) or passes the baseline, it steps back one and stops.
				if (ballDepth < baseline) {
					if (ownDepth > ballDepth) {
						for (; edgeStep < ball.fff; edgeStep++) {
							Point3 edgePos = ball.bsx(edgeStep, false, false).Pos;
							Fixed edgeDepth = MathUtil.cwo(edgePos.y);
							if (edgePos.z <= lowerLimit * FixedConst.cyk(85) || edgeDepth > baseline) {
								edgeStep--;
								break;
							}
							if (ownDepth >= ballDepth && ownDepth <= edgeDepth) {
								break;
							}
							ballDepth = edgeDepth;
						}
						if (edgeStep > step) {
							// For example, with step 30, edgeStep 50 and a factor of 0.25, the new
							// step is 50 - 20*0.25 = 45. Rewind makes the loop try this step once,
							// then restart forward from startStep.
							step = (edgeStep - (edgeStep - step) * (spread * CGameTe.NextRandomValue() + bias)).ToInt();
							direction = SearchStep.Rewind;
						}
					}
				} else if (ownDepth < ballDepth) {
					int minStep = ball.fei != 0 ? 0 : ball.ffj[0];
					for (int stopStep = (step - (step - minStep) * FixedConst.cyk(35)).ToInt(); edgeStep >= stopStep; edgeStep--) {
						Point3 backPos = ball.bsx(edgeStep, false, false).Pos;
						Fixed backDepth = MathUtil.cwo(backPos.y);
						if (backPos.z >= Ceiling * FixedConst.cyk(90) || backDepth < baseline) {
							edgeStep++;
							break;
						}
						if (ownDepth >= ballDepth && ownDepth <= backDepth) {
							break;
						}
						ballDepth = backDepth;
					}
					if (edgeStep < step) {
						step = (edgeStep + (step - edgeStep) * (spread * CGameTe.NextRandomValue() + bias)).ToInt();
						direction = SearchStep.Rewind;
					}
				}
				// Clamping keeps the first bsx call inside 0..fff-1, since both slides above can
				// overshoot.
				step = UnityEngine.Mathf.Clamp(step, 0, ball.fff - 1);
				// Each pass scores one sample, then moves by direction. Forward advances by
				// BaseMultiplier's share of a second until depth 1800 or the bounce step, then
				// switches to Backward from startStep-2. Backward stops before the first-bounce
				// step. Any exit other than an accepted sample falls back on the best entry.
				while (true) {
					Point3 pos = ball.bsx(step, false, false).Pos;
					if (MathUtil.cwo(pos.y) < 1800) {
						if (!serveReturn || pos.z > Ceiling || step >= firstCandidate) {
							timeLeft = step * CGameTe.eyq - ball.cb;
							candidate.x = pos.x;
							candidate.y = pos.y;
							// An animation is picked only while PendingAnim is None. Once one is
							// accepted, later samples keep it.
							if (PendingAnim == AnimState.None) {
								if (timeLeft < minTime) {
									reach = reachPoint - moveDir * (Fixed)HalfScale * CurrentSegment.Acceleration2 * MathUtil.cwt(minTime - timeLeft);
								} else {
									reach = reachPoint;
								}
								reach.y = pos.y;
								anim = PickRallyAnim(ref pos, ref reach);
							}
							candidate.x -= GetBodyOffset(anim).x * Circuit;
							// If the sample is not nearer than the player by more than
							// frontOffset, the candidate moves frontOffset along Circuit.
							// Otherwise it moves by backOffset, but only when within that
							// distance.
							Fixed frontOffset = HalfWidth * Aggressiveness;
							Fixed posDepth = MathUtil.cwo(pos.y);
							Fixed selfDepth = MathUtil.cwo(this.PosY);
							if (posDepth >= selfDepth - frontOffset) {
								candidate.y += frontOffset * Circuit;
							} else {
								Fixed backOffset = 40 * Aggressiveness - GetSteerLimit(step, ref pos);
								if (posDepth <= selfDepth + backOffset) {
									candidate.y += backOffset * Circuit;
								}
							}
							// A candidate deeper than the player (after adding HalfScale) must
							// reach FixedConst.hlc. Any other candidate must reach
							// cyk(BaseMultiplier).
							Fixed threshold = MathUtil.cwo(candidate.y) + HalfScale > MathUtil.cwo(this.PosY) ? FixedConst.hlc : FixedConst.cyk(BaseMultiplier);
							// The first candidate that passes the threshold is accepted at once,
							// and its z comes from the ball sample.
							if ((cost = ComputeRemainingTime(ref candidate, timeLeft, ref reachPoint, out planPoint, BrakeMode.fmi)) >= threshold) {
								AnchorPosition.x = candidate.x;
								AnchorPosition.y = candidate.y;
								AnchorPosition.z = pos.z;
								PendingAnim = anim;
								break;
							}
							// Only a strictly higher cost replaces the best, so on ties the
							// earlier step wins.
							if (bestStep == -1 || cost > bestCost) {
								bestStep = step;
								bestCost = cost;
								bestPlanPoint = planPoint;
								bestTarget.x = candidate.x;
								bestTarget.y = candidate.y;
								bestTarget.z = pos.z;
								bestSample = pos;
								bestReach = reach;
							}
						}
					}
					switch (direction) {
					case SearchStep.Rewind:
						direction = SearchStep.Forward;
						step = startStep;
						break;
					case SearchStep.Forward:
						step += (int)(FixedConst.cyk(BaseMultiplier) * CGameTe.StepsPerSecond + FixedConst.cyk(HalfScale));
						break;
					case SearchStep.Backward:
						step -= (int)(FixedConst.cyk(5) * CGameTe.StepsPerSecond + FixedConst.cyk(HalfScale));
						break;
					}
					bool exhausted = false;
					if (direction == SearchStep.Backward) {
						if (step < (ball.fei != 0 ? 0 : ball.ffj[0])) {
							exhausted = true;
						}
					} else if (MathUtil.cwo(pos.y) >= 1800 || ball.ffj[bounceIndex] != -1 && step >= ball.ffj[bounceIndex]) {
						if (startStep < 2) {
							exhausted = true;
						} else {
							direction = SearchStep.Backward;
							step = startStep - 2;
						}
					}
					// If no candidate was recorded, step becomes -1. That skips the plan block
					// below and leaves backoff at 0.
					if (exhausted) {
						if (bestStep != -1) {
							step = bestStep;
							AnchorPosition = bestTarget;
							cost = bestCost;
							planPoint = bestPlanPoint;
							anim = PendingAnim;
							if (PendingAnim == AnimState.None) {
								PendingAnim = PickRallyAnim(ref bestSample, ref bestReach);
							}
						} else {
							step = -1;
						}
						break;
					}
					// Stepping past fff returns false and discards any best candidate.
					if (step >= ball.fff) {
						return false;
					}
				}
				// The sign of the lateral offset times Gains[DecayRate] chooses LeftShoulderX or
				// FastLateral as the reach height. A plan is committed only if the anchor is
				// within cyk(98) of it.
				Fixed reachHeight = (AnchorPosition.x - this.PosX) * Circuit * Gains[DecayRate] <= 0 ? LeftShoulderX : FastLateral;
				if (AnchorPosition.z <= reachHeight * FixedConst.cyk(98) && step != -1) {
					Fixed extraTime;
					// A sidePref of zero never switches strokes. A magnitude below BaseMultiplier
					// switches at random, when RandomInt(BaseMultiplier) falls below |sidePref|.
					int sidePref = GetStrategy(ModifierKind.SidePreference);
					bool switchSide = !(sidePref == 0);
					if (switchSide && UnityEngine.Mathf.Abs(sidePref) < BaseMultiplier) {
						switchSide = CGameTe.RandomInt(BaseMultiplier) < UnityEngine.Mathf.Abs(sidePref);
					}
					// A negative cost means the player arrives late. extraTime then adds a share
					// of that lateness weighted by how much of the move is in depth (dy), and
					// stroke switching is turned off.
					if (cost < 0) {
						Fixed dx = MathUtil.cwo(AnchorPosition.x - this.PosX);
						Fixed dy = (AnchorPosition.y - this.PosY) * Circuit;
						Fixed distSq = MathUtil.cwt(dx) + MathUtil.cwt(dy);
						Fixed ratio = (bool)distSq ? dy * MathUtil.cwo(dy) / distSq : FixedConst.hld;
						extraTime = cost * FixedConst.cyk(HalfScale) * ratio;
						switchSide = false;
					} else {
						extraTime = (Fixed)0;
					}
					// Reward is the time to the step plus extraTime, times 1000, plus dao.
					timeLeft = step * ball.fev - ball.cb;
					Reward = timeLeft + extraTime;
					// For example, with step 50 and bix 20, the base is 50 - 20 + 1 = 31 steps,
					// before extraTime in steps and the cyk(HalfScale) term. A negative result
					// means the step is already past, so no plan is marked.
					AimMode = (step - ball.bix + 1 + extraTime / ball.fev + FixedConst.cyk(HalfScale)).ToInt();
					Reward = Reward * 1000 + CGameTe.dao;
					if (AimMode < 0) {
						Reward = (Fixed)0;
						AimMode = fps;
					} else {
						bhz = CarClass.Planned;
					}
					PlanCost = cost;
					PlanPoint = planPoint;
					Node = ball.bsx(step, false, false);
					if (CGameSys.m_pCurrent.m_LogGameplay >= 20) {
						UnityEngine.Debug.LogFormat("AI.{0} => Good({1}, {2}); NBFS = {3} ; Step {4} = ({5}, {6}) -> {7}", ActiveSide, AnchorPosition.x.ToInt(), AnchorPosition.y.ToInt(), AimMode, step, Node.Pos.x.ToInt(), Node.Pos.y.ToInt(), ball.bix + ball.StepOffset + step);
					}
					// For AimMode of 40 or more, the stroke switch is allowed only when
					// TryChangeLane(true) fails.
					if (AimMode >= 40) {
						switchSide = !TryChangeLane(true);
					}
					// The switch applies only when sidePref opposes the current facing and the
					// cost margin beats an agility-dependent threshold. The anchor is then
					// re-costed with the alternate animation's body offset in place of the current
					// one. IsOvertaking is set only if that cost still exceeds cyk(5).
					if (switchSide && cost > FixedConst.cyk(5)) {
						Facing facing = GetFacing(PendingAnim);
						if (facing == Facing.Forehand && sidePref < 0 || facing == Facing.Backhand && sidePref > 0) {
							Fixed margin = cost - FixedConst.cyk(5) - FixedConst.cyk(DecayRate) * (1 - ScaledBand(BalanceConfig.Agility, true));
							if (margin > FixedConst.cyk(DecayRate) * (1 - UnityEngine.Mathf.Abs(sidePref) * FixedConst.hle)) {
								AnimState altAnim = (AnimState)(facing == Facing.Forehand ? 3 + Gains[31].ToInt() : Gains[32].ToInt());
								candidate = AnchorPosition;
								candidate.x += GetBodyOffset(PendingAnim).x * Circuit;
								candidate.x -= GetBodyOffset(altAnim).x * Circuit;
								if ((cost = ComputeRemainingTime(ref candidate, timeLeft, ref reachPoint, out planPoint, BrakeMode.fmi)) > FixedConst.cyk(5)) {
									IsOvertaking = true;
									AnchorPosition = candidate;
									PendingAnim = altAnim;
									PlanCost = cost;
									PlanPoint = planPoint;
								}
							}
						}
					}
					return true;
				}
				// The deep search found no usable plan here. When a step was found and the player
				// is deeper than 790, the forward scan backs off 400. Otherwise it uses no
				// backoff.
				if (step != -1 && MathUtil.cwo(this.PosY) > 790) {
					backoff = (Fixed)400;
				} else {
					backoff = (Fixed)0;
				}
			}
		}
		// The forward scan starts here. depthLimit is the player's signed depth minus backoff.
		// When a bounce is pending, it is capped at 175 short of feb's depth.
		Fixed depthLimit = this.PosY * Circuit - backoff;
		step = UnityEngine.Mathf.Max(firstStep, 0);
		lowerLimit = GetLowerLimit();
		bestStep = -1;
		if (ball.fei == 0 && ball.ffj[0] != -1) {
			depthLimit = MathUtil.Min(depthLimit, MathUtil.cwo(ball.feb.y) - 175);
		}
		anim = PendingAnim;
		// netStep is computed in halves with integer division. For example, waypoint 30 and bounce
		// 50 give 15 + 25 = 40. Steps from ffj[0] up to netStep are skipped. When netStep is -1,
		// every step at or after ffj[0] passes the test.
		int netStep = FindNextWaypoint(true, -1);
		int firstBounce = ball.ffj[0];
		if (netStep >= 0) {
			netStep = netStep * 2 / 4 + firstBounce * 2 / 4;
		}
		while (true) {
			Point3 point = ball.bsx(step, false, false).Pos;
			Fixed maxHeight = (point.x - this.PosX) * Circuit * Gains[DecayRate] <= 0 ? LeftShoulderX : FastLateral;
			Fixed steerLimit = GetSteerLimit(step, ref point);
			bool ahead = (point.y - this.PosY) * Circuit > 0;
			// A sample counts only if its signed y clears the offset limit and its height lies
			// between lowerLimit*cyk(HalfScale) and maxHeight, scaled by hld ahead of the player
			// or cyk(98) behind.
			if (point.y * Circuit > BaseOffset - (40 * Aggressiveness - steerLimit)) {
				if (point.z <= maxHeight * (ahead ? FixedConst.hld : FixedConst.cyk(98)) && point.z >= lowerLimit * FixedConst.cyk(HalfScale)) {
					if (step < ball.ffj[0] || step > netStep) {
						timeLeft = step * CGameTe.eyq - ball.cb;
						candidate.x = point.x;
						candidate.y = point.y;
						if (timeLeft < minTime) {
							reach = reachPoint - moveDir * (Fixed)HalfScale * CurrentSegment.Acceleration2 * MathUtil.cwt(minTime - timeLeft);
						} else {
							reach = reachPoint;
						}
						Point3 baseReach = reach;
						bool overhead = anim != AnimState.None && GetFacing(anim) == Facing.Smash;
						// The animation is re-picked when there is none, when overhead disagrees
						// with the height being above Ceiling, or when a non-overhead body offset
						// points away from the reach point.
						if (anim == AnimState.None || overhead ^ point.z >= Ceiling || !overhead && GetBodyOffset(anim).x * Circuit * (point.x - reach.x) < 0) {
							reach.y = point.y;
							anim = PickRallyAnim(ref point, ref reach);
						}
						Fixed depthShift = (ahead ? -13 * Aggressiveness : 40 * Aggressiveness - steerLimit) * Circuit;
						Fixed originalX = candidate.x;
						candidate.x -= GetBodyOffset(anim).x * Circuit;
						candidate.y += depthShift;
						// If the offset pushes the candidate across baseReach on either axis, it
						// is pinned to baseReach instead.
						if (MathUtil.OppositeSigns(candidate.x - baseReach.x, point.x - baseReach.x)) {
							candidate.x = baseReach.x;
						}
						if (MathUtil.OppositeSigns(candidate.y - baseReach.y, point.y - baseReach.y)) {
							candidate.y = baseReach.y;
						}
						cost = ComputeRemainingTime(ref candidate, timeLeft, ref reachPoint, out planPoint, BrakeMode.fmi);
						// When the player is only slightly late (cost from -cyk(5) up to 0), the
						// candidate is retried using the hit offset instead of the body offset.
						if (cost < 0 && cost >= -FixedConst.cyk(5) && candidate.x != baseReach.x) {
							candidate.x = originalX - GetHitOffset(anim).x * Circuit;
							if (MathUtil.OppositeSigns(candidate.x - baseReach.x, point.x - baseReach.x)) {
								candidate.x = baseReach.x;
							}
							cost = ComputeRemainingTime(ref candidate, timeLeft, ref reachPoint, out planPoint, BrakeMode.fmi);
						}
						// A reachable sample is accepted at or beyond depthLimit, or whenever it
						// is ahead. An earlier best of at least -cyk(5) wins instead when a bounce
						// exists and netStep is -1.
						if (cost >= 0) {
							if (point.y * Circuit >= depthLimit || ahead) {
								if (ball.ffj[0] != -1 && netStep == -1 && bestStep != -1 && bestCost >= -FixedConst.cyk(5)) {
									step = bestStep;
									AnchorPosition = bestTarget;
									cost = bestCost;
									if (PendingAnim == AnimState.None) {
										PendingAnim = PickRallyAnim(ref bestSample, ref bestReach);
									}
									break;
								}
								AnchorPosition.x = point.x - GetBodyOffset(anim).x * Circuit;
								AnchorPosition.y = point.y + (40 * Aggressiveness - steerLimit) * Circuit;
								AnchorPosition.z = point.z;
								PendingAnim = anim;
								if (ahead) {
									// HoldTicks and CurveTicks become the frame at which the ball
									// reaches this step.
									HoldTicks = CurveTicks = Game.FrameCount + step - ball.bix + 1;
								}
								break;
							}
						}
						// The cyk(6) bonus is added after the acceptance test. It raises
						// pre-bounce samples only in the best ranking and in later checks that
						// read cost.
						if (ball.fei == 0 && ball.ffj[0] != -1 && step < ball.ffj[0]) {
							cost += FixedConst.cyk(6);
						}
						if (bestStep == -1 || cost > bestCost) {
							bestStep = step;
							bestCost = cost;
							bestPlanPoint = planPoint;
							bestTarget.x = point.x - GetBodyOffset(anim).x * Circuit;
							bestTarget.y = point.y;
							if (!ahead) {
								bestTarget.y += (40 * Aggressiveness - steerLimit) * Circuit;
							}
							bestTarget.z = point.z;
							bestSample = point;
							bestReach = reach;
							bestAnim = anim;
						}
					}
				}
			}
			step++;
			// Once the scan nears the bounce step and a best exists, the scan ends. The player
			// either yields or takes the best candidate.
			if (ball.ffj[bounceIndex] != -1 && step >= ball.ffj[bounceIndex] - FixedConst.cyk(BaseMultiplier) * CGameTe.StepsPerSecond && bestStep != -1) {
				bool giveUp = false;
				// The player gives up when the best cost is below -2, or below -1 when the
				// incremented step equals firstStep.
				if (step == firstStep && bestCost < -1 || bestCost < -2) {
					giveUp = true;
				} else if (cost <= FixedConst.cyk(5) && Game.PlayerActive[ActiveSide & 1] && MathUtil.cwo(partner.PosY) > 1114) {
					Fixed gap = (this.PosY - ball.y) * Circuit;
					if (gap < 0 || gap > 200 || MathUtil.cwo(ball.x - this.PosX) > BaseOffset) {
						Fixed spanY = point.y - ball.y;
						// t places the partner's y between ball.y and point.y. A zero span uses
						// hld to avoid dividing by zero.
						Fixed t = (bool)spanY ? (partner.PosY - ball.y) / spanY : FixedConst.hld;
						Fixed crossX = MathUtil.cxc(ball.x, point.x, t);
						if (MathUtil.cwr(crossX, partner.PosX) || MathUtil.cwo(crossX) < BaseOffset) {
							giveUp = true;
						}
					}
				}
				if (giveUp) {
					// To yield, the player stays put and marks itself Moving|Yield. The partner
					// loses Moving unless it is also yielding.
					Flags |= InputFlags.Moving | InputFlags.Yield;
					if ((partner.Flags & InputFlags.Yield) == 0) {
						partner.Flags &= ~InputFlags.Moving;
					}
					AimMode = fps;
					PendingAnim = AnimState.None;
					AnchorPosition.x = this.PosX;
					AnchorPosition.y = this.PosY;
					return true;
				}
				step = bestStep;
				AnchorPosition = bestTarget;
				cost = bestCost;
				// The animation is re-picked for the best sample when none is pending, or when the
				// animations seen during the scan disagree with it.
				if (PendingAnim == AnimState.None || (anim != AnimState.None && anim != PendingAnim || bestAnim != AnimState.None && bestAnim != anim)) {
					bestReach.y = AnchorPosition.y;
					PendingAnim = PickRallyAnim(ref bestSample, ref bestReach);
				}
				break;
			}
			// At the end of the path, a best of at least -cyk(5) is used. Otherwise there is no
			// plan, and for a high last sample the anchor depth is pushed to at least 100 beyond
			// the player's.
			if (step >= ball.fff) {
				if (bestStep != -1 && bestCost >= -FixedConst.cyk(5)) {
					step = bestStep;
					AnchorPosition = bestTarget;
					cost = bestCost;
					planPoint = bestPlanPoint;
					PlanCost = cost;
					PlanPoint = planPoint;
					if (PendingAnim == AnimState.None || (anim != AnimState.None && anim != PendingAnim || bestAnim != AnimState.None && bestAnim != anim)) {
						PendingAnim = PickRallyAnim(ref bestSample, ref bestReach);
					}
					break;
				}
				Fixed reachLimit = (point.x - this.PosX) * Circuit * Gains[DecayRate] <= 0 ? LeftShoulderX : FastLateral;
				if (point.z >= reachLimit * FixedConst.cyk(95)) {
					AnchorPosition.y = MathUtil.Max(MathUtil.cwo(AnchorPosition.y), MathUtil.cwo(this.PosY) + 100) * Circuit;
				}
				return false;
			}
		}
		// In doubles, this decides whether this player takes the ball (claimBall) or leaves it
		// (yieldBall). swapSide sends the yielding player toward the other half.
		if (Game.PlayerActive[ActiveSide & 1]) {
			bool yieldBall = false;
			bool claimBall = false;
			bool swapSide = false;
			// The anchor's x is on the other side of zero from the player, or one of them is
			// exactly zero.
			if (this.PosX * AnchorPosition.x <= 0) {
				if (cost < FixedConst.cyk(-35) || (cost < FixedConst.cyk(DivisorB) && MathUtil.cwo(this.PosX - ball.x) > BaseOffset && (MathUtil.cwo(partner.PosY) > 640 || MathUtil.cwo(this.PosX - AnchorPosition.x) > MathUtil.cwo(partner.PosX - AnchorPosition.x)) || MathUtil.cwo(partner.PosY) < 640 && MathUtil.cwr(partner.PosX, AnchorPosition.x) && MathUtil.OppositeSigns(partner.PosX, this.PosX))) {
					yieldBall = true;
				} else {
					claimBall = true;
				}
			} else if ((partner.Flags & InputFlags.Yield) != 0) {
				if (cost < FixedConst.cyk(-40)) {
					yieldBall = true;
					swapSide = true;
				} else {
					claimBall = true;
				}
			} else if (MathUtil.cwo(AnchorPosition.y) > 840 && MathUtil.OppositeSigns(AnchorPosition.x, AnchorPosition.x + GetBodyOffset(anim).x * Circuit) && MathUtil.cwo(partner.PosY) > 840 && MathUtil.OppositeSigns(partner.AnchorPosition.x, AnchorPosition.x)) {
				yieldBall = true;
				swapSide = true;
			} else if (MathUtil.cwo(AnchorPosition.y) > 840 && MathUtil.cwo(partner.PosY) > 1189 && ball.ffi[0] != -1 && ball.bsx(ball.ffi[0], false, false).Pos.z >= Ceiling && ball.ffj[0] != -1 && MathUtil.cwo(ball.feb.x) < 300) {
				yieldBall = true;
			} else if (cost >= 0 || MathUtil.OppositeSigns(AnchorPosition.x - this.PosX, partner.PosX - this.PosX)) {
				claimBall = true;
			} else if (cost < FixedConst.cyk(-20) && ball.ffj[0] != -1 && MathUtil.OppositeSigns(ball.feb.x, this.PosX) && MathUtil.cwr(partner.AnchorPosition.x, ball.feb.x)) {
				yieldBall = true;
				swapSide = true;
			} else if (cost < FixedConst.cyk(-40)) {
				yieldBall = true;
				swapSide = true;
			}
			if (yieldBall) {
				Flags |= InputFlags.Moving | InputFlags.Yield;
				AimMode = fps;
				PendingAnim = AnimState.None;
				// The yielding player's x is ArcLimit or -256 by anchor side, flipped by swapSide,
				// then scaled by cyk(75).
				AnchorPosition.x = (AnchorPosition.x < 0 ^ swapSide ? ArcLimit : -256) * FixedConst.cyk(75);
				AnchorPosition.y = this.PosY;
				// A partner that is moving without a plan and is not yielding stops, and its
				// PendingForce is scaled down.
				if ((partner.Flags & InputFlags.Yield) == 0 && (partner.Flags & InputFlags.Moving) != 0 && partner.AimMode == fps) {
					partner.Flags &= ~InputFlags.Moving;
					partner.PendingForce *= FixedConst.cyk(33);
				}
				return true;
			}
			if (claimBall) {
				// When claiming, the partner holds its depth and covers the opposite x side.
				partner.Flags |= InputFlags.Moving;
				partner.AimMode = fps;
				partner.PendingAnim = AnimState.None;
				partner.AnchorPosition.y = partner.PosY;
				if (MathUtil.OppositeSigns(AnchorPosition.x, this.PosX)) {
					partner.AnchorPosition.x = (Fixed)(this.PosX > 0 ^ MathUtil.cwo(AnchorPosition.x) > 200 ? -256 : ArcLimit);
				} else {
					partner.AnchorPosition.x = (Fixed)(this.PosX > 0 ? -256 : ArcLimit);
				}
			}
		}
		Reward = step * ball.fev - ball.cb;
		AimMode = step - ball.bix + 1;
		Reward = Reward * 1000 + CGameTe.dao;
		if (AimMode < 0) {
			Reward = (Fixed)0;
			AimMode = fps;
		}
		return true;
	}
	internal bool AdjustLateralVelocity() {
		ActorState ball = Game.Ball;
		// Computer players use the plan's AimMode, and others use PreviousSteps. The value fps
		// disables the correction.
		int steps = Car.Soul == SoulKind.Computer ? AimMode : PreviousSteps;
		if (ball.feg * Circuit > 0 && steps != fps && MathUtil.cwo(AnchorPosition.y) < 740 && AnchorPosition.z < 200 && MathUtil.cwo(ball.y - this.PosY) < 400 && (Flags & InputFlags.Dodge) == 0 && ball.fei == 0 && MathUtil.cwo(this.PosY) < 700) {
			// The correction waits until ball.cb passes a threshold that shrinks as
			// Tuning[LastStatIndex] rises, unless ball.ffd is set.
			if (ball.cb >= FixedConst.cyk(20) + FixedConst.cyk(AimLimitRatio) * (1 - Tuning[LastStatIndex] * FixedConst.hle) || ball.ffd) {
				Fixed skill = (Tuning[21] + Tuning[LastStatIndex]) * FixedConst.cym(5);
				Fixed pressure = MathUtil.Min(FixedConst.cyk(DecayRate), (FixedConst.cyk(HalfScale) - Game.Pressure) * 5);
				// Speed blends GetMaxSpeed by skill, shrinks by the pressure term (capped at
				// cyk(DecayRate)), then adds BaseOffset2.
				Fixed speed = (GetMaxSpeed() * (FixedConst.cyk(80) + FixedConst.cyk(20) * skill) + skill) * (1 - pressure) + BaseOffset2;
				Fixed leftMargin, rightMargin;
				Fixed targetX = AnchorPosition.x;
				if (Car.Soul == SoulKind.Computer) {
					// Subtraction binds before the shift. For example, Level 3 and Aggression 2
					// give (3+2-1)>>2 = 1.
					speed -= Car.Level + Aggression - 1 >> 2;
					AnimState anim = (int)Behavior.Anim < HalfScale ? Behavior.Anim : PendingAnim;
					if (anim != AnimState.None) {
						// The stroke side gets the gap between body and hit offsets, minus 1, as
						// its margin. The other side gets 80.
						Fixed width = MathUtil.cwo(GetBodyOffset(anim).x - GetHitOffset(anim).x) - 1;
						if (GetBodyOffset(anim).x * Circuit > 0) {
							leftMargin = (Fixed)80;
							rightMargin = width;
						} else {
							leftMargin = width;
							rightMargin = (Fixed)80;
						}
					} else {
						leftMargin = rightMargin = (Fixed)60;
					}
					if (MathUtil.cwo(ball.biv.y) > FixedConst.cyk(BaseMultiplier)) {
						// targetX shifts along the ball's biv velocity to where the ball reaches
						// the player's y. This happens only when MathUtil.cwo(biv.y) is large
						// enough to divide by.
						targetX += ball.biv.x * (this.PosY - AnchorPosition.y) / ball.biv.y;
					}
				} else {
					leftMargin = LeftClearance;
					rightMargin = RightClearance;
				}
				if (Car.IsRetired && (bool)ExtraLift) {
					Fixed lift = ExtraLift * FixedConst.cyk(20);
					speed *= MathUtil.Max(FixedConst.cyk(HalfScale), 1 - lift);
				}
				Fixed spinFactor = MathUtil.cwp(Gains[33] - 170, (Fixed)(-15), (Fixed)DecayRate) / DecayRate + FixedConst.cyk(HalfScale);
				speed *= 1 - spinFactor * FixedConst.cym(14);
				Point3 predicted;
				cbi(out predicted, steps * CGameTe.eyq, true);
				// savedVelocity lets the fallback below start from the velocity the player had
				// before this call.
				Point3 savedVelocity = Velocity;
				// Both the predicted and the current x must be past the margin, so a player
				// already closing in is left alone.
				if (predicted.x - leftMargin > targetX && this.PosX - leftMargin > targetX) {
					if (Velocity.x > -speed) {
						Velocity.x = -speed;
						Flags |= InputFlags.Moving | InputFlags.Dodge;
						PendingForce += FixedConst.cym(DivisorB);
					}
				} else if (predicted.x + rightMargin < targetX && this.PosX + rightMargin < targetX && Velocity.x < speed) {
					Velocity.x = speed;
					Flags |= InputFlags.Moving | InputFlags.Dodge;
					PendingForce += FixedConst.cym(DivisorB);
				}
				if ((Flags & InputFlags.Dodge) != 0) {
					cbi(out predicted, steps * CGameTe.eyq, true);
					// If the sprint still misses, velocity is restored and the player instead
					// heads at speed toward the path sample at steps*cyk(66), offset by the margin
					// on the player's side.
					if (predicted.x - leftMargin > targetX || predicted.x + rightMargin < targetX) {
						Velocity = savedVelocity;
						ActorState.BoneSample sample = ball.bsx((steps * FixedConst.cyk(66)).ToInt(), true, false);
						Point3 direction = sample.Pos;
						if (this.PosX > direction.x) {
							direction.x += leftMargin;
						} else {
							direction.x -= rightMargin;
						}
						direction.x -= this.PosX;
						direction.y -= this.PosY;
						direction.z = (Fixed)0;
						direction.cns();
						Velocity = direction * speed;
						cbi(out predicted, steps * CGameTe.eyq, true);
					}
					// The fatigue and Patience cost is paid only when a dodge was applied.
					ApplyFatigue(FatigueKind.Sprint, FixedConst.cyk(HalfScale));
					Patience -= FixedConst.cyk(HalfScale);
					return true;
				}
			}
		}
		return false;
	}
	/// <summary>
	/// Sets the current action and its table-driven code and y offset. The uint cast sends negative
	/// and out-of-range actions (10 or more) to Idle. Phase changes only when phase is
	/// non-negative. Charge updates RestBonus (capped at 90) and Volley updates YogaBalance (capped
	/// at HalfScale).
	/// </summary>
	internal void SetMode(AthleteStats stats, ActionKind action, int phase = -1) {
		Assert.IsTrue((int)action < BaseMultiplier, string.Empty);
		if ((uint)action >= 10u) {
			action = ActionKind.Idle;
		}
		CurrentAction = action;
		ActionCode = ActionTable[(int)action];
		OffsetY = (Fixed)(-SteerTable[(int)action] * Circuit);
		if (phase >= 0) {
			Phase = phase;
		}
		if (CurrentAction == ActionKind.Charge) {
			Fixed ratio = Tuning[18] * FixedConst.hle;
			stats.RestBonus = MathUtil.Min(ComputeBonus(ratio) + ComputeScore(ratio, stats.PeakForm * FixedConst.cyk(95)), (Fixed)90);
		} else if (CurrentAction == ActionKind.Volley) {
			stats.YogaBalance = MathUtil.Min(20 + Times60(stats.PeakForm), (Fixed)HalfScale);
		}
	}
	/// <summary>
	/// Moves value toward range along its sign. In the plain branch, value 10 with step 2 and range
	/// 8 becomes 10*6/8 + 2 = 9.5, and repeated calls settle at range. In the random branch, range
	/// is also the fixed point when NextRandomValue returns 1. Zero is not positive, so it is
	/// pushed negative.
	/// </summary>
	internal void ApproachValue(ref Fixed value, Fixed step, Fixed range, bool randomize = false) {
		if (randomize) {
			value = value + CGameTe.NextRandomValue() * (value > 0 ? step : -step);
			value = value * (range / (range + step));
		} else {
			value = value * ((range - step) / range);
			value = value + (value > 0 ? step : -step);
		}
	}
	internal bool IsTooHigh(AthleteStats stats) {
		// For example, with ServeAngle 1 and CourtScale 0, the limit is 1389 - 200 = 1189.
		return MathUtil.cwo(stats.Pos.y) > 1389 - stats.ServeAngle * 200 + Fixed.FromDouble(Game.CourtScale * BaseOffset);
	}
	/// <summary>
	/// Returns false at depth 1389 or beyond. It returns true when the player is shallower than 690
	/// (490 against a Strong enemy) and is not lunging or diving. It returns false when SwimRate or
	/// KickPower is large. Otherwise it builds a randomized score and returns true when depth minus
	/// score is below 1189.
	/// </summary>
	internal bool ShouldYield(AthleteStats stats) {
		if (MathUtil.cwo(this.PosY) >= 1389) {
			return false;
		}
		bool committed = CurrentAction == ActionKind.Lunge || CurrentAction == ActionKind.Dive;
		Fixed limit = (Fixed)690;
		if (stats.ddz == EnemyKind.Strong) {
			limit -= 200;
		}
		if (MathUtil.cwo(this.PosY) < limit && !committed) {
			return true;
		}
		if (MathUtil.cwo(stats.SwimRate) > 1250 || MathUtil.cwo(stats.KickPower) > 600) {
			return false;
		}
		ActorState ball = Game.Ball;
		PlayerController opponent = Game.Players[stats.StrengthLevel];
		Point3 ownReach;
		ComputeMinTime(out ownReach, false);
		Point3 opponentReach;
		opponent.ComputeMinTime(out opponentReach, true);
		Fixed distance = (opponentReach - stats.TravelVector).cnq();
		Fixed weight = stats.IsInjured ? FixedConst.cyk(125) : FixedConst.cyk(HalfScale);
		if (IsCurrentStyle(Condition.Defensive) && stats.IsInjured) {
			weight = (Fixed)1;
		}
		Fixed score = (FixedConst.cyk(HalfScale) + CGameTe.NextRandomValue()) * distance * weight;
		Fixed bias = Tuning[31] * FixedConst.hle;
		// Depth beyond 1189, doubled and divided by the style gain, is subtracted from the score,
		// with a floor of FixedConst.hlc.
		score -= MathUtil.Max(FixedConst.hlc, (MathUtil.cwo(this.PosY) - 1189) * 2 / StyleGains[(int)fso.Style]);
		bias *= StyleWeights[(int)fso.Style] - FixedConst.cyk(75);
		// & binds before ^, so this reads the other PlayerActive entry. bias is halved when that
		// entry is set.
		if (Game.PlayerActive[ActiveSide & 1 ^ 1]) {
			bias >>= 1;
		}
		if (CurrentAction == ActionKind.Volley && MathUtil.cwo(stats.SwimRate) > 939) {
			// + binds before <<, so Tuning 50 adds (50+100)<<1 = 300.
			score += Tuning[LastStatIndex] + 100 << 1;
		} else if (stats.IsInjured) {
			bias *= IsCurrentStyle(Condition.Defensive) ? FixedConst.cyk(BaseOffset) : (Fixed)2;
		}
		score *= StyleWeights[(int)fso.Style] * (1 + bias);
		score -= MaxSpeedGap * bias;
		bool hasPartner = Game.PlayerActive[ActiveSide & 1];
		if (!hasPartner) {
			Fixed depthGap = 1089 - MathUtil.cwo(opponentReach.y);
			if (MathUtil.cwo(opponentReach.y) < 640) {
				depthGap *= FixedConst.cyk(175);
			}
			score -= (1 + CGameTe.NextRandomValue()) * depthGap / 4;
		} else {
			score += 128;
		}
		if (!stats.IsInjured && Behavior.Anim != AnimState.Lob && Patience >= 1) {
			score -= BaseOffset;
		} else if (IsCurrentStyle(Condition.Defensive)) {
			score -= 100;
		} else {
			score -= 75;
		}
		// Forward signed velocity costs DivisorB per unit. Backward velocity subtracts a
		// non-positive value, so it raises the score.
		if (Velocity.y * Circuit > 0) {
			score -= Velocity.y * Circuit * DivisorB;
		} else {
			score -= Velocity.y * Circuit * 5;
		}
		score -= MathUtil.Max(FixedConst.hlc, MathUtil.cwo(ownReach.x) - 100) >> 1;
		Fixed dx = stats.KickPower - ball.x;
		Fixed side = (ball.x - this.PosX) * dx;
		if (side >= 0) {
			score += MaxSpeedGap - MathUtil.Max(FixedConst.hlc, MathUtil.cwo(MathUtil.cwo(dx) - MaxSpeedGap)) * 2;
		} else {
			score += 100 - MathUtil.Min((Fixed)350, MathUtil.cwo(dx)) * FixedConst.cyk(BaseOffset);
		}
		Fixed[] teamStats = Game.AverageStats[ActiveSide & 1].Values;
		// For a solo player, the team ratio of entry BonusRate over entry 16 is compared with an
		// expected value. That value blends NeutralSteer with the recent rate, weighted by entry
		// 18 halved and capped at hld. The shaped deviation is weighted by entry 16 halved, with a
		// floor of hld.
		if (!hasPartner && (bool)teamStats[16]) {
			Fixed ratio = teamStats[BonusRate] / teamStats[16];
			Fixed expected = NeutralSteer;
			if ((bool)teamStats[18]) {
				Fixed recent = teamStats[LastStatIndex] / teamStats[18];
				Fixed blendWeight = MathUtil.Min(FixedConst.hld, teamStats[18] >> 1);
				expected = recent * blendWeight + expected * (1 - blendWeight);
			}
			ratio -= expected;
			if (ratio >= 0) {
				ratio = MathUtil.cwy(ratio / (1 - NeutralSteer)) * 80;
			} else {
				ratio = -MathUtil.cwy(-ratio / NeutralSteer) * 80;
			}
			score += ratio * MathUtil.Max(FixedConst.hld, teamStats[16] >> 1);
		}
		score *= StyleGains[(int)fso.Style];
		score -= StyleBaseCost[(int)fso.Style] + StyleSlopeCost[(int)fso.Style] * CGameTe.NextRandomValue();
		score += MathUtil.cxd(FixedConst.hlc, (Fixed)(-1500), (Fixed)1500, GetStrategy(ModifierKind.NetApproach) * FixedConst.hle);
		if (committed) {
			score -= 600;
		}
		// Negative scores are softened against Strong or Medium enemies, which makes a true result
		// less likely.
		if (score < 0) {
			if (stats.ddz == EnemyKind.Strong) {
				score *= FixedConst.cyk(60);
			} else if (stats.ddz == EnemyKind.Medium) {
				score *= FixedConst.cyk(80);
			}
		}
		if (MathUtil.cwo(this.PosY) - score < 1189) {
			return true;
		}
		return false;
	}
}
