// The game's start through stubs/Host: CGameTe's Start (Tennis.Ini, SubBuild.txt), the running phase, the career
// (LoadCurrentSave: a new one, no WT_Current.Sav), frames, and OnApplicationQuit's autosave.
using System.IO;
using Xunit;

namespace Game.Tests
{
using Assert = Xunit.Assert;

public class StartHostTests
{
	[Fact]
	public void GameStartsThroughTheHostOnAnIniLackingAKey()
	{
		DataFolder.Enter();
		// Drops the Stadium3d line so the key is missing. The stadium type still reads as 1 and
		// nothing errs.
		File.WriteAllText("Tennis.Ini", File.ReadAllText("Tennis.Ini").Replace("Stadium3d=0\n", ""));
		Host.Run(typeof(CGameTe), 10);
		Assert.Equal(0, Host.Errors);
		Assert.Equal(CGameSys.c.dnh, CGameSys.m_Initializing);
		Assert.Equal((GameMode)1, CGameTe.GetStadiumType());
		// The sub-build comes out as GameConfig.Seed.
		Assert.Equal(GameConfig.Seed, CGameSys.m_GameSubBuild);
		Assert.True(File.Exists("WT_Current.Sav"));
	}
}
}
