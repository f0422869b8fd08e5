/*
 * Writes an HTML match log entry for a finished match and drives the court's per-frame actor work:
 * animation tracks for players and crowd, the guide line drawn along the ball's path, camera sway
 * and object visibility. WriteMatchLog builds one paragraph and one statistics table per call,
 * reopening the log file so the entry goes in just before the closing footer. SetAnimation,
 * UpdateActors and UpdateCrowdSpeed share the Animators array: slots 0–9 are actors and 10–17 are
 * crowd tracks. UpdateAnimators then pushes those tracks to the scene animators, and
 * SyncCrowdPoses copies bone rotations from the crowd templates to visible spectators.
 */
using UnityEngine;
using UnityEngine.Rendering;
using System.IO;
using System;

namespace n
{
	// Class of a court (real, ghost or training), with players, balls ...

	partial class CCourt
	{
		// Save match log for a court

		public void WriteMatchLog(DemoMode a)
		{
			string							fileName, key, path;
			LogWriter						writer = null;
			int								i, side;
			// The side picked here is listed first in the names and in every set score, then
			// "ResultDefeated", then the other side; second is always the opposite side.
			int								first = DoubleFaults[0] == HomeSide ? 0 : 1;
			int								second = first ^ 1;
			TournamentData					data = CGame.Saves;
			bool							tournament = data.cqj != TournamentData.ClipSet.cam;

			// Nothing is logged when the first set is 0/0 and no later set has started.
			if (SetScores[0][0] + SetScores[0][1] + CurrentSet2 == 0)
				return;

			// In demo modes dvg and dvh a log is written only when the Record/LogMatch setting is
			// on.
			if (a == DemoMode.dvg || a == DemoMode.dvh)
			{
				if (Telemetry.SaveStore.GetBool("Record", "LogMatch", false) == false)
					return;
			}

			int								tableId = (int)Telemetry.dkf();

			path = CGameTe.GetMatchLogPath(tournament, out int fileIndex, false);
			writer = SaveStream.drl(path, FileAccess.ReadWrite, true);

			// A null result means the file could not be opened, so it is created and given the
			// HTML header; an existing file instead gets its write position moved back over the
			// footer, so this entry replaces it and the footer is written again at the end.
			if (writer == null)
			{
				writer = SaveStream.Create(path, true);
				if (writer == null)
				{
					Debug.LogWarningFormat("Warning: can't create MatchLog '{0}'\n", path);

					return;
				}

				WriteMatchLogHeader(writer, "Ini/MatchLog-Header.html");
			}
			else
				((SaveStream)writer).dte(-Mathf.Min((int)((SaveStream)writer).dtg(), HtmlFooter.Length), SeekOrigin.End);

			WriteFormatted(writer, "<p><input type=\"checkbox\" onClick=\"SetVis(this, '{0}')\">", tableId);

			string							levelKey;

			// Tournament names carry the ranking position plus one, taken from the doubles or
			// singles competition according to PlayerActive[0].
			if (tournament)
			{
				// PlayerActive[side] marks a side with a partner in slot side + 2, written as
				// "name (rank) & partner (rank)".
				int							doubles = PlayerActive[0] ? 1 : 0;
				int							category = Telemetry.SaveStore.GetInt("WT_Intern", "TrnCat", 0, true);
				TournamentData.CategoryInfo	info = CGame.Saves.Categories[category];

				for (i = 0; i < 2; ++i)
				{
					side = i ^ first;
					PlayerController		player = Players[side];
					int						rank = data.GetPlayer(player.fso.TourNum).Compet[doubles].Rank[(sbyte)info.Tour][0].Pos + 1;

					if (PlayerActive[side])
					{
						int					partnerRank = data.GetPlayer(Players[side + 2].fso.TourNum).Compet[doubles].Rank[(sbyte)info.Tour][0].Pos + 1;
						WriteFormatted(writer, "{0} ({1}) & {2} ({3}) ", player.fso.Name, rank, Players[side + 2].fso.Name, partnerRank);
					}
					else if (player.Car.Soul == SoulKind.Computer)
					{
						if (player.staminaState >= 0 && Telemetry.SaveStore.GetBool("WT_FormOfDay", "Active", false))
						{
							// With form-of-day on, the computer's level adds Aggression; the whole
							// part picks the level text and the fraction, scaled to tenths and
							// taken from 10, follows it, then the stamina as a percentage.
							Fixed			level = player.Car.Level + player.Aggression;
							Fixed			fraction = level - (int)level;
							// The key's digit is the character code 54 minus the level, so level 2
							// gives code 52 and key "Level04".
							levelKey = "Level0" + (char)(54 - (int)level);
							WriteFormatted(writer, "{0} (#{1} - {2}-{3} {4:0.0}%) ", player.fso.Name, rank, Localizer.ddo(levelKey, true, false), 10 - (int)(fraction * 10 + FixedConst.cyk(50)), player.staminaState.ToFloat() * 100f);
						}
						else
						{
							levelKey = "Level0" + (char)(54 - player.Car.Level);
							WriteFormatted(writer, "{0} ({1} - {2}-{3}) ", player.fso.Name, rank, Localizer.ddo(levelKey, true, false), 10 - (int)(player.Car.PrecisionScale * 10 + 0.5f));
						}
					}
					else if (player.staminaState >= 0 && Telemetry.SaveStore.GetBool("WT_FormOfDay", "Active", false))
						WriteFormatted(writer, "{0} ({1} - {2:0.0}%) ", player.fso.Name, rank, player.staminaState.ToFloat() * 100f);
					else
						WriteFormatted(writer, "{0} ({1}) ", player.fso.Name, rank);

					if (i == 0)
						WriteFormatted(writer, "{0} ", Localizer.ddo("ResultDefeated", true, false));
				}
			}
			else
			{
				for (i = 0; i < 2; ++i)
				{
					side = i ^ first;
					PlayerController		player = Players[side];

					if (PlayerActive[side])
						WriteFormatted(writer, "{0} & {1} ", player.fso.Name, Players[side + 2].fso.Name);
					else if (IsDoublesPair && CGameSys.m_DemoMode != DemoMode.dvg && CGameSys.m_DemoMode != DemoMode.dvh)
					{
						// On the host, side 0 shows the local Elo and side 1 the stored opponent
						// ELO; on a client the XOR swaps them.
						int					elo = (side != 0) ^ NetBase.IsHost ? Telemetry.SaveStore.GetInt("OnlineRanking", "Elo", 0, true) : Telemetry.SaveStore.GetInt("NW_Intern", "OtherELO", 0, true);
						int					eloChange = Telemetry.SaveStore.GetInt("NW_Intern", side != 0 ? "EloChangeT2" : "EloChangeT1", 0, true);
						WriteFormatted(writer, "{0} (ELO: {1} {2:+#;-#;0} ; Crc = {3}) ", player.fso.Name, elo, eloChange, player.ComputeStatsCrc());
					}
					else if (player.Car.Soul == SoulKind.Computer)
					{
						levelKey = "Level0" + (char)(54 - player.Car.Level);
						WriteFormatted(writer, "{0} ({1}-{2}) ", player.fso.Name, Localizer.ddo(levelKey, true, false), 10 - (int)(player.Aggression * 10 + FixedConst.cyk(50)));
					}
					else
						WriteFormatted(writer, "{0} ", player.fso.Name);

					if (i == 0)
						WriteFormatted(writer, "{0} ", Localizer.ddo("ResultDefeated", true, false));
				}
			}

			WriteFormatted(writer, ":");

			// Each set is written as first/second games; a penalty entry other than -1 is shown in
			// parentheses, the first side's entry taking precedence.
			for (i = 0; i < CurrentSet2 + 1; ++i)
			{
				if (PenaltyTable[i][first] != -1)
		            WriteFormatted(writer, " {0}/{1}({2})", SetScores[i][first], SetScores[i][second], PenaltyTable[i][first]);
				else if (PenaltyTable[i][second] != -1)
		            WriteFormatted(writer, " {0}/{1}({2})", SetScores[i][first], SetScores[i][second], PenaltyTable[i][second]);
				else
		            WriteFormatted(writer, " {0}/{1}", SetScores[i][first], SetScores[i][second]);
			}

			if (GiveUpTeam != -1)
				WriteFormatted(writer, "{0}", Localizer.ddo("DB_Retired", true, false));

			if (tournament)
			{
				// Round 0 is shown as round 1 and the key is offset by 2, so round 3 gives
				// "Round05" and the default -1 gives "Round01".
				int							round = Telemetry.SaveStore.GetInt("WT_Intern", "Round", -1, true);
				if (round == 0)
					round = 1;

				key = string.Format("Round{0:D2}", round + 2);
				WriteFormatted(writer, " - {0} - {1}", Localizer.ddo(key, true, false), Telemetry.SaveStore.GetString("WT_Intern", "TrnName", "NoName"));
			}

			// Outside trial mode with a loaded tour, the court number comes from seedMap, with the
			// index capped at 519.
			key = string.Format("Court{0:D2}", CGameSys.m_Trial || (CGameSys.m_pCurrent as CGameTe).m_LoadTour == false ? ActiveGround : data.seedMap[Mathf.Min(519, ActiveGround)]);
			WriteFormatted(writer, " - {0}", Localizer.ddo(key, true, false));

			// Pass 0 writes the elapsed time of slot 5 and pass 1 adds BonusSeconds[5] in
			// parentheses; 3725 seconds is written as "1:02'05".
			for (i = 0; i < 2; ++i)
			{
				int							seconds = ElapsedSeconds[5];
				if (i != 0)
					seconds += BonusSeconds[5];

				key = string.Format("{0:D}:{1:D2}'{2:D2}", seconds / 3600, seconds / 60 % 60, seconds % 60);
				if (i != 0)
					WriteFormatted(writer, " ({0})", key);
				else
					WriteFormatted(writer, " - {0}", key);
			}

			DateTime						now = DateTime.Now;
			WriteFormatted(writer, " - {0:D4}-{1:D2}-{2:D2} {3:D2}:{4:D2}", now.Year, now.Month, now.Day, now.Hour, now.Minute);

			if (tournament)
				WriteFormatted(writer, " ({0} ; {1} {2})", data.Calendar.StartYear, Localizer.ddo("Week", true, false), data.Calendar.Week);

			if (IsDoublesPair)
				WriteFormatted(writer, " [Online]");

			WriteFormatted(writer, "</p>\n");

			WriteTable(writer, tableId, BallStates[5][first], BallStates[5][second]);

			WriteFormatted(writer, "<hr>\n");

			// Training logs roll over once dtg() reaches 1048576: this file gets a link to index +
			// 1, and that file is created complete, with header, a link back, a rule and footer,
			// before this file's own footer is written.
			if (tournament == false && ((SaveStream)writer).dtg() >= 1048576)
			{
				fileName = string.Format("MatchLog - TrainingClub.{0:D3}.html", fileIndex + 1);
				WriteFormatted(writer, "<p></p><p><a href=\"{0}\">{1}</a></p>", fileName, Localizer.ddo("Next", true, false));

				path = CGameSys.clc(fileName, null);
				LogWriter					nextWriter = SaveStream.Create(path, true);
				WriteMatchLogHeader(nextWriter, "Ini/MatchLog-Header.html");
				
				fileName = string.Format("MatchLog - TrainingClub.{0:D3}.html", fileIndex);
				WriteFormatted(nextWriter, "<p><a href=\"{0}\">{1}</a></p><p></p>", fileName, Localizer.ddo("Previous", true, false));

				WriteFormatted(nextWriter, "<hr>\n");

				WriteFormatted(nextWriter, HtmlFooter);
				((SaveStream)nextWriter).Close();
				nextWriter = null;
			}

			WriteFormatted(writer, HtmlFooter);
			((SaveStream)writer).Close();
			writer = null;
		}

		/// <summary>
		/// Everything goes through string.Format, so braces meant literally, HtmlFooter's included,
		/// must be doubled.
		/// </summary>
		public void WriteFormatted(LogWriter a, string b, params object[] Params)
		{
			((SaveStream)a).WriteText(string.Format(b, Params));
		}

		/// <summary>
		/// The columns are laid out in two halves side by side, with a spacer cell between them;
		/// with 7 columns half is 4, and row 3 stops after its left cell because index 7 is past
		/// the end.
		/// </summary>
		public void WriteTable(LogWriter a, int b, BallState c, BallState d)
		{
			string								firstLimit = string.Format("{0:D}", 5);
			string								secondLimit = string.Format("{0:D}", 8);

			WriteFormatted(a, "<table id=\"{0}\">", b);

			// These two fields hold the speed unit texts that WriteValueCell appends, so they must
			// be set before any value cell is written.
			ReplayFolder = Localizer.ddo("MphKmh02", true, false);
			ReplayFileName = Localizer.ddo("MphKmh01", true, false);

			int									count = 0;
			for (int i = 0; i < Columns.Length; ++i)
				++count;

			for (int i = 0, half = (count + 1) >> 1; i < half; ++i)
			{
				WriteFormatted(a, "<tr>");

				for (int j = 0; j < 2; ++j)
				{
					if (j != 0)
					{
						if (i + half >= count)
							break;

						WriteFormatted(a, "<td>&nbsp;</td>\n");
					}

					CourtColumn					column = Columns[j != 0 ? i + half : i];

					// Gives the checkerboard bit: row 0 yields 0 then 1, row 1 yields 1 then 0;
					// adding 2 switches a cell from the d classes to the c classes.
					int							style = ((i << 1) + j + 1 >> 1) & 1;
					// Mode ht writes a single centred value, blank cells on each side, taken from
					// whichever side has flag 34 set in its first state.
					if (column.Mode == CourtColumn.a.ht)
					{
						WriteCell(a, style, string.Empty);
						if (c.Values[34])
							WriteValueCell(a, style + 2, column, c, d);
						else
							WriteValueCell(a, style + 2, column, d, c);
						WriteCell(a, style, string.Empty);
					}
					else
					{
						WriteValueCell(a, style, column, c, d);

						// Column kinds 24 to 26 (sign ignored) have labels with placeholders,
						// filled with the limits 5, 5 and 8, or 8.
						if (Mathf.Abs((int)column.Num) >= 24 && Mathf.Abs((int)column.Num) <= 26)
						{
							string				label = Localizer.ddo(column.Name, true, false);

							switch ((ColumnKind)Mathf.Abs((int)column.Num))
							{
								case ColumnKind.bfg:
									WriteCell(a, style + 2, label, firstLimit);
									break;

								case ColumnKind.bfh:
									WriteCell(a, style + 2, label, firstLimit, secondLimit);
									break;

								case ColumnKind.bfi:
									WriteCell(a, style + 2, label, secondLimit);
									break;
							}
						}
						else
							WriteCell(a, style + 2, Localizer.ddo(column.Name, true, false));
						WriteValueCell(a, style, column, d, c);
					}
				}

				WriteFormatted(a, "</tr>\n");
			}

			WriteFormatted(a, "</table>");
		}

		/// <summary>
		/// Bit 0 of b picks suffix 2 over 1 and bit 1 picks class c over d; c is a format string
		/// filled from Params.
		/// </summary>
		public void WriteCell(LogWriter a, int b, string c, params object[] Params)
		{
			string								text = string.Format(c, Params);

			a.fri("<td class=\"");
			if ((b & 1) != 0)
			{
				if ((b & 2) != 0)
					a.fri("c2\">");
				else
					a.fri("d2\">");
			}
			else
			{
				if ((b & 2) != 0)
					a.fri("c1\">");
				else
					a.fri("d1\">");
			}

			a.fri(text);
			a.fri("");
		}

		public void WriteValueCell(LogWriter a, int b, CourtColumn c, BallState d, BallState e)
		{
			// Ratio columns: a negative Num means this side's share of both sides' total; a
			// negative Other counts the opponent's entries 0, 3 and 9 against entries 1 and 4
			// lost; otherwise Num over Other, with entry 9 added to the denominator for the
			// bem/bel pair.
			if (c.Mode == CourtColumn.a.hr)
			{
				float							value, total;

				if ((int)c.Num < 0)
				{
					value = d.Values[-(int)c.Num].ToFloat();
					total = d.Values[-(int)c.Num].ToFloat() + e.Values[-(int)c.Num].ToFloat();
				}
				else if ((int)c.Other < 0)
				{
					int							all = (e.Values[0] + e.Values[3] + e.Values[9]).ToInt();
					int							lost = (e.Values[1] + e.Values[4]).ToInt();
					value = all - lost;
					total = all;
				}
				else
				{
					value = d.Values[(int)c.Num].ToFloat();
					total = d.Values[(int)c.Other].ToFloat();

					if (c.Num == ColumnKind.bem && c.Other == ColumnKind.bel)
						total += d.Values[9].ToFloat();
				}

				WriteCell(a, b, d.FormatRatio(value, total));
			}
			else if (c.Mode == CourtColumn.a.ht)
			{
				// Computes tenths in integer arithmetic, adding half of the opponent's denominator
				// entry before dividing, and gives 0 when this side's denominator is zero; 37
				// tenths is written as "3.7".
				int								tenths = d.Values[(int)c.Other] ? (int)((d.Values[(int)c.Num] * 10 + (e.Values[(int)c.Other] >> 1)) / d.Values[(int)c.Other]) : 0;
				WriteCell(a, b, Localizer.ddo(c.Name, true, false), (tenths / 10).ToString() + '.' + (tenths % 10).ToString());
			}
			else
			{
				float value;
				if (c.Mode == CourtColumn.a.hs)
					value = d.Values[(int)c.Other] ? (d.Values[(int)c.Num] / d.Values[(int)c.Other]).ToFloat() : 0;
				else
					value = d.Values[(int)c.Num].ToFloat();

				if (c.Speed)
				{
					// When cjv() is true, speeds are multiplied by 0.621 (kilometres to miles) and
					// rounded to the nearest whole number.
					if (CGameTe.eu.cjv())
						WriteCell(a, b, "{0} {1}", (int)(value * 0.621f + 0.5f), ReplayFolder);
					else
						WriteCell(a, b, "{0} {1}", (int)(value + 0.5f), ReplayFileName);
				}
				else
				{
					string						text = value.ToString("g");
					WriteCell(a, b, text, string.Empty);
				}
			}
		}

		/// <summary>
		/// Swaps bbq and yv for mirrored slots and returns any other state unchanged.
		/// </summary>
		static AnimState FlipSide(AnimState a)
		{
			if (a == AnimState.bbq)
				return AnimState.yv;

			if (a == AnimState.yv)
				return AnimState.bbq;

			return a;
		}

		public void SetAnimation(ActorSlot a, AnimState b, bool c = true)
		{
			AnimationTrack					track = Animators[(int)a];
			// Callers may pass only states numbered 69 and up.
			Assert.IsTrue((int)b >= 69, string.Empty);

			// The slot five places on is driven too, with FlipSide applied for roles up to 2;
			// passing false stops the recursion after one level.
			if (c)
			{
				ActorRole					role = (ActorRole)a;
				if ((int)role <= 2)
				{
					ActorSlot				mirror = (ActorSlot)((int)a + 5);
					SetAnimation(mirror, FlipSide(b), false);
				}
				else
					SetAnimation((ActorSlot)((int)a + 5), b, false);
			}
			
			bool							restart = false;
			// yu asks for bbn played from its end, starting from a negative delay of the clip
			// length minus one unit.
			if (b == AnimState.yu)
			{
				b = AnimState.bbn;
				restart = true;
			}

			// These four slots use the variant of each state five positions on; UpdateActors
			// subtracts the 5 again for states above 74.
			if (a == ActorSlot.bcl || a == ActorSlot.bcm || a == ActorSlot.bcq || a == ActorSlot.bcr)
				b = (AnimState)((int)b + 5);

			CAnim3D							clip = AnimClips[AnimationTrack.ClampStateIndex(track.Anim)];
			// A delay past the clip length is clamped to that length, negated for clips with
			// negative speed, so a finished clip fails the next test and restarts directly.
			if (track.Anim != AnimState.None && MathUtil.cwo(track.Delay) >= clip.FrameDuration)
			{
				track.Delay = clip.FrameDuration;
				if (clip.Speed < 0)
					track.Delay *= -1;
			}

			// While the current clip is still running, a different state is only queued, with an
			// end time of 0.3 times dkc(), rather than cutting in.
			if (track.Anim != AnimState.None && !restart && MathUtil.cwo(track.Delay) < clip.FrameDuration)
			{
				if (track.Anim != b)
				{
					track.Queued = b;
					track.EndTime = Fixed.FromDouble(Telemetry.dkc() * 0.3f);
				}
			}
			else if (restart)
			{
				Fixed							start = AnimClips[AnimationTrack.ClampStateIndex(b)].FrameDuration - FixedConst.cym(1);
				track.Begin(b, false, -start, AnimState.Default);
			}
			else if (track.Anim != b)
				track.Begin(b, false, Fixed.FromDouble(Telemetry.dkc() * 0.3f), AnimState.Default);
		}

		public void UpdateBallLine(PlayerController a)
		{
			// The line is built once and left as is until HideBallLine; it also needs both ball
			// path entries to be set and the ball's fei to be 0.
			if (BallLine.RootObject.activeSelf || Ball.fei != 0 || Ball.ffj[0] == -1 || Ball.ffi[1] == -1)
				return;

			if (Cheered && Players[PlayerStates[0]].gbc == false)
				return;

			if (CGameTe.eya.bjq == false && AutoPlay || BounceTimer != -1 && Players[BounceTimer].Circuit * Ball.feg < 0)
				return;

			Vector3							start = FixedConst.cyr(ref Ball.bsx(Ball.ffj[0], false, false).Pos);
			// No line is drawn when the ball's path starts on the other side of the net from this
			// player, judged by the signs of y.
			if (start.y * a.PosY.ToFloat() < 0)
				return;

			int								next = a.FindNextWaypoint(false, -1);
			if (next == -1)
				return;
			Vector3							end = FixedConst.cyr(ref Ball.bsx(next, false, false).Pos);

			// Both ends are put at the same height so the line lies flat and its yaw can come from
			// x and y alone.
			start.z = end.z = 0.4f;

			Vector3							direction = end - start;
			float							length = direction.magnitude;
			if (length > 0)
				direction /= length;

			// View right

			Vector3							right = new Vector3(direction.y, -direction.x, 0);

			// Add thick

			float							leftWidth = a.gam.ToFloat(), rightWidth = a.gan.ToFloat();

			// The width offsets are applied along the right-hand perpendicular, mirrored for a
			// player whose Circuit is negative.
			if (a.Circuit < 0)
			{
				start -= right * rightWidth;
				end -= right * leftWidth;
			}
			else
			{
				start += right * leftWidth;
				end += right * rightWidth;
			}

			start = (start + end) * 0.5f;
			BallLine.SetLocalPosition(start);

			// The object is placed at the midpoint and stretched to the line's length in z and the
			// width difference in x; a zero-length line keeps a zero direction and a yaw of 0.
			BallLine.Transform.localScale = new Vector3(rightWidth - leftWidth, 1, length);

			BallLine.Transform.localEulerAngles = new Vector3(0, Mathf.Atan2(direction.x, direction.y) * Mathf.Rad2Deg, 0);
			BallLine.RootObject.SetActive(true);
		}

		public void HideBallLine()
		{
			BallLine.RootObject.SetActive(false);
		}

		// Update all animations and events

		public void UpdateActors(float a)
		{
			// Skipped while eya.bjq is set, when faw exceeds 1, or for a negative time step.
			if (CGameTe.eya.bjq || (int)CGameTe.faw > 1 || a < 0)
				return;

			int								i;

			float							frames = a / CGameSys.m_SecondByFrame;
			// The crowd advances with the frame count times ClockScale only until dao reaches
			// CallDeadline, after which it is held at zero speed.
			if (CGameTe.dao < CallDeadline)
				UpdateCrowdSpeed(ClockScale * frames);
			else
				UpdateCrowdSpeed(0);

			Fixed							step = Fixed.FromDouble(frames);
			for (i = 0; i < 10; ++i)
			{
				ActorSlot					slot = (ActorSlot)i;
				AnimationTrack				track = Animators[(int)slot];
				if (track.Anim == AnimState.None)
					continue;

				// A track that ends on any state except bbo or bbn is set back to bbn from its end
				// through the yu request.
				if (track.Step(AnimClips, step, AnimState.yu) == ActorResult.Finished)
				{
					AnimState				state = track.Anim;
					if ((int)state > 74)
						state = (AnimState)((int)state - 5);

					if (state != AnimState.bbo && state != AnimState.bbn)
						SetAnimation(slot, AnimState.yu, false);
				}
			}

			// If only the other court is cheered, its actors are advanced with the same time step.
			if (Cheered == false && CGameTe.exz.Cheered && CGameTe.eya.bjq == false)
				CGameTe.exz.UpdateActors(a);
		}

		public void UpdateAnimators(float a)
		{
			for (int i = 0; i < 10; ++i)
				Animators[i].Playback.bhi(PlayerAnimators[i], a);

			if (Stadium.ga == global::GameMode.bfv && Stadium.isReady)
			{
				for (int i = 0; i < 8; ++i)
				{
					PlaybackInfo				playback = Animators[10 + i].Playback;
					CCrowdAnimator				animator = CrowdAnimators2[i];

					// After bhi advances each crowd track, its weight goes to the matching
					// animator; this block runs only when Stadium.isReady holds.
					if (playback.bhi(animator, a) || Stadium.isReady)
						animator.SetFloatParameter(playback.Weight, AnimState.None);
				}
			}
		}

		public void SyncCrowdPoses()
		{
			if (Stadium.isReady)
			{
				for (int i = 0; i < Stadium.spectators.Length; ++i)
				{
					CStadium.Spectator			spectator = Stadium.spectators[i];
					if (spectator.Active && spectator.renderer.isVisible)
					{
						// Hair types map to templates 0–3 and female spectators to templates 4–7;
						// the spectator's bone chains must be at least as deep as the template's,
						// or GetChild fails.
						int						index = spectator.hairType;
						if (spectator.Female == true)
							index += 4;

						for (int j = 0; j < 2; ++j)
						{
							Transform			source = CrowdAnimators2[index].Clavicles[j], target = spectator.bones[j];

							// Rotations are copied down the chain of first children until the
							// template bone has no child.
							while (true)
							{
								target.localRotation = source.localRotation;
								if (source.childCount == 0)
									break;

								source = source.GetChild(0);
								target = target.GetChild(0);
							}
						}
					}
				}
			}
		}

		public void UpdateCrowdSpeed(float a)
		{
			if (Cheered)
				return;

			// Crowd tracks run only in mode bfv and only when SetNightLevel, given a / 160,
			// returns true.
			if (Stadium.ga == global::GameMode.bfv && Stadium.SetNightLevel(a / 160, false))
			{
				for (int j = 0; j < 8; ++j)
				{
					AnimationTrack				track = Animators[10 + j];
					AnimState					state;
					// Track j stands for a point 100 × j before CallDeadline: within 200 of dao it
					// plays bbi, otherwise bbf.
					float						distance = CallDeadline - j * 100f;
					state = distance - CGameTe.dao.ToInt() < 200 ? AnimState.bbi : AnimState.bbf;
					if (track.Anim != state)
						track.Begin(state, true, FixedConst.cyk(j * 10), AnimState.Default);

					float						scale = GetLerpScale(j);
					// Within 1000 of dao the speed is eased from half up to full; a gap of 500
					// gives 0.75, and a gap below zero stays at 0.5 because Lerp clamps.
					if (distance - CGameTe.dao.ToFloat() < 1000)
						scale *= Mathf.Lerp(0.5f, 1, (distance - (int)CGameTe.dao) / 1000);

					// When Step reports anything but 0, one clip length is taken off the delay so
					// the track loops.
					if ((int)track.Step(AnimClips, Fixed.FromDouble(Stadium.inputAmount * scale), AnimState.yu) != 0)
					{
						Fixed					duration = AnimClips[AnimationTrack.ClampStateIndex(track.Anim)].FrameDuration;
						if (track.Delay >= duration)
							track.Delay -= duration;
					}
				}
			}
		}

		// Update object position : players, cameras

		public void UpdateHeadTurn()
		{
			// Every player with a non-zero Soul is moved and gets its strike check before the
			// camera is updated.
			for (int i = 0; i < 4; ++i)
			{
				PlayerController				player = Players[i];
				if ((byte)player.Car.Soul == 0)
					continue;

				player.UpdateMovement();
				player.Strike();
			}

			if (CameraTransform != null)
			{
				float							roll = 0, yaw = 0;

				if (!Ball.m_Hidden && (int)aes <= 1 && Ball.fei < 2)
				{
					// The camera position is scaled by 100 and paired with a point one unit less
					// in x; both go through dkh and then give roll and yaw toward the ball.
					Vector3						eye = CameraTransform.position * 100, side = eye;
					--side.x;

					Telemetry.dkh(ref side.y, ref side.z);
					Telemetry.dkh(ref eye.y, ref eye.z);

					ComputeHeadAngles(ref eye, ref side, ref eye, ref side, out roll, out yaw);
					roll *= Mathf.Rad2Deg;
					yaw *= Mathf.Rad2Deg;
				}

				bool							twoCameras = CourtTransform != null;

				Vector3							angles = twoCameras ? CameraPosition : CameraTransform.localEulerAngles;

				// Angles are brought into −180..180 so MoveTowards eases the short way.
				if (angles.z > 180)
					angles.z -= 360;
				if (angles.y > 180)
					angles.y -= 360;

				// Roll loses up to 5 degrees of magnitude and the yaw follows −yaw by at most 3
				// degrees per call, so the sway stays gradual.
				roll = Mathf.MoveTowards(roll, 0, 5);

				angles.x = 0;
				angles.y = Mathf.MoveTowards(angles.y, -yaw, 3);

				// With a court transform, half of the angles rotates both camera and court from
				// their stored base rotations and the full angles are kept in CameraPosition;
				// otherwise the camera's own Euler angles take the eased values with the roll
				// negated.
				if (twoCameras)
				{
					angles.z = Mathf.MoveTowards(angles.z, roll * 0.75f, 3);
					CameraPosition = angles;

					Quaternion					rotation;
					rotation = Quaternion.Euler(angles * 0.5f);

					CameraTransform.rotation = rotation * CameraRotation;
					CourtTransform.rotation = rotation * CourtRotation;
				}
				else
				{
					angles.z = Mathf.MoveTowards(angles.z, -roll * 0.75f, 3);
					CameraTransform.localEulerAngles = angles;
				}
			}
		}

		/// <summary>
		/// f is the signed yaw from the a→b direction to the ball in the ground plane; e is the
		/// pitch, its vertical part clamped to 0.4 and capped at 1.0471976 radians (60 degrees),
		/// negative when the ball is above the target direction.
		/// </summary>
		public bool ComputeHeadAngles(ref Vector3 a, ref Vector3 b, ref Vector3 c, ref Vector3 d, out float e, out float f, float g = 1)
		{
			// First convert to 2D vectors

			Vector3							origin, target;

			origin = a;
			target = b;

			Vector3                         toBall = FixedConst.cyr(ref Ball.cyr) - origin;
			Vector3                         toTarget = target - origin, flatBall = toBall, flatTarget = toTarget;

			flatTarget.z = flatBall.z = 0;

			flatBall.Normalize();
			flatTarget.Normalize();

			Vector3							forward = flatTarget;

			f = Mathf.Acos(Mathf.Clamp(Vector3.Dot(flatBall, flatTarget), -1, 1)) * g;

			if (Vector3.Cross(flatBall, flatTarget).z > 0)
				f *= -1;

			float							cos = Mathf.Cos(-f * g);
			float							sin = Mathf.Sin(-f * g);

			flatBall.z = toBall.z;
			flatBall.x = toBall.x * cos - toBall.y * sin;
			flatBall.y = toBall.x * sin + toBall.y * cos;

			flatBall.Normalize();

			if (Mathf.Abs(flatBall.z) > 0.4f)
			{
				flatBall.z = Mathf.Clamp(flatBall.z, -0.4f, 0.4f);
				flatBall.Normalize();
			}

			// The rotated ball direction is compared with flatTarget, whose z is zero.
			e = Mathf.Min(1.0471976f, Mathf.Acos(Mathf.Clamp(Vector3.Dot(flatBall, flatTarget), -1, 1)));
			if (flatBall.z > flatTarget.z)
				e *= -1;

			origin = c;
			target = d;

			Vector3                         facing = target - origin;
			flatBall = toBall;

			facing.z = flatBall.z = 0;

			facing.Normalize();
			flatBall.Normalize();

			float							turn = Mathf.Acos(Mathf.Clamp(Vector3.Dot(facing, flatBall), -1, 1)) * g, limit = 90F * Mathf.Deg2Rad;

			Vector3							cross = Vector3.Cross(flatBall, facing);
			if (cross.z > 0)
				turn *= -1;

			// When the c→d turn toward the ball and f have opposite signs, the turn is moved by a
			// full circle or set to zero, depending on which side the forward direction is.
			if (turn * f < 0)
			{
				Vector3						forwardCross = Vector3.Cross(forward, facing);

				if (cross.z * forwardCross.z < 0)
				{
					if (turn < 0)
						turn += Mathf.PI * 2;
					else
						turn -= Mathf.PI * 2;
				}
				else
					turn = 0;
			}

			// A turn past 90 degrees takes the excess off f and returns true: a 100-degree turn
			// lowers f by 10 degrees.
			if (Mathf.Abs(turn) > limit)
			{
				if (turn > 0)
					f = f - (turn - limit);
				else
					f = f - (turn + limit);

				return true;
			}

			return false;
		}

		// Is spectators under stadium ?

		public bool HasExtraSeats()
		{
			return CGameTe.eza.cju() > 1 && Stadium.ga == global::GameMode.bfv;
		}

		// Display visuel hierarchy, govern visibility of some objects

		public void ApplyVisibility(int a = AutoSideValue, bool b = false)
		{
			// AutoSideValue stands for the value from CGameTe.eza.cju().
			if (a == AutoSideValue)
				a = CGameTe.eza.cju();

			if (LineMarkers != null)
			{
				// Marker 0 is changed only when b is set.
				for (int i = b ? 0 : 1; i < LineMarkers.Length; ++i)
				{
					BallMarker2 marker = LineMarkers[i];
					// A marker shows only when its Ticks are at most a, and when it is not active,
					// or is visible with Radius on the side given by Conditions.Orientation, or
					// the stadium is in mode bfv.
					if (marker != null && marker.Target != null)
						marker.Target.SetActive(marker.Ticks <= a && (marker.IsActive == false || marker.IsVisible && marker.Radius * (int)Conditions.Orientation > 0 || Stadium.ga == global::GameMode.bfv));
				}
			}

			if (Stadium.HasDefinition())
			{
				for (int i = 0; i < Stadium.Definition.PropComponents.Length; ++i)
				{
					CStadiumProp[] props = Stadium.Definition.PropComponents[i];
					if (props == null)
						continue;

					for (int j = 0; j < props.Length; ++j)
					{
						CStadiumProp			prop = props[j];
						// Prop group i is shown only for i below a; outside mode bfv, only uz
						// props and vb props on the side opposite Orientation are shown.
						if (prop != null && prop.gameObject != null)
							prop.gameObject.SetActive(i < a && (Stadium.ga == global::GameMode.bfv || prop.m_Rendering == CStadiumProp.PropRendering.uz || prop.m_Rendering == CStadiumProp.PropRendering.vb && prop.GetServiceSide() * (int)Conditions.Orientation < 0));
					}
				}
			}

			// With b set, a negative a hides the court root, every active player, the ball line,
			// the ball and the alternate stadium root, and a value of 0 or more shows them.
			if (b)
			{
				bool							Active = a >= 0;

				if (CourtRoot != null)
					CourtRoot.SetActive(Active);

				for (int i = 0; i < 4; ++i)
				{
					PlayerController			player = Players[i];
					if ((byte)player.Car.Soul != 0)
						player.SetActive(Active);
				}

				if (!Active && BallLine != null)
					HideBallLine();

				if (Ball.dad != null)
					Ball.m_Hidden = !Active;

				if (Stadium.altRoot != null)
					Stadium.altRoot.gameObject.SetActive(Active);
			}

			if (Stadium.indoorObject != null)
			{
				// The indoor and outdoor roots both take the HasExtraSeats result, so they are
				// shown or hidden together.
				for (int i = 0; i < 2; ++i)
				{
					GameObject					root = i == 0 ? Stadium.indoorObject : Stadium.outdoorObject;
					if (root == null)
						continue;

					Transform					rootTransform = root.transform;
					bool						visible = HasExtraSeats();

					if (rootTransform != null && rootTransform.gameObject != null)
						rootTransform.gameObject.SetActive(visible);
				}
			}
		}

		public static void SetShadowCasting(GameObject a, bool b)
		{
			ShadowCastingMode				er = b ? ShadowCastingMode.On : ShadowCastingMode.Off;
			// Inactive children are included, so their renderers get the setting too.
			Renderer[]						ee = a.GetComponentsInChildren<Renderer>(true);

			for (int i = 0; i < ee.Length; ++i)
				ee[i].shadowCastingMode = er;
		}
	}
}
