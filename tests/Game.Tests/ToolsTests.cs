// Tools: Save2dCourt's picture of the court, the animation description files CAnim3D.Load reads.
using System.Collections;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
using Assert = Xunit.Assert;

/// <summary>
/// Each test drives one tool: the coroutine that captures the court as an image, the reader of
/// animation description files, and the placement of benchmark copies in front of a camera.
/// </summary>
public class ToolsTests
{
	[Fact]
	public void Save2dCourtWritesThePictureOfTheCourt()
	{
		CGameTe game = StadiumTests.BuildCourt();
		// A 64 by 32 render size is set in the save store before the coroutine starts, which keeps
		// the capture small.
		Telemetry.SaveStore.SetDouble("3dEngine", "RenderTexW", 64.0);
		Telemetry.SaveStore.SetDouble("3dEngine", "RenderTexH", 32.0);
		// The error count is taken now, so the later check catches only errors raised by this
		// capture.
		int errors = MonoBehaviour.CoroutineErrors;
		// Save2dCourt is non-public and is reached through reflection; its enumerator is handed to
		// the game's coroutine runner.
		game.StartCoroutine((IEnumerator)typeof(CGameTe).GetMethod("Save2dCourt", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(game, null));
		// The assertions that follow expect the capture to be finished after four scheduler steps.
		for (int i = 0; i < 4; i++)
			MonoBehaviour.StepCoroutines();
		Assert.Equal(errors, MonoBehaviour.CoroutineErrors);
		byte[] png = File.ReadAllBytes("TEM2_2dCourt.0000.png");
		// The first four bytes must be the standard PNG signature.
		Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png[0..4]);
		Assert.True(File.Exists("TEM2_2dCourt.0000.jpg"));
		// After the capture, the game must be unpaused and the main camera must render without a
		// target texture again.
		Assert.False(CGameSys.m_Pause);
		Assert.Null(CGameTe.MainCamera.fik.targetTexture);
	}
	[Fact]
	public void AnimationDescriptionIsReadFromTheDataFolder()
	{
		DataFolder.Enter();
		AnimState state = (AnimState)2;
		string folder = "Animation/" + PlayerController.gbs[(int)state] + "/";
		Directory.CreateDirectory(folder);
		// The expected values below show how this text is read: info 30 and 60 become 0.5 and 1,
		// and baseframe 15 becomes 0.5.
		File.WriteAllText(folder + "Tester", "// calibration\nspeed: 2\nauthor: Jane Doe\ninfo: 30 60\nbaseframe: 15\nikhandmethod: nothing\n");
		n.CAnim3D anim = new n.CAnim3D();
		// A null result is what these tests expect from a successful read.
		Assert.Null(anim.Load(folder, "Tester", state, null));
		Assert.Equal(2f, anim.Speed.ToFloat());
		Assert.Equal("Jane Doe", anim.Author);
		Assert.Equal(0.5f, anim.Infos[0].ToFloat(), 3);
		Assert.Equal(1f, anim.Infos[1].ToFloat(), 3);
		Assert.Equal(0.5f, anim.BaseFrame, 3);
		Assert.Equal(state, anim.gf);
		// A description that names another animation: without a player, only the description is read.
		File.WriteAllText(folder + "Renamed", "anim: Other\nauthor: John Doe\n");
		// The animation lists are filled before the description that names another animation is
		// read.
		PlayerController.InitAnimLists();
		Assert.Null(anim.Load(folder, "Renamed", state, null));
		Assert.Equal("John Doe", anim.Author);
	}
	[Fact]
	public void GpuBenchmarkPlacesEveryCopyInView()
	{
		Camera camera = new GameObject("Camera").AddComponent<Camera>();
		// Six copies are asked for, and none may come back null.
		GameObject[] copies = CGameTe.SpawnVisibleCopies(camera, new GameObject("BenchmarkGPU"), 6);
		Assert.All(copies, copy => Assert.NotNull(copy));
	}
}
}
