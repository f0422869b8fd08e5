// Graphics and sound settings, pause: ApplyGraphicsQuality -> the ini, ApplyRenderSettings -> the court's
// camera and shadows, RefreshAllCameras, ApplyAudioVolumes, and the pause on focus loss stopping the game's steps.
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
using Assert = Xunit.Assert;

public class GraphicsTests
{
	[Fact]
	public void QualityReachesTheCamerasAndPauseStopsTheSteps()
	{
		DataFolder.Enter();
		CGameTe game = (CGameTe)Host.Run(typeof(CGameTe), 3);
		CGameSys.m_pCurrent = game;
		// Quality level and graphics tier are process-wide; the finally puts them back at level 0
		// and Tier1 for later tests.
		QualitySettings.SetQualityLevel(3);
		Graphics.activeTier = UnityEngine.Rendering.GraphicsTier.Tier3;
		try
		{
			game.ApplyGraphicsQuality();
		}
		finally
		{
			QualitySettings.SetQualityLevel(0);
			Graphics.activeTier = UnityEngine.Rendering.GraphicsTier.Tier1;
		}
		Assert.Equal(3, Telemetry.SaveStore.GetInt("Display", "Quality", 0));
		Assert.Equal(2, Telemetry.SaveStore.GetInt("Display", "FSAA", 0));
		Assert.True(Telemetry.SaveStore.GetBool("Display", "AmbientOcclusion", false));
		Assert.Equal(GameMode.bfv, CGameTe.GetStadiumType());
		CGameTe.Court.GameCamera.Focal = 2f;
		CGameTe.Court.GameCamera.Height = 900f;
		CGameTe.ApplyRenderSettings();
		Assert.Equal((cf)3, CGameTe.fau);
		Assert.Equal(2f, CGameTe.MainCamera.fis);
		Assert.Equal(900f, CGameTe.MainCamera.cyr.y);
		CGameTe.SplitCameras[0].fis = 2f;
		Assert.True(game.RefreshAllCameras(false, -1));
		// 114.59156 is 2 × 180/π: the field of view is 2·atan(0.25 / fji) in degrees.
		Assert.Equal(114.59156f * Mathf.Atan(0.25f / CGameTe.SplitCameras[0].fji), CGameTe.SplitCameras[0].fik.fieldOfView, 3);
		Telemetry.SaveStore.SetDouble("Sound", "CrowdVolume", 0.125);
		CGameTe.ApplyAudioVolumes();
		// 0.125^0.33 ≈ 0.504: the crowd volume reaches Court.BallZ through this curve.
		Assert.Equal(Mathf.Pow(0.125f, 0.33f), CGameTe.Court.BallZ, 4);
		// The match runs (eyk); losing the focus pauses it and the fixed steps no longer advance the game's time; focus back resumes it.
		CGameSys.m_Pause = false;
		CGameTe.eyk = true;
		game.OnApplicationFocus(false);
		Assert.True(CGameSys.m_Pause);
		// IG_Message is 0 while paused and -1 once the focus is back.
		Assert.Equal(0, Telemetry.SaveStore.GetInt("Intern", "IG_Message", -1));
		CGameSys.m_Active = true;
		double time = CGameSys.m_ProcessTime;
		// FixedUpdate is non-public, so reflection calls it.
		typeof(CGameTe).GetMethod("FixedUpdate", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(game, null);
		Assert.Equal(time, CGameSys.m_ProcessTime);
		game.OnApplicationFocus(true);
		Assert.False(CGameSys.m_Pause);
		Assert.Equal(-1, Telemetry.SaveStore.GetInt("Intern", "IG_Message", 0));
		CGameTe.eyk = false;
		// The lowest quality takes the 2D stadium (high-end graphics kept the 3D one above).
		game.ApplyGraphicsQuality();
		Assert.Equal(GameMode.bfu, CGameTe.GetStadiumType());
	}
}
}
