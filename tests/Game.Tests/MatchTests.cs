using n;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
using Assert = Xunit.Assert;

public class MatchTests
{
	// A match as the court tests set one up (best of three), held by a game as the program holds it (CGameTe.exy).
	static CCourt NewMatch()
	{
		DataFolder.Enter();
		Telemetry.SaveStore = new SaveStore("Tennis.Ini");
		CGame.Saves = new TournamentData();
		CGame.Saves.cqj = TournamentData.ClipSet.cam;
		CGameSys.m_pCurrent = new CGameTe();
		CCourt court = CGameTe.exy;
		PlayerController.Game = court;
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
		// No stadium scene outside Unity: no umpire, line judges or ball boys animate.
		foreach (AnimationTrack track in court.Animators)
			track.Anim = AnimState.None;
		court.aes = Difficulty2.xu;
		court.NextPointTime = 1 << 30;
		return court;
	}

	// The step Unity runs each fixed update (FixedUpdate -> RunFixedStep -> FixedStep, which would swallow a crash).
	static void FixedStep(CGameTe game)
	{
		typeof(CGameTe).GetMethod("FixedStep", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(game, null);
	}

	[Fact]
	public void FastForwardToTheEndOfTheGameStopsWithTheGameCounted()
	{
		CCourt court = NewMatch();
		CGameTe game = (CGameTe)CGameSys.m_pCurrent;
		CGameSys.m_Active = true;
		CGameTe.eyk = true;
		CGameTe.BeginPhase(Cue.bgc);
		for (int point = 0; point < 3; point++)
		{
			court.Debugger(0, true);
			FixedStep(game);
			Assert.Equal(Cue.bgc, CGameTe.faw);
		}
		court.Debugger(0, true);
		FixedStep(game);
		Assert.Equal(Cue.bfz, CGameTe.faw);
		Assert.Equal(1, court.SetScores[0][0]);
	}

	[Fact]
	public void CheatCodeTypedDuringTheMatchWinsTheSet()
	{
		CCourt court = NewMatch();
		foreach (char c in "mtwin")
		{
			Input.Press(KeyCode.A + (c - 'a'));
			Assert.True(court.ix());
			Input.Release(KeyCode.A + (c - 'a'));
			Input.EndFrame();
		}
		Assert.Equal(1, court.DoubleFaults[0]);
		Assert.Equal(1, court.CurrentSet2);
		Assert.Equal(CheatFlags.CheatWin, court.PendingCheat);
		Assert.Equal(string.Empty, court.CheatBuffer);
	}
}
}
