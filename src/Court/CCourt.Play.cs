/*
 * Runs the court's point cycle over a four-slot Players array, in which index & 1 gives the side
 * and index ^ 2 the partner on the same side. ResetRally clears rally state and then either hands
 * over to PrepareServe or places a server and ball directly. PrepareServe positions both pairs and
 * calls UpdateScores, which fills the static CourtTextureIds and DistanceBuffer per-side arrays
 * and then distributes pressure through AddPressure. UpdateCourtPlay is the per-frame step: it
 * splits court coverage between doubles partners, decides on applause and then updates every
 * active player. The remaining methods pick umpire sounds and the danger-zone texture, set the
 * active ground, and store or read per-player bound tables that PrepareServe uses for positions.
 */
using System;
using UnityEngine;

namespace n
{
	internal partial class CCourt
	{
		/// <summary>
		/// With index 0 to 3, each computer player other than index that still holds Rate 1 and
		/// ChargeLevel 1 copies both values from Players[index]. With index -1, each computer
		/// player whose pair of values equals Players[0]'s is set to PlayerController.fqf and fqg
		/// instead. This includes Players[0] itself when it is a computer player.
		/// </summary>
		internal void SyncPartnerCourt(int index)
		{
			// Mathf.Max turns the -1 case into slot 0, so that case compares against Players[0].
			PlayerController source = this.Players[Mathf.Max(0, index)];
			for (int i = 0; i < 4; i++)
			{
				PlayerController player = this.Players[i];
				if (i != index && player.Car.Soul == SoulKind.Computer)
				{
					if (index != -1)
					{
						if (player.Rate == 1 && player.ChargeLevel == 1)
						{
							player.Rate = source.Rate;
							player.ChargeLevel = source.ChargeLevel;
						}
					}
					else if (player.Rate == source.Rate && player.ChargeLevel == source.ChargeLevel)
					{
						player.Rate = PlayerController.fqf;
						player.ChargeLevel = PlayerController.fqg;
					}
				}
			}
		}

		/// <summary>
		/// Sums three weighted terms of distance: three times its excess over 90 (floored at
		/// FixedConst.hlc), twice the cwp of distance - 60 against the bounds FixedConst.hlc and
		/// 30, and once distance capped at 60.
		/// </summary>
		internal static Fixed ComputeReachDelay(Fixed distance)
		{
			Fixed delay = MathUtil.Max(FixedConst.hlc, distance - 90) * 3;
			delay += MathUtil.cwp(distance - 60, FixedConst.hlc, (Fixed)30) * 2;
			return delay + MathUtil.Min((Fixed)60, distance) * 1;
		}

		/// <summary>
		/// In demo mode dzo the ground is taken as given, with no network check and no saved
		/// default.
		/// </summary>
		internal void SetCourtFromStage(string courtName, int groundId, int stadiumIndex)
		{
			if (CGameSys.m_DemoMode == DemoMode.dzo)
			{
				this.ActiveGround = groundId;
				return;
			}
			// A networked client that is not host returns here, leaving ActiveGround as it was.
			if (NetBase.kio == NetBase.EStatus.kik && !NetBase.IsHost)
			{
				return;
			}
			this.ActiveGround = groundId;
			// Ground 0 means none was given, so the stadium's saved default is read instead,
			// falling back to 7. For stadiumIndex 3 the section name is "Stadium03".
			if (this.ActiveGround == 0)
			{
				this.ActiveGround = Telemetry.SaveStore.GetInt("Stadium" + stadiumIndex.ToString("D2"), "DefaultGround", 7, true);
			}
		}

		/// <summary>
		/// Sets Label to a sound name picked from the umpire sound sets. random scales the set size
		/// into an index, so the index stays in range only when random is at least 0 and below 1.
		/// </summary>
		internal void PickUmpireVoice(string language, Fixed random)
		{
			if (language != "EN")
			{
				// For "FR" the prefix becomes "UmpireFR_", and it is both the resource folder and
				// the label prefix.
				language = "Umpire" + language + "_";
				Localizer.MatchStat sounds = Localizer.dbs("Sounds/" + language, (ResourceHandle)null);
				if (sounds.Count > 0)
				{
					int index = (random * sounds.Count).ToInt();
					this.Label = language + sounds.huo[index].gc;
					return;
				}
				Debug.LogWarningFormat("Warning: lang {0} for Umpire doesn't exist !\n", new object[]
				{
					language
				});
				// An unknown language leaves Label empty after the warning.
				this.Label = string.Empty;
				return;
			}
			else
			{
				// English draws from the US and UK sets as one pool. With 4 US and 2 UK entries
				// the total is 6, and index 5 selects UK entry 5 - 4 = 1.
				Localizer.MatchStat usSounds = Localizer.dbs("Sounds/UmpireUS_", (ResourceHandle)null);
				Localizer.MatchStat ukSounds = Localizer.dbs("Sounds/UmpireUK_", (ResourceHandle)null);
				int total = usSounds.Count + ukSounds.Count;
				int index = (random * total).ToInt();
				if (index < usSounds.Count)
				{
					this.Label = "UmpireUS_" + usSounds.huo[index].gc;
					return;
				}
				this.Label = "UmpireUK_" + ukSounds.huo[index - usSounds.Count].gc;
				return;
			}
		}

		/// <summary>
		/// Swaps the ball line's texture to match the saved DangerZone setting. It does nothing
		/// when no ball line exists.
		/// </summary>
		internal void RefreshDangerTexture()
		{
			if (this.BallLine == null)
			{
				return;
			}
			int zone = Telemetry.SaveStore.GetInt("Game", "DangerZone", 0, true);
			// The saved value is zero-based and the texture names are one-based, so a setting of 0
			// loads "DangerZone1".
			string text = "DangerZone" + (zone + 1);
			if (this.DangerTexture == null || this.DangerTexture.name != text)
			{
				bool fromCache;
				Texture2D texture2D = SaveStream.drc("Models/Textures/" + text, out fromCache, true, true, true, true);
				// The old texture is freed only after the new one has loaded, so a failed load
				// keeps the current texture. Free receives the cache flag recorded with the old
				// texture, which is why DangerTextureFromCache is updated after it.
				if (texture2D != null)
				{
					Telemetry.Free(ref this.DangerTexture, this.DangerTextureFromCache);
					this.BallLine.Material.mainTexture = texture2D;
					texture2D.name = text;
					this.DangerTexture = texture2D;
					this.DangerTextureFromCache = fromCache;
				}
			}
		}

		/// <summary>
		/// Writes the "_ColorScale" shader float on the target's material.
		/// </summary>
		internal static void SetColorScale(CObject3D target, float scale)
		{
			target.Material.SetFloat("_ColorScale", scale);
		}

		/// <summary>
		/// Clears per-rally state and begins the next rally. With advance it continues either
		/// through PrepareServe (CallIndex nonzero) or a direct server setup (CallIndex 0). Without
		/// advance it resets players and stops the ball, scheduling NextPointTime 500 ahead.
		/// </summary>
		internal void ResetRally(bool advance = true, bool resetFrame = false)
		{
			// With both flags set, FrameIndex ends at 1, because the reset comes before the
			// increment.
			if (resetFrame)
			{
				this.FrameIndex = 0;
			}
			if (advance)
			{
				this.FrameIndex++;
			}
			// CrowdSound is reduced to its sign, with zero counted as +1.
			this.CrowdSound.Set((this.CrowdSound.Value >= 0) ? 1 : -1);
			int num = 0;
			while (num < 4)
			{
				// Even slots take the negated sign and odd slots the sign itself, so the two sides
				// always get opposite Circuit values. For example, players 0 and 2 get -1 while 1
				// and 3 get +1. Circuit is then used as the direction multiplier for court
				// positions.
				this.Players[num].Circuit.Set(((num & 1) == 0) ? (-(int)this.CrowdSound) : ((int)this.CrowdSound));
				num++;
			}
			this.IsCrowdOn = false;
			this.lp = default(ActionCode);
			this.CourtSide = 0;
			this.AllowServe = true;
			this.AllowReturn = true;
			this.LastHitIndex = -1;
			this.BigMoment = false;
			this.ApplauseTimer = (Fixed)0;
			this.Applauding = false;
			this.PlayerStates[2] = -1;
			this.BallOffset = (Fixed)0;
			this.ChallengeMade = false;
			this.BaseTime = CGameTe.dao / 1000;
			this.ServeBias = 0f;
			this.HideBallLine();
			this.oq = GameState.yt;
			CGameSys.m_pCurrent.SetPauseState(false, 1);
			this.FaultCooldown = 0;
			Fixed faults = (Fixed)(this.FaultCounts[0] + this.FaultCounts[1]);
			// When more than 4 faults are counted in total, ShotPower is scaled by four times the
			// step between cwy of the count and cwy of the count minus one.
			this.ShotPower = FixedConst.cym(1250) * this.DiveStartAnim;
			if (faults > (Fixed)4)
			{
				this.ShotPower *= (MathUtil.cwy(faults) - MathUtil.cwy(faults - 1)) * 4;
			}
			CGameTe.LogLocalized(global::n.CCourt.CallNames[this.CallIndex], new object[0]);
			// A pending gait sd is applied once to every active player and then cleared to dbm, so
			// it does not carry into later rallies. dbi uses cyk(125) only before any game of the
			// current set has been scored. dbn is turned into dbh with cyk(40).
			if (this.sd != GaitKind.dbm)
			{
				Fixed gaitScale = (Fixed)1;
				if (this.sd == GaitKind.dbi)
				{
					if (this.SetScores[this.CurrentSet2][0] + this.SetScores[this.CurrentSet2][1] == 0)
					{
						gaitScale = FixedConst.cyk(125);
					}
				}
				else if (this.sd == GaitKind.dbn)
				{
					this.sd = GaitKind.dbh;
					gaitScale = FixedConst.cyk(40);
				}
				else if (this.sd == GaitKind.dbh && this.FaultCounts[0] + this.FaultCounts[1] == 0 && this.Outcome == 0)
				{
					if (this.Ball.su == fw.fdt || this.oq == GameState.yt)
					{
						gaitScale = FixedConst.cyk(200);
					}
				}
				num = 0;
				while (num < 4)
				{
					if (this.Players[num].Car.Soul != default(SoulKind))
					{
						this.Players[num].ApplyGait(this.sd, gaitScale);
					}
					num++;
				}
				this.sd = GaitKind.dbm;
			}
			this.Ball.Reset();
			if (advance)
			{
				if (this.CallIndex != 0)
				{
					// When neither BallSpeed nor RallyPhase is set, RallyPhase is stored as a
					// target minus 4. UpdateScores adds the 4 back to get the fault target.
					if (this.BallSpeed == 0 && this.RallyPhase == 0)
					{
						if (this.CurrentSet2 == this.ServingSide && this.mf == Handedness.bqj)
						{
							// AltTargetIndex with CallIndex 3 is used only when the current set
							// index matches ServingSide and mf is bqj. Otherwise Advantage with
							// CallIndex 2 is used.
							this.RallyPhase = this.AltTargetIndex - 4;
							this.CallIndex = 3;
						}
						else
						{
							this.RallyPhase = this.Advantage - 4;
							this.CallIndex = 2;
						}
						this.SavedPrevPlayer = this.PrevPrevPlayer;
						this.BounceCount = this.PrevPlayer;
					}
					this.aes = Difficulty2.xo;
					this.LeftScore = 0;
					this.PrepareServe(true);
				}
				else
				{
					num = 0;
					while (num < 4)
					{
						this.Players[num].Reset(false);
						num++;
					}
					int serverIndex;
					// Slot 0 serves only when it is not human and slot 1 is not computer. Every
					// other combination makes slot 1 the server.
					if (this.Players[0].Car.Soul != SoulKind.Human && this.Players[1].Car.Soul != SoulKind.Computer)
					{
						serverIndex = 0;
					}
					else
					{
						serverIndex = 1;
					}
					PlayerController server = this.Players[serverIndex];
					CGameTe.eya.Reset();
					Fixed position;
					// Circuit is ±1, so the server stands at y = ±1300. Its x is ±256 when its
					// side plays doubles, and 0 otherwise.
					server.AnchorPosition.y = position = (Fixed)(1300 * server.Circuit);
					server.PosY = position;
					server.AnchorPosition.x = position = (Fixed)(this.PlayerActive[serverIndex] ? 256 * server.Circuit : 0);
					server.PosX = position;
					// The ball starts beside the server's body offset, 50 units toward the net, at
					// height 120.
					this.Ball.bss(server.PosX + server.GetBodyOffset(AnimState.Default).x * server.Circuit, server.PosY - 50 * server.Circuit, (Fixed)120, false);
					this.aes = Difficulty2.xp;
					server.bhz = CarClass.den;
					server.Behavior.Begin((AnimState)((bool)server.Gains[32] ? 1 : 0), false, -server.dah[0].Infos[0], AnimState.Default);
					server.bzl(false);
					server.el.Update(0f);
					server.BodyState.fnl = 0f;
					server.BodyState.bib = CObject3D.ToWorldScaled(this.Ball.biw);
					this.Ball.feg.Set(-server.Circuit);
					this.RecordAction(server, 0, ActionKind.hq, -1, 1, 0, 0, false);
					server.AimPitch = (server.AimYaw = 0f);
					// & binds tighter than ^, so this is the opposite side's index, whose two
					// players get their input reset below.
					num = serverIndex & 1 ^ 1;
					AthleteStats stats = PlayerController.PendingEnemy;
					server.cfh(stats, ActionKind2.dfx);
					// (1 - Circuit) / 2 maps Circuit 1 to side 0 and -1 to side 1. KickPower
					// mirrors the server's x when the receiving side plays doubles.
					stats.KickPower = this.PlayerActive[(1 - (int)server.Circuit) / 2] ? -server.PosX : FixedConst.hlc;
					stats.SwimRate = -1829 * server.Circuit * FixedConst.hlg;
					stats.Precision = (Fixed)100;
					stats.Speed = (Fixed)95;
					stats.EnduranceLevel = 1;
					// The final values are randomized around those bases. KickPower is offset by
					// (random - hlg) * 100, SwimRate by random * 100, Precision ends at hlg, and
					// Speed at 90 plus ten times a random value.
					stats.KickPower += (CGameTe.NextRandomValue() - FixedConst.hlg) * 100 * server.Circuit;
					stats.SwimRate += CGameTe.NextRandomValue() * 100 * server.Circuit;
					stats.Precision = FixedConst.hlg;
					stats.Speed = 90 + CGameTe.NextRandomValue() * 10;
					server.BuildFrame(stats, stats.Speed, (Fixed)10, (Fixed)0, ClampMode.cyg);
					this.Ball.bsm(true);
					this.Players[num].ResetInputState();
					this.Players[num + 2].ResetInputState();
					CGameTe.PlayAction(ActionCode.xn, (int)(this.Ball.x / 16), true, 0, -1, 1f, null, -1);
					this.Ball.fej = 1;
				}
				// Both branches can apply in one call. With CallIndex 0 and a nonzero Outcome,
				// ExtraMinutes gains DefaultPressure plus the timer, and then 5 more.
				if (this.CallIndex == 0 || this.Outcome == 0)
				{
					this.ExtraMinutes += DefaultPressure + this.ExtraScoreTimer;
					this.ExtraScoreTimer = 0;
				}
				if (this.Outcome != 0)
				{
					this.ExtraMinutes += 5;
				}
			}
			else
			{
				num = 0;
				while (num < 4)
				{
					this.Players[num].Reset(true);
					num++;
				}
				this.NextPointTime = (CGameTe.dao + 500).ToInt();
				this.aes = Difficulty2.xu;
				this.Ball.bsr();
				this.Ball.biv.x = (this.Ball.biv.y = (this.Ball.biv.z = (Fixed)0));
			}
			// When CallIndex is 0, slots 1 and 4 are skipped. Slot 4 moves to slot 9 when the
			// receiver's Circuit is positive, and only that slot plays without the true flag.
			num = 0;
			while (num < 5)
			{
				if (this.CallIndex != 0 || (num != 1 && num != 4))
				{
					if (num == 4)
					{
						ActorSlot slot = (ActorSlot)(num + ((this.Players[this.Receiver].Circuit > 0) ? 5 : 0));
						this.SetAnimation(slot, AnimState.bbn, false);
					}
					else
					{
						this.SetAnimation((ActorSlot)num, AnimState.bbn, true);
					}
				}
				num++;
			}
			this.lo = ActionCode.None;
			// A full garbage collection runs at every rally reset.
			global::System.GC.Collect();
			CGameSys.ckz();
		}

		/// <summary>
		/// BaseTime comes from ResetRally and ElapsedOffset is zeroed in PrepareServe, so the total
		/// counts from the last rally reset.
		/// </summary>
		internal Fixed GetTotalTime()
		{
			return this.BaseTime + this.ElapsedOffset;
		}

		/// <summary>
		/// Refreshes each active player's strategy and records rank and recoveryRate per side in
		/// the static arrays. When ranks differ by 10 or more it sets cornerForce on one side. It
		/// then adds pressure according to the fault or game score of the sides of PrevPrevPlayer
		/// and PrevPlayer. force is PrepareServe's newPoint flag.
		/// </summary>
		internal void UpdateScores(bool force)
		{
			bool allRanked = true;
			for (int i = 0; i < 4; i++)
			{
				PlayerController player = this.Players[i];

				if (player.Car.Soul == default(SoulKind))
				{
					continue;
				}
				player.UpdateStrategy();
				if (player.fso.TourNum == -1)
				{
					allRanked = false;
				}
				// Slots 0 and 1 write their side's entry directly, and slots 2 and 3 then average
				// into it. Ranks 20 and 30 give (20 + 30) / 2 = 25. If slot 0 or 1 is inactive,
				// the average uses the value left from an earlier call.
				if (i >= 2)
				{
					global::n.CCourt.CourtTextureIds[i & 1] = (global::n.CCourt.CourtTextureIds[i & 1] + player.fso.Rank) / 2;
					global::n.CCourt.DistanceBuffer[i & 1] = (global::n.CCourt.DistanceBuffer[i & 1] + player.recoveryRate) / 2;
				}
				else
				{
					global::n.CCourt.CourtTextureIds[i] = player.fso.Rank;
					global::n.CCourt.DistanceBuffer[i] = player.recoveryRate;
				}
			}

			// The gap is used only when every active player has a TourNum and AutoAdjustScores is
			// on. A gap of 40 - 25 = 15 gives weakerSide 0, so the loop adjusts players 1 and 3.
			int rankGap = (allRanked && this.AutoAdjustScores) ? (global::n.CCourt.CourtTextureIds[0] - global::n.CCourt.CourtTextureIds[1]) : 0;
			int absGap = Mathf.Abs(rankGap);
			if (absGap >= 10 && !this.IsTimeout)
			{
				int weakerSide = (rankGap < 0) ? 1 : 0;
				for (int j = weakerSide ^ 1; j < 4; j += 2)
				{
					PlayerController player = this.Players[j];

					if (player.Car.Soul == default(SoulKind))
					{
						continue;
					}

					// That side is skipped when its DoubleFaults count is below weakerSide's.
					if (this.DoubleFaults[j & 1] < this.DoubleFaults[weakerSide])
					{
						continue;
					}

					Fixed gap = player.recoveryRate - global::n.CCourt.DistanceBuffer[weakerSide];
					if (gap >= (Fixed)this.Counter)
					{
						Fixed tuning = player.Tuning[29] / 10;
						Fixed scaledGap = gap * PlayerController.csx;
						Fixed random = CGameTe.NextRandomValue();
						// The ratio is cyk(25) plus cyk(75) times cwx of a random value and the
						// player's tuning entry 29 divided by 10.
						Fixed ratio = MathUtil.cwx(random, tuning) * FixedConst.cyk(75) + FixedConst.cyk(25);
						if (player.cornerForce != (Fixed)0)
						{
							Fixed newForce = ratio * scaledGap / player.recoveryRate;
							// An existing cornerForce moves toward the new value through cxc with
							// cyk(25), but only when forced or when the new value is larger.
							if (force || newForce > player.cornerForce)
							{
								player.cornerForce = MathUtil.cxc(player.cornerForce, newForce, FixedConst.cyk(25));
							}
						}
						else
						{
							player.cornerForce = ratio * scaledGap / player.recoveryRate;
						}
						player.effortRatio += player.cornerForce.ToFloat() * 50f;
					}
					else
					{
						player.cornerForce = (Fixed)0;
					}
				}
			}
			int sideA = this.PrevPrevPlayer & 1;
			int sideB = this.PrevPlayer & 1;
			// With RallyPhase 3 the target is 7. A side with at least 6 faults that leads pushes
			// cyk(30) onto the other side (case sideA) or cyk(15) onto sideA (case sideB). A tie
			// at 9 or more adds cyk(8) to sideA. Only the first matching case applies.
			if (this.RallyPhase != 0)
			{
				int target = this.RallyPhase + 4;
				if (this.FaultCounts[sideA] >= target - 1 && this.FaultCounts[sideA] > this.FaultCounts[sideB])
				{
					this.AddPressure(sideB, FixedConst.cyk(30));
				}
				else if (this.FaultCounts[sideB] >= target - 1 && this.FaultCounts[sideB] > this.FaultCounts[sideA])
				{
					this.AddPressure(sideA, FixedConst.cyk(15));
				}
				else if (this.FaultCounts[sideA] >= target + 2 && this.FaultCounts[sideA] == this.FaultCounts[sideB])
				{
					this.AddPressure(sideA, FixedConst.cyk(8));
				}
			}
			else
			{
				// Within the set indexed by ServingSide, a side at 6 or more games that leads puts
				// pressure on the opponent.
				if (this.CurrentSet2 == this.ServingSide)
				{
					if (this.SetScores[this.CurrentSet2][sideA] >= 6 && this.SetScores[this.CurrentSet2][sideA] > this.SetScores[this.CurrentSet2][sideB])
					{
						this.AddPressure(sideB, FixedConst.cyk(40));
					}
					else if (this.SetScores[this.CurrentSet2][sideB] >= 6 && this.SetScores[this.CurrentSet2][sideB] > this.SetScores[this.CurrentSet2][sideA])
					{
						this.AddPressure(sideA, FixedConst.cyk(20));
					}
				}
				else if (this.DoubleFaults[sideA] < this.DoubleFaults[sideB])
				{
					this.AddPressure(sideA, FixedConst.cyk(10));
				}
				Fixed balance;
				// A sideA lead of 1 to 2 games puts cyk(15) on sideB, scaled by how close the two
				// DistanceBuffer values are. The returns mean at most one of the three final
				// checks applies.
				if (this.SetScores[this.CurrentSet2][sideA] >= this.SetScores[this.CurrentSet2][sideB] + 1 && this.SetScores[this.CurrentSet2][sideA] <= this.SetScores[this.CurrentSet2][sideB] + 2)
				{
					// Both values are floored at FixedConst.hld before dividing, and the ratio is
					// folded to at most 1. Buffers 200 and 100 give 2, which folds to 0.5 before
					// cwt.
					balance = MathUtil.Max(FixedConst.hld, global::n.CCourt.DistanceBuffer[0]) / MathUtil.Max(FixedConst.hld, global::n.CCourt.DistanceBuffer[1]);
					balance = ((balance < (Fixed)1) ? balance : (Fixed)1 / balance);
					balance = MathUtil.cwt(balance);
					this.AddPressure(sideB, FixedConst.cyk(15) * balance);
					return;
				}
				if (this.SetScores[this.CurrentSet2][sideA] <= this.SetScores[this.CurrentSet2][sideB] - 2 && this.SetScores[this.CurrentSet2][sideA] >= this.SetScores[this.CurrentSet2][sideB] - 3)
				{
					balance = MathUtil.Max(FixedConst.hld, global::n.CCourt.DistanceBuffer[0]) / MathUtil.Max(FixedConst.hld, global::n.CCourt.DistanceBuffer[1]);
					balance = ((balance < (Fixed)1) ? balance : (Fixed)1 / balance);
					balance = MathUtil.cwt(balance);
					this.AddPressure(sideA, FixedConst.cyk(10) * balance);
					return;
				}
				// A one-game deficit with the leader at 5 or more adds cyk(5), but only outside
				// the set indexed by ServingSide.
				if (this.SetScores[this.CurrentSet2][sideA] == this.SetScores[this.CurrentSet2][sideB] - 1 && this.SetScores[this.CurrentSet2][sideB] >= 5 && this.CurrentSet2 != this.ServingSide)
				{
					this.AddPressure(sideA, FixedConst.cyk(5));
				}
			}
		}

		/// <summary>
		/// Pressure goes to both slots of the side (side and side + 2). Each active player gains
		/// max(hlc, (amount - sprintLimit) * baseDrag), and pushForce is capped at cyk(75). Humans
		/// are skipped in debug mode.
		/// </summary>
		internal void AddPressure(int side, Fixed amount)
		{
			for (int i = side; i < 4; i += 2)
			{
				PlayerController player = this.Players[i];
				if (player.Car.Soul != default(SoulKind))
				{
					if (!CGame.DebugMode || player.Car.Soul != SoulKind.Human)
					{
						Fixed gain = MathUtil.Max(FixedConst.hlc, (amount - player.sprintLimit) * player.baseDrag);
						player.pushForce = MathUtil.Min(FixedConst.cyk(75), player.pushForce + gain);
						player.effortRatio += 100f * gain.ToFloat();
					}
				}
			}
		}

		/// <summary>
		/// Records a bound derived from the player's y in the slot chosen by Outcome. The current
		/// player's value goes into LevelTable. When its side plays doubles, one recursive call
		/// stores the partner's value in fvk, which PrepareServe later reads for the partner's
		/// starting y. Computer players keep their stored values.
		/// </summary>
		internal void AdjustBallTarget(bool partner = false)
		{
			PlayerController player = this.Players[partner ? (this.CurrentPlayer ^ 2) : this.CurrentPlayer];
			if (player.Car.Soul == SoulKind.Computer)
			{
				return;
			}
			// The partner's lower bound is 150. A non-computer current player's is 840, and the
			// upper bound is cyi(1689).
			Fixed minimum = (Fixed)(partner ? 150 : ((player.Car.Soul == SoulKind.Computer) ? 1289 : 840));
			Fixed depth = MathUtil.cwp(MathUtil.cwo(player.PosY), minimum, FixedConst.cyi(1689));
			if (!partner)
			{
				player.LevelTable[this.Outcome] = depth.ToInt();
				if (this.PlayerActive[player.ActiveSide & 1])
				{
					this.AdjustBallTarget(true);
					return;
				}
			}
			else
			{
				player.fvk[this.Outcome] = depth.ToInt();
			}
		}

		/// <summary>
		/// Sets up the serve. With newPoint it first chooses Receiver and CurrentPlayer from
		/// PrevPrevPlayer and PrevPlayer. It then resets the ball and players, runs UpdateScores,
		/// and places the Receiver slot with the ball, the CurrentPlayer slot relative to it, and
		/// both partners.
		/// </summary>
		internal void PrepareServe(bool newPoint = true)
		{
			this.HideBallLine();
			this.oq = GameState.yn;
			this.FaultCooldown = 0;

			if (newPoint)
			{
				// A queued game phase in fax is applied once, and then fax is cleared to bfz.
				if (CGameTe.fax != Cue.bfz)
				{
					CGameTe.SetGamePhase(CGameTe.fax);
					CGameTe.fax = Cue.bfz;
				}
				this.Outcome = 0;
				// On a doubles side the exact slot is kept. On a singles side it collapses to the
				// side index 0 or 1.
				if (this.PlayerActive[this.PrevPrevPlayer & 1])
				{
					this.Receiver = this.PrevPrevPlayer;
				}
				else
				{
					this.Receiver = (this.PrevPrevPlayer & 1);
				}
				if (this.PlayerActive[this.PrevPlayer & 1])
				{
					// + binds first, then &, then ^. With PrevPlayer 1, feh 1 and a PlayerCounts
					// entry of 2, (1 + 0) & 3 = 1 and 1 ^ 2 = 3.
					this.CurrentPlayer = (this.PrevPlayer + (1 - (int)this.Ball.feh) & 3 ^ this.PlayerCounts[this.PrevPlayer & 1]);
					PlayerController current = this.Players[this.CurrentPlayer];
					PlayerController partner = this.Players[this.CurrentPlayer ^ 2];
					// When a human is involved in the first two games of a set with no faults yet,
					// the name is saved for an in-game message. The point then waits 10000 in
					// state ym.
					if (this.SetScores[this.CurrentSet2][0] + this.SetScores[this.CurrentSet2][1] <= 1 && this.FaultCounts[0] + this.FaultCounts[1] == 0 && (current.Car.Soul == SoulKind.Human || partner.Car.Soul == SoulKind.Human))
					{
						Telemetry.SaveStore.SetString("Intern", "IGM_Param1", ((current.Car.Soul == SoulKind.Human) ? current : partner).fso.Name);
						this.NextPointTime = (CGameTe.dao + 10000).ToInt();
						this.oq = GameState.ym;
					}
				}
				else
				{
					this.CurrentPlayer = (this.PrevPlayer & 1);
				}
				this.Players[this.CurrentPlayer].AimMode = -125;
				// With no faults on either side, the hit record and return zone are reset.
				if (this.FaultCounts[0] == 0 && this.FaultCounts[1] == 0)
				{
					this.HasRecordedHit = false;
					this.UpdateReturnZone(true);
				}
				this.ServeBias = 0f;
			}
			int firstIndex = this.Receiver;
			int secondIndex = this.CurrentPlayer;
			this.LeftScore = 0;
			this.Aim.Aiming = cz.dbu;
			this.Ball.bsr();
			this.Ball.feg.Set(0);
			this.Ball.Reset();
			this.BallLanded = false;
			for (int i = 0; i < 4; i++)
			{
				this.Players[i].Reset(true);
			}
			// Players are reset before scoring, so the pressure that UpdateScores adds lands on
			// fresh player state.
			this.UpdateScores(newPoint);
			for (int j = 0; j < 4; j++)
			{
				PlayerController player = this.Players[j];
				if (player.Car.Soul != default(SoulKind))
				{
					player.SimulateRace();
				}
			}
			CGameTe.LogLocalized(global::n.CCourt.CourtTextureNames[this.Outcome], new object[0]);

			PlayerController first = this.Players[firstIndex];
			PlayerController second = this.Players[secondIndex];
			// A human's x comes from its fvi table at feh + 1 + Outcome, which ResetBounds fills
			// as 100, 100, -100, -100. A computer's x is 175 (doubles) or 100 (singles) to the
			// mirrored side.
			if (first.Car.Soul == SoulKind.Human)
			{
				first.PosX = (Fixed)(first.fvi[(int)this.Ball.feh + 1 + this.Outcome] * first.Circuit);
			}
			else
			{
				first.PosX = (Fixed)((this.PlayerActive[firstIndex & 1] ? -175 : -100) * first.Circuit * this.Ball.feh);
			}
			Fixed position;
			// The ball sits at this player's spot at y = ±1189.
			this.Ball.biw.x = position = first.PosX;
			first.AnchorPosition.x = position;
			position = (Fixed)(1189 * first.Circuit);
			first.PosY = position;
			this.Ball.biw.y = position;
			first.AnchorPosition.y = position;
			if (this.PlayerActive[firstIndex & 1])
			{
				PlayerController firstPartner = this.Players[firstIndex ^ 2];
				position = (Fixed)(350 * firstPartner.Circuit * this.Ball.feh);
				firstPartner.PosX = position;
				firstPartner.AnchorPosition.x = position;
				position = (Fixed)(380 * firstPartner.Circuit);
				firstPartner.PosY = position;
				firstPartner.AnchorPosition.y = position;
			}
			// The opposing player is placed from the first player's position by ComputeDelay and
			// cgi.
			second.PosY = second.ComputeDelay(first);
			second.PosX = second.cgi(first, false);
			if (this.PlayerActive[secondIndex & 1])
			{
				PlayerController secondPartner = this.Players[secondIndex ^ 2];
				position = (Fixed)(200 * secondPartner.Circuit * this.Ball.feh);
				secondPartner.PosX = position;
				secondPartner.AnchorPosition.x = position;
				position = (Fixed)(secondPartner.fvk[this.Outcome] * secondPartner.Circuit);
				secondPartner.PosY = position;
				secondPartner.AnchorPosition.y = position;
			}
			this.ElapsedOffset = (Fixed)0;
			first.bhz = CarClass.Locked;
			second.Behavior.Begin((AnimState)52, false, default(Fixed), AnimState.Default);
			// A doubles pair starts the first player in bat, offset by entry 1 of its animation 51
			// data. Otherwise the first player starts animation 51.
			if (this.IsDoublesPair)
			{
				first.Behavior.Begin(AnimState.bat, false, -first.dah[51].Infos[1], AnimState.Default);
			}
			else
			{
				first.Behavior.Begin((AnimState)51, false, default(Fixed), AnimState.Default);
			}
			for (int k = 0; k < 4; k++)
			{
				PlayerController player = this.Players[k];
				if (player.Car.Soul != default(SoulKind))
				{
					player.ApplyTransform(-1, false);
					player.QueueSpecial(true);
				}
			}
			if (this.Cheered)
			{
				this.IsCameraLocked = true;
			}
		}

		/// <summary>
		/// Converts the ball's fdy length, scaled by cym(36), into whole-number displays. eyx shows
		/// it times 0.621 and eyw shows the raw value. The + 0.5 followed by truncation rounds
		/// non-negative values, so 100 gives 62.6, shown as 62.
		/// </summary>
		internal void UpdateDistanceDisplay(PlayerController player = null)
		{
			this.BallDistance = this.Ball.fdy.cnq() * FixedConst.cym(36);
			CGameTe.eyx.cjx((double)((int)(this.BallDistance.ToFloat() * 0.621f + 0.5f)));
			CGameTe.eyw.cjx((double)((int)(this.BallDistance.ToFloat() + 0.5f)));
			if (player != null)
			{
				// The player's display uses the 0.621 factor only when CGameTe.eu.cjv() is true.
				player.eyv.cjx((double)Mathf.Round(this.BallDistance.ToFloat() * (CGameTe.eu.cjv() ? 0.621f : 1f)));
			}
		}

		/// <summary>
		/// Restores defaults for every player: fvi becomes 100, 100, -100, -100, LevelTable becomes
		/// 1439 and 1314, and fvk becomes 590 for both Outcome slots. AdjustBallTarget later
		/// overwrites the LevelTable and fvk entries.
		/// </summary>
		internal void ResetBounds(bool all = false)
		{
			for (int i = 0; i < 4; i++)
			{
				PlayerController player = this.Players[i];
				player.fvi[0] = (player.fvi[1] = 100);
				player.fvi[2] = (player.fvi[3] = -100);
				for (int j = 0; j < 2; j++)
				{
					player.LevelTable[j] = 1439 - j * 125;
					player.fvk[j] = 590;
				}
			}
		}

		internal void UpdateGuard(bool record)
		{
			if (this.GuardPressure != 0)
			{
				for (int i = 0; i < 4; i++)
				{
					PlayerController player = this.Players[i];
					if (player.Car.Soul == SoulKind.Human)
					{
						player.RecordStrategyFrame(record);
						// A receiving human before state 7 gets min(10, GuardPressure). Otherwise
						// the value is (GuardPressure * 75 - 66) / 100 - 2 clamped to 0 through
						// 15. GuardPressure 8 gives 534 / 100 - 2 = 3, and 30 gives 21 - 2 = 19,
						// clamped to 15.
						player.gba = ((this.Receiver == player.ActiveSide && (byte)this.oq < 7) ? Mathf.Min(10, this.GuardPressure) : Mathf.Clamp((this.GuardPressure * 75 - 66) / 100 - 2, 0, 15));
						if (this.Ball.bst() && player.ActiveSide == this.CurrentPlayer)
						{
							// The value is halved rounding up, so 3 becomes 2.
							player.gba = player.gba + 1 >> 1;
						}
					}
				}
			}
		}

		/// <summary>
		/// Per-frame court step. It runs a one-time coverage split for a serving doubles side, then
		/// partner repositioning beside human leads. It then checks whether applause is due,
		/// updates each active player, and ends with the point check.
		/// </summary>
		internal void UpdateCourtPlay()
		{
			this.Ball.bsj();
			int side = this.GetSideIndex();
			// IsServing is cleared inside, so the split between the pair runs once per serve.
			if (this.PlayerActive[side] && this.IsServing && this.Ball.ffj[0] != -1 && this.aes == Difficulty2.xp && (byte)this.oq >= 7)
			{
				int frontIndex = side;
				int backIndex = side + 2;
				// The pair is swapped so that a human always ends up as front when one is present.
				if (this.Players[backIndex].Car.Soul == SoulKind.Human && this.Players[frontIndex].Car.Soul == SoulKind.Computer)
				{
					Telemetry.dkh<int>(ref frontIndex, ref backIndex);
				}
				PlayerController front = this.Players[frontIndex];
				PlayerController back = this.Players[backIndex];
				Assert.IsTrue(MathUtil.OppositeSigns(front.PosX, back.PosX) || (front.ActiveSide & 1 ^ 1) != 0 || MathUtil.cwo(front.PosY) < 1189 || MathUtil.cwo(back.PosY) < 1189, string.Empty);
				this.IsServing = false;
				if (back.Car.Soul != SoulKind.Human)
				{
					// The ball path from biw to feb is extended to each player's y, or to the ±640
					// line when the predicted height exceeds 275. cwr of that crossing against the
					// player's x gives frontSide and backSide.
					bool high = this.Ball.bsx(this.Ball.ffi[0], false, false).Pos.z > (Fixed)275;
					Fixed slope = (this.Ball.feb.x - this.Ball.biw.x) / (this.Ball.feb.y - this.Ball.biw.y);
					Fixed frontCross = ((high ? FixedConst.cyi(640 * front.Circuit) : front.PosY) - this.Ball.biw.y) * slope + this.Ball.biw.x;
					Fixed backCross = ((high ? FixedConst.cyi(640 * front.Circuit) : back.PosY) - this.Ball.biw.y) * slope + this.Ball.biw.x;
					bool frontSide = MathUtil.cwr(frontCross, front.PosX);
					bool backSide = MathUtil.cwr(backCross, back.PosX);
					CCourt.n choice = CCourt.n.jm;
					bool bothDeep = MathUtil.cwo(front.PosY) >= 640 && MathUtil.cwo(back.PosY) >= 640;
					bool bothNear = MathUtil.cwo(front.PosY) < 640 && MathUtil.cwo(back.PosY) < 640;
					// Only pairs that stand both deep (at or beyond 640) or both near take part. A
					// mixed formation keeps jm and nothing is moved.
					if (bothDeep || bothNear)
					{
						// The landing estimate adds an eighth of fec to feb.
						Point3 landing = new Point3(this.Ball.feb.x + (this.Ball.fec.x >> 3), this.Ball.feb.y + (this.Ball.fec.y >> 3), (Fixed)0);
						if (backSide)
						{
							if (!frontSide)
							{
								if (bothDeep && MathUtil.OppositeSigns(landing.x, back.PosX))
								{
									choice = CCourt.n.jo;
								}
								else
								{
									choice = CCourt.n.jp;
								}
							}
						}
						else if (frontSide)
						{
							choice = CCourt.n.jn;
						}
						// Unresolved deep pairs compare the landing point's side with each player.
						// Near pairs pick the smaller crossing gap. Deep pairs that are still
						// undecided pick whoever is closer to the landing point.
						if (choice == CCourt.n.jm)
						{
							if (bothDeep)
							{
								if (MathUtil.cwr(landing.x, back.PosX))
								{
									if (MathUtil.OppositeSigns(landing.x, front.PosX))
									{
										choice = CCourt.n.jp;
									}
								}
								else if (MathUtil.cwr(landing.x, front.PosX))
								{
									choice = CCourt.n.jn;
								}
							}
							if (bothNear)
							{
								Fixed frontGap = MathUtil.cwo(frontCross - front.PosX);
								Fixed backGap = MathUtil.cwo(backCross - back.PosX);
								if (frontGap < backGap)
								{
									choice = CCourt.n.jn;
								}
								else
								{
									choice = CCourt.n.jp;
								}
							}
							else if (choice == CCourt.n.jm)
							{
								Fixed frontDistance = (landing - front.CarPosition).cnq();
								Fixed backDistance = (landing - back.CarPosition).cnq();
								if (frontDistance < backDistance)
								{
									choice = CCourt.n.jn;
								}
								else
								{
									choice = CCourt.n.jp;
								}
							}
						}
					}
					// jo and jp move front across (only a computer front for jo). jn moves back
					// across. In each case the other player's anchor is mirrored unless its dep
					// flag is set.
					if (choice == CCourt.n.jo || choice == CCourt.n.jp)
					{
						if (front.Car.Soul == SoulKind.Computer || choice == CCourt.n.jp)
						{
							front.CancelPendingMove(false);
							if (front.Car.Soul == SoulKind.Computer)
							{
								front.AnchorPosition.x = (Fixed)(((back.PosX < 0) ^ backSide) ? -256 : 256);
								if ((back.Flags & InputFlags.dep) == 0)
								{
									back.AnchorPosition.x = -front.AnchorPosition.x;
								}
								if (MathUtil.cwo(front.AnchorPosition.y) > 640)
								{
									Fixed styleCost = PlayerController.StyleBaseCost[(int)front.fso.Style] + PlayerController.StyleSlopeCost[(int)front.fso.Style] * CGameTe.NextRandomValue();
									// Moving forward to the 540 line happens with chance 1000 /
									// (|fdy.y| + 2000 + 10 * styleCost). A larger fdy.y or a
									// larger style cost makes it rarer.
									if (CGameTe.NextRandomValue() < 1000 / (MathUtil.cwo(this.Ball.fdy.y) + 2000 + styleCost * 10))
									{
										front.AnchorPosition.y = (Fixed)(540 * front.Circuit);
									}
								}
							}
						}
					}
					else
					{
						if (choice != CCourt.n.jm)
						{
							back.CancelPendingMove(false);
							back.AnchorPosition.x = (Fixed)(((front.PosX < 0) ^ frontSide) ? -256 : 256);
							if ((front.Flags & InputFlags.dep) == 0)
							{
								front.AnchorPosition.x = -back.AnchorPosition.x;
							}
							if (MathUtil.cwo(back.AnchorPosition.y) > 640)
							{
								Fixed styleCost = PlayerController.StyleBaseCost[(int)back.fso.Style] + PlayerController.StyleSlopeCost[(int)back.fso.Style] * CGameTe.NextRandomValue();
								if (CGameTe.NextRandomValue() < 1000 / (MathUtil.cwo(this.Ball.fdy.y) + 2000 + styleCost * 10))
								{
									back.AnchorPosition.y = (Fixed)(540 * front.Circuit);
								}
							}
						}
					}
				}
			}
			for (int i = 0; i < 2; i++)
			{
				if (this.PlayerActive[i])
				{
					int leadIndex = i;
					int partnerIndex = i + 2;
					if (this.Players[partnerIndex].Car.Soul == SoulKind.Human && this.Players[leadIndex].Car.Soul == SoulKind.Computer)
					{
						Telemetry.dkh<int>(ref leadIndex, ref partnerIndex);
					}
					PlayerController lead = this.Players[leadIndex];
					PlayerController partner = this.Players[partnerIndex];
					// Only a computer partner that is not Locked is moved, and only while its y is
					// farther from the ball than an eighth of the ball's y speed.
					if (lead.Car.Soul == SoulKind.Human && partner.Car.Soul == SoulKind.Computer && partner.bhz != CarClass.Locked && MathUtil.cwo(partner.PosY - this.Ball.y) > MathUtil.cwo(this.Ball.biv.y) >> 3)
					{
						bool moved = false;
						// When the human lead is more than 100 behind the ball and not moving fast
						// toward it, the partner switches to the side of the ball target. That
						// needs a pending hit with fei 0, and the partner must be idle (AimMode
						// -125) or have no PlanCost left.
						if (lead.PosY * lead.Circuit < this.Ball.y * lead.Circuit - 100 && lead.Velocity.y * lead.Circuit < FixedConst.cyk(FastSpeed))
						{
							if (this.Ball.ffj[0] != -1 && this.Ball.fei == 0 && MathUtil.OppositeSigns(partner.AnchorPosition.x, this.Ball.feb.x))
							{
								if (partner.AimMode == -125 || partner.PlanCost <= 0)
								{
									partner.AnchorPosition.x = (Fixed)((this.Ball.feb.x >= 0) ? 256 : -256);
									moved = true;
								}
							}
						}
						else
						{
							// Otherwise a lead drifting past ±64 pushes the partner to the
							// opposite ±256.
							if (lead.PosX > 64 && lead.Velocity.x >= 0 && (lead.ActionCode != 0 || lead.Boost2 >= 0) && partner.AnchorPosition.x > 0)
							{
								partner.AnchorPosition.x = (Fixed)(-256);
								moved = true;
							}
							else if (lead.PosX < -64 && lead.Velocity.x <= 0 && (lead.ActionCode != 0 || lead.Boost2 <= 0) && partner.AnchorPosition.x < 0)
							{
								partner.AnchorPosition.x = (Fixed)256;
								moved = true;
							}
						}
						if (moved)
						{
							// dep is cleared only when the ball travels toward the partner's half
							// and the target lies on the partner's new side. In every other case
							// it is set.
							if (this.Ball.feg * partner.Circuit > 0 && this.Ball.ffj[0] != -1 && this.Ball.fei == 0 && partner.AnchorPosition.x * this.Ball.feb.x >= 0)
							{
								partner.Flags &= ~InputFlags.dep;
							}
							else
							{
								partner.Flags |= InputFlags.dep;
							}
							partner.AimMode = -125;
						}
					}
				}
			}
			// With a moving ball on a doubles side the reach uses LineMarkerRight. Every other
			// case uses BaseReachDistance.
			int reach = global::n.CCourt.DiveAnimationSet.ToInt();
			if ((int)this.Ball.feg != 0)
			{
				if (this.PlayerActive[side])
				{
					reach += (int)global::n.CCourt.LineMarkerRight;
				}
				else
				{
					reach += (int)global::n.CCourt.BaseReachDistance;
				}
			}
			else
			{
				reach += (int)global::n.CCourt.BaseReachDistance;
			}
			int nextHit = (this.Ball.fei == 0) ? 1 : 0;
			if (this.CallIndex != 0 && this.oq == GameState.yt && this.Ball.ffj[nextHit] != -1 && this.lo == ActionCode.None)
			{
				// Applause is considered once the ball is past a bounce, or is high above 40 while
				// heading out beyond the baseline or beyond reach.
				if (this.Ball.fei != 0 || ((MathUtil.cwo(this.Ball.y) > 1189 && this.Ball.y * this.Ball.biv.y > 0 || MathUtil.cwo(this.Ball.x) > reach && this.Ball.x * this.Ball.biv.x > 0) && this.Ball.z > 40))
				{
					Fixed remaining = this.Ball.ffj[nextHit] * CGameTe.eyq - this.Ball.cb;
					Point3 target = this.Ball.bsx(this.Ball.ffj[nextHit], false, false).Pos;
					int checkedCount;
					// A defender level with the ball (within 150) or with slack of at least
					// cyk(-75) ends the loop early. Applause follows only when every defender on
					// the side was checked without such a break.
					for (checkedCount = 0; checkedCount < (this.PlayerActive[side] ? 2 : 1); checkedCount++)
					{
						PlayerController defender = this.Players[side + checkedCount * 2];
						if (defender.PosY * defender.Circuit + 150 >= this.Ball.y * defender.Circuit)
						{
							break;
						}
						Point3 minTime;
						Point3 aimPoint = new Point3(target.x, target.y, (Fixed)0);
						defender.ComputeMinTime(out minTime, false);
						Fixed arrival;
						Fixed slack = defender.ComputeRemainingTime(ref aimPoint, remaining, ref minTime, out arrival, PlayerController.BrakeMode.fmi);
						if (slack >= FixedConst.cyk(-75))
						{
							break;
						}
					}
					if (checkedCount == (this.PlayerActive[side] ? 2 : 1))
					{
						this.Applause();
					}
				}
			}
			for (int k = 0; k < 4; k++)
			{
				// IsCrowdOn reverses the update order to slots 3 down to 0.
				PlayerController actor = this.Players[this.IsCrowdOn ? (4 - k - 1) : k];
				if (actor.Car.Soul != default(SoulKind))
				{
					if (this.oq < GameState.yt && actor.ActiveSide == this.Receiver)
					{
						actor.UpdateState();
					}
					else if (actor.Car.Soul == SoulKind.Human)
					{
						if (actor.ActionCode != 0)
						{
							actor.cet(true);
						}
						else
						{
							actor.Flags &= ~(InputFlags.def | InputFlags.deg);
							// After 350 without fyx being renewed, the human's aim state is
							// cleared, and so are its timers unless it is Locked.
							if (CGameTe.dao - actor.fyx > 350)
							{
								actor.fyu = di.dfh;
								actor.fyv = false;
								if (actor.bhz != CarClass.Locked)
								{
									actor.Timeout = (actor.Cooldown = (actor.Delay = (Fixed)0));
								}
							}
							actor.cey(AutoPosFlags.hq, false, 0);
						}
						actor.ApplyRecordedInput();
					}
					else
					{
						actor.cbn();
					}
					actor.Racket(false);
				}
			}
			this.UpdateHeadTurn();
			// The point check runs while aes is xp and fek is at least 3, or there are two or more
			// bounces with CallIndex set, or bsd() reports true. Phase vh first passes cyr to bsp.
			if (this.aes == Difficulty2.xp && ((int)this.Ball.fek >= 3 || (this.Ball.fei >= 2 && this.CallIndex != 0) || this.Ball.bsd()))
			{
				if (this.Ball.fek == PointPhase.vh)
				{
					this.Ball.bsp(ref this.Ball.cyr, true, true);
				}
				this.Debugger(-1, true);
			}
		}
	}
}
