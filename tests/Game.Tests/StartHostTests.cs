// Waits (.pending) until Selrerel CGame.cs (with TournamentData) and then CGameTe.2.cs compile; the test project
// then references stubs/Host/Host.csproj.
using System.IO;
using Xunit;

namespace Game.Tests
{
using Assert = Xunit.Assert;

public class StartHostTests
{
	// CGameTe's start (Initialize's ini, ProcessDeferredUpdate's career) on CGame's first-commit code, for while
	// CGameTe.2.cs is out of the build.
	class StartGame : CGame
	{
		void Start() { this.SetAppName("Tennis Elbow Manager"); this.cka("Tennis.Ini"); }
		public override void ProcessDeferredUpdate() { this.LoadCurrentSave(); }
		public override void CheckSceneLoaded(string sceneName) { }
		public override hd.c GetCollisionFlags(gi kind) { return 0; }
		public override int GetIndexForKind(gi kind) { return 0; }
		public override int GetMaxPlayerCount() { return 4; }
		public override bool Stop(string mode = null) { return true; }
		public override void SubmitOnlineResult(int elo, int gameCount, int giveUpCount, bool giveUp = false, bool localOnly = false, bool skipLevels = false) { }
	}

	[Fact]
	public void StartThroughTheHostMakesANewCareer()
	{
		DataFolder.Enter();
		Host.Run(typeof(StartGame), 5);
		Assert.Equal(0, Host.Errors);
		Assert.Equal(CGameSys.c.dnh, CGameSys.m_Initializing);
		Assert.False(Telemetry.SaveStore.dwz("Game", "SaveCorrupted", true));
	}

	[Fact]
	public void GameStartsThroughTheHostOnAnIniLackingAKey()
	{
		DataFolder.Enter();
		File.WriteAllText("Tennis.Ini", File.ReadAllText("Tennis.Ini").Replace("Stadium3d=1\n", ""));
		Host.Run(typeof(CGameTe), 10);
		Assert.Equal(0, Host.Errors);
		Assert.Equal(CGameSys.c.dnh, CGameSys.m_Initializing);
		Assert.Equal((GameMode)1, CGameTe.GetStadiumType());
	}
}
}
