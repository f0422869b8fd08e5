using UnityEngine;

// The methods the parts call that no part declares: the run step, the shot's launch, positions and the plain visual steps.
internal partial class PlayerController
{
    // One step of running: the velocity goes toward the input direction (Boost2 along x, OffsetY along -y, as
    // UpdateDriverTarget sets them) at full speed, accelerating less as it nears that speed and braking harder; the
    // position follows unless b. Returns the speed.
    internal Fixed cey(AutoPosFlags a, bool b, int c)
    {
        Fixed max = GetMaxSpeed();
        Point3 input = new Point3(Boost2, -OffsetY, (Fixed)0);
        Fixed length = input.cnq();
        if (length > 1)
        {
            // Only inputs longer than 1 are normalized, so a diagonal is never faster than max; a
            // partial input keeps a partial speed. For example, (1, 1) has length about 1.414 and
            // becomes about (0.707, 0.707).
            input = input / length;
        }
        Point3 target = input * max;
        Fixed low, high;
        ComputeRates(BaseHeight, out low, out high);
        Fixed speed = Velocity.cnq();
        // The step brakes when the target points against the current velocity (negative dot
        // product) or asks for less than the current speed.
        bool braking = target * Velocity < 0 || target.cnq() < speed;
        // At speed 0 the full low rate applies, and it shrinks linearly as the speed nears max;
        // braking always uses the high rate.
        Fixed rate = braking ? high : low * (1 - speed / max * FixedConst.cyk(HalfScale));
        Point3 delta = target - Velocity;
        // The run step never changes the vertical velocity.
        delta.z = (Fixed)0;
        Fixed step = rate * CGameTe.eyq;
        Fixed distance = delta.cnq();
        // When the remaining difference fits within one step, the velocity snaps to the target
        // instead of overshooting. A zero distance always lands here, so the division below never
        // divides by zero.
        bool reached = distance <= step;
        if (reached)
        {
            Velocity.x = target.x;
            Velocity.y = target.y;
        }
        else
        {
            Velocity += delta * (step / distance);
        }
        if (!b)
        {
            // The factor 100 (m to cm) is the same one cbi and cfv use, so the predicted and the
            // actual positions agree.
            PosX += Velocity.x * CGameTe.eyq * 100;
            PosY += Velocity.y * CGameTe.eyq * 100;
        }
        // Once the target is reached, the nominal target speed is returned instead of being
        // measured again.
        return reached ? max * MathUtil.Min(length, (Fixed)1) : Velocity.cnq();
    }

    // Where the player is after time b: running on (a straight line) or braking (c).
    internal void cbi(out Point3 a, Fixed b, bool c)
    {
        if (c)
        {
            ComputePitTime(out a, false, b);
            return;
        }
        a = CarPosition + Velocity * b * 100;
    }

    // The receiver's lateral place against server a: across the court from him, at the same slope; b moves him there.
    internal Fixed cgi(PlayerController a, bool b)
    {
        // The slope ratio is only used when the server's PosY converts to true; otherwise the
        // receiver is a plain mirror at -a.PosX.
        Fixed x = (bool)a.PosY ? -a.PosX * MathUtil.cwo(this.PosY) / MathUtil.cwo(a.PosY) : -a.PosX;
        if (b)
        {
            this.PosX = this.AnchorPosition.x = x;
        }
        return x;
    }

    // The server's lateral place is final: the anchor follows it.
    internal void cfz(bool a)
    {
        if (a)
        {
            this.AnchorPosition.x = this.PosX;
        }
    }

    // The ball comes toward this player's half.
    internal bool cbv()
    {
        return Game.Ball.feg * Circuit > 0;
    }

    internal bool cbw()
    {
        return Car.Soul == SoulKind.Computer;
    }

    // Another stroke for the planned hit (Node) when it differs from the pending one; None otherwise.
    internal AnimState cbs(bool a)
    {
        if (Node == null)
        {
            return AnimState.None;
        }
        Point3 pos = Node.Pos;
        Point3 reach = CarPosition;
        AnimState anim = PickRallyAnim(ref pos, ref reach);
        // Returning None for the pending stroke keeps the caller from starting the same stroke
        // twice.
        return anim == PendingAnim ? AnimState.None : anim;
    }

    // The strategy changed: its effects are computed again (and the run profile when b).
    internal void byc(bool a, bool b)
    {
        if (a)
        {
            UpdateStrategy();
        }
        if (b)
        {
            SimulateRace();
        }
    }

    // The shot's aimed landing point moves at random within c, less for a precise shot (a.Precision in %).
    internal void cce(AthleteStats a, bool b, Fixed c)
    {
        if (!b)
        {
            return;
        }
        // Precision is clamped to 0..100, so the spread stays between 0 and c. For example, c = 50
        // and Precision 80 give a spread of 10.
        Fixed spread = c * (100 - MathUtil.cwp(a.Precision, (Fixed)0, (Fixed)100)) / 100;
        a.TravelVector.x += (CGameTe.NextRandomValue() * 2 - 1) * spread;
        a.TravelVector.y += (CGameTe.NextRandomValue() * 2 - 1) * spread;
    }

    // The shot descriptor a takes the current stroke.
    internal void cfh(AthleteStats a, ActionKind2 b)
    {
        a.dcm = Behavior.Anim;
        a.deh = GetFacing(Behavior.Anim);
        a.StrengthLevel = ActiveSide;
    }

    // The server's step in his Service clip (UpdateState): the ball is held at the clip's hit point above him until
    // the clip's hit time (Infos[0]), then served across into the service box (the ball's first shot, fej).
    internal void Serve(AthleteStats a)
    {
        // This only acts before the ball's first shot and only during the Service clip.
        if (Game.Ball.fej != 0 || Behavior.Anim != AnimState.ya)
        {
            return;
        }
        Point3 hit = GetBodyOffset(AnimState.ya);
        // The ball is placed at the hit point every step, mirrored to this player's side by
        // Circuit.
        Game.Ball.bss(PosX + hit.x * Circuit, PosY + hit.y * Circuit, hit.z, false);
        if (Behavior.Delay >= dah[(int)AnimState.ya].Infos[0])
        {
            // The depth target is on the far side (-Circuit), 400 plus a random part of up to 280.
            Shoot(a, -MathUtil.cxb(PosX) * CGameTe.NextRandomValue() * 150, -Circuit * (400 + CGameTe.NextRandomValue() * 280), true);
        }
    }

    // The ball met at a (target x, y) at b km/h (a serve: the player's serve power, ComputeDamage), with the spin and
    // precision of his skills, launched from where it is (BuildFrame); the player is the last hitter (PlayerStates[0]).
    internal void Shoot(AthleteStats a, Fixed x, Fixed y, bool serve)
    {
        Fixed power, spin, quality;
        ComputeDamage(FixedConst.hlg, out power, out spin, out quality, (Fixed)0, (Fixed)0);
        a.KickPower = x;
        a.SwimRate = y;
        // A rally shot's speed is 90 plus a random part of up to 10.
        a.Speed = serve ? power : 90 + CGameTe.NextRandomValue() * 10;
        a.Precision = MathUtil.cwp(quality * 100, (Fixed)0, (Fixed)100);
        Game.Ball.bss(Game.Ball.x, Game.Ball.y, Game.Ball.z, false);
        // Serves are recorded as 5 + Outcome, smashes as 4, and other strokes by their facing.
        if (Game.Ball.fek == PointPhase.ve)
            Game.RecordAction(this, serve ? 5 + Game.Outcome : a.deh == Facing.Smash ? 4 : (int)a.deh, serve ? ActionKind.dax : CurrentAction);
        BuildFrame(a, a.Speed, (Fixed)0, spin, ClampMode.cyn);
        Game.Ball.bsm(serve);
        if (serve)
        {
            Fixed[] stats = Game.BallStates[Game.CurrentSet2][ActiveSide & 1].Values;
            // Slot 5 keeps the fastest serve of this set for this side.
            stats[5] = MathUtil.Max(stats[5], a.Speed);
        }
    }

    // The player's pressed action: he plans his hit of the coming ball (its step and stroke, PlanIntercept) unless he
    // has one, which UpdateMovement starts in time and Strike hits; a pending stroke starts.
    internal void cet(bool a)
    {
        if (AimMode == fps && Game.Ball.bst() && Game.Ball.feg * Circuit > 0)
        {
            PlanIntercept();
        }
        if (PendingAnim != AnimState.None)
        {
            TryStartAnim(PendingAnim, a);
        }
    }

    // Launch velocity b (m/s) from a to the target (c, d) at e km/h, with the spins f (side) and g (top, m/s2): solved
    // for the flight that ActorState.bsl samples (FlightStep: its drag, the side spin, gravity plus the top spin), so that its first
    // bounce is at the target after as many steps as the ball takes at e km/h, or more while that flight would cross
    // the net's plane lower than the umpire's net call (91 cm) and the ball's radius. The aim's error is cfq's.
    internal ActorState.PlayerState cfv(Point3 a, out Point3 b, ref Fixed c, ref Fixed d, Fixed e, ref Fixed f, ref Fixed g, Facing h, Fixed i, ClampMode j, bool k, bool l, bool m)
    {
        Point3 flat = new Point3(c - a.x, d - a.y, (Fixed)0);
        Fixed distance = flat.cnq();
        Fixed speed = MathUtil.Max((Fixed)1, e * FixedConst.cym(278));
        Fixed dt = CGameTe.eyq;
        Fixed scale = dt * 100;
        Fixed drag = ActorState.Drag;
        Fixed gravity = FixedConst.cyk(981) + g;
        // After n steps: power = drag^n, sumA = the sum of drag^1..n (each step's share of the launch velocity), sumB =
        // the sum of sumA (the side spin's), sumC = the sum of 1 + drag + ... + drag^(step-1) (gravity's).
        Fixed power = (Fixed)1, sumA = (Fixed)0, sumB = (Fixed)0, sumC = (Fixed)0;
        b = new Point3();
        int steps;
        for (steps = 1; steps < ActorState.MaxSamples; steps++)
        {
            // This line must come before sumA is updated, because it adds the previous step's
            // sumA. Step 1 gives sumC = 1 and sumA = sumB = drag; step 2 gives sumC = 2 + drag,
            // sumA = drag + drag², sumB = 2·drag + drag².
            sumC += 1 + sumA;
            power *= drag;
            sumA += power;
            sumB += sumA;
            // Steps continue until the flat travel at the launch speed covers the distance.
            if (speed * scale * sumA < distance)
            {
                continue;
            }
            // 1 cm below the ground at that step, so that the bounce is that step's.
            b = new Point3((flat.x / scale - f * dt * sumB) / sumA, flat.y / scale / sumA, ((-a.z - 1) / scale + gravity * dt * sumC) / sumA);
            // When the start and the target are on the same side of the net, there is no net
            // check.
            if (a.y * d >= 0)
            {
                break;
            }
            Point3 pos = a;
            Point3 vel = b;
            // The flight is run until it crosses the net's plane (y changes sign) or reaches the
            // ground.
            while (pos.y * a.y > 0 && pos.z > 0)
            {
                ActorState.FlightStep(ref pos, ref vel, f, gravity, dt);
            }
            // A crossing that is too low continues the loop, giving more steps and so a higher,
            // slower arc. If MaxSamples is reached first, b keeps its last solution, or zero if
            // the distance was never covered.
            if (pos.z >= 91 + FixedConst.cyk(335))
            {
                break;
            }
        }
        ActorState.PlayerState state = new ActorState.PlayerState();
        // Pi maps to 2048, so a full turn is 4096.
        state.Angle = (short)(MathUtil.Atan2(b.z, speed) * 2048 / FixedConst.Pi).ToInt();
        state.fcq = (short)h;
        state.dcr = e;
        state.fcl = steps * dt;
        state.fcp = distance;
        state.fco = a.z;
        state.fcm = state.fcn = FixedConst.cyi(-1);
        return state;
    }

    // The aim's error: the launch velocity b turns by a random angle, the wider the less precise the shot.
    internal void cfq(AthleteStats a, ref Point3 b, ref Fixed c, ref Fixed d, ScanMode e, ref Point3 f)
    {
        // For example, Precision 60 gives an error of at most ±10.
        Fixed error = (CGameTe.NextRandomValue() * 2 - 1) * (100 - MathUtil.cwp(a.Precision, (Fixed)0, (Fixed)100)) / 4;
        ApplyKnockback(ggc, ref b, error);
        b.x = ggc.Value.x;
        b.y = ggc.Value.y;
    }

    // Weight from a to b: d when given, else the blend of the running layer.
    internal float ccv(float a, float b, bool c, float d)
    {
        // A negative d selects the layer's blend; c makes the blend run the other way.
        return Mathf.Lerp(a, b, d >= 0f ? d : Mathf.Clamp01(c ? 1f - geo : geo));
    }

    internal void bzz(bool a)
    {
        if (FullBodyIk != null)
        {
            FullBodyIk.enabled = a;
        }
    }

    // The stretch keeps the feet above the ground.
    internal bool cdk()
    {
        return m_Stretching && ClampFeetAboveGround();
    }

    // The feet stay planted; the body's wind offset (scaled by b) moves the pelvis.
    internal bool cdp(bool a, Vector3 b)
    {
        bool changed = a ? false : UpdateFootPlanting();
        if (BodyState.Wind != Vector3.zero && Root != null)
        {
            Root.fh.position += Vector3.Scale(BodyState.Wind, b);
            changed = true;
        }
        return changed;
    }

    internal void cdw(bool a)
    {
        if (!a)
        {
            UpdateAimLook();
        }
    }

    // The mirror actor shows or hides with the mirroring.
    internal void ccp(bool a)
    {
        if (frp != null && frp.dad != null)
        {
            frp.dad.SetActive(a);
        }
    }

    internal bool Feminize()
    {
        return Telemetry.SaveStore.GetBool("3dEngine", "Feminize", true);
    }

    internal void RegisterRacket(Transform a)
    {
        a.localScale = Vector3.one;
        racketScaled = false;
    }

    // The bones the IK and the poses reach by slot (BoneChain's names).
    internal void CacheBones()
    {
        // Bones that are not found stay null in their slot.
        BoneTransforms = new Transform[gej.Length];
        for (int i = 0; i < gej.Length; i++)
        {
            ActorBase.BoneLink bone = FindBone(gej[i], false);
            BoneTransforms[i] = bone != null ? bone.fh : null;
        }
    }

    // The animator takes the track's state at its time.
    internal void UpdatePose()
    {
        if (el != null && Behavior.Anim != AnimState.None)
        {
            el.PlayFixedTime(Behavior.Anim, Behavior.Delay.ToFloat(), 0);
        }
    }

    internal void PrepareFrame()
    {
        if (el != null)
        {
            el.Update(0f);
        }
    }

    internal void BeginFade()
    {
        ccp(true);
    }

    internal void SetFade(float a)
    {
        geo = Mathf.Clamp01(a);
    }

    // The blend moves toward b within a seconds (one frame's share).
    internal void FadeTo(float a, float b)
    {
        // With a ≤ 0 the blend jumps straight to b. For example, a = 0.5 s at 60 fps moves it 1/30
        // per frame.
        geo = a > 0f ? Mathf.MoveTowards(geo, b, CGameSys.m_SecondByFrame / a) : b;
    }

    internal void TriggerSpecial()
    {
        // The queue is cleared before playing, so RefreshEffects fires a special only once.
        SpecialQueued = false;
        if (fxf != null)
        {
            fxf.Play();
        }
    }

    internal void RefreshEffects(bool a)
    {
        if (SpecialQueued && !a)
        {
            TriggerSpecial();
        }
    }
}

internal partial class PlayerController
{
    // The controller that drives this player (a human's input device), read into his input for this step.
    internal void caj(CheatInput a)
    {
        Input = a;
        a.Read(this);
    }
}
