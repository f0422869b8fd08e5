using System;
using Xunit;

namespace Game.Tests
{
using XAssert = Xunit.Assert;

// Players through the first commit's code: the run profile, the strategy string, the shot and the AI's plan.
public class PlayerTests
{
	// The court creates its four players and the ball; each player gets a profile, a record and mid-level stats.
	static n.CCourt NewCourt()
	{
		DataFolder.Enter();
		new UnityEngine.GameObject("Main").AddComponent<CGameTe>().cka("Tennis.Ini");
		n.CCourt court = new n.CCourt();
		PlayerController.Game = court;
		for (int i = 0; i < 4; i++)
		{
			PlayerController p = court.Players[i];
			p.ActiveSide = i;
			// Even-numbered players take one end and odd-numbered players the other.
			p.Circuit.Set((i & 1) == 0 ? 1 : -1);
			p.fso = new n.CPlayerBnk();
			p.Car = new CoachData.PlayerState.PlayerRecord();
			p.matchRecord = Telemetry.SaveStore.OpenRecord("InGame_p" + (i + 1), true, true);
			// All 42 stats, current and previous, start at 50.
			for (int k = 0; k < 42; k++)
				p.Tuning[k] = p.previousStats[k] = (Fixed)50;
			p.Gains[31] = p.Gains[32] = (Fixed)0;
			p.Gains[33] = (Fixed)180;
			// Each player starts at 1189 along its own end's sign.
			p.PosY = (Fixed)(1189 * p.Circuit.Value);
		}
		return court;
	}

	[Fact]
	public void SimulateRaceGivesTheSpeedProfileThatTheSegmentsSolve()
	{
		PlayerController p = NewCourt().Players[0];
		p.SimulateRace();
		XAssert.True(p.Grip > 0);
		int solved = 0;
		foreach (PlayerController.SpeedSegment s in p.Segments)
		{
			// Segments with no time are unused.
			if (s.Time <= 0)
				continue;
			// Each segment's force at its end time must give its distance, within
			// FixedConst.cyk(1).
			XAssert.True(MathUtil.cwo(s.Force(s.Time) - s.Dist) < FixedConst.cyk(1));
			for (int k = 1; k <= 4; k++)
			{
				// SolveTime must invert Force at each quarter of the segment.
				Fixed t = s.Time * k / 4;
				XAssert.True(MathUtil.cwo(s.SolveTime(-s.Force(t)) - t) < FixedConst.cyk(1), "t = " + t.ToFloat() + " got " + s.SolveTime(-s.Force(t)).ToFloat());
			}
			solved++;
		}
		// At least six segments must have been solved.
		XAssert.True(solved >= 6);
		XAssert.True(p.endSplit.Time > 0);
	}

	[Fact]
	public void ParseStrategyReadsTheSlidersAndRejectsABadString()
	{
		PlayerController p = NewCourt().Players[0];
		p.ParseStrategy("Strategy=F10 20 30 P40 50");
		XAssert.Equal(new[] { 10, 20, 30 }, p.Strategy[0][..3]);
		XAssert.Equal(new[] { 40, 50, 0 }, p.Strategy[1][..3]);
		XAssert.Equal(p.Strategy[1][1], p.DefaultStrategy[1][1]);
		p.ParseStrategy("X 10 20");
		XAssert.All(p.Strategy[0], v => XAssert.Equal(0, v));
		XAssert.All(p.Strategy[1], v => XAssert.Equal(0, v));
	}

	[Fact]
	public void ComputeDamageGivesInForASafeShotAndOutForAReckless()
	{
		PlayerController p = NewCourt().Players[0];
		p.SimulateRace();
		Fixed power, spin, quality;
		int safe = 0, reckless = 0;
		for (int i = 0; i < 50; i++)
		{
			// The same shot repeated 50 times must always go in or always go out.
			if (p.ComputeDamage((Fixed)0, out power, out spin, out quality, (Fixed)1, (Fixed)0))
				safe++;
			if (p.ComputeDamage((Fixed)(-1), out power, out spin, out quality, (Fixed)0, (Fixed)0))
				reckless++;
			// Power stays between 90 and 250 for both shots.
			XAssert.True(power > 90 && power < 250);
		}
		XAssert.Equal(50, safe);
		XAssert.Equal(0, reckless);
	}

	[Fact]
	public void PlanInterceptPlansAHitPointOnTheBallsPath()
	{
		n.CCourt court = NewCourt();
		PlayerController receiver = court.Players[1];
		receiver.SimulateRace();
		receiver.ComputeHitPoints();
		receiver.PosX = (Fixed)0;
		receiver.PosY = (Fixed)(-1189);
		court.Ball.bss((Fixed)0, (Fixed)1189, (Fixed)100, false);
		court.Ball.fdy = new Point3((Fixed)1, (Fixed)(-24), (Fixed)4);
		court.Ball.bsk((Fixed)0, (Fixed)0, true, default(CameraCut));
		// A positive value here shows the ball's path was computed before planning.
		XAssert.True(court.Ball.ffj[0] > 0);
		XAssert.True(receiver.PlanIntercept());
		XAssert.NotNull(receiver.Node);
		bool onPath = false;
		for (int i = 0; i < court.Ball.fff; i++)
			onPath |= court.Ball.bsx(i, false, false) == receiver.Node;
		XAssert.True(onPath);
		XAssert.True(receiver.AimMode > 0);
	}
	// The sweet-spot calibration (a tool): while the court calibrates, a player in dump mode plays the serve's hit
	// frame and logs where its racket's sweet spot stands, for its Service file.
	[Fact]
	public void CalibrationLogsTheServeSweetSpotOfTheRacket()
	{
		n.CCourt court = NewCourt();
		PlayerController p = court.Players[0];
		// The player's model (art that isn't shipped): its placeholder gets the bones the calibration reaches.
		UnityEngine.GameObject model = (UnityEngine.GameObject)UnityEngine.Resources.Load("Calibrated", typeof(UnityEngine.GameObject));
		foreach (string bone in new[] { "Base", "Pelvis", "ThighL", "ThighR", "HandL", "Racket" })
			new UnityEngine.GameObject(bone).transform.SetParent(model.transform, false);
		// In Unity metres (x, height, depth). The 180-degree turn makes x 0.3 and depth 0.1 into
		// -30 and -10 cm, and the height 1.2 into 120 cm, listed last.
		model.transform.Find("Racket").localPosition = new UnityEngine.Vector3(0.3f, 1.2f, 0.1f);
		CGameTe.Config = Telemetry.SaveStore;
		p.LoadMesh("Calibrated", n.CObject3D.MaterialMode.None, false, false, false);
		p.boneMapSection = "Calibrated";
		p.el = new n.CAnimator(p.dad);
		p.FindBones();
		// The file name the log tells you to copy into: Service/Server.txt.
		p.fso.Files[0] = "Server";
		p.playMode = PlayMode.Dump;
		court.Calibrating = true;
		System.IO.StringWriter log = new System.IO.StringWriter();
		System.IO.TextWriter console = Console.Out;
		// The calibration writes its lines to the console.
		Console.SetOut(log);
		p.ComputeHitPoints();
		Console.SetOut(console);
		XAssert.Contains("copy the line(s) below to 'Service/Server.txt'", log.ToString());
		// The racket bone, turned with the player facing the net (180 degrees), in court axes (cm, height last).
		XAssert.Contains("SweetSpot: -30.0 -10.0 120.0 0.000 0.000 1.000", log.ToString());
	}
}
}
