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
		court.aes = Difficulty2.xu;
		court.NextPointTime = 1 << 30;
		return court;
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
