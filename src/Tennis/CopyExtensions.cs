/*
 * Copies one player's state onto another through extension methods that write field by field into
 * objects the target already holds. CopyFullState is the entry point. It runs CopyCoreState, which
 * fills the profile through CopyProfile, animation tracks through CopyLink and CopySubLink, speed
 * segments through CopyTimedSample, gbe entries through CopyFireInfo and the tm grid through
 * CopyCell. It then copies body fields only when the copied Soul flag is set. Every Array.Copy and
 * every element loop is sized by the target, so each source array must be at least as long as its
 * target counterpart.
 */
using System;

internal static class CopyExtensions
{
    /// <summary>Copies the whole state of a player, including the animated body when the source record is driven</summary>
    internal static void CopyFullState(this PlayerController target, PlayerController source)
    {
        // The core copy has to run first. It overwrites target.Car through CopyProfile, including
        // Soul, so the test below sees the source's Soul value. It also sets fh, which the gbd
        // line below reads.
        target.CopyCoreState(source);

        // When Soul is false this block is skipped, and the target keeps exactly the state
        // CopyCoreState wrote.
        if (target.Car.Soul)
        {
            // ResetPose runs before the assignments below, so the values set afterwards are the
            // ones left on these fields.
            target.ResetPose();
            // This replaces the gbd copied by CopyCoreState with the current localPosition of the
            // fh taken from the source, rather than the source's stored gbd.
            target.gbd = target.fh.localPosition;
            target.geg = source.geg;
            target.geh = source.geh;
            target.FullBodyIk = source.FullBodyIk;
            target.FootPlanter = source.FootPlanter;
            target.BoneTransforms = source.BoneTransforms;
            // Coach came from the source in CopyCoreState; its Players is then set to the target
            // so the coach refers to this copy.
            target.Coach.Players = target;
            // Attachment and animation mode are not mirrored: the copy starts detached, unlatched,
            // marked Pending and in Idle. AnimationTime, the view settings and CooldownPhase still
            // come from the source.
            target.IsAttached = false;
            target.Latched = false;
            target.Pending = true;
            target.BodyState.Stance = source.BodyState.Stance;
            target.BodyState.Balance = source.BodyState.Balance;
            target.AnimationState = AnimState.Idle;
            target.AnimationTime = source.AnimationTime;
            target.viewTarget = source.viewTarget;
            target.viewDistance = source.viewDistance;
            target.CooldownPhase = source.CooldownPhase;
        }
    }

    /// <summary>
    /// Copies a body state into an existing ActorState. Scalars and references are assigned. Parts
    /// and feq are filled element by element through CopyBodyPart and CopyMotion, Weights, History
    /// and Targets through Array.Copy, and feg and feh through CopyHolder.
    /// </summary>
    internal static void CopyBodyState(this ActorState target, ActorState source)
    {
        target.Position = source.Position;
        target.Rotation = source.Rotation;
        target.Velocity = source.Velocity;
        target.Forward = source.Forward;
        target.Layer = source.Layer;
        target.Speed = source.Speed;
        target.Heading = source.Heading;
        target.TargetSpeed = source.TargetSpeed;
        target.Side = source.Side;
        target.TurnRate = source.TurnRate;
        target.Lean = source.Lean;
        target.Height = source.Height;
        target.Crouch = source.Crouch;
        target.Reach = source.Reach;
        target.Balance = source.Balance;
        target.Offset = source.Offset;
        target.Facing = source.Facing;
        target.feg.CopyHolder(source.feg);
        target.feh.CopyHolder(source.feh);
        target.Grounded = source.Grounded;
        target.Moving = source.Moving;
        target.Turning = source.Turning;
        target.Striking = source.Striking;
        target.Recovering = source.Recovering;
        target.Stunned = source.Stunned;
        target.Stopped = source.Stopped;
        target.State = source.State;

        // The loop bound is target.Parts.Length and source.Parts is indexed with it, so the source
        // needs at least as many parts. For example, 12 target parts against 10 source parts
        // throws IndexOutOfRangeException at i = 10, while extra source parts are ignored.
        for (int i = 0; i < target.Parts.Length; i++)
        {
            target.Parts[i].CopyBodyPart(source.Parts[i]);
        }

        // PartCount and SampleIndex are copied as plain values after the element loop; nothing
        // here checks them against the array lengths.
        target.PartCount = source.PartCount;
        target.SampleIndex = source.SampleIndex;

        // feq follows the same rule as Parts: the target length drives the loop and the source
        // must have at least that many samples.
        for (int i = 0; i < target.feq.Length; i++)
        {
            target.feq[i].CopyMotion(source.feq[i]);
        }

        // Array.Copy moves target.Weights.Length elements and throws ArgumentException if
        // source.Weights is shorter. A longer source only gives its leading elements. History and
        // Targets below behave the same way.
        Array.Copy(source.Weights, target.Weights, target.Weights.Length);
        target.AnimTime = source.AnimTime;
        target.AnimSpeed = source.AnimSpeed;
        target.AnimBlend = source.AnimBlend;
        target.AnimLayer = source.AnimLayer;
        target.Mode = source.Mode;
        target.StrikeTime = source.StrikeTime;
        target.StrikePower = source.StrikePower;
        target.StrikeAngle = source.StrikeAngle;
        target.StrikeHeight = source.StrikeHeight;
        target.StrikeSide = source.StrikeSide;
        target.StrikeReady = source.StrikeReady;
        target.StrikeDone = source.StrikeDone;
        target.SwingTime = source.SwingTime;
        target.SwingSpeed = source.SwingSpeed;
        target.Stage = source.Stage;
        Array.Copy(source.History, target.History, target.History.Length);
        Array.Copy(source.Targets, target.Targets, target.Targets.Length);
        target.ReachX = source.ReachX;
        target.ReachZ = source.ReachZ;
        target.TargetDistance = source.TargetDistance;
        target.TargetAngle = source.TargetAngle;
        target.TargetTime = source.TargetTime;
        target.TargetHeight = source.TargetHeight;
        target.TargetSide = source.TargetSide;
        target.TargetReached = source.TargetReached;
        target.TargetLocked = source.TargetLocked;
        target.ErrorX = source.ErrorX;
        target.ErrorZ = source.ErrorZ;
        target.ErrorTime = source.ErrorTime;
        target.ErrorScale = source.ErrorScale;
        target.Tag = source.Tag;
        target.ActorId = source.ActorId;
        // fh and Visual are plain assignments, so if they are reference types the target ends up
        // holding the source's objects, not clones.
        target.fh = source.fh;
        target.Visual = source.Visual;
        target.Flags = source.Flags;
    }

    /// <summary>
    /// Copies rotation, weight and position of one body part; CopyBodyState calls it for each index
    /// of target.Parts.
    /// </summary>
    internal static void CopyBodyPart(this ActorState.BodyPart target, ActorState.BodyPart source)
    {
        target.Rotation = source.Rotation;
        target.Weight = source.Weight;
        target.Pos = source.Pos;
    }

    /// <summary>
    /// Copies position, speed and time of one sample; CopyBodyState calls it for each index of
    /// target.feq.
    /// </summary>
    internal static void CopyMotion(this ActorState.BoneSample target, ActorState.BoneSample source)
    {
        target.Pos = source.Pos;
        target.Speed = source.Speed;
        target.Time = source.Time;
    }

    /// <summary>
    /// Copies the bulk of a player's state from source into target, and CopyFullState calls it
    /// before anything else. Scalars and references are assigned and nested records are filled in
    /// place through the helper extensions. Arrays keep the target's own instances and only their
    /// elements change.
    /// </summary>
    internal static void CopyCoreState(this PlayerController target, PlayerController source)
    {
        target.CarPosition = source.CarPosition;
        target.Coach = source.Coach;
        target.Team = source.Team;
        target.PositionIndex = source.PositionIndex;
        target.SlotIndex = source.SlotIndex;
        target.ForcedPos = source.ForcedPos;
        // Car itself is not reassigned; its contents are overwritten through CopyProfile, which
        // also carries the Soul flag that CopyFullState tests afterwards.
        target.Car.CopyProfile(source.Car);
        // These Array.Copy calls use the target length. For example, a 4-element target.Tuning
        // receives source.Tuning[0..3], and a source shorter than 4 throws ArgumentException.
        Array.Copy(source.Tuning, target.Tuning, target.Tuning.Length);
        Array.Copy(source.previousStats, target.previousStats, target.previousStats.Length);
        Array.Copy(source.statsSnapshot, target.statsSnapshot, target.statsSnapshot.Length);
        Array.Copy(source.Gains, target.Gains, target.Gains.Length);
        target.Rate = source.Rate;
        target.ChargeLevel = source.ChargeLevel;
        target.Aggression = source.Aggression;
        target.sizeScale = source.sizeScale;
        target.baseDrag = source.baseDrag;
        target.sprintLimit = source.sprintLimit;
        target.pushForce = source.pushForce;
        target.cornerForce = source.cornerForce;
        target.recoveryRate = source.recoveryRate;
        target.fsj = source.fsj;
        target.fsk = source.fsk;
        target.Drift = source.Drift;
        target.DriftLimit = source.DriftLimit;
        target.Blocked = source.Blocked;
        target.Locked = source.Locked;
        target.Ready = source.Ready;
        target.Active = source.Active;
        target.Waiting = source.Waiting;
        target.Flagged = source.Flagged;
        target.CurrentClip = source.CurrentClip;
        target.Index = source.Index;
        target.TrackState = source.TrackState;
        // Behavior and Partner are updated in place by CopyLink, which also fills their Playback
        // through CopySubLink, instead of taking the source's track objects.
        target.Behavior.CopyLink(source.Behavior);
        target.Partner.CopyLink(source.Partner);
        target.SlotA = source.SlotA;
        target.SlotB = source.SlotB;
        target.SlotPrimary = source.SlotPrimary;
        target.SlotSecondary = source.SlotSecondary;
        target.SlotThird = source.SlotThird;
        target.ftj = source.ftj;
        target.Root = source.Root;
        target.ftk = source.ftk;
        target.ftl = source.ftl;
        target.LeftArm = source.LeftArm;
        target.RightArm = source.RightArm;
        target.Spine = source.Spine;
        target.fto = source.fto;
        target.ftp = source.ftp;
        target.ftq = source.ftq;
        target.ftr = source.ftr;
        target.fts = source.fts;
        target.ftt = source.ftt;
        target.LeftHand = source.LeftHand;
        target.LeftHandIk = source.LeftHandIk;
        target.ftw = source.ftw;
        target.RightHandIk = source.RightHandIk;
        target.fty = source.fty;
        target.LeftHandTarget = source.LeftHandTarget;
        target.RightHandTarget = source.RightHandTarget;
        target.fub = source.fub;
        target.fuc = source.fuc;
        target.SlotFourth = source.SlotFourth;
        target.fue = source.fue;
        target.PitchAxis = source.PitchAxis;
        target.YawAxis = source.YawAxis;
        target.RollAxis = source.RollAxis;
        target.fui = source.fui;
        target.viewPosition = source.viewPosition;
        target.viewRotation = source.viewRotation;
        target.fun = source.fun;
        target.fuo = source.fuo;
        target.fup = source.fup;
        target.fuq = source.fuq;
        target.fur = source.fur;
        target.fus = source.fus;
        target.fut = source.fut;
        target.fuu = source.fuu;
        target.fuv = source.fuv;
        target.fuw = source.fuw;
        target.fux = source.fux;
        target.AnchorPosition = source.AnchorPosition;
        target.fuz = source.fuz;
        target.Velocity = source.Velocity;
        target.fvb = source.fvb;
        target.SavedOrigin = source.SavedOrigin;
        target.SavedAnchor = source.SavedAnchor;
        target.ActionCode = source.ActionCode;
        target.fvf = source.fvf;
        target.fvg = source.fvg;
        target.fvh = source.fvh;
        // fvi, LevelTable and fvk follow the same target-length rule as the arrays above.
        Array.Copy(source.fvi, target.fvi, target.fvi.Length);
        Array.Copy(source.LevelTable, target.LevelTable, target.LevelTable.Length);
        Array.Copy(source.fvk, target.fvk, target.fvk.Length);
        target.fvl = source.fvl;
        target.fvm = source.fvm;
        target.fvn = source.fvn;
        target.fvo = source.fvo;
        target.effortRatio = source.effortRatio;
        target.Timeout = source.Timeout;
        target.Cooldown = source.Cooldown;
        target.Delay = source.Delay;
        target.Boost2 = source.Boost2;
        target.OffsetY = source.OffsetY;
        target.fvu = source.fvu;
        target.fvv = source.fvv;
        target.fvw = source.fvw;
        target.staminaState = source.staminaState;
        target.fvx = source.fvx;
        target.PlanCost = source.PlanCost;
        target.PlanPoint = source.PlanPoint;
        target.fwa = source.fwa;
        target.fwb = source.fwb;
        target.fwc = source.fwc;
        target.fwd = source.fwd;
        target.Energy = source.Energy;
        target.fwf = source.fwf;
        target.fwg = source.fwg;
        target.WantsDrop = source.WantsDrop;
        target.fwi = source.fwi;
        target.fwj = source.fwj;
        target.fwk = source.fwk;
        target.fwl = source.fwl;
        target.IsOvertaking = source.IsOvertaking;
        target.IsRecovering = source.IsRecovering;
        target.IsWaiting = source.IsWaiting;
        target.AimTarget = source.AimTarget;
        target.AimOffset = source.AimOffset;
        target.AimMode = source.AimMode;
        target.PreviousSteps = source.PreviousSteps;
        target.DefaultIndex = source.DefaultIndex;
        target.HoldTicks = source.HoldTicks;
        target.CurveTicks = source.CurveTicks;
        target.fwr = source.fwr;
        target.fws = source.fws;
        target.ActiveSide = source.ActiveSide;
        target.PreviousSide = source.PreviousSide;
        target.SideChanged = source.SideChanged;
        target.LevelIndex = source.LevelIndex;
        target.LevelHash = source.LevelHash;
        target.fxa = source.fxa;
        target.fxb = source.fxb;
        target.fxc = source.fxc;
        target.fxd = source.fxd;
        target.fxe = source.fxe;
        target.fxf = source.fxf;
        target.fxg = source.fxg;
        target.fxh = source.fxh;
        target.fxi = source.fxi;
        target.CooldownFrames = source.CooldownFrames;
        target.PendingForce = source.PendingForce;
        target.Countdown = source.Countdown;
        target.Grip = source.Grip;
        target.accelBase = source.accelBase;
        target.BaseHeight = source.BaseHeight;
        target.Gravity = source.Gravity;
        target.Scale = source.Scale;
        target.strideRemainder = source.strideRemainder;
        target.kickFactor = source.kickFactor;
        target.kickRemainder = source.kickRemainder;
        target.Offset = source.Offset;
        target.fxw = source.fxw;
        target.fxx = source.fxx;
        target.tirednessTerm = source.tirednessTerm;
        target.Patience = source.Patience;
        target.fatigue = source.fatigue;
        target.ReferenceHeight = source.ReferenceHeight;
        target.fyb = source.fyb;
        target.fyc = source.fyc;
        target.fatigueLimit = source.fatigueLimit;
        target.ExtraLift = source.ExtraLift;
        target.RearSlip = source.RearSlip;
        target.fyg = source.fyg;
        target.fyh = source.fyh;
        target.Reward = source.Reward;
        target.LastAttemptTime = source.LastAttemptTime;
        target.fyj = source.fyj;
        target.fyk = source.fyk;
        target.fyl = source.fyl;
        target.StartX = source.StartX;
        target.fyn = source.fyn;
        // rateTable is copied element-wise into the target's existing array, with the target
        // length deciding how many values move.
        Array.Copy(source.rateTable, target.rateTable, target.rateTable.Length);
        target.fyp = source.fyp;
        target.fyq = source.fyq;
        target.fyr = source.fyr;
        target.fys = source.fys;
        target.eyv = source.eyv;
        target.fyt = source.fyt;
        target.fyu = source.fyu;
        target.fyv = source.fyv;
        target.fyw = source.fyw;
        target.fyx = source.fyx;
        target.Node = source.Node;
        target.AimSolver = source.AimSolver;
        target.fza = source.fza;
        target.fzb = source.fzb;
        target.Strategy = source.Strategy;
        target.DefaultStrategy = source.DefaultStrategy;
        target.ChangedMask = source.ChangedMask;
        target.BoostPoints = source.BoostPoints;
        target.fzf = source.fzf;
        target.StrategyEntries = source.StrategyEntries;
        target.ScoreEntry = source.ScoreEntry;
        target.Scale2 = source.Scale2;
        target.Boost = source.Boost;
        target.TotalCost = source.TotalCost;
        target.PreviousCost = source.PreviousCost;
        target.Penalty = source.Penalty;
        target.LastChangeTime = source.LastChangeTime;
        target.fzn = source.fzn;
        target.HasPending = source.HasPending;
        target.fzp = source.fzp;

        // The Segments loop is bounded by the target length, as Parts is in CopyBodyState. The
        // three single segments after it use the same CopyTimedSample.
        for (int i = 0; i < target.Segments.Length; i++)
        {
            target.Segments[i].CopyTimedSample(source.Segments[i]);
        }

        target.finishSplit.CopyTimedSample(source.finishSplit);
        target.endSplit.CopyTimedSample(source.endSplit);
        target.CurrentSegment.CopyTimedSample(source.CurrentSegment);
        target.fzv = source.fzv;
        target.Circuit.CopyHolder(source.Circuit);
        target.fzw.CopyHolder(source.fzw);
        target.LeftClearance = source.LeftClearance;
        target.RightClearance = source.RightClearance;
        target.Midpoint = source.Midpoint;
        target.PreviousAngle = source.PreviousAngle;
        target.fzy = source.fzy;
        target.fzz = source.fzz;
        target.Aggressiveness = source.Aggressiveness;
        target.Margin = source.Margin;
        target.FarRange = source.FarRange;
        target.LeftShoulderX = source.LeftShoulderX;
        target.FastLateral = source.FastLateral;
        target.Ceiling = source.Ceiling;
        target.LeftLimitOffset = source.LeftLimitOffset;
        target.RightLimitOffset = source.RightLimitOffset;
        target.gai = source.gai;
        target.gaj = source.gaj;
        target.gak = source.gak;
        target.gal = source.gal;
        target.gam = source.gam;
        target.gan = source.gan;
        target.gao = source.gao;
        target.gap = source.gap;
        target.gaq = source.gaq;
        target.AimPitch = source.AimPitch;
        target.AimYaw = source.AimYaw;
        target.AimPitchBase = source.AimPitchBase;
        target.AimYawBase = source.AimYawBase;
        target.bhw = source.bhw;
        target.skidDirection = source.skidDirection;
        target.Phase = source.Phase;
        target.PhaseTime = source.PhaseTime;
        target.PhaseStart = source.PhaseStart;
        target.PhaseEnd = source.PhaseEnd;
        target.PhaseLength = source.PhaseLength;
        target.PhaseSpeed = source.PhaseSpeed;
        target.PhaseOffset = source.PhaseOffset;
        // gbd is copied here, but CopyFullState overwrites it whenever Car.Soul is set.
        target.gbd = source.gbd;

        // gbe entries are filled through CopyFireInfo, indexed by the target length, so the source
        // needs at least as many entries.
        for (int i = 0; i < target.gbe.Length; i++)
        {
            target.gbe[i].CopyFireInfo(source.gbe[i]);
        }

        // tm is a jagged grid: rows are counted from the target and columns from each source row,
        // so every target row must be at least as long as its source row. With a 3-cell target row
        // and a 5-cell source row, col = 3 throws IndexOutOfRangeException. A longer target row
        // keeps its extra cells unchanged.
        for (int row = 0; row < target.tm.Length; row++)
        {
            ShotState[] targetRow = target.tm[row];
            ShotState[] sourceRow = source.tm[row];

            for (int col = 0; col < sourceRow.Length; col++)
            {
                targetRow[col].CopyCell(sourceRow[col]);
            }
        }

        target.ModelName = source.ModelName;
        target.ModelVariant = source.ModelVariant;
        target.ModelColor = source.ModelColor;
        target.SkinIndex = source.SkinIndex;
        target.HairIndex = source.HairIndex;
        target.OutfitIndex = source.OutfitIndex;
        target.ShoeIndex = source.ShoeIndex;
        target.AccessoryIndex = source.AccessoryIndex;
        target.HeightScale = source.HeightScale;
        target.WeightScale = source.WeightScale;
        target.Handedness = source.Handedness;
        target.Ranking = source.Ranking;
        target.StrikeBuckets = source.StrikeBuckets;
        target.GroupId = source.GroupId;
        target.Layer = source.Layer;
        target.GroupIndex = source.GroupIndex;
        target.GroupSize = source.GroupSize;
        target.BoundsMin = source.BoundsMin;
        target.BoundsMax = source.BoundsMax;
        target.BoundsCenter = source.BoundsCenter;
        target.BoundsSize = source.BoundsSize;
        target.BoundsValid = source.BoundsValid;
        target.BoundsScale = source.BoundsScale;
        // ActorId, fh and Visual are set here and again in CopyBodyState. On this path fh is
        // assigned before CopyFullState reads its localPosition for gbd.
        target.ActorId = source.ActorId;
        target.fh = source.fh;
        target.Visual = source.Visual;
    }

    /// <summary>
    /// Copies a player profile in place. Matrix is a jagged array copied row by row, with each
    /// row's count taken from the target row. Dist and Ace follow through Array.Copy, so source
    /// rows and arrays must be at least as long as the target's.
    /// </summary>
    internal static void CopyProfile(this CoachData.PlayerState.PlayerRecord target, CoachData.PlayerState.PlayerRecord source)
    {
        for (int i = 0; i < target.Matrix.Length; i++)
        {
            Array.Copy(source.Matrix[i], target.Matrix[i], target.Matrix[i].Length);
        }

        Array.Copy(source.Dist, target.Dist, target.Dist.Length);
        Array.Copy(source.Ace, target.Ace, target.Ace.Length);
        target.Weight = source.Weight;
        target.PrecisionScale = source.PrecisionScale;
        target.Accuracy = source.Accuracy;
        target.IsRetired = source.IsRetired;
        // Soul is the flag CopyFullState checks after the core copy to decide whether to run its
        // body block.
        target.Soul = source.Soul;
        target.Level = source.Level;
        target.Stamina = source.Stamina;
        target.Female = source.Female;
        target.AutoPos = source.AutoPos;
    }

    /// <summary>
    /// Copies the coefficients, range, timing and distances of one speed segment. CopyCoreState
    /// uses it for Segments, finishSplit, endSplit and CurrentSegment.
    /// </summary>
    internal static void CopyTimedSample(this PlayerController.SpeedSegment target, PlayerController.SpeedSegment source)
    {
        target.CubicLeading = source.CubicLeading;
        target.LinearTerm = source.LinearTerm;
        target.LinearCoeff = source.LinearCoeff;
        target.Offset = source.Offset;
        target.Curvature = source.Curvature;
        target.SolvedQ = source.SolvedQ;
        target.RangeMin = source.RangeMin;
        target.RangeMax = source.RangeMax;
        target.Scale = source.Scale;
        target.Drift = source.Drift;
        target.Acceleration = source.Acceleration;
        target.Time = source.Time;
        target.Dist = source.Dist;
        target.Acceleration2 = source.Acceleration2;
        target.RestDistance = source.RestDistance;
        target.Drift2 = source.Drift2;
    }

    /// <summary>
    /// Copies the six values of one gbe entry, called per index by CopyCoreState.
    /// </summary>
    internal static void CopyFireInfo(this PlayerController.SplitTimes target, PlayerController.SplitTimes source)
    {
        target.Split1 = source.Split1;
        target.Split2 = source.Split2;
        target.Fire = source.Fire;
        target.Split3 = source.Split3;
        target.Split4 = source.Split4;
        target.Split5 = source.Split5;
    }

    /// <summary>
    /// Copies Bounce and Result by assignment and fills Rating in place through CopyHolder.
    /// </summary>
    internal static void CopyBounceResult(this ScoreRecord target, ScoreRecord source)
    {
        target.Bounce = source.Bounce;
        target.Result = source.Result;
        target.Rating.CopyHolder(source.Rating);
    }

    /// <summary>
    /// Copies the anchor, visibility flag and alpha of one foot record.
    /// </summary>
    internal static void CopyRecord(this PlayerController.FootState target, PlayerController.FootState source)
    {
        target.Anchor = source.Anchor;
        target.IsVisible = source.IsVisible;
        target.Alpha = source.Alpha;
    }

    /// <summary>
    /// Copies one animation track in place; CopyCoreState uses it for Behavior and Partner.
    /// Playback is filled through CopySubLink instead of being assigned.
    /// </summary>
    internal static void CopyLink(this AnimationTrack target, AnimationTrack source)
    {
        target.Anim = source.Anim;
        target.PreviousState = source.PreviousState;
        target.Queued = source.Queued;
        target.IsBlended = source.IsBlended;
        target.Delay = source.Delay;
        target.EndTime = source.EndTime;
        target.TransitionStart = source.TransitionStart;
        target.Playback.CopySubLink(source.Playback);
    }

    /// <summary>
    /// Copies the four values of a Quad by assignment.
    /// </summary>
    internal static void CopyQuad(this Quad target, Quad source)
    {
        target.ijk = source.ijk;
        target.ijl = source.ijl;
        target.ijm = source.ijm;
        target.ijn = source.ijn;
    }

    /// <summary>
    /// Copies state, offset, weight, looping flag and start time of one playback record.
    /// </summary>
    internal static void CopySubLink(this PlaybackInfo target, PlaybackInfo source)
    {
        target.State = source.State;
        target.Offset = source.Offset;
        target.Weight = source.Weight;
        target.Looping = source.Looping;
        target.StartTime = source.StartTime;
    }

    /// <summary>
    /// Copies only Value; used for feg, feh, Circuit, fzw and Rating.
    /// </summary>
    internal static void CopyHolder(this Direction target, Direction source)
    {
        target.Value = source.Value;
    }

    /// <summary>
    /// Copies the marker, center, arrow, material, anchor, aiming flag, active index, strike height
    /// and alpha of one trajectory view.
    /// </summary>
    internal static void CopyAim(this TrajectoryView target, TrajectoryView source)
    {
        target.Marker = source.Marker;
        target.Center = source.Center;
        target.Arrow = source.Arrow;
        target.HighlightMaterial = source.HighlightMaterial;
        target.Anchor = source.Anchor;
        target.Aiming = source.Aiming;
        target.ActiveIndex = source.ActiveIndex;
        target.StrikeY = source.StrikeY;
        target.Alpha = source.Alpha;
    }

    /// <summary>
    /// Copies the current action, queued action and phase of one tm cell; CopyCoreState calls it
    /// per column of each source row.
    /// </summary>
    internal static void CopyCell(this ShotState target, ShotState source)
    {
        target.CurrentAction = source.CurrentAction;
        target.QueuedAction = source.QueuedAction;
        target.Phase = source.Phase;
    }
}
