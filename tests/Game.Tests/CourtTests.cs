namespace GameTests;

using System.IO;
using n;
using Xunit;

public class CourtTests
{
	// A best of three sets on a new court (or the given one, e.g. the game's), each player with his record and
	// profile.
	internal static CCourt NewMatch(CCourt court = null)
	{
		DataFolder.Enter();
		Telemetry.SaveStore = new SaveStore("Tennis.Ini");
		CGame.Saves = new TournamentData();
		CGame.Saves.cqj = TournamentData.ClipSet.cam;
		court ??= new CCourt();
		court.CallIndex = 1;
		court.BallSpeed = 6;
		court.Advantage = 7;
		court.AltTargetIndex = 10;
		court.HomeSide = 2;
		court.ServingSide = 2;
		court.GiveUpTeam = -1;
		for (int i = 0; i < 5; i++)
			court.PenaltyTable[i][0] = court.PenaltyTable[i][1] = -1;
		court.Ball.feh.Set(1);
		for (int i = 0; i < 4; i++)
		{
			court.Players[i].Car ??= new CoachData.PlayerState.PlayerRecord();
			court.Players[i].fso ??= new CPlayerBnk();
		}
		return court;
	}

	static void Points(CCourt court, int side, int count)
	{
		for (int i = 0; i < count; i++)
			court.Debugger(side, true);
	}

	[Fact]
	public void HeaderRoundTrip()
	{
		CCourt a = NewMatch();
		a.ActiveGround = 3; a.ActiveSlot = 4; a.Doubles = true; a.HasNet = true; a.ClosedRoof = true; a.Counter = 77;
		a.MatchTitle = "Final"; a.PlayerNames[0] = "Ann"; a.PlayerNames[1] = "Bea"; a.PlayerLabels[0] = "A"; a.PlayerLabels[1] = "B";
		a.Commentator = "Umpire01"; a.LineJudgeName = "LineJudge"; a.Label = "UmpireUK_1"; a.Stadium.loadedIndex = 5; a.Stadium.lightScale = 0.75f;
		string path = Path.GetFullPath("header.dmo");
		SaveStream writer = SaveStream.Create(path);
		Assert.True(a.Serialize(writer));
		writer.Close();
		CCourt b = new CCourt();
		for (int i = 0; i < 4; i++)
			b.Players[i].Car ??= new CoachData.PlayerState.PlayerRecord();
		SaveStream reader = SaveStream.drl(path, FileAccess.Read, true);
		Assert.Equal(5, b.Deserialize(reader));
		reader.Close();
		Assert.Equal(3, b.ActiveGround); Assert.Equal(4, b.ActiveSlot); Assert.Equal(6, b.BallSpeed); Assert.Equal(7, b.Advantage);
		Assert.Equal(10, b.AltTargetIndex); Assert.Equal(2, b.HomeSide); Assert.True(b.Doubles); Assert.True(b.HasNet); Assert.True(b.ClosedRoof);
		Assert.Equal(77, b.Counter); Assert.Equal("Final", b.MatchTitle); Assert.Equal(new[] { "Ann", "Bea" }, b.PlayerNames);
		Assert.Equal(new[] { "A", "B" }, b.PlayerLabels); Assert.Equal("Umpire01", b.Commentator); Assert.Equal("LineJudge", b.LineJudgeName);
		Assert.Equal("UmpireUK_1", b.Label); Assert.Equal(0.75f, b.Stadium.lightScale); Assert.Equal(7, b.DemoVersion);
	}

	[Fact]
	public void PointsGamesSetsAndTieBreak()
	{
		CCourt court = NewMatch();
		Points(court, 0, 3);
		Assert.Equal(3, court.FaultCounts[0]);
		Points(court, 1, 3);
		Assert.Equal(1, court.BallTimer);
		Points(court, 0, 1);
		Points(court, 1, 1);
		Assert.Equal(3, court.FaultCounts[0]);
		Assert.Equal(2, court.BallTimer);
		Points(court, 0, 2);
		Assert.Equal(1, court.SetScores[0][0]);
		Assert.Equal(0, court.FaultCounts[0] + court.FaultCounts[1]);
		Assert.Equal(Difficulty2.xv, court.aes);
		Assert.Equal(1, court.PrevPrevPlayer);
		court.aes = court.aet;
		Points(court, 1, 4);
		Assert.Equal(1, court.SetScores[0][1]);
		Assert.Equal(Difficulty2.xu, court.aes);
		for (int game = 2; game < 12; game++)
			Points(court, game & 1, 4);
		Assert.Equal(6, court.SetScores[0][0]);
		Assert.Equal(6, court.SetScores[0][1]);
		Assert.Equal(3, court.RallyPhase);
		Assert.Equal(2, court.CallIndex);
		Points(court, 1, 6);
		Assert.Equal(Difficulty2.xv, court.aes);
		Points(court, 0, 8);
		Assert.Equal(7, court.SetScores[0][0]);
		Assert.Equal(6, court.SetScores[0][1]);
		Assert.Equal(6, court.PenaltyTable[0][1]);
		Assert.Equal(1, court.DoubleFaults[0]);
		Assert.Equal(1, court.CurrentSet2);
		Assert.Equal(0, court.RallyPhase);
		Assert.Equal(1, court.CallIndex);
		for (int game = 0; game < 6; game++)
			Points(court, 0, 4);
		Assert.Equal(2, court.DoubleFaults[0]);
		Assert.Equal(Difficulty2.xs, court.aes);
	}

	// Training (no call, CallIndex 0): a point is only counted for its side, no game is played, and each player
	// goes back to the middle of his baseline for the next ball.
	[Fact]
	public void TrainingPointCountsNoGameAndSendsThePlayersBack()
	{
		CCourt court = NewMatch();
		court.CallIndex = 0;
		for (int i = 0; i < 4; i++)
		{
			court.Players[i].Car.Soul = i < 2 ? SoulKind.Computer : SoulKind.None;
			court.Players[i].Circuit.Set((i & 1) == 0 ? 1 : -1);
		}
		court.PlayerActive[0] = court.PlayerActive[1] = false;
		Points(court, 1, 5);
		Assert.Equal(5, court.FaultCounts[1]);
		Assert.Equal(0, court.FaultCounts[0]);
		Assert.Equal(0, court.SetScores[0][0] + court.SetScores[0][1]);
		Assert.Equal(1, court.LastHitIndex);
		Assert.Equal(Difficulty2.xu, court.aes);
		Assert.Equal(1300, court.Players[0].AnchorPosition.y.ToInt());
		Assert.Equal(-1300, court.Players[1].AnchorPosition.y.ToInt());
		Assert.Equal(0, court.Players[1].AnchorPosition.x.ToInt());
	}

	[Fact]
	public void MatchLogEntry()
	{
		CCourt court = NewMatch();
		TournamentData tour = new TournamentData();
		CGame.Saves = tour;
		tour.StartNew(TournamentData.ModeEvent.NewGame);
		tour.cqj = TournamentData.ClipSet.Tour;
		for (int i = 0; i < 2; i++)
		{
			court.Players[i].fso.TourNum = (short)i;
			court.Players[i].fso.Name = i == 0 ? "Ann Alpha" : "Bea Beta";
		}
		court.SetScores[0][0] = 6; court.SetScores[0][1] = 4;
		court.SetScores[1][0] = 7; court.SetScores[1][1] = 6; court.PenaltyTable[1][1] = 5;
		court.CurrentSet2 = 1;
		court.DoubleFaults[0] = 2;
		// A trial writes no career match log (its path is "<none>"); the training club's is written.
		court.WriteMatchLog(DemoMode.None);
		Assert.False(File.Exists(CGameTe.GetMatchLogPath(true, out int index, false)));
		tour.cqj = TournamentData.ClipSet.cam;
		court.WriteMatchLog(DemoMode.None);
		string log = File.ReadAllText(CGameTe.GetMatchLogPath(false, out index, false));
		Assert.Contains("Ann Alpha", log);
		Assert.Contains("Bea Beta", log);
		Assert.Contains(" 6/4 7/6(5)", log);
		Assert.StartsWith(File.ReadAllText("Ini/MatchLog-Header.html"), log);
		Assert.EndsWith("</body>\n</html>\n", log);
	}
}
