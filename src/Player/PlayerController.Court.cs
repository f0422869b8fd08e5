using UnityEngine;

// What the court and the game call on a player that no part declares.
internal partial class PlayerController
{
    internal n.CPlayerBnk fso;

    // Loads model a (again when b): the mesh and its mirror, the animator with its clips (each animation's first, "01",
    // as CPlayerBnk numbers its AnimOverrides), the bones, the hit points.
    internal void Load(string a, bool b)
    {
        if (this.frp == null)
        {
            this.frp = new PlayerController();
        }
        this.ModelName = this.boneMapSection = a;
        foreach (PlayerController p in new[] { this, this.frp })
        {
            if (b || p.dad == null || p.dad.name != a)
            {
                p.bhr();
                p.LoadMesh(a, n.CObject3D.MaterialMode.None, false, false, false);
            }
            p.el = new n.CAnimator(p.dad);
            p.fkt = new AnimatorOverrideController(p.el.Controller != null ? p.el.Controller.runtimeAnimatorController : null);
            if (p.el.Controller != null)
            {
                p.el.Controller.runtimeAnimatorController = p.fkt;
            }
        }
        InitAnimLists();
        for (int i = 0; i < 69; i++)
        {
            if (!IsVariant((AnimState)i) && HasOwnList((AnimState)i))
            {
                this.dah[i].Load("Animation/" + gbs[i] + "/", "01", (AnimState)i, this, null, b);
            }
        }
        this.FindBones();
        this.SetupFootPlanter();
        this.ComputeHitPoints();
    }

    // The player stops for a new point: input, tracks, run and plan cleared (and the run profile solved again when a).
    internal void Reset(bool a)
    {
        this.ResetInputState();
        this.Behavior.Reset();
        this.Partner.Reset();
        this.Velocity = new Point3();
        this.AnchorPosition = this.CarPosition;
        this.AimMode = this.DefaultIndex = fps;
        this.bhz = default(CarClass);
        this.Node = null;
        if (a)
        {
            this.SimulateRace();
        }
    }

    // The animator takes the tracks' state now (and the body its place when a).
    internal void bzl(bool a)
    {
        this.UpdatePose();
        this.ApplyTransform(-1, !a);
    }

    // The computer player's step: it plans its hit when it has none, commits to it, then runs toward its anchor.
    internal void cbn()
    {
        if (this.AimMode == fps && Game.Ball.bst())
        {
            this.PlanIntercept();
        }
        // A planned hit is his decision: UpdateMovement starts its stroke only for a committed computer player.
        if (this.AimMode != fps && this.PendingAnim != AnimState.None)
        {
            this.Flags |= InputFlags.Committed;
        }
        this.UpdateDriverTarget(this.AnchorPosition, false, 0);
        this.cey(default(AutoPosFlags), false, 0);
    }

    // The racket back at its place in the hand.
    internal void Racket(bool a)
    {
        if (a)
        {
            this.RestoreRacket();
        }
        else if (this.SlotThird != null)
        {
            this.ApplyViewTransform();
        }
    }

    // The step's hit (after UpdateMovement, which counts AimMode down to the planned hit step): at that step the
    // racket meets the ball when it is within reach (ResolveContact) and the return goes deep into the other court;
    // the serve is over (oq: the rally).
    internal void Strike()
    {
        if (this.AimMode != 0 || this.ResolveContact() == HitResult.dfj)
        {
            return;
        }
        cfh(PendingEnemy, ActionKind2.dfx);
        Shoot(PendingEnemy, (CGameTe.NextRandomValue() * 2 - 1) * 400, -this.Circuit * (850 + CGameTe.NextRandomValue() * 500), false);
        Game.oq = GameState.yt;
    }

    internal void SetActive(bool a)
    {
        if (this.dad != null)
        {
            this.dad.SetActive(a);
        }
    }

    // The animation tracks are cleared (the player stops moving).
    internal void bxo(bool a)
    {
        this.Behavior.ClearState();
        this.Partner.ClearState();
        if (a)
        {
            this.UpdatePose();
        }
    }

    // The pending input is dropped.
    internal void bxk(bool a)
    {
        this.ResetInputState();
        this.Velocity = new Point3();
    }

    // The player's skills and form written to section a of the ini store (b and c: which stats, unused by the store).
    internal void WriteStats(string a, StatOptions b, bool c)
    {
        this.SaveSkills(a);
    }

    // The player turns toward the point's end b (and goes back to standing when d).
    internal void cgk(Reaction a, ref Point3 b, ScoreRecord.a c, bool d)
    {
        this.Midpoint = MathUtil.Atan2(this.Circuit * (b.x - this.PosX), -(b.y - this.PosY) * this.Circuit) * 2048 / FixedConst.Pi;
        if (d)
        {
            this.Behavior.Queued = AnimState.Stand;
        }
    }
}
