/*
 * Covers saving and loading a match in progress, recording and playing back a demo file, and
 * replaying the last point, each on a game that NewGame builds in a fresh data folder. Place sets
 * the ball and both players from a step number, and Positions prints them. A test stores the text
 * of each recorded step, moves everything to step 0, then compares what playback restores. The
 * tests clear the pending scene and, after playback, the demo file and mode, because these are
 * static on CGameSys.
 */
using System.IO;
using Xunit;

namespace Game.Tests
{
using Assert = Xunit.Assert;

// Saved matches, demo files and the replay of the last point.
public class MatchFileTests
{
	// The game object with its court in a match: two players (human and computer) on a new career.
	static CGameTe NewGame()
	{
		DataFolder.Enter();
		CGameTe game = new UnityEngine.GameObject("Main").AddComponent<CGameTe>();
		game.cka("Tennis.Ini");
		CGame.Saves = new TournamentData();
		CGame.Saves.StartNew(TournamentData.ModeEvent.NewGame);
		n.CCourt court = CGameTe.Court;
		PlayerController.Game = court;
		court.CallIndex = 1;
		court.HomeSide = 2;
		court.ServingSide = 2;
		court.GiveUpTeam = -1;
		court.PlayerNames[0] = "Ann";
		court.PlayerNames[1] = "Bea";
		// All four player slots get a fresh bank, a record and their own InGame_p1 to InGame_p4
		// ini record, though only the first two get a controller kind below.
		for (int i = 0; i < 4; i++)
		{
			PlayerController p = court.Players[i];
			p.fso = new n.CPlayerBnk();
			p.Car = new CoachData.PlayerState.PlayerRecord();
			p.matchRecord = Telemetry.SaveStore.OpenRecord("InGame_p" + (i + 1), true, true);
		}
		court.Players[0].Car.Soul = SoulKind.Human;
		court.Players[1].Car.Soul = SoulKind.Computer;
		court.aes = Difficulty2.xp;
		return game;
	}

	// A player model with the bones the replay stores.
	static void Skeleton(PlayerController p)
	{
		UnityEngine.GameObject prefab = (UnityEngine.GameObject)UnityEngine.Resources.Load("Skeleton", typeof(UnityEngine.GameObject));
		// Every call shares the loaded prefab, so bones are added to it only the first time; the
		// second player's call finds them already there.
		if (prefab.transform.childCount == 0)
			foreach (string bone in new[] { "Base", "Pelvis", "Racket", "ThighL", "ThighR" })
				new UnityEngine.GameObject(bone).transform.SetParent(prefab.transform, false);
		CGameTe.Config ??= Telemetry.SaveStore;
		p.LoadMesh("Skeleton", n.CObject3D.MaterialMode.None, false, false, false);
		p.boneMapSection = "Skeleton";
		p.FindBones();
	}

	static void Place(n.CCourt court, int step)
	{
		// Step 1 puts the ball at (10, 21, -5) and the players at (1, -1188, 0) and (-1, 1188, 0).
		// Step 0 differs from every recorded step, so a match after playback shows the frame was
		// restored.
		court.Ball.cyr = new Point3((Fixed)(10 * step), (Fixed)(20 + step), (Fixed)(-5 * step));
		court.Players[0].CarPosition = new Point3((Fixed)step, (Fixed)(-1189 + step), (Fixed)0);
		court.Players[1].CarPosition = new Point3((Fixed)(-step), (Fixed)(1189 - step), (Fixed)0);
	}

	static string Positions(n.CCourt court)
	{
		string text = "";
		foreach (Point3 v in new[] { court.Ball.cyr, court.Players[0].CarPosition, court.Players[1].CarPosition })
			text += v.x + "," + v.y + "," + v.z + " ";
		return text;
	}

	[Fact]
	public void StopSaveMatchThenLoadMatchGivesTheSameCareerAndResult()
	{
		CGameTe game = NewGame();
		TournamentData tour = CGame.Saves;
		tour.cqj = TournamentData.ClipSet.can;
		tour.Calendar.Week = 9;
		tour.CurrentResult.Player[0] = 19;
		tour.CurrentResult.Player[1] = 4;
		tour.CurrentResult.Round = 2;
		CGameTe.Court.SetScores[0][0] = 6;
		CGameTe.Court.SetScores[0][1] = 3;
		Assert.True(game.Stop("SaveMatch"));
		Assert.Equal(Difficulty2.xt, CGameTe.Court.aes);
		Assert.Equal("InGame", CGameSys.m_PendingScene);
		CGameSys.m_PendingScene = null;
		Assert.Equal(TournamentData.ClipSet.cam, tour.cqj);
		Assert.Equal(1, Telemetry.SaveStore.GetInt("WT_Sav", "InMatch", 0));
		Assert.True(File.Exists(CGameSys.clc("LastLoaded.match", null)));

		// A fresh TournamentData, so every value checked below has to come from the saved file.
		TournamentData loaded = new TournamentData();
		CGame.Saves = loaded;
		loaded.StartNew(TournamentData.ModeEvent.NewGame);
		Assert.True(loaded.LoadMatch());
		Assert.Equal(9, loaded.Calendar.Week);
		Assert.Equal(new short[] { 19, 4 }, loaded.CurrentResult.Player);
		Assert.Equal(2, loaded.CurrentResult.Round);
		Assert.Equal(new sbyte[] { 6, 3, 0 }, loaded.CurrentResult.Score[0]);
		Assert.Equal(tour.CurrentSave.BaseYear, loaded.CurrentSave.BaseYear);
		Assert.False(loaded.LoadMatch("Missing"));
	}

	[Fact]
	public void DemoRecordedDuringTicksIsNamedAndPlaysBackTheSamePositions()
	{
		CGameTe game = NewGame();
		n.CCourt court = CGameTe.Court;
		CGameTe.eyb = ci.bhs;
		court.Config = true;
		court.HasNet = true;
		court.RecordedAction = -1;
		court.CheatBuffer = string.Empty;
		court.aes = Difficulty2.xs;
		court.NextPointTime = CGameTe.dao.ToInt() + 1000;
		Assert.True(CGameTe.CreateDemoFile());
		Assert.Equal(DemoMode.Record, CGameSys.m_DemoMode);
		string[] recorded = new string[4];
		for (int step = 0; step < recorded.Length; step++)
		{
			Place(court, step + 1);
			recorded[step] = Positions(court);
			Assert.True(court.ix());
		}
		// The score is set after recording but before closing, and the demo's file name takes it:
		// Ann vs Bea 2-1.
		court.SetScores[0][0] = 2;
		court.SetScores[0][1] = 1;
		game.CloseDemoFile();
		Assert.Equal(DemoMode.None, CGameSys.m_DemoMode);
		string name = Path.GetFileName(CGameSys.m_DemoName);
		Assert.Matches(@"^\d{4}-\d{2}-\d{2}\.\d{2}-\d{2} - Ann vs Bea 2-1\.dmo$", name);
		Assert.True(File.Exists(CGameSys.m_DemoName));
		Assert.False(File.Exists(CGameSys.m_DataFolder + CGameTe.exu + "LastGame.dmo"));

		Place(court, 0);
		CGameSys.m_DemoName = name;
		Assert.True(CGameTe.CanOpenDemo(true));
		// The name is set again so that OpenDemoFile does not depend on what CanOpenDemo leaves in
		// m_DemoName.
		CGameSys.m_DemoName = name;
		int start, side;
		Assert.True(CGameTe.OpenDemoFile(out start, out side));
		CGameSys.m_DemoMode = DemoMode.Play;
		court.LastHitter = 1;
		foreach (string frame in recorded)
		{
			Place(court, 0);
			Assert.True(court.ix());
			Assert.Equal(frame, Positions(court));
		}
		// Once the recorded frames are used up, one more tick still succeeds and keeps the last
		// frame; the next tick fails and the demo is marked finished.
		Place(court, 0);
		Assert.True(court.ix());
		Assert.Equal(recorded[recorded.Length - 1], Positions(court));
		Assert.False(court.ix());
		Assert.Equal(DemoMode.Finished, CGameSys.m_DemoMode);
		// Closes and clears the shared demo state so that later tests start with no demo.
		CGameSys.m_pDemoFile.Close();
		CGameSys.m_pDemoFile = null;
		CGameSys.m_DemoMode = DemoMode.None;
		CGameTe.eyb = ci.bhr;
	}

	[Fact]
	public void ReplayOfTheLastPointPlaysBackItsFrames()
	{
		NewGame();
		n.CCourt court = CGameTe.Court;
		ReplayState replay = CGameTe.eya;
		replay.Reset();
		Skeleton(court.Players[0]);
		Skeleton(court.Players[1]);
		Assert.False(CGameTe.TryStartReplay());
		string[] recorded = new string[3];
		for (int step = 0; step < recorded.Length; step++)
		{
			Place(court, step + 5);
			recorded[step] = Positions(court);
			replay.nf(false);
		}
		// The ball is hidden before the replay starts; the checks expect the replay to show it and
		// then hide it again at its end.
		court.Ball.m_Hidden = true;
		Place(court, 0);
		Assert.True(CGameTe.TryStartReplay());
		Assert.True(replay.bjq);
		Assert.Equal("Replay", CGameSys.m_PendingScene);
		CGameSys.m_PendingScene = null;
		Assert.False(court.Ball.m_Hidden);
		foreach (string frame in recorded)
		{
			replay.ne();
			Assert.Equal(frame, Positions(court));
		}
		replay.ne();
		Assert.False(replay.bjq);
		Assert.True(court.Ball.m_Hidden);
	}
}
}
