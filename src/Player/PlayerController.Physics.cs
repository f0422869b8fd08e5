/*
 * Decides, in Fixed arithmetic against the shared ball state in Game.Ball, whether the player
 * starts a slide, how a hit lands, how much push and brake a stroke gets, and how stroke stats and
 * pose frames are built. ResolveContact first filters by game state and ball position, then sorts
 * the ball into zones around PosX using extents from GetSpan, and falls back to CheckOverlap.
 * CheckOverlap fills the shared Corners, Normals, Probes, Overlap and Separation arrays with a
 * rotated hit rectangle and its probe tests. ApplyProfile fills AthleteStats from Tuning, and
 * ApplyGravity adjusts values further when Gravity is nonzero. BuildFrame records its inputs in
 * the Scratch fields, then calls cfv, PrepareAim and player.bsk in that order.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

partial class PlayerController : ActorBase
{
    /// <summary>
    /// Returns true only when every gate below passes; it then commits the slide phase and starts
    /// the chosen animation. Each rejecting path returns false and leaves the player's fields
    /// untouched, except the cancel path at the top.
    /// </summary>
    internal bool TryStartSlide()
    {
        // A nonzero ftb means a phase is already running, so a new slide never starts here. A
        // running slide is instead cancelled back to Idle with Pending set.
        if ((int)ftb != 0)
        {
            if (m_Sliding)
            {
                // Cancels when bhz is CarClass.den, when the ball's feg and Circuit have opposite
                // signs (negative product), or when the behaviour animation is no longer a jump
                // animation.
                if (bhz == CarClass.den || Game.Ball.feg * Circuit < 0 || !IsJumpAnim(Behavior.Anim))
                {
                    ftb = RallyPhase.Idle;
                    Pending = true;
                }
            }

            return false;
        }

        // Needs a positive AimMode and the bay animation, read from Partner when Partner has any
        // animation and from Behavior otherwise.
        if (AimMode <= 0 || (Partner.Anim != AnimState.None ? Partner : Behavior).Anim != AnimState.bay)
        {
            return false;
        }

        // The speed threshold starts at Game.SlowAnim and is lowered by FixedConst.cyk(65) when
        // Gravity is nonzero. It is then scaled by Aggressiveness and compared through
        // MathUtil.cwt with Velocity.cnr().
        Fixed wall = Game.SlowAnim;

        if ((bool)Gravity)
        {
            wall -= FixedConst.cyk(65);
        }

        if (Velocity.cnr() < MathUtil.cwt(wall * Aggressiveness))
        {
            return false;
        }

        ActorState player = Game.Ball;
        // The ball counts as airborne when fei is positive or when bix advanced by AimMode passes
        // ffj[0]; otherwise there is nothing to slide toward.
        bool inAir = player.fei > 0 || player.bix + AimMode > player.ffj[0];

        if (!inAir)
        {
            return false;
        }

        Point3 playerPos = player.bsx(AimMode, true, true).Pos;

        // XOR of the two raw vu values is negative exactly when their sign bits differ. This
        // rejects a player moving away from the ball's x, and also any ball at or beyond
        // GetDistanceFromBase(0).
        if (playerPos.z >= GetDistanceFromBase(0) || (Velocity.x.vu ^ (playerPos.x - PosX).vu) < 0L)
        {
            return false;
        }

        Point3 tempPos;
        Fixed playerDelta = ComputeMinTime(out tempPos, false);
        // Lower bound of the timing window. With AimMode 5, a computer player or a nonzero
        // ActionCode accepts playerDelta in [2, 8] times CGameTe.eyq, while a human with
        // ActionCode 0 accepts only [4, 8].
        int maxPlayerDelta = Car.Soul == SoulKind.Computer || ActionCode != 0 ? AimMode - 3 : AimMode + 3 - 2;

        if (playerDelta < maxPlayerDelta * CGameTe.eyq || playerDelta > (AimMode + 3) * CGameTe.eyq)
        {
            return false;
        }

        AnimState obstructionSide;
        Fixed protectionCoord;
        Fixed deltaX = playerPos.x - tempPos.x;
        bool ready = IsReadyToAct();

        // Picks the side from the sign of the ball's x offset times Circuit times the integer
        // Gains[DecayRate]. A zero gain makes the product zero, which takes the else branch.
        if ((playerPos.x - PosX) * Circuit * Gains[DecayRate].ToInt() < 0)
        {
            AnimState leftAnim = (AnimState)(11 + Gains[32].ToInt());
            // When IsReadyToAct holds, the animation index is HalfWidth itself; otherwise it is 11
            // plus the integer Gains[32].
            obstructionSide = (AnimState)(ready ? HalfWidth : (int)leftAnim);
            protectionCoord = Midpoint + 1024 * Gains[DecayRate].ToInt();
        }
        else
        {
            AnimState rightAnim = (AnimState)(14 + Gains[31].ToInt());

            // A human whose rightAnim is zh switches to animation 16 when the hit offset reaches
            // farther than the ball's x gap and there is more than AimMode ticks of time.
            // Readiness also forces 16; otherwise rightAnim, 14 plus Gains[31], is kept.
            obstructionSide = ready ||
                Car.Soul == SoulKind.Human && rightAnim == AnimState.zh && (MathUtil.cwo(GetHitOffset(rightAnim).x) > MathUtil.cwo(deltaX)
                && playerDelta > AimMode * CGameTe.eyq) ? (AnimState)16 : rightAnim;

            protectionCoord = Midpoint - 1024 * Gains[DecayRate].ToInt();
        }

        // bodyX is the ball's x less the chosen animation's body offset, mirrored by Circuit.
        Fixed bodyX = playerPos.x - GetBodyOffset(obstructionSide).x * Circuit;
        Point3 enemyPos;
        ComputeMinTime(out enemyPos, true);

        // Commits only when the two ComputeMinTime estimates (flag false and true) fall on
        // opposite sides of bodyX. The animation's first info value must also lie in [AimMode*eyq,
        // AimMode*eyq + 9).
        if (((enemyPos.x - bodyX).vu ^ (tempPos.x - bodyX).vu) < 0L
            && dah[(int)obstructionSide].Infos[0] >= AimMode * CGameTe.eyq
            && dah[(int)obstructionSide].Infos[0] < AimMode * CGameTe.eyq + 9)
        {
            // ftb is set before TryStartAnim, so the nonzero check at the top blocks a second
            // start. Drift takes half the side-shifted Midpoint.
            NextPhase = (RallyPhase)1;
            ftb = NextPhase;
            Drift = protectionCoord / 2;
            TryStartAnim(obstructionSide, true);
            Pending = false;
            Latched = true;
            Armed = true;
            Flagged = true;
            return true;
        }

        return false;
    }

    internal bool Skip(bool want = false)
    {
        return false;
    }

    internal static bool HasFlags(AutoPosFlags value, AutoPosFlags flags)
    {
        // True only when every bit of flags is also set in value; an empty flags value always
        // yields true.
        return (value & flags) == flags;
    }

    internal Fixed ScaledBand(BalanceConfig key, bool scaled = false)
    {
        // Converts a Tuning entry with FixedConst.hle, then multiplies by Scale only when scaled
        // is requested.
        Fixed rt = Tuning[(int)key] * FixedConst.hle;

        if (scaled)
        {
            rt *= Scale;
        }

        return rt;
    }

    internal Fixed ScaledWeight(WeightKind key, bool scaled = false)
    {
        // Same conversion as ScaledBand, applied to the Gains table and indexed by WeightKind.
        Fixed rt = Gains[(int)key] * FixedConst.hle;

        if (scaled)
        {
            rt *= Scale;
        }

        return rt;
    }

    internal void ApplyGravity(ref Fixed value)
    {
        // Above FixedConst.cyk(HalfScale) the full Gravity is subtracted. At or below it, the
        // amount subtracted comes from MathUtil.cxc of a quarter of Gravity, the full Gravity and
        // twice the value, so it depends on how small the value is.
        if (value > FixedConst.cyk(HalfScale))
        {
            value = value - Gravity;
        }
        else
        {
            value = value - MathUtil.cxc(Gravity >> 2, Gravity, value << 1);
        }
    }

    internal Fixed ScaledBandGravity(BalanceConfig key, bool scaled = false)
    {
        // ScaledBand followed by ApplyGravity, which runs only when Gravity is nonzero; both
        // returns hand back the same rt.
        Fixed rt = Tuning[(int)key] * FixedConst.hle;

        if (scaled)
        {
            rt *= Scale;
        }

        if ((bool)Gravity)
        {
            ApplyGravity(ref rt);
            return rt;
        }

        return rt;
    }

    internal Fixed ClampSpread(Fixed value, Fixed level)
    {
        // Levels above FixedConst.cyk(HalfScale) leave the value unchanged.
        if (level > FixedConst.cyk(HalfScale))
        {
            return value;
        }

        // Because >> binds looser than -, the shift applies to (1 - value), and the first argument
        // is 1 minus a quarter-shifted (1 - value).
        return MathUtil.cxc(1 - (1 - value >> 2), value, level << 1);
    }

    internal Fixed Times60(Fixed value)
    {
        return value * 60;
    }

    internal Fixed ComputeBonus(Fixed value)
    {
        return BaseMultiplier * (value * FixedConst.cyk(300) + FixedConst.cyk(200));
    }

    internal Fixed ComputeScore(Fixed rate, Fixed amount)
    {
        // With rate 0 the result is 20 times amount, and each unit of rate adds 75 more times
        // amount.
        return (rate * 75 + 20) * amount;
    }

    internal Fixed ComputeHitDamage(AthleteStats stats, Fixed power)
    {
        ActorState player = Game.Ball;
        Fixed rt, dmgMax;
        // Both branches below reassign hh, so this starting value is replaced before any use.
        Fixed hh = 1 + stats.BaseAccel * FixedConst.cyk(20);

        // The das branch uses a larger stat multiplier (cyk(75)), a flat 20 and a cap base of 40.
        // The other branch uses cyk(20) and 20, and adds 5 when the ball's bst() holds.
        if (stats.ddz == EnemyKind.das)
        {
            hh = 1 + stats.BaseAccel * FixedConst.cyk(75);
            rt = power * hh + 20;
            dmgMax = (Fixed)40;
        }
        else
        {
            hh = 1 + stats.BaseAccel * FixedConst.cyk(20);
            rt = power * hh;
            dmgMax = (Fixed)20;

            if (player.bst())
            {
                rt += 5;
            }
        }

        // Adds a term from MathUtil.cxc between dmgMax and 5, driven by power/100 capped at
        // FixedConst.hld, and scaled by Gains[1]. GripForce then multiplies the whole sum.
        rt += MathUtil.cxc(dmgMax, (Fixed)5, MathUtil.Min(FixedConst.hld, power / 100)) * Gains[1] * FixedConst.hle;
        rt *= stats.GripForce;
        // The Max keeps the divisor at least FixedConst.cyk(BaseMultiplier), so a Rate near -1
        // cannot make it zero.
        rt *= 2 / MathUtil.Max(FixedConst.cyk(BaseMultiplier), Rate + 1);
        return rt;
    }

    /// <summary>
    /// Returns 0 and changes nothing unless the push applies. On success it adds to stats.Speed,
    /// sets IsCoached and returns six times the computed push, truncated to int.
    /// </summary>
    internal int TryPush(AthleteStats stats)
    {
        if ((int)ftb != 0)
        {
            return 0;
        }

        Fixed prot = stats.BaseAccel * 60 + BonusRate;
        Fixed cdDelay = FixedConst.cyk(120) - stats.BaseAccel * FixedConst.cyk(DecayRate);

        // Proceeds when dec.z is at most twice prot or at least the magnitude of dec.y. CrowdBoost
        // must also pass cdDelay and Energy must be positive.
        if (stats.dec.z <= prot * 2 || stats.dec.z >= MathUtil.cwo(stats.dec.y))
        {
            if (stats.CrowdBoost > cdDelay && Energy > 0)
            {
                // The reference distance offset depends on the stroke: Backhand gives -15, za
                // gives 5 minus BaseMultiplier, yy gives 0, and anything else keeps 5.
                int offset = 5;

                if (stats.dcm == AnimState.Backhand)
                {
                    offset -= 20;
                }
                else if (stats.dcm == AnimState.za)
                {
                    offset -= BaseMultiplier;
                }
                else if (stats.dcm == AnimState.yy)
                {
                    offset -= 5;
                }

                // missTimer starts as the absolute gap between the reference depth and the
                // training target depth. trueTimer is the stroke-specific reach for that gap.
                Fixed missTimer = MathUtil.cwo(GetDistanceFromBase(offset) - stats.TrainingVector.z);
                Fixed trueTimer = DecayRate * Aggressiveness;

                if (stats.dcm == AnimState.Backhand)
                {
                    trueTimer *= FixedConst.cyk(DecayRate);
                }
                else if (stats.dcm == AnimState.za || stats.dcm == AnimState.yy)
                {
                    trueTimer *= FixedConst.cyk(40);
                }
                else
                {
                    trueTimer *= FixedConst.cyk(HalfScale);
                }

                // Only gaps shorter than the reach push. The gap is normalised by trueTimer, the
                // first cyk(40) of it is dropped and the rest rescaled, and (1 - missTimer) then
                // gives a larger push for smaller gaps.
                if (missTimer < trueTimer)
                {
                    missTimer /= trueTimer;
                    missTimer = MathUtil.Max(FixedConst.hlc, missTimer - FixedConst.cyk(40)) / (1 - FixedConst.cyk(40));
                    missTimer = (5 + BonusRate * stats.BaseAccel + BaseMultiplier * MathUtil.Max(FixedConst.hld, stats.MoodSwing * FixedConst.cyk(40))) * (1 - missTimer) * MathUtil.Min(FixedConst.cyk(110), MathUtil.cwt(Aggressiveness));

                    // A nonzero deh halves the push.
                    if ((int)stats.deh != 0)
                    {
                        missTimer >>= 1;
                    }

                    // For dec.z between prot and twice prot the push tapers linearly. With prot 10
                    // and dec.z 15 the factor is (20 - 15) / 10 = 0.5.
                    if (stats.dec.z > prot)
                    {
                        missTimer *= (prot * 2 - stats.dec.z) / prot;
                    }

                    // Just past cdDelay the push ramps up over a window of FixedConst.cyk(40); a
                    // CrowdBoost halfway into that window gives half the push.
                    if (stats.CrowdBoost < cdDelay + FixedConst.cyk(40))
                    {
                        missTimer *= (stats.CrowdBoost - cdDelay) / FixedConst.cyk(40);
                    }

                    if (gax == ActionKind.daw)
                    {
                        missTimer *= FixedConst.cyk(75);
                    }

                    // Scales by Energy through cxc between 0 and 100, with Energy / cyk(60) capped
                    // at FixedConst.hld.
                    missTimer *= FixedConst.cyl(MathUtil.cxc((Fixed)0, (Fixed)100, MathUtil.Min(FixedConst.hld, Energy / FixedConst.cyk(60))));

                    Fixed cdLength = StyleWeights2[(int)fso.Style];
                    Fixed tDel = (Fixed)0;

                    // With either condition flag set, the style weight is moved toward
                    // cyk(HalfScale) by MoodSwing / cyk(120), capped at FixedConst.hld.
                    if (HasFlag(ConditionKind.eii | ConditionKind.eip))
                    {
                        cdLength = MathUtil.cxc(cdLength, FixedConst.cyk(HalfScale), MathUtil.Min(FixedConst.hld, stats.MoodSwing / FixedConst.cyk(120)));
                    }

                    if (stats.dcm == AnimState.Backhand)
                    {
                        tDel = FixedConst.cyk(300);
                    }
                    else if (stats.dcm == AnimState.za)
                    {
                        tDel = FixedConst.cyk(200);
                    }
                    else if (stats.dcm == AnimState.yy)
                    {
                        tDel = FixedConst.cyk(BaseOffset);
                    }

                    // Speed gains the push divided by 1 plus the style weight plus the stroke
                    // delay tDel; the returned int is derived from the undivided push.
                    stats.Speed += missTimer / (1 + cdLength + tDel);
                    stats.IsCoached = true;
                    return (int)(6 * missTimer);
                }
            }
        }

        return 0;
    }

    internal HitResult CheckOverlap()
    {
        // Animation indices at or above HalfScale have no hit geometry and report dfj.
        if ((int)Behavior.Anim >= HalfScale)
        {
            return HitResult.dfj;
        }

        // phase is the time from the animation's first info value. Late times are scaled by
        // cyk(170), anything beyond ±limit reports dfj, and the rest is divided by limit into [-1,
        // 1].
        Fixed phase = Behavior.Delay - dah[(int)Behavior.Anim].Infos[0];
        Fixed limit = FixedConst.cyk(20);

        if (phase > 0)
        {
            phase *= FixedConst.cyk(170);
        }

        if (phase > limit || phase < -limit)
        {
            return HitResult.dfj;
        }

        phase /= limit;

        ActorState player = Game.Ball;
        int xb, spxp;
        Point3 start = GetHurtOffset(Behavior.Anim);

        start.x *= Circuit;
        start.y *= Circuit;

        Point3 end = GetHitOffset(Behavior.Anim);

        end.x *= Circuit;
        end.y *= Circuit;

        Fixed h;
        // z is zeroed so the test runs in the horizontal plane; end then becomes the vector from
        // start.
        end.z = h = (Fixed)0;
        start.z = h;
        end -= start;
        // start rotates by phase*1024 and the end vector by phase*2048, twice as far. Both angles
        // flip when start lies on the negative side for this Circuit. xb and spxp are reused later
        // as loop counters.
        h = phase * 1024;
        xb = h.ToInt();
        spxp = (phase * 2048).ToInt();

        if (start.x * Circuit < 0)
        {
            xb *= -1;
            spxp *= -1;
        }

        Fixed px = start.x;
        Fixed py = start.y;

        // px and py keep the unrotated coordinates so the second line does not read the
        // already-rotated x.
        start.x = px * FixedConst.cyj(xb) + py * FixedConst.Sin(xb);
        start.y = py * FixedConst.cyj(xb) - px * FixedConst.Sin(xb);

        px = end.x;
        py = end.y;

        end.x = px * FixedConst.cyj(spxp) + py * FixedConst.Sin(spxp);
        end.y = py * FixedConst.cyj(spxp) - px * FixedConst.Sin(spxp);

        // end returns to absolute coordinates; both points move to CarPosition and are lowered by
        // the same y shift h.
        end += start;
        start += CarPosition;
        end += CarPosition;
        h = 40 * Aggressiveness * Circuit * FixedConst.cyk(80);
        start.y -= h;
        end.y -= h;

        Point3 surface = end - start;
        surface.cns();

        // normal is surface turned a quarter turn, (x, y) to (y, -x), so the rectangle is 35 units
        // either side of the segment.
        Point3 normal;
        normal.x = surface.y;
        normal.y = -surface.x;
        normal.z = (Fixed)0;

        Fixed ll = (Fixed)35;

        // Corners run start+, end+, end-, start- around the rectangle, and Normals[i + 1 & 3] is
        // the edge normal used for corner i.
        Corners[0] = start + normal * ll;
        Corners[1] = end + normal * ll;
        Corners[2] = end - normal * ll;
        Corners[3] = start - normal * ll;
        Normals[0] = surface;
        Normals[1] = -normal;
        Normals[2] = -surface;
        Normals[3] = normal;
        // The two probes are the ball's first feq position and cyr, flattened to z = 0.
        Probes[0] = player.feq[0].Pos;
        Probes[1] = player.cyr;
        Probes[0].z = Probes[1].z = (Fixed)0;

        xb = 0;

        for (; xb < 2; xb++)
        {
            Overlap[xb] = 0;
            spxp = 0;

            for (; spxp < 4; spxp++)
            {
                Point3 toProbe = Probes[xb] - Corners[spxp];
                // + binds tighter than &, so (spxp + 2) & 3 picks the opposite corner; corner 3
                // pairs with corner 1.
                Point3 diagonal = Corners[spxp + 2 & 3] - Corners[spxp];

                // A negative product means the probe and the opposite corner lie on different
                // sides of that edge, so the probe is outside it and bit spxp is set.
                if (toProbe * Normals[spxp + 1 & 3] * (diagonal * Normals[spxp + 1 & 3]) < 0)
                {
                    Overlap[xb] |= 1 << spxp;
                }
            }
        }

        // Both probes outside the same edge means the path cannot cross the rectangle, so there is
        // no hit.
        if ((Overlap[0] & Overlap[1]) != 0)
        {
            return HitResult.dfj;
        }

        // When both probes are outside but on different edges, each differing edge is checked for
        // a crossing of the probe path. Running all four edges without a break means no crossing,
        // so the result is dfj.
        if (Overlap[0] != 0 && Overlap[1] != 0)
        {
            spxp = 0;

            for (; spxp < 4; spxp++)
            {
                if (((Overlap[0] ^ Overlap[1]) & 1 << spxp) != 0)
                {
                    xb = 0;

                    for (; xb < 2; xb++)
                    {
                        Point3 o = Probes[0] - Corners[spxp + xb & 3];
                        Point3 p = Probes[1] - Corners[spxp + xb & 3];

                        // Negative means the two probes straddle the edge line through this
                        // corner, and the inner loop breaks before xb reaches 2.
                        Separation[xb] = o * Normals[spxp + 1 & 3] * (p * Normals[spxp + 1 & 3]);

                        if (Separation[xb] < 0)
                        {
                            break;
                        }
                    }

                    if (xb == 2 && Separation[0] * Separation[1] <= 0)
                    {
                        break;
                    }
                }
            }

            if (spxp == 4)
            {
                return HitResult.dfj;
            }
        }

        Fixed sign = (Fixed)1;

        // sign makes the final side test independent of the rectangle's direction relative to
        // Circuit.
        if (surface.x * Circuit < 0)
        {
            sign = (Fixed)(-1);
        }

        // The second probe's side of the end point along the normal selects dfn or dfm.
        if ((Probes[1] - end) * normal * sign < 0)
        {
            return HitResult.dfn;
        }

        return HitResult.dfm;
    }

    /// <summary>
    /// On a hit it redirects the ball by copying cyr into biw and setting feg to -Circuit; every
    /// dfj path returns before that.
    /// </summary>
    internal HitResult ResolveContact()
    {
        ActorState player = Game.Ball;

        // During the fault cooldown a positive AimMode blocks contact entirely.
        if (Game.FaultCooldown < HoldTicks && AimMode > 0)
        {
            return HitResult.dfj;
        }

        // Rejects a hidden ball, a ball whose first player state bit matches this side's parity,
        // an early game state off the current player, or a ball travelling against Circuit.
        if (player.m_Hidden || (Game.PlayerStates[0] & 1) == (ActiveSide & 1)
            || ((int)Game.oq < 7 && Game.CurrentPlayer != ActiveSide
            || player.feg * Circuit < 0))
        {
            return HitResult.dfj;
        }

        // When bhz is nonzero the reach is always FarRange; otherwise FastLateral applies only if
        // CanAdvanceTo allows the move.
        Fixed reach = (int)bhz != 0 ? FarRange : CanAdvanceTo(player.x, player.y, PosX, AnimState.None) ? FastLateral : FarRange;

        // && binds tighter than ||, so the call-index test needs all three of its parts. A ball
        // above reach or with fep set rejects on its own.
        if (Game.CallIndex != 0
            && ((player.fei >= 2 || (int)player.fek != 0)
            && ((int)bhz == 0 || Game.IsDoublesPair && Game.ActiveSlot == 3))
            || (player.z > reach || player.fep))
        {
            return HitResult.dfj;
        }

        // Front and back lines sit in int units along the Circuit-mirrored y axis. The back line
        // is pushed further by cyk(BaseOffset) when |Midpoint| exceeds 1536.
        int frontBl = (PosY * Circuit + HalfWidth * Aggressiveness).ToInt();
        int backBl = (PosY * Circuit - 40 * Aggressiveness * (MathUtil.cwo(Midpoint) > 1536 ? FixedConst.cyk(BaseOffset) : FixedConst.hld)).ToInt();
        int frontPlayerHeight = (player.feq[0].Pos.y * Circuit).ToInt();
        int playerHeight = (player.y * Circuit).ToInt();

        HitResult hmm = HitResult.dfj;
        Fixed hd, lvl;

        // hd and lvl are the left and right extents around PosX for the Midpoint angle.
        GetSpan(Midpoint, out hd, out lvl, false, AnimState.yx, CameraTarget.fld);

        // Inside the band the result is dfk, dfm within 4*Margin of an edge, and dfn within
        // 2*Margin. With hd = lvl = 100 and Margin 10, x = PosX+85 gives dfn, PosX+70 gives dfm
        // and PosX gives dfk.
        if (frontPlayerHeight <= frontBl && playerHeight >= backBl && player.x >= PosX - hd && player.x <= PosX + lvl)
        {
            hmm = HitResult.dfk;
            Fixed distToHide = 2 * Margin;

            if (player.x <= PosX - hd + distToHide || player.x >= PosX + lvl - distToHide)
            {
                hmm = HitResult.dfn;
            }
            else
            {
                distToHide = 4 * Margin;

                if (player.x <= PosX - hd + distToHide || player.x >= PosX + lvl - distToHide)
                {
                    hmm = HitResult.dfm;
                }
            }
        }
        else if (playerHeight >= frontBl && frontPlayerHeight < frontBl + 200 && player.x >= PosX - hd && player.x <= PosX + lvl)
        {
            // Just past the front line, CheckOverlap decides. If it returns the enum's zero value,
            // a tight fallback accepts dfm only for a ball within 12 of the line and animation
            // time within hle of its first info value.
            if ((int)(hmm = CheckOverlap()) == 0)
            {
                if ((int)Behavior.Anim < HalfScale
                    && Behavior.Delay < dah[(int)Behavior.Anim].Infos[0] + FixedConst.hle
                    && playerHeight >= frontBl
                    && frontPlayerHeight < frontBl + 12 && player.x >= PosX - hd && player.x <= PosX + lvl)
                {
                    hmm = HitResult.dfm;
                }
                else
                {
                    return HitResult.dfj;
                }
            }
        }
        else
        {
            return HitResult.dfj;
        }

        player.biw = player.cyr;
        player.feg.Set(-Circuit);

        return hmm;
    }

    /// <summary>
    /// Starts from the stored clearances and returns them unchanged when the animation is 0 or a
    /// fading transition has expired. Otherwise it widens the side facing an angle near ±1024 and
    /// trims the wider side by i.
    /// </summary>
    internal void GetSpan(Fixed angle, out Fixed left, out Fixed right, bool forPlayer = false, AnimState anim = AnimState.yx, CameraTarget target = CameraTarget.hq)
    {
        left = LeftClearance;
        right = RightClearance;
        Fixed g = Aggressiveness * DivisorB;

        // The yx default means the animation comes from frp.el's current state when forPlayer, or
        // from Behavior.Anim, passed through WrapIndex.
        if (anim == AnimState.yx)
        {
            anim = WrapIndex(forPlayer ? frp.el.CurrentState : Behavior.Anim);
        }

        if ((int)anim == 0)
        {
            return;
        }

        // The volley check reads Behavior.Anim, not the anim argument, and halves the widening
        // amount.
        if (GetMotionGroup(Behavior.Anim) == MotionGroup.Volley)
        {
            g >>= 1;
        }

        // Near angle zero the widening only applies while in bay, or within FixedConst.hlf ticks
        // after leaving it. In that window g fades by the elapsed fraction of h.
        if (MathUtil.cwo(angle) < 512)
        {
            if (forPlayer)
            {
                if (el.CurrentState != AnimState.bay)
                {
                    Fixed h = FixedConst.hlf;

                    if (el.PreviousState != AnimState.bay || Game.GetTotalTime() - Behavior.Playback.StartTime > h)
                    {
                        return;
                    }

                    g *= FixedConst.hld - (Game.GetTotalTime() - Behavior.Playback.StartTime) / h;
                }
            }
            else if (Partner.Anim != AnimState.bay)
            {
                Fixed h = FixedConst.hlf;

                if (Partner.PreviousState != AnimState.bay || Game.GetTotalTime() - Partner.TransitionStart > h)
                {
                    return;
                }

                g *= FixedConst.hld - (Game.GetTotalTime() - Partner.TransitionStart) / h;
            }
        }

        // Dodge and SideStep keep their clearances free of the height and rear-angle trims.
        bool locked = anim == AnimState.Dodge || anim == AnimState.SideStep;
        Fixed i = (Fixed)0;

        if (!locked && AimMode >= 0)
        {
            // A camera point above GetDistanceFromBase(20) adds up to 40 in proportion to its
            // height toward Ceiling. One below 100*Aggressiveness adds up to 20, unless the
            // animation is a jump.
            Fixed j = GetCameraPoint((CameraTarget)(CGameTe.eya.bjq ? 1 : (int)target)).z;
            Fixed k = GetDistanceFromBase(20);

            if (j > k)
            {
                i += 40 * MathUtil.Max(FixedConst.hlc, (j - k) / (Ceiling - k));
            }
            else if (!IsJumpAnim(anim))
            {
                Fixed l = 100 * Aggressiveness;

                if (j < l)
                {
                    i += 20 * MathUtil.Max(FixedConst.hlc, (l - j) / l);
                }
            }
        }

        // The added width falls linearly with distance from 1024. With ArcLimit 256 and angle 1152
        // the gap is 128, so half of g is added to the side chosen by Circuit.
        if (MathUtil.cwo(angle - 1024) < ArcLimit)
        {
            Fixed j = g * (1 - MathUtil.cwo(angle - 1024) / ArcLimit);

            if (Circuit > 0)
            {
                right = right + j;
            }
            else
            {
                left = left + j;
            }
        }
        else if (MathUtil.cwo(angle + 1024) < ArcLimit)
        {
            Fixed j = g * (1 - MathUtil.cwo(angle + 1024) / ArcLimit);
            if (Circuit < 0)
            {
                right = right + j;
            }
            else
            {
                left = left + j;
            }
        }
        else if (MathUtil.cwo(angle) > 1536 && !locked)
        {
            i += 40 * Margin * MathUtil.Min(FixedConst.hld, (MathUtil.cwo(angle) - 1536) / ArcLimit);
        }

        if (!locked)
        {
            // The trim comes off the larger side, or off left when both are equal.
            if (left < right)
            {
                right = right - i;
            }
            else
            {
                left = left - i;
            }
        }
    }

    internal void PrepareAim(AthleteStats stats, ref Point3 pos, ref Fixed speedX, ref Fixed speedY, ScanMode mode = ScanMode.foo)
    {
        ActorState player = Game.Ball;
        // The aim delta is the ball's biw less its first feq position, divided by fev, and is
        // passed by ref to cfq.
        Point3 gg = (player.biw - player.feq[0].Pos) / player.fev;

        cfq(stats, ref pos, ref speedX, ref speedY, mode, ref gg);
    }

    internal void ShapeVelocity(ref Fixed speedX, ref Fixed speedY, Facing facing)
    {
        // A speedY equal to BaseMultiplier stays unchanged, since only its distance from
        // BaseMultiplier is scaled. speedX is then scaled by the same ratio so the two keep their
        // proportion.
        if (facing == Facing.Backhand || facing == Facing.VolleyBH)
        {
            if ((bool)speedY)
            {
                Fixed g = speedY;
                Fixed h = (bool)Gains[31] ? FixedConst.cyk(70) : FixedConst.cyk(80);
                speedY = (speedY - BaseMultiplier) * h + BaseMultiplier;
                // Dividing by the original speedY in g relies on the nonzero check above.
                speedX = speedX * (speedY / g);
            }
            else if ((bool)Gains[31] && (bool)speedX)
            {
                speedX = (speedX - 20) * FixedConst.cyk(85) + 20;
            }
        }
        else if ((int)facing == 0 || facing == Facing.VolleyFH)
        {
            if ((bool)Gains[32] && (bool)speedY)
            {
                speedY = (speedY - BaseMultiplier) * FixedConst.cyk(85) + BaseMultiplier;
            }
            if (!(bool)speedY && (bool)speedX)
            {
                speedX = (speedX - 20) * FixedConst.cyk(HalfScale) + 20;
            }

            speedX = -speedX;
        }

        // Gravity cuts speedY for every facing, after the facing-specific shaping.
        if ((bool)Gravity)
        {
            speedY = speedY * FixedConst.cyk(66);
        }
    }

    /// <summary>
    /// Builds the brake value in stages. The base comes from the stroke's depth speed, then it is
    /// raised for short times, scaled by overall speed, adjusted for height and side, scaled again
    /// by time, lateral gap and the player's own velocity, and finally cut for off-hand strokes.
    /// </summary>
    internal Fixed ComputeBrake(AthleteStats stats, Fixed time)
    {
        Fixed axis;
        Fixed axix;
        // wx combines dec.x and dec.y through cwt and cwy, and feeds both the base factor and the
        // speed factor.
        Fixed wx = MathUtil.cwy(MathUtil.cwt(stats.dec.x) + MathUtil.cwt(stats.dec.y));

        if (stats.EnduranceLevel != 0)
        {
            axix = MathUtil.Max(FixedConst.hlc, MathUtil.cwo(stats.dec.z + HalfScale) / 100 - 1 - Gains[0] * FixedConst.cym(5));
        }
        else
        {
            // Without endurance, the depth factor comes from cxc between cym(2) and cym(5), driven
            // by (wx - 1500) / 2000 held by cwp to [hlc, hld].
            axis = MathUtil.cxc(FixedConst.cym(2), FixedConst.cym(5), MathUtil.cwp((wx - 1500) / 2000, FixedConst.hlc, FixedConst.hld));
            axix = MathUtil.Max(FixedConst.hlc, MathUtil.cwo(stats.dec.z) * axis - 1);

            if (stats.TrainingVector.z < Ceiling)
            {
                Fixed h = -wx / 2;

                // When dec.z falls below -wx/2 the added term (dec.z + h) / BaseOffset is negative
                // for positive wx, so subtracting it raises axix.
                if (stats.dec.z < h)
                {
                    axix -= (stats.dec.z + h) / BaseOffset;
                }
            }
        }

        // First time threshold: 16 or 23 (via cyk) by style, moved toward BaseMultiplier by
        // Gains[0]. A time below it raises axix by cwy of the ratio of the two times, each offset
        // by cyk(BaseMultiplier).
        if (stats.EnduranceLevel != 0)
        {
            if (IsCurrentStyle(Condition.eew))
            {
                axis = FixedConst.cyk(16);
            }
            else
            {
                axis = FixedConst.cyk(23);
            }

            axis -= (axis - FixedConst.cyk(BaseMultiplier)) * Gains[0] * FixedConst.cym(3);
        }
        else
        {
            axis = FixedConst.cyk(HalfScale);
        }

        if (axis > time)
        {
            axix *= MathUtil.cwy((axis + FixedConst.cyk(BaseMultiplier)) / (time + FixedConst.cyk(BaseMultiplier)));
        }

        if (stats.EnduranceLevel != 0)
        {
            if (IsCurrentStyle(Condition.eew))
            {
                axis = FixedConst.cyk(DecayRate);
            }
            else
            {
                axis = FixedConst.cyk(40);
            }

            axis -= (axis - FixedConst.cyk(BonusRate)) * Gains[0] * FixedConst.cym(2);
        }
        else
        {
            axis = FixedConst.cyk(70);
        }

        // Second threshold sets a floor from cwt((axis - time) * cyk(550)) instead of scaling.
        if (axis > time)
        {
            axix = MathUtil.Max(axix, MathUtil.cwt((axis - time) * FixedConst.cyk(550)));
        }

        axis = wx / 1250;

        if (stats.EnduranceLevel != 0)
        {
            Fixed h = Tuning[HalfWidth] * FixedConst.hle;

            if (!IsCurrentStyle(Condition.eew))
            {
                h *= FixedConst.cyk(80);
            }

            axis = MathUtil.cwx(axis, 1 - h * FixedConst.cyk(70));
        }
        else
        {
            axis *= FixedConst.cyk(75);
        }

        // >> binds looser than +, so axix is scaled by (1 + axis) >> 1.
        axix *= 1 + axis >> 1;

        bool wxx = UsesOffHand(PendingAnim);

        if (PendingAnim == AnimState.Backhand)
        {
            axix *= FixedConst.cyk(105);
        }

        // Below Ceiling, axis measures how far the training height sits from the target height h,
        // less an Aggressiveness margin. ddsx is raised when exactly one of off-hand stroke and
        // above-target holds.
        if (stats.TrainingVector.z < Ceiling)
        {
            Fixed h;
            Fixed hh;

            if (stats.deh == Facing.Backhand)
            {
                h = Ceiling * FixedConst.cyk(40);
                hh = (Fixed)BonusRate;
            }
            else
            {
                h = Ceiling * FixedConst.cyk(HalfScale);
                hh = (Fixed)DecayRate;
            }

            axis = MathUtil.Max(FixedConst.hlc, MathUtil.cwo(h - stats.TrainingVector.z) - hh * Aggressiveness) / (h - hh * Aggressiveness);

            bool hxh = stats.TrainingVector.z - h > 0;
            Fixed ddsx = FixedConst.hld;

            if (wxx ^ hxh)
            {
                ddsx = FixedConst.cyk(110);

                if (PendingAnim == AnimState.Backhand)
                {
                    ddsx += FixedConst.cyk(60) * (1 - MathUtil.Max(FixedConst.hlc, stats.ServeAngle - FixedConst.cyk(HalfScale)));
                }
                else if (PendingAnim == AnimState.za || PendingAnim == AnimState.yw || PendingAnim == AnimState.yz)
                {
                    ddsx += FixedConst.cyk(20) * (1 - MathUtil.Max(FixedConst.hlc, FixedConst.cyk(HalfScale) - stats.ServeAngle));
                }
            }

            axix += MathUtil.cwy(axis) * ddsx;

            if (stats.dec.z > 0 && stats.EnduranceLevel > 0)
            {
                Fixed lh = GetDistanceFromBase(-15);

                if (stats.TrainingVector.z > lh)
                {
                    axis = (stats.TrainingVector.z - lh) / (Ceiling - lh);
                    axix += axis * stats.dec.z / HalfScale;
                }
            }
        }
        else
        {
            // At or above Ceiling the accumulated value is shifted right by two instead.
            axix >>= 2;
        }

        if (stats.EnduranceLevel != 0)
        {
            // axis lies in [-1, 1]: positive for times under the threshold, giving axis + 1.
            // Negative values give a reduced factor floored at hlc.
            axis = MathUtil.Max((Fixed)(-1), FixedConst.cyk(HalfScale) - time) / FixedConst.cyk(HalfScale);
        }
        else
        {
            axis = MathUtil.Max((Fixed)(-1), FixedConst.cyk(75) - time) / FixedConst.cyk(75);
        }

        axix *= axis >= 0 ? axis + 1 : MathUtil.Max(FixedConst.hlc, 1 + axis * FixedConst.cyk(HalfScale));
        // Adds the forward gap between training target and position along Circuit, floored at hlc,
        // relative to HalfWidth*Aggressiveness.
        axix += MathUtil.Max(FixedConst.hlc, (stats.TrainingVector.y - stats.Pos.y) * Circuit) / (HalfWidth * Aggressiveness);

        // Velocity below a cyk(20) share of GetMaxSpeed adds nothing. Above it the share grows
        // toward 1, and without endurance it is damped by Tuning[LastStatIndex].
        axis = MathUtil.Max(FixedConst.hlc, Velocity.cnq() / GetMaxSpeed() - FixedConst.cyk(20)) / FixedConst.cyk(80);
        if (stats.EnduranceLevel == 0)
        {
            axis *= FixedConst.cyk(BaseOffset) - Tuning[LastStatIndex] * FixedConst.hle * FixedConst.cyk(75);
        }

        axix *= FixedConst.cyk(80) + axis * FixedConst.cyk(120);

        if (wxx)
        {
            axix *= FixedConst.cyk(75);
        }

        return axix;
    }

    /// <summary>
    /// Each listed facing loads three Tuning entries. Any other facing keeps the stats' previous
    /// values and only gets the shared conversion and scaling below. rt stays 1 except for the
    /// forehand and backhand penalties.
    /// </summary>
    internal void ApplyProfile(Facing facing, AthleteStats stats)
    {
        Fixed rt = (Fixed)1;

        switch (facing)
        {
            case Facing.Forehand:
                stats.BaseStamina = Tuning[0];
                stats.BaseAccel = Tuning[1];
                stats.BounceRate = Tuning[2];

                if ((bool)Gains[32])
                {
                    rt = FixedConst.cyk(90);
                }

                break;
            case Facing.Backhand:
                stats.BaseStamina = Tuning[3];
                stats.BaseAccel = Tuning[4];
                stats.BounceRate = Tuning[5];

                if ((bool)Gains[31])
                {
                    rt = FixedConst.cyk(90);
                }
                else
                {
                    rt = FixedConst.cym(975);
                }

                break;
            case Facing.Smash:
                stats.BaseStamina = Tuning[16];
                // >> binds looser than +, so BaseAccel is the shifted sum of the stroke entry and
                // Tuning[LastStatIndex], and BounceRate is cyk(75) of it.
                stats.BaseAccel = Tuning[16] + Tuning[LastStatIndex] >> 1;
                stats.BounceRate = stats.BaseAccel * FixedConst.cyk(75);
                break;

            case Facing.Service:
                stats.BaseStamina = Tuning[6];
                stats.BaseAccel = Tuning[7];
                stats.BounceRate = Tuning[8];
                break;

            case Facing.VolleyFH:
                stats.BaseStamina = Tuning[14];
                stats.BaseAccel = Tuning[14] + Tuning[LastStatIndex] >> 1;
                stats.BounceRate = stats.BaseAccel * FixedConst.cyk(75);
                break;

            case Facing.VolleyBH:
                stats.BaseStamina = Tuning[BonusRate];
                stats.BaseAccel = Tuning[BonusRate] + Tuning[LastStatIndex] >> 1;
                stats.BounceRate = stats.BaseAccel * FixedConst.cyk(75);
                break;
        }

        stats.BaseStamina *= FixedConst.hle;
        // BaseSpeed copies BaseStamina before the rt penalty, so it keeps the unpenalised value
        // while still receiving Scale later.
        stats.BaseSpeed = stats.BaseStamina;
        stats.BaseAccel *= FixedConst.hle;
        stats.BounceRate *= FixedConst.hle;
        // ReactionTime and TrainingGain are both derived from the converted BaseStamina before the
        // penalty and Scale.
        stats.ReactionTime = stats.BaseStamina - (Tuning[20] + Tuning[23]) * FixedConst.hlg * FixedConst.hle;
        stats.TrainingGain = stats.BaseStamina - ScaledBand(BalanceConfig.efi, false);

        // A positive bounce-minus-stamina term is halved before Precision is built through cwx and
        // cwy.
        Fixed axix = (stats.BounceRate - stats.BaseStamina) / FixedConst.cyk(20) - 1;

        if (axix > 0)
        {
            axix >>= 1;
        }

        stats.Precision = MathUtil.cwx((Fixed)2, axix);
        stats.Precision = MathUtil.cwy(stats.Precision >> 1);
        // With rt 1 nothing is removed; with rt = cyk(90) the cut grows with BaseStamina.
        stats.BaseStamina -= (1 - rt) * (1 + stats.BaseStamina) * FixedConst.cyk(HalfScale);
        stats.BaseStamina *= Scale;
        stats.BaseSpeed *= Scale;
        stats.BaseAccel *= Scale;
        stats.BounceRate *= Scale;

        if (m_Stretching)
        {
            stats.BaseStamina = MathUtil.cxc(FixedConst.cyk(-10), FixedConst.cyk(HalfScale), stats.BaseStamina);
        }

        // Gravity raises non-service stamina by cym(1075) and then runs ApplyGravity on
        // BaseStamina and BaseAccel only.
        if ((bool)Gravity)
        {
            if (facing != Facing.Service)
            {
                stats.BaseStamina *= FixedConst.cym(1075);
            }

            ApplyGravity(ref stats.BaseStamina);
            ApplyGravity(ref stats.BaseAccel);
        }
    }

    internal static void Blend(ActorState.PlayerState target, ActorState.PlayerState from, ActorState.PlayerState to, Fixed d, ClampMode mode)
    {
        // d is held to [hlc, hld] by cwp, and rt is its complement for each linear blend below;
        // Angle and fcq are truncated back to short.
        d = MathUtil.cwp(d, FixedConst.hlc, FixedConst.hld);

        Fixed rt = 1 - d;

        target.Angle = (short)(int)(from.Angle * rt + to.Angle * d);
        target.dcr = from.dcr * rt + to.dcr * d;

        target.fcq = (short)(int)(from.fcq * rt + to.fcq * d);

        target.fcl = from.fcl * rt + to.fcl * d;
        target.fcp = from.fcp * rt + to.fcp * d;
        target.fco = from.fco * rt + to.fco * d;

        // fcm and fcn use -1 as a missing marker. When only one end has them, hh is the blend
        // fraction at which fcp crosses cyk(10700) + cyk(335), and the pair appears only past that
        // point.
        if (from.fcm == -1)
        {
            Fixed hh = (FixedConst.cyk(10700) + FixedConst.cyk(335) - from.fcp) / (to.fcp - from.fcp);

            if (to.fcm != -1 && d >= hh)
            {
                Assert.IsTrue(hh >= 0 || mode == ClampMode.cym, string.Empty);

                // The pair grows out of tr, the from side's fco blended toward the midpoint of
                // to's pair. d is then remapped so hh maps to 0 and 1 stays 1.
                Fixed tr = to.fcm + to.fcn >> 1;
                tr = from.fco * (1 - d) + tr * d;
                d = hh < 1 ? (d - hh) / (1 - hh) : FixedConst.hlc;
                rt = 1 - d;

                target.fcm = tr * rt + to.fcm * d;
                target.fcn = tr * rt + to.fcn * d;
            }
            else
            {
                target.fcm = target.fcn = FixedConst.cyi(-1);
            }
        }
        else if (to.fcm == -1)
        {
            // Mirror case: the pair fades from from's values into to's fco and is present only
            // while d is at most hh, with d remapped by d / hh.
            Fixed hh = 1 - (FixedConst.cyk(10700) + FixedConst.cyk(335) - to.fcp) / (from.fcp - to.fcp);

            if (from.fcm != -1 && d <= hh)
            {
                Assert.IsTrue((hh >= 0), string.Empty);

                Fixed tr = from.fcm + from.fcn >> 1;
                tr = tr * (1 - d) + to.fco * d;
                d = (bool)hh ? d / hh : FixedConst.hlc;
                rt = 1 - d;

                target.fcm = from.fcm * rt + tr * d;
                target.fcn = from.fcn * rt + tr * d;
            }
            else
            {
                target.fcm = target.fcn = FixedConst.cyi(-1);
            }
        }
        else
        {
            target.fcm = from.fcm * rt + to.fcm * d;
            target.fcn = from.fcn * rt + to.fcn * d;
        }

        // The final checks require a minimum dcr, and a full fcm/fcn pair whenever fcp is past the
        // threshold unless mode is cym.
        Assert.IsTrue((target.dcr >= 800 * FixedConst.cyk(HalfScale)), string.Empty);

        if (target.fcp >= FixedConst.cyk(10700) + FixedConst.cyk(335))
        {
            Assert.IsTrue(target.fcm != -1 && target.fcn != -1 || mode == ClampMode.cym, string.Empty);
        }
    }

    internal ActorState.PlayerState BuildFrame(AthleteStats stats, Fixed angle, Fixed speedX, Fixed speedY, ClampMode mode = ClampMode.cyn)
    {
        ActorState player = Game.Ball;

        // ClampMode.cyn means reuse the mode stored in stats; any other mode overwrites stats.ddx.
        if (mode == ClampMode.cyn)
        {
            mode = stats.ddx;
        }
        else
        {
            stats.ddx = mode;
        }

        // The Scratch values, frl, frm and ScratchPoint are captured before cfv, so they hold the
        // inputs and the ball's biw from before cfv changes anything through its ref parameters.
        ScratchA = stats.KickPower.ToFloat();
        ScratchB = stats.SwimRate.ToFloat();

        ScratchC = angle.ToFloat();
        ScratchD = speedX.ToFloat();
        ScratchE = speedY.ToFloat();
        ScratchF = stats.Precision.ToFloat();

        frl = stats.deh;
        frm = mode;

        ScratchPoint = new RallyState(player.biw);

        // cfv writes player.fdy and may update KickPower, SwimRate and both speeds; PrepareAim and
        // bsk then receive those updated values.
        ActorState.PlayerState tmp = cfv(player.biw, out player.fdy, ref stats.KickPower, ref stats.SwimRate, angle, ref speedX, ref speedY,
            stats.deh, stats.Precision, mode, stats.IsRested, player.fei != 0, false);

        PrepareAim(stats, ref player.fdy, ref speedX, ref speedY, ScanMode.foo);
        player.bsk(speedX, speedY, true, (CameraCut)(stats.IsRested ? 1 : 0));

        return tmp;
    }

    internal void SaveAnchor()
    {
        SavedOrigin = CarPosition;
        ComputeMinTime(out SavedAnchor, false);
    }

    internal void UpdateState()
    {
        Fixed elapsed = Behavior.Delay;
        ActorState player = Game.Ball;

        // Past game state 1 the player handles the pending enemy, passes it to Serve and returns;
        // nothing below runs.
        if ((int)Game.oq > 1)
        {
            if (ActionCode != 0)
            {
                cet(false);
            }
            else if ((int)Game.oq >= 4)
            {
                ResetInputState();
                Timeout = (Fixed)0;
                cey(AutoPosFlags.hq, false, 0);
            }

            AthleteStats enemy = PendingEnemy;

            cfh(enemy, ActionKind2.dfz);
            Serve(enemy);

            return;
        }

        // The applause threshold is 12 in doubles and 20 otherwise.
        Fixed protectStart = (Fixed)(Game.IsDoublesPair ? 12 : 20);
        Behavior.Queued = AnimState.bat;
        player.fdy.y = (Fixed)0;

        if ((int)Game.oq != 0)
        {
            if (Game.ApplauseLevel > protectStart)
            {
                // Above the threshold, the game moves to yo and animation 8 begins when elapsed is
                // at most dah[51].Infos[0] or within one eyq tick of the frame end.
                if (elapsed + CGameTe.eyq > dah[51].FrameDuration || elapsed <= dah[51].Infos[0])
                {
                    Game.oq = GameState.yo;
                    Behavior.Queued = AnimState.None;
                    Behavior.Begin((AnimState)8, false, default(Fixed), AnimState.Default);
                    Cooldown = Delay = (Fixed)0;
                }
            }

            // Pushes ApplauseLevel to one past the threshold, so the branch above takes over on a
            // later call. In doubles it needs ApplauseLevel of at least 1.
            if (ActionCode != 0 && Game.ApplauseLevel >= dah[51].Infos[0] * FixedConst.cyk(HalfScale) / 60)
            {
                if (!Game.IsDoublesPair || Game.ApplauseLevel >= 1)
                {
                    Game.ApplauseLevel = protectStart + 1;
                    Timeout = Cooldown = Delay = (Fixed)0;
                }
            }
        }

        // Restarts bat once during a one-tick window at Infos[2], unless CGameTe.RandomInt(3)
        // returns 0.
        if (Game.ApplauseLevel < protectStart && elapsed >= dah[51].Infos[2] && elapsed < dah[51].Infos[2] + CGameTe.eyq && CGameTe.RandomInt(3) != 0)
        {
            Behavior.Begin(AnimState.bat, false, -dah[51].Infos[1], AnimState.Default);
        }

        if (ActionCode == 0 && (bool)Boost2)
        {
            Fixed tl = (Fixed)360;

            // PosX moves by 3*Boost2 and is clamped to [-360, -40] or [40, 360], by the sign of
            // Circuit times the ball's feh.
            PosX += 3 * Boost2;

            if (Circuit * player.feh > 0)
            {
                PosX = MathUtil.cwp(PosX, -tl, (Fixed)(-40));
            }
            else
            {
                PosX = MathUtil.cwp(PosX, (Fixed)40, tl);
            }

            cfz(true);
            Game.Players[Game.CurrentPlayer].cgi(this, true);
        }
    }

    internal ActorBase.BoneLink GetSlotSecondary()
    {
        return SlotSecondary;
    }

    internal ActorBase.BoneLink GetSlotPrimary()
    {
        return SlotPrimary;
    }

    internal ActorBase.BoneLink GetSlotThird()
    {
        return SlotThird;
    }

    internal ActorBase.BoneLink GetSlotFourth()
    {
        return SlotFourth;
    }

    internal void DrawOutline()
    {
        Point3 pos;
        ActorState player = Game.Ball;

        // Transforms ForcedPos through the primary bone slot and hands the result to the ball's
        // bss with fft.
        TransformBonePointFixed(GetSlotPrimary(), ForcedPos, out pos);
        player.bss(pos.x, pos.y, pos.z, player.fft);
    }

    internal bool TryGetSpan(Fixed angle, out Fixed left, out Fixed right)
    {
        Fixed bl;

        // Forwards to ComputeDamage with zero for both extra inputs and drops the bl output.
        return ComputeDamage(angle, out left, out right, out bl, (Fixed)0, (Fixed)0);
    }
}
