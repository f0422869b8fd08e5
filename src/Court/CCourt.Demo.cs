/*
 * Records and replays match frames through the shared demo stream CGameSys.m_pDemoFile, and builds
 * the end-of-match statistics. WriteFrame gathers the pending court state into a flag word. It
 * writes the packed inputs, the flag bytes and then one block for each flag, in a fixed order.
 * After that it clears the pending state. ReadFrame takes FrameFlags and CourtSide from elsewhere
 * and loads the matching blocks back into the court. RequestAction and ResolveAction pass actions
 * on to CGameTe.PlayAction, and RecordAction fills PlayerStates, which WriteFrame writes out.
 * PublishStats and WritePlayerStats export totals to Telemetry.SaveStore and to the career
 * records.
 */
using UnityEngine;
namespace n
{
	internal partial class CCourt
	{
		/// <summary>
		/// Passing true marks a resync frame: it adds the Resync flag and stops a pending give-up
		/// from ending the match here.
		/// </summary>
		internal void WriteFrame(bool a = false)
		{
			global::SaveStream demoFile = global::CGameSys.m_pDemoFile;
			int num = 0;
			ReplayFlags flags = 0;
			if (RecordedAction != -1)
			{
				flags |= ReplayFlags.Action;
			}
			if (GiveUpTeam != -1)
			{
				flags |= (GiveUpTeam != 0) ? ReplayFlags.GiveUpSecond : ReplayFlags.GiveUpFirst;
			}
			if (PendingCheat != global::CheatFlags.None)
			{
				flags |= ReplayFlags.Cheat;
			}
			if (AllowServe || Config)
			{
				flags |= ReplayFlags.Angles;
			}
			if (ActionStage != 0)
			{
				flags |= ReplayFlags.Tables;
				flags |= ReplayFlags.Levels;
			}
			if (a)
			{
				flags |= ReplayFlags.Resync;
			}
			if (Config)
			{
				flags |= ReplayFlags.Positions;
			}
			if (BallIndex != -1)
			{
				flags |= ReplayFlags.BallEnergy;
			}
			if (PlayerLoadoutMask != 0)
			{
				flags |= ReplayFlags.Loadout;
			}
			if (IsLightingOn)
			{
				IsLightingOn = false;
				flags |= ReplayFlags.Lighting;
			}
			// A value of 3 in the first input's Score field tells the reader that flag bytes
			// follow this frame's inputs.
			if ((ushort)flags != 0)
			{
				num = 3;
			}
			if (ActionStage != 0)
			{
				if (num != 0)
				{
					// When flag bytes are written, the stage travels as a flag. SetStage stores
					// stage+1, so ActionStage 2 gives StageTwo and 1 gives StageOne.
					flags |= (ActionStage == 2) ? ReplayFlags.StageTwo : ReplayFlags.StageOne;
				}
				else
				{
					num = ActionStage;
				}
			}
			// Stays true until the first input has been written. That input is the only one that
			// carries num.
			bool flag = true;
			for (int i = 0; i < 4; i++)
			{
				global::PeerSync.PackedInput input;
				input = default(global::PeerSync.PackedInput);
				global::PlayerController player = Players[i];
				// Every human writes an input. Slot 3 is also written when no earlier slot was
				// human, so each frame holds at least one input.
				if (player.Car.Soul != global::SoulKind.Human && (i != 3 || !flag))
				{
					continue;
				}
				input.Direction = player.InputDirection;
				input.Amplitude = player.InputAmplitude;
				input.Button = player.ActionCode;
				if (flag)
				{
					input.Score = num;
					flag = false;
				}
				else
				{
					input.Score = 0;
				}
				demoFile.dui(input.Data);
			}
			if ((ushort)flags != 0)
			{
				// Flags wider than 8 bits set Extended. The low byte is then followed by a second
				// byte with the high bits. For example, 0x0104 is written as its low byte with
				// Extended added, then 0x01.
				if (((ushort)flags & 0xFF00) != 0)
				{
					flags |= ReplayFlags.Extended;
				}
				demoFile.duq((sbyte)(ushort)flags);
				if ((flags & ReplayFlags.Extended) != 0)
				{
					demoFile.duq((sbyte)((ushort)flags >> 8));
				}
			}
			if ((flags & ReplayFlags.BallEnergy) != 0)
			{
				// The ball index comes first so the reader knows which player the energy belongs
				// to.
				demoFile.duq((sbyte)BallIndex);
				demoFile.duo(Players[BallIndex].Energy);
			}
			if ((flags & ReplayFlags.Loadout) != 0)
			{
				demoFile.duq((sbyte)PlayerLoadoutMask);
				for (int j = 0; j < 4; j++)
				{
					// Only players whose bit is set in PlayerLoadoutMask get a block, so the mask
					// byte written just above must match the blocks that follow.
					if ((PlayerLoadoutMask & (1 << j)) == 0)
					{
						continue;
					}
					global::PlayerController player2 = Players[j];
					demoFile.WriteLong(player2.ChangedMask);
					for (int l = 0; l < 2; l++)
					{
						for (int n = 0; n < 18; n++)
						{
							// ChangedMask keeps each strategy row in its own 32-bit half: bit n is
							// row 0, bit n+32 is row 1. For example, bit 33 selects
							// Strategy[1][1].
							if ((player2.ChangedMask & (1L << n + l * 32)) != 0L)
							{
								demoFile.duq((sbyte)player2.Strategy[l][n]);
								// Entry 17 carries two extra bytes, read from matchRecord.
								if (n == 17)
								{
									demoFile.duq((sbyte)player2.matchRecord.GetInt("XpBoostCost", 0, true));
									demoFile.duq((sbyte)player2.matchRecord.GetInt("XpBoostNbPoint", 0, true));
								}
							}
						}
					}
				}
			}
			if ((flags & ReplayFlags.Lighting) != 0)
			{
				for (int o = 0; o < 4; o++)
				{
					global::PlayerController player3 = global::CGameTe.Court.Players[o];
					// A Soul of 0 means an empty slot, and the sections below skip it. Humans add
					// their AutoPos and Level after Rate and ChargeLevel.
					if ((byte)player3.Car.Soul != 0)
					{
						demoFile.duo(player3.Rate);
						demoFile.duo(player3.ChargeLevel);
						if (player3.Car.Soul == global::SoulKind.Human)
						{
							demoFile.dup((byte)(int)player3.Car.AutoPos);
							demoFile.duq((sbyte)player3.Car.Level);
						}
					}
				}
			}
			if ((flags & ReplayFlags.Action) != 0)
			{
				demoFile.duj(RecordedAction);
			}
			if ((flags & ReplayFlags.Positions) != 0)
			{
				demoFile.duo(Ball.x);
				demoFile.duo(Ball.y);
				demoFile.duo(Ball.z);
				for (int p = 0; p < 4; p++)
				{
					global::PlayerController player4 = Players[p];
					if ((byte)player4.Car.Soul != 0)
					{
						demoFile.duo(player4.PosX);
						demoFile.duo(player4.PosY);
						demoFile.duo(player4.PosZ);
					}
				}
			}
			if ((flags & ReplayFlags.Angles) != 0)
			{
				for (int q = 0; q < 4; q++)
				{
					global::PlayerController player5 = Players[q];
					// Only active players with IsRetired set are written. ReadFrame uses the same
					// test, so both sides agree on the entry count.
					if ((byte)player5.Car.Soul != 0 && player5.Car.IsRetired)
					{
						demoFile.duo(player5.fatigue);
						demoFile.duo(player5.ReferenceHeight);
					}
				}
			}
			if ((flags & ReplayFlags.Tables) != 0)
			{
				for (int r = 0; r < 4; r++)
				{
					global::PlayerController player6 = Players[r];
					if ((byte)player6.Car.Soul == 0)
					{
						continue;
					}
					for (int s = 0; s < 4; s++)
					{
						demoFile.duj(player6.fvi[s]);
					}
					for (int t = 0; t < 2; t++)
					{
						demoFile.duj(player6.LevelTable[t]);
						demoFile.duj(player6.fvk[t]);
					}
					// Levels is set together with Tables by ActionStage, so each active player's
					// Level byte follows that player's tables.
					if ((flags & ReplayFlags.Levels) != 0)
					{
						demoFile.duq(player6.Car.Level);
					}
				}
			}
			// This tests PendingCheat directly rather than the Cheat flag. Both are set under the
			// same condition when the frame is built.
			if (PendingCheat != global::CheatFlags.None)
			{
				demoFile.duh((short)PendingCheat);
			}
			if (global::NetBase.kio == global::NetBase.EStatus.kik && (flags & ReplayFlags.Levels) != 0)
			{
				// Scales a 0..1 ratio to a byte. Using 255.99 makes 1.0 give 255, not 256, while
				// 0.5 gives 127.
				demoFile.duq((sbyte)(global::PeerSync.ComputeRatio() * 255.99f));
			}
			// The full state block (action fields, anims, clock, timers and the three
			// random-generator words) is written only on stage frames that carry no recorded
			// action.
			if ((flags & ReplayFlags.Action) == 0 && ActionStage != 0)
			{
				for (int u = 0; u < 7; u++)
				{
					demoFile.duj(PlayerStates[u]);
				}
				for (int v = 0; v < 4; v++)
				{
					global::PlayerController player7 = Players[v];
					if ((byte)player7.Car.Soul != 0)
					{
						demoFile.duq((sbyte)player7.PendingAnim);
					}
				}
				demoFile.duo(global::CGameTe.dao);
				demoFile.duj(ServeTimer);
				if (global::NetBase.kio == global::NetBase.EStatus.kik)
				{
					demoFile.duj(NextPointTime);
				}
				demoFile.duj((int)global::CGameSys.m_Random.ika);
				demoFile.duj((int)global::CGameSys.m_Random.ikb);
				demoFile.duj((int)global::CGameSys.m_Random.ikc);
				// With LogLevel 2 or more, the stream is flushed after each state block.
				if ((int)global::CGameTe.LogLevel >= 2)
				{
					demoFile.Flush();
				}
			}
			// Clears the one-shot inputs so the next frame starts without flags. GiveUpTeam is not
			// cleared here.
			PendingCheat = global::CheatFlags.None;
			RecordedAction = -1;
			ActionStage = 0;
			AllowServe = false;
			if (GiveUpTeam != -1 && !a)
			{
				global::CGameSys.m_pCurrent.OnMatchEnd();
			}
		}

		/// <summary>
		/// With CallIndex 0 the program is asked to exit. Otherwise team 1's forfeit is applied,
		/// unless aes already shows the match was abandoned or disconnected.
		/// </summary>
		internal void EndDemo()
		{
			UnityEngine.Debug.LogFormat("--- Demo '{0}' ended ---", new object[] { global::CGameSys.m_DemoName });
			if (CallIndex == 0)
			{
				global::Localizer.ExitRequested = true;
			}
			else if (aes != global::Difficulty2.Abandoned && aes != global::Difficulty2.Disconnected)
			{
				Forfeit(1, true);
			}
			global::CGameSys.m_DemoMode = global::DemoMode.Finished;
		}

		/// <summary>
		/// Clamps to 0..1, scales to 0..255, adds FixedConst.hlg and truncates. The result is
		/// always one of 256 steps k/255.
		/// </summary>
		internal static global::Fixed QuantizeValue(global::Fixed a)
		{
			int num = (int)(global::MathUtil.Saturate(a) * 255 + global::FixedConst.hlg);
			return new global::Fixed(num) / 255;
		}

		internal void ReadFrame(bool a = false)
		{
			global::SaveStream demoFile = global::CGameSys.m_pDemoFile;
			// FrameFlags and CourtSide describe the frame being read and are set outside this
			// method.
			if ((FrameFlags & ReplayFlags.Positions) != 0)
			{
				// Demos older than version 3 still store ball coordinates. They are read and
				// dropped so the stream stays aligned.
				if ((int)DemoVersion < 3)
				{
					demoFile.ReadLong();
					demoFile.ReadLong();
					demoFile.ReadLong();
				}
				else
				{
					this.ApplyDemoValue(demoFile.ReadLong(), ref Ball.cyr.x);
					this.ApplyDemoValue(demoFile.ReadLong(), ref Ball.cyr.y);
					this.ApplyDemoValue(demoFile.ReadLong(), ref Ball.cyr.z);
				}
				for (int i = 0; i < 4; i++)
				{
					global::PlayerController player = Players[i];
					if ((byte)player.Car.Soul != 0)
					{
						this.ApplyDemoValue(demoFile.ReadLong(), ref player.CarPosition.x);
						this.ApplyDemoValue(demoFile.ReadLong(), ref player.CarPosition.y);
						this.ApplyDemoValue(demoFile.ReadLong(), ref player.CarPosition.z);
					}
				}
			}
			if ((FrameFlags & ReplayFlags.Angles) != 0)
			{
				for (int j = 0; j < 4; j++)
				{
					global::PlayerController player2 = Players[j];
					if ((byte)player2.Car.Soul != 0 && player2.Car.IsRetired)
					{
						// In IsLetServe mode the values are taken as they are and their quantized
						// copies are updated. Otherwise they go through ApplyDemoValue with
						// changeAngle, which always overwrites them.
						if (IsLetServe)
						{
							player2.fatigue = demoFile.dtx();
							player2.ReferenceHeight = demoFile.dtx();
							player2.QuantizedFatigue = QuantizeValue(player2.fatigue);
							player2.QuantizedHeight = QuantizeValue(player2.ReferenceHeight);
						}
						else
						{
							this.ApplyDemoValue(demoFile.ReadLong(), ref player2.fatigue, changeAngle: true);
							this.ApplyDemoValue(demoFile.ReadLong(), ref player2.ReferenceHeight, changeAngle: true);
						}
					}
				}
				FaultTimer = GuardPressure;
			}
			if ((FrameFlags & ReplayFlags.Tables) != 0)
			{
				for (int l = 0; l < 4; l++)
				{
					global::PlayerController player3 = Players[l];
					if ((byte)player3.Car.Soul == 0)
					{
						continue;
					}
					for (int m = 0; m < 4; m++)
					{
						player3.fvi[m] = demoFile.dts();
					}
					for (int n = 0; n < 2; n++)
					{
						player3.LevelTable[n] = demoFile.dts();
						player3.fvk[n] = demoFile.dts();
					}
					// dtz runs only when Levels is set, and it comes before the CurrentGame test,
					// so the level byte is always consumed. It is compared only when CurrentGame
					// is -1.
					if ((FrameFlags & ReplayFlags.Levels) != 0 && demoFile.dtz() != player3.Car.Level && CurrentGame == -1)
					{
						global::Assert.IsTrue(false, string.Empty);
					}
				}
			}
			if ((FrameFlags & ReplayFlags.Cheat) != 0)
			{
				PendingCheat = (global::CheatFlags)demoFile.dtq();
			}
			// This ratio byte is read and thrown away so the stream stays aligned.
			if (IsLetServe && (FrameFlags & ReplayFlags.Levels) != 0)
			{
				demoFile.dtz();
			}
			// GiveUpFirst, written for GiveUpTeam 0, calls Forfeit(1); GiveUpSecond calls
			// Forfeit(0).
			if ((FrameFlags & ReplayFlags.GiveUpFirst) != 0)
			{
				Forfeit(1, true);
			}
			else if ((FrameFlags & ReplayFlags.GiveUpSecond) != 0)
			{
				Forfeit(0, true);
			}
			if (PendingCheat != global::CheatFlags.None)
			{
				string text = null;
				// Each known cheat value is replayed as its command text through CheatBuffer. An
				// unknown value asserts and is dropped.
				switch (PendingCheat)
				{
					case global::CheatFlags.CheatAll:
						text = "mtall";
						break;
					case global::CheatFlags.CheatRun:
						text = "mtrun";
						break;
					case global::CheatFlags.CheatWin:
						text = "mtwin";
						break;
					case global::CheatFlags.CheatBozo:
						text = "mtbozo";
						break;
					case global::CheatFlags.CheatKill:
						text = "mtkil";
						break;
					default:
						global::Assert.IsTrue(false, string.Empty);
						break;
				}
				if (text != null)
				{
					CheatBuffer = text;
					ProcessCheatCode(true);
				}
				PendingCheat = global::CheatFlags.None;
			}
			if (CourtSide != 0)
			{
				for (int num = 0; num < 7; num++)
				{
					PlayerStates[num] = demoFile.dts();
				}
				for (int num2 = 0; num2 < 4; num2++)
				{
					global::PlayerController player4 = Players[num2];
					if ((byte)player4.Car.Soul != 0)
					{
						global::AnimState anim = (global::AnimState)demoFile.dtz();
						global::Assert.IsTrue(global::CGameTe.SkipDesyncChecks || player4.PendingAnim == anim, string.Empty);
						// Whether the check passed or not, the recorded anim is clamped to 0..49
						// before it is stored.
						player4.PendingAnim = (global::AnimState)Mathf.Clamp((int)anim, 0, 49);
					}
				}
				// Set when the recorded stage differs from the current one. The clock and
				// random-state checks are then skipped, and the recorded values are still taken
				// over.
				bool flag = false;
				global::Assert.IsTrue(global::CGameTe.SkipDesyncChecks || CourtSide == ActionStage || ActionStage == -1, string.Empty);
				if (CourtSide != ActionStage)
				{
					flag = true;
				}
				global::Fixed clock = new global::Fixed(demoFile.ReadLong());
				int num3 = demoFile.dts();
				global::Assert.IsTrue(flag || global::CGameTe.SkipDesyncChecks || (global::CGameTe.dao == clock && ServeTimer == num3), string.Empty);
				global::CGameTe.dao = clock;
				ServeTimer = num3;
				if (CourtSide != ActionStage)
				{
					// When the stage did not match, Debugger is called with the recorded stage
					// minus 1, the inverse of SetStage.
					this.Debugger(CourtSide - 1, true);
				}
				if (IsLetServe)
				{
					global::PeerSync.TickCounter = 0;
					GamesLeft = 0;
					int num4 = demoFile.dts();
					global::Assert.IsTrue(global::CGameTe.SkipDesyncChecks || num4 == NextPointTime, string.Empty);
					NextPointTime = num4;
				}
				uint stateA = (uint)demoFile.dts();
				uint stateB = (uint)demoFile.dts();
				uint stateC = (uint)demoFile.dts();
				// Every desync check below can be bypassed with SkipDesyncChecks. Either way, the
				// recorded values then replace the live ones.
				global::Assert.IsTrue(flag || global::CGameTe.SkipDesyncChecks || (global::CGameSys.m_Random.ika == stateA && global::CGameSys.m_Random.ikb == stateB && global::CGameSys.m_Random.ikc == stateC), string.Empty);
				global::CGameSys.m_Random.ika = stateA;
				global::CGameSys.m_Random.ikb = stateB;
				global::CGameSys.m_Random.ikc = stateC;
			}
			else if (CourtSide != ActionStage && !a)
			{
				// -1 marks the stage as unknown, which the stage assertion in a nested read
				// accepts.
				ActionStage = -1;
				while (NextDemoFrame())
				{
					ReadFrame(a: true);
					if (CourtSide != 0)
					{
						break;
					}
				}
			}
			// The stage is consumed once per read, including nested reads.
			ActionStage = 0;
		}

		/// <summary>
		/// Bit 2 of LastHitter checks the recorded raw value against the live one. Bit 1, or
		/// changeAngle, makes the recorded value overwrite it.
		/// </summary>
		internal void ApplyDemoValue(long a, ref global::Fixed b, bool changeAngle = false)
		{
			if ((LastHitter & 2) != 0)
			{
				global::Assert.IsTrue(a == b.vu, string.Empty);
			}
			if ((LastHitter & 1) != 0 || changeAngle)
			{
				b.vu = a;
			}
		}

		internal void SetStage(int a)
		{
			// The stored stage is offset by one, so 0 stays reserved for "no stage". SetStage(0)
			// stores 1.
			ActionStage = a + 1;
		}

		internal void QueueEvent(string a, int b, int c)
		{
			// When Cheered is set, the event goes to the court held by CGameTe.
			if (Cheered)
			{
				global::CGameTe.Court.QueueEvent(a, b, c);
			}
			else
			{
				// While CooldownEnd is positive, new events are dropped. Otherwise the cooldown is
				// set to 90 past the current clock and the parameters are stored.
				if (CooldownEnd > 0)
				{
					return;
				}
				CooldownEnd = global::CGameTe.dao + 90;
				EventParamA = b;
				EventParamB = c;
			}
		}

		internal global::ActionCode RequestAction(int a, bool b, global::ActionCode c, int d = -10000, bool e = true, int f = 0, int g = -1, float h = 1f)
		{
			if (Cheered)
			{
				if (a != -1)
				{
					global::PlayerController player = Players[a];
					// A locked player can still ask for a swing only when CanSwing is set. Any
					// other request needs no pending actions.
					if (player.IsLocked)
					{
						if (b)
						{
							if (!player.CanSwing)
							{
								return global::ActionCode.Blocked;
							}
						}
						else if (player.PendingActions != 0)
						{
							return global::ActionCode.Blocked;
						}
					}
				}
				return global::CGameTe.Court.RequestAction(a, b, c, d, e, f, g, h);
			}
			global::ShotState slot = null;
			if (global::CGameTe.exz.Cheered)
			{
				// The low 5 bits choose one of 32 slot banks. The owner uses exz's counter, others
				// use this court's counter.
				int num = (IsLocalOwner ? global::CGameTe.exz.FaultCooldown : FaultCooldown) & 0x1F;
				global::ShotState[] array = ((a != -1) ? Players[a].tm[num] : CourtSurfaces[num]);
				int num2 = 0;
				// Each bank has two slots. The first empty one claims the action, and an action
				// already in a slot is refused as a duplicate.
				while (num2 < 2)
				{
					global::ShotState slot2 = array[num2];
					if (slot2.CurrentAction == global::ActionCode.None)
					{
						slot2.CurrentAction = c;
						slot = slot2;
						break;
					}
					if (slot2.CurrentAction == c)
					{
						if (!IsLocalOwner)
						{
							global::CGameTe.Audio.Retrigger(slot2.QueuedAction, d, slot2.Phase, h);
						}
						return global::ActionCode.Blocked;
					}
					num2++;
				}
				// Both slots held other actions. After the assertion, the action still plays, with
				// no slot record.
				global::Assert.IsTrue(num2 != 2, string.Empty);
			}
			c = global::CGameTe.PlayAction(c, d, e, f, g, h, null);
			if (slot != null)
			{
				slot.QueuedAction = c;
				// The slot keeps the returned code and the frame number, which a later duplicate
				// request passes to Audio.Retrigger.
				slot.Phase = global::CGameTe.FrameCount;
			}
			return c;
		}

		internal global::ActionCode ResolveAction(global::ActionCode a, string b = null)
		{
			float num = 1f;
			// Codes 13..16 and 44..46 are played at CourtScale instead of 1.
			if (((int)a >= 13 && (int)a <= 16) || ((int)a >= 44 && (int)a <= 46))
			{
				num = CourtScale;
			}
			if ((object)ActionScript != null)
			{
				int num2 = -3;
				// The script sees the code shifted by -3, and its answer is shifted back. For
				// example, code 20 is sent as 17, and an answer of 10 becomes code 13.
				ActionScript.Params.fpl((int)a + num2, 0);
				ActionScript.Params.SetString(1, b ?? "-1");
				// Both outputs are preset to -2, so a negative result means the script made no
				// replacement.
				InfoIniEntry.cjx(-2.0);
				ServeIniEntry.cjx(-2.0);
				ActionScript.OnEnter(false);
				int num3 = InfoIniEntry.cju();
				if (num3 >= 0)
				{
					a = (global::ActionCode)(num3 - num2);
					string text = ServeIniEntry.GetString();
					if (text != "-1")
					{
						b = text;
					}
				}
			}
			// When PrevPrevPlayer is odd, only the serve sides can swap, and the Strokes swap is
			// not checked.
			if ((PrevPrevPlayer & 1) != 0)
			{
				if ((SwapFlags & SwapMode.Serve) != 0)
				{
					switch (a)
					{
						case global::ActionCode.ServeLeft:
							a = global::ActionCode.ServeRight;
							break;
						case global::ActionCode.ServeRight:
							a = global::ActionCode.ServeLeft;
							break;
					}
				}
			}
			else if ((SwapFlags & SwapMode.Strokes) != 0)
			{
				switch (a)
				{
					case global::ActionCode.SwipeLeft:
						a = global::ActionCode.SwipeRight;
						break;
					case global::ActionCode.SwipeRight:
						a = global::ActionCode.SwipeLeft;
						break;
					case global::ActionCode.LobLeft:
						a = global::ActionCode.LobRight;
						break;
					case global::ActionCode.LobRight:
						a = global::ActionCode.LobLeft;
						break;
					case global::ActionCode.DropLeft:
						a = global::ActionCode.DropRight;
						break;
					case global::ActionCode.DropRight:
						a = global::ActionCode.DropLeft;
						break;
				}
			}
			return global::CGameTe.PlayAction(a, 0, true, 0, -1, num, b);
		}

		/// <summary>
		/// The seven PlayerStates values written here are the action fields that WriteFrame records
		/// in its state block.
		/// </summary>
		internal void RecordAction(global::PlayerController a, int b, global::ActionKind c, int d = -1, int e = 1, int f = 0, int g = 0, bool h = false)
		{
			if (a != null)
			{
				PlayerStates[0] = a.ActiveSide;
				PlayerStates[1] = b;
				PlayerStates[2] = d;
				PlayerStates[3] = (int)c;
				PlayerStates[4] = f;
				PlayerStates[5] = g;
				PlayerStates[6] = (h ? 1 : 0);
				BallOffset = Ball.biv.cnq() * global::FixedConst.cyi(36);
				a.LastAttemptTime = global::CGameTe.dao;
			}
			// Applies e to the counter picked by the current PlayerStates. With a null player it
			// reuses the last stored side and row.
			Players[PlayerStates[0]].Car.Matrix[PlayerStates[1]][0] += e;
			LastActionTick = global::CGameTe.dao;
		}

		internal void ResetAction()
		{
			// Passes -1 to take back one count from the counter of the last recorded action,
			// unless PlayerStates has since been loaded by ReadFrame.
			this.RecordAction(null, 0, global::ActionKind.None, -1, -1);
		}

		internal void PublishStats(bool update = false)
		{
			// Index 5 holds the match totals. It is rebuilt from sets 0..4: value 5 keeps the
			// maximum, and every other value is summed.
			BallStates[5][0].Reset4();
			BallStates[5][1].Reset4();
			for (int i = 0; i < 5; i++)
			{
				for (int j = 0; j < 2; j++)
				{
					for (int k = 0; k < 35; k++)
					{
						if (k == 5)
						{
							BallStates[5][j].Values[k] = global::MathUtil.Max(BallStates[5][j].Values[k], BallStates[i][j].Values[k]);
						}
						else
						{
							BallStates[5][j].Values[k] += BallStates[i][j].Values[k];
						}
					}
				}
				// 49 is '1', so sets 0..4 export to the sections Set1..Set5, each with the
				// opponent's stats.
				string a = "StatTeam1Set" + (char)(49 + i);
				BallStates[i][0].Export(a, BallStates[i][1]);
				a = "StatTeam2Set" + (char)(49 + i);
				BallStates[i][1].Export(a, BallStates[i][0]);
			}
			global::Telemetry.SaveStore.SetDouble("Intern", "CurrentSet", CurrentSet2 + 1);
			global::Telemetry.SaveStore.SetDouble("StatTeam1Set0", "Serv", (PrevPrevPlayer & 1) != 0 ? (-1.0) : 0.0);
			global::Telemetry.SaveStore.SetDouble("StatTeam2Set0", "Serv", (PrevPrevPlayer & 1) != 0 ? 0.0 : (-1.0));
			if (aes != global::Difficulty2.Abandoned && aes != global::Difficulty2.Disconnected)
			{
				// These are skipped for abandoned or disconnected matches, which keeps the timings
				// stored earlier.
				ElapsedSeconds[CurrentSet2] = ((global::CGameTe.dao - ServeTimer) / 1000).ToInt();
				ElapsedSeconds[5] = (global::CGameTe.dao / 1000).ToInt();
				BonusSeconds[CurrentSet2] = ExtraMinutes - ClockOffset;
				BonusSeconds[5] = ExtraMinutes;
			}
			BallStates[5][0].Export("StatTeam1Set0", BallStates[5][1]);
			BallStates[5][1].Export("StatTeam2Set0", BallStates[5][0]);
			string text = string.Empty;
			for (int j = 0; j <= CurrentSet2; j++)
			{
				string key = "StatTeam1Set" + (char)(49 + j);
				string text2 = global::Localizer.Resolve(key);
				string text3;
				// The tiebreak figure is shown in brackets, taken from team 0 first, for example
				// "7/6(5)".
				if (PenaltyTable[j][0] != -1)
				{
					text3 = $"{SetScores[j][0]:D}/{SetScores[j][1]:D}({PenaltyTable[j][0]:D})";
				}
				else if (PenaltyTable[j][1] != -1)
				{
					text3 = $"{SetScores[j][0]:D}/{SetScores[j][1]:D}({PenaltyTable[j][1]:D})";
				}
				else
				{
					text3 = $"{SetScores[j][0]:D}/{SetScores[j][1]:D}";
				}
				if (j != 0)
				{
					text += " ";
				}
				text += text3;
				global::Telemetry.SaveStore.SetString(text2, "PrScore", text3);
				int num = ElapsedSeconds[j];
				if (global::CGameTe.ShowExtraTime.cjv())
				{
					num += BonusSeconds[j];
				}
				// Formats seconds as h:mm'ss. For example, 3725 gives "1:02'05".
				text3 = $"{num / 3600:D}:{num / 60 % 60:D2}'{num % 60:D2}";
				global::Telemetry.SaveStore.SetString(text2, "PrTime", text3);
				global::Telemetry.SaveStore.SetDouble(text2, "PrTimeMin", num / 60);
				for (int k = 0; k < 2; k++)
				{
					global::Telemetry.SaveStore.SetDouble(text2, "Score", SetScores[j][k]);
					if (j == CurrentSet2 && k == GiveUpTeam)
					{
						global::Telemetry.SaveStore.SetString(text2, "ScoreSmall", global::Localizer.ddo("EOM_Retired"));
					}
					else if (PenaltyTable[j][k] != -1)
					{
						global::Telemetry.SaveStore.SetDouble(text2, "ScoreSmall", PenaltyTable[j][k]);
					}
					else
					{
						global::Telemetry.SaveStore.SetDouble(text2, "ScoreSmall", -1.0);
					}
					if (k == 0)
					{
						// After team 1's entry, the same pass switches to team 2's section for
						// k=1.
						key = "StatTeam2Set" + (char)(49 + j);
						text2 = global::Localizer.Resolve(key);
					}
				}
			}
			for (int j = 0; j < 2; j++)
			{
				string a = "StatTeam" + (char)(49 + j);
				string text4 = global::Localizer.Resolve(a);
				// (j != 0) XOR IsHost picks the local ranking or the opponent's stored values. On
				// the host, team 1 (j=0) reads the local OnlineRanking.
				global::Telemetry.SaveStore.SetDouble(text4, "EloLevel", (((j != 0) ^ global::NetBase.IsHost) ? global::Telemetry.SaveStore.GetInt("OnlineRanking", "Level", 0, true) : global::Telemetry.SaveStore.GetInt("NW_Intern", "OtherLevel", 0, true)));
				global::Telemetry.SaveStore.SetDouble(text4, "Elo", (((j != 0) ^ global::NetBase.IsHost) ? global::Telemetry.SaveStore.GetInt("OnlineRanking", "Elo", 1000, true) : global::Telemetry.SaveStore.GetInt("NW_Intern", "OtherELO", 0, true)));
				global::Telemetry.SaveStore.SetString(text4, "EloNbGame", ((j != 0) ^ global::NetBase.IsHost) ? global::Telemetry.SaveStore.GetString("OnlineRanking", "NbGame", string.Empty) : global::Telemetry.SaveStore.GetString("NW_Intern", "OtherNbGameELO", string.Empty));
				global::Telemetry.SaveStore.SetDouble(text4, "NbSet", DoubleFaults[j]);
			}
			global::Telemetry.SaveStore.SetString("StatTeam1Set0", "PrScore", text);
			int num2 = ElapsedSeconds[5];
			if (global::CGameTe.ShowExtraTime.cjv())
			{
				num2 += BonusSeconds[5];
			}
			string text5 = $"{num2 / 3600:D}:{num2 / 60 % 60:D2}'{num2 % 60:D2}";
			global::Telemetry.SaveStore.SetString("StatTeam1Set0", "PrTime", text5);
			global::Telemetry.SaveStore.SetDouble("StatTeam1Set0", "GiveUp", GiveUpTeam);
			int slot = 0;
			int num3 = 0;
			for (; slot < 4; slot++)
			{
				if ((byte)Players[slot].Car.Soul != 0)
				{
					// Active players are numbered in order as p1, p2, and so on, skipping empty
					// slots.
					string key2 = "InGame_p" + (char)(num3 + 49);
					Players[slot].WriteStats(global::Localizer.Resolve(key2), global::StatOptions.Summary, true);
					num3++;
				}
			}
			global::Telemetry.SaveStore.SetDouble("Intern", "NbStatPlayer", num3);
			global::Telemetry.SaveStore.SetString("Intern", "SectionMode", "InGame");
			if (!update)
			{
				return;
			}
			int num4 = SetScores[CurrentSet2][0] + SetScores[CurrentSet2][1];
			// The history holds up to 8 entries, so HistoryCount is at least 1 from here on and
			// the divisor below is never zero.
			HistoryCount = Mathf.Min(HistoryCount + 1, 8);
			for (int j = 0; j < 7; j++)
			{
				for (int k = 0; k < 2; k++)
				{
					// Shifts the entries toward the old end, copying from the back first so that
					// no entry is overwritten before it is copied.
					BallStatesAlt[8 - j - 1][k].CopyFrom(BallStatesAlt[8 - j - 2][k]);
				}
			}
			for (int k = 0; k < 2; k++)
			{
				global::Fixed a2 = default(global::Fixed);
				AverageStats[k].Reset4();
				// With one point played, the whole set so far is the newest entry. Otherwise the
				// entry is the change since BaselineStats. When no points are played yet, the
				// previous set is used, and zeros are used if there is none.
				if (num4 == 1)
				{
					BallStatesAlt[0][k].CopyFrom(BallStates[CurrentSet2][k]);
				}
				else
				{
					int num5 = CurrentSet2;
					if (num4 == 0)
					{
						num5--;
					}
					if (num5 >= 0)
					{
						for (int l = 0; l < 35; l++)
						{
							BallStatesAlt[0][k].Values[l] = BallStates[num5][k].Values[l] - BaselineStats[k].Values[l];
						}
					}
					else
					{
						BallState[] array = BallStatesAlt[0];
						foreach (BallState b2 in array)
						{
							b2.Reset4();
						}
					}
				}
				BaselineStats[k].CopyFrom(BallStates[CurrentSet2][k]);
				for (int m = 0; m < HistoryCount; m++)
				{
					// The weights fall from 16 for the newest entry. With three entries, the
					// weights 16, 15 and 14 add up to 45.
					global::Fixed x = (global::Fixed)(16 - m);
					for (int l = 0; l < 35; l++)
					{
						AverageStats[k].Values[l] += BallStatesAlt[m][k].Values[l] * x;
					}
					a2 += x;
				}
				for (int l = 0; l < 35; l++)
				{
					AverageStats[k].Values[l] /= a2;
				}
			}
		}

		internal void WritePlayerStats()
		{
			// Nothing is written without a CourtKey, or while a demo is playing or has finished.
			if (CourtKey.Length == 0 || global::CGameSys.m_DemoMode == global::DemoMode.Play || global::CGameSys.m_DemoMode == global::DemoMode.Finished)
			{
				return;
			}
			for (int num = 0; num < global::CGameSys.m_MaxPlayers; num++)
			{
				global::PlayerController player = Players[num];
				if ((byte)player.Car.Soul == 0)
				{
					continue;
				}
				int num2 = num;
				bool flag = false;
				if (global::CGameTe.OnlineStartTime != -1f)
				{
					// In this mode the host writes slots 0 and 1, and the other side writes only
					// slot 2, as index 0.
					if ((ActiveSlot & 4) != 0)
					{
						if ((num != 2) ^ global::NetBase.IsHost)
						{
							continue;
						}
						if (global::NetBase.IsHost && num >= 2)
						{
							break;
						}
						if (!global::NetBase.IsHost)
						{
							num2 -= 2;
						}
						flag = true;
					}
					else
					{
						// The host keeps slots 0 and 2, and the other side keeps slots 1 and 3,
						// shifted down to 0 and 2.
						if (((uint)num + (global::NetBase.IsHost ? 1u : 0u)) % 2u == 0)
						{
							continue;
						}
						num2 -= ((!global::NetBase.IsHost) ? 1 : 0);
						flag = true;
					}
				}
				global::CoachData.PlayerState.PlayerRecord record = player.Car;
				// Column 0 holds the match value and column 1 the running total. For example, a
				// distance of 2500 adds 3.
				record.Dist[1] += record.Dist[0] / 1000 + 1;
				record.Ace[1] += record.Ace[0];
				for (int i = 0; i < 7; i++)
				{
					record.Matrix[i][1] += record.Matrix[i][0];
					record.Matrix[i][3] += record.Matrix[i][2];
					record.Matrix[i][5] += record.Matrix[i][4];
				}
				string text = CourtKey + "_p";
				if (AutoAdjustScores)
				{
					// Only human tour players are written. Their match record is added into the
					// profile, which is written under the key for their Fitness.
					if (!global::CGame.Saves.IsHuman(player.fso.TourNum))
					{
						continue;
					}
					global::PlayerState state = global::CGame.Saves.GetPlayer(player.fso.TourNum);
					global::CoachData.PlayerState coachState = global::CGame.Saves.GetTourDraw(state);
					global::ArrayUtil.Add(coachState.Profile.Matrix, record.Matrix);
					global::ArrayUtil.Add(coachState.Profile.Dist, record.Dist);
					global::ArrayUtil.Add(coachState.Profile.Ace, record.Ace);
					text += (char)(49 + state.Fitness);
					coachState.Profile.WriteStats(global::Localizer.Resolve(text), global::StatOptions.Career);
				}
				else
				{
					text += (char)(num2 + 49);
					global::Fixed rate = player.Rate;
					global::Fixed chargeLevel = player.ChargeLevel;
					// Rate and ChargeLevel are swapped for the class defaults only while the stats
					// are written, then put back.
					player.Rate = global::PlayerController.fqf;
					player.ChargeLevel = global::PlayerController.fqg;
					player.WriteStats(global::Localizer.Resolve(text), global::StatOptions.Career, flag);
					player.Rate = rate;
					player.ChargeLevel = chargeLevel;
				}
			}
		}

		internal static void WriteMatchLogHeader(global::SaveStream a, string b = "Ini/MatchLog-Header.html")
		{
			// A header that cannot be loaded is only logged, and nothing is written to the stream.
			string text = global::SaveStream.drb(b);
			if (text != null)
			{
				a.WriteText(text);
			}
			else
			{
				UnityEngine.Debug.LogWarningFormat("Can't find '{0}'", new object[] { b });
			}
		}
	}
}
