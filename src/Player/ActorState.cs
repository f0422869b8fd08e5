using UnityEngine;

// The ball: position (cm), velocity (m/s), and its predicted flight sampled every step from the last shot.
internal partial class ActorState : ActorBase
{
    internal class BoneSample
    {
        internal Point3 Pos;
        internal Point3 Speed;
        internal Fixed Time;
    }

    internal class PlayerState
    {
        internal short Angle;
        internal short fcq;
        internal Fixed dcr;
        internal Fixed fcl;
        internal Fixed fcm;
        internal Fixed fcn;
        internal Fixed fco;
        internal Fixed fcp;
    }

    internal struct Rotation
    {
        internal Fixed vr;
        internal Fixed vs;
        internal Fixed vt;
        internal Fixed vu;
    }

    /// <summary>
    /// Samples per flight. A flight still in the air after 512 steps ends there.
    /// </summary>
    internal const int MaxSamples = 512;
    // The "mtbal" cheat's ball size step (0: normal, 1..9: bigger); the code gives no key name: Intern/BallSize.
    internal static CGameSys.CIniEntry fdg = new CGameSys.CIniEntry("Intern", "BallSize");
    internal BoneSample[] feq = ArrayUtil.chq<BoneSample>(MaxSamples, true);
    /// <summary>
    /// Per bounce: ffi holds the step where the ball starts to fall before it, and ffj holds the
    /// first step after it. Both are -1 until reached.
    /// </summary>
    internal int[] ffi = new int[] { -1, -1 };
    internal int[] ffj = new int[] { -1, -1 };
    internal int fff;
    internal int bix;
    internal int fei;
    internal int fej;
    internal int StepOffset;
    internal Point3 cyr;
    internal Point3 biv;
    internal Point3 biw;
    internal Point3 fdy;
    internal Point3 feb;
    internal Point3 fec;
    internal Direction feg = new Direction();
    internal Direction feh = new Direction();
    internal PointPhase fek;
    internal fw su;
    internal Fixed cb;
    internal Fixed fev = CGameTe.eyq;
    internal Fixed fef;
    internal Fixed fey;
    internal Fixed fez;
    internal Fixed ffa;
    internal Fixed ffb;
    internal Fixed vt;
    internal Rotation ffc;
    internal bool ffd;
    internal bool fep;
    internal bool fft;
    internal bool m_Hidden;
    internal Transform fgd;

    internal Fixed x { get { return this.cyr.x; } }
    internal Fixed y { get { return this.cyr.y; } }
    internal Fixed z { get { return this.cyr.z; } }

    internal void Reset()
    {
        this.bsr();
        this.fei = this.fej = 0;
        this.fek = default(PointPhase);
        this.m_Hidden = false;
    }

    // Stops the ball: no flight, no samples.
    internal void bsr()
    {
        this.fff = this.bix = 0;
        this.cb = (Fixed)0;
        this.ffi[0] = this.ffi[1] = this.ffj[0] = this.ffj[1] = -1;
        this.biv = new Point3();
    }

    // Places the ball still at (a, b, c): the start point of the next shot.
    internal void bss(Fixed a, Fixed b, Fixed c, bool d)
    {
        this.bsr();
        this.cyr = this.biw = new Point3(a, b, c);
        this.fft = d;
    }

    internal bool bst()
    {
        // With no flight (fff 0), this is false.
        return this.bix < this.fff - 1;
    }

    internal bool bsd()
    {
        return this.fff != 0 && !this.bst();
    }

    // Marks the coming flight as a serve (or not).
    internal void bsm(bool a)
    {
        this.ffd = a;
    }

    // Puts the ball at a and stops it there.
    internal void bsp(ref Point3 a, bool b, bool c)
    {
        this.bsr();
        this.cyr = a;
        this.m_Hidden = !b;
    }

    // Launches the ball from its start point with the velocity fdy and the spins a (side) and b (top).
    internal void bsk(Fixed a, Fixed b, bool c, CameraCut d)
    {
        this.fez = a;
        this.ffa = b;
        this.fev = CGameTe.eyq;
        // StepOffset keeps counting across shots: the previous flight's steps are added before bsl
        // sets bix back to 0.
        this.StepOffset += this.bix;
        this.fej++;
        this.fei = 0;
        // Every flight starts from the start point set by bss, not from where the last flight left
        // the ball.
        this.cyr = this.biw;
        this.biv = this.fdy;
        this.feg.Set(this.fdy.y >= 0 ? 1 : -1);
        this.fey = this.fdy.cnq();
        this.bsl();
    }

    // Samples the flight: gravity and the spins, bounces with loss, until the second bounce.
    internal void bsl()
    {
        Point3 pos = this.cyr;
        Point3 vel = this.biv;
        Fixed dt = this.fev;
        Fixed g = FixedConst.cyk(981);
        int bounces = 0;
        this.ffi[0] = this.ffi[1] = this.ffj[0] = this.ffj[1] = -1;
        this.bix = 0;
        this.cb = (Fixed)0;
        int i;
        for (i = 0; i < MaxSamples && bounces < 2; i++)
        {
            BoneSample s = this.feq[i];
            s.Pos = pos;
            s.Speed = vel;
            s.Time = i * dt;
            Fixed vz = vel.z;
            FlightStep(ref pos, ref vel, this.fez, g + this.ffa, dt);
            // Recorded once per bounce, at the step where vz turns from rising to falling.
            if (vz > 0 && vel.z <= 0 && this.ffi[bounces] == -1)
            {
                this.ffi[bounces] = i;
            }
            if (pos.z <= 0 && vel.z < 0)
            {
                // The ball is mirrored back above the ground and keeps a share of its speed:
                // cyk(75) vertically and cyk(80) across.
                pos.z = -pos.z;
                vel.z = -vel.z * FixedConst.cyk(75);
                vel.x *= FixedConst.cyk(80);
                vel.y *= FixedConst.cyk(80);
                this.ffj[bounces] = i + 1;
                if (bounces == 0)
                {
                    // The first bounce's point and velocity are kept for UmpireCall.
                    this.feb = new Point3(pos.x, pos.y, (Fixed)0);
                    this.fec = vel;
                }
                bounces++;
            }
        }
        // Each sample holds the state before its step, so the state after the last step is added
        // as one more sample and counted in fff.
        if (bounces == 2 && i < MaxSamples)
        {
            // The sample just after the second bounce, where the flight ends.
            this.feq[i].Pos = pos;
            this.feq[i].Speed = vel;
            this.feq[i].Time = i * dt;
            i++;
        }
        this.fff = i;
        this.fef = i * dt;
    }

    // The air's drag on the ball, each step.
    internal static readonly Fixed Drag = 1 - FixedConst.cym(2);

    // One step (dt s) of a flight: the velocity (m/s) slowed by the drag, pushed by the side spin and pulled down by the
    // gravity (with the top spin); the position (cm) moves by it.
    internal static void FlightStep(ref Point3 pos, ref Point3 vel, Fixed side, Fixed gravity, Fixed dt)
    {
        vel.x = (vel.x + side * dt) * Drag;
        vel.y = vel.y * Drag;
        vel.z = vel.z * Drag - gravity * dt;
        // Velocity in m/s times 100 gives cm: 10 m/s over a dt of 0.01 moves the ball 10 cm.
        pos += vel * dt * 100;
    }

    // One step of the flight.
    internal void bsj()
    {
        if (this.bix >= this.fff - 1)
        {
            return;
        }
        this.bix++;
        this.cb += this.fev;
        BoneSample s = this.feq[this.bix];
        this.cyr = s.Pos;
        this.biv = s.Speed;
        // Reaching the first bounce's step while the point is in phase ve triggers the in/out
        // call.
        if (this.fei < 2 && this.ffj[this.fei] != -1 && this.bix >= this.ffj[this.fei])
        {
            this.fei++;
            if (this.fei == 1 && this.fek == PointPhase.ve)
            {
                this.UmpireCall(false);
            }
        }
        else if (this.fei == 0 && this.fek == PointPhase.ve && this.feq[this.bix - 1].Pos.y * s.Pos.y <= 0 && s.Pos.z < 91)
        {
            this.UmpireCall(true);
        }
    }

    // The umpire's call: a shot into the net (a: it crosses y = 0 below the net's height) ends the point at once (vh);
    // at its first bounce (feb), out of the other court (a serve: out of the service box across from the server) is
    // called (fek 1) and the point ends at the ball's second bounce; a first serve into the net or out is a fault, and
    // the second serve is set up (PrepareServe, Outcome 1).
    internal void UmpireCall(bool a)
    {
        n.CCourt court = PlayerController.Game;
        // The bounce must land on the other side of y = 0 from the start point. A serve must also
        // land in the other x half, or on x = 0.
        bool across = this.feb.y * this.biw.y < 0;
        bool inside = this.ffd ? across && MathUtil.cwo(this.feb.y) <= n.CCourt.DoublesWidth && this.feb.x * this.biw.x <= 0 && MathUtil.cwo(this.feb.x) <= n.CCourt.BaseReachDistance
            : across && MathUtil.cwo(this.feb.y) <= 1189 && MathUtil.cwo(this.feb.x) <= n.CCourt.BaseReachDistance;
        // A net call always goes through; a ball that lands in is not called.
        if (inside && !a)
        {
            return;
        }
        this.fek = a ? PointPhase.vh : (PointPhase)1;
        if (this.ffd)
        {
            court.RecordFault();
        }
        else
        {
            CGameTe.LogLocalized(a ? "Net" : "Out", new object[0]);
        }
        if (this.ffd && court.Outcome == 0)
        {
            court.Outcome = 1;
            court.ApplauseLevel = (Fixed)0;
            court.PrepareServe(false);
        }
    }

    // Sample a, counted from the shot (b: from the current step; c: clamped into the flight, as a step past its ends is).
    internal BoneSample bsx(int a, bool b, bool c)
    {
        if (b)
        {
            a += this.bix;
        }
        if (c || a >= this.fff || a < 0)
        {
            // With no flight (fff 0), the clamp gives sample 0.
            a = Mathf.Clamp(a, 0, Mathf.Max(0, this.fff - 1));
        }
        return this.feq[a];
    }

    // The position at time a of the flight (b: the time has wrapped past its end); false when past the flight.
    internal bool bsu(Fixed a, out Point3 b, bool c, bool d)
    {
        // A non-positive fev gives step 0, and a negative time is read as sample 0.
        int step = this.fev > 0 ? (a / this.fev).ToInt() : 0;
        if (c || step >= this.fff || this.fff == 0)
        {
            b = this.cyr;
            return false;
        }
        b = this.feq[Mathf.Max(0, step)].Pos;
        return true;
    }
}
