using System.IO;
using Xunit;

namespace Game.Tests
{
using Assert = Xunit.Assert;

public class StartTests
{
	[Fact]
	public void IniWithoutKeyRunsOnTheCodesDefault()
	{
		DataFolder.Enter();
		File.WriteAllText("Tennis.Ini", File.ReadAllText("Tennis.Ini").Replace("MeshLOD=1\n", ""));
		Telemetry.SaveStore = new SaveStore("Tennis.Ini");
		Assert.Equal(3, CGameTe.ezg.cju());
		Assert.Equal(2, Telemetry.SaveStore.dxa("3dEngine", "Shadow", 0, true));
		Assert.Equal(1, Telemetry.SaveStore.dxa("3dEngine", "MeshLOD", 1, true));
	}

	[Fact]
	public void RandomStateIsSavedOverAPause()
	{
		CGameSys.CRandom random = new CGameSys.CRandom();
		random.dpl(1u, 613566701u, 858993401u);
		random.dpn();
		float first = random.dpg();
		random.dpg();
		random.dpm();
		Assert.Equal(first, random.dpg());
		Assert.InRange(new Fixed(random.dph()).cyh(), 0f, 1f);
	}

	[Fact]
	public void OnlineRankingSectionIsSavedAndLoaded()
	{
		DataFolder.Enter();
		Telemetry.SaveStore = new SaveStore("Tennis.Ini");
		Telemetry.SaveStore.dxh("OnlineRanking", "Elo", 1200);
		Localizer.dbw("OnlineRanking", "Profiles/Mana.dat", false, null, false, true, false, true);
		Telemetry.SaveStore = new SaveStore("Tennis.Ini");
		Localizer.dbw("OnlineRanking", "Profiles/Mana.dat", true, null, false, true, false, true);
		Assert.Equal(1200, Telemetry.SaveStore.dxa("OnlineRanking", "Elo", 0));
	}

	[Fact]
	public void TextureScaleAveragesInLinearLight()
	{
		UnityEngine.Texture2D source = new UnityEngine.Texture2D(2, 2);
		source.SetPixels32(new UnityEngine.Color32[] { new UnityEngine.Color32(0, 0, 0, 255), new UnityEngine.Color32(255, 255, 255, 255), new UnityEngine.Color32(0, 0, 0, 255), new UnityEngine.Color32(255, 255, 255, 255) });
		UnityEngine.Color32 gray = ii.Scale(source, 0.5f, false, 1f, 0, null, null).GetPixels32()[0];
		Assert.Equal(128, gray.r);
		Assert.Equal(180, ii.Scale(source, 0.5f, false, 2f, 0, null, null).GetPixels32()[0].g);
	}

	// A component on CGameSys as CGameTe is (its own start and deferred update), to watch the host's calls.
	class Probe : CGameSys
	{
		internal int Fixed, Deferred, Late, Steps;
		void Start() { this.cka("Tennis.Ini"); base.StartCoroutine(this.Count()); }
		void FixedUpdate() { this.Fixed++; }
		void LateUpdate() { this.Late++; }
		System.Collections.IEnumerator Count() { for (;;) { this.Steps++; yield return null; } }
		public override void ProcessDeferredUpdate() { this.Deferred++; Telemetry.SaveStore.dxa("Game", "Autosave", 3, true); }
		public override bool CanStart(int a = 0) { return true; }
		public override string GetSaveName() { return "Probe"; }
		public override void CheckSceneLoaded(string sceneName) { }
		public override hd.c GetCollisionFlags(gi kind) { return 0; }
		public override int GetIndexForKind(gi kind) { return 0; }
		public override int GetMaxPlayerCount() { return 4; }
		public override bool Stop(string mode = null) { return true; }
		public override void SubmitOnlineResult(int elo, int gameCount, int giveUpCount, bool giveUp = false, bool localOnly = false, bool skipLevels = false) { }
	}

	[Fact]
	public void HostRunsTheLifecycleAndQuits()
	{
		DataFolder.Enter();
		File.WriteAllText("Tennis.Ini", File.ReadAllText("Tennis.Ini").Replace("Autosave=3\n", ""));
		CGameSys.m_pCurrent = null;
		Probe probe = (Probe)Host.Run(typeof(Probe), 5);
		Assert.Equal(0, Host.Errors);
		Assert.Equal(CGameSys.c.dnh, CGameSys.m_Initializing);
		Assert.Equal(new[] { 5, 1, 5, 6 }, new[] { probe.Fixed, probe.Deferred, probe.Late, probe.Steps });
		Assert.Contains("Autosave=3", File.ReadAllText("Tennis.Ini"));
		Assert.Null(CGameSys.m_pCurrent);
	}
}
}
