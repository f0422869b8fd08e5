/*
 * Counts points, games and sets of a tennis-style match. jc records the point in the server's
 * statistics and hands it to CountPoint, which counts game or tie-break points and calls WinGame
 * once a side has enough. WinGame counts the game; when the set is won, jf starts the next set, or
 * jg ends the match. Every game won rotates the server once, and ends change after odd game totals
 * and after every six tie-break points.
 */
namespace n
{
    internal partial class CCourt
    {
        internal void jc(int side, bool resetTimer)
        {
            // The server's statistics (the match log's columns): a point played on the first serve in counts in
            // Values[0], on the second in Values[3], and the server's win of it in [1] / [4]; a double fault (the
            // second serve the last shot, the point lost) is counted by RecordFault in [9] instead. The server is
            // Receiver (UpdateCourtPlay runs his UpdateState, the serve; CurrentPlayer returns it).
            int serving = Receiver & 1;
            // A point lost while PlayerStates[1] is 6 is not recorded here; a point the server
            // wins always is.
            if (PlayerStates[1] != 6 || side == serving)
            {
                BallStates[CurrentSet2][serving].Values[Outcome * 3]++;
                if (side == serving)
                {
                    BallStates[CurrentSet2][serving].Values[Outcome * 3 + 1]++;
                }
            }
            SetStage(side);
            LastHitIndex = side;
            CountPoint(side);
            SendScores();
            UpdateScoreboard();
        }

        internal void CountPoint(int side)
        {
            // FaultCounts holds each side's points in the current game or tie-break; WinGame
            // clears both.
            int other = side ^ 1;
            FaultCounts[side]++;
            Ball.feh.Negate();
            // A nonzero RallyPhase marks a tie-break. StartTieBreak sets it to the target minus 4,
            // so a target of 7 gives RallyPhase 3, and winning needs 7 points with a two-point
            // lead.
            if (RallyPhase != 0)
            {
                if (FaultCounts[side] >= RallyPhase + 4 && FaultCounts[side] - FaultCounts[other] >= 2)
                {
                    // Keeps the loser's tie-break points for the set, then restores the server
                    // order saved at StartTieBreak before WinGame rotates it once more.
                    PenaltyTable[CurrentSet2][other] = FaultCounts[other];
                    PrevPrevPlayer = SavedPrevPlayer;
                    PrevPlayer = BounceCount;
                    WinGame(side, true);
                    return;
                }
                int total = FaultCounts[0] + FaultCounts[1];
                // The serve passes after the first point and then every two: totals 1, 3 and 5
                // rotate it, and ends change at 6, 12 and so on.
                if ((total & 1) != 0)
                {
                    RotateServer();
                }
                if (total % 6 == 0)
                {
                    ChangeEnds();
                }
                return;
            }
            // For example, 4-2 wins the game, while 4-3 plays on.
            if (FaultCounts[side] >= 4 && FaultCounts[side] - FaultCounts[other] >= 2)
            {
                WinGame(side, false);
                return;
            }
            // 4-4 falls back to 3-3 before the check below, so BallTimer counts every arrival at
            // 3-3, the first one included.
            if (FaultCounts[0] == 4 && FaultCounts[1] == 4)
            {
                FaultCounts[0] = FaultCounts[1] = 3;
            }
            if (FaultCounts[0] == 3 && FaultCounts[1] == 3)
            {
                BallTimer++;
            }
        }

        internal void RotateServer()
        {
            // Both indices advance by one modulo 4, because + binds before &, so 3 becomes 0.
            PrevPrevPlayer = PrevPrevPlayer + 1 & 3;
            PrevPlayer = PrevPlayer + 1 & 3;
        }

        internal void WinGame(int side, bool tieBreak)
        {
            int other = side ^ 1;
            // games still refers to the finished set's array after jf advances CurrentSet2, so the
            // end change below uses that set's total.
            int[] games = SetScores[CurrentSet2];
            games[side]++;
            FaultCounts[0] = FaultCounts[1] = 0;
            BallTimer = 0;
            Ball.feh.Set(1);
            // With BallSpeed 6: 6-4 or 7-5 takes the set, 6-5 plays on, and 6-6 starts a
            // tie-break. A won tie-break takes the set at once.
            if (tieBreak || games[side] >= BallSpeed && games[side] - games[other] >= 2)
            {
                jf(side);
            }
            else
            {
                // Every game won rotates the server once, either here or inside jf.
                RotateServer();
                if (games[side] == BallSpeed && games[other] == BallSpeed)
                {
                    StartTieBreak();
                }
            }
            // Ends change after an odd game total, 7-6 included, but not once jg has ended the
            // match.
            if (((games[0] + games[1]) & 1) != 0 && aes != global::Difficulty2.xs)
            {
                ChangeEnds();
            }
        }

        internal void StartTieBreak()
        {
            // Indices 2 and 3 are the positions of TieBreak and SuperTieBreak in CallNames.
            if (CurrentSet2 == ServingSide && mf == global::Handedness.bqj)
            {
                RallyPhase = AltTargetIndex - 4;
                CallIndex = 3;
            }
            else
            {
                RallyPhase = Advantage - 4;
                CallIndex = 2;
            }
            // The server order is saved so that CountPoint can undo the tie-break's rotations when
            // the tie-break is won.
            SavedPrevPlayer = PrevPrevPlayer;
            BounceCount = PrevPlayer;
        }

        internal void jf(int side)
        {
            RotateServer();
            // DoubleFaults counts sets won per side; reaching HomeSide ends the match through jg.
            DoubleFaults[side]++;
            RallyPhase = 0;
            if (CallIndex != 0)
            {
                CallIndex = 1;
            }
            if (DoubleFaults[side] >= HomeSide)
            {
                jg(side, false);
                return;
            }
            // Stores the finished set's length as the time since ServeTimer divided by 1000; the
            // next set then starts its clock from now.
            ElapsedSeconds[CurrentSet2] = ((global::CGameTe.dao - ServeTimer) / 1000).ToInt();
            CurrentSet2++;
            ServeTimer = global::CGameTe.dao.ToInt();
            ClockOffset = ExtraMinutes;
            global::CGameTe.LogLocalized("SetWon", new object[0]);
        }

        internal void jg(int side, bool forfeit)
        {
            // jg runs once per match; later calls, such as a Forfeit after the end, return at
            // once.
            if (aes == global::Difficulty2.xs)
            {
                return;
            }
            aes = global::Difficulty2.xs;
            // Once CGameTe.dao reaches this time with aes still xs, ix leaves the match.
            NextPointTime = (global::CGameTe.dao + 3000).ToInt();
            PublishStats(false);
            WritePlayerStats();
            global::CGameTe.LogLocalized(forfeit ? "EOM_Retired" : "GameSetMatch", new object[0]);
            WriteMatchLog(global::CGameSys.m_DemoMode);
        }

        internal void Forfeit(int side, bool notify)
        {
            // notify is passed as jg's forfeit flag, which picks EOM_Retired over GameSetMatch.
            GiveUpTeam = side ^ 1;
            DoubleFaults[side] = HomeSide;
            jg(side, notify);
        }

        internal void kf(int side)
        {
            // Adds a point and sends the scores without CountPoint's game or set checks.
            FaultCounts[side]++;
            SendScores();
        }
    }
}
