/*
 * Turns match state into movement targets, random decisions and bone pose adjustments for one
 * player. The fixed-point helpers (ComputeDeltaPosition, the limit getters, AutoPos) read shared
 * Game state such as Game.Ball, Game.Players and Game.qk. They write back into AthleteStats,
 * Velocity, PosX/PosY and the flags passed by reference. The Roll* methods build a chance from
 * tuning values and compare it with one CGameTe.NextRandomValue draw per call. The float-based
 * methods reshape bones: SmoothAimAngles feeds UpdateAimLook, and SolveIk chains ground clamping,
 * cdk or ApplyPlantedFeet, and at most one full-body IK solver update, keeping per-foot data in
 * FootStates and BodyState between calls.
 */
using UnityEngine;
using RootMotion.FinalIK;

internal partial class PlayerController : ActorBase
{
    /// <summary>
    /// Fills stats.TravelVector with a target point. When the player picked by stats.StrengthLevel
    /// is well short of stats.SwimRate by the cwo measure, the point goes on the line from
    /// Game.Ball toward (KickPower, SwimRate) at a capped depth. Otherwise it starts at (KickPower,
    /// SwimRate) and is pushed along the ball's fdy by a factor that shrinks as Game.qk grows.
    /// </summary>
    internal void ComputeDeltaPosition(AthleteStats stats)
    {
        PlayerController target = Game.Players[stats.StrengthLevel];
        ActorState state = Game.Ball;

        // z is cleared first, so both branches produce a point in the x-y plane.
        stats.TravelVector.z = (Fixed)0;

        if (MathUtil.cwo(target.PosY) < MathUtil.cwo(stats.SwimRate) - 100)
        {
            // The depth is 200 short of SwimRate but not below cyi(BaseOffset), then multiplied by
            // the target's Circuit.
            stats.TravelVector.y = MathUtil.Max(FixedConst.cyi(BaseOffset), MathUtil.cwo(stats.SwimRate) - 200) * target.Circuit;
            // ratio is how far along y the new point lies between the ball and SwimRate. E.g. ball
            // y 0, SwimRate 1000 and TravelVector.y 600 give 0.6, so x becomes 0.6 of KickPower
            // plus 0.4 of the ball's x, keeping the point on that straight line.
            Fixed ratio = (stats.TravelVector.y - state.y) / (stats.SwimRate - state.y);
            stats.TravelVector.x = stats.KickPower * ratio + state.x * (1 - ratio);
        }
        else
        {
            stats.TravelVector.x = stats.KickPower;
            stats.TravelVector.y = stats.SwimRate;
            Point3 offset = state.fdy * FixedConst.cyk(66);
            Point3 scaled = offset * state.fey;
            // factor falls linearly as Game.qk rises, at the rate cym(125), so a larger qk
            // shortens the push added below.
            Fixed factor = FixedConst.cyk(DivisorB) - Game.qk * FixedConst.cym(125);
            stats.TravelVector += scaled * factor;
        }
    }

    internal void ApplyDeltaPosition(AthleteStats stats, bool flag)
    {
        cce(stats, flag, (Fixed)BaseOffset);
    }

    /// <summary>
    /// Returns 700 minus the other player's |PosY|, clamped between BaseOffset (near) or ArcLimit
    /// (far) and 640. E.g. PosY 100 gives 600, and PosY -50 gives 650, clamped to 640. The result
    /// is then raised to at least 500, or 400 when not near, while the condition below holds.
    /// </summary>
    internal int ComputeFootLimit(PlayerController other, bool near = true)
    {
        int limit = Mathf.Clamp(700 - Mathf.Abs((int)other.PosY), near ? BaseOffset : ArcLimit, 640);

        // && binds tighter than ||, so the second test needs both Game.PlayerActive at (ActiveSide
        // & 1) ^ 1 and the player at index other.ActiveSide ^ 2 being within 640.
        if (MathUtil.cwo(other.PosY) < 640 || Game.PlayerActive[ActiveSide & 1 ^ 1] && MathUtil.cwo(Game.Players[other.ActiveSide ^ 2].PosY) < 640)
        {
            int minimum = 500;
            if (!near)
            {
                minimum -= 100;
            }
            limit = Mathf.Max(limit, minimum);
        }

        return limit;
    }

    /// <summary>
    /// Picks a player index of the opposite parity from ActiveSide. When that side is active, it
    /// returns whichever of side and side + 2 has the smaller cwo(PosY), with ties going to side +
    /// 2. Otherwise it returns side. E.g. for ActiveSide 2, side is 1, so the choice is between
    /// players 1 and 3.
    /// </summary>
    internal int SelectLowerSide()
    {
        // + binds tighter than &, so this is (ActiveSide + 1) & 1: 0 for odd ActiveSide, 1 for
        // even.
        int side = ActiveSide + 1 & 1;
        if (Game.PlayerActive[side])
        {
            if (MathUtil.cwo(Game.Players[side].PosY) < MathUtil.cwo(Game.Players[side + 2].PosY))
            {
                return side;
            }

            return side + 2;
        }

        return side;
    }

    /// <summary>
    /// Adjusts chance in place, so the caller keeps the modified value, then rolls against it. When
    /// the team at ActiveSide &amp; 1 is inactive, chance is reshaped from recorded averages; when
    /// it is active, chance becomes cyk(DivisorB) plus cyk(75) times chance. Both paths then go
    /// through cxd with the ebk strategy.
    /// </summary>
    internal bool RollStepChance(ref Fixed chance)
    {
        Fixed[] values = Game.AverageStats[ActiveSide & 1].Values;

        if (!Game.PlayerActive[ActiveSide & 1])
        {
            // When values[21] tests false, the averaging is skipped, and the division by
            // values[21] below never runs.
            if ((bool)values[21])
            {
                Fixed ratio = values[20] / values[21];
                Fixed threshold = FixedConst.cyk(65);
                Fixed weight;

                // When values[23] is set, cxc moves the threshold toward values[22] / values[23],
                // weighted by values[23] shifted right once and capped at hld, so a larger
                // values[23] pulls harder.
                if ((bool)values[23])
                {
                    Fixed secondary = values[22] / values[23];
                    weight = MathUtil.Min(FixedConst.hld, values[23] >> 1);
                    threshold = MathUtil.cxc(threshold, secondary, weight);
                }

                // From here ratio is signed: zero or more means the average met the threshold.
                ratio -= threshold;
                Fixed adjusted;

                if (ratio >= 0)
                {
                    // Meeting the threshold moves chance toward hld by cxc, with ratio as the
                    // weight, capped at hld.
                    adjusted = MathUtil.Min(FixedConst.hld, MathUtil.cxc(chance, FixedConst.hld, ratio));
                }
                else
                {
                    // Falling short scales chance by 1 + ratio, but by no less than cyk(DivisorB).
                    adjusted = chance * MathUtil.Max(FixedConst.cyk(DivisorB), 1 + ratio);
                }

                if (Game.Outcome != 0 && ratio >= 0)
                {
                    // + binds tighter than >>, so this is (adjusted + chance) >> 1, taking
                    // adjusted halfway back toward the incoming chance.
                    adjusted = adjusted + chance >> 1;
                }

                // The result is blended with the incoming chance, weighted by values[21] shifted
                // right once and capped at hld, so a small values[21] leaves chance mostly as it
                // was.
                weight = MathUtil.Min(FixedConst.hld, values[21] >> 1);
                chance = adjusted * weight + chance * (1 - weight);
            }
        }
        else
        {
            chance = 1 * FixedConst.cyk(DivisorB) + chance * FixedConst.cyk(75);
        }

        chance = MathUtil.cxd(chance, FixedConst.hlc, FixedConst.hld, GetStrategy(ModifierKind.ebk) * FixedConst.hle);

        // True when the draw is below the final chance.
        return CGameTe.NextRandomValue() < chance;
    }

    /// <summary>
    /// Builds a chance from two endpoints and a cap, then rolls once. Unless fixedRate, both
    /// endpoints are scaled by max(hlc, level) * 9 + cyk(BaseMultiplier), capped at hld. The chance
    /// is cxc between low and high, with blend passed through cwp. It is then moved toward
    /// capPercent by a weight from Tuning[6], and finally passed through cxd with level before the
    /// comparison.
    /// </summary>
    internal bool RollWithWeights(int lowPercent, int highPercent, int capPercent, Fixed level, Fixed blend, bool fixedRate)
    {
        Fixed low = FixedConst.cyk(lowPercent);
        Fixed high = FixedConst.cyk(highPercent);

        if (!fixedRate)
        {
            Fixed scale = MathUtil.Min(FixedConst.hld, MathUtil.Max(FixedConst.hlc, level) * 9 + FixedConst.cyk(BaseMultiplier));
            low *= scale;
            high *= scale;
        }

        Fixed chance = MathUtil.cxc(low, high, MathUtil.cwp(blend, FixedConst.hlc, FixedConst.hld));
        // The numerator of the cap weight is zero when Tuning[6] * hle equals cyk(75) and grows
        // with Tuning[6]; the cwp call bounds the weight with hlc and hld.
        chance = MathUtil.cxc(chance, FixedConst.cyk(capPercent), MathUtil.cwp((Tuning[6] * FixedConst.hle - FixedConst.cyk(75)) / FixedConst.cyk(20), FixedConst.hlc, FixedConst.hld));

        // The upper bound given to cxd is never below HalfScale, even when chance is small.
        return CGameTe.NextRandomValue() < MathUtil.cxd(chance, (Fixed)0, MathUtil.Max(chance, (Fixed)HalfScale), level);
    }

    /// <summary>
    /// Slow, Fast and Stop differ only in how blend is read from Game.qk and which Gains entry (4,
    /// 5 or 6) sets fixedRate.
    /// </summary>
    internal bool RollChanceSlow(int lowPercent, int highPercent, int capPercent, Fixed level)
    {
        // blend is 0 at qk = cyk(75) and 1 at qk = cyk(-50).
        Fixed blend = (Game.qk - FixedConst.cyk(75)) / (FixedConst.cyk(-50) - FixedConst.cyk(75));
        return RollWithWeights(lowPercent, highPercent, capPercent, level, blend, (bool)Gains[4]);
    }

    internal bool RollChanceFast(int lowPercent, int highPercent, int capPercent, Fixed level)
    {
        // blend is 0 at qk = cyk(-50) and 1 at qk = cyk(DivisorB), continuing from where
        // RollChanceSlow reaches 1.
        Fixed blend = (Game.qk - FixedConst.cyk(-50)) / (FixedConst.cyk(DivisorB) - FixedConst.cyk(-50));
        return RollWithWeights(lowPercent, highPercent, capPercent, level, blend, (bool)Gains[5]);
    }

    internal bool RollChanceStop(int lowPercent, int highPercent, int capPercent, Fixed level)
    {
        // blend is how far cwo(qk) lies past cyk(DivisorB), divided by cyk(20).
        Fixed blend = (MathUtil.cwo(Game.qk) - FixedConst.cyk(DivisorB)) / FixedConst.cyk(20);
        return RollWithWeights(lowPercent, highPercent, capPercent, level, blend, (bool)Gains[6]);
    }

    internal bool RollChanceRange(Fixed level, int minPercent, int maxPercent = 100)
    {
        return CGameTe.NextRandomValue() < MathUtil.cxd(FixedConst.cyk(minPercent), FixedConst.hlc, FixedConst.cyk(maxPercent), level);
    }

    /// <summary>
    /// bzz(false) runs before the state is played and updated, and UpdateCamera runs only after
    /// el.Update(0f).
    /// </summary>
    internal void ForceAnimationState(AnimState state, float time)
    {
        bzz(false);
        this.el.PlayFixedTime(state, time, 0);
        this.el.Update(0f);
        UpdateCamera(false);
    }

    /// <summary>
    /// RollAxis is a signed axis index: its absolute value minus one selects x, y or z, and its
    /// sign selects the direction. E.g. -2 yields (0, -1, 0). Zero falls back to defaultAxis.
    /// </summary>
    internal Vector3 GetRollAxis()
    {
        Vector3 axis;

        if (RollAxis != 0)
        {
            axis = Vector3.zero;
            axis[Mathf.Abs(RollAxis) - 1] = RollAxis > 0 ? 1f : -1f;
        }
        else
        {
            axis = defaultAxis;
        }

        return axis;
    }

    /// <summary>
    /// Eases AimPitch and AimYaw toward targets. The targets stay zero, so the angles relax toward
    /// neutral, unless the ball is visible, the state checks pass and both arm links exist. In that
    /// case Game.ComputeHeadAngles derives the targets from arm base and tip points and may report
    /// a limit in blocked. The easing loop runs once, or GuardPressure / 2 + 1 times while in play.
    /// </summary>
    internal void SmoothAimAngles(Fixed target, float scale = 0f, bool force = false)
    {
        ActorState state = Game.Ball;
        float pitchTarget = 0f;
        float yawTarget = 0f;
        bool blocked = false;

        if (!state.m_Hidden)
        {
            // force skips every other check. Otherwise Game.aes must be 0 or 1, and the ball's fei
            // below 2. cb must be at least cyk(5) when bhz is CarClass.den. When aes is 0, this
            // player must not be the Receiver.
            if (force || (int)Game.aes <= 1 && (bhz != CarClass.den || state.cb >= FixedConst.cyk(5)) && state.fei < 2 && ((int)Game.aes != 0 || ActiveSide != Game.Receiver))
            {
                if (LeftArm != null && RightArm != null)
                {
                    Vector3 axis = GetRollAxis();
                    // Each arm is sampled at its origin and at the roll axis offset, giving the
                    // two segments passed to ComputeHeadAngles.
                    TransformBoneVector(LeftArm, Vector3.zero, out Vector3 leftBase, false);
                    TransformBoneVector(LeftArm, axis, out Vector3 leftTip, false);
                    TransformBoneVector(RightArm, Vector3.zero, out Vector3 rightBase, false);
                    TransformBoneVector(RightArm, axis, out Vector3 rightTip, false);
                    float gain = Gains[DecayRate].ToFloat();
                    blocked = Game.ComputeHeadAngles(ref leftBase, ref leftTip, ref rightBase, ref rightTip, out pitchTarget, out yawTarget, gain);
                    Fixed delta = target - Midpoint;
                    // AimYaw also gains target minus Midpoint, times gain, scaled so that a
                    // difference of 2048 adds gain times pi.
                    AimYaw += delta.ToFloat() * gain * 3.1415927f / 2048f;
                }
            }
        }

        // E.g. GuardPressure 4 in play gives 3 easing passes.
        int steps = Game.IsInPlay ? Game.GuardPressure / 2 + 1 : 1;
        float stepSize = 0.05235988f;

        if (scale != 0f)
        {
            stepSize *= scale;
        }

        for (int i = 0; i < steps; i++)
        {
            // Each angle moves only while it is more than 1.5 steps from its target. The move
            // shrinks with the excess but not below 0.2 of a step. E.g. step 0.1 and gap 0.2 give
            // excess 0.05 and a 0.05 move, leaving 0.15; the angle then stops, so a gap of up to
            // 1.5 steps remains.
            float excess = Mathf.Abs(AimPitch - pitchTarget) - stepSize * 1.5f;

            if (excess > 0f)
            {
                float pitchStep = stepSize * Mathf.Clamp(excess / stepSize, 0.2f, 1f);
                AimPitch = Mathf.MoveTowards(AimPitch, pitchTarget, pitchStep);
            }

            // When blocked, yaw is first clamped so it does not lie beyond yawTarget on the
            // target's side of zero.
            if (blocked)
            {
                if (yawTarget < 0f)
                {
                    AimYaw = Mathf.Max(yawTarget, AimYaw);
                }
                else if (yawTarget > 0f)
                {
                    AimYaw = Mathf.Min(yawTarget, AimYaw);
                }
            }

            excess = Mathf.Abs(AimYaw - yawTarget) - stepSize * 1.5f;

            if (excess > 0f)
            {
                float yawStep = stepSize * Mathf.Clamp(excess / stepSize, 0.2f, 1f);
                AimYaw = Mathf.MoveTowards(AimYaw, yawTarget, yawStep);
            }
        }
    }

    /// <summary>
    /// Applies the aim angles to the arm bones. It returns early when CGameTe.faw is nonzero, when
    /// eyk is false or when an AimSolver exists. The scale passed on is Time.deltaTime over
    /// m_SecondByFrame, so easing steps grow with elapsed time.
    /// </summary>
    internal void UpdateAimLook()
    {
        if (CGameTe.faw != 0 || !CGameTe.eyk || AimSolver != null)
        {
            return;
        }

        if (CGameTe.eya.bjq)
        {
            // In bjq mode, a player whose bit 1 << ActiveSide is set in bjp is left as it is.
            if ((CGameTe.eya.bjp & 1 << ActiveSide) != 0)
            {
                return;
            }

            SmoothAimAngles(Midpoint, Time.deltaTime / CGameSys.m_SecondByFrame, true);
        }
        else
        {
            // Outside bjq, the previous Midpoint is the target and is then replaced, so the aim
            // trails Midpoint by one call.
            SmoothAimAngles(PreviousAngle, Time.deltaTime / CGameSys.m_SecondByFrame, false);
            PreviousAngle = Midpoint;
            if (Game.IsInPlay && Game.GuardPressure != 0)
            {
                // Lerp keeps blend of the distance from the base angles. E.g. GuardPressure 5
                // gives 0.5, halving the distance from AimPitchBase and AimYawBase.
                float blend = 5f / (Game.GuardPressure + 5);
                AimPitch = Mathf.Lerp(AimPitchBase, AimPitch, blend);
                AimYaw = Mathf.Lerp(AimYawBase, AimYaw, blend);
            }
        }

        if (AimPitch != 0f || AimYaw != 0f)
        {
            Vector3 pitchEuler = Vector3.zero;
            Vector3 yawEuler = Vector3.zero;

            // PitchAxis and YawAxis use the same signed-index form as RollAxis; zero skips that
            // rotation.
            if (PitchAxis != 0)
            {
                float pitchDegrees = Mathf.Rad2Deg * AimPitch;
                pitchEuler[Mathf.Abs(PitchAxis) - 1] = PitchAxis < 0 ? -pitchDegrees : pitchDegrees;
            }

            if (YawAxis != 0)
            {
                float yawDegrees = Mathf.Rad2Deg * AimYaw * 0.5f;
                yawEuler[Mathf.Abs(YawAxis) - 1] = YawAxis < 0 ? -yawDegrees : yawDegrees;
            }

            Quaternion pitchRotation = Quaternion.Euler(pitchEuler);
            Quaternion yawRotation = Quaternion.Euler(yawEuler);
            // Yaw, at half angle, goes on both arms, and pitch only on LeftArm. Both are
            // premultiplied onto the current local rotation, so they add to the pose already
            // there.
            RightArm.fh.localRotation = yawRotation * RightArm.fh.localRotation;
            LeftArm.fh.localRotation = yawRotation * pitchRotation * LeftArm.fh.localRotation;
        }
    }

    internal Transform GetBone(BoneSlot slot)
    {
        return BoneTransforms[(int)slot];
    }

    /// <summary>
    /// Zero unless AimMode is fps. The weight falls linearly with the gap between Game.ServeBias
    /// and BodyState.Stamina, reaching 0 at half of range, and is then scaled by 1 -
    /// BodyState.Fatigue. E.g. range 2, gap 0.5, scale 1 and Fatigue 0 give 0.5.
    /// </summary>
    internal float ComputeSideWeight(float range, float scale = 1f)
    {
        float weight = AimMode == fps ? 1f - Mathf.Abs(Game.ServeBias - BodyState.Stamina) / (range * 0.5f) : 0f;

        return Mathf.Clamp01(weight * scale) * (1f - BodyState.Fatigue);
    }

    /// <summary>
    /// These accessors pass fixed chain or effector values to the FullBodyIk solver; the two
    /// effector getters return the RightHand and LeftHand effectors.
    /// </summary>
    internal IKMappingLimb GetLimbMapping()
    {
        FullBodyBipedChain chain = FullBodyBipedChain.LeftArm;
        return FullBodyIk.solver.glu(chain);
    }

    internal FBIKChain GetPrimaryChain()
    {
        FullBodyBipedChain chain = FullBodyBipedChain.LeftArm;
        return FullBodyIk.solver.glq(chain);
    }

    internal FBIKChain GetSecondaryChain()
    {
        FullBodyBipedChain chain = FullBodyBipedChain.RightArm;
        return FullBodyIk.solver.glq(chain);
    }

    internal IKEffector GetRightFootEffector()
    {
        FullBodyBipedEffector effector = FullBodyBipedEffector.RightHand;
        return FullBodyIk.solver.gls(effector);
    }

    internal IKEffector GetLeftFootEffector()
    {
        FullBodyBipedEffector effector = FullBodyBipedEffector.LeftHand;
        return FullBodyIk.solver.gls(effector);
    }

    /// <summary>
    /// Runs the IK pass. Each stage reports whether it moved an effector, and
    /// FullBodyIk.solver.Update runs only if at least one did. The method returns at once with no
    /// FullBodyIk, or in the main menu view (unless Localizer.ddr) while the 3D menu camera is
    /// disabled.
    /// </summary>
    internal void SolveIk()
    {
        bool menuView = CGameSys.m_Menu == gp.Main && !Localizer.ddr();
        if (FullBodyIk == null || menuView && !CGameSys.m_VisibilityCameraMenu3D.enabled)
        {
            return;
        }
        bool changed = false;
        // ClampedThisFrame is reset here and stays false unless something during this call raises
        // it.
        FootPlanter.m_Ignore = true;
        ClampedThisFrame = false;
        // Sampled before the stages, so @get holds the primary slot's displacement over the whole
        // pass.
        Vector3 startPosition = GetSlotPrimary().fh.position;
        if (Latched)
        {
            changed |= ClampFeetAboveGround();
        }
        // In the menu view, cdk is not called and the frame counts as not handled.
        bool handled = menuView ? false : cdk();
        changed |= handled;
        if (!handled)
        {
            // When cdk did not handle the frame, BodyState.Wind decays toward zero by 0.02 per
            // call, and planted feet are applied instead.
            BodyState.Wind = Vector3.MoveTowards(BodyState.Wind, Vector3.zero, 0.02f);
            changed |= ApplyPlantedFeet();
        }
        if (changed)
        {
            Quaternion leftTarget = LeftHandTarget.fh.localRotation;
            Quaternion rightTarget = RightHandTarget.fh.localRotation;
            FullBodyIk.solver.Update();
            if (LeftHandIk != null)
            {
                // Each hand IK bone gets the same rotation change its target went through during
                // the solve, premultiplied onto its own local rotation.
                LeftHandIk.fh.localRotation = LeftHandTarget.fh.localRotation * Quaternion.Inverse(leftTarget) * LeftHandIk.fh.localRotation;
                RightHandIk.fh.localRotation = RightHandTarget.fh.localRotation * Quaternion.Inverse(rightTarget) * RightHandIk.fh.localRotation;
            }
        }
        @get = GetSlotPrimary().fh.position - startPosition;
        // Moved stays set only when ClampedThisFrame was raised during this pass.
        if (!ClampedThisFrame)
        {
            Moved = false;
        }
        // cdw runs on every path past the first guard, including frames with no change.
        cdw(menuView);
    }

    /// <summary>
    /// Rotates bone ehr by angle around the axis perpendicular to the fmw-eku segment and
    /// direction. It then rotates target by angle * ratio around the axis perpendicular to
    /// direction and to LeftHand's offset from GetSlotThird, which is measured after the first
    /// rotation.
    /// </summary>
    internal void RotateArmTowards(Transform target, float angle, float ratio, Vector3 direction)
    {
        Vector3 arm = GetBone(BoneSlot.fmw).position - GetBone(BoneSlot.eku).position;
        Vector3 axis = Vector3.Cross(arm, direction);
        Quaternion rotation = Quaternion.AngleAxis(angle, axis);
        GetBone(BoneSlot.ehr).rotation = rotation * GetBone(BoneSlot.ehr).rotation;
        Vector3 origin = GetSlotThird().fh.position;
        arm = LeftHand.fh.position - origin;
        axis = Vector3.Cross(arm, direction);
        rotation = Quaternion.AngleAxis(angle * ratio, axis);
        target.rotation = rotation * target.rotation;
    }

    /// <summary>
    /// frp's state takes priority; this player's own state is used only when frp reports
    /// AnimState.None.
    /// </summary>
    internal AnimState GetActivePose()
    {
        AnimState pose = frp.el.CurrentState;

        if (pose != AnimState.None)
        {
            return pose;
        }

        return this.el.CurrentState;
    }

    internal void CopyBoneTransform(BoneSlot slot, Transform source)
    {
        Transform bone = GetBone(slot);
        bone.position = source.position;
        bone.rotation = source.rotation;
    }

    internal void SetBonePosition(BoneSlot slot, Transform source)
    {
        GetBone(slot).position = source.position;
    }

    /// <summary>
    /// Morale is 1 while the distance from BodyState.Velocity is up to 0.25 * scale, and falls
    /// linearly to 0 at 1.2 * scale. E.g. scale 1 and distance 0.725 give 0.5.
    /// </summary>
    internal void UpdateBodyBalance(Vector3 position, float scale)
    {
        Vector3 offset = position - BodyState.Velocity;
        BodyState.Morale = 1f - Mathf.Clamp01((offset.magnitude - 0.25f * scale) / (0.95000005f * scale));
    }

    /// <summary>
    /// Pushes the foot effectors along a horizontal side axis so each foot sits at least 0.2 from
    /// the center on its own side: negative for the left foot, positive for the right. The push is
    /// full at or below 0.15 * Aggressiveness in height and zero at 0.45 * Aggressiveness.
    /// </summary>
    internal void ApplyHandRetreat()
    {
        Vector3 side = this.fh.right;
        Vector3 center = Root.fkj.fh.position;
        if (IsLeftHanded())
        {
            // Bone fmr is posed at BodyState.Facing only to read its rotation, then restored.
            Quaternion saved = GetBone(BoneSlot.fmr).localRotation;
            GetBone(BoneSlot.fmr).localRotation = BodyState.Facing;
            side = Root.fh.rotation * GetBone(BoneSlot.fmr).rotation * side;
            GetBone(BoneSlot.fmr).localRotation = saved;
        }
        else
        {
            side = Root.fh.rotation * Quaternion.Inverse(this.fh.rotation * BodyState.Facing) * side;
        }
        // The axis is flattened and renormalized so the push stays horizontal.
        side.y = 0f;
        side.Normalize();
        if (IsLeftHanded())
        {
            side *= -1f;
        }
        for (int j = 0; j < 2; j++)
        {
            IKEffector effector = FullBodyIk.solver.gls(j == 0 ? FullBodyBipedEffector.LeftFoot : FullBodyBipedEffector.RightFoot);
            Vector3 footPosition = effector.bone.transform.position;
            float sign = j == 0 ? -1f : 1f;
            Vector3 toFoot = footPosition - center;
            float distance = Vector3.Dot(toFoot, side);
            // E.g. a right foot 0.1 along side is pushed out by 0.1 times weight; a foot already
            // 0.3 out on its own side is left alone.
            if (distance * sign < 0.2f)
            {
                float height = Aggressiveness.ToFloat();
                // E.g. Aggressiveness 1 and a foot at height 0.3 give weight 0.5.
                float weight = 1f - Mathf.Clamp01((footPosition.y - 0.15f * height) / (0.29999998f * height));
                effector.positionOffset -= side * (distance - 0.2f * sign) * weight;
            }
        }
    }

    /// <summary>
    /// Limits how far Spine's rotation may drift from frp's Spine, with nothing done within 20
    /// degrees. Unless keepLegs is set, bone fmr takes the excess over 20 degrees, up to 70. A
    /// share of the angle from ccv is then spread over three spine links.
    /// </summary>
    internal void ClampBodyRotation(bool keepLegs)
    {
        Quaternion current = Spine.fh.rotation;
        Quaternion target = frp.Spine.fh.rotation;
        float angle = Quaternion.Angle(current, target);
        if (angle > 20f)
        {
            float step;
            Quaternion delta;
            if (!keepLegs)
            {
                // E.g. a 50 degree gap rotates fmr by 30 degrees; a 120 degree gap is capped at
                // 70.
                step = Mathf.Min(angle - 20f, 70f);
                target = Quaternion.RotateTowards(current, target, step);
                delta = target * Quaternion.Inverse(current);
                GetBone(BoneSlot.fmr).rotation = delta * GetBone(BoneSlot.fmr).rotation;
            }
            // When the fmr step ran, target was replaced by that partial rotation, so the spine
            // turn below is measured against it and cannot exceed it.
            step = angle * ccv(0.33f, 1.25f, false, -1f);
            if (step > 20f)
            {
                step = Mathf.Min(step - 20f, 70f);
                target = Quaternion.RotateTowards(current, target, step);
                delta = target * Quaternion.Inverse(current);
                BoneLink link = Spine;
                // Lerp from identity cuts the rotation to about a third; it is applied to Spine
                // and the next two fkj links.
                delta = Quaternion.Lerp(Quaternion.identity, delta, 0.33333334f);
                int count = 0;
                while (count < 3)
                {
                    link.fh.rotation = delta * link.fh.rotation;
                    count++;
                    link = link.fkj;
                }
            }
        }
    }

    /// <summary>
    /// Leans the hips and spine around -z when target.x leaves a band around a base x, with a dead
    /// zone of 0.05 * scale. A fresh call takes the base from PosX and the drop from the fmw bone.
    /// A cached call reuses BodyState.Acceleration.x and Warmth and leans only the spine.
    /// </summary>
    internal void ApplyLegRotation(bool useCached, Vector3 target, float scale)
    {
        float deadZone = 0.05f * scale;
        float angleFactor = 45f / scale;
        float dropFactor = 2f / scale;
        float drop;
        if (!useCached)
        {
            // drop is zero or negative: how far target.y sits below the fmw bone, with 0.05 of
            // slack. It is stored in Warmth for cached calls.
            drop = Mathf.Min(0f, target.y - GetBone(BoneSlot.fmw).position.y + 0.05f);
            BodyState.Warmth = drop;
            BodyState.Focus = 0f;
        }
        else
        {
            drop = BodyState.Warmth;
        }
        float hipAngle = 0f;
        float spineAngle = 0f;
        float spineWeight = ccv(0.5f, 1.25f, false, -1f) * BodyState.Morale;
        float baseX = useCached ? BodyState.Acceleration.x : this.PosX.ToFloat() * 0.01f;
        if (target.x > baseX)
        {
            // The band reaches Stride * 0.01 to the right. A negative drop adds to the overshoot,
            // so a lower target leans further.
            float overshoot = target.x - (baseX + BodyState.Stride.ToFloat() * 0.01f) - drop * dropFactor;
            if (overshoot < deadZone)
            {
                return;
            }
            // E.g. scale 1 and overshoot 0.3 give (0.3 - 0.05) * 45 = 11.25 degrees, capped at 45;
            // the spine angle is also multiplied by spineWeight.
            hipAngle = Mathf.Min(45f, (overshoot - deadZone) * angleFactor);
            spineAngle = Mathf.Min(45f, (overshoot - deadZone) * spineWeight * angleFactor);
        }
        else
        {
            // To the left the band reaches Gait * 0.01, and drop deepens the undershoot the same
            // way.
            float undershoot = target.x - (baseX - BodyState.Gait.ToFloat() * 0.01f) + drop * dropFactor;
            if (undershoot > -deadZone)
            {
                return;
            }
            hipAngle = Mathf.Max(-45f, (undershoot + deadZone) * angleFactor);
            spineAngle = Mathf.Max(-45f, (undershoot + deadZone) * spineWeight * angleFactor);
        }
        BoneLink link = Spine;
        Quaternion rotation;
        if (!useCached)
        {
            // Focus records how far the fmw bone moved in height when bones 1 to 3 each turned by
            // a third of hipAngle.
            BodyState.Focus = GetBone(BoneSlot.fmw).position.y;
            rotation = Quaternion.AngleAxis(hipAngle / 3f, new Vector3(0f, 0f, -1f));
            for (int i = 0; i < 3; i++)
            {
                GetBone((BoneSlot)(1 + i)).rotation = rotation * GetBone((BoneSlot)(1 + i)).rotation;
            }
            BodyState.Focus = GetBone(BoneSlot.fmw).position.y - BodyState.Focus;
        }
        rotation = Quaternion.AngleAxis(spineAngle / 3f, new Vector3(0f, 0f, -1f));
        int count = 0;
        while (count < 3)
        {
            link.fh.rotation = rotation * link.fh.rotation;
            count++;
            link = link.fkj;
        }
    }

    /// <summary>
    /// SolveIk uses this result to decide whether to run the solver.
    /// </summary>
    internal bool ApplyPlantedFeet()
    {
        return cdp(false, Vector3.one);
    }

    /// <summary>
    /// Pins each toe that drops below its leg's ground (jcl plus 0.015) by offsetting the foot
    /// effector toward a stored anchor, and eases the pin out after the toe lifts. Returns false
    /// when FootPlanter has no first leg.
    /// </summary>
    internal bool UpdateFootPlanting()
    {
        if ((object)FootPlanter.legs[0] == null)
        {
            return false;
        }
        bool changed = false;
        for (int i = 0; i < FootStates.Length; i++)
        {
            FootState foot = FootStates[i];
            IKEffector effector = FullBodyIk.solver.gls(i == 0 ? FullBodyBipedEffector.LeftFoot : FullBodyBipedEffector.RightFoot);
            Transform toe = effector.bone.GetChild(0);
            float ground = FootPlanter.legs[i].jcl + 0.015f;
            if (toe.position.y < ground)
            {
                // On first contact, the anchor is set where the toe touched.
                if (!foot.IsVisible)
                {
                    foot.IsVisible = true;
                    foot.Anchor = toe.position;
                }
                // blend is 1 at the ground line and 0 at 0.04 below it. The anchor therefore
                // slides toward the toe, by up to 0.2 of the gap per call, only on shallow
                // contact, while deeper toes hold it.
                float blend = Mathf.Max(0f, 1f - (ground - toe.position.y) / 0.04f);
                foot.Anchor = Vector3.Lerp(foot.Anchor, toe.position, blend * 0.2f);
                foot.Anchor.y = ground;
                effector.positionOffset += foot.Anchor - toe.position;
                foot.Alpha = 1f;
                changed = true;
            }
            else if (foot.Alpha > 0f)
            {
                // After lift-off, Alpha drops by 20 * m_SecondByFrame per call and reaches zero
                // after 1 / (20 * m_SecondByFrame) calls.
                foot.IsVisible = false;
                foot.Alpha = Mathf.Max(0f, foot.Alpha - CGameSys.m_SecondByFrame * 20f);
                effector.positionOffset += (foot.Anchor - toe.position) * foot.Alpha;
                changed = true;
            }
        }
        return changed;
    }

    /// <summary>
    /// Raises each foot effector so that the lower of the effector and its toe is not below zero.
    /// E.g. a toe at -0.03 lifts the offset by 0.03. Returns false when FootPlanter has no first
    /// leg.
    /// </summary>
    internal bool ClampFeetAboveGround()
    {
        if ((object)FootPlanter.legs[0] == null)
        {
            return false;
        }
        bool changed = false;
        for (int j = 0; j < FootStates.Length; j++)
        {
            IKEffector effector = FullBodyIk.solver.gls(j == 0 ? FullBodyBipedEffector.LeftFoot : FullBodyBipedEffector.RightFoot);
            Transform toe = effector.bone.GetChild(0);
            float lowest = Mathf.Min(effector.position.y, toe.position.y);
            if (lowest < 0f)
            {
                effector.positionOffset -= new Vector3(0f, lowest, 0f);
                changed = true;
            }
        }
        return changed;
    }

    internal Vector3 GetPivotPosition()
    {
        return LeftArm.fh.position;
    }

    /// <summary>
    /// Stores the AimSolver target relative to the LeftArm pivot, then sets the solver's position
    /// weight to zero.
    /// </summary>
    private void CaptureAimIkTarget()
    {
        if (AimSolver != null)
        {
            IkOffset = AimSolver.solver.IKPosition - GetPivotPosition();
            AimSolver.solver.IKPositionWeight = 0f;
        }
    }

    /// <summary>
    /// Every bone except the last two gets half of weight; with two bones or fewer, none change.
    /// </summary>
    private void SetHeuristicWeights(float weight)
    {
        IKSolver.Bone[] bones = AimSolver.solver.bones;
        for (int i = 0; i < bones.Length - 2; i++)
        {
            bones[i].weight = 0.5f * weight;
        }
    }

    /// <summary>
    /// The third bone from the end is the last one SetHeuristicWeights sets; this needs at least
    /// three bones.
    /// </summary>
    private IKSolver.Bone GetLastBone()
    {
        IKSolver.Bone[] bones = AimSolver.solver.bones;
        return bones[bones.Length - 3];
    }

    /// <summary>
    /// Each call for a left-handed player negates the x scale again, so two calls cancel out.
    /// </summary>
    private bool FlipScaleIfMirrored()
    {
        if (IsLeftHanded())
        {
            Vector3 scale = this.fh.localScale;
            scale.x *= -1f;
            this.fh.localScale = scale;
            return true;
        }
        return false;
    }

    internal void ClearCaches()
    {
        SkinnedCache.Clear();
        MaterialCache.Clear();
        ClearClipNames();
    }

    internal void LoadModelForGender()
    {
        fso.bmh(this.ModelName, Car.Female);
    }

    /// <summary>
    /// Returns color as it is when not enabled. Otherwise it works in HSV: the hue is shifted and
    /// taken % 1, and saturation and value are scaled and clamped to [0, 1]. With invert, the RGB
    /// complement is converted and is not inverted back.
    /// </summary>
    internal static Color ShiftColorHue(Color color, float hueShift, float saturationScale, float valueScale, float saturationThreshold, bool invert, bool enabled, ColorBlendMode mode, bool keepAlpha)
    {
        if (!enabled)
        {
            return color;
        }
        float hue, saturation, value;
        if (invert)
        {
            Color.RGBToHSV(new Color(1f - color.r, 1f - color.g, 1f - color.b), out hue, out saturation, out value);
        }
        else
        {
            Color.RGBToHSV(color, out hue, out saturation, out value);
        }
        hue = (hue + hueShift) % 1f;
        float valueFactor;
        if (saturation < saturationThreshold)
        {
            // E.g. threshold 0.4 and saturation 0.1 give lack 0.75, so the factor is 0.25 *
            // valueScale + 0.75, and a grey pixel keeps its value. Since saturation is never
            // negative, a threshold of 0 never reaches this division.
            float lack = (saturationThreshold - saturation) / saturationThreshold;
            valueFactor = valueScale * (1f - lack) + lack;
        }
        else
        {
            valueFactor = valueScale;
        }
        saturation = Mathf.Clamp01(saturation * saturationScale);
        value = Mathf.Clamp01(value * valueFactor);
        Color result = Color.HSVToRGB(hue, saturation, value);
        // Otherwise the alpha from HSVToRGB, which is 1, remains unless the blend below applies.
        if (keepAlpha || mode == ColorBlendMode.id)
        {
            result.a = color.a;
        }
        else if (mode == 0 && color.a != 1f && color.a != 0f)
        {
            // Partly transparent colors in mode 0 mix original and result by 2 * |alpha - 0.5|.
            // Alpha 0.75 gives an even mix, and alpha 0.5 keeps the original.
            float blend = color.a > 0.5f ? 2f * (color.a - 0.5f) : 2f * (0.5f - color.a);
            result = Color.Lerp(color, result, blend);
        }
        return result;
    }

    /// <summary>
    /// Upper and lower limits lie DecayRate * Aggressiveness on either side of half of Ceiling;
    /// AutoPos uses both.
    /// </summary>
    internal Fixed GetUpperLimit()
    {
        return (Ceiling >> 1) + DecayRate * Aggressiveness;
    }

    internal Fixed GetLowerLimit()
    {
        return (Ceiling >> 1) - DecayRate * Aggressiveness;
    }

    internal Fixed GetDistanceFromBase(int extra = 0)
    {
        return (BaseOffset + extra) * Aggressiveness;
    }

    internal void ComputeHeightLimits(out Fixed height, out Fixed limit)
    {
        height = BaseHeight;
        // Lift applies only to a retired Car with ExtraLift set, and limit is derived from the
        // resulting height.
        if (Car.IsRetired && (bool)ExtraLift)
        {
            Fixed lift = ExtraLift * FixedConst.cyk(BonusRate);
            // * binds tighter than <<, so the product is shifted left once before the max with
            // hlc.
            lift += MathUtil.Max(FixedConst.hlc, FixedConst.cyk(BaseMultiplier) * (FixedConst.hlg - ReferenceHeight) << 1);
            height = height * (FixedConst.hld - lift);
        }
        limit = height * FixedConst.cyk(120) + FixedConst.cyk(430);
    }

    /// <summary>
    /// Subtracts only while positive, so the counter can end up to frames - 1 below zero.
    /// </summary>
    internal void ReduceCooldown(int frames)
    {
        if (CooldownFrames > 0)
        {
            CooldownFrames -= frames;
        }
    }

    internal void RefreshLevelHash()
    {
        // + binds tighter than ^, so this is Car.Level ^ (119 + ActiveSide).
        LevelHash = Car.Level ^ 119 + ActiveSide;
    }

    internal bool IsCurrentStyle(Condition style)
    {
        return style == fso.Style;
    }

    internal bool HasFlag(ConditionKind flag)
    {
        // True when any bit of flag is set in fyp, so a multi-bit flag matches on a partial
        // overlap.
        return !((fyp & flag) == 0);
    }

    /// <summary>
    /// Steers the player toward AnchorPosition by setting Velocity, and records in flags what it
    /// did. It first decides a vertical move: from the anchor for computer players, and from ball
    /// samples and depth limits for others. It then builds an x window and pushes PosX into it.
    /// Multiplying by Circuit lets one set of comparisons cover either sign of Circuit.
    /// </summary>
    internal void AutoPos(ref AutoPosFlags flags)
    {
        ActorState state = Game.Ball;
        bool moveUp = false;
        bool moveDown = false;
        Fixed extraSpeed = (Fixed)0;
        // An ffj entry of -1 leaves its sample null, and later tests check for null.
        ActorState.BoneSample first = state.ffj[0] != -1 ? state.bsx(state.ffj[0], false, false) : null;
        ActorState.BoneSample second = state.ffj[1] != -1 ? state.bsx(state.ffj[1], false, false) : null;

        // Nonzero ftb returns before any flag or velocity change.
        if (ftb != 0)
        {
            return;
        }

        if (Car.Soul == SoulKind.Computer)
        {
            // Computer players move up when at least 2 beyond the anchor y (and past BaseOffset by
            // cwo), and down when at least 2 short of it.
            if (this.PosY * Circuit >= AnchorPosition.y * Circuit + 2 && MathUtil.cwo(this.PosY) > BaseOffset)
            {
                moveUp = true;
            }
            else if (this.PosY * Circuit <= AnchorPosition.y * Circuit - 2)
            {
                moveDown = true;
            }
        }
        else
        {
            // With DefaultIndex equal to fps, the player moves up past the second sample when cwr
            // holds, or down when WantsDrop is set, with extra speed from Tuning[16].
            if (DefaultIndex == fps)
            {
                if (second != null && this.PosY * Circuit > second.Pos.y * Circuit && MathUtil.cwr(this.PosY, second.Pos.y))
                {
                    moveUp = true;
                    extraSpeed = (Fixed)1;
                }
                else if (WantsDrop)
                {
                    moveDown = true;
                    extraSpeed = FixedConst.cyk(20) + FixedConst.cyk(80) * Tuning[16] * FixedConst.hle;
                }
            }
            else if (state.fei == 0 && first != null && this.PosY * Circuit > first.Pos.y * Circuit || state.fei != 0 && this.PosY * Circuit > state.y)
            {
                ActorState.BoneSample current = state.bsx(DefaultIndex, true, true);
                Fixed currentDepth = current.Pos.z;
                Fixed lowerLimit = GetLowerLimit();
                Fixed margin = BaseOffset * CGameTe.eyq;
                bool overLimit = false;
                // Depth compares the z of sample DefaultIndex with the sample before it, or with
                // itself when there is none.
                Fixed previousDepth = state.bix > 0 || DefaultIndex > 0 ? state.bsx(DefaultIndex - 1, true, true).Pos.z : currentDepth;
                AnimState pose = bhz == CarClass.Locked ? Behavior.Anim : PendingAnim;

                // For Dodge and SideStep, the lower limit becomes cyk(90) times LeftShoulderX or
                // FastLateral, and passing the full value sets overLimit. At cwo(PosY) 1189 or
                // more, the normal lower limit is scaled by cyk(75).
                if (pose == AnimState.Dodge)
                {
                    lowerLimit = LeftShoulderX * FixedConst.cyk(90);
                    if (currentDepth > LeftShoulderX)
                    {
                        overLimit = true;
                    }
                }
                else if (pose == AnimState.SideStep)
                {
                    lowerLimit = FastLateral * FixedConst.cyk(90);
                    if (currentDepth > FastLateral)
                    {
                        overLimit = true;
                    }
                }
                else if (MathUtil.cwo(this.PosY) >= 1189)
                {
                    lowerLimit *= FixedConst.cyk(75);
                }

                // Moving up wins when depth fell by at least margin while under the lower limit,
                // or when the current sample has passed the relevant ball sample; overLimit is
                // checked only after that.
                if (previousDepth >= currentDepth + margin && previousDepth < lowerLimit || (state.fei != 0 && first != null && current.Pos.y * Circuit > first.Pos.y * Circuit || state.fei == 0 && second != null && current.Pos.y * Circuit > second.Pos.y * Circuit))
                {
                    moveUp = true;
                }
                else if (overLimit)
                {
                    moveDown = true;
                }
                else if (Car.AutoPos >= AutoPositionKind.dpe)
                {
                    // From AutoPositionKind.dpe on, the player moves down when depth grew by more
                    // than the margin, or reached the upper limit; in Dodge or SideStep, depth
                    // must also reach cyk(105) of the lower limit.
                    Fixed upperLimit = GetUpperLimit();
                    margin = 75 * CGameTe.eyq;
                    if (previousDepth + margin < currentDepth || currentDepth >= upperLimit && (pose != AnimState.Dodge && pose != AnimState.SideStep || currentDepth >= lowerLimit * FixedConst.cyk(105)))
                    {
                        moveDown = true;
                    }
                }
            }
            else if (state.fei == 0 && first != null && this.PosY * Circuit < first.Pos.y * Circuit)
            {
                Fixed depth = state.bsx(DefaultIndex, true, false).Pos.z;
                int poseIndex = (int)(bhz == CarClass.Locked ? Behavior.Anim : PendingAnim);
                // Pose index 7 uses FastLateral and any other pose LeftShoulderX; depth beyond
                // cyk(98) of that limit moves the player down.
                Fixed limit = poseIndex == 7 ? FastLateral : LeftShoulderX;

                if (depth > limit * FixedConst.cyk(98))
                {
                    moveDown = true;
                    extraSpeed = FixedConst.cyk(HalfScale) * Tuning[16] * FixedConst.hle;
                }
            }

            // Human players within BaseOffset (times Circuit) never move up.
            if (this.PosY * Circuit <= BaseOffset)
            {
                moveUp = false;
            }
        }
        Fixed speed = MaxY[(int)Car.AutoPos] + extraSpeed;
        Fixed minX;
        Fixed maxX;
        if (moveUp)
        {
            // The push is set only while the signed velocity lies inside a window, so faster
            // motion the same way, or motion the other way beyond the AimLimitRatio share of
            // speed, is kept. Up means -speed times Circuit.
            if (Velocity.y * Circuit > -speed && Velocity.y * Circuit < speed * FixedConst.cyk(AimLimitRatio))
            {
                Velocity.y = -speed * Circuit;
                flags = flags | AutoPosFlags.dev;
            }
        }
        else if (moveDown)
        {
            if (Velocity.y * Circuit > -speed * FixedConst.cyk(AimLimitRatio) && Velocity.y * Circuit < speed)
            {
                Velocity.y = speed * Circuit;
                flags = flags | AutoPosFlags.dev;
            }
        }
        else if (Car.Soul == SoulKind.Computer && MathUtil.cwo(Velocity.y) <= speed)
        {
            // A computer player with no vertical move and slow vertical velocity is snapped to the
            // anchor y.
            PosY = AnchorPosition.y;
            Velocity.y = (Fixed)0;
        }

        Point3 anchor = AnchorPosition;
        speed = MaxX[(int)Car.AutoPos];

        // When the ball's feg times Circuit is positive, a human player centers on the ball's x
        // when short of the ball, or on the second sample's x when past it.
        if (Car.Soul == SoulKind.Human && state.feg * Circuit > 0)
        {
            if (this.PosY * Circuit < state.y * Circuit)
            {
                anchor.x = state.x;
            }
            else if (second != null && this.PosY * Circuit > second.Pos.y * Circuit)
            {
                anchor.x = second.Pos.x;
            }
        }

        // While locked, with a pending animation or for computer players, the window is ±3 around
        // the center. Humans shift the center by the pose's body x. Computer players in
        // GameState.yn get ±cyk(75), and speed cyk(60) unless their anim is bar.
        if (bhz == CarClass.Locked || PendingAnim != AnimState.None || Car.Soul == SoulKind.Computer)
        {
            Fixed center = anchor.x;
            Fixed range = (Fixed)3;

            if (Car.Soul != SoulKind.Computer)
            {
                AnimState activePose = bhz == CarClass.Locked ? Behavior.Anim : PendingAnim;
                center -= GetBodyOffset(activePose).x * Circuit;
            }
            else if (Game.oq == GameState.yn)
            {
                range = FixedConst.cyk(75);

                if (Behavior.Anim != AnimState.bar)
                {
                    speed = FixedConst.cyk(60);
                }
            }

            minX = center - range;
            maxX = center + range;
        }
        else if (Circuit > 0)
        {
            // Otherwise, the window comes from the limit offsets, mirrored when Circuit is not
            // positive.
            minX = anchor.x - RightLimitOffset;
            maxX = anchor.x - LeftLimitOffset;
        }
        else
        {
            minX = anchor.x + LeftLimitOffset;
            maxX = anchor.x + RightLimitOffset;
        }

        if (PosX > maxX)
        {
            // The same window rule as for y applies, with cyk(66) for the opposite direction; when
            // the push is skipped, dex is raised instead of deu.
            if (Velocity.x >= -speed && Velocity.x < speed * FixedConst.cyk(66))
            {
                Velocity.x = -speed;
                flags = flags | AutoPosFlags.deu;
            }
            else
            {
                flags = flags | AutoPosFlags.dex;
            }
        }
        else if (PosX < minX)
        {
            if (Velocity.x <= speed && Velocity.x > -speed * FixedConst.cyk(66))
            {
                Velocity.x = speed;
                flags = flags | AutoPosFlags.deu;
            }
            else
            {
                flags = flags | AutoPosFlags.dex;
            }
        }
        else if (Game.oq != GameState.yn && MathUtil.cwo(Velocity.x) <= speed)
        {
            // Inside the window, except in GameState.yn, slow x motion stops, and computer players
            // are snapped to the anchor x.
            if (Car.Soul == SoulKind.Computer)
            {
                PosX = anchor.x;
            }
            Velocity.x = (Fixed)0;
        }

        // Energy grows by eyq on every call at rest; any motion resets it to zero.
        if (!(bool)Velocity.x && !(bool)Velocity.y)
        {
            Energy += CGameTe.eyq;
        }
        else
        {
            Energy = (Fixed)0;
        }
    }
}
