// The stadium and court: CStadium.ChangeMode's routine -> LoadCourtTextures -> RebuildScene (2D, then 3D
// through RefreshMeshLod), the camera, the crowd.
using UnityEngine;
using Xunit;

namespace Game.Tests
{
using Assert = Xunit.Assert;

public class StadiumTests
{
	// The game started through the host, its court given a match's set-up and its 2D stadium built (ChangeMode).
	internal static CGameTe BuildCourt()
	{
		DataFolder.Enter();
		CGameTe game = (CGameTe)Host.Run(typeof(CGameTe), 3);
		CGameSys.m_pCurrent = game;
		// The 2D stadium: no 3D stadium scene (CStadiumDesc) ships with the stand-in.
		Telemetry.SaveStore.SetDouble("3dEngine", "Stadium3d", 0.0);
		n.CCourt court = CGameTe.Court;
		// What a match's set-up gives the court (hy makes the aim's and the players' markers); nothing in the first
		// commit sets the key or loads the ball.
		court.CourtKey = "Match";
		court.Commentator = "Umpire01";
		court.LineJudgeName = "LineJudge";
		court.Ball.LoadMesh("Ball", n.CObject3D.MaterialMode.dcd, false, false, false);
		court.hy(true);
		court.Stadium.Load(2, CGameTe.GetStadiumType());
		court.LoadCourtTextures();
		// Counted first, so only errors from this routine count.
		int errors = MonoBehaviour.CoroutineErrors;
		court.Stadium.ChangeMode(CGameTe.GetStadiumType(), true);
		// Three steps drive ChangeMode's routine. The error count must not grow.
		for (int i = 0; i < 3; i++)
			MonoBehaviour.StepCoroutines();
		Assert.Equal(errors, MonoBehaviour.CoroutineErrors);
		return game;
	}

	[Fact]
	public void StadiumRebuiltForACourtHasItsOfficialsNetAndCamera()
	{
		BuildCourt();
		n.CCourt court = CGameTe.Court;
		Assert.Equal(GameMode.bfu, court.Stadium.ga);
		Assert.Equal("Umpire01", court.ChairUmpire.RootObject.name);
		Assert.All(court.LineJudges, judge => Assert.Equal("LineJudge", judge.RootObject.name));
		Assert.All(court.BallBoys, boy => Assert.NotNull(boy.RootObject));
		// The side judges: one on the baseline, one on the service line.
		Assert.NotEqual(court.LineJudges[3].Transform.localPosition, court.LineJudges[4].Transform.localPosition);
		Assert.Equal("Net", court.NetObject.RootObject.name);
		Assert.NotNull(court.LinesObject.RootObject.GetComponent<MeshFilter>().mesh);
		court.SyncServeState();
		// Yaw π: the single view faces the net from its end.
		Assert.Equal(Mathf.PI, CGameTe.MainCamera.fil.y, 3);
		// In normal play (no fast-forward: CGameTe.faw == 0) the camera follows the ball each frame.
		float offset = CGameTe.MainCamera.fjk;
		court.Ball.cyr = new Point3((Fixed)400, (Fixed)(-600), (Fixed)100);
		court.SyncServeState();
		Assert.NotEqual(offset, CGameTe.MainCamera.fjk);
		// Two screens: each view faces the court from its own end, the far one turned round like the single view.
		Telemetry.SaveStore.SetDouble("Display", "NbScreen", 2.0);
		court.ApplyCameraLayout();
		// A view at positive z is turned round (π); the other faces 0.
		Assert.All(CGameTe.SplitCameras, view => Assert.Equal(view.cyr.z > 0 ? Mathf.PI : 0f, view.fil.y, 3));
		Telemetry.SaveStore.SetDouble("Display", "NbScreen", 1.0);
		// Back to one screen for the rest of the test.
		court.ApplyCameraLayout();
		// The 3D stadium set in the ini: RefreshMeshLod changes the mode, the scene's stadium is bound and the crowd built.
		CStadiumDesc stadium = new GameObject("Stadium01").AddComponent<CStadiumDesc>();
		stadium.m_Ground = new GameObject("Ground");
		stadium.m_Extra = new GameObject("Extra");
		stadium.m_ShadowingLight = new Light[] { new GameObject("Sun").AddComponent<Light>() };
		// Empty arrays rather than null for the parts the stadium lists.
		stadium.m_Prop = stadium.m_ServeSpeed = stadium.m_SpeedUnit = stadium.m_MatchTime = new GameObject[0];
		Telemetry.SaveStore.SetDouble("3dEngine", "Stadium3d", 1.0);
		int errors = MonoBehaviour.CoroutineErrors;
		// Returns true because the mode changes from 2D to 3D.
		Assert.True(CGameTe.GetInstance().RefreshMeshLod());
		for (int i = 0; i < 3; i++)
			MonoBehaviour.StepCoroutines();
		Assert.Equal(errors, MonoBehaviour.CoroutineErrors);
		Assert.Equal(GameMode.bfv, court.Stadium.ga);
		Assert.Same(stadium, court.Stadium.Definition);
		Assert.Same(stadium.m_ShadowingLight[0], court.Stadium.GetSunLight());
		Assert.All(court.CrowdAnimators2, crowd => Assert.NotNull(crowd.Controller));
		Assert.Equal("CrowdStaticF_8", court.CrowdModels[0][1][1][7].RootObject.name);
		// The host has quit: the linked copy of the match comes back as CGameTe's constructor makes it.
		CGameTe.exz = new n.CCourt();
		// Both calls must run on the fresh linked court.
		court.UpdateActors(0.02f);
		court.SyncCrowdPoses();
		// Removes the stadium object from the scene.
		Object.Destroy(stadium.gameObject);
	}
}
}
