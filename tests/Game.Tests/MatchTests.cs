using n;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
using Assert = Xunit.Assert;

public class MatchTests
{
	// A match as the court tests set one up (best of three), held by a game as the program holds it (CGameTe.Court).
	static CCourt NewMatch()
	{
		// The match is built on CGameTe.Court, so the current game is set first.
		CGameSys.m_pCurrent = new CGameTe();
		CCourt court = GameTests.CourtTests.NewMatch(CGameTe.Court);
		PlayerController.Game = court;
		// No stadium scene outside Unity: no umpire, line judges or ball boys animate.
		foreach (AnimationTrack track in court.Animators)
			track.Anim = AnimState.None;
		court.aes = Difficulty2.xu;
		// 1 << 30 (1073741824) puts the next point out of reach, so no point starts by itself.
		court.NextPointTime = 1 << 30;
		return court;
	}

	// The step Unity runs each fixed update (FixedUpdate -> RunFixedStep -> FixedStep, which would swallow a crash).
	static void FixedStep(CGameTe game)
	{
		// FixedStep is non-public, so reflection calls it.
		typeof(CGameTe).GetMethod("FixedStep", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(game, null);
	}

	// Each player gets mid-level stats, his record and his run profile, on his baseline (side 0 at -y, as
	// ResetRally turns them).
	static void Ready(CCourt court)
	{
		for (int i = 0; i < 4; i++)
		{
			PlayerController p = court.Players[i];
			p.ActiveSide = i;
			// Even slots take -1 (side 0, at -y), odd ones +1; PosY below puts each at -1189 or
			// 1189.
			p.Circuit.Set((i & 1) == 0 ? -1 : 1);
			p.matchRecord = Telemetry.SaveStore.OpenRecord("InGame_p" + (i + 1), true, true);
			// All 42 stats and their previous values at 50.
			for (int k = 0; k < 42; k++)
				p.Tuning[k] = p.previousStats[k] = (Fixed)50;
			p.PosY = (Fixed)(1189 * p.Circuit.Value);
			p.SimulateRace();
		}
	}

	// Skipping to the end of the game in an exhibition, the tour's thread as the program's start leaves it (its first
	// step taken): each frame's FixedStep runs the court's tick up to fcb times, so the game (thousands of steps) is
	// over within a few hundred frames, and the skip stops with it counted in the set's score.
	[Fact]
	public void FastForwardToTheEndOfTheGameStopsWithTheGameCounted()
	{
		CGameTe game = MatchGame(false);
		System.Threading.Thread tour = WeekTests.StartTourThread(game);
		game.StartMatch(new ResourceHandle.CommandArgs("StartMatch", "Exhibition", "Computer"));
		CCourt court = CGameTe.Court;
		CGameTe.BeginPhase(Cue.bgc);
		int frames = 0;
		// At most 1000 frames; the loop ends as soon as the phase leaves bgc.
		while (CGameTe.faw == Cue.bgc && frames++ < 1000)
			FixedStep(game);
		WeekTests.StopTourThread(tour);
		Assert.Equal(Cue.bfz, CGameTe.faw);
		// Exactly one game is counted in the set, for either side.
		Assert.Equal(1, court.SetScores[0][0] + court.SetScores[0][1]);
	}

	[Fact]
	public void CheatCodeTypedDuringTheMatchWinsTheSet()
	{
		CCourt court = NewMatch();
		foreach (char c in "mtwin")
		{
			// Unity's letter key codes run A to Z in order, so c - 'a' steps from KeyCode.A to the
			// typed letter.
			Input.Press(KeyCode.A + (c - 'a'));
			Assert.True(court.ix());
			Input.Release(KeyCode.A + (c - 'a'));
			// Each letter is released and its frame ended, so the next one is a new press.
			Input.EndFrame();
		}
		// The cheat gives side 0 the set and moves on to the next; the typed buffer is cleared.
		Assert.Equal(1, court.DoubleFaults[0]);
		Assert.Equal(1, court.CurrentSet2);
		Assert.Equal(CheatFlags.CheatWin, court.PendingCheat);
		Assert.Equal(string.Empty, court.CheatBuffer);
	}
	// A shot that lands in and bounces twice out of the receiver's reach: the fixed steps fly the ball along its
	// path, count its bounces and end the point at the second one, won by the side that hit it.
	[Fact]
	public void BallThatBouncesTwiceEndsThePointForItsHitter()
	{
		CCourt court = NewMatch();
		CGameTe game = (CGameTe)CGameSys.m_pCurrent;
		CGameSys.m_Active = true;
		CGameTe.eyk = true;
		Ready(court);
		court.aes = Difficulty2.xp;
		court.oq = GameState.yt;
		// The ball starts at y -1100, 100 high, in side 0's half; its predicted first bounce must
		// land in the far half, 0 to 1189.
		court.Ball.bss((Fixed)0, (Fixed)(-1100), (Fixed)100, false);
		court.Ball.fdy = new Point3((Fixed)0, (Fixed)20, (Fixed)4);
		court.Ball.bsk((Fixed)0, (Fixed)0, true, default(CameraCut));
		Point3 bounce = court.Ball.bsx(court.Ball.ffj[0], false, false).Pos;
		Assert.True(bounce.y > 0 && bounce.y < 1189);
		int steps = 0;
		// Bounded at 500 steps; the point's end moves aes off xp.
		while (court.aes == Difficulty2.xp && steps++ < 500)
			FixedStep(game);
		// The point ends on exactly the step count held in ffj[1].
		Assert.Equal(court.Ball.ffj[1], steps);
		Assert.Equal(2, court.Ball.fei);
		Assert.Equal(Difficulty2.xu, court.aes);
		// The point goes to side 0, which hit the ball.
		Assert.Equal(new[] { 1, 0 }, new[] { court.FaultCounts[0], court.FaultCounts[1] });
	}
	// A rally live on the court, the ball at a (side 0 serves from -y), flown step by step to its first bounce (the
	// umpire's calls on its way).
	static CCourt LiveBallAt(Fixed x, Fixed y, Fixed z)
	{
		CCourt court = NewMatch();
		Ready(court);
		court.aes = Difficulty2.xp;
		court.Ball.Reset();
		court.Ball.bss(x, y, z, false);
		return court;
	}

	static void FlyToTheBounce(CCourt court)
	{
		// Stops at the first bounce, at a call (fek leaves ve), or after 500 steps.
		for (int step = 0; court.Ball.fei == 0 && court.Ball.fek == PointPhase.ve && step < 500; step++)
			court.Ball.bsj();
	}

	// A fast serve aimed at the service box near the net, with no aim error (BuildFrame's launch, cfv, through the
	// flight's drag and spin): it clears the net and lands where it was aimed, in the box across; no call.
	[Fact]
	public void ServeAimedAtTheServiceBoxLandsInItOverTheNet()
	{
		// 30 in from the baseline at -1189, 265 high.
		CCourt court = LiveBallAt((Fixed)80, (Fixed)(-1159), (Fixed)265);
		AthleteStats stats = PlayerController.PendingEnemy;
		stats.KickPower = (Fixed)(-120);
		stats.SwimRate = (Fixed)420;
		stats.Precision = (Fixed)100;
		court.Players[0].BuildFrame(stats, (Fixed)210, (Fixed)0, FixedConst.cyk(17), ClampMode.cyn);
		court.Ball.bsm(true);
		FlyToTheBounce(court);
		Assert.Equal(PointPhase.ve, court.Ball.fek);
		Assert.Equal(1, court.Ball.fei);
		// KickPower and SwimRate are the aimed x and y: the bounce must be within 5 of (-120,
		// 420).
		Assert.True((court.Ball.feb - new Point3((Fixed)(-120), (Fixed)420, (Fixed)0)).cnq() < 5);
	}

	// The return of a serve (Strike's shot) landing between the service line and the baseline is in: a rally shot is
	// judged against the whole court, not the service box.
	[Fact]
	public void ReturnBeyondTheServiceLineIsNotAFault()
	{
		// Beyond the far baseline at 1189.
		CCourt court = LiveBallAt((Fixed)(-150), (Fixed)1300, (Fixed)90);
		court.Ball.bsm(true);
		court.Players[1].Shoot(PlayerController.PendingEnemy, (Fixed)0, (Fixed)(-950), false);
		FlyToTheBounce(court);
		Assert.Equal(1, court.Ball.fei);
		// Past -640, the service line's distance from the net in cm, and still in.
		Assert.True(court.Ball.feb.y < -640);
		Assert.Equal(PointPhase.ve, court.Ball.fek);
		Assert.Equal(0, court.Outcome);
	}

	// A ball called out is dead: the other player's swing at it is not his shot (RecordAction), so the point is still
	// lost by the side that hit it out.
	[Fact]
	public void BallCalledOutAndHitBackIsLostByItsHitter()
	{
		CCourt court = LiveBallAt((Fixed)0, (Fixed)(-1300), (Fixed)90);
		court.Players[0].Shoot(PlayerController.PendingEnemy, (Fixed)0, (Fixed)1500, false);
		FlyToTheBounce(court);
		// Shot to 1500, past the baseline: the ball is called (phase 1) before the other player
		// swings.
		Assert.Equal((PointPhase)1, court.Ball.fek);
		court.Players[1].Shoot(PlayerController.PendingEnemy, (Fixed)0, (Fixed)(-900), false);
		court.Debugger(-1, true);
		Assert.Equal(new[] { 0, 1 }, new[] { court.FaultCounts[0], court.FaultCounts[1] });
	}

	// A second serve out (Serve's shot, recorded as the 2nd service) is a double fault: called once, through
	// RecordFault, which counts it in the set's statistics (the match log's StatDoubleFaults) and the server's record.
	[Fact]
	public void DoubleFaultIsCountedInTheSetsStatistics()
	{
		CCourt court = LiveBallAt((Fixed)80, (Fixed)(-1159), (Fixed)265);
		// Outcome 1 makes this serve the second one.
		court.Outcome = 1;
		PlayerController server = court.Players[0];
		server.Shoot(PlayerController.PendingEnemy, (Fixed)(-100), (Fixed)950, true);
		FlyToTheBounce(court);
		Assert.Equal((PointPhase)1, court.Ball.fek);
		// Values[9] counts the double fault exactly once.
		Assert.Equal(1, court.BallStates[court.CurrentSet2][0].Values[9].ToInt());
		Assert.Equal(new[] { 1, 1 }, new[] { server.Car.Matrix[6][0], server.Car.Matrix[6][2] });
	}

	// Each point's end counts the server's points for the match log by the serve they were played on: won on the first
	// serve in (Values[0], [1]), lost after a second serve in and a return (Values[3] only), a double fault (neither:
	// RecordFault counts it); the fastest serve is the fastest of their speeds (Values[5]).
	[Fact]
	public void ServersPointsAreCountedByTheServeTheyWerePlayedOn()
	{
		CCourt court = LiveBallAt((Fixed)80, (Fixed)(-1159), (Fixed)265);
		// The server is Receiver (UpdateCourtPlay runs his serve), CurrentPlayer returns.
		court.Receiver = 0;
		court.CurrentPlayer = 1;
		Fixed[] stats = court.BallStates[court.CurrentSet2][0].Values;
		Fixed fastest = (Fixed)0;
		void Serve()
		{
			court.Players[0].Shoot(PlayerController.PendingEnemy, (Fixed)(-100), (Fixed)450, true);
			fastest = MathUtil.Max(fastest, PlayerController.PendingEnemy.Speed);
		}
		Serve();
		// Point 1: first serve in, won by the server: Values[0] and [1].
		court.Debugger(0, true);
		// From here the serves are second serves.
		court.Outcome = 1;
		Serve();
		court.Players[1].Shoot(PlayerController.PendingEnemy, (Fixed)0, (Fixed)(-900), false);
		// Point 2: second serve in, returned, lost: Values[3] only.
		court.Debugger(1, true);
		Serve();
		// Point 3: lost on a second serve with no return, counted in none of 0, 1, 3 and 4.
		court.Debugger(1, true);
		Assert.Equal(new[] { 1, 1, 1, 0 }, new[] { stats[0].ToInt(), stats[1].ToInt(), stats[3].ToInt(), stats[4].ToInt() });
		// Values[5] holds the fastest serve speed, which is above 100.
		Assert.True(fastest > 100 && stats[5] == fastest);
	}

	// Training: the ball machine on the far side feeds a ball; the computer player plans where he'll hit it and
	// runs there (the plan's steer, then the run), coming nearer to his planned place step by step.
	[Fact]
	public void ComputerPlayerRunsToWhereHePlansToHitTheFedBall()
	{
		CCourt court = NewMatch();
		court.CallIndex = 0;
		Ready(court);
		// The players' models are art that isn't shipped: their placeholders get the bones and the foot planter.
		court.CourtKey = "Match";
		CGameTe.Config = Telemetry.SaveStore;
		for (int i = 0; i < 4; i++)
		{
			// Each Match_pN placeholder gets the bones and PlantHeels before LoadPlayer builds the
			// player from it.
			GameObject model = (GameObject)Resources.Load("Match_p" + (i + 1), typeof(GameObject));
			foreach (string bone in new[] { "Base", "Pelvis", "Racket", "HandL", "ThighL", "ThighR" })
				new GameObject(bone).transform.SetParent(model.transform, false);
			model.AddComponent<PlantHeels>();
			court.LoadPlayer(i);
			// Slots 0 and 1 are computer players; 2 and 3 stay empty.
			court.Players[i].Car.Soul = i < 2 ? SoulKind.Computer : SoulKind.None;
		}
		court.hy(true);
		court.NextPointTime = 0;
		// With NextPointTime 0 the first tick starts the point: aes goes to xp.
		Assert.True(court.ix());
		Assert.Equal(Difficulty2.xp, court.aes);
		PlayerController receiver = court.Players[0];
		// Five ticks for the fed ball to come and the plan to be made (AimMode > 0).
		for (int step = 0; step < 5; step++)
			Assert.True(court.ix());
		Assert.True(receiver.AimMode > 0);
		Point3 anchor = receiver.AnchorPosition;
		Fixed before = (anchor - receiver.CarPosition).cnq();
		for (int step = 0; step < 20; step++)
			Assert.True(court.ix());
		// The planned place stays put over 20 ticks while the player closes at least 50 on it.
		Assert.Equal(anchor, receiver.AnchorPosition);
		Assert.True((anchor - receiver.CarPosition).cnq() < before - 50);
		// He stands on the same side of the centre line as the planned place.
		Assert.True(receiver.PosX * anchor.x > 0);
	}

	// The game with its court built and a new career, for a match that StartMatch starts (a one-set tie-break:
	// [Match] Games 0, Sets 1, when asked); the game's random numbers from a set seed (as ResyncGame sets them), so
	// the match is played the same each run.
	static CGameTe MatchGame(bool tieBreak)
	{
		CGameTe game = StadiumTests.BuildCourt();
		CGame.Saves = TourTests.StartCareer();
		CGameTe.exz = new CCourt();
		if (tieBreak)
		{
			Telemetry.SaveStore.SetDouble("Match", "Games", 0.0);
			Telemetry.SaveStore.SetDouble("Match", "Sets", 1.0);
		}
		// A set seed, so the match is played the same each run.
		CGameSys.m_Random.dpl(2u, 613566701u, 858993401u);
		CGameSys.m_Active = true;
		return game;
	}

	// An exhibition between two computer players (a one-set tie-break: Games 0, Sets 1) started as the menu's command
	// does, played through the fixed steps to its end: serves, returns and rallies, the points counted by the umpire's
	// calls; the match's log entry, the demo file renamed with the names and score, and the menus again.
	[Fact]
	public void ComputerExhibitionPlaysFromItsStartToItsEnd()
	{
		CGameTe game = MatchGame(true);
		game.StartMatch(new ResourceHandle.CommandArgs("StartMatch", "Exhibition", "Computer"));
		Assert.Equal(gp.None, CGameSys.m_Menu);
		CCourt court = CGameTe.Court;
		int steps = 0, longest = 0;
		bool turned = false;
		// At most 50000 steps.
		while (CGameTe.eyk && steps++ < 50000)
		{
			FixedStep(game);
			longest = System.Math.Max(longest, court.Ball.fej);
			// At the change of ends, a frame's display puts the Unity camera on the other side (cm to m).
			if (!turned && CGameTe.MainCamera.cyr.z > 0f)
			{
				turned = true;
				CGameTe.eyh = 1f;
				court.lg();
				Assert.Equal(CGameTe.MainCamera.cyr * 0.01f, CGameTe.MainCamera.fik.transform.position);
			}
		}
		Assert.True(turned);
		Assert.False(CGameTe.eyk);
		Assert.Equal(gp.Main, CGameSys.m_Menu);
		Assert.Equal("InGame", CGameSys.m_PendingScene);
		CGameSys.m_PendingScene = null;
		Assert.True(longest >= 3);
		// DoubleFaults[0] is 1 when side 0 took the set.
		int winner = court.DoubleFaults[0] == 1 ? 0 : 1;
		Assert.Equal(1, court.SetScores[0][winner]);
		Assert.Equal(0, court.SetScores[0][winner ^ 1]);
		string score = court.PlayerNames[0] + " vs " + court.PlayerNames[1] + " " + court.SetScores[0][0] + "-" + court.SetScores[0][1] + ".dmo";
		Assert.EndsWith(score, CGameSys.m_DemoName);
		Assert.True(System.IO.File.Exists(CGameSys.m_DemoName));
		// The winner's name must appear in the match log file.
		Assert.Contains(court.PlayerNames[winner], System.IO.File.ReadAllText("MatchLog - TrainingClub.001.html"));
	}
	// Its demo, played back after it through the ticks ("StartMatch Demo <name>"), gives the same match: score, time and
	// the match log's statistics (the second match on the court counts its own). Best of three tie-breaks: the
	// playback's check of a set's start (ServeTimer) passes on the second set.
	[Fact]
	public void ComputerMatchsDemoPlaysBackTheSameMatch()
	{
		CGameTe game = MatchGame(true);
		// Sets 2 makes it best of three.
		Telemetry.SaveStore.SetDouble("Match", "Sets", 2.0);
		CCourt court = CGameTe.Court;
		string[] results = new string[2];
		// The playback's checks of each point's end (ReadFrame: frame, clock, random numbers) report on the error output.
		System.IO.TextWriter output = System.Console.Error;
		System.IO.StringWriter errors = new System.IO.StringWriter();
		for (int run = 0; run < 2; run++)
		{
			// The second run plays the demo the first one left, by its file name.
			game.StartMatch(new ResourceHandle.CommandArgs("StartMatch", run == 0 ? "Exhibition" : "Demo", run == 0 ? "Computer" : System.IO.Path.GetFileName(CGameSys.m_DemoName)));
			System.Console.SetError(run == 0 ? output : errors);
			for (int steps = 0; CGameTe.eyk && steps < 50000; steps++)
				FixedStep(game);
			System.Console.SetError(output);
			Assert.False(CGameTe.eyk);
			// Games, penalties, sets, clock, player 0's fatigue, the values of BallStates[5], its
			// bonus seconds and the set number must all match.
			results[run] = string.Join(" ", court.SetScores[0]) + " " + string.Join(" ", court.PenaltyTable[0]) + " " + string.Join(" ", court.DoubleFaults) + " " + CGameTe.dao.vu + " " + court.Players[0].fatigue.vu
				+ " " + string.Join(" ", System.Array.ConvertAll(court.BallStates[5][0].Values, v => v.vu)) + " " + court.BonusSeconds[5] + " " + court.CurrentSet2;
		}
		CGameSys.m_PendingScene = null;
		Assert.Equal(results[0], results[1]);
		Assert.DoesNotContain("Assert failed", errors.ToString());
	}
	// A human player (side 0, the keyboard): D moves him to his right while he waits to serve; Space held serves and,
	// when the computer's return comes, swings at it (a stroke of the planned hit).
	[Fact]
	public void HumanPlayersKeysMoveAndSwingHim()
	{
		CGameTe game = MatchGame(false);
		game.StartMatch(new ResourceHandle.CommandArgs("StartMatch", "Exhibition", "Human"));
		CCourt court = CGameTe.Court;
		PlayerController human = court.Players[0];
		Assert.Equal(SoulKind.Human, human.Car.Soul);
		Fixed start = human.PosX;
		int step = 0;
		// Stops once the ball has been hit twice, side 0's state is 1 and the human is in a swing,
		// from Default up to before SlideForehand; 3000 steps at most.
		for (KeyCode key = KeyCode.D; step < 3000 && !(court.Ball.fej >= 2 && court.PlayerStates[0] == 1 && human.Behavior.Anim >= AnimState.Default && human.Behavior.Anim < AnimState.SlideForehand); step++)
		{
			// After 10 steps of D he must have moved over 20 to his right; then Space is held
			// instead.
			if (step == 10)
			{
				Assert.True(human.PosX > start + 20);
				Input.Release(key);
				key = KeyCode.Space;
			}
			Input.Press(key);
			FixedStep(game);
			Input.EndFrame();
		}
		Input.Release(KeyCode.Space);
		Assert.True(step < 3000);
		Assert.Equal(GameState.yt, court.oq);
	}
	// A career's week stops at the human player's first match of the Grand Slam (week 3); "StartMatch Career" plays
	// it on the court to its end (the human player left alone) and the week goes on with its result in the draw.
	[Fact]
	public void CareerMatchIsPlayedAndItsResultGoesIntoTheDraw()
	{
		CGameTe game = MatchGame(true);
		TournamentData tour = CGame.Saves;
		tour.Calendar.Week = 3;
		tour.PlayWeek();
		Assert.Equal(3, tour.Calendar.Week);
		Assert.Equal(ModeResult.None, tour.CheckWeekPlayed(false));
		int[] players = tour.GetPendingMatch();
		// 19 is the career's human player; side is his slot in the pending match.
		int side = System.Array.IndexOf(players, 19);
		game.StartMatch(new ResourceHandle.CommandArgs("StartMatch", "Career"));
		CCourt court = CGameTe.Court;
		Assert.Equal(SoulKind.Human, court.Players[side].Car.Soul);
		Assert.Equal(SoulKind.Computer, court.Players[side ^ 1].Car.Soul);
		for (int step = 0; CGameTe.eyk && step < 50000; step++)
			FixedStep(game);
		Assert.False(CGameTe.eyk);
		CGameSys.m_PendingScene = null;
		int winner = court.DoubleFaults[0] == 1 ? 0 : 1;
		Assert.Equal(ModeResult.Played, tour.CheckWeekPlayed(false));
		tour.PlayWeek();
		TournamentData.MatchResult played = System.Array.Find(tour.Brackets2[0][0].Match, m => m.Player[0] == players[0] && m.Player[1] == players[1]);
		Assert.Equal(winner, played.Winner);
		// The first two entries of the first set's score.
		Assert.Equal(new sbyte[] { (sbyte)court.SetScores[0][0], (sbyte)court.SetScores[0][1] }, played.Score[0][0..2]);
		// The loser is out in the first round and the week ends; a winner's next match stops it again.
		Assert.Equal(winner == side ? 3 : 4, tour.Calendar.Week);
		Assert.Equal(winner == side ? -1 : 5, tour.GetPlayer(19).Compet[0].LostRound);
	}

	// A career match saved mid-way (the in-match menu's "save and leave": Stop("SaveMatch")) goes on at its score,
	// with the server of the next game, from the main menu's resume.
	[Fact]
	public void SavedCareerMatchResumesAtItsScore()
	{
		CGameTe game = MatchGame(false);
		CGame.Saves.Calendar.Week = 3;
		CGame.Saves.PlayWeek();
		game.StartMatch(new ResourceHandle.CommandArgs("StartMatch", "Career"));
		CCourt court = CGameTe.Court;
		// Plays until three games are done in the set.
		for (int step = 0; court.SetScores[0][0] + court.SetScores[0][1] < 3 && step < 50000; step++)
			FixedStep(game);
		int[] games = { court.SetScores[0][0], court.SetScores[0][1] };
		Assert.True(game.Stop("SaveMatch"));
		CGameSys.m_PendingScene = null;
		Assert.False(CGameTe.eyk);
		// Resuming restores the score and sets InMatch back to 0.
		game.ResumeMatch();
		Assert.True(CGameTe.eyk);
		Assert.Equal(games, new[] { court.SetScores[0][0], court.SetScores[0][1] });
		Assert.Equal(1, court.PrevPrevPlayer);
		Assert.Equal(0, Telemetry.SaveStore.GetInt("WT_Sav", "InMatch", 1));
	}
}
}
