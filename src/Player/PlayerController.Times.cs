/*
 * Holds helper types nested in PlayerController, plus copy and save code for AthleteStats,
 * ScoreRecord and TrainingSchedule. SpeedSegment turns a distance into a time by choosing among
 * candidate roots built from its coefficients. BodyState2 packs floats into 16-bit integers for an
 * ArchiveStream. Two hand-written enumerators step the owner through a mirroring change and a
 * deferred ccp call, one MoveNext at a time. TrainingSchedule builds a localized summary with a
 * length cap. Every Save/Load pair here works only while both sides handle the same fields in the
 * same order and at the same scale.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
partial class PlayerController : ActorBase
{
	#region 声明类和结构
	internal class SplitTimes
	{
		internal sbyte Fire;
		internal Fixed Split1;
		internal Fixed Split2;
		internal Fixed Split3;
		internal Fixed Split4;
		internal Fixed Split5;
		/// <summary>
		/// Clears the counter and sets all five splits to FixedConst.hlc, the same bound
		/// SpeedSegment.SolveTime uses as the lowest time it accepts.
		/// </summary>
		internal void ResetTimes()
		{
			this.Fire = 0;
			this.Split1 = this.Split2 = this.Split3 = this.Split4 = this.Split5 = FixedConst.hlc;
		}
	}
	internal partial class SpeedSegment
	{
		/// <summary>
		/// Picks one of three paths. If CubicLeading tests false it uses a quadratic path. Within
		/// that path, if Drift also tests false it divides by Drift2. Otherwise it uses the cubic
		/// path, which depends on the sign of its discriminant.
		/// </summary>
		internal Fixed SolveTime(Fixed distance)
		{
			Fixed discriminant;
			if (!this.CubicLeading)
			{
				if (!this.Drift)
				{
					return distance / this.Drift2;
				}
				// When this discriminant is negative there is no real root, and the method returns
				// 0 instead of a time.
				discriminant = MathUtil.cwt(this.Drift2) + 2 * this.Drift * distance;
				if (discriminant >= 0)
				{
					discriminant = MathUtil.cwy(discriminant);
					Fixed firstRoot = (-this.Drift2 + discriminant) / this.Drift;
					Fixed secondRoot = (-this.Drift2 - discriminant) / this.Drift;
					// Root choice: if exactly one root is negative, the other is returned. If both
					// are non-negative, the smaller wins. If both are negative, the one closer to
					// zero wins. For example, (-1, 3) gives 3, (2, 5) gives 2 and (-1, -3) gives
					// -1.
					if (firstRoot < 0)
					{
						return (secondRoot < 0) ? MathUtil.Max(firstRoot, secondRoot) : secondRoot;
					}
					return (secondRoot < 0) ? firstRoot : MathUtil.Min(firstRoot, secondRoot);
				}
				else
				{
					return 0;
				}
			}
			else
			{
				// Moves distance into the SolvedQ frame scaled by CubicLeading; Curvature and
				// Offset then finish the cubic, and Offset is added back to every result.
				Fixed shifted = this.SolvedQ + distance / this.CubicLeading;
				discriminant = MathUtil.cwt(shifted) / 4 + MathUtil.cwt(this.Curvature) * this.Curvature / 27;
				if (discriminant <= 0)
				{
					Fixed radius;
					Fixed angle;
					if (this.Curvature != 0)
					{
						Fixed cosine = -shifted / (2 * MathUtil.cwy(-MathUtil.cwt(this.Curvature) * this.Curvature / 27));
						angle = MathUtil.cxf(cosine);
						radius = MathUtil.cwy(-this.Curvature / 3);
					}
					else
					{
						angle = 1024;
						radius = 0;
					}
					// Candidates are tried for i = 2, 1, 0. Both range tests run on each i before
					// the next one is tried. So a candidate that only fits RangeMin..RangeMax at i
					// = 2 is clamped by MathUtil.cwp and returned, even if a later i would have
					// fitted FixedConst.hlc..Time exactly.
					for (int i = 2; i >= 0; i--)
					{
						Fixed candidate = 2 * radius * MathUtil.cxh((angle + 2 * i * 2048) / 3) + this.Offset;
						if (candidate >= FixedConst.hlc && candidate <= this.Time)
						{
							return candidate;
						}
						if (candidate >= this.RangeMin && candidate <= this.RangeMax)
						{
							return MathUtil.cwp(candidate, FixedConst.hlc, this.Time);
						}
					}
					// Reached when no candidate falls in either range. The midpoint of the
					// segment's Time is used so the caller still gets a value inside it.
					return this.Time / 2;
				}
				Fixed root = MathUtil.cwy(discriminant);
				// CubicRoot is called twice with the same shifted value and root, once with sign
				// +1 and once with -1, and the two terms are summed.
				return this.CubicRoot(shifted, 1, root) + this.CubicRoot(shifted, -1, root) + this.Offset;
			}
		}
		/// <summary>
		/// Builds term from half the negated value plus or minus root; the result is
		/// MathUtil.cxb(term) times MathUtil.cwx(MathUtil.cwo(term), FixedConst.hld / 3).
		/// </summary>
		internal Fixed CubicRoot(Fixed value, Fixed sign, Fixed root)
		{
			Fixed term = -value / 2 + sign * root;
			return MathUtil.cxb(term) * MathUtil.cwx(MathUtil.cwo(term), FixedConst.hld / 3);
		}
		internal Fixed Position(Fixed time)
		{
			return this.Drift2 + (this.Drift * time + this.Acceleration * MathUtil.cwt(time) / 2) * this.Scale;
		}
		/// <summary>
		/// Weighted by LinearCoeff, LinearTerm and CubicLeading. CubicLeading is also the field
		/// SolveTime tests to pick its cubic path, so changing it affects both methods.
		/// </summary>
		internal Fixed Force(Fixed time)
		{
			Fixed squared = MathUtil.cwt(time);
			return this.LinearCoeff * time + this.LinearTerm * squared + this.CubicLeading * squared * time;
		}
		internal void Print(string label)
		{
			// Logs Acceleration2, not the Acceleration field that Position uses.
			Debug.LogFormat("SRun '{0}' : Time = {1:f} ; Dist = {2:f} ; Acc = {3:f}\n", new object[]
			{
				label,
				this.Time.ToFloat(),
				this.Dist.ToFloat(),
				this.Acceleration2.ToFloat()
			});
		}
	}
	internal struct SkillWindow
	{
		internal int From;
		internal int EndIndex;
		internal Point3 Share;
		/// <summary>
		/// Both ends are offset by Game.FaultCooldown, and total is split over the inclusive span.
		/// For example, start 3 and end 6 give a span of 4, so Share is total / 4.
		/// </summary>
		internal void Set(int start, int end, Point3 total)
		{
			this.From = start + PlayerController.Game.FaultCooldown;
			this.EndIndex = end + PlayerController.Game.FaultCooldown;
			this.Share = total / (end - start + 1);
		}
		/// <summary>
		/// Deactivate marks the window with -1. A Set whose start plus FaultCooldown is negative
		/// also reads as inactive.
		/// </summary>
		internal bool IsActive()
		{
			return this.From >= 0;
		}
		internal void Deactivate()
		{
			this.From = -1;
		}
	}
	internal partial class AnimationLimit
	{
		internal string Label;
	}
	internal class BoneInfo
	{
		internal string Title;
		internal int Rank;
		internal float Score;
		internal bool IsBest;
	}
	internal partial struct BodyState2
	{
		private const float PositionScale = 1000f;
		private const float FatigueScale = 50f;
		private const float UnitScale = 0.001f;
		internal Vector3 Origin;
		internal Vector3 Velocity;
		internal Vector3 Acceleration;
		internal Vector3 Heading;
		internal Vector3 TargetPos;
		internal Vector3 Gravity;
		internal Vector3 Wind;
		internal Vector3 Direction;
		internal float Stamina;
		internal float Pace;
		internal float Tempo;
		internal float Breath;
		internal float Fatigue;
		internal float Warmth;
		internal float Focus;
		internal float Morale;
		internal float Energy;
		internal float Mood;
		internal bool IsSprinting;
		internal bool IsRunning;
		internal bool IsGrounded;
		internal Fixed Gait;
		internal Fixed Stride;
		internal Quaternion Facing;
		internal int Frame;
		/// <summary>
		/// Resets only sprinting, fatigue and Direction.y; all other fields keep their values.
		/// </summary>
		internal void Reset2()
		{
			this.IsSprinting = false;
			this.Fatigue = 0f;
			this.Direction.y = -1f;
		}
		/// <summary>
		/// Load must read fields in exactly this order. Wind and Mood are neither written nor read,
		/// so they survive a save and load unchanged.
		/// </summary>
		internal void Save(ArchiveStream stream, PlayerController owner)
		{
			stream.dpv(this.Origin, PositionScale, 0, true);
			stream.dpv(this.Velocity, PositionScale, 0, true);
			stream.dpv(this.Acceleration, PositionScale, 0, true);
			stream.dpv(this.Direction, PositionScale, 0, true);
			stream.dpv(this.Heading, PositionScale, 0, true);
			stream.dpv(this.TargetPos, PositionScale, 0, true);
			stream.dpv(this.Gravity, PositionScale, 0, true);
			// Each float is multiplied by 1000 and cast to Int16, which truncates toward zero. So
			// 0.7505 is stored as 750 and loads back as 0.75. Only values within about ±32.767
			// fit.
			stream.dpt((Int16)(this.Stamina * PositionScale), 0, true);
			stream.dpt((Int16)(this.Pace * PositionScale), 0, true);
			stream.dpt((Int16)(this.Tempo * PositionScale), 0, true);
			// Breath uses a factor of 50 instead of 1000, so it keeps coarser steps of 0.02 but
			// fits values up to about ±655.
			stream.dpt((Int16)(this.Breath * FatigueScale), 0, true);
			stream.dpt((Int16)(this.Fatigue * PositionScale), 0, true);
			stream.dpt((Int16)(this.Warmth * PositionScale), 0, true);
			stream.dpt((Int16)(this.Focus * PositionScale), 0, true);
			stream.dpt((Int16)(this.Energy * PositionScale), 0, true);
			stream.dpt((Int16)(this.Morale * PositionScale), 0, true);
			stream.dqh(this.IsSprinting, 0, true);
			stream.dqh(this.IsRunning, 0, true);
			stream.dqh(this.IsGrounded, 0, true);
			// Fixed values are saved through float at the same 1000 scale, and Load rebuilds them
			// with Fixed.FromDouble.
			stream.dpt((Int16)(this.Gait.ToFloat() * PositionScale), 0, true);
			stream.dpt((Int16)(this.Stride.ToFloat() * PositionScale), 0, true);
			stream.dpx(this.Facing, 0, true);
			stream.dpt(this.Frame, 0, true);
		}
		/// <summary>
		/// Mirrors Save: vectors and most floats are multiplied by 0.001, Breath is divided by 50,
		/// and the bools, Facing and Frame come back raw.
		/// </summary>
		internal void Load(ArchiveStream stream, PlayerController owner)
		{
			this.Origin = stream.dpw(UnitScale, 0, true);
			this.Velocity = stream.dpw(UnitScale, 0, true);
			this.Acceleration = stream.dpw(UnitScale, 0, true);
			this.Direction = stream.dpw(UnitScale, 0, true);
			this.Heading = stream.dpw(UnitScale, 0, true);
			this.TargetPos = stream.dpw(UnitScale, 0, true);
			this.Gravity = stream.dpw(UnitScale, 0, true);
			this.Stamina = stream.dpr(0, true) * UnitScale;
			this.Pace = stream.dpr(0, true) * UnitScale;
			this.Tempo = stream.dpr(0, true) * UnitScale;
			this.Breath = stream.dpr(0, true) / FatigueScale;
			this.Fatigue = stream.dpr(0, true) * UnitScale;
			this.Warmth = stream.dpr(0, true) * UnitScale;
			this.Focus = stream.dpr(0, true) * UnitScale;
			this.Energy = stream.dpr(0, true) * UnitScale;
			this.Morale = stream.dpr(0, true) * UnitScale;
			this.IsSprinting = stream.dqj(0, true);
			this.IsRunning = stream.dqj(0, true);
			this.IsGrounded = stream.dqj(0, true);
			this.Gait = Fixed.FromDouble(stream.dpr(0, true) * UnitScale);
			this.Stride = Fixed.FromDouble(stream.dpr(0, true) * UnitScale);
			this.Facing = stream.dpy(0, true);
			this.Frame = stream.dpr(0, true);
		}
	}
	internal class FootState
	{
		internal Vector3 Anchor;
		internal bool IsVisible;
		internal float Alpha;
	}
	internal class ButtonTextures
	{
		internal Texture2D Normal;
		internal Texture2D Hover;
		internal Texture2D Pressed;
		/// <summary>
		/// A new instance starts enabled, and all its state flags start false.
		/// </summary>
		internal bool IsEnabled = true;
		internal bool IsHovered;
		internal bool IsPressed;
		internal bool IsDisabled;
		internal bool IsSelected;
	}
	internal class StrokeCommand
	{
		internal int Fire;
		internal int Remaining;
	}
	internal class StrikeBucket
	{
		internal float TotalSpeed;
		internal int StrikeCount;
		internal void Reset()
		{
			this.TotalSpeed = 0f;
			this.StrikeCount = 0;
		}
		internal void Add(float speed)
		{
			this.TotalSpeed += speed;
			this.StrikeCount++;
		}
		internal void Print(string prefix)
		{
			// With no strikes the average prints as 0 instead of dividing by zero.
			Debug.LogFormat("{0}Avr Speed = {1:0.#}km/h\n{0}Nb Strike = {2}", new object[]
			{
				prefix,
				(this.StrikeCount > 0) ? (this.TotalSpeed / (float)this.StrikeCount) : 0f,
				this.StrikeCount
			});
		}
	}
	/// <summary>
	/// Enumerator written out as a state machine. When Enabled is set, the first MoveNext activates
	/// Owner.dad and yields. The second activates it again, sets Mirroring on both animators and
	/// yields. The third calls Owner.ccp(Flag) and ends. When Enabled is clear, the single MoveNext
	/// sets Mirroring and ends.
	/// </summary>
	private sealed class MirrorRoutine : IEnumerator<object>
	{
		internal bool Enabled;
		internal bool Flag;
		internal PlayerController Owner;
		internal object CurrentValue;
		internal bool IsDisposed;
		internal int State;
		public bool MoveNext()
		{
			int state = this.State;
			// State is set to -1 before the work runs, so a throwing or repeated step cannot run
			// the same case twice.
			this.State = -1;
			switch (state)
			{
			case 0:
				if (this.Enabled)
				{
					this.Owner.dad.SetActive(true);
					return this.YieldNext(1);
				}
				break;
			case 1:
				this.Owner.dad.SetActive(true);
				break;
			case 2:
				this.Owner.ccp(this.Flag);
				return false;
			default:
				return false;
			}
			// Both animators, this owner's and frp's, get the same IsLeftHanded value so they stay
			// in step.
			this.Owner.el.Controller.SetBool("Mirroring", this.Owner.IsLeftHanded());
			this.Owner.frp.el.Controller.SetBool("Mirroring", this.Owner.IsLeftHanded());
			if (!this.Enabled)
			{
				return false;
			}
			return this.YieldNext(2);
		}
		/// <summary>
		/// Clears Current and records the next state. After Dispose the state stays -1, so the
		/// following MoveNext ends at default.
		/// </summary>
		private bool YieldNext(int nextState)
		{
			this.CurrentValue = null;
			if (!this.IsDisposed)
			{
				this.State = nextState;
			}
			return true;
		}
		object IEnumerator<object>.Current
		{
			get
			{
				return this.CurrentValue;
			}
		}
		object IEnumerator.Current
		{
			get
			{
				return this.CurrentValue;
			}
		}
		public void Dispose()
		{
			this.IsDisposed = true;
			this.State = -1;
		}
		/// <summary>
		/// Cannot be restarted; a fresh instance is needed to run the sequence again.
		/// </summary>
		public void Reset()
		{
			throw new NotSupportedException();
		}
	}
	/// <summary>
	/// Yields once with a null Current, and on the next MoveNext calls Owner.ccp(Flag) and ends.
	/// This defers the call by one step.
	/// </summary>
	private sealed class CcpRoutine : IEnumerator<object>
	{
		internal bool Flag;
		internal PlayerController Owner;
		internal object CurrentValue;
		internal bool IsDisposed;
		internal int State;
		public bool MoveNext()
		{
			int state = this.State;
			this.State = -1;
			switch (state)
			{
			case 0:
				this.CurrentValue = null;
				if (!this.IsDisposed)
				{
					this.State = 1;
				}
				return true;
			case 1:
				this.Owner.ccp(this.Flag);
				return false;
			default:
				return false;
			}
		}
		object IEnumerator<object>.Current
		{
			get
			{
				return this.CurrentValue;
			}
		}
		object IEnumerator.Current
		{
			get
			{
				return this.CurrentValue;
			}
		}
		public void Dispose()
		{
			this.IsDisposed = true;
			this.State = -1;
		}
		public void Reset()
		{
			throw new NotSupportedException();
		}
	}
	#endregion
}
partial class AthleteStats
{
	/// <summary>
	/// Copies every field one by one, so a field added to AthleteStats needs its own line here or
	/// it will not be copied.
	/// </summary>
	internal void CopyFrom(AthleteStats other)
	{
		this.dck = other.dck;
		this.dcl = other.dcl;
		this.dcm = other.dcm;
		this.StrengthLevel = other.StrengthLevel;
		this.AgilityLevel = other.AgilityLevel;
		this.EnduranceLevel = other.EnduranceLevel;
		this.TechniqueLevel = other.TechniqueLevel;
		this.BaseStamina = other.BaseStamina;
		this.BaseSpeed = other.BaseSpeed;
		this.BaseAccel = other.BaseAccel;
		this.Precision = other.Precision;
		this.BounceRate = other.BounceRate;
		this.ReactionTime = other.ReactionTime;
		this.TrainingGain = other.TrainingGain;
		this.FatigueRate = other.FatigueRate;
		this.RecoveryRate = other.RecoveryRate;
		this.MoodSwing = other.MoodSwing;
		this.PeakForm = other.PeakForm;
		this.WarmupTime = other.WarmupTime;
		this.SweetSpotScale = other.SweetSpotScale;
		this.SpeedCap = other.SpeedCap;
		this.Speed = other.Speed;
		this.StartDelay = other.StartDelay;
		this.TurnSpeed = other.TurnSpeed;
		this.JumpHeight = other.JumpHeight;
		this.GripForce = other.GripForce;
		this.WindResist = other.WindResist;
		this.KickPower = other.KickPower;
		this.SwimRate = other.SwimRate;
		this.YogaBalance = other.YogaBalance;
		this.RestBonus = other.RestBonus;
		this.InjuryRisk = other.InjuryRisk;
		this.CrowdBoost = other.CrowdBoost;
		this.VolleyAim = other.VolleyAim;
		this.IsInjured = other.IsInjured;
		this.IsCoached = other.IsCoached;
		this.IsRested = other.IsRested;
		this.IsMotivated = other.IsMotivated;
		this.ddx = other.ddx;
		this.ddy = other.ddy;
		this.ddz = other.ddz;
		// Copies into the existing Schedule through TrainingSchedule.CopyFrom, instead of taking
		// other's reference.
		this.Schedule.CopyFrom(other.Schedule);
		this.TrainingVector = other.TrainingVector;
		this.OriginVector = other.OriginVector;
		this.HomeVector = other.HomeVector;
		this.TravelVector = other.TravelVector;
		this.GoalVector = other.GoalVector;
		this.Pos = other.Pos;
		this.TargetVector = other.TargetVector;
		this.deh = other.deh;
		this.ServeAngle = other.ServeAngle;
		this.SprintBurst = other.SprintBurst;
		this.StaminaReserve = other.StaminaReserve;
		this.SkillMultiplier = other.SkillMultiplier;
	}

	internal int StrengthLevel;

	internal int AgilityLevel;

	internal int EnduranceLevel;

	internal int TechniqueLevel;

	internal Fixed BaseStamina;

	internal Fixed BaseSpeed;

	internal Fixed BaseAccel;

	internal Fixed Precision;

	internal Fixed BounceRate;

	internal Fixed ReactionTime;

	internal Fixed TrainingGain;

	internal Fixed FatigueRate;

	internal Fixed RecoveryRate;

	internal Fixed MoodSwing;

	internal Fixed PeakForm;

	internal Fixed WarmupTime;

	internal Fixed SweetSpotScale;

	internal Fixed SpeedCap;

	internal Fixed Speed;

	internal Fixed StartDelay;

	internal Fixed TurnSpeed;

	internal Fixed JumpHeight;

	internal Fixed GripForce;

	internal Fixed WindResist;

	internal Fixed KickPower;

	internal Fixed SwimRate;

	internal Fixed YogaBalance;

	internal Fixed RestBonus;

	internal Fixed InjuryRisk;

	internal Fixed CrowdBoost;

	internal Fixed VolleyAim;

	internal Fixed ServeAngle;

	internal Fixed SprintBurst;

	internal Fixed StaminaReserve;

	internal Fixed SkillMultiplier;

	internal bool IsInjured;

	internal bool IsCoached;

	internal bool IsRested;

	internal bool IsMotivated;

	internal TrainingSchedule Schedule = new TrainingSchedule();

	internal Point3 TrainingVector;

	internal Point3 OriginVector;

	internal Point3 HomeVector;

	internal Point3 TravelVector;

	internal Point3 GoalVector;

	internal Point3 Pos;

	internal Point3 TargetVector;
}
partial class ScoreRecord
{
	internal void Save(SaveStream stream)
	{
		// Writes Bounce, then Result as one byte, then Rating as a signed byte; Load reads them
		// back in the same order.
		this.Bounce.cnk(stream);
		stream.dup((byte)this.Result);
		stream.duq((sbyte)(int)this.Rating);
	}

	internal void Load(SaveStream stream)
	{
		this.Bounce.Load(stream);
		this.Result = (ScoreRecord.a)stream.dty();
		this.Rating.Set(stream.dtz());
	}

	internal Point3 Bounce;

	internal Direction Rating = new Direction();
}
partial class TrainingSchedule
{
	#region ClassWorkout
	internal int Save(SaveStream stream)
	{
		// Writes ArrayFactory, then the count, then exactly EntryCount entries. The return value
		// is always 0.
		stream.dus(this.ArrayFactory);
		stream.duj(this.EntryCount);
		for (int i = 0; i < this.EntryCount; i++)
		{
			this.Entries[i].Save(stream);
		}
		return 0;
	}

	internal void Load(SaveStream stream, int version)
	{
		// Entries are loaded in place, so Entries must already hold at least EntryCount objects.
		// It is created with 42, the value of MaxEntries.
		this.ArrayFactory = stream.dua();
		this.EntryCount = stream.dts();
		for (int i = 0; i < this.EntryCount; i++)
		{
			this.Entries[i].Load(stream, version);
		}
	}

	/// <summary>
	/// Copies entry contents rather than array slots, so the two schedules never share
	/// ScheduleEntry objects.
	/// </summary>
	internal void CopyFrom(TrainingSchedule other)
	{
		this.ArrayFactory = other.ArrayFactory;
		this.EntryCount = other.EntryCount;
		for (int i = 0; i < this.EntryCount; i++)
		{
			this.Entries[i].CopyFrom(other.Entries[i]);
		}
	}

	/// <summary>
	/// Totals every entry's Hours. Entries in dqi mode also count toward totalXp. firstAvailable
	/// can only be set by entry 0. An empty schedule gives zero totals, false, and a summary
	/// holding just the total-hours line.
	/// </summary>
	internal string BuildSummary(int slot, out int totalHours, out int totalXp, out bool firstAvailable)
	{
		totalXp = (totalHours = 0);
		firstAvailable = false;
		for (int i = 0; i < this.EntryCount; i++)
		{
			TrainingSchedule.ScheduleEntry entry = this.Entries[i];
			totalHours += (int)entry.Hours;
			// Entry 0 counts as available unless it is in dqh mode and TournamentData.IsPlayable
			// rejects its Num.
			if (i == 0 && (entry.Mode != EventKind.dqh || TournamentData.IsPlayable((TournamentData.EventKind)entry.Num)))
			{
				firstAvailable = true;
			}
			if (entry.Mode == EventKind.dqi)
			{
				totalXp += (int)entry.Hours;
			}
		}
		// Assigning here, instead of appending, starts the shared static SummaryText afresh on
		// every call.
		TrainingSchedule.SummaryText = string.Format(Localizer2.ddx("SchedTotalHour", true, 0), totalHours);
		if (totalXp > 0)
		{
			TrainingSchedule.SummaryText += '\n';
			TrainingSchedule.SummaryText += string.Format(Localizer2.ddx("SchedTotalXP", true, 0), totalXp);
		}
		string text = Localizer2.ddx("SchedDetail", true, 0);
		for (int j = 0; j < this.EntryCount; j++)
		{
			TrainingSchedule.ScheduleEntry current = this.Entries[j];
			string label;
			switch (current.Mode)
			{
			case EventKind.dqg:
			case EventKind.dqi:
				// Skill modes number their keys from one with two digits, so Num 4 looks up
				// "SkillName05".
				label = Localizer2.ddx("SkillName" + (current.Num + 1).ToString("D2"), true, 0);
				break;
			case EventKind.dqh:
				label = Localizer2.ddx(TrainingSchedule.TrainingLabels[(int)current.Num], true, 0);
				break;
			case EventKind.boc:
				label = Localizer2.ddx(TrainingSchedule.SkillLabels[(int)current.Num], true, 0);
				break;
			case EventKind.dqj:
				label = Localizer2.ddx("JuniorTrain08", true, 0);
				break;
			default:
				label = "Error";
				break;
			}
			TrainingSchedule.SummaryText += '\n';
			string line = string.Format(text, label, current.Hours);
			// Lines that CGame.Saves.bdh rejects for this slot are wrapped by UiText.cpd with
			// "f11" before they are appended.
			if (!CGame.Saves.bdh(slot, current.Mode, current.Num))
			{
				line = UiText.cpd(line, "f11");
			}
			TrainingSchedule.SummaryText += line;
			// The cap is checked after a line is appended. The text can therefore pass 1000
			// characters by that last line plus the four added characters.
			if (TrainingSchedule.SummaryText.Length > 1000)
			{
				TrainingSchedule.SummaryText += "\n...";
				break;
			}
		}
		return TrainingSchedule.SummaryText;
	}

	internal static string[] TrainingLabels = new string[]
	{
		"TB_Footing",
		"TB_Building",
		"TB_Bicycle",
		"TB_Swimming",
		"TB_Sprint",
		"TB_Yoga",
		"TB_Rest"
	};

	internal static string[] SkillLabels = new string[]
	{
		"RallySkill",
		"ServiceSkill",
		"SpecialSkill",
		"VolleySkill"
	};

	/// <summary>
	/// Static, so every schedule writes the same string and each BuildSummary call replaces the
	/// previous result.
	/// </summary>
	internal static string SummaryText;

	internal const int MaxEntries = 42;

	internal const int DaysPerWeek = 7;

	internal const int SessionsPerDay = 4;

	internal string ArrayFactory = string.Empty;

	internal TrainingSchedule.ScheduleEntry[] Entries = ArrayUtil.chq<TrainingSchedule.ScheduleEntry>(42, true);

	internal int EntryCount;

	internal partial class ScheduleEntry
	{
		/// <summary>
		/// Writes Mode and Hours as single bytes and Num through duh. Load reads them in this same
		/// order. The return value is always 0.
		/// </summary>
		internal int Save(SaveStream stream)
		{
			stream.dup((byte)this.Mode);
			stream.dup(this.Hours);
			stream.duh(this.Num);
			return 0;
		}

		internal void Load(SaveStream stream, int version)
		{
			this.Mode = (EventKind)stream.dty();
			this.Hours = stream.dty();
			this.Num = stream.dtq();
		}

		internal void CopyFrom(TrainingSchedule.ScheduleEntry other)
		{
			this.Mode = other.Mode;
			this.Hours = other.Hours;
			this.Num = other.Num;
		}

		internal byte Hours;

		internal short Num;
	}
	#endregion
}
partial class PlayerRecord
{
	internal string Name;

	internal string Country;

	internal string City;

	internal ushort WeeklyWage;

	internal byte Plane;

	internal byte Hotel;

	internal int FromYear;

	internal float[] Attributes = new float[3];
}
