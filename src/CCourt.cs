/*
 * Runs the between-point flow and match bookkeeping over four player slots. Debugger sets up the
 * next point and uses Applause, ChangeEnds and SetStage to do it. UpdateReturnZone and
 * ShouldUseTactic read the shared score arrays (FaultCounts, SetScores, DoubleFaults) to flag
 * close scores. HandleCheatKeys collects held and typed keys into CheatBuffer, and
 * ProcessCheatCode later acts on that buffer, changing the same cheat flags (mc) that Debugger and
 * Serialize read. Serialize and Deserialize share one fixed field order, and Deserialize checks
 * the version byte before reading newer fields.
 */
using UnityEngine;

namespace n
{
    internal partial class CCourt
    {
        /// <summary>
        /// Gets the court ready for the next point. It picks the starting slot, pushes
        /// NextPointTime forward, and runs Applause. It then either calls jc or does the full reset
        /// in place (kf, SetStage, possible change of ends, anchor positions). Boost and Penalty
        /// tick down once per call, and the point call is logged. side forces the slot, and
        /// resetTimer=false keeps a pending deadline that has not yet passed.
        /// </summary>
        internal void Debugger(int side = -1, bool resetTimer = true)
        {
            // If the point phase is vi, it moves to ve before the phase is read for slot choice
            // below.
            if (Ball.fek == global::PointPhase.vi)
            {
                Ball.fek = global::PointPhase.ve;
            }
            int slot;
            // Slot priority: an explicit side wins, then the CheatAll flag pins slot 0, and
            // otherwise the slot comes from the parity of the server's ActiveSide. Example:
            // ActiveSide 3 gives 3&1 = 1, and a nonzero Ball.fek flips it to 0 (& binds before ^).
            if (side != -1)
            {
                slot = side;
            }
            else if ((mc & global::CheatFlags.CheatAll) != ((global::CheatFlags)0))
            {
                slot = 0;
            }
            else
            {
                global::PlayerController server = Players[PlayerStates[0]];
                if ((int)Ball.fek != 0)
                {
                    slot = server.ActiveSide & 1 ^ 1;
                }
                else
                {
                    slot = server.ActiveSide & 1;
                }
            }
            // This is captured before aes is overwritten below. The animation reset at the end of
            // the method runs only when the court was not already in the xu state.
            bool wasWaiting = aes == global::Difficulty2.xu;
            // The deadline is rebuilt when asked for, when the court was not already waiting, or
            // when the old deadline has already passed. A wait that is still pending survives a
            // resetTimer=false call.
            if (resetTimer || aes != global::Difficulty2.xu || NextPointTime < global::CGameTe.dao)
            {
                NextPointTime = (global::CGameTe.dao + 2000).ToInt();
                // lo is read here before Applause runs further down, so the extra delay comes from
                // the action code left by the previous Applause call. Example: lo == wg gives now
                // + 2000 + 1000.
                if (lo == global::ActionCode.wf)
                {
                    NextPointTime += 500;
                }
                else if (lo == global::ActionCode.wg)
                {
                    NextPointTime += 1000;
                }
                else if (lo == global::ActionCode.wh)
                {
                    NextPointTime += 1500;
                }
                // The deadline is also stored in SaveStore under Intern/NextPointTime.
                global::Telemetry.SaveStore.SetDouble("Intern", "NextPointTime", (double)NextPointTime);
            }
            aes = global::Difficulty2.xu;
            if (CallIndex == 0)
            {
                global::CGameTe.SetGamePhase(global::Cue.bfz);
            }
            // Applause returns early, changing nothing, when Applauding or Cheered is already set.
            Applause();
            if (CallIndex != 0)
            {
                jc(slot, resetTimer);
            }
            else
            {
                kf(slot);
                SetStage(slot);
                sd = global::GaitKind.dbj;
                // In DemoMode 2 the chosen slot must match CourtSide - 1. On a mismatch the method
                // returns here. That skips LastHitIndex, ChangeEnds, oq, the anchor layout, the
                // boost and penalty updates, the log and the animation reset.
                if (global::CGameSys.m_DemoMode == (global::DemoMode)2)
                {
                    global::Assert.IsTrue(CourtSide == slot + 1, string.Empty);
                    if (CourtSide != slot + 1)
                    {
                        return;
                    }
                }
                LastHitIndex = slot;
                // A nonzero mg requests a change of ends. ChangeEnds sets mg to bef and overwrites
                // NextPointTime with now + 1000.
                if ((int)mg != 0)
                {
                    ChangeEnds();
                }
            }
            oq = global::GameState.yt;
            if (CallIndex == 0)
            {
                // Anchors are laid out only in the CallIndex == 0 path. A slot whose team (i&1) is
                // inactive is centred at x = 0.
                for (int i = 0; i < 4; i++)
                {
                    global::PlayerController player = Players[i];
                    if (!PlayerActive[i & 1])
                    {
                        player.AnchorPosition.x = (global::Fixed)0;
                    }
                    else
                    {
                        // i^2 pairs slots 0 with 2 and 1 with 3. When the partner is human, this
                        // slot takes the opposite half: partner PosX -10 gives +256.
                        int partner = i ^ 2;
                        if (Players[partner].Car.Soul == global::SoulKind.Human)
                        {
                            player.AnchorPosition.x = (global::Fixed)(Players[partner].PosX < 0 ? 256 : -256);
                        }
                        else
                        {
                            // With an AI partner, the x sign comes from the slot: i = 0,1 give
                            // +256*Circuit and i = 2,3 give -256*Circuit. Circuit flips the whole
                            // layout after a change of ends.
                            player.AnchorPosition.x = (global::Fixed)((1 - (i & 2)) * 256 * player.Circuit);
                        }
                    }
                    player.AnchorPosition.y = (global::Fixed)(1300 * player.Circuit);
                    player.CancelPendingMove(false);
                    player.LeftClearance = player.RightClearance = (global::Fixed)50;
                }
            }
            // Slots whose Soul byte is 0 are treated as empty here and in the other loops over
            // players.
            for (int i = 0; i < 4; i++)
            {
                global::PlayerController player = Players[i];
                if ((byte)player.Car.Soul == (byte)0)
                {
                    continue;
                }
                if (player.BoostPoints > 0)
                {
                    // BoostPoints counts down one per point. On the call that takes it to 0, Boost
                    // is cleared and the XpBoostChoice record is zeroed, so 3 points of boost last
                    // three calls.
                    if ((player.BoostPoints -= 1) == 0)
                    {
                        player.Boost = (global::Fixed)0;
                        player.matchRecord.SetDouble("XpBoostChoice", 0.0, global::Telemetry.SaveStore);
                    }
                }
                if (player.Penalty > 0)
                {
                    // Penalty shrinks by gdd per point but never drops below hlc.
                    player.Penalty = global::MathUtil.Max(global::FixedConst.hlc, player.Penalty - global::PlayerController.gdd);
                }
            }
            // Deuce# with BallTimer is logged only outside RallyPhase with both counts at 3.
            // Otherwise the text comes from CallNames indexed by CallIndex, which must be in
            // range.
            if (BallTimer != 0 && FaultCounts[0] == 3 && FaultCounts[1] == 3 && RallyPhase == 0)
            {
                global::CGameTe.LogLocalized("Deuce#", new object[] { (object)BallTimer });
            }
            else
            {
                global::CGameTe.LogLocalized(CallNames[CallIndex], new object[0]);
            }
            if (!wasWaiting)
            {
                // Five actor slots are reset. SetAnimation is skipped for slots already in bbo.
                for (int actor = 0; actor < 5; actor++)
                {
                    global::ActorSlot actorSlot = (global::ActorSlot)actor;
                    if (Animators[(int)actorSlot].Anim != global::AnimState.bbo)
                    {
                        SetAnimation(actorSlot, global::AnimState.bbo, true);
                    }
                }
            }
        }

        /// <summary>
        /// Takes the team of PlayerStates[0] from its parity and returns a player from the other
        /// team. It returns the front slot, unless that slot has no current action while the team
        /// is active, in which case it returns that slot's partner (+2). Example: PlayerStates[0] =
        /// 2 gives side 0 and Players[1]; if Players[1] is idle, it gives Players[3].
        /// </summary>
        internal global::PlayerController GetStriker()
        {
            int side = PlayerStates[0] & 1;
            global::PlayerController receiver = Players[side ^ 1];
            return receiver.CurrentAction == global::ActionKind.None && PlayerActive[side ^ 1] ? Players[(side ^ 1) + 2] : receiver;
        }

        /// <summary>
        /// Reads the live action of GetStriker while the server's stroke is dfp. Otherwise it reads
        /// the action kind stored in PlayerStates[3].
        /// </summary>
        internal global::ActionKind GetShotType()
        {
            global::PlayerController server = Players[PlayerStates[0]];
            return server.fwo == global::Stroke.dfp ? GetStriker().CurrentAction : (global::ActionKind)PlayerStates[3];
        }

        /// <summary>
        /// Publishes both teams' point counts to SaveStore sections StatTeam1Set0 and
        /// StatTeam2Set0. ScoreNum is always numeric, while the Score field depends on RallyPhase.
        /// </summary>
        internal void SendScores()
        {
            global::Telemetry.SaveStore.SetDouble("Intern", "TieBreak", (double)RallyPhase);
            for (int team = 0; team < 2; team++)
            {
                string section = team != 0 ? "StatTeam2Set0" : "StatTeam1Set0";
                // In RallyPhase, counts below 10 go out as a two-digit string (7 becomes "07") and
                // larger counts are stored as a double.
                if (RallyPhase != 0)
                {
                    if (FaultCounts[team] < 10)
                    {
                        global::Telemetry.SaveStore.SetString(section, "Score", FaultCounts[team].ToString("D2"));
                    }
                    else
                    {
                        global::Telemetry.SaveStore.SetDouble(section, "Score", (double)FaultCounts[team]);
                    }
                }
                else
                {
                    // Outside RallyPhase the count picks a localization key. 49 is the char code
                    // of '1', so count 0 gives "Score01" and count 3 gives "Score04".
                    string key = "Score0" + (char)(49 + FaultCounts[team]);
                    global::Telemetry.SaveStore.SetString(section, "Score", global::Localizer.ddo(key, true, false));
                }
                global::Telemetry.SaveStore.SetDouble(section, "ScoreNum", (double)FaultCounts[team]);
            }
        }

        /// <summary>
        /// Swaps ends. Each slot restarts animation 50 without looping or delay, its bhz is
        /// cleared, and its Circuit is negated, which mirrors the anchor signs that Debugger later
        /// uses. The previous aes is kept in aet, and the court waits one second in the xv state.
        /// </summary>
        internal void ChangeEnds()
        {
            mg = global::RallyMode.bef;
            int i;
            global::PlayerController player;
            global::Fixed delay;
            for (i = 0; i < 4; i++)
            {
                player = Players[i];
                global::AnimationTrack track = player.Behavior;
                int anim = 50;
                bool loop = false;
                delay = new global::Fixed();
                track.Begin((global::AnimState)anim, loop, delay, global::AnimState.Default);
                player.bhz = global::CarClass.None;
                player.Circuit.Negate();
            }
            aet = aes;
            aes = global::Difficulty2.xv;
            CCourt court = this;
            delay = global::CGameTe.dao + 1000;
            // This replaces any deadline already set: when called from Debugger it overrides the
            // 2000 ms wait with 1000 ms.
            court.NextPointTime = delay.ToInt();
            global::CGameTe.LogLocalized("ChangeOfEnds", new object[0]);
            // CrowdSound is negated together with the player Circuits so it stays on the matching
            // side.
            CrowdSound.Negate();
        }

        /// <summary>
        /// Updates the LeftScore tally for the point just played and turns it into a reaction tier.
        /// It resolves the tier's action into lo and sets CallDeadline and ClockScale from it. It
        /// returns lo, which keeps its last value when no tier is chosen. It returns None without
        /// changing anything while Applauding or Cheered is set.
        /// </summary>
        internal global::ActionCode Applause()
        {
            if (Applauding || Cheered)
            {
                return global::ActionCode.None;
            }
            global::ActionCode action = global::ActionCode.None;
            ApplauseTimer = (global::Fixed)0;
            Applauding = true;
            ApplauseLevel = (global::Fixed)0;
            global::PlayerController server = Players[PlayerStates[0]];
            bool rallyEnded = false;
            // While the point is still live (fek 0 or stroke dfp), 80 is added. A dfq stroke adds
            // 20. Any other case counts as the rally ending.
            if ((int)Ball.fek == 0 || server.fwo == global::Stroke.dfp)
            {
                LeftScore += 80;
            }
            else if ((int)Ball.fek == 0 || server.fwo == global::Stroke.dfq)
            {
                LeftScore += 20;
            }
            else
            {
                rallyEnded = true;
                global::ActionKind shot = GetShotType();
                // A rally that ends with a tally above 100 and one of three stroke and speed
                // patterns (in PlayerStates 1, 4 and 5) is marked as a BigMoment, and the tally
                // resets to 0. Otherwise the tally halves, for example 300 becomes 150.
                if (LeftScore > 100 && (PlayerStates[1] == 4 && PlayerStates[4] > 300 || (shot == global::ActionKind.daz && PlayerStates[4] > 500 || (shot == global::ActionKind.daw || shot == global::ActionKind.dax) && (UnityEngine.Mathf.Abs(PlayerStates[5]) < 1139 && PlayerStates[4] > FastSpeed))))
                {
                    LeftScore = 0;
                    BigMoment = true;
                }
                else
                {
                    LeftScore /= 2;
                }
            }
            // A tier is picked only when CallIndex is nonzero and the tally exceeds 20. Each tier
            // raises the tally to a fixed level. Example: 150 gives wf and 256, but a tally of 250
            // after a rally end gives wg rather than wh.
            if (CallIndex != 0 && LeftScore > 20)
            {
                if (LeftScore < 60)
                {
                    action = global::ActionCode.we;
                    LeftScore = 192;
                }
                else if (LeftScore < 120)
                {
                    action = global::ActionCode.wf;
                    LeftScore = 256;
                }
                else if (LeftScore < 200 || rallyEnded)
                {
                    action = global::ActionCode.wg;
                    LeftScore = 320;
                }
                else
                {
                    action = global::ActionCode.wh;
                    LeftScore = 384;
                }
            }
            else
            {
                // When no tier applies, a pending BigMoment still yields xk, and the tally is
                // cleared. BigMoment itself is not reset here.
                if (BigMoment)
                {
                    action = global::ActionCode.xk;
                }
                LeftScore = 0;
            }
            if (action != global::ActionCode.None)
            {
                lo = ResolveAction(action, null);
                CallDeadline = -1;
                // The call deadline follows the length of the loaded voice clip, converting
                // seconds to milliseconds. Without a clip it falls back to a time that grows with
                // LeftScore.
                if (global::Voice.igk != (UnityEngine.Object)null)
                {
                    CallDeadline = global::CGameTe.dao.ToInt() + (int)(global::Voice.igk.length * 1000f);
                }
                if (CallDeadline < 0)
                {
                    CallDeadline = (global::CGameTe.dao + (2 + LeftScore * global::FixedConst.cym(5)) * 1000).ToInt();
                }
                ClockScale = LeftScore;
            }
            return lo;
        }

        /// <summary>
        /// Sets rd to bdy and, outside RallyPhase, checks whether the team of PrevPrevPlayer or of
        /// PrevPlayer leads the current set and has reached BallSpeed - 1 games. The leader's
        /// DoubleFaults then picks between two HUD events per team. notify=false updates rd without
        /// raising the event. Example: BallSpeed 6 and a 5-4 lead triggers, because 5 &gt;= 5 and 5
        /// &gt; 4.
        /// </summary>
        internal void UpdateReturnZone(bool notify = true)
        {
            rd = global::HudEvent.bdy;
            if (RallyPhase == 0)
            {
                // Both conditions need a strict lead, so at most one branch can match.
                if (SetScores[CurrentSet2][PrevPrevPlayer & 1] >= BallSpeed - 1 && SetScores[CurrentSet2][PrevPrevPlayer & 1] > SetScores[CurrentSet2][PrevPlayer & 1])
                {
                    // DoubleFaults == HomeSide - 1 selects the stronger event, which
                    // ShouldUseTactic later matches against bgk.
                    if (DoubleFaults[PrevPrevPlayer & 1] == HomeSide - 1)
                    {
                        if (notify)
                        {
                            ProcessHudEvent(global::HudEvent.bdj, 0f, 0, true);
                        }
                        rd = global::HudEvent.bdj;
                    }
                    else
                    {
                        if (notify)
                        {
                            ProcessHudEvent(global::HudEvent.bdi, 0f, 0, true);
                        }
                        rd = global::HudEvent.bdi;
                    }
                }
                else if (SetScores[CurrentSet2][PrevPlayer & 1] >= BallSpeed - 1 && SetScores[CurrentSet2][PrevPlayer & 1] > SetScores[CurrentSet2][PrevPrevPlayer & 1])
                {
                    if (DoubleFaults[PrevPlayer & 1] == HomeSide - 1)
                    {
                        if (notify)
                        {
                            ProcessHudEvent(global::HudEvent.bdo, 0f, 0, true);
                        }
                        rd = global::HudEvent.bdo;
                    }
                    else
                    {
                        if (notify)
                        {
                            ProcessHudEvent(global::HudEvent.bdn, 0f, 0, true);
                        }
                        rd = global::HudEvent.bdn;
                    }
                }
            }
        }

        /// <summary>
        /// Returns 0 when Ball.feg has the same sign as Players[0].Circuit, or either is zero. It
        /// returns 1 otherwise.
        /// </summary>
        internal int GetSideIndex()
        {
            return Ball.feg * Players[0].Circuit >= 0 ? 0 : 1;
        }

        /// <summary>
        /// Reads held key combos that switch the CheatAll flag, then feeds typed letters into
        /// CheatBuffer. The combos are ignored while NetBase.kio is status 6. The log line and
        /// PendingCheat are set only when the flag actually changes.
        /// </summary>
        internal void HandleCheatKeys()
        {
            if (global::NetBase.kio != (global::NetBase.EStatus)6)
            {
                if (UnityEngine.Input.GetKey(UnityEngine.KeyCode.BackQuote) && UnityEngine.Input.GetKey(UnityEngine.KeyCode.RightShift) && UnityEngine.Input.GetKey(UnityEngine.KeyCode.KeypadMinus))
                {
                    if ((mc & global::CheatFlags.CheatAll) == ((global::CheatFlags)0))
                    {
                        global::CGameTe.LogLocalized("WinAllPoints", new object[0]);
                        PendingCheat = global::CheatFlags.CheatAll;
                    }
                    mc |= global::CheatFlags.CheatAll;
                }
                else if (UnityEngine.Input.GetKey(UnityEngine.KeyCode.LeftControl) && UnityEngine.Input.GetKey(UnityEngine.KeyCode.LeftAlt) && UnityEngine.Input.GetKey(UnityEngine.KeyCode.Keypad0))
                {
                    if ((mc & global::CheatFlags.CheatAll) != ((global::CheatFlags)0))
                    {
                        global::CGameTe.LogLocalized("NormalPoints", new object[0]);
                        PendingCheat = global::CheatFlags.CheatAll;
                    }
                    mc &= (global::CheatFlags)(-2);
                }
            }
            // The buffer is trimmed so it starts at its first "mt". A buffer with no "mt", or one
            // already starting with it, is left as is.
            int start = CheatBuffer.IndexOf("mt");
            if (start >= 1)
            {
                CheatBuffer = CheatBuffer.Substring(start);
            }
            // Backspace drops one character and echoes the buffer. It takes precedence over typing
            // in the same frame.
            if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Backspace))
            {
                if (CheatBuffer.Length != 0)
                {
                    CheatBuffer = CheatBuffer.Substring(0, CheatBuffer.Length - 1);
                }
                global::CGameTe.LogFormatted(CheatBuffer, new object[0]);
            }
            else if (global::CheatInput.cty())
            {
                // Typing goes through three stages: an empty buffer accepts only M, "m" accepts
                // only T, and after "mt" any pressed letter A-Z is appended. Unity's A-Z key codes
                // run in order, so 'a' + offset gives the letter.
                if (CheatBuffer.Length == 0)
                {
                    if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.M))
                    {
                        CheatBuffer = "m";
                    }
                }
                else if (CheatBuffer.Length == 1)
                {
                    if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.T))
                    {
                        CheatBuffer = "mt";
                    }
                }
                else
                {
                    for (UnityEngine.KeyCode key = UnityEngine.KeyCode.A; key <= UnityEngine.KeyCode.Z; key = (UnityEngine.KeyCode)((int)key + 1))
                    {
                        if (UnityEngine.Input.GetKeyDown(key))
                        {
                            CheatBuffer += (char)('a' + ((int)key - (int)UnityEngine.KeyCode.A));
                            // CheatTyped tells ProcessCheatCode that new letters arrived.
                            CheatTyped = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Matches CheatBuffer against the known codes once new letters have been typed, or when
        /// force is set. A buffer of two characters or fewer is left untouched. A match clears the
        /// buffer. A non-match keeps it, so typing continues to extend it.
        /// </summary>
        internal void ProcessCheatCode(bool force = false)
        {
            if (CheatTyped || force)
            {
                CheatTyped = false;
                if (CheatBuffer.Length > 2)
                {
                    int i;
                    bool recognized = true;
                    global::CGameTe.LogFormatted(CheatBuffer, new object[0]);
                    // Only the text from the last "mt" onward is compared, so "mtxmtbal" becomes
                    // "mtbal" and matches.
                    int start = CheatBuffer.LastIndexOf("mt");
                    if (start > 0)
                    {
                        CheatBuffer = CheatBuffer.Substring(start);
                    }
                    if (CheatBuffer == "mtbal")
                    {
                        // mtbal cycles the ballSize value from 0 to 9 and wraps: 9 + 1 = 10
                        // becomes 0 and logs NormalBall. This code is checked before the status-6
                        // gate, so it still works there.
                        int ballSize = global::ActorState.fdg.cju();
                        if ((ballSize = ballSize + 1) >= 10)
                        {
                            ballSize = 0;
                        }
                        global::ActorState.fdg.cjx((double)ballSize);
                        if (ballSize != 0)
                        {
                            global::CGameTe.LogLocalized("BallGrows", new object[0]);
                        }
                        else
                        {
                            global::CGameTe.LogLocalized("NormalBall", new object[0]);
                        }
                    }
                    else if (global::NetBase.kio == (global::NetBase.EStatus)6)
                    {
                        recognized = false;
                    }
                    else if (CheatBuffer == "mtbozo")
                    {
                        mc ^= global::CheatFlags.CheatBozo;
                        // Bozo is re-applied to each occupied slot, followed by ComputeHitPoints
                        // and ccp.
                        for (i = 0; i < 4; i++)
                        {
                            global::PlayerController player = Players[i];
                            if ((byte)player.Car.Soul != (byte)0)
                            {
                                player.Bozo();
                                player.ComputeHitPoints();
                                player.ccp(true);
                            }
                        }
                        global::CGameTe.LogLocalized((mc & global::CheatFlags.CheatBozo) != ((global::CheatFlags)0) ? "Bozo" : "NoBozo", new object[0]);
                        PendingCheat = global::CheatFlags.CheatBozo;
                    }
                    else if (CheatBuffer == "mtwin" && CurrentSet2 < HomeSide * 2 - 1)
                    {
                        NextPointTime = (global::CGameTe.dao + 2000).ToInt();
                        aes = global::Difficulty2.xu;
                        // Rolls both previous-player indices back one slot modulo 4. For example,
                        // 0 - 1 = -1, and -1 & 3 = 3.
                        PrevPrevPlayer = PrevPrevPlayer - 1 & 3;
                        PrevPlayer = PrevPlayer - 1 & 3;
                        Ball.feh.Set(1);
                        FaultCounts[0] = FaultCounts[1] = 0;
                        NetTimer = 0;
                        jf(0);
                        // Retired is recorded when team 0's DoubleFaults has reached HomeSide
                        // after jf(0).
                        if (DoubleFaults[0] >= HomeSide)
                        {
                            global::Telemetry.SaveStore.SetDouble("Intern", "Retired", 1.0);
                        }
                        global::CGameTe.LogLocalized("CheatingSet", new object[0]);
                        PendingCheat = global::CheatFlags.CheatWin;
                    }
                    else if (CheatBuffer == "mtkil")
                    {
                        global::Telemetry.SaveStore.SetDouble("Intern", "Retired", 1.0);
                        DoubleFaults[0] = HomeSide;
                        jg(0, false);
                        PendingCheat = global::CheatFlags.CheatKill;
                    }
                    else if (CheatBuffer == "mtrun")
                    {
                        mc ^= global::CheatFlags.CheatRun;
                        if ((mc & global::CheatFlags.CheatRun) != ((global::CheatFlags)0))
                        {
                            global::CGameTe.LogLocalized("HighSpeed", new object[0]);
                        }
                        else
                        {
                            global::CGameTe.LogLocalized("NormalSpeed", new object[0]);
                        }
                        PendingCheat = global::CheatFlags.CheatRun;
                    }
                    else if (CheatBuffer == "mtall")
                    {
                        // The message is chosen from the flag state before it is toggled below.
                        if ((mc & global::CheatFlags.CheatAll) == ((global::CheatFlags)0))
                        {
                            global::CGameTe.LogLocalized("WinAllPoints", new object[0]);
                        }
                        else
                        {
                            global::CGameTe.LogLocalized("NormalPoints", new object[0]);
                        }
                        mc ^= global::CheatFlags.CheatAll;
                        PendingCheat = global::CheatFlags.CheatAll;
                    }
                    else
                    {
                        recognized = false;
                    }
                    if (recognized)
                    {
                        CheatBuffer = string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// Shows the sweet-spot HUD on the player in PlayerStates[0] and records time, value and
        /// side in SaveStore. It acts only when eze.cjv() holds, PlayerStates[2] is set (not -1)
        /// and aes is not xs. The side value is the player's Circuit times the court Orientation.
        /// </summary>
        internal void ReportSweetSpot()
        {
            global::PlayerController server = Players[PlayerStates[0]];
            if (global::CGameTe.eze.cjv() && PlayerStates[2] != -1 && aes != global::Difficulty2.xs)
            {
                server.ShowHud();
                server.fxg.SetActive(true);
                server.fxh.SetActive(true);
                global::Telemetry.SaveStore.SetDouble("Intern", "TimeSweetSpot", global::Telemetry.iiz);
                global::Telemetry.SaveStore.SetDouble("Intern", "HudSweetSpot", (double)PlayerStates[2]);
                global::Telemetry.SaveStore.SetDouble("Intern", "SweetSpotSide", (double)(server.Circuit * Conditions.Orientation));
            }
        }

        /// <summary>
        /// Counts a fault for the serving team, which is the parity of PlayerStates[0]. The per-set
        /// counter depends on the fault kind in PlayerStates[1]: kind 6 uses slot 9, kind 5 records
        /// no per-set stat, and other kinds use the stroke (fwo 0 uses slot 12, dfq or dfp use slot
        /// 11). Every kind adds to the player's Matrix row.
        /// </summary>
        internal void RecordFault()
        {
            int side = PlayerStates[0] & 1;
            global::PlayerController server = Players[PlayerStates[0]];
            global::CGameTe.LogLocalized("Fault", new object[0]);
            if (PlayerStates[1] == 6)
            {
                BallStates[CurrentSet2][side].Values[9]++;
            }
            else if (PlayerStates[1] != 5)
            {
                if ((int)server.fwo == 0)
                {
                    BallStates[CurrentSet2][side].Values[12]++;
                }
                else if (server.fwo == global::Stroke.dfq || server.fwo == global::Stroke.dfp)
                {
                    BallStates[CurrentSet2][side].Values[11]++;
                }
                // When Ball.fej is 2 and a call is active, the receiver plays reaction 5 +
                // Outcome.
                if (Ball.fej == 2 && CallIndex != 0)
                {
                    Players[Receiver].cgk((global::Reaction)(5 + Outcome), ref Ball.cyr, global::ScoreRecord.a.dfv, true);
                }
                // ApplauseTimer is started half a second ahead only when it converts to false, so
                // a running timer is not pushed back.
                if (!(bool)ApplauseTimer)
                {
                    ApplauseTimer = global::CGameTe.dao + 500;
                }
            }
            server.Car.Matrix[PlayerStates[1]][2]++;
        }

        /// <summary>
        /// Decides whether a tactic option applies to the current score. It returns false during
        /// FaultCooldown. It then checks the PrevPlayer team's lead, the PrevPrevPlayer team's
        /// lead, the rally state and the level-at-3 case, stopping at the first option that
        /// HasOption accepts. The lead threshold is 3 + RallyPhase: 3-1 qualifies outside
        /// RallyPhase, but a RallyPhase of 1 needs 4.
        /// </summary>
        internal bool ShouldUseTactic()
        {
            if (FaultCooldown > 0)
            {
                return false;
            }
            if (FaultCounts[PrevPlayer & 1] >= 3 + RallyPhase && FaultCounts[PrevPlayer & 1] > FaultCounts[PrevPrevPlayer & 1])
            {
                if (RallyPhase != 0)
                {
                    if (DoubleFaults[PrevPlayer & 1] == HomeSide - 1 && HasOption(global::ObjectFlag.bgk))
                    {
                        return true;
                    }
                    if (HasOption(global::ObjectFlag.bgi))
                    {
                        return true;
                    }
                }
                // These rd values are the ones UpdateReturnZone sets for the PrevPlayer team, so
                // UpdateReturnZone must run first for them to apply.
                if (rd == global::HudEvent.bdo && HasOption(global::ObjectFlag.bgk))
                {
                    return true;
                }
                if (rd == global::HudEvent.bdn && HasOption(global::ObjectFlag.bgi))
                {
                    return true;
                }
                if (HasOption(global::ObjectFlag.bgh))
                {
                    return true;
                }
            }
            if (FaultCounts[PrevPrevPlayer & 1] >= 3 + RallyPhase && FaultCounts[PrevPrevPlayer & 1] > FaultCounts[PrevPlayer & 1])
            {
                if (RallyPhase != 0)
                {
                    if (DoubleFaults[PrevPrevPlayer & 1] == HomeSide - 1 && HasOption(global::ObjectFlag.bgk))
                    {
                        return true;
                    }
                    if (HasOption(global::ObjectFlag.bgi))
                    {
                        return true;
                    }
                }
                // bdj is the rd value UpdateReturnZone sets for the PrevPrevPlayer team.
                if (rd == global::HudEvent.bdj && HasOption(global::ObjectFlag.bgk))
                {
                    return true;
                }
                if ((int)rd == 0 && HasOption(global::ObjectFlag.bgi))
                {
                    return true;
                }
                if (HasOption(global::ObjectFlag.bgg))
                {
                    return true;
                }
            }
            if (IsRallyActive() && HasOption(global::ObjectFlag.bgj))
            {
                return true;
            }
            if (RallyPhase != 0)
            {
                if (HasOption(global::ObjectFlag.bgl))
                {
                    return true;
                }
            }
            else if (FaultCounts[0] == 3 && FaultCounts[1] == 3 && HasOption(global::ObjectFlag.bgm))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reseeds the shared random generator with seed and picks the gait from aes and oq. It
        /// resets the rally, logs the resync time and charges DefaultPressure against ExtraMinutes.
        /// It clears BodyState for each occupied slot both here and in CGameTe.exz at the same
        /// index, so that Players array must cover this one. It then resets the bounds.
        /// </summary>
        internal void ResyncGame(int seed = 0)
        {
            global::CGameSys.m_Random.dpl((uint)seed, 613566701u, 858993401u);
            if ((int)aes == 0 && (int)oq < 7)
            {
                sd = global::GaitKind.dbm;
            }
            else
            {
                sd = global::GaitKind.dbn;
            }
            this.ResetRally(true, false);
            global::Telemetry.SaveStore.SetDouble("NW_Intern", "TimeResync", global::Telemetry.iiz);
            // The seed is kept in RecordedAction.
            RecordedAction = seed;
            ExtraMinutes -= DefaultPressure;
            global::NetBase.kna++;
            for (int i = 0; i < Players.Length; i++)
            {
                global::PlayerController player = Players[i];
                if ((byte)player.Car.Soul != (byte)0)
                {
                    player.BodyState.Reset2();
                    global::CGameTe.exz.Players[i].BodyState.Reset2();
                }
            }
            this.ResetBounds(true);
        }

        /// <summary>
        /// Writes match setup, shared PlayerController tuning and each occupied slot's data in a
        /// fixed order. Deserialize must read it back in exactly that order. The first byte is the
        /// format version (7). Empty slots write only their Soul byte. A fixed trailer value is
        /// written last so Deserialize can check alignment.
        /// </summary>
        internal bool Serialize(global::SaveStream stream)
        {
            stream.dup((byte)7);
            // Both ground and stadium index are written. Deserialize returns the second one to its
            // caller.
            stream.duh((short)ActiveGround);
            stream.duh((short)Stadium.loadedIndex);
            stream.duq((sbyte)ActiveSlot);
            stream.duq((sbyte)BallSpeed);
            stream.duq((sbyte)mf);
            stream.duq((sbyte)Advantage);
            stream.duq((sbyte)AltTargetIndex);
            stream.duq((sbyte)no);
            stream.dul(Doubles);
            stream.duq((sbyte)HomeSide);
            stream.duo(global::PlayerController.fqa);
            stream.duo(global::PlayerController.fqb);
            stream.duq((sbyte)FrameCount);
            stream.duo(global::PlayerController.fqi);
            stream.duq((sbyte)sc);
            stream.duo(DiveStartAnim);
            stream.duo(Ball.fey);
            stream.duo(Ball.vt);
            stream.dul(Ball.ffd);
            stream.duo(Ball.fez);
            stream.duo(ForehandAnim);
            stream.duo(BackhandAnim);
            stream.duo(Gravity);
            stream.duo(Bounce);
            // These two zero bytes hold positions in the stream, and Deserialize reads and
            // discards them.
            stream.duq((sbyte)0);
            stream.duq((sbyte)0);
            stream.duo(Ball.ffa);
            stream.duo(Ball.ffb);
            stream.duo(Ball.ffc.vr);
            stream.duo(Ball.ffc.vs);
            stream.duo(Ball.ffc.vt);
            stream.duo(Ball.ffc.vu);
            // The counts 43, 42, 38 and 2×18 must match the loops in Deserialize exactly, or every
            // later field shifts.
            for (int i = 0; i < 43; i++)
            {
                stream.duo(global::PlayerController.ModifierTable[i]);
            }
            stream.dup((byte)mc);
            stream.duo(ChangeEndAnim);
            stream.duo(TimeoutAnim);
            stream.duo(ReplayAnim);
            stream.duo(SlowAnim);
            stream.dup((byte)rs);
            stream.duq((sbyte)PrevPlayer);
            stream.duq((sbyte)PrevPrevPlayer);
            stream.dul(global::NetBase.kio == (global::NetBase.EStatus)6);
            stream.duq((sbyte)global::NetBase.pt);
            stream.duo(global::PlayerController.fqc);
            stream.duo(global::PlayerController.ExtraScale);
            stream.dul(ClosedRoof);
            stream.duo(global::PlayerController.BrakeOffset);
            stream.duo(global::PlayerController.SoulBonus);
            stream.dul(HasNet);
            stream.duo(global::PlayerController.fqd);
            stream.duo(global::PlayerController.csx);
            stream.duo(global::PlayerController.csy);
            stream.duj(Counter);
            stream.duo(Acceleration);
            stream.duo(global::PlayerController.Weight);
            stream.dug(Stadium.lightScale);
            stream.duk(Stadium.randomSeed);
            stream.dul(AutoAdjustScores);
            stream.dul(Replay);
            // A null title is written as an empty string, and Deserialize turns it back into null.
            stream.dus(MatchTitle ?? string.Empty);
            for (int i = 0; i < PlayerNames.Length; i++)
            {
                stream.dus(PlayerNames[i]);
                stream.dus(PlayerLabels[i]);
            }
            stream.dus(Commentator);
            stream.dus(LineJudgeName);
            stream.dus(Label);
            stream.duo(RestartAnim);
            stream.duh((short)global::CoachData.PlayerState.PlayerRecord.GetFormatVersion());
            stream.duh((short)CPlayerBnk.SaveVersion());
            for (int i = 0; i < 4; i++)
            {
                global::PlayerController player = Players[i];
                stream.duq((sbyte)(byte)player.Car.Soul);
                if ((byte)player.Car.Soul == (byte)0)
                {
                    continue;
                }
                player.Car.Write(stream);
                player.fso.Save(stream, true);
                for (int j = 0; j < 42; j++)
                {
                    stream.duo(player.Tuning[j]);
                    stream.duo(player.previousStats[j]);
                }
                for (int j = 0; j < 38; j++)
                {
                    stream.duo(player.Gains[j]);
                }
                for (int side = 0; side < 2; side++)
                {
                    for (int j = 0; j < 18; j++)
                    {
                        stream.duh((short)player.Strategy[side][j]);
                        stream.duh((short)player.DefaultStrategy[side][j]);
                    }
                }
                stream.dup((byte)player.fzf);
                stream.duo(player.Rate);
                stream.duo(player.ChargeLevel);
                stream.duo(player.Aggression);
                stream.duo(player.staminaState);
                stream.duo(player.fatigueLimit);
                stream.duo(player.fsk);
                stream.duo(player.Scale2);
                stream.duo(player.PreviousCost);
                stream.dul(player.fzp);
                stream.duo(player.cornerForce);
            }
            stream.duj(4660);
            return true;
        }

        /// <summary>
        /// Reads a stream written by Serialize. Fields newer than the stream's version byte are
        /// skipped or given defaults. It returns the stadium index and stores the version in
        /// DemoVersion. A wrong trailer only logs an error; IsTimeout is still set and the index is
        /// returned.
        /// </summary>
        internal int Deserialize(global::SaveStream stream)
        {
            int version = DemoVersion = stream.dty();
            // Version 0 streams have one index, which serves as both ground and stadium.
            if (version >= 1)
            {
                ActiveGround = stream.dtq();
            }
            int stadiumIndex = stream.dtq();
            if (version < 1)
            {
                ActiveGround = stadiumIndex;
            }
            ActiveSlot = stream.dtz();
            BallSpeed = stream.dtz();
            mf = (global::Handedness)(byte)stream.dtz();
            Advantage = stream.dtz();
            AltTargetIndex = stream.dtz();
            no = (CCourt.MatchFormat)stream.dtz();
            Doubles = stream.dtu();
            HomeSide = stream.dtz();
            global::PlayerController.fqa = stream.dtx();
            global::PlayerController.fqb = stream.dtx();
            FrameCount = stream.dtz();
            global::PlayerController.fqi = stream.dtx();
            sc = (global::Surface)stream.dtz();
            if (version >= 6)
            {
                DiveStartAnim = stream.dtx();
            }
            Ball.fey = stream.dtx();
            Ball.vt = stream.dtx();
            Ball.ffd = stream.dtu();
            Ball.fez = stream.dtx();
            ForehandAnim = stream.dtx();
            BackhandAnim = stream.dtx();
            Gravity = stream.dtx();
            if (version >= 5)
            {
                Bounce = stream.dtx();
            }
            // Two bytes with no stored meaning are read so later fields stay aligned.
            stream.dtz();
            stream.dtz();
            Ball.ffa = stream.dtx();
            Ball.ffb = stream.dtx();
            Ball.ffc.vr = stream.dtx();
            Ball.ffc.vs = stream.dtx();
            Ball.ffc.vt = stream.dtx();
            Ball.ffc.vu = stream.dtx();
            for (int i = 0; i < 43; i++)
            {
                global::PlayerController.ModifierTable[i] = stream.dtx();
            }
            mc = (global::CheatFlags)stream.dty();
            ChangeEndAnim = stream.dtx();
            TimeoutAnim = stream.dtx();
            ReplayAnim = stream.dtx();
            SlowAnim = stream.dtx();
            rs = (CCourt.ServeState)stream.dtz();
            PrevPlayer = stream.dtz();
            PrevPrevPlayer = stream.dtz();
            IsLetServe = stream.dtu();
            global::NetBase.pt = stream.dtz();
            global::PlayerController.fqc = stream.dtx();
            global::PlayerController.ExtraScale = stream.dtx();
            ClosedRoof = stream.dtu();
            global::PlayerController.BrakeOffset = stream.dtx();
            global::PlayerController.SoulBonus = stream.dtx();
            HasNet = stream.dtu();
            global::PlayerController.fqd = stream.dtx();
            // A zero fqd is replaced with cyk(100).
            if (!(bool)global::PlayerController.fqd)
            {
                global::PlayerController.fqd = global::FixedConst.cyk(100);
            }
            global::PlayerController.csx = stream.dtx();
            global::PlayerController.csy = stream.dtx();
            Counter = stream.dts();
            Acceleration = stream.dtx();
            global::PlayerController.Weight = stream.dtx();
            Stadium.lightScale = stream.dtp();
            Stadium.randomSeed = stream.dtt();
            // Streams older than version 2 carry no record or bank versions, so 1 and 4 are
            // assumed when loading players.
            int recordVersion = 1;
            int bankVersion = 4;
            if (version >= 2)
            {
                AutoAdjustScores = stream.dtu();
                Replay = stream.dtu();
                MatchTitle = stream.dua();
                if (MatchTitle.Length == 0)
                {
                    MatchTitle = null;
                }
                for (int i = 0; i < PlayerNames.Length; i++)
                {
                    PlayerNames[i] = stream.dua();
                    PlayerLabels[i] = stream.dua();
                }
                if (version >= 3)
                {
                    Commentator = stream.dua();
                    LineJudgeName = stream.dua();
                    if (version >= 6)
                    {
                        Label = stream.dua();
                        if (version >= 7)
                        {
                            RestartAnim = stream.dtx();
                        }
                        else
                        {
                            // Version 6 streams lack RestartAnim, so a random value from
                            // cyk(0..99) is used.
                            RestartAnim = global::FixedConst.cyk((int)(global::TournamentData.NextFloat() * 100f));
                        }
                    }
                }
                recordVersion = stream.dtq();
                bankVersion = stream.dtq();
            }
            else
            {
                // Pre-version-2 streams have no names. Replay, the first player name, the title
                // and the commentator are cleared, and other names keep their current values.
                Replay = false;
                PlayerNames[0] = null;
                MatchTitle = null;
                Commentator = null;
            }
            for (int i = 0; i < 4; i++)
            {
                global::PlayerController player = Players[i];
                player.Car.Soul = (global::SoulKind)(byte)stream.dtz();
                if ((byte)player.Car.Soul == (byte)0)
                {
                    continue;
                }
                player.Car.Load(stream, recordVersion);
                player.fso.Load(stream, bankVersion, true);
                for (int j = 0; j < 42; j++)
                {
                    // Both values are read to keep the stream aligned, and Tuning then takes the
                    // previousStats value.
                    player.Tuning[j] = stream.dtx();
                    player.previousStats[j] = stream.dtx();
                    player.Tuning[j] = player.previousStats[j];
                }
                for (int j = 0; j < 38; j++)
                {
                    player.Gains[j] = stream.dtx();
                }
                for (int side = 0; side < 2; side++)
                {
                    for (int j = 0; j < 18; j++)
                    {
                        player.Strategy[side][j] = stream.dtq();
                        // Before version 4, DefaultStrategy is not stored and becomes 100 for
                        // entry 0 and 0 for the rest.
                        player.DefaultStrategy[side][j] = version >= 4 ? stream.dtq() : j == 0 ? 100 : 0;
                    }
                }
                player.fzf = stream.dty();
                player.Rate = stream.dtx();
                player.ChargeLevel = stream.dtx();
                player.Aggression = stream.dtx();
                player.staminaState = stream.dtx();
                player.fatigueLimit = stream.dtx();
                player.fsk = stream.dtx();
                player.Scale2 = stream.dtx();
                player.PreviousCost = stream.dtx();
                player.fzp = stream.dtu();
                if (version >= 2)
                {
                    player.cornerForce = stream.dtx();
                }
            }
            if (version < 2)
            {
                // Old streams derive AutoAdjustScores: it is true only when both the first two
                // slots have a TourNum other than -1.
                AutoAdjustScores = Players[0].fso.TourNum != -1 && !(Players[1].fso.TourNum == -1);
            }
            // The trailer must match the value Serialize writes. A mismatch means a read or write
            // order disagreed somewhere.
            if (stream.dts() != 4660)
            {
                UnityEngine.Debug.LogError("Error: .dmo header corrupted!\n");
            }
            IsTimeout = true;
            return stadiumIndex;
        }
    }
}
