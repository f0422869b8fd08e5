/*
 * Advances one player's animation and locomotion for a frame and places its Unity transform.
 * UpdateMovement steps the Behavior track and a shadow Partner track, counts AimMode down toward
 * the idle value fps, and starts the pending rally animation once its lead time in dah covers the
 * remaining countdown. It then picks a stance from velocity and turns Midpoint toward the movement
 * direction before ApplyTransform writes position and yaw. PickRallyAnim, TryStartAnim and
 * FaceTargetAnim choose and begin rally animations, shifting AnchorPosition by body offsets and
 * setting LeftClearance and RightClearance. A 32-slot input ring gbe is written by
 * RecordStrategyFrame and read back by ReplayStrategyFrame and ApplyRecordedInput.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// ReSharper disable ForCanBeConvertedToForeach
// ReSharper disable once CheckNamespace
// ReSharper disable LoopCanBeConvertedToQuery
// ReSharper disable DuplicatedSequentialIfBodies

#region PlayerController
internal partial class PlayerController : ActorBase
{
	/// <summary>
	/// Per-frame step, in this order: snapshot Behavior, advance Behavior when active, tick the
	/// AimMode countdown, maybe start the pending rally animation, ease Midpoint, reconcile
	/// Behavior with Partner, choose a stance on one of the two tracks, then apply the transform.
	/// </summary>
	internal void UpdateMovement()
	{
		AnimState player_ground_stance = AnimState.None;
		// putCombo selects animation 52 instead of HalfScale as the idle animation and is the only
		// case in which a queued Flip survives.
		bool putCombo = ActiveSide == Game.ServingSide && (int)Game.aes < 3;
		gct.CopyFrom(this.Behavior);
		this.QueueSpecial(false);
		// Behavior is advanced here only while bhz is set or one of these three animations plays;
		// the other paths step it further down.
		if (this.bhz != CarClass.None || this.Behavior.Anim == AnimState.Bounce || this.Behavior.Anim == AnimState.Recoil || this.Behavior.Anim == AnimState.Flip)
		{
			// Partner is stepped in lockstep while it plays the same animation, keeping the two
			// tracks aligned.
			if (this.Partner.Anim == this.Behavior.Anim)
			{
				this.Partner.Step(this.dah);
			}
			// Outside putCombo a queued Flip is dropped before the step.
			if (!putCombo && this.Behavior.Queued == AnimState.Flip)
			{
				this.Behavior.Queued = AnimState.None;
			}
			switch (this.Behavior.Step(this.dah))
			{
			case ActorResult.Finished:
				// When the animation finishes, Delay is set one Epsilon short of a full frame,
				// with the sign following the playback direction given by Speed.
				if (this.dah[(int)this.Behavior.Anim].Speed >= 0)
				{
					this.Behavior.Delay = this.dah[(int)this.Behavior.Anim].FrameDuration - FixedConst.Epsilon;
				}
				else
				{
					this.Behavior.Delay = -(this.dah[(int)this.Behavior.Anim].FrameDuration - FixedConst.Epsilon);
				}
				// Returns to the same idle animation that initial_compare uses further down.
				this.Behavior.Begin((AnimState)(putCombo ? 52 : HalfScale), true, default(Fixed), AnimState.Default);
				this.bhz = CarClass.Active;
				// Under putCombo a random roll below FixedConst.cyk(HalfScale) queues a Flip;
				// every other path clears the queue.
				if (putCombo && CGameTe.NextRandomValue() < FixedConst.cyk(HalfScale))
				{
					this.Behavior.Queued = AnimState.Flip;
				}
				else
				{
					this.Behavior.Queued = AnimState.None;
				}
				// A negative AimMode means the countdown ran past zero; finishing or interrupting
				// the animation resets it to the idle value fps.
				if (this.AimMode < 0)
				{
					this.AimMode = fps;
				}
				break;
			case ActorResult.Interrupted:
				// An interrupted Land leaves bhz unchanged; any other interruption marks the actor
				// Active.
				if (this.Behavior.Anim != AnimState.Land)
				{
					this.bhz = CarClass.Active;
				}
				if (this.AimMode < 0)
				{
					this.AimMode = fps;
				}
				break;
			}
		}
		// A Bounce on Partner runs on its own and is cleared as soon as it finishes.
		if (this.Partner.Anim == AnimState.Bounce && this.Partner.Step(this.dah) == ActorResult.Finished)
		{
			this.Partner.Anim = AnimState.None;
		}
		// AimMode drops by one per frame while a move is pending, with DefaultIndex following it.
		// It may go down to -3; the frame that would reach -4 resets both to fps instead.
		if (this.AimMode != fps)
		{
			this.AimMode--;
			if (this.AimMode < -3)
			{
				this.AimMode = this.DefaultIndex = fps;
			}
			else
			{
				this.DefaultIndex--;
			}
		}
		ActorState overPlayer = Game.Ball;
		// The right shift halves the reaction window while overtaking, for example 10 frames
		// becomes 5.
		int cpuReactionTime = this.IsOvertaking ? CGameTe.ReactionFrames >> 1 : CGameTe.ReactionFrames;
		// Rally logic runs only while a countdown is active, the actor is not yet Locked, and
		// Circuit and the ball's feg have the same sign.
		if (this.AimMode != fps && this.bhz != CarClass.Locked && this.Circuit * overPlayer.feg > 0)
		{
			// Humans take this path every frame; computers only once Committed and with the
			// countdown inside their reaction window.
			if ((this.Flags & InputFlags.Committed) != 0 && this.AimMode <= cpuReactionTime || Car.Soul == SoulKind.Human)
			{
				// A hidden ball cancels the pending move without resetting the anchor.
				if (overPlayer.m_Hidden)
				{
					this.CancelPendingMove(false);
				}
				else if (Car.Soul == SoulKind.Human || this.PendingAnim == AnimState.None)
				{
					Assert.IsTrue(!(Car.Soul == SoulKind.Computer), string.Empty);
					if (this.PendingAnim == AnimState.None)
					{
						// The prediction time is the remaining countdown minus one frame, in eyq
						// units; the predicted position and AnchorPosition then pick the rally
						// animation.
						this.ComputePitTime(out Point3 playerPosition, false, (this.AimMode - 1) * CGameTe.eyq);
						this.PendingAnim = player_ground_stance = this.PickRallyAnim(ref this.AnchorPosition, ref playerPosition);
					}
					else
					{
						player_ground_stance = this.PendingAnim;
					}
				}
				else
				{
					// A computer that already has a pending animation tries a lane change once the
					// lead time, at least DecayRate frames, reaches the remaining countdown time.
					if (this.Node != null)
					{
						Fixed alreadyDone = MathUtil.Max(this.dah[(int)this.PendingAnim].Infos[0], DecayRate * CGameTe.eyq);
						if (alreadyDone >= this.AimMode * CGameTe.eyq)
						{
							this.TryChangeLane(false);
						}
					}
					player_ground_stance = this.PendingAnim;
				}
				// Starts the animation once its lead time Infos[0] covers the remaining time. For
				// example, a lead of 6 frames with AimMode 4 passes, and the surplus of 2 frames
				// goes to Begin as a negative delay.
				if (this.AimMode != fps && player_ground_stance != AnimState.None && this.dah[(int)player_ground_stance].Infos[0] >= this.AimMode * CGameTe.eyq)
				{
					// Requires ball fei below 2 with fek zero, or Game.Rule zero.
					if (overPlayer.fei < 2 && (int)overPlayer.fek == 0 || Game.Rule == 0)
					{
						// A Dodge turns into a SideStep when CanAdvanceTo allows it; a variant at
						// or above DivisorB stays a variant.
						if (WrapIndex(player_ground_stance) == AnimState.Dodge)
						{
							Fixed overPlayerX = (this.Flags & InputFlags.Committed) != 0 ? this.AnchorPosition.x : overPlayer.x;
							if (this.CanAdvanceTo(overPlayerX, overPlayer.y, this.PosX, AnimState.None))
							{
								this.PendingAnim = AnimState.SideStep;
								this.FarRange = this.FastLateral;
								if ((int)player_ground_stance >= DivisorB)
								{
									this.PendingAnim = (AnimState)((int)this.PendingAnim + DivisorB);
								}
								player_ground_stance = this.PendingAnim;
							}
							else
							{
								this.FarRange = this.LeftShoulderX;
							}
						}
						else
						{
							// Every other rally animation takes its FarRange from Ceiling.
							this.FarRange = this.Ceiling * FixedConst.cyk(105);
						}
						Fixed playerStateDurationI = this.dah[(int)player_ground_stance].Infos[0] - this.AimMode * CGameTe.eyq;
						this.LastAnim = player_ground_stance;
						this.Behavior.Begin(player_ground_stance, true, -playerStateDurationI, AnimState.Default);
						// Locked commits the rally animation; the queue and the overtaking flag
						// are cleared so neither carries into it.
						this.bhz = CarClass.Locked;
						this.Behavior.Queued = AnimState.None;
						this.IsOvertaking = false;
					}
				}
			}
		}
		Fixed my_x_acc = this.Midpoint;
		this.TargetAngle = (Fixed)0;
		// Any non-idle ftb starts out puppeted; NextPhase can change that below.
		bool puppetMove = !(this.ftb == RallyPhase.Idle);
		if (this.NextPhase != RallyPhase.Idle)
		{
			// A Slide phase stays puppeted only while ftb is idle and a jump animation plays;
			// otherwise NextPhase returns to Idle.
			if (this.NextPhase == RallyPhase.Slide)
			{
				if (this.ftb == RallyPhase.Idle && IsJumpAnim(this.Behavior.Anim))
				{
					puppetMove = true;
				}
				else
				{
					this.NextPhase = RallyPhase.Idle;
				}
			}
			else if (this.NextPhase == RallyPhase.Leap)
			{
				// A Leap ends, setting Pending, once neither the current nor the pending animation
				// is a knock animation.
				if (!IsKnockAnim(this.Behavior.Anim) && !IsKnockAnim(this.PendingAnim))
				{
					this.ftb = this.NextPhase = RallyPhase.Idle;
					puppetMove = false;
					this.Pending = true;
				}
				else
				{
					puppetMove = true;
					// While the knock continues, ftb is released early once Delay passes the lead
					// time by cyk(60).
					if (this.ftb != RallyPhase.Idle && this.Behavior.Delay > this.dah[(int)this.Behavior.Anim].Infos[0] + FixedConst.cyk(60))
					{
						this.ftb = RallyPhase.Idle;
						this.Pending = true;
					}
				}
			}
		}

		// Midpoint eases toward Drift by 128 per frame when puppeted, otherwise toward
		// FixedConst.hlc by fpo.
		this.Midpoint = puppetMove ? MathUtil.MoveTowards(this.Midpoint, this.Drift, (Fixed)128) : MathUtil.MoveTowards(this.Midpoint, FixedConst.hlc, (Fixed)fpo);
		bool isPlayerMoving = false;
		if ((int)this.Behavior.Anim >= 59)
		{
			if (this.bhz != CarClass.None)
			{
				isPlayerMoving = true;
			}
			else
			{
				if (this.Partner.Anim == this.Behavior.Anim && this.Partner.Step(this.dah) == ActorResult.Finished)
				{
					this.Partner.Anim = AnimState.None;
				}
				// A looping (Wrap) animation counts as moving even after it finishes.
				if (this.Behavior.Step(this.dah) == ActorResult.Running || this.dah[(int)this.Behavior.Anim].Wrap)
				{
					isPlayerMoving = true;
				}
			}

			// Animations 67 and up push my_x_acc 34 units away from zero, clamped to ±1024, and
			// push PosY 2 away from zero, clamped to -250 or MaxSpeedGap. Zero takes the positive
			// path; for example 1000 becomes 1024.
			if ((int)this.Behavior.Anim >= 67 && MathUtil.cwo(this.PosY) <= MaxSpeedGap)
			{
				if (my_x_acc < 0)
				{
					my_x_acc = MathUtil.Max((Fixed)(-1024), my_x_acc - 34);
				}
				else
				{
					my_x_acc = MathUtil.Min((Fixed)1024, my_x_acc + 34);
				}
				if (this.PosY < 0)
				{
					this.PosY = MathUtil.Max((Fixed)(-250), this.PosY - 2);
				}
				else
				{
					this.PosY = MathUtil.Min((Fixed)MaxSpeedGap, this.PosY + 2);
				}
				this.Midpoint = my_x_acc;
			}
		}
		Fixed vd = this.Velocity.cnq();
		Fixed vd2 = this.GetFrictionFactor();
		// Movement needs activity, speed above the friction factor, no Hold and an idle ftb;
		// otherwise the Partner track is reconciled below.
		bool playerCanMove = (isPlayerMoving || this.bhz != CarClass.None) && (vd > vd2 && this.Behavior.Anim != AnimState.Hold) && this.ftb == RallyPhase.Idle;
		if (!playerCanMove)
		{
			// When stopping, a busy actor makes Partner follow Behavior; an idle one takes over
			// Partner's state and clears Partner, stamping both transition times with the current
			// time.
			if (this.Partner.Anim != AnimState.None)
			{
				if (this.bhz != CarClass.None || isPlayerMoving)
				{
					if (this.Partner.Anim != this.Behavior.Anim)
					{
						this.Partner.Begin(this.Behavior.Anim, true, -this.Behavior.Delay, AnimState.Default);
					}
				}
				else
				{
					this.Behavior.CopyFrom(this.Partner);
					this.Partner.Anim = AnimState.None;
					this.Behavior.TransitionStart = this.Partner.TransitionStart = Game.GetTotalTime();
				}
			}
		}
		else if (this.Partner.Anim == AnimState.None)
		{
			// At the start of movement Partner is seeded from the pre-step snapshot.
			this.Partner.CopyFrom(gct);
		}
		else if (!isPlayerMoving && this.bhz == CarClass.None)
		{
			// An idle actor adopts Partner's animation with the delay pulled back by one frame of
			// its Speed, then steps once.
			Fixed twoPlayerHeightDist = this.Partner.Delay - CGameTe.eyq * this.dah[(int)this.Behavior.Anim].Speed;
			this.Behavior.IsLocked = true;
			this.Behavior.Begin(this.Partner.Anim, true, -twoPlayerHeightDist, AnimState.Default);
			this.Behavior.Step(this.dah);
		}

		// gep grows by eyq per frame while a Partner animation overlays an active actor. While
		// moving it is capped at cyk(HalfScale), shrinks by eyq and is floored at hlc; otherwise
		// it is zero. ApplyTransform turns it into geo.
		if ((this.bhz != CarClass.None || isPlayerMoving) && this.Partner.Anim != AnimState.None)
		{
			this.gep += CGameTe.eyq;
		}
		else if (playerCanMove)
		{
			this.gep = MathUtil.Max(FixedConst.hlc, MathUtil.Min(FixedConst.cyk(HalfScale), this.gep) - CGameTe.eyq);
		}
		else
		{
			this.gep = (Fixed)0;
		}
		// The stance is driven on Partner while moving and on Behavior otherwise.
		AnimationTrack referencePlayerState = playerCanMove ? this.Partner : this.Behavior;
		if (!isPlayerMoving && this.bhz == CarClass.None || playerCanMove)
		{
			// cop records how Midpoint gets aimed: 0 no aim, 1 facing the velocity, -1 and -2
			// strafing offsets, -3 the wrap toward a reference x. After aiming it becomes 1.
			int cop = 0;
			// A lean or duck/rise track uses cyk(DecayRate) as its threshold instead of
			// cyk(AimLimitRatio), so the current stance has its own exit threshold.
			Fixed my_range_low = referencePlayerState.Anim == AnimState.LeanLeft || referencePlayerState.Anim == AnimState.LeanRight ? FixedConst.cyk(DecayRate) : FixedConst.cyk(AimLimitRatio);
			Fixed my_range_high = referencePlayerState.Anim == AnimState.Duck || referencePlayerState.Anim == AnimState.Rise ? FixedConst.cyk(DecayRate) : FixedConst.cyk(AimLimitRatio);
			Fixed dxToAIPlayerForLeg = GetStepScale(this.Midpoint);
			AnimState initial_compare = (AnimState)(putCombo ? 52 : HalfScale);
			if (putCombo && referencePlayerState.Anim == AnimState.Flip)
			{
				initial_compare = AnimState.Flip;
			}
			AnimState compute_stance_me = initial_compare;
			Fixed stance_mod = (Fixed)1;

			// Vertical speed along Circuit is scaled by cyk(75) before it is compared with
			// horizontal speed.
			if (this.Velocity.y * this.Circuit > 0)
			{
				stance_mod = FixedConst.cyk(75);
			}
			Fixed is_my_attacking = (Fixed)0;
			if (referencePlayerState.Anim == AnimState.LeanLeft || referencePlayerState.Anim == AnimState.LeanRight)
			{
				if (MathUtil.cwo(this.Velocity.x) >= my_range_low)
				{
					is_my_attacking = (Fixed)1;
				}
			}

			if (referencePlayerState.Anim == AnimState.Duck || referencePlayerState.Anim == AnimState.Rise)
			{
				if (MathUtil.cwo(this.Velocity.y) >= my_range_high)
				{
					is_my_attacking = (Fixed)(-1);
				}
			}

			// Strafing is read from the locked animation's facing, or, for an idle computer with a
			// pending move, from that move while its anchor lies behind the ball's ffj[0] point
			// along Circuit.
			bool isStrafingForward, isStrafingBack;
			if (m_Stretching)
			{
				isStrafingForward = isStrafingBack = false;
			}
			else if (this.bhz == CarClass.Locked)
			{
				isStrafingBack = GetFacing(this.Behavior.Anim) == Facing.Forehand || this.Behavior.Anim == AnimState.TurnBack || this.Behavior.Anim == AnimState.Dodge;
				isStrafingForward = GetFacing(this.Behavior.Anim) == Facing.Backhand || this.Behavior.Anim == AnimState.TurnForward || this.Behavior.Anim == AnimState.SideStep;
			}
			else if (Car.Soul == SoulKind.Computer && this.bhz == CarClass.None && this.PendingAnim != AnimState.None && overPlayer.ffj[0] != -1 && this.AnchorPosition.y * this.Circuit < overPlayer.bsx(overPlayer.ffj[0], false, false).Pos.y * this.Circuit)
			{
				isStrafingForward = this.PendingAnim == AnimState.TurnForward || this.PendingAnim == AnimState.SideStep;
				isStrafingBack = this.PendingAnim == AnimState.TurnBack || this.PendingAnim == AnimState.Dodge;
			}
			else
			{
				isStrafingForward = isStrafingBack = false;
			}

			// The horizontal branch runs when the scaled vertical speed is below the horizontal
			// speed plus the bias, or while strafing and moving forward along Circuit past the
			// threshold.
			if (MathUtil.cwo(this.Velocity.y) * stance_mod < MathUtil.cwo(this.Velocity.x) + is_my_attacking
			    || ((isStrafingForward || isStrafingBack) && this.Velocity.y * this.Circuit > my_range_high))
			{
				Fixed additional_bonus = this.GetAnimSpeed(referencePlayerState.Anim);
				// Signed lateral speed in the Circuit and Gains[DecayRate] frame; its sign picks
				// LeanRight or LeanLeft.
				Fixed predictedDist = this.Velocity.x * this.Circuit * Gains[DecayRate];
				if (MathUtil.cwo(this.PosY) >= 790)
				{
					if (overPlayer.feg * this.Circuit > 0 && overPlayer.fei < 2)
					{
						if ((int)Game.aes >= 5 && overPlayer.ffj[1] != -1 && this.PosY * this.Circuit > overPlayer.bsx(overPlayer.ffj[1], false, false).Pos.y * this.Circuit + HalfScale)
						{
							additional_bonus = (Fixed)0;
						}
						else
						{
							additional_bonus = referencePlayerState.Anim == AnimState.Duck ? (Fixed)3 : FixedConst.cyk(400);
							Fixed dxBtwPlayer = (this.AnchorPosition - this.CarPosition).cnq();
							additional_bonus -= MathUtil.Max(FixedConst.hlc, dxBtwPlayer * FixedConst.hle - 2) * FixedConst.cyk(BaseOffset);
						}
					}
					else if (Car.Soul == SoulKind.Computer)
					{
						if ((int)this.AirState >= 2)
						{
							additional_bonus = referencePlayerState.Anim == AnimState.Duck ? FixedConst.cyk(475) : FixedConst.cyk(550);
						}
						else
						{
							additional_bonus = referencePlayerState.Anim == AnimState.Duck ? FixedConst.cyk(450) : (Fixed)5;
							additional_bonus -= MathUtil.Max(FixedConst.hlc, (this.AnchorPosition - this.CarPosition).cnq() * FixedConst.hle - FixedConst.cyk(BaseOffset)) * FixedConst.cyk(BaseOffset);
						}
					}
				}
				// When strafing forward, predictedDist comes from y speed instead, negated for a
				// backward strafe; cop records -2 for back and -1 for forward.
				if ((isStrafingForward || isStrafingBack) && this.Velocity.y * this.Circuit > my_range_high)
				{
					predictedDist = -this.Velocity.y * this.Circuit * Gains[DecayRate];
					if (isStrafingBack)
					{
						predictedDist *= -1;
						cop = -2;
					}
					else
					{
						cop = -1;
					}
				}
				else if (playerCanMove)
				{
					// While moving, the Duck threshold drops to zero for a forward strafe with
					// positive predictedDist, or for HeadDuck with negative predictedDist.
					if (isStrafingForward)
					{
						if (predictedDist > 0)
						{
							additional_bonus = (Fixed)0;
						}
					}
					else if (this.Behavior.Anim == AnimState.HeadDuck && predictedDist < 0)
					{
						additional_bonus = (Fixed)0;
					}
				}
				bool decided_on_my_stance = false;
				if (this.Velocity.cnq() > additional_bonus * Aggressiveness)
				{
					// A Duck needs x velocity that does not oppose the direction to
					// AnchorPosition.x beyond Epsilon, unless the human's ball is on the other
					// side or difficulty is Lowest. A strafe also needs the anchor more than 5
					// units on the right side.
					if (this.Velocity.x * MathUtil.cxb(this.AnchorPosition.x - this.PosX) >= -FixedConst.Epsilon || (Car.Soul == SoulKind.Human && overPlayer.feg * this.Circuit < 0 || Game.aes == Difficulty2.Lowest))
					{
						if (!isStrafingBack || (this.AnchorPosition.x - this.PosX) * this.Circuit * Gains[DecayRate] < -5)
						{
							if (!isStrafingForward || (this.PosX - this.AnchorPosition.x) * this.Circuit * Gains[DecayRate] < -5)
							{
								compute_stance_me = AnimState.Duck;
								cop = 1;
								decided_on_my_stance = true;
							}
						}
					}
				}
				// Without a Duck the sign of predictedDist picks the lean; inside ±my_range_low
				// the stance stays initial_compare.
				if (!decided_on_my_stance)
				{
					if (predictedDist <= -my_range_low)
					{
						compute_stance_me = AnimState.LeanRight;
					}
					else if (predictedDist >= my_range_low)
					{
						compute_stance_me = AnimState.LeanLeft;
					}
				}
			}
			else if (this.Velocity.y * this.Circuit < -my_range_high)
			{
				// Moving backward along Circuit past the threshold gives Duck without aiming,
				// since cop stays 0.
				compute_stance_me = AnimState.Duck;
			}
			else
			{
				// An existing Duck is kept with cop -3 while the anchor is more than 35 units away
				// on both axes and either speed exceeds 5.
				bool gettin_sneaky = false;
				if (this.Behavior.Anim == AnimState.Duck)
				{
					if (!isStrafingBack || (this.AnchorPosition.x - this.PosX) * this.Circuit * Gains[DecayRate] < -5)
					{
						if (!isStrafingForward || (this.PosX - this.AnchorPosition.x) * this.Circuit * Gains[DecayRate] < -5)
						{
							if (MathUtil.cwo(this.AnchorPosition.x - this.PosX) > 35 && MathUtil.cwo(this.AnchorPosition.y - this.PosY) > 35)
							{
								if (MathUtil.cwo(this.Velocity.x) > 5 || MathUtil.cwo(this.Velocity.y) > 5)
								{
									compute_stance_me = AnimState.Duck;
									cop = -3;
									gettin_sneaky = true;
								}
							}
						}
					}
				}

				// Forward motion gives Rise unless the ball's ffi[0] point is above Ceiling (with
				// fej above 1) and the other checks allow a cop -3 Duck.
				if (!gettin_sneaky && this.Velocity.y * this.Circuit > my_range_high)
				{
					if ((int)this.Behavior.Anim >= HalfScale)
					{
						if (MathUtil.cwo(this.PosY) < 1189 || (overPlayer.y - this.PosY) * this.Circuit > 100)
						{
							if (overPlayer.fej > 1 && overPlayer.ffi[0] != -1 && overPlayer.bsx(overPlayer.ffi[0], false, false).Pos.z > this.Ceiling)
							{
								if (!isStrafingBack || (this.AnchorPosition.x - this.PosX) * this.Circuit * Gains[DecayRate] < -5)
								{
									if (!isStrafingForward || (this.PosX - this.AnchorPosition.x) * this.Circuit * Gains[DecayRate] < -5)
									{
										compute_stance_me = AnimState.Duck;
										cop = -3;
										gettin_sneaky = true;
									}
								}
							}
						}
					}

					if (!gettin_sneaky)
					{
						compute_stance_me = AnimState.Rise;
					}
				}
			}

			// A non-idle stance starts if it is new, then plays at a rate proportional to speed,
			// vd / (cyk(240) * Aggressiveness). When it finishes, one frame duration is taken off
			// Delay in the playback direction, so it loops.
			if (compute_stance_me != initial_compare)
			{
				if (referencePlayerState.Anim != compute_stance_me)
				{
					referencePlayerState.Begin(compute_stance_me, true, default(Fixed), AnimState.Default);
				}

				Fixed my_reak_rando = vd / (FixedConst.cyk(240) * Aggressiveness);
				if (referencePlayerState.Step(this.dah, my_reak_rando, AnimState.Default) == ActorResult.Finished)
				{
					if (this.dah[(int)referencePlayerState.Anim].Speed >= 0)
					{
						referencePlayerState.Delay -= this.dah[(int)referencePlayerState.Anim].FrameDuration;
					}
					else
					{
						referencePlayerState.Delay += this.dah[(int)referencePlayerState.Anim].FrameDuration;
					}
				}
				// Midpoint is aimed only when cop is set or vertical speed reaches the step scale.
				if (cop != 0 || MathUtil.cwo(this.Velocity.y) >= dxToAIPlayerForLeg)
				{
					if (compute_stance_me == AnimState.Duck || cop < 0)
					{
						// Atan2 times 2048/Pi maps a half turn to 2048 units, so a full turn is
						// 4096 and a quarter turn 1024.
						this.Midpoint = MathUtil.Atan2(this.Circuit * this.Velocity.x, -this.Velocity.y * this.Circuit) * 2048 / FixedConst.Pi;
						// Strafes offset the heading by a quarter turn and add or remove a full
						// turn depending on the sign of lateral velocity.
						if (cop == -1)
						{
							this.Midpoint -= 1024 * Gains[DecayRate];
							if (this.Velocity.x * this.Circuit * Gains[DecayRate] <= 0)
							{
								this.Midpoint += 4096 * Gains[DecayRate];
							}
						}
						else if (cop == -2)
						{
							this.Midpoint += 1024 * Gains[DecayRate];
							if (this.Velocity.x * this.Circuit * Gains[DecayRate] >= 0)
							{
								this.Midpoint -= 4096 * Gains[DecayRate];
							}
						}
						else if (cop == -3)
						{
							// The reference x is the anchor while a countdown runs, otherwise the
							// ball's ffi[0] point, and 0 when neither applies.
							Fixed ctrAsAIX = (Fixed)0;
							if (this.AimMode != fps)
							{
								ctrAsAIX = this.AnchorPosition.x;
							}
							else if (overPlayer.ffi[0] != -1)
							{
								ctrAsAIX = overPlayer.bsx(overPlayer.ffi[0], false, false).Pos.x;
							}
							// The same margin as in CanAdvanceTo: 40 plus an eighth of the depth
							// gap, so a gap of 320 gives 80.
							Fixed gra = 40 + MathUtil.cwo(this.PosY - overPlayer.y) / 8;
							// Chooses which way around the circle Midpoint wraps, compared with
							// my_x_acc/16.
							if ((ctrAsAIX - this.PosX) * this.Circuit < gra * Gains[DecayRate])
							{
								if (this.Midpoint >= 2047 + my_x_acc / 16)
								{
									this.Midpoint -= 4096;
								}
							}
							else if (this.Midpoint <= -2047 + my_x_acc / 16)
							{
								this.Midpoint += 4096;
							}
						}

						// One wrap brings Midpoint back inside ±4096; for example 4200 becomes
						// 104.
						if (this.Midpoint <= -4096)
						{
							this.Midpoint += 4096;
						}
						else if (this.Midpoint >= 4096)
						{
							this.Midpoint -= 4096;
						}

						cop = 1;
					}
				}

				// TargetAngle keeps the full desired heading, while Midpoint moves at most
				// HalfScale away from the start-of-frame value, which limits the turn rate per
				// frame.
				if (cop != 0)
				{
					this.TargetAngle = this.Midpoint;
					if (this.Midpoint < my_x_acc)
					{
						this.Midpoint = MathUtil.Max(my_x_acc - HalfScale, this.Midpoint);
					}
					else if (this.Midpoint > my_x_acc)
					{
						this.Midpoint = MathUtil.Min(my_x_acc + HalfScale, this.Midpoint);
					}
				}
			}
			else if (referencePlayerState.Anim != initial_compare)
			{
				// When no stance applies, a moving Partner resynchronises with Behavior and an
				// idle Behavior returns to the idle animation.
				if (playerCanMove)
				{
					referencePlayerState.Begin(this.Behavior.Anim, true, -this.Behavior.Delay, AnimState.Default);
				}
				else
				{
					referencePlayerState.Begin(initial_compare, true, default(Fixed), AnimState.Default);
				}
			}
		}

		// -1 makes ApplyTransform take the yaw from Midpoint.
		this.ApplyTransform(-1, false);
		// In these modes eya.bjq zeroes the aim; otherwise PreviousAngle keeps the start-of-frame
		// heading.
		if (!Game.IsDoublesPair || Game.IsRemote)
		{
			if (CGameTe.eya.bjq)
			{
				this.AimPitch = this.AimYaw = 0f;
			}
			else
			{
				this.PreviousAngle = my_x_acc;
			}
		}

		if (Game.RenderEnabled)
		{
			this.RefreshEffects(false);
		}
	}

	internal Fixed GetAnimSpeed(AnimState a)
	{
		return a == AnimState.Duck ? this.DuckSpeed : FixedConst.cyk(425);
	}

	/// <summary>
	/// Only Braking raises friction: 4 - fey*6, never below 1, so a fey of 0.5 gives 1.
	/// </summary>
	internal Fixed GetFrictionFactor()
	{
		return (bhz == CarClass.Braking) ? MathUtil.Max((Fixed)1, 4 - Game.Ball.fey * 6) : (Fixed)1;
	}

	/// <summary>
	/// d is wrapped first. The listed animations use a fixed margin of -25; others use 40 plus an
	/// eighth of the depth gap to b. A Midpoint times Gains above 1024 passes on its own; otherwise
	/// the gap a-c along Circuit must exceed the margin times Aggressiveness and Midpoint must stay
	/// above -1024.
	/// </summary>
	internal bool CanAdvanceTo(Fixed a, Fixed b, Fixed c, AnimState d = AnimState.None)
	{
		d = WrapIndex(d);
		Fixed limit = d == AnimState.HalfTurn || d == AnimState.GuardHigh || d == AnimState.Backhand || d == AnimState.TurnForward || d == AnimState.SideStep ? (Fixed)(-25) : 40 + MathUtil.cwo(this.PosY - b) / 8;
		return (a - c) * Circuit * Gains[DecayRate] > limit * Aggressiveness && Midpoint * Gains[DecayRate] > -1024 || Midpoint * Gains[DecayRate] > 1024;
	}

	internal static Fixed GetStepScale(Fixed a)
	{
		return a != 0 ? FixedConst.hld : FixedConst.cyk(190);
	}

	/// <summary>
	/// Same range as IsStunAnim but also counts Bounce.
	/// </summary>
	internal static bool IsGuardAnim(AnimState a)
	{
		return (int)a >= 54 && (int)a <= 57 || a == AnimState.Bounce;
	}

	internal bool IsReadyToAct()
	{
		if (Car.Soul == SoulKind.Computer)
		{
			return gax == ActionKind.Ready;
		}

		return ActionCode == 2 && OffsetY * Circuit >= 0 || ActionCode == 0 && Cooldown > 0 && !(bool)Delay;
	}

	internal bool IsInRecovery()
	{
		return ActionCode == 3 && OffsetY == 0;
	}

	/// <summary>
	/// Chooses the rally animation for anchor a and predicted position b. Leap keeps the pending or
	/// current animation; Slide swaps jump and slide pairs according to readiness; Idle picks Dodge
	/// for a high ball, else a side from the x order, setting clearances. A low-depth override and
	/// a recovery variant follow.
	/// </summary>
	internal AnimState PickRallyAnim(ref Point3 a, ref Point3 b)
	{
		ActorState overPlayer = Game.Ball;
		AnimState transform_into_animation;
		bool RightFlagAnd0IsRight_2P = this.IsReadyToAct();
		bool normalGuard = false;
		switch (ftb)
		{
		case RallyPhase.Leap:
			transform_into_animation = PendingAnim == AnimState.None ? Behavior.Anim : PendingAnim;
			break;
		case RallyPhase.Slide:
			transform_into_animation = bhz == CarClass.Locked ? Behavior.Anim : PendingAnim;
			// Variants fold to their base animation first, so each case also matches its variant.
			switch (WrapIndex(transform_into_animation))
			{
			case AnimState.SlideForehand:
			case AnimState.JumpRise:
				if (RightFlagAnd0IsRight_2P)
					transform_into_animation = AnimState.JumpPeak;
				break;
			case AnimState.JumpPeak:
				if (!RightFlagAnd0IsRight_2P)
					transform_into_animation = (AnimState)(11 + Gains[32].ToInt());
				break;
			case AnimState.SlideBackhand:
				if (RightFlagAnd0IsRight_2P)
					transform_into_animation = AnimState.JumpLand;
				break;
			case AnimState.JumpLand:
				if (!RightFlagAnd0IsRight_2P && !(bool)Gains[31])
					transform_into_animation = AnimState.SlideBackhand;
				break;
			}
			break;
		case RallyPhase.Idle:
		default:
			// Above Ceiling with ball fej over 1 gives a Dodge with symmetric clearances of 75.
			if (a.z > Ceiling && overPlayer.fej > 1)
			{
				transform_into_animation = AnimState.Dodge;
				this.LeftClearance = (Fixed)75;
				this.RightClearance = (Fixed)75;
			}
			else
			{
				bool cpuXIsRight = b.x < a.x;
				// The XOR mirrors the side choice when Circuit times Gains[DecayRate] is negative.
				if (cpuXIsRight ^ Circuit * Gains[DecayRate] < 0)
				{
					if (RightFlagAnd0IsRight_2P)
					{
						transform_into_animation = AnimState.GuardHigh;
					}
					else
					{
						transform_into_animation = (AnimState)(3 + Gains[31].ToInt());
					}
				}
				else
				{
					normalGuard = true;
					if (RightFlagAnd0IsRight_2P)
					{
						transform_into_animation = AnimState.GuardLow;
					}
					else
					{
						transform_into_animation = (AnimState)Gains[32].ToInt();
					}
				}

				// The side toward b gets DecayRate as clearance; the other side gets the width of
				// the animation's hit offset.
				if (cpuXIsRight)
				{
					this.LeftClearance = (Fixed)DecayRate;
					this.RightClearance = MathUtil.cwo(this.GetHitOffset(transform_into_animation).x);
				}
				else
				{
					this.LeftClearance = MathUtil.cwo(this.GetHitOffset(transform_into_animation).x);
					this.RightClearance = (Fixed)DecayRate;
				}
			}

			break;
		}

		// When the ball's fei is zero, a b.y within this margin of feb.y, or within 640 of centre
		// when ffj[0] is unset, swaps in animation 9 or BaseMultiplier with HalfScale clearance.
		Fixed cpuClassJumpMultiplier = 40 * Aggressiveness;
		if (overPlayer.fei == 0 && ftb == RallyPhase.Idle)
		{
			if (overPlayer.ffj[0] != -1 && b.y * Circuit - cpuClassJumpMultiplier < overPlayer.feb.y * Circuit ||
				overPlayer.ffj[0] == -1 && MathUtil.cwo(b.y) < 640)
			{
				if (transform_into_animation != AnimState.Dodge)
				{
					transform_into_animation = (AnimState)(normalGuard ? 9 : BaseMultiplier);
					if (b.x < a.x)
					{
						this.LeftClearance = (Fixed)HalfScale;
						this.RightClearance = MathUtil.cwo(this.GetHitOffset(transform_into_animation).x);
					}
					else
					{
						this.LeftClearance = MathUtil.cwo(this.GetHitOffset(transform_into_animation).x);
						this.RightClearance = (Fixed)HalfScale;
					}
				}
			}
		}

		// Only base animations may reach this point; the recovery variant is added afterwards, and
		// only if dah has data for it.
		Assert.IsTrue((int)transform_into_animation < DivisorB, "SetRallyAnim got wrong anim");
		if (this.IsInRecovery() && (int)transform_into_animation < DivisorB && this.dah[(int)transform_into_animation + DivisorB].HasInfo())
		{
			return (AnimState)((int)transform_into_animation + DivisorB);
		}

		return transform_into_animation;
	}

	/// <summary>
	/// Clearance by facing type: Smash gets 75 on both sides, forehand and backhand get DecayRate
	/// on one side, and others get HalfScale, with the hit-offset width on the opposite side.
	/// </summary>
	internal void FaceTargetAnim(AnimState a)
	{
		Facing aType = GetFacing(a);
		if (aType == Facing.Smash)
		{
			this.LeftClearance = (Fixed)75;
			this.RightClearance = (Fixed)75;
		}
		else if (aType == Facing.Backhand || aType == Facing.Forehand)
		{
			int oppositeOrReversed = aType == Facing.Forehand ? -1 : 1;
			if (oppositeOrReversed * Circuit * Gains[DecayRate] > 0)
			{
				this.LeftClearance = (Fixed)DecayRate;
				this.RightClearance = MathUtil.cwo(this.GetHitOffset(a).x);
			}
			else
			{
				this.LeftClearance = MathUtil.cwo(this.GetHitOffset(a).x);
				this.RightClearance = (Fixed)DecayRate;
			}
		}
		else
		{
			int oppositeOrReversed = aType == Facing.VolleyFH ? -1 : 1;
			if (oppositeOrReversed * Circuit * Gains[DecayRate] > 0)
			{
				this.LeftClearance = (Fixed)HalfScale;
				this.RightClearance = MathUtil.cwo(this.GetHitOffset(a).x);
			}
			else
			{
				this.LeftClearance = MathUtil.cwo(this.GetHitOffset(a).x);
				this.RightClearance = (Fixed)HalfScale;
			}
		}
	}

	/// <summary>
	/// Inclusive range 11–16 after wrapping; IsKnockAnim below uses LastStatIndex–22.
	/// </summary>
	internal static bool IsJumpAnim(AnimState a)
	{
		AnimState fixedStance = WrapIndex(a);
		return (int)fixedStance >= 11 && !((int)fixedStance > 16);
	}

	internal static bool IsKnockAnim(AnimState a)
	{
		AnimState fixedStance = WrapIndex(a);
		return (int)fixedStance >= LastStatIndex && !((int)fixedStance > 22);
	}

	internal static bool IsStunAnim(AnimState a)
	{
		return (int)a >= 54 && !((int)a > 57);
	}

	/// <summary>
	/// Starts a pending rally animation outside UpdateMovement.
	/// </summary>
	internal void TryAdvanceSlide()
	{
		// Returns when the player is more than DecayRate behind the ball along Circuit, when no
		// countdown runs, or when sliding with a non-jump pending animation.
		if (PosY * Circuit + DecayRate < Game.Ball.y * Circuit || AimMode == fps || m_Sliding && !IsJumpAnim(this.PendingAnim))
		{
			return;
		}

		if ((int)this.Behavior.Anim < HalfScale && this.Behavior.Anim != this.PendingAnim && this.PendingAnim != AnimState.None)
		{
			AnimState bsd = this.PendingAnim;
			this.ActionIndex = -1;
			AnimState stanceFix = WrapIndex(bsd);
			// Same FarRange choice as UpdateMovement makes when it starts a rally animation.
			this.FarRange = stanceFix == AnimState.SideStep ? this.FastLateral : stanceFix == AnimState.Dodge ? this.LeftShoulderX : this.Ceiling * FixedConst.cyk(105);
			// If the lead time does not allow a locked start yet, Behavior begins the animation
			// directly.
			if (!this.TryStartAnim(bsd, false))
			{
				this.Behavior.Begin(bsd, true, default(Fixed), AnimState.Default);
			}
			else if (this.m_Sliding && IsJumpAnim(this.Behavior.Anim))
			{
				this.Pending = true;
			}
		}
	}

	/// <summary>
	/// Indices fold modulo 25, so animations 25 apart share an offset entry; the two lookups below
	/// fold the same way.
	/// </summary>
	internal Point3 GetBodyOffset(AnimState a)
	{
		return this.fun[(uint)a % 25u];
	}

	internal Point3 GetHitOffset(AnimState a)
	{
		return this.fup[(uint)a % 25u];
	}

	internal Point3 GetHurtOffset(AnimState a)
	{
		return this.fuo[(uint)a % 25u];
	}

	/// <summary>
	/// Keeps a locked guard animation in step with input: readiness toggles GuardLow and GuardHigh,
	/// and recovery switches to the variant.
	/// </summary>
	internal void ApplyRecordedInput()
	{
		AnimState dge_temp = AnimState.None;
		if (this.bhz == CarClass.Locked && !this.m_Sliding)
		{
			bool RightFlagAnd0IsRight_1P;
			bool RightFlagAnd0IsRight_2P;
			// With guard pressure and the countdown inside the input lag, readiness is read from
			// the recorded frame at FrameIndex + AimMode - InputLag in the 32-slot ring.
			if (Game.GuardPressure != 0 && this.AimMode < this.InputLag)
			{
				SplitTimes fxs_history = this.gbe[Game.FrameIndex + this.AimMode - this.InputLag & 31];
				RightFlagAnd0IsRight_1P = fxs_history.Fire == 2 && fxs_history.Split2 * Circuit >= 0 || fxs_history.Fire == 0 && fxs_history.Split4 > 0 && !(bool)fxs_history.Split5;
				RightFlagAnd0IsRight_2P = fxs_history.Fire == 3 && fxs_history.Split2 == 0;
			}
			else
			{
				RightFlagAnd0IsRight_1P = this.IsReadyToAct();
				RightFlagAnd0IsRight_2P = this.IsInRecovery();
			}

			AnimState player_animation_or_jump = this.Behavior.Anim;
			// Variants in [DivisorB, HalfScale) are reduced to their base, and the flag remembers
			// that a variant was playing.
			bool stanceMod = (int)player_animation_or_jump >= DivisorB && (int)player_animation_or_jump < HalfScale;
			if (stanceMod) player_animation_or_jump = (AnimState)((int)player_animation_or_jump - DivisorB);
			bool twoPlayerStance = stanceMod;
			if (RightFlagAnd0IsRight_1P)
			{
				if (player_animation_or_jump != AnimState.GuardLow && player_animation_or_jump != AnimState.GuardHigh)
				{
					if (player_animation_or_jump == AnimState.Default || player_animation_or_jump == AnimState.HeadDuck)
					{
						dge_temp = AnimState.GuardLow;
					}
					else if (player_animation_or_jump == AnimState.Backhand || player_animation_or_jump == AnimState.HalfTurn)
					{
						dge_temp = AnimState.GuardHigh;
					}
				}
			}
			else if (player_animation_or_jump == AnimState.GuardLow)
			{
				dge_temp = (AnimState)Gains[32].ToInt();
			}
			else if (player_animation_or_jump == AnimState.GuardHigh)
			{
				dge_temp = (AnimState)(3 + Gains[31].ToInt());
			}

			if (dge_temp == AnimState.None && twoPlayerStance ^ RightFlagAnd0IsRight_2P && RightFlagAnd0IsRight_2P &&
				(int)player_animation_or_jump >= 0 && (int)player_animation_or_jump < DivisorB &&
				this.dah[(int)player_animation_or_jump + DivisorB].HasInfo())
			{
				dge_temp = player_animation_or_jump;
			}
			if (dge_temp != AnimState.None)
			{
				if (RightFlagAnd0IsRight_2P && this.dah[(int)dge_temp + DivisorB].HasInfo())
				{
					dge_temp = (AnimState)((int)dge_temp + DivisorB);
				}
				this.TryStartAnim(dge_temp, true);
			}
		}
	}

	/// <summary>
	/// Starts a rally animation immediately when locked and its lead time covers the countdown, and
	/// returns true. Otherwise it only records the animation as pending, demotes Locked to Active
	/// and returns false.
	/// </summary>
	internal bool TryStartAnim(AnimState a, bool b = true)
	{
		if (bhz == CarClass.Locked && this.dah[(int)a].Infos[0] >= this.AimMode * CGameTe.eyq)
		{
			// The delay adds one frame and hle to the surplus; for example a lead of 6 frames with
			// AimMode 4 gives 3 frames plus hle.
			Fixed dv = this.dah[(int)a].Infos[0] - (this.AimMode - 1) * CGameTe.eyq + FixedConst.hle;
			this.Behavior.Begin(a, true, -dv, AnimState.Default);
			// The anchor swaps body offsets: the old animation's offset is added back and the new
			// one's subtracted. With Circuit 1 and offsets 10 and 4 the anchor moves by +6.
			this.AnchorPosition.x += this.GetBodyOffset(this.LastAnim).x * Circuit;
			if (b)
			{
				this.FaceTargetAnim(a);
			}

			this.AnchorPosition.x -= this.GetBodyOffset(a).x * Circuit;
			this.LastAnim = this.PendingAnim = a;
			return true;
		}

		// The unlocked path swaps offsets against the pending animation instead of LastAnim.
		if (this.PendingAnim != AnimState.None)
		{
			this.AnchorPosition.x += this.GetBodyOffset(this.PendingAnim).x * Circuit;
		}

		this.AnchorPosition.x -= this.GetBodyOffset(a).x * Circuit;
		this.PendingAnim = a;
		// Unless stunned, a demoted actor restarts on Partner's animation, or Stand when Partner
		// is empty.
		if (bhz == CarClass.Locked)
		{
			bhz = CarClass.Active;
			if (!IsStunAnim(this.Behavior.Anim))
			{
				this.Behavior.Begin(Partner.Anim != AnimState.None ? Partner.Anim : AnimState.Stand, true, default(Fixed), AnimState.Default);
			}
		}

		if (b)
		{
			this.FaceTargetAnim(a);
		}

		return false;
	}

	/// <summary>
	/// Spot uses SavedOrigin, Body uses the ball's cyr, and any other value uses the ball's path
	/// point at AimMode.
	/// </summary>
	internal Point3 GetCameraPoint(CameraTarget a)
	{
		return a == CameraTarget.Spot ? SavedOrigin : a == CameraTarget.Body ? Game.Ball.cyr : Game.Ball.bsx(AimMode, true, true).Pos;
	}

	/// <summary>
	/// Outside pause it updates the pose and drives the latch fade, whose progress is (dao -
	/// StartTime) / BaseOffset. Reaching 1 ends the latch and sets Pending; SolveIk runs only on
	/// the first run. The follower syncs even while paused.
	/// </summary>
	internal void UpdateCamera(bool firstRun = true)
	{
		PrepareFrame();
		if (!CGameSys.m_Pause)
		{
			this.UpdatePose();
			if (this.Latched)
			{
				float bsw = ((CGameTe.dao - this.StartTime) / BaseOffset).ToFloat();
				if (bsw < 1.0f)
				{
					this.BeginFade();
					this.SetFade(bsw);
					this.Faded = true;
				}
				else
				{
					this.Latched = false;
					this.Pending = true;
				}
			}

			if (firstRun)
			{
				this.SolveIk();
			}
		}

		this.SyncFollowTransform();
	}

	/// <summary>
	/// The follower copies the world position and rotation of the bone from GetSlotThird.
	/// </summary>
	internal void SyncFollowTransform()
	{
		if (this.Follower != null)
		{
			BoneLink weaponTransform = this.GetSlotThird();
			this.Follower.Transform.position = weaponTransform.fh.position;
			this.Follower.Transform.rotation = weaponTransform.fh.rotation;
		}
	}

	internal void ShowHud()
	{
		this.fxg.RootObject.SetActive(true);
		this.fxh.RootObject.SetActive(true);
	}

	/// <summary>
	/// A human's HUD stays visible unless overrideKeep is set.
	/// </summary>
	internal void HideHud(bool overrideKeep = false)
	{
		if (Car.Soul != SoulKind.Human || overrideKeep)
		{
			this.fxg.RootObject.SetActive(false);
			this.fxh.RootObject.SetActive(false);
		}
	}

	/// <summary>
	/// It always fades; with a set it stops there. Otherwise, when Game.md is zero, the marker sits
	/// under bone fkn[1] at height 0.005 and turns with fh.
	/// </summary>
	internal void PositionMarker(bool a = false)
	{
		this.FadeTo(CGameTe.FadeTime, 0.5f);
		if (a)
		{
			return;
		}

		if ((int)Game.md == 0)
		{
			Transform boneTransform = this.fkn[1].fh;
			Vector3 markerPosition = boneTransform.position;
			markerPosition.y = 0.005f;
			this.fxd.Transform.localPosition = markerPosition;
			this.fxd.Transform.localRotation = this.fh.localRotation;
		}
	}

	/// <summary>
	/// Does nothing while rendering is off; overrideKeep only sets a flag instead of triggering
	/// now.
	/// </summary>
	internal void QueueSpecial(bool overrideKeep = false)
	{
		if (Game.RenderEnabled)
		{
			if (overrideKeep)
			{
				this.SpecialQueued = true;
			}
			else
			{
				this.TriggerSpecial();
			}
		}
	}

	/// <summary>
	/// Skipped while rendering is off unless b forces it. PosY maps to Unity z and PosZ to height,
	/// scaled by 0.01; the Hover cheat adds 15 before scaling.
	/// </summary>
	internal void ApplyTransform(int a = -1, bool b = false)
	{
		if (!Game.RenderEnabled && !b)
		{
			return;
		}

		float height = this.PosZ.ToFloat();
		if ((Game.mc & CheatFlags.Hover) != 0)
		{
			height += 15f;
		}

		this.fh.localPosition = new Vector3(this.PosX.ToFloat(), height, this.PosY.ToFloat()) * 0.01f;
		if (Game.IsRemote && Game.InterpolationEnabled && Car.Soul == SoulKind.Human && this.IsNetworkDriven)
		{
			// Remote humans blend from the last rendered position. For example, 5 frames since the
			// update with ActionCode 0 gives Lerp(1, 0.15, 0.5) = 0.575.
			float smoothing = Mathf.Lerp(1f, this.ActionCode != 0 ? 0.2f : 0.15f, Mathf.Min(1f, this.FramesSinceUpdate / 10f));
			this.fh.localPosition = Vector3.Lerp(this.LastRenderedPosition, this.fh.localPosition, smoothing);
		}

		this.geo = Mathf.Min(1f, this.gep.ToFloat() / 0.15f);
		// 0.087890625 is 360/4096 degrees per unit. With a = -1, Circuit 1 and Midpoint 0, the yaw
		// is 2048 units, which is 180°; Circuit -1 gives 0°.
		float yawUnits = a == -1 ? 1024 * (1 + Circuit.Value) - this.Midpoint.ToFloat() : a;
		this.fh.localEulerAngles = new Vector3(0f, yawUnits * 0.087890625f, 0f);
	}

	/// <summary>
	/// With eya.bjq set the transform is always applied. Otherwise b fades instead, queuing the
	/// special first when a remote game is catching up.
	/// </summary>
	internal void UpdateFacing(int a = -1, bool b = false)
	{
		if (CGameTe.eya.bjq)
		{
			this.ApplyTransform(a, true);
			return;
		}

		if (b)
		{
			if (Game.IsRemote && Game.CatchUp)
			{
				this.QueueSpecial(false);
			}

			this.FadeTo(CGameTe.FadeTime, 0.5f);
		}
		else
		{
			this.ApplyTransform(a, true);
		}
	}

	/// <summary>
	/// Writes the current input fields into ring slot FrameIndex + Telemetry.Index(a), masked to 32
	/// entries.
	/// </summary>
	internal void RecordStrategyFrame(bool a = false)
	{
		SplitTimes fxs_test = this.gbe[Game.FrameIndex + Telemetry.Index(a) & 31];
		fxs_test.Fire = (sbyte)this.ActionCode;
		fxs_test.Split1 = this.Boost2;
		fxs_test.Split2 = this.OffsetY;
		fxs_test.Split3 = this.Timeout;
		fxs_test.Split4 = this.Cooldown;
		fxs_test.Split5 = this.Delay;
	}

	// Load input history
	internal void ReplayStrategyFrame(bool overridePredictionWithInput = false)
	{
		// Nothing is replayed without input lag, or in override mode without guard pressure or for
		// a non-human.
		if (this.InputLag == 0 || overridePredictionWithInput && (Game.GuardPressure == 0 || Car.Soul != SoulKind.Human))
		{
			return;
		}

		// Normal replay reads InputLag frames back and override mode reads the next slot;
		// FrameIndex 40 with InputLag 3 reads slot 37 & 31 = 5.
		int fx_idx = Game.FrameIndex;
		if (!overridePredictionWithInput)
		{
			fx_idx -= this.InputLag;
		}
		else
		{
			fx_idx++;
		}

		SplitTimes fxs_test = this.gbe[fx_idx & 31];
		this.ActionCode = fxs_test.Fire;
		this.Boost2 = fxs_test.Split1;
		this.OffsetY = fxs_test.Split2;
		this.Timeout = fxs_test.Split3;
		this.Cooldown = fxs_test.Split4;
		this.Delay = fxs_test.Split5;
	}

	/// <summary>
	/// Local means a human on the first input device that is not network driven, or, in tour mode,
	/// a computer whose tour slot belongs to a human save player.
	/// </summary>
	internal bool IsLocalControlled()
	{
		return (Car.Soul == SoulKind.Human && (object)Input == (object)CGameSys.m_pInput[0] && !IsNetworkDriven) || (CGame.Saves.cqj == TournamentData.ClipSet.Tour && Car.Soul == SoulKind.Computer && fso.TourNum != -1 && CGame.Saves.GetPlayer(fso.TourNum).Human);
	}

	internal static void ApplyKnockback(PhysicsBody position, ref Point3 vector, Fixed diff)
	{
		position.Rotate(vector, MathUtil.cxh(-diff), MathUtil.Sin(-diff));
	}

	internal void ResetInputState()
	{
		this.Flags = InputFlags.None;
		this.CooldownFrames = -1;
		this.PendingAnim = AnimState.None;
	}

	/// <summary>
	/// Ignored while a countdown runs. An active actor queues and blends the animation; an idle one
	/// begins it at once. Either way the move is committed and the anchor recomputed.
	/// </summary>
	internal void RequestAnim(AnimState a)
	{
		if (AimMode != fps)
		{
			return;
		}
		
		if (this.bhz != CarClass.None)
		{
			this.Behavior.Queued = a;
			this.Behavior.IsBlended = true;
		}
		else
		{
			this.Behavior.Begin(a, true, default(Fixed), AnimState.Default);
		}
		Flags |= InputFlags.Committed;
		this.ComputeMinTime(out AnchorPosition, true);
	}
	
	/// <summary>
	/// Commits and ends the countdown; resetPos also moves the anchor onto the current position.
	/// </summary>
	internal void CancelPendingMove(bool resetPos = false)
	{
		Flags |= InputFlags.Committed;
		AimMode = fps;
		Countdown = (Fixed)0;
		if (resetPos)
		{
			AnchorPosition.x = PosX;
			AnchorPosition.y = PosY;
		}
	}
	
	/// <summary>
	/// Move speed starts from the style table and changes for a computer rival by its Tuning[18]:
	/// below 225 it is interpolated toward 300, otherwise it rises with the tuning. Gender, level
	/// and the Reach strategy scale it afterwards.
	/// </summary>
	internal void RecalculateMoveSpeed()
	{
		Offset = (Fixed)gcz[(int)fso.Style];
		// & binds before ^, so the rival index is the other parity; ActiveSide 2 gives 1.
		PlayerController rival = Game.Players[ActiveSide & 1 ^ 1];
		if (!Game.IsHumanSide[ActiveSide & 1 ^ 1])
		{
			Fixed rivalTuning = rival.Tuning[18];
			if (Offset < 225)
			{
				Offset = MathUtil.cxc(Offset, (Fixed)300, MathUtil.Max(FixedConst.hlc, rivalTuning - 35) / 55 * FixedConst.cyk(60));
			}
			else
			{
				Offset += HalfScale * rivalTuning / 90;
			}
		}

		if (rival.Feminize() && rival.Car.Female)
		{
			Offset *= FixedConst.cyk(66);
		}

		Offset *= MathUtil.cxc(FixedConst.hld, FixedConst.cyk(40), (Game.Level + 1) / 2);

		Offset = MathUtil.cxd(Offset, (Fixed)(-150), FixedConst.cym(611), GetStrategy(ModifierKind.Reach) * FixedConst.hle);
	}

	/// <summary>
	/// True when the lead side has a different parity from this side.
	/// </summary>
	internal bool IsOpponentSide()
	{
		return !((Game.LeadSide & 1) == (ActiveSide & 1));
	}

	/// <summary>
	/// Stores the derived value under "EnergySaving", then reduces each listed stat unless the
	/// strategy is 100.
	/// </summary>
	internal void UpdateEnergySaving()
	{
		float bsw = Mathf.Sqrt(ReferenceHeight.ToFloat()) * Mathf.Lerp(TournamentData.LevelMultipliers[0, 1], 1f, 2f * (GetStrategy(ModifierKind.EnergySaving) - HalfScale) * 0.01f);
		matchRecord.SetDouble("EnergySaving", (double)bsw, Telemetry.SaveStore);
		if (this.GetStrategy(ModifierKind.EnergySaving) == 100)
		{
			return;
		}

		// Each stat becomes its snapshot value minus min(HalfScale, stat) times this factor times
		// gdb[i]. Reading from statsSnapshot keeps repeated calls from compounding.
		Fixed clamped_save_range = 2 * (1 - this.GetStrategy(ModifierKind.EnergySaving) * FixedConst.hle);
		for (int i = 0; i < gda.Length; i++)
		{
			int veryBadCharMultiplier = (int)gda[i];
			Fixed weight_gun = statsSnapshot[veryBadCharMultiplier];
			Fixed weight_fpn = MathUtil.Min((Fixed)HalfScale, weight_gun);
			Tuning[veryBadCharMultiplier] = weight_gun - weight_fpn * clamped_save_range * gdb[i];
		}
	}

	/// <summary>
	/// Builds the "F" and " P" rows from 18 entries each, skipping Reserved. A non-empty
	/// verify_strst also makes them the defaults, saves them under ModelName and stores them on
	/// fso. The text is always copied and logged.
	/// </summary>
	internal void ExportStrategy(string verify_strst)
	{
		string the_strategy_stats_t = string.Empty;
		bool clip_strst = !string.IsNullOrEmpty(verify_strst);
		for (int i = 0; i < 2; i++)
		{
			the_strategy_stats_t += i == 0 ? "F" : " P";
			for (int j = 0; j < 18; j++)
			{
				ModifierKind jef = (ModifierKind)j;

				if (jef != ModifierKind.Reserved)
				{
					int value = this.StrategyEntries[i][j].cju();
					the_strategy_stats_t = the_strategy_stats_t + " " + value;
					if (clip_strst)
					{
						this.DefaultStrategy[i][j] = value;
					}
				}
			}
		}

		if (clip_strst)
		{
			Telemetry.SaveStore.SetString(this.ModelName, verify_strst, the_strategy_stats_t);
			fso.Strategy = the_strategy_stats_t;
		}

		// Copy text to clipboard
		GUIUtility.systemCopyBuffer = "Strategy\t\t=\t" + the_strategy_stats_t;
		Debug.Log(the_strategy_stats_t);
	}
}
#endregion
