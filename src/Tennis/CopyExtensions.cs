using System;

internal static class CopyExtensions
{
    /// <summary>Copies the whole state of a player, including the animated body when the source record is driven</summary>
    internal static void CopyFullState(this PlayerController target, PlayerController source)
    {
        target.CopyCoreState(source);

        if (target.Car.Soul)
        {
            target.ResetPose();
            target.RestPosition = target.Body.localPosition;
            target.IkWeights = source.IkWeights;
            target.IkTargets = source.IkTargets;
            target.FullBodyIk = source.FullBodyIk;
            target.FootPlanter = source.FootPlanter;
            target.BoneTransforms = source.BoneTransforms;
            target.Coach.Players = target;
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
        target.MoveDirection.CopyHolder(source.MoveDirection);
        target.LookDirection.CopyHolder(source.LookDirection);
        target.Grounded = source.Grounded;
        target.Moving = source.Moving;
        target.Turning = source.Turning;
        target.Striking = source.Striking;
        target.Recovering = source.Recovering;
        target.Stunned = source.Stunned;
        target.Stopped = source.Stopped;
        target.State = source.State;

        for (int i = 0; i < target.Parts.Length; i++)
        {
            target.Parts[i].CopyBodyPart(source.Parts[i]);
        }

        target.PartCount = source.PartCount;
        target.SampleIndex = source.SampleIndex;

        for (int i = 0; i < target.Samples.Length; i++)
        {
            target.Samples[i].CopyMotion(source.Samples[i]);
        }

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
        target.Body = source.Body;
        target.Visual = source.Visual;
        target.Flags = source.Flags;
    }

    internal static void CopyBodyPart(this ActorState.BodyPart target, ActorState.BodyPart source)
    {
        target.Rotation = source.Rotation;
        target.Weight = source.Weight;
        target.Pos = source.Pos;
    }

    internal static void CopyMotion(this ActorState.BoneSample target, ActorState.BoneSample source)
    {
        target.Pos = source.Pos;
        target.Speed = source.Speed;
        target.Time = source.Time;
    }

    internal static void CopyCoreState(this PlayerController target, PlayerController source)
    {
        target.CarPosition = source.CarPosition;
        target.Coach = source.Coach;
        target.Team = source.Team;
        target.PositionIndex = source.PositionIndex;
        target.SlotIndex = source.SlotIndex;
        target.ForcedPos = source.ForcedPos;
        target.Car.CopyProfile(source.Car);
        Array.Copy(source.Tuning, target.Tuning, target.Tuning.Length);
        Array.Copy(source.previousStats, target.previousStats, target.previousStats.Length);
        Array.Copy(source.statsSnapshot, target.statsSnapshot, target.statsSnapshot.Length);
        Array.Copy(source.Gains, target.Gains, target.Gains.Length);
        target.Rate = source.Rate;
        target.ChargeLevel = source.ChargeLevel;
        target.Aggression = source.Aggression;
        target.Stability = source.Stability;
        target.baseDrag = source.baseDrag;
        target.sprintLimit = source.sprintLimit;
        target.pushForce = source.pushForce;
        target.cornerForce = source.cornerForce;
        target.recoveryRate = source.recoveryRate;
        target.SprintForce = source.SprintForce;
        target.BrakeForce = source.BrakeForce;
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
        target.Behavior.CopyLink(source.Behavior);
        target.Partner.CopyLink(source.Partner);
        target.SlotA = source.SlotA;
        target.SlotB = source.SlotB;
        target.SlotPrimary = source.SlotPrimary;
        target.SlotSecondary = source.SlotSecondary;
        target.SlotThird = source.SlotThird;
        target.Hips = source.Hips;
        target.Root = source.Root;
        target.Head = source.Head;
        target.Neck = source.Neck;
        target.LeftArm = source.LeftArm;
        target.RightArm = source.RightArm;
        target.Spine = source.Spine;
        target.LeftForearm = source.LeftForearm;
        target.RightForearm = source.RightForearm;
        target.LeftShoulder = source.LeftShoulder;
        target.RightShoulder = source.RightShoulder;
        target.LeftElbow = source.LeftElbow;
        target.RightElbow = source.RightElbow;
        target.LeftHand = source.LeftHand;
        target.LeftHandIk = source.LeftHandIk;
        target.RightHand = source.RightHand;
        target.RightHandIk = source.RightHandIk;
        target.LeftElbowHint = source.LeftElbowHint;
        target.LeftHandTarget = source.LeftHandTarget;
        target.RightHandTarget = source.RightHandTarget;
        target.RightElbowHint = source.RightElbowHint;
        target.HeadTarget = source.HeadTarget;
        target.SlotFourth = source.SlotFourth;
        target.HeadIk = source.HeadIk;
        target.PitchAxis = source.PitchAxis;
        target.YawAxis = source.YawAxis;
        target.RollAxis = source.RollAxis;
        target.ViewAxis = source.ViewAxis;
        target.viewPosition = source.viewPosition;
        target.viewRotation = source.viewRotation;
        target.viewForward = source.viewForward;
        target.viewUp = source.viewUp;
        target.viewScale = source.viewScale;
        target.PreviousPosition = source.PreviousPosition;
        target.PreviousRotation = source.PreviousRotation;
        target.TargetPosition = source.TargetPosition;
        target.TargetRotation = source.TargetRotation;
        target.StartPosition = source.StartPosition;
        target.StartRotation = source.StartRotation;
        target.EndPosition = source.EndPosition;
        target.EndRotation = source.EndRotation;
        target.AnchorPosition = source.AnchorPosition;
        target.AnchorRotation = source.AnchorRotation;
        target.Velocity = source.Velocity;
        target.Acceleration = source.Acceleration;
        target.SavedOrigin = source.SavedOrigin;
        target.SavedAnchor = source.SavedAnchor;
        target.ActionCode = source.ActionCode;
        target.ActionTime = source.ActionTime;
        target.ActionTarget = source.ActionTarget;
        target.ActionSide = source.ActionSide;
        Array.Copy(source.HistoryX, target.HistoryX, target.HistoryX.Length);
        Array.Copy(source.LevelTable, target.LevelTable, target.LevelTable.Length);
        Array.Copy(source.HistoryY, target.HistoryY, target.HistoryY.Length);
        target.StepCount = source.StepCount;
        target.StepIndex = source.StepIndex;
        target.StepTime = source.StepTime;
        target.StepLength = source.StepLength;
        target.effortRatio = source.effortRatio;
        target.Timeout = source.Timeout;
        target.Cooldown = source.Cooldown;
        target.Delay = source.Delay;
        target.Boost2 = source.Boost2;
        target.OffsetY = source.OffsetY;
        target.OffsetX = source.OffsetX;
        target.OffsetZ = source.OffsetZ;
        target.LeanAngle = source.LeanAngle;
        target.staminaState = source.staminaState;
        target.recoveryLimit = source.recoveryLimit;
        target.PlanCost = source.PlanCost;
        target.PlanPoint = source.PlanPoint;
        target.PlanStart = source.PlanStart;
        target.PlanEnd = source.PlanEnd;
        target.PlanTime = source.PlanTime;
        target.PlanSpeed = source.PlanSpeed;
        target.Energy = source.Energy;
        target.EnergyMax = source.EnergyMax;
        target.EnergyDrain = source.EnergyDrain;
        target.WantsDrop = source.WantsDrop;
        target.WantsStop = source.WantsStop;
        target.WantsJump = source.WantsJump;
        target.WantsDive = source.WantsDive;
        target.IsSliding = source.IsSliding;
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
        target.SideTime = source.SideTime;
        target.SideCount = source.SideCount;
        target.ActiveSide = source.ActiveSide;
        target.PreviousSide = source.PreviousSide;
        target.SideChanged = source.SideChanged;
        target.LevelIndex = source.LevelIndex;
        target.LevelHash = source.LevelHash;
        target.FrameCount = source.FrameCount;
        target.FrameLimit = source.FrameLimit;
        target.HitCount = source.HitCount;
        target.MissCount = source.MissCount;
        target.StreakCount = source.StreakCount;
        target.ErrorCount = source.ErrorCount;
        target.WinCount = source.WinCount;
        target.LossCount = source.LossCount;
        target.CooldownTime = source.CooldownTime;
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
        target.OffsetScale = source.OffsetScale;
        target.tirednessBase = source.tirednessBase;
        target.tirednessTerm = source.tirednessTerm;
        target.Patience = source.Patience;
        target.fatigue = source.fatigue;
        target.ReferenceHeight = source.ReferenceHeight;
        target.fatigueRate = source.fatigueRate;
        target.fatigueRecovery = source.fatigueRecovery;
        target.fatigueLimit = source.fatigueLimit;
        target.ExtraLift = source.ExtraLift;
        target.RearSlip = source.RearSlip;
        target.FrontSlip = source.FrontSlip;
        target.SlipLimit = source.SlipLimit;
        target.Reward = source.Reward;
        target.LastAttemptTime = source.LastAttemptTime;
        target.LastSuccessTime = source.LastSuccessTime;
        target.AttemptCount = source.AttemptCount;
        target.SuccessCount = source.SuccessCount;
        target.StartX = source.StartX;
        target.StartZ = source.StartZ;
        Array.Copy(source.rateTable, target.rateTable, target.rateTable.Length);
        target.rateIndex = source.rateIndex;
        target.rateScale = source.rateScale;
        target.rateMin = source.rateMin;
        target.rateMax = source.rateMax;
        target.Seed = source.Seed;
        target.NodeIndex = source.NodeIndex;
        target.NodeCount = source.NodeCount;
        target.NodeTime = source.NodeTime;
        target.NodeDistance = source.NodeDistance;
        target.NodeAngle = source.NodeAngle;
        target.Node = source.Node;
        target.AimSolver = source.AimSolver;
        target.AimError = source.AimError;
        target.AimSpread = source.AimSpread;
        target.Strategy = source.Strategy;
        target.DefaultStrategy = source.DefaultStrategy;
        target.ChangedMask = source.ChangedMask;
        target.BoostPoints = source.BoostPoints;
        target.BoostCount = source.BoostCount;
        target.StrategyEntries = source.StrategyEntries;
        target.ScoreEntry = source.ScoreEntry;
        target.Scale2 = source.Scale2;
        target.Boost = source.Boost;
        target.TotalCost = source.TotalCost;
        target.PreviousCost = source.PreviousCost;
        target.Penalty = source.Penalty;
        target.LastChangeTime = source.LastChangeTime;
        target.PendingTime = source.PendingTime;
        target.HasPending = source.HasPending;
        target.PendingValue = source.PendingValue;

        for (int i = 0; i < target.Segments.Length; i++)
        {
            target.Segments[i].CopyTimedSample(source.Segments[i]);
        }

        target.finishSplit.CopyTimedSample(source.finishSplit);
        target.endSplit.CopyTimedSample(source.endSplit);
        target.CurrentSegment.CopyTimedSample(source.CurrentSegment);
        target.SegmentIndex = source.SegmentIndex;
        target.Circuit.CopyHolder(source.Circuit);
        target.Heading.CopyHolder(source.Heading);
        target.LeftClearance = source.LeftClearance;
        target.RightClearance = source.RightClearance;
        target.Midpoint = source.Midpoint;
        target.PreviousAngle = source.PreviousAngle;
        target.AngleDelta = source.AngleDelta;
        target.AngularSpeed = source.AngularSpeed;
        target.Aggressiveness = source.Aggressiveness;
        target.Margin = source.Margin;
        target.FarRange = source.FarRange;
        target.LeftShoulderX = source.LeftShoulderX;
        target.FastLateral = source.FastLateral;
        target.Ceiling = source.Ceiling;
        target.LeftLimitOffset = source.LeftLimitOffset;
        target.RightLimitOffset = source.RightLimitOffset;
        target.LeftLimit = source.LeftLimit;
        target.RightLimit = source.RightLimit;
        target.FrontLimit = source.FrontLimit;
        target.BackLimit = source.BackLimit;
        target.NearRange = source.NearRange;
        target.MidRange = source.MidRange;
        target.SlowLateral = source.SlowLateral;
        target.Floor = source.Floor;
        target.RightShoulderX = source.RightShoulderX;
        target.AimPitch = source.AimPitch;
        target.AimYaw = source.AimYaw;
        target.AimPitchBase = source.AimPitchBase;
        target.AimYawBase = source.AimYawBase;
        target.AimDistance = source.AimDistance;
        target.AimRoll = source.AimRoll;
        target.Phase = source.Phase;
        target.PhaseTime = source.PhaseTime;
        target.PhaseStart = source.PhaseStart;
        target.PhaseEnd = source.PhaseEnd;
        target.PhaseLength = source.PhaseLength;
        target.PhaseSpeed = source.PhaseSpeed;
        target.PhaseOffset = source.PhaseOffset;
        target.RestPosition = source.RestPosition;

        for (int i = 0; i < target.SplitTable.Length; i++)
        {
            target.SplitTable[i].CopyFireInfo(source.SplitTable[i]);
        }

        for (int row = 0; row < target.ShotGrid.Length; row++)
        {
            ShotState[] targetRow = target.ShotGrid[row];
            ShotState[] sourceRow = source.ShotGrid[row];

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
        target.ActorId = source.ActorId;
        target.Body = source.Body;
        target.Visual = source.Visual;
    }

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
        target.Soul = source.Soul;
        target.Level = source.Level;
        target.Stamina = source.Stamina;
        target.Female = source.Female;
        target.AutoPos = source.AutoPos;
    }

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

    internal static void CopyFireInfo(this PlayerController.SplitTimes target, PlayerController.SplitTimes source)
    {
        target.Split1 = source.Split1;
        target.Split2 = source.Split2;
        target.Fire = source.Fire;
        target.Split3 = source.Split3;
        target.Split4 = source.Split4;
        target.Split5 = source.Split5;
    }

    internal static void CopyBounceResult(this ScoreRecord target, ScoreRecord source)
    {
        target.Bounce = source.Bounce;
        target.Result = source.Result;
        target.Rating.CopyHolder(source.Rating);
    }

    internal static void CopyRecord(this PlayerController.FootState target, PlayerController.FootState source)
    {
        target.Anchor = source.Anchor;
        target.IsVisible = source.IsVisible;
        target.Alpha = source.Alpha;
    }

    internal static void CopyLink(this AnimationTrack target, AnimationTrack source)
    {
        target.Clip = source.Clip;
        target.Layer = source.Layer;
        target.Speed = source.Speed;
        target.IsBlended = source.IsBlended;
        target.Delay = source.Delay;
        target.EndTime = source.EndTime;
        target.TransitionStart = source.TransitionStart;
        target.Playback.CopySubLink(source.Playback);
    }

    internal static void CopyQuad(this Quad target, Quad source)
    {
        target.Corner0 = source.Corner0;
        target.Corner1 = source.Corner1;
        target.Corner2 = source.Corner2;
        target.Corner3 = source.Corner3;
    }

    internal static void CopySubLink(this PlaybackInfo target, PlaybackInfo source)
    {
        target.Clip = source.Clip;
        target.Offset = source.Offset;
        target.Weight = source.Weight;
        target.Looping = source.Looping;
        target.StartTime = source.StartTime;
    }

    internal static void CopyHolder(this Direction target, Direction source)
    {
        target.Value = source.Value;
    }

    internal static void CopyAim(this TrajectoryView target, TrajectoryView source)
    {
        target.Line = source.Line;
        target.Center = source.Center;
        target.Arrow = source.Arrow;
        target.HighlightMaterial = source.HighlightMaterial;
        target.Anchor = source.Anchor;
        target.Aiming = source.Aiming;
        target.ActiveIndex = source.ActiveIndex;
        target.StrikeY = source.StrikeY;
        target.Alpha = source.Alpha;
    }

    internal static void CopyCell(this ShotState target, ShotState source)
    {
        target.Count = source.Count;
        target.Score = source.Score;
        target.Phase = source.Phase;
    }
}
