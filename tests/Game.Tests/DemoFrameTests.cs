namespace GameTests;

using System.IO;
using n;
using Xunit;

public class DemoFrameTests
{
	// A frame that carries one changed strategy of the first side is read back whole: the writer tests the same
	// 64-bit mask bits (side * 32 + item) as the reader and the setter (PlayerController.Strategy.cs:126).
	[Fact]
	public void LoadoutFrameWritesOnlyTheChangedSidesStrategy()
	{
		CCourt court = CourtTests.NewMatch();
		court.Players[0].Car.Soul = SoulKind.Human;
		court.Players[1].Car.Soul = SoulKind.Computer;
		court.RecordedAction = -1;
		court.BallIndex = -1;
		PlayerController player = court.Players[0];
		// Bit 3 is side 0, item 3 (0 * 32 + 3); side 1's item 3 would be bit 35.
		player.ChangedMask = 1L << 3;
		player.Strategy[0][3] = 5;
		player.Strategy[1][3] = 9;
		court.PlayerLoadoutMask = 1;
		SaveStream demo = new SaveStream(new MemoryStream());
		CGameSys.m_pDemoFile = demo;
		try
		{
			court.WriteFrame(false);
			demo.dte(0, SeekOrigin.Begin);
			// Cleared so the values checked below can only come from the frame.
			player.ChangedMask = 0;
			player.Strategy[0][3] = player.Strategy[1][3] = 0;
			Assert.True(court.NextDemoFrame());
			Assert.Equal(5, player.Strategy[0][3]);
			// Side 1's 9 is never written: its mask bit is not set.
			Assert.Equal(0, player.Strategy[1][3]);
			Assert.Equal(demo.dtg(), demo.dte(0, SeekOrigin.Current));
		}
		finally
		{
			CGameSys.m_pDemoFile = null;
		}
	}
}
