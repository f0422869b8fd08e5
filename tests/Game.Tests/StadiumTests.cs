// The stadium and court (job 13): CStadium.ChangeMode's routine -> LoadCourtTextures -> RebuildScene, then the camera.
using UnityEngine;
using Xunit;

namespace Game.Tests
{
using Assert = Xunit.Assert;

public class StadiumTests
{
	[Fact]
	public void StadiumRebuiltForACourtHasItsOfficialsNetAndCamera()
	{
		DataFolder.Enter();
		CGameTe game = (CGameTe)Host.Run(typeof(CGameTe), 3);
		CGameSys.m_pCurrent = game;
		// The 2D stadium: no 3D stadium scene (CStadiumDesc) ships with the stand-in.
		Telemetry.SaveStore.dxh("3dEngine", "Stadium3d", 0.0);
		n.CCourt court = CGameTe.exy;
		// What a match's set-up gives the court; nothing in the first commit sets the key, the aim and the player markers.
		court.CourtKey = "Match";
		court.Commentator = "Umpire01";
		court.LineJudgeName = "LineJudge";
		court.Aim.Marker = new n.CObject3D("AimMarker", n.CObject3D.MaterialMode.dcd, false);
		court.Aim.Center = new n.CObject3D("AimCenter", n.CObject3D.MaterialMode.dcd, false);
		court.Aim.Arrow = new n.CObject3D("AimArrow", n.CObject3D.MaterialMode.dcd, false);
		foreach (PlayerController player in court.Players)
		{
			player.fxd = new n.CObject3D("PlayerMarker", n.CObject3D.MaterialMode.dcd, false);
			player.fxg = new n.CObject3D("ServeMarker", n.CObject3D.MaterialMode.dcd, false);
			player.fxh = new n.CObject3D("PlayerShadow", n.CObject3D.MaterialMode.dcd, false);
		}
		court.hy(true);
		court.Stadium.Load(2, CGameTe.GetStadiumType());
		court.LoadCourtTextures();
		int errors = MonoBehaviour.CoroutineErrors;
		court.Stadium.ChangeMode(CGameTe.GetStadiumType(), true);
		for (int i = 0; i < 3; i++)
			MonoBehaviour.StepCoroutines();
		Assert.Equal(errors, MonoBehaviour.CoroutineErrors);
		Assert.Equal(GameMode.bfu, court.Stadium.ga);
		Assert.Equal("Umpire01", court.ChairUmpire.RootObject.name);
		Assert.All(court.LineJudges, judge => Assert.Equal("LineJudge", judge.RootObject.name));
		Assert.All(court.BallBoys, boy => Assert.NotNull(boy.RootObject));
		Assert.Equal("Net", court.NetObject.RootObject.name);
		Assert.NotNull(court.LinesObject.RootObject.GetComponent<MeshFilter>().mesh);
		court.SyncServeState();
		Assert.Equal(Mathf.PI, CGameTe.fao.fil.y, 3);
	}
}
}
