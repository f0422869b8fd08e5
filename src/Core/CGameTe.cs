/*
 * Runs the top level of the tennis game on top of CGame: it wires cameras and settings at
 * start-up, runs the fixed-step simulation, and saves and tears down state on quit. Most shared
 * state is static: Court is the main court, exz a second court used instead while its Cheered flag
 * is set, faw the current phase, and eyk gates the simulation work in each step. BeginPhase
 * records a baseline, and FixedStep compares against it on every pass to fall back to Cue.bfz. The
 * tour loop and OnApplicationQuit hand control to each other through the fbt/fbu signals, the
 * fbw/fby flags and the fbx quit flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;

internal partial class CGameTe : CGame
{
	internal CGameTe()
	{
		// Every animation and IK feature starts enabled, and no menu animation is forced.
		this.m_Ik = true;
		this.m_IkStrike = true;
		this.m_IkSolve = true;
		this.m_IkLegOnStrike = true;
		this.m_IkBack = true;
		this.m_IkHead = true;
		this.m_IkLegOnRun = true;
		this.m_IkOffHand = true;
		this.m_MixUpperBody = true;
		this.m_MixPelvis = true;
		this.m_ResyncOnlineAnim = true;
		this.m_Interpolation = true;
		this.m_ForceMenuAnimation = AnimState.None;
		// fcb is the adaptive count of simulation passes per fixed step; FixedStep retunes it from
		// 100 within 3 to 12000.
		fcb = 100f;
		// Two courts are built: Court is driven by input and simulation, and exz is swapped in by
		// UpdateView and UpdateBlendFactor while exz.Cheered is set.
		CGameTe.Court = new n.CCourt();
		CGameTe.exz = new n.CCourt();
	}

	internal static CGameTe GetInstance()
	{
		// Returns null when the current game object is not a CGameTe.
		return CGameSys.m_pCurrent as CGameTe;
	}

	internal static void SetIndoorPostProcessing(bool indoor)
	{
		// Assumes the current game is a CGameTe; otherwise the cast gives null and reading its
		// profile fields throws.
		CGameTe game = CGameSys.m_pCurrent as CGameTe;
		CGameTe.ApplyPostProcessingProfile(indoor ? game.m_PostProcessingIndoor : game.m_PostProcessingOutdoor);
	}

	internal static void ApplyPostProcessingProfile(PostProcessingProfile profile)
	{
		// A null profile leaves every camera untouched, including the btx refresh.
		if (profile != null)
		{
			// Index -1 stands for the main camera, so a single loop covers the main camera and
			// then each split camera.
			for (int i = -1; i < CGameTe.SplitCameras.Length; i++)
			{
				CameraState camera = (i < 0) ? CGameTe.MainCamera : CGameTe.SplitCameras[i];
				if (camera.fjg != null)
				{
					camera.fjg.profile = profile;
				}
				// btx runs even for cameras with no fjg component, so each camera is refreshed
				// after the profile swap.
				camera.btx();
			}
		}
	}

	internal static Material GetTextMaterial(bool indoor)
	{
		return indoor ? (CGameSys.m_pCurrent as CGameTe).m_TextMaterialIndoor2D : (CGameSys.m_pCurrent as CGameTe).m_TextMaterialOutdoor2D;
	}

	internal static int RandomInt(int max)
	{
		// The cast truncates toward zero, so the result never rounds up to max from a fractional
		// product.
		return (int)(CGameSys.m_Random.dpg() * (float)max);
	}

	internal static Fixed NextRandomValue()
	{
		return new Fixed((long)CGameSys.m_Random.dph());
	}

	internal static Fixed SampleSignedDelta(Fixed scale, Fixed limit)
	{
		// Both samplers compute the same exponent from limit/scale and the same centered sample,
		// then raise the sample's cwo value to that exponent and multiply by scale.
		Fixed exponent = MathUtil.cwv(limit / scale) / MathUtil.cwv(FixedConst.cyk(50));
		// Subtraction binds tighter than the shift, so the random value is first offset by
		// FixedConst.cyk(50) and then doubled.
		Fixed centered = CGameTe.NextRandomValue() - FixedConst.cyk(50) << 1;
		Fixed delta = scale * MathUtil.cwx(MathUtil.cwo(centered), exponent);
		// The sign of the centered sample is put back on the result, so this variant returns
		// values on both sides of zero.
		return (centered > 0) ? delta : (-delta);
	}

	internal static Fixed SampleDelta(Fixed scale, Fixed limit)
	{
		Fixed exponent = MathUtil.cwv(limit / scale) / MathUtil.cwv(FixedConst.cyk(50));
		Fixed centered = CGameTe.NextRandomValue() - FixedConst.cyk(50) << 1;
		Fixed delta = scale * MathUtil.cwx(MathUtil.cwo(centered), exponent);
		// Unlike SampleSignedDelta, the sign of the centered sample is not reapplied here.
		return delta;
	}

	internal static void UpdateMenuFlags()
	{
		// Packs two flags into faa: bit 1 when any menu is open and bit 0 when the game is
		// inactive. With a menu open and the game inactive, faa is 3; with no menu and the game
		// active, it is 0.
		CGameTe.faa = ((CGameSys.m_Menu != gp.None) ? 1 : 0) << 1 | (CGameSys.m_Active ? 0 : 1) << 0;
	}

	internal static void ApplyRenderSettings()
	{
		CGameTe.MainCamera.fis = Court.GameCamera.Focal;
		CGameTe.MainCamera.cyr.y = Court.GameCamera.Height;
		// Keeps the side of the court the camera is on and takes only the distance from the
		// settings: a z of -12 with Dist 10 becomes -10.
		CGameTe.MainCamera.cyr.z = ((CGameTe.MainCamera.cyr.z > 0f) ? Court.GameCamera.Dist : (-Court.GameCamera.Dist));
		CGameTe.MainCamera.fil.x = -Court.GameCamera.Angle;
		// Shadow quality comes from the saved 3dEngine/Shadow setting, which defaults to 2.
		CGameTe.fau = (cf)Telemetry.SaveStore.GetInt("3dEngine", "Shadow", 2, true);
	}

	public override bool RefreshMeshLod()
	{
		if (base.RefreshMeshLod())
		{
			// The stadium mode is reapplied whenever the base refresh reports a change, even if
			// the mesh LOD value itself is unchanged.
			Court.Stadium.ChangeMode(CGameTe.GetStadiumType(), false);
			int meshLod = Telemetry.SaveStore.GetInt("3dEngine", "MeshLOD", 1, true);
			// Player models are rebuilt only when the saved MeshLOD differs from the one in use.
			if (meshLod != CGameSys.m_MeshLod)
			{
				CGameSys.m_MeshLod = meshLod;
				// Only the first four court slots are rebuilt, and a slot with no dad object is
				// skipped.
				for (int i = 0; i < 4; i++)
				{
					PlayerController player = Court.Players[i];
					if (player.dad != null)
					{
						// The animation progress, layer and active flag are captured before the
						// model is rebuilt so the new model can resume the same pose and
						// visibility.
						float animTime = player.el.GetCurrentProgress(false);
						int layer = player.dad.layer;
						bool activeSelf = player.dad.activeSelf;
						player.bxo(false);
						player.bvk(layer);
						player.dad.SetActive(activeSelf);
						if (player.el.CurrentState != AnimState.None)
						{
							// Replays the same state at the saved progress; the zero-length Update
							// then evaluates that pose before bones and foot planting are looked
							// up again.
							player.el.PlayFixedTime(player.el.CurrentState, animTime, 0);
						}
						player.el.Update(0f);
						player.ApplyTransform(-1, true);
						player.FindBones();
						player.SetupFootPlanter();
					}
				}
			}
		}
		// Reports success whatever the base refresh returned.
		return true;
	}

	public override bool RefreshAllCameras(bool forced = false, int level = -1)
	{
		// The base refresh always receives -1 as level, whatever level was passed in.
		base.RefreshAllCameras(forced, -1);
		for (int i = 0; i < CGameTe.SplitCameras.Length; i++)
		{
			CGameTe.SplitCameras[i].btx();
		}
		return true;
	}

	public override void ResetInput()
	{
		base.ResetInput();
		// The camera layout is reapplied only outside mode bfv and only when Court.ob exists.
		if (Court.Stadium.ga != GameMode.bfv && Court.ob != null)
		{
			Court.ApplyCameraLayout(false);
		}
		if (CGame.CoachCenter != null)
		{
			CGame.CoachCenter.boq();
		}
	}

	internal static void ClearPendingPause(bool force = false)
	{
	}

	public override bool SwitchScenario(string scenario)
	{
		if (base.SwitchScenario(scenario))
		{
			// The cached holder is released only when the scenario actually changes, so switching
			// to the same scenario keeps it.
			if (fce != null && scenario != fbm)
			{
				((CacheHolder)fce).csy();
				fce = null;
			}
			fbm = scenario;
			// Marks initialization as pending again so the new scenario's start-up runs.
			CGameSys.m_Initializing = CGameSys.c.fcd;
			return true;
		}
		// When the base switch fails, the coach center is reset so the menu state is restored.
		if (CGame.CoachCenter != null)
		{
			CGame.CoachCenter.Set();
		}
		else
		{
			Assert.IsTrue(CGame.CoachCenter != null, "Coach Center isn't loaded ?!?");
		}
		return false;
	}

	public override void CheckSceneLoaded(string sceneName)
	{
		if (CGame.CoachCenter != null && SceneManager.GetActiveScene().name == sceneName)
		{
			CGame.CoachCenter.boo();
			return;
		}
		Assert.IsTrue(CGame.CoachCenter != null, "Coach Center isn't loaded ?!?");
	}

	internal static GameMode GetStadiumType()
	{
		// A trial with no days left, while in the kik online status, is forced to stadium mode
		// bfu; otherwise the saved Stadium3d setting is used, which defaults to 1.
		if (CGameSys.m_Trial && CGameSys.m_DayLeft < 0 && NetBase.kio == NetBase.EStatus.kik)
		{
			return GameMode.bfu;
		}
		return (GameMode)Telemetry.SaveStore.GetInt("3dEngine", "Stadium3d", 1, true);
	}

	public override void ApplyGraphicsQuality()
	{
		base.ApplyGraphicsQuality();
		// Three tiers come from GPU tier and quality level together. For example, Tier2 with
		// quality 2 gives medium but not high, so shadows are 2, FSAA 1 and ambient occlusion on.
		bool high = Graphics.activeTier >= UnityEngine.Rendering.GraphicsTier.Tier3 && QualitySettings.GetQualityLevel() >= 3;
		bool medium = Graphics.activeTier >= UnityEngine.Rendering.GraphicsTier.Tier2 && QualitySettings.GetQualityLevel() >= 2;
		// low is true if either the GPU tier is Tier1 or lower or the quality level is 0, and it
		// only drives the stadium choice.
		bool low = Graphics.activeTier <= UnityEngine.Rendering.GraphicsTier.Tier1 || QualitySettings.GetQualityLevel() == 0;
		Telemetry.SaveStore.SetDouble("3dEngine", "MeshLOD", 1.0);
		Telemetry.SaveStore.SetDouble("3dEngine", "Shadow", (double)(high ? 3f : 2f));
		Telemetry.SaveStore.SetDouble("3dEngine", "Stadium3d", (double)Telemetry.dkk(low));
		Telemetry.SaveStore.SetDouble("Game", "LOD", 3.0);
		Telemetry.SaveStore.SetDouble("Display", "FSAA", (double)(high ? 2 : (medium ? 1 : 0)));
		Telemetry.SaveStore.SetBool("Display", "AmbientOcclusion", medium);
	}

	internal static void LogLocalized(string key, params object[] Params)
	{
		// The key is localized first and then used as the format string, so the placeholders come
		// from the localized text.
		ezw.cjz(string.Format(Localizer.ddo(key, true, false), Params));
	}

	internal static void LogFormatted(string format, params object[] Params)
	{
		ezw.cjz(string.Format(format, Params));
	}

	public override bool CanStart(int mode)
	{
		// Demo playback never lets a local player start.
		if (CGameSys.m_DemoMode == DemoMode.Play)
		{
			return false;
		}
		// Mode 0 uses two players and any other mode uses four.
		if (mode == 0)
		{
			CGameSys.m_NbPlayer = 2;
		}
		else
		{
			CGameSys.m_NbPlayer = 4;
		}
		for (int i = 0; i < CGameSys.m_NbPlayer; i++)
		{
			PlayerController player = Court.Players[i];
			// A slot counts only if it is human and its input, either remapped through eyc or
			// taken directly by slot, is the first attached input. An eyc entry of -1, or one past
			// the input array, leaves that slot out.
			if (player.Car.Soul == SoulKind.Human && ((eyc != null) ? (eyc[i] != -1 && eyc[i] < CGameSys.m_pInput.Length && CGameSys.m_pInput[eyc[i]] == CGameSys.m_pAttachedInput[0]) : (CGameSys.m_pInput[i] == CGameSys.m_pAttachedInput[0])))
			{
				return true;
			}
		}
		return false;
	}

	public override void SetPauseState(bool pause, int sync = 1)
	{
		// Nothing changes while eya.bjq is set.
		if (eya.bjq)
		{
			return;
		}
		// The full base pause runs outside the main menu or when the active menu has bit 512 set;
		// otherwise only the pause flag is changed.
		if (CGameSys.m_Menu != gp.Main || (Localizer.hxj != null && ((int)Localizer.hxj.grf & 512) != 0))
		{
			base.SetPauseState(pause, sync);
		}
		else
		{
			CGameSys.m_Pause = pause;
		}
		Telemetry.SaveStore.SetDouble("Intern", "IG_Message", (double)(pause ? 0 : -1));
		// This block runs only if m_Pause still differs from the requested state after the step
		// above.
		if (pause != CGameSys.m_Pause)
		{
			// On a real change, any sync other than -1 is promoted to 1, so the new state is sent
			// to the peer.
			if (sync != -1)
			{
				sync = 1;
			}
			if (!pause)
			{
				// The random generator gets dpm when play resumes and dpn when pausing, and the
				// resume time is noted in faj.
				CGameSys.m_Random.dpm();
				faj = Telemetry.iiz;
			}
			else
			{
				CGameSys.m_Random.dpn();
			}
		}
		// With sync 1 the pause state is sent to the peer, and a peer seen as Paused is marked
		// Playing locally.
		if (sync == 1)
		{
			PeerSync.SendPeerState(pause ? NetBase.PeerState.Paused : NetBase.PeerState.Playing, true);
			if (NetBase.kmi == NetBase.PeerState.Paused)
			{
				PeerSync.SetPeerState(NetBase.PeerState.Playing);
			}
		}
		else if (NetBase.kio == NetBase.EStatus.kik)
		{
			if (!pause)
			{
				if (PeerSync.PeerStateSent == NetBase.PeerState.Paused)
				{
					PeerSync.PeerStateSent = NetBase.PeerState.Playing;
				}
			}
			else if (PeerSync.PeerStateSent == NetBase.PeerState.Playing)
			{
				PeerSync.PeerStateSent = NetBase.PeerState.Paused;
			}
		}
		// m_Pause is written last so the comparisons above still see the old value.
		CGameSys.m_Pause = pause;
	}

	internal void OnApplicationQuit()
	{
		// Quit handling is skipped when the component is disabled or fbi is already set.
		if (!base.enabled || fbi)
		{
			return;
		}
		if (CGameSys.m_KeyboardHook != null)
		{
			CGameSys.m_KeyboardHook.Dispose();
			CGameSys.m_KeyboardHook = null;
		}
		// fcc is the largest pass count FixedStep reached, and the second log is the average time
		// per impact-prediction loop.
		Debug.LogFormat("\tm_MaxLoopWhenSkipping = {0:0.#}\n", new object[]
		{
			fcc
		});
		Debug.LogFormat("\tNbImpactPredictionLoop : {0} ; Time Per Loop = {1:0.000}ms", new object[]
		{
			PlayerController.gfn,
			PlayerController.gfm / PlayerController.gfn
		});
		// While a crash log upload is still running, the first quit can be cancelled through a
		// dialog; fbh makes sure the dialog is offered only once.
		if (fbo != null && fbo.uploadProgress < 1f && eyu != null && !fbh)
		{
			fbh = true;
			if (Localizer.dau("CrashLogUploading", 0f, 0f, 0f, 0f, 0f, Localizer.c.dhi))
			{
				Application.CancelQuit();
				return;
			}
		}
		// fbx tells SignalMenuThreadAndWait that the game is quitting. If someone is blocked there
		// with fbw set, this loop keeps releasing it and waiting for its reply until fby is set,
		// which RunTourLoop does as it ends.
		CGameTe.fbx = true;
		if (CGameTe.fbw)
		{
			while (!fby)
			{
				CGameTe.fbt.Set();
				CGameTe.fbu.WaitOne();
			}
		}
		// These three conditions are computed while fbx is set; fbx is then cleared again for the
		// saving steps and set for good before teardown.
		bool matchRunning = Court.aes != Difficulty2.xt;
		bool inLoadedMatch = CGame.Saves.cqj == TournamentData.ClipSet.can;
		// Autosave needs unsaved changes, Autosave at 1 or more (default 3), no new game being
		// created, no NoSave flag, no dev mode unless Localizer.hyh, and no save loaded through
		// CGame.SaveLoaded.
		bool canAutosave = CGame.Saves.NeedsSave && Telemetry.SaveStore.GetInt("Game", "Autosave", 3, true) >= 1 && !Telemetry.SaveStore.GetBool("WT_Intern", "CreatingNewGame", false) && !Telemetry.SaveStore.GetBool("WT_Intern", "NoSave", false) && (!CGameSys.m_pDevMode.cjv() || Localizer.hyh) && !CGame.SaveLoaded;
		CGameTe.fbx = false;
		// A match loaded from the tour is saved as a Match save and then marked as ended, so it is
		// not also stopped below.
		if (inLoadedMatch)
		{
			if (canAutosave)
			{
				CGame.Saves.SaveToFile("WT_Current.Sav", TournamentData.SaveMode.Match);
			}
			Court.aes = Difficulty2.xt;
		}
		// A running match is ended here; an online one first sends Quit to the peer. The match is
		// discarded unless it came from a load.
		if (matchRunning)
		{
			if (md.fqv())
			{
				PeerSync.SendPeerState(NetBase.PeerState.Quit, true);
				md.fqu();
			}
			bqz(!inLoadedMatch, true);
		}
		// Outside a loaded match, a quick save is written instead.
		if (!inLoadedMatch && canAutosave)
		{
			CGame.Saves.SaveToFile("WT_Current.Sav", TournamentData.SaveMode.Quick);
		}
		CGameTe.fbx = true;
		NetBase.ghc(true);
		Localizer.dba();
		Court.Stadium.ClearGroundAndTexture();
		Court.Reset3(true);
		Court.Aim.DisposeParts();
		CGameSys.m_pMenuManager.ddb();
		CGameSys.m_pMenuManager = null;
		Config = null;
		// Both signals are set so that no thread is left waiting on them during teardown.
		if (CGameTe.fbt != null)
		{
			CGameTe.fbt.Set();
			CGameTe.fbu.Set();
		}
		CGameTe.exz = null;
		CGame.Saves.NeedsSave = false;
		base.OnApplicationQuit();
	}

	private void Start()
	{
		// Any exception during initialization is logged and reported through il, not rethrown, so
		// Start does not fail.
		Debug.LogFormat("Start - CGameTe\n", new object[0]);
		il.Enter(ik.fpr);
		try
		{
			this.Initialize("Tennis.Ini");
			il.djq(ik.fpr);
		}
		catch (Exception ex)
		{
			Debug.LogErrorFormat("Crashed in CGameTe.Start() : {0}", new object[]
			{
				ex
			});
			il.djr(ik.fpr, ex);
		}
	}

	internal void Initialize(string iniFile = "MyGame.ini")
	{
		// The first CGameTe to initialize becomes the current game; later ones leave it unchanged.
		if (CGameSys.m_pCurrent == null)
		{
			CGameSys.m_pCurrent = this;
		}
		this.m_UseBundle = true;
		CGameTe.MainCamera.btw(base.GetComponent<Camera>());
		// Split camera 0 reuses the main camera's fik camera, and split camera 1 uses m_SplitCam.
		CGameTe.SplitCameras[0].btw(CGameTe.MainCamera.fik);
		CGameTe.SplitCameras[1].btw(this.m_SplitCam);
		fav = CGameTe.MainCamera.fik.cullingMask;
		// The split camera copies the main camera's culling mask so both draw the same layers.
		this.m_SplitCam.cullingMask = fav;
		faq = base.GetComponent<AudioListener>();
		string subBuildFile = "SubBuild.txt";
		// The SubBuild file text is passed through Telemetry.dno with '-' and '.' and must then
		// parse as an unsigned integer; otherwise uint.Parse throws and Start logs the error.
		GameConfig.Seed = uint.Parse(Telemetry.dno(SaveStream.drb("Specifics/Data/" + subBuildFile, false), new char[]
		{
			'-',
			'.'
		}));
		CGameSys.m_GameSubBuild = GameConfig.Seed;
		// The ini file is loaded before render and audio settings are applied, since both read
		// saved values.
		base.cka(iniFile);
		CGameTe.ApplyRenderSettings();
		CGameTe.ApplyAudioVolumes();
		string crashLog = CGameSys.clc("CrashLog.txt", null);
		// A crash log left on disk is remembered in eyu, which OnApplicationQuit checks, and a
		// request carrying the sub-build number is started.
		if (SaveStream.FileExists(crashLog, false))
		{
			eyu = crashLog;
			CGameTe.StartSendingRequest("http://www.studio.example/tennis/online/", subBuildFile + " " + CGameSys.m_GameSubBuild);
		}
		// Two coroutines start: one waits for start-up to finish, and the other runs pending frame
		// work after each physics step.
		base.StartCoroutine(this.WaitForStartup());
		base.StartCoroutine(this.ProcessAfterFixedUpdate());
	}

	private IEnumerator WaitForStartup()
	{
		// Waits frame by frame until initialization reaches state dnh. Holding either Shift key
		// during that wait calls Telemetry.djv and ends the wait early.
		while (CGameSys.m_Initializing != CGameSys.c.dnh)
		{
			yield return null;
			if (Input.GetKeyDown(KeyCode.LeftShift) || Input.GetKeyDown(KeyCode.RightShift) || Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
			{
				Telemetry.djv(SaveStream.drn(), true);
				yield break;
			}
		}
	}

	public override void ProcessDeferredUpdate()
	{
		// The current save is loaded only when GameConfig.IsEnabled is false.
		if (!GameConfig.IsEnabled)
		{
			LoadCurrentSave();
		}
	}

	internal static void ApplyAimingState()
	{
		bool canStart = CGameSys.m_pCurrent.CanStart(Court.ActiveSlot);
		// The message shown depends on whether the active slot can start, and aiming is then reset
		// with its marker and center hidden.
		Localizer.dbk(canStart ? Localizer.f.don : Localizer.f.doq, false);
		Court.Aim.Aiming = cz.dbu;
		Court.Aim.Marker.SetActive(false);
		Court.Aim.Center.SetActive(false);
	}

	public override hd.c GetCollisionFlags(gi kind)
	{
		// Flags build up from the kind's position in the gi enum. For example, dmv gets dmt, and
		// dml as well because dmv is not past dmw.
		hd.c flags = 0;
		if (kind == gi.dmv || kind == gi.dmw || kind == gi.dpb || kind == gi.dpc)
		{
			flags |= hd.c.dmt;
		}
		else if (kind == gi.dms || kind == gi.dmu)
		{
			flags |= hd.c.dmz;
		}
		// These range checks rely on the declared order of gi.
		if (kind <= gi.dmw)
		{
			flags |= hd.c.dml;
		}
		if (kind >= gi.dmz && kind <= gi.dnc)
		{
			flags |= hd.c.dmy;
		}
		return flags;
	}

	public override int GetIndexForKind(gi kind)
	{
		// Kinds from dpb onward take the true branch of Telemetry.Index, and earlier kinds the
		// false branch.
		return Telemetry.Index(kind >= gi.dpb);
	}

	public override int GetMaxPlayerCount()
	{
		return 12;
	}

	internal static void ResetTimers()
	{
		CGameSys.ckz();
		// Process time and fixed time are zeroed together so FixedStep starts with no backlog.
		CGameSys.m_ProcessTime = (CGameSys.m_FixedTime = 0.0);
	}

	public override void UpdateSaveFlag()
	{
		base.UpdateSaveFlag();
		// fbq is set after every base save-flag update.
		fbq = true;
	}

	internal static void StartSendingRequest(string target = null, string body = null)
	{
		// Runs on the current game object, so the request stops if that object is destroyed.
		CGameSys.m_pCurrent.StartCoroutine(CGameTe.PostBodyRoutine(target, body));
	}

	internal static int AddFormBinaryData(WWWForm form, int totalSize, string fieldName, byte[] data, string fileName = null, string mimeType = null)
	{
		// Data that would push the form past 39845888 bytes (38 MiB), or is itself over 37748736
		// bytes (36 MiB), is replaced by a short text notice. For example, 10 MiB on top of 30 MiB
		// totals 40 MiB, so a notice is sent instead.
		if (data.Length + totalSize > 39845888 || data.Length > 37748736)
		{
			data = Encoding.UTF8.GetBytes(string.Format("File '{0}' is too big (Size = {1}KB ; Current Total Size = {2}KB)", fileName ?? fieldName, data.Length / 1024, totalSize / 1024));
			data = SaveStream.dsj(data);
			// The suffix marks the field that holds the notice instead of the file.
			fieldName += "_TooBig.txt";
		}
		form.AddBinaryData(fieldName, data, fileName, mimeType);
		// Returns the running total, which callers pass back in for the next field.
		totalSize += data.Length;
		return totalSize;
	}

	internal static int AddFormTextData(WWWForm form, int totalSize, string fieldName, string filePath = null, string mimeType = null)
	{
		// The file is read through SaveStream.dsh with a 1024 argument, and the path doubles as
		// the file name in the form.
		return CGameTe.AddFormBinaryData(form, totalSize, fieldName, SaveStream.dsh(filePath, true, 1024), filePath, mimeType);
	}

	[System.Diagnostics.DebuggerHidden]
	internal static IEnumerator PostBodyRoutine(string target, string body)
	{
		// The enumerator receives target and body here and does the posting when it is stepped as
		// a coroutine.
		CGameTe.PostBodyEnumerator routine = new CGameTe.PostBodyEnumerator();
		routine.exr = target;
		routine.Body = body;
		return routine;
	}

	internal static bool SignalMenuThreadAndWait(string message = null, bool waiting = true)
	{
		// Returns false at once during quit so that callers stop looping.
		if (CGameTe.fbx)
		{
			return false;
		}
		if (message != null && CGameSys.m_BufferedMenu[0] != null)
		{
			Debug.Log(message);
		}
		// Signals fbu and then blocks on fbt until the other side answers. cqf is false for the
		// time spent waiting, and fbw shows whether this caller wants to be woken by
		// OnApplicationQuit.
		CGameTe.fbu.Set();
		CGame.Saves.cqf = false;
		CGameTe.fbw = waiting;
		CGameTe.fbt.WaitOne();
		CGameTe.fbw = false;
		CGame.Saves.cqf = true;
		// Returns false if quitting began while waiting.
		return !CGameTe.fbx;
	}

	internal void RunTourLoop()
	{
		// Advances at most one tour week per round and then hands control back through
		// SignalMenuThreadAndWait. The loop stops only when that call reports a quit.
		CGame.Saves.cqf = true;
		for (;;)
		{
			il.Enter(ik.fps);
			try
			{
				CGame.PendingStart = CGame.Saves.CanAdvanceWeek();
				if (CGame.PendingStart)
					CGame.Saves.PlayWeek();
				// PendingStart is true only while a week is being played; FixedStep reads it to
				// limit itself to one pass.
				CGame.PendingStart = false;
				il.djq(ik.fps);
			}
			catch (Exception exception)
			{
				// A crash in one week is logged along with the save state, and the loop still goes
				// on to the hand-off.
				il.Log("Crashing in Tour", exception, ResourceHandle.cyw() + CGame.Saves.DescribeState());
				il.djr(ik.fps, exception);
			}
			if (!CGameTe.SignalMenuThreadAndWait(null, false))
			{
				break;
			}
		}
		// fby and the fbu signal let OnApplicationQuit stop waiting for this loop.
		fby = true;
		CGameTe.fbu.Set();
	}

	internal void ExitMatchIfNeeded()
	{
		if (Court.aes != Difficulty2.xt)
		{
			// A match with a nonzero CallIndex is saved before stopping; otherwise it is stopped
			// without saving.
			this.Stop((Court.CallIndex != 0) ? "SaveMatch" : null);
			Localizer.dci();
			CGameSys.m_Menu = gp.Main;
			PeerSync.ApplyPlayerConfig(true);
		}
	}

	internal bool IsInteractionBlocked()
	{
		// Input is blocked while the simulation runs before the court is ready, while connecting
		// or online, or outside the Cue.bfz phase.
		return (!Court.IsReady && CGameTe.eyk) || NetBase.kio >= NetBase.EStatus.Connecting || CGameTe.faw != Cue.bfz;
	}

	public override void OnApplicationFocus(bool focus)
	{
		base.OnApplicationFocus(focus, this.IsInteractionBlocked());
	}

	internal bool IsInMenuIdle()
	{
		return !CGameTe.eyk && CGameSys.m_Menu == gp.Main;
	}

	private void CheckBufferedMenu()
	{
		// Queued menu names are applied in order until the first empty slot, and each slot is
		// cleared after use, even when it fails.
		for (int i = 0; i < CGameSys.m_BufferedMenu.Length; i++)
		{
			if (CGameSys.m_BufferedMenu[i] == null)
			{
				break;
			}
			bool onAnotherThread = CGameSys.m_OnAnotherThread;
			// m_OnAnotherThread is cleared while the menu is set and restored afterwards.
			CGameSys.m_OnAnotherThread = false;
			Debug.Log("Set Buffered Menu " + CGameSys.m_BufferedMenu[i]);
			il.Enter(ik.cxu);
			try
			{
				Localizer.daw(CGameSys.m_BufferedMenu[i], Localizer.c.dhi);
				// Opening a menu without bit 512 stops the simulation by clearing eyk.
				if (((int)Localizer.hxj.grf & 512) == 0)
				{
					CGameTe.eyk = false;
				}
				il.djq(ik.cxu);
			}
			catch (Exception exception)
			{
				il.Log("Crashed in CheckBufferedMenu()", exception, ResourceHandle.cyw() + CGame.Saves.DescribeState());
				il.djr(ik.cxu, exception);
				// After a failure cqf is cleared so that the broken menu does not stay marked as
				// active.
				Localizer.cqf = false;
			}
			CGameSys.m_BufferedMenu[i] = null;
			CGameSys.m_OnAnotherThread = onAnotherThread;
		}
	}

	private void LateUpdate()
	{
		// While the simulation runs, crowd poses are synced each frame; in the main menu without
		// simulation, pending frame work runs here instead.
		if (CGameTe.eyk)
		{
			Court.SyncCrowdPoses();
		}
		else if (CGameSys.m_Menu == gp.Main)
		{
			this.ProcessPendingFrame(false);
		}
	}

	internal static bool IsGameInProgressPaused()
	{
		// Holds only in the kik online status outside the main menu, and only when paused locally,
		// paused by the peer, or with no match running.
		return NetBase.kio == NetBase.EStatus.kik && CGameSys.m_Menu != gp.Main && (CGameSys.m_Pause || NetBase.kmi == NetBase.PeerState.Paused || Court.aes == Difficulty2.xt);
	}

	private IEnumerator ProcessAfterFixedUpdate()
	{
		// One WaitForFixedUpdate object is reused, and pending work runs after each physics step
		// only in the Cue.bfz phase.
		WaitForFixedUpdate wait = new WaitForFixedUpdate();
		for (;;)
		{
			yield return wait;
			if (CGameTe.faw == Cue.bfz)
			{
				this.ProcessPendingFrame(false);
			}
		}
	}

	private void ProcessPendingFrame(bool force = false)
	{
		// fbz, set at the end of a simulated FixedStep, triggers bqp; fca triggers a single
		// eya.nf(false) and is cleared first so it runs once.
		if (fbz)
		{
			bqp(force);
		}
		if (fca)
		{
			fca = false;
			eya.nf(false);
		}
	}

	private void FixedUpdate()
	{
		// The fixed step is simulated only in the Cue.bfz phase.
		if (CGameTe.faw == Cue.bfz)
		{
			this.RunFixedStep();
		}
	}

	private void RunFixedStep()
	{
		// Crashes are logged with the save state and reported through il so one bad step does not
		// stop later ones.
		il.Enter(ik.fpq);
		try
		{
			this.FixedStep();
			il.djq(ik.fpq);
		}
		catch (Exception exception)
		{
			il.Log("Crashed in FixedUpdate()", exception, ResourceHandle.cyw() + CGame.Saves.DescribeState());
			il.djr(ik.fpq, exception);
		}
	}

	private void FixedStep()
	{
		// Nothing runs when the game is inactive, unless it is in the kik online status.
		if (!CGameSys.m_Active && NetBase.kio != NetBase.EStatus.kik)
		{
			return;
		}
		CGameSys.m_LastFixedTime = Time.time;
		// Simulation passes run only when not paused and while eyk is set; UpdateView runs at the
		// end either way.
		if (!CGameSys.m_Pause && CGameTe.eyk)
		{
			float remainingTime = Time.fixedDeltaTime;
			int loopCount = 0;
			int loop = 0;
			// Outside Cue.bfz the pass count adapts to frame rate. For example, fcb 100 with an
			// Fps ratio of 30 gives a target of 200, and the 0.66 blend gives 166, always within 3
			// to 12000.
			if (CGameTe.faw != Cue.bfz && CGameSys.m_Fps.dyi())
			{
				float fpsRatio = CGameSys.m_Fps.dyh();
				float targetLoops = fcb * fpsRatio / 15f;
				fcb = Mathf.Clamp(Mathf.Lerp(fcb, targetLoops, 0.66f), 3f, 12000f);
				// fcc keeps the largest value reached, and OnApplicationQuit logs it.
				if (fcb >= fcc)
				{
					fcc = fcb;
				}
			}
			CGameSys.m_ProcessTime += (double)remainingTime;
			do
			{
				// The pass count is picked each pass: fcb passes outside Cue.bfz while
				// FaultCooldown is positive with no blocking menu, 1000 when fat is set and the
				// rally is over or the ball is hidden, otherwise 1.
				if (CGameTe.faw != Cue.bfz && (CGameSys.m_Menu <= gp.None || Localizer.hxj == null || ((int)Localizer.hxj.grf & 512) != 0))
				{
					loopCount = ((Court.FaultCooldown > 0) ? ((int)fcb) : 1);
				}
				else if (CGameTe.fat && !eya.bjq && ((Court.aes >= Difficulty2.xr && (Court.Ball.fei >= ((Court.Ball.fek != 0) ? 2 : 3) || Court.Ball.m_Hidden)) || Court.oq < GameState.aaj))
				{
					loopCount = 1000;
				}
				else
				{
					loopCount = 1;
				}
				// While a tour week is being played, only one pass runs.
				if (CGame.PendingStart)
				{
					loopCount = 1;
				}
				// When the budget is used up, process time is snapped to fixed time so no backlog
				// carries over to the next step.
				if (loop >= loopCount)
				{
					CGameSys.m_ProcessTime = CGameSys.m_FixedTime;
					break;
				}
				// Passes after the first advance animators by one fixed step and flush pending
				// frame work, since they run inside the same Unity step.
				if (loop > 0)
				{
					if (CGameTe.faw == Cue.bfz)
					{
						for (int k = 0; k < 4; k++)
						{
							PlayerController player = Court.Players[k];
							if (player.Car.Soul != SoulKind.None)
							{
								player.el.Update(Time.fixedDeltaTime);
								if (player.frp.fkz != er.dpc)
								{
									player.frp.el.Update(Time.fixedDeltaTime);
								}
							}
						}
					}
					this.ProcessPendingFrame(CGameTe.faw != Cue.bfz);
				}
				// The quick-chat help text is rebuilt only when the CheatInput.hdo value changes,
				// and eyf holds the value already shown.
				if (NetBase.kio == NetBase.EStatus.kik && CheatInput.hdo != eyf)
				{
					string text = string.Empty;
					if (CheatInput.hdo != 0)
					{
						for (he key = he.hgc; key <= he.hgu; key++)
						{
							if (CheatInput.hcr[(int)key].hcs == CheatInput.hdo)
							{
								if (text.Length > 0)
								{
									text += "\n";
								}
								// Key hgc toggles chat blocking; the others map to numbered
								// presets, so hgc + 3 gets label PresetChat03.
								string label = (key == he.hgc) ? (NetBase.kml ? "ChatUnblock" : "ChatBlock") : ("PresetChat" + (key - he.hgc).ToString("D2"));
								string previous = text;
								text = string.Concat(new object[]
								{
									previous,
									CheatInput.hcr[(int)key].hcr,
									" ⇨ ",
									Localizer.ddo(label, true, false)
								});
							}
						}
					}
					if (text.Length == 0)
					{
						// -1 marks that no quick-chat keys are bound.
						Telemetry.SaveStore.SetDouble("NW_Intern", "QuickChatKeys", -1.0);
					}
					else
					{
						Telemetry.SaveStore.SetString("NW_Intern", "QuickChatKeys", text);
					}
					eyf = CheatInput.hdo;
				}
				// Each human slot receives its input, remapped through eyc when set; a -1 mapping
				// gives that slot no input this pass.
				for (int l = 0; l < 4; l++)
				{
					PlayerController human = Court.Players[l];
					if (human.Car.Soul == SoulKind.Human)
					{
						if (eyc != null)
						{
							if (eyc[l] != -1)
							{
								human.caj(CGameSys.m_pInput[eyc[l]]);
							}
						}
						else
						{
							human.caj(CGameSys.m_pInput[l]);
						}
					}
				}
				// Online play of a running match updates the interface, which may stop the
				// simulation.
				if (CGameSys.m_Menu == gp.None && NetBase.kio == NetBase.EStatus.kik && Court.aes != Difficulty2.xs && Court.aes != Difficulty2.xt)
				{
					CGameTe.eyk = exx.UpdateInterface(loop > 0);
					if (CGameTe.eyk)
					{
						// The trial countdown shrinks by one frame's seconds per pass. On reaching
						// zero, fad becomes 2 on the host and 1 otherwise, and TrialOver is set
						// and sent.
						if (fag > 0f)
						{
							fag -= CGameSys.m_SecondByFrame;
							if (fag <= 0f)
							{
								fag = 0f;
								fad = (NetBase.IsHost ? 2 : 1);
								CGameTe.UpdateMenuFlags();
								PeerSync.SetPeerState(NetBase.PeerState.TrialOver);
								PeerSync.SendPeerState(NetBase.PeerState.TrialOver, true);
							}
							int seconds = (int)fag;
							// The remaining time is shown as minutes'seconds, so 125 seconds
							// becomes 02'05.
							string value = (seconds / 60).ToString("D2") + '\'' + (seconds % 60).ToString("D2");
							Telemetry.SaveStore.SetString("NW_Intern", "TrialTime", value);
						}
						// Enough applause ends the peer's Replay state.
						if (Court.ApplauseLevel > 20 && NetBase.kmi == NetBase.PeerState.Replay)
						{
							PeerSync.SetPeerState(NetBase.PeerState.Playing);
						}
					}
					else
					{
						// When the interface stops the simulation, queued specials on the second
						// court's players are cancelled.
						for (int m = 0; m < 4; m++)
						{
							CGameTe.exz.Players[m].QueueSpecial(false);
						}
					}
				}
				if (CGameTe.eyk)
				{
					if (eya.bjq)
					{
						eya.ne();
					}
					else if (Court.ix())
					{
						// After Court.ix, eyp is added to dao; the ending states mark fca so the
						// next pending-frame pass calls eya.nf, and others reset eya.bjk.
						dao += eyp;
						if (Court.aes == Difficulty2.xp || Court.aes == Difficulty2.xu || Court.aes == Difficulty2.xs || (Court.aes == Difficulty2.Rally && Court.oq >= GameState.aaj))
						{
							fca = true;
						}
						else
						{
							eya.bjk = 0;
						}
					}
				}
				loop++;
				// From the third pass on, each pass uses one frame of the remaining time and
				// advances actors by that much.
				if (loop > 2)
				{
					remainingTime -= CGameSys.m_TimeByFrame;
					if (CGameTe.eyk)
					{
						Court.UpdateActors(CGameSys.m_TimeByFrame);
					}
				}
				// Outside Cue.bfz, process time is pushed forward so it never falls behind fixed
				// time.
				if (CGameSys.m_ProcessTime - CGameSys.m_FixedTime < 0.0 && CGameTe.faw != Cue.bfz)
				{
					CGameSys.m_ProcessTime += CGameSys.m_TimeByFrame;
				}
				CGameSys.m_FixedTime += CGameSys.m_TimeByFrame;
				if (CGameTe.faw != Cue.bfz)
				{
					// Each special phase ends when the value saved by BeginPhase changes: fault
					// total for bga, games in the current set for bgc, set index for bgd; bge
					// never ends here.
					if (Court.CallIndex != 0)
					{
						if (Court.aes != Difficulty2.xs && Court.aes != Difficulty2.xt)
						{
							switch (CGameTe.faw)
							{
							case Cue.bga:
							default:
								if (Court.FaultCounts[0] + Court.FaultCounts[1] != CGameTe.fay)
								{
									CGameTe.SetGamePhase(Cue.bfz);
								}
								break;
							case Cue.bgb:
								// With score watching on, a bgb phase waits for a score change
								// once the fault cooldown ends, then returns to Cue.bfz and tries
								// a replay; faz at -1 means no score is being watched.
								if (CGameTe.far && CGameTe.faz >= 0 && Court.FaultCooldown == 0)
								{
									if (CGameTe.faz != Court.SetScores[Court.CurrentSet2][0] + Court.SetScores[Court.CurrentSet2][1])
									{
										if (CGameTe.fas)
										{
											CGameTe.fax = CGameTe.faw;
										}
										CGameTe.SetGamePhase(Cue.bfz);
										CGameTe.TryStartReplay();
									}
									CGameTe.faz = -1;
								}
								// When a tactic applies during a rally, the current game total is
								// saved to watch; otherwise the phase ends at once, keeping the
								// old phase in fax if fas is set.
								if (Court.ShouldUseTactic())
								{
									if (CGameTe.far && !Court.IsRallyActive())
									{
										CGameTe.faz = Court.SetScores[Court.CurrentSet2][0] + Court.SetScores[Court.CurrentSet2][1];
									}
									else
									{
										if (CGameTe.fas)
										{
											CGameTe.fax = CGameTe.faw;
										}
										CGameTe.SetGamePhase(Cue.bfz);
									}
								}
								break;
							case Cue.bgc:
								if (Court.SetScores[Court.CurrentSet2][0] + Court.SetScores[Court.CurrentSet2][1] != CGameTe.fay)
								{
									CGameTe.SetGamePhase(Cue.bfz);
								}
								break;
							case Cue.bgd:
								if (Court.CurrentSet2 != CGameTe.fay)
								{
									CGameTe.SetGamePhase(Cue.bfz);
								}
								break;
							case Cue.bge:
								break;
							}
						}
						else
						{
							// With no match running, any special phase ends.
							CGameTe.SetGamePhase(Cue.bfz);
						}
					}
				}
				// In Cue.bfz only one pass runs unless the budget is over 100, which lets fast
				// play run many passes in one step.
				if (CGameTe.faw == Cue.bfz && loopCount <= 100)
				{
					break;
				}
			}
			while (CGameTe.eyk);
			if (CGameTe.eyk)
			{
				// Whatever frame time the passes did not use is given to the actors in one last
				// update.
				Court.UpdateActors(remainingTime);
				fbz = true;
				this.bqo();
			}
		}
		this.UpdateView();
	}

	private void UpdateView()
	{
		// Runs only in Cue.bfz after start-up finishes, and with no menu open or a menu that
		// passes the Localizer checks.
		if (CGameTe.faw == Cue.bfz && CGameSys.m_Initializing == CGameSys.c.dnh && (CGameSys.m_Menu <= gp.None || (!Localizer.hxx && Localizer.hyf)))
		{
			// While exz is Cheered, it takes the serve sync. Its camera and conditions are copied
			// from Court first if the simulation is stopped, and afterwards copied back to Court.
			if (CGameTe.exz.Cheered && !eya.bjq)
			{
				if (!CGameTe.eyk)
				{
					CGameTe.exz.GameCamera.CopyFrom(Court.GameCamera);
					CGameTe.exz.Conditions.CopyFrom(Court.Conditions);
				}
				// PlayerController.Game is switched to exz only for the sync and switched back at
				// once, since player code reads it.
				PlayerController.Game = CGameTe.exz;
				CGameTe.exz.SyncServeState();
				PlayerController.Game = CGameTe.Court;
				Court.GameCamera.CopyFrom(CGameTe.exz.GameCamera);
				Court.Conditions.CopyFrom(CGameTe.exz.Conditions);
				return;
			}
			Court.SyncServeState();
		}
	}

	internal static GameObject[] SpawnVisibleCopies(Camera camera, GameObject prefab, int count, float distance = 3f, float spacing = 1f)
	{
		int rowSize = 1;
		GameObject[] copies = new GameObject[count];
		int index = 0;
		int row = 0;
		while (index < count)
		{
			// Rows start in front of the camera and grow by one copy per row, each row centred and
			// placed further back. The up offset starts 0.6 spacing below eye level and rises 0.2
			// spacing per row.
			Vector3 position = camera.transform.position + camera.transform.forward * distance - camera.transform.right * spacing * (float)(rowSize - 1) * 0.5f + camera.transform.up * spacing * 0.2f * (float)(row - 3);
			for (int j = 0; j < rowSize && index < count; j++)
			{
				Vector3 viewport = camera.WorldToViewportPoint(position);
				// Only positions inside the camera's horizontal view get a copy, so the loop keeps
				// adding rows until count copies are placed.
				if (viewport.x >= 0f && viewport.x <= 1f)
				{
					copies[index] = UnityEngine.Object.Instantiate<GameObject>(prefab, position, Quaternion.identity);
					index++;
				}
				position += camera.transform.right * spacing;
			}
			distance += spacing;
			rowSize++;
			row++;
		}
		return copies;
	}

	internal static float RunGpuBenchmark(out int fps)
	{
		Camera cameraMenu3D = CGameTe.GetInstance().m_CameraMenu3D;
		RenderTexture active = RenderTexture.active;
		RenderTexture targetTexture = cameraMenu3D.targetTexture;
		RenderTexture renderTexture = new RenderTexture(Screen.width, Screen.height, 24, RenderTextureFormat.ARGB32);
		// The timer is stopped at the end only if this call started it.
		bool startedTimer = Telemetry.iba.StartIfStopped();
		GameObject prefab = CGameSys.cmc("BenchmarkGPU", CGameSys.SpawnFlags.dob, true);
		MeshFilter meshFilter = prefab.GetComponent<MeshFilter>();
		// The triangle count comes from the prefab mesh, falling back to 12 when it has no
		// MeshFilter.
		int triangleCount = (meshFilter != null) ? (meshFilter.sharedMesh.triangles.Length / 3) : 12;
		float bestRate = 0f;
		float previousRate = 0f;
		float previousMinTime = 0f;
		Texture2D texture2D = new Texture2D(renderTexture.width, renderTexture.height);
		Debug.LogFormat("============ BenchmarkGPU with Prefab '{0}' made of {1} triangles", new object[]
		{
			prefab.name,
			triangleCount
		});
		// Camera rect, far plane, clear flags and post-processing are changed for the test and all
		// restored at the end.
		Rect rect = cameraMenu3D.rect;
		cameraMenu3D.rect = new Rect(0f, 0f, 1f, 1f);
		float farClipPlane = cameraMenu3D.farClipPlane;
		cameraMenu3D.farClipPlane = 1000f;
		PostProcessingBehaviour postProcessing = cameraMenu3D.GetComponent<PostProcessingBehaviour>();
		if (postProcessing != null)
		{
			postProcessing.enabled = false;
		}
		CameraClearFlags clearFlags = cameraMenu3D.clearFlags;
		cameraMenu3D.clearFlags = CameraClearFlags.SolidColor;
		double startTime = Telemetry.iba.dol();
		int noImprovementCount = 0;
		fps = 0;
		int pass = 0;
		int polyBudget = 1000;
		// Up to five passes run, each with ten times the triangle budget of the last: 1000, 10000,
		// 100000, 1 million and 10 million.
		while (pass < 5)
		{
			// Before the last pass, the budget shrinks if the previous pass took between 5 and 17
			// ms. At 11 ms the divisor is 3.5, turning 10 million into about 2.86 million.
			if (pass == 4 && previousMinTime < 17f && previousMinTime > 5f)
			{
				polyBudget = (int)((float)polyBudget / Mathf.Lerp(1f, 6f, (previousMinTime - 5f) / 12f));
			}
			int objectCount = polyBudget / triangleCount;
			int polyCount = objectCount * triangleCount;
			GameObject[] copies = CGameTe.SpawnVisibleCopies(cameraMenu3D, prefab, objectCount, 4.5f, 1f);
			float rate = 0f;
			float minTime = 1000f;
			// Each pass renders three frames, timing the render, the readback and the apply
			// separately.
			for (int i = 0; i < 3; i++)
			{
				double frameStart = Telemetry.iba.dol();
				RenderTexture.active = cameraMenu3D.targetTexture;
				cameraMenu3D.targetTexture = renderTexture;
				cameraMenu3D.Render();
				double renderTime = Telemetry.iba.dol() - frameStart;
				RenderTexture.active = renderTexture;
				texture2D.ReadPixels(new Rect(0f, 0f, (float)cameraMenu3D.targetTexture.width, (float)cameraMenu3D.targetTexture.height), 0, 0, false);
				double readTime = Telemetry.iba.dol() - frameStart;
				texture2D.Apply(false, false);
				double totalTime = Telemetry.iba.dol() - frameStart;
				// Triangles per millisecond, which is thousands per second, matching the log
				// units.
				rate = (float)polyCount / (float)totalTime;
				Debug.LogFormat("\tBenchMarkGPU - Loop #{0}.{7} : PolyRate = {1:0.0}k/s with {2}k polys in the scene from {3} objects in {4:0.0}ms (<-{5:0.0}ms <-{6:0.0}ms)", new object[]
				{
					pass,
					rate,
					(polyCount + 500) / 1000,
					objectCount,
					totalTime,
					readTime,
					renderTime,
					(char)(97 + i)
				});
				// After the first two passes, only frames under 17.5 ms can set a new best. fps
				// comes from that frame, so 12 ms gives 83.
				if (pass <= 1 || totalTime < 17.5)
				{
					if (rate > bestRate)
					{
						bestRate = rate;
						fps = (int)(1000.0 / totalTime + 0.5);
					}
				}
				minTime = Mathf.Min(minTime, (float)totalTime);
			}
			for (int j = 0; j < copies.Length; j++)
			{
				UnityEngine.Object.DestroyImmediate(copies[j]);
			}
			// Passes 1 to 3 stop early after one second in total, or after two passes that fail to
			// beat the previous rate by 10 percent.
			if (pass > 0 && pass < 4)
			{
				if (Telemetry.iba.dol() - startTime > 1000.0)
				{
					Debug.Log("\tBenchmark took too long time, stopping now before its normal end");
					break;
				}
				if (rate < previousRate * 1.1f)
				{
					noImprovementCount++;
					if (noImprovementCount >= 2)
					{
						Debug.LogFormat("\tBenchmark didn't improve in the last {0} tries, so stopping now before its normal end", new object[]
						{
							noImprovementCount
						});
						break;
					}
				}
			}
			previousRate = rate;
			previousMinTime = minTime;
			pass++;
			polyBudget *= 10;
		}
		Debug.LogFormat("============ BenchmarkGPU result: {0:0.#}k polys/s (All tests done in {1:0.0}ms)", new object[]
		{
			bestRate,
			Telemetry.iba.dol() - startTime
		});
		if (startedTimer)
		{
			Telemetry.iba.Stop();
		}
		RenderTexture.active = active;
		UnityEngine.Object.Destroy(texture2D);
		cameraMenu3D.targetTexture = targetTexture;
		cameraMenu3D.rect = rect;
		cameraMenu3D.farClipPlane = farClipPlane;
		cameraMenu3D.clearFlags = clearFlags;
		if (postProcessing != null)
		{
			postProcessing.enabled = true;
		}
		// The reported figure is twice the best rate measured.
		return bestRate * 2f;
	}

	private IEnumerator Save2dCourt()
	{
		if (CGameTe.Court.LineMarkers == null)
		{
			yield break;
		}
		// The court is drawn at full visibility and quality with its normal view hidden, and the
		// game is paused so nothing moves during the capture.
		this.RefreshAllCameras(false, 4);
		CGameTe.Court.ApplyVisibility(100, false);
		CGameTe.Court.ApplyQuality(100);
		CGameTe.Court.SetVisible(false);
		CGameTe.MainCamera.bty(CameraState.a.im);
		CGameTe.MainCamera.btz(CameraState.b.il);
		bool wasPaused = CGameSys.m_Pause;
		CGameSys.m_Pause = true;
		float aspectRatio = CGameTe.MainCamera.m_AspectRatio;
		CGameTe.eyn = true;
		RenderTexture previousActive = RenderTexture.active;
		// The render target size comes from RenderTexW and RenderTexH, which default to 8192 by
		// 4096.
		RenderTexture renderTexture = new RenderTexture(Telemetry.SaveStore.GetInt("3dEngine", "RenderTexW", 8192, true), Telemetry.SaveStore.GetInt("3dEngine", "RenderTexH", 4096, true), 24, RenderTextureFormat.ARGB32);
		CGameTe.MainCamera.fik.targetTexture = renderTexture;
		RenderTexture.active = renderTexture;
		CGameTe.MainCamera.fik.aspect = aspectRatio;
		// Waits one frame and then until its end so the camera has rendered into the texture
		// before it is read back.
		yield return null;
		yield return new WaitForEndOfFrame();
		Texture2D screenshot = new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.RGBA32, false);
		RenderTexture.active = renderTexture;
		screenshot.ReadPixels(new Rect(0f, 0f, (float)renderTexture.width, (float)renderTexture.height), 0, 0);
		screenshot.Apply();
		string path = SaveStream.dro("TEM2_2dCourt.png", 9999);
		// The image is scaled by RenderTexCoeff (default 0.5) and written as PNG and as JPEG at
		// quality 97.
		Texture2D scaled = ii.Scale(screenshot, Telemetry.SaveStore.GetFloat("3dEngine", "RenderTexCoeff", 0.5f), false, 1.75f, 0, null, null);
		File.WriteAllBytes(path, scaled.EncodeToPNG());
		File.WriteAllBytes(SaveStream.ChangeExtension(path, ".jpg"), scaled.EncodeToJPG(97));
		UnityEngine.Object.Destroy(screenshot);
		UnityEngine.Object.Destroy(scaled);
		// Cameras, render target, aspect, court visibility, pause state and eyn are put back in
		// order after the files are written.
		this.RefreshAllCameras(false, -1);
		CGameTe.MainCamera.btx();
		RenderTexture.active = previousActive;
		CGameTe.MainCamera.fik.targetTexture = null;
		CGameTe.MainCamera.fik.ResetAspect();
		UnityEngine.Object.Destroy(renderTexture);
		CGameTe.Court.ApplyVisibility(-111, false);
		CGameTe.Court.ApplyQuality(-1);
		CGameTe.Court.SetVisible(true);
		CGameSys.m_Pause = wasPaused;
		CGameTe.eyn = false;
		// Builds ini text from the current stadium and camera so they can be pasted into a court
		// file.
		string settings = string.Format("[Data]\n{0}", Telemetry.dnm("Boards", CGameTe.Court.Stadium.gc, 0));
		var light = CGameTe.Court.Stadium.GetSunLight();
		if (light != null)
		{
			settings += string.Format("{0}{1}", Telemetry.dnn("LightRotX", light.transform.localEulerAngles.x, 0), Telemetry.dnn("LightRotY", light.transform.localEulerAngles.y, 0));
		}
		settings += string.Format("{0}{1}", Telemetry.dnn("LineJudgeX", CGameTe.Court.Stadium.GetMinHeight(), 0), Telemetry.dnn("LineJudgeY", CGameTe.Court.Stadium.GetMaxHeight(false), 0));
		settings += string.Format("\n\n[Camera]\n{0}{1}{2}{3}{4}", new object[]
		{
			Telemetry.dnn("AspectRatio", CGameTe.MainCamera.m_AspectRatio, 0),
			Telemetry.dnn("Focal", 1f / (2f * Mathf.Tan(CGameTe.MainCamera.fik.fieldOfView * 0.5f * 0.017453292f)), 0),
			Telemetry.dnn("Angle", CGameTe.MainCamera.fil.x * 57.29578f, 0),
			Telemetry.dnn("Dist", Mathf.Abs(CGameTe.MainCamera.cyr.z), 0),
			Telemetry.dnn("Height", CGameTe.MainCamera.cyr.y, 0)
		});
		Debug.Log("Put this in your Court.ini:\n" + settings);
	}

	public static bool EnterMenuScene(string sceneName = "InGame", float delay = 0f)
	{
		// Pending frame work is processed before the scene request.
		bqp(false);
		return CGameSys.cky(sceneName, delay);
	}

	public override bool Stop(string mode = null)
	{
		if (Court.aes != Difficulty2.xt)
		{
			bool discard = true;
			// Only the SaveMatch mode keeps the match. A tour match goes to LastLoaded.match with
			// InMatch set; any other goes to TrainingClub. Other modes discard it.
			if (mode != null && mode.Equals("SaveMatch", StringComparison.OrdinalIgnoreCase))
			{
				if (CGame.Saves.cqj == TournamentData.ClipSet.can)
				{
					CGame.Saves.TakeScore(Court, true);
					CGame.Saves.SaveMatch("LastLoaded.match", true);
					Telemetry.SaveStore.SetDouble("WT_Sav", "InMatch", 1.0);
					CGame.Saves.cqj = TournamentData.ClipSet.cam;
				}
				else
				{
					CGame.Saves.SaveMatch("TrainingClub", false);
				}
				Court.aes = Difficulty2.xt;
				discard = false;
			}
			return bqz(discard, false);
		}
		// With no match running, only the base clm runs.
		base.clm();
		return true;
	}

	internal static void UpdateBlendFactor()
	{
		bool replaying = eya.bjq && eya.PlaybackSpeed != 0f;
		// eyh is 1 whenever no blend is needed; otherwise it is the share of the fixed step since
		// the last one ran. With a 0.02 s step and 0.005 s elapsed it is 0.25.
		CGameTe.eyh = ((CGameSys.m_Menu == gp.Main && (Localizer.hxx || !Localizer.hyf) && !replaying && (CGameSys.m_DemoMode != DemoMode.Play || replaying)) || !CGameTe.eyk || !ezv.cjv() || CGameSys.m_Pause) ? 1f : Mathf.Clamp01((Time.time - CGameSys.m_LastFixedTime) / Time.fixedDeltaTime);
		if (!CGameTe.eyn)
		{
			// Like UpdateView, lg runs against exz while it is Cheered, with PlayerController.Game
			// swapped back afterwards.
			if (CGameTe.exz.Cheered && !eya.bjq)
			{
				PlayerController.Game = CGameTe.exz;
				CGameTe.exz.lg();
				PlayerController.Game = CGameTe.Court;
				return;
			}
			Court.lg();
		}
	}

	internal static bool TryStartReplay()
	{
		// eya.Start may decline, so bjq is checked again after it.
		if (eya.bjq)
		{
			return false;
		}
		eya.Start();
		if (!eya.bjq)
		{
			return false;
		}
		// The ball's hidden flag is saved and then cleared so the ball shows during the replay.
		eya.bjr = Court.Ball.m_Hidden;
		Court.Ball.m_Hidden = false;
		if (CGameTe.EnterMenuScene("Replay", 0f))
		{
			PeerSync.SendPeerState(NetBase.PeerState.Replay, true);
			CGameTe.LogLocalized("Replay", new object[0]);
			return true;
		}
		return false;
	}

	public override void SubmitOnlineResult(int elo, int gameCount, int giveUpCount, bool giveUp = false, bool localOnly = false, bool skipLevels = false)
	{
		// Values are clamped to 400..65000 for Elo and at most 65000 for the counts before use.
		elo = Mathf.Clamp(elo, 400, 65000);
		gameCount = Mathf.Min(65000, gameCount);
		giveUpCount = Mathf.Min(65000, giveUpCount);
		if (!giveUp)
		{
			// A 16-bit value mixing the three numbers is stored next to them. With Elo 1000 and no
			// games it starts from 1001 before the XOR.
			int checksum = ((elo + 1) * (gameCount + 1) + giveUpCount & 65535) ^ 4664;
			Telemetry.SaveStore.SetDouble("OnlineRanking", "Elo", (double)elo);
			Telemetry.SaveStore.SetDouble("OnlineRanking", "NbGame", (double)gameCount);
			Telemetry.SaveStore.SetDouble("OnlineRanking", "NbGiveUp", (double)giveUpCount);
			Telemetry.SaveStore.SetDouble("OnlineRanking", "Mana", (double)checksum);
			Telemetry.SaveStore.SetDouble("OnlineRanking", "Level", (double)PeerSync.GetLevelIndex(elo, gameCount));
			Localizer.dbw("OnlineRanking", "Profiles/Mana.dat", false, null, false, true, false, true);
			faf = false;
		}
		if (!localOnly)
		{
			// Each side's mismatch packs (car level << 4) + decoded level into its own byte. For
			// example, side 1 with car level 3 and decoded 5 gives 0x3500.
			int levelMismatch = 0;
			if (!skipLevels)
			{
				for (int i = 0; i < 4; i++)
				{
					PlayerController player = Court.Players[i];
					if (player.Car.Soul != SoulKind.None && player.LevelHash != 0)
					{
						int level = player.LevelHash ^ (119 + player.ActiveSide);
						if (level != player.Car.Level)
						{
							levelMismatch = ((player.Car.Level << 4) + level << player.ActiveSide * 8 | levelMismatch);
						}
					}
				}
			}
			// The three counters are XORed with this mask before being sent in hex.
			int mask = 17185;
			string url = string.Format("http://www.studio.example/tennis/online/TE4_SessionAlive.php?kc={0}&emc={1:X}&State={2:X4}{3:X4}{4:X4}&Ac={5:D}&s={6:D}&ll={7:X}", new object[]
			{
				CGameSys.m_UserCode,
				NetBase.knt,
				elo ^ mask,
				gameCount ^ mask,
				giveUpCount ^ mask,
				giveUp ? 2 : 0,
				Court.Players[Court.SetTotals[0]].fso.Style,
				levelMismatch
			});
			ia.dgd(url, null, null, false);
		}
	}

	internal static void ApplyQuitPenalty()
	{
		int elo = Telemetry.SaveStore.GetInt("OnlineRanking", "Elo", 1000, true);
		int gameCount = Telemetry.SaveStore.GetInt("OnlineRanking", "NbGame", 0, true);
		int giveUpCount = Telemetry.SaveStore.GetInt("OnlineRanking", "NbGiveUp", 0, true);
		int penalty = Telemetry.SaveStore.GetInt("NW_Intern", "QuitPenalty", 0, true);
		if (penalty != 0)
		{
			// A pending quit penalty is added to Elo and cleared before the result is sent again
			// with one fewer give-up.
			elo += penalty;
			Telemetry.SaveStore.SetDouble("NW_Intern", "QuitPenalty", 0.0);
			CGameSys.m_pCurrent.SubmitOnlineResult(elo, gameCount, giveUpCount - 1, false, false, false);
		}
		CGameTe.fae = false;
	}

	internal static string GetMatchLogPath(bool forCareer, out int index, bool mustExist = false)
	{
		string path;
		index = 1;
		if (forCareer)
		{
			if ((!GameConfig.IsEnabled && CGameSys.m_Trial) || (!CGame.Saves.IsRosterLoaded() || CGame.Saves.sf(0, -1) == null))
			{
				path = "<none>";
			}
			else
			{
				string playerName = CGame.Saves.sf(0, -1).Name;
				string fileName = "MatchLog - ";
				for (int i = 0; i < playerName.Length; i++)
				{
					char c = playerName[i];
					// Only ASCII letters, digits and spaces are kept; OR-ing with 32 folds
					// capitals to lower case for the letter test, so "A.B 7" becomes "AB 7".
					if (((c | 32) >= 'a' && (c | 32) <= 'z') || (c >= '0' && c <= '9') || c == ' ')
					{
						fileName += c;
					}
				}
				fileName += string.Format(" [{0:X8}].html", CGame.Saves.Calendar.Seed3);
				path = CGameSys.clc(fileName, CGame.Saves.m_WTA ? "WTA" : null);
			}
		}
		else
		{
			// The number of the last training log is found by doubling the index until a file is
			// missing, then bisecting between the last found and the first missing file.
			bool growing = true;
			int lastExisting = 0;
			int firstMissing = 0;
			for (;;)
			{
				string fileName = string.Format("MatchLog - TrainingClub.{0:D3}.html", index);
				path = CGameSys.clc(fileName, null);
				SaveStream file = SaveStream.drl(path, FileAccess.Read, true);
				if (!growing)
				{
					if (file != null)
					{
						lastExisting = index;
					}
					else
					{
						firstMissing = index;
					}
				}
				else if (file != null)
				{
					lastExisting = index;
				}
				else
				{
					growing = false;
					firstMissing = index;
					// With no file 001 the search ends at once, and file 001 is returned.
					if (index == 1)
					{
						break;
					}
				}
				if (file != null)
				{
					file.Close();
				}
				if (growing)
				{
					index += index;
				}
				else
				{
					// For files 1 to 5: 1, 2 and 4 exist, 8 is missing, then 6 is missing and 5
					// exists, and the midpoint 5 equals the index, so file 005 is returned.
					int middle = (lastExisting + firstMissing) / 2;
					if (middle == index)
					{
						break;
					}
					index = middle;
				}
			}
		}
		// With mustExist, a path whose file is absent gives null.
		if (mustExist && !SaveStream.FileExists(path, true))
		{
			return null;
		}
		return path;
	}

	internal static bool CanOpenDemo(bool checkOnly = false)
	{
		int demoStart;
		int demoSide;
		return CGameTe.OpenDemoFile(out demoStart, out demoSide, checkOnly);
	}

	internal static bool OpenDemoFile(out int demoStart, out int demoSide, bool checkOnly = false)
	{
		demoStart = -1;
		demoSide = 0;
		// The name is tried as given, then under the demo folder, then with .dmo added, and the
		// name found is kept.
		CGameSys.m_pDemoFile = SaveStream.drl(CGameSys.m_DemoName, FileAccess.Read, true);
		if (CGameSys.m_pDemoFile == null)
		{
			CGameSys.m_DemoName = CGameSys.m_DataFolder + CGameTe.exu + CGameSys.m_DemoName;
			CGameSys.m_pDemoFile = SaveStream.drl(CGameSys.m_DemoName, FileAccess.Read, true);
			if (CGameSys.m_pDemoFile == null)
			{
				CGameSys.m_DemoName += ".dmo";
				CGameSys.m_pDemoFile = SaveStream.drl(CGameSys.m_DemoName, FileAccess.Read, true);
			}
		}
		if (CGameSys.m_pDemoFile == null)
		{
			if (!checkOnly)
			{
				Debug.LogWarningFormat("Warning: can't find Demo file '{0}'\n", new object[]
				{
					CGameSys.m_DemoName
				});
			}
			CGameSys.m_DemoMode = DemoMode.None;
			return false;
		}
		try
		{
			string header = CGameSys.m_pDemoFile.dua();
			// The header must equal exv; otherwise the file is closed and rejected.
			if (header != CGameTe.exv)
			{
				if (!checkOnly || CGameSys.m_pDevMode.cjv())
				{
					Debug.LogWarningFormat("Error: DemoFile '{0}' is not in good format\n", new object[]
					{
						CGameSys.m_DemoName
					});
				}
				if (checkOnly)
				{
					CGameSys.m_DemoMode = DemoMode.None;
				}
				CGameSys.m_pDemoFile.Close();
				CGameSys.m_pDemoFile = null;
				return false;
			}
			int build = CGameSys.m_pDemoFile.dty();
			uint subBuild = CGameSys.m_pDemoFile.dtt();
			// eyi records whether the demo comes from another build. A check rejects a build other
			// than 84, but a different sub-build is accepted.
			CGameTe.eyi = (build != 84);
			if (build != 84 || subBuild != GameConfig.Seed)
			{
				if (checkOnly)
				{
					if (build != 84)
					{
						CGameSys.m_pDemoFile.Close();
						CGameSys.m_pDemoFile = null;
						return false;
					}
				}
				else
				{
					Debug.LogFormat("Info: going to play a demo with a different Build or SubBuild (demo = {0:D}.{1:D})\n", new object[]
					{
						build,
						subBuild
					});
				}
			}
			if (checkOnly)
			{
				CGameSys.m_pDemoFile.Close();
				CGameSys.m_pDemoFile = null;
				return true;
			}
			// Fields are read in the order CreateDemoFile writes them: court, then the three
			// random generator words, then the match when the court has a net.
			demoStart = Court.Deserialize(CGameSys.m_pDemoFile);
			demoSide = Court.gf;
			CGameSys.m_Random.ika = CGameSys.m_pDemoFile.dtt();
			CGameSys.m_Random.ikb = CGameSys.m_pDemoFile.dtt();
			CGameSys.m_Random.ikc = CGameSys.m_pDemoFile.dtt();
			if (Court.HasNet && !CGame.Saves.LoadMatch(CGameSys.m_pDemoFile, CGameSys.m_DemoName, false))
			{
				throw new InvalidDataException("match");
			}
			Debug.LogFormat("\tStarted Demo '{0}' with Seed = {1:X8} {2:X8} {3:X8}\n", new object[]
			{
				CGameSys.m_DemoName,
				CGameSys.m_Random.ika,
				CGameSys.m_Random.ikb,
				CGameSys.m_Random.ikc
			});
		}
		catch (Exception ex)
		{
			Debug.LogErrorFormat("Error: The demo file '{0}' is likely corrupted ! (=> {1})\n", new object[]
			{
				CGameSys.m_DemoName,
				ex
			});
			// On a read error, demoStart, demoSide and Court.gf are all set to 1.
			demoStart = (demoSide = (Court.gf = 1));
			return false;
		}
		return true;
	}

	internal static bool CreateDemoFile()
	{
		Assert.IsTrue(CGameSys.m_pDemoFile == null, "Demo File wasn't close ?!");
		if (CGameSys.m_pDemoFile != null)
		{
			CGameSys.m_pDemoFile.Close();
		}
		CGameSys.m_DemoName = CGameSys.m_DataFolder + CGameTe.exu;
		SaveStream.dsc(CGameSys.m_DemoName);
		CGameSys.m_DemoName += "LastGame.dmo";
		// Record files are created with buffer size 21600 when eyb is bhs or higher.
		if (CGameTe.eyb >= ci.bhs)
		{
			CGameSys.m_pDemoFile = SaveStream.Create(CGameSys.m_DemoName, false, FileAccess.Write, 0, 21600);
		}
		else
		{
			CGameSys.m_pDemoFile = SaveStream.Create(CGameSys.m_DemoName);
		}
		if (CGameSys.m_pDemoFile == null)
		{
			Debug.LogWarningFormat("Warning: can't create Demo file '{0}'\n", new object[]
			{
				CGameSys.m_DemoName
			});
			CGameSys.m_DemoMode = DemoMode.None;
			return false;
		}
		CGameSys.m_DemoMode = DemoMode.Record;
		// The header is written first: format text, build 84, sub-build, court state and the
		// random generator words, which OpenDemoFile reads back in the same order.
		CGameSys.m_pDemoFile.dus(CGameTe.exv);
		CGameSys.m_pDemoFile.dup(84);
		CGameSys.m_pDemoFile.duk(GameConfig.Seed);
		Court.Serialize(CGameSys.m_pDemoFile);
		CGameSys.m_pDemoFile.duk(CGameSys.m_Random.ika);
		CGameSys.m_pDemoFile.duk(CGameSys.m_Random.ikb);
		CGameSys.m_pDemoFile.duk(CGameSys.m_Random.ikc);
		Debug.LogFormat("\tDemo Seed = {0:X8} {1:X8} {2:X8}\n", new object[]
		{
			CGameSys.m_Random.ika,
			CGameSys.m_Random.ikb,
			CGameSys.m_Random.ikc
		});
		if (Court.HasNet)
		{
			CGame.Saves.SaveMatch(CGameSys.m_pDemoFile);
		}
		return true;
	}

	internal void CloseDemoFile()
	{
		if (CGameSys.m_pDemoFile != null)
		{
			if (CGameSys.m_DemoMode == DemoMode.Record)
			{
				Court.js(true);
				CGameSys.m_pDemoFile.Close();
				CGameSys.m_pDemoFile = null;
				// When eyb is not bhr, the recorded file is renamed to date, time, both player
				// names and each set score so far, such as " 6-4 3-6".
				if (CGameTe.eyb != ci.bhr)
				{
					DateTime now = DateTime.Now;
					string text = SaveStream.dsu(CGameSys.m_DemoName, string.Empty);
					text += string.Format("{0:D4}-{1:D2}-{2:D2}.{3:D2}-{4:D2} - {5} vs {6}", new object[]
					{
						now.Year,
						now.Month,
						now.Day,
						now.Hour,
						now.Minute,
						Court.PlayerNames[0],
						Court.PlayerNames[1]
					}).Replace('/', '&');
					if (Court.CallIndex != 0)
					{
						for (int i = 0; i < Court.CurrentSet2 + 1; i++)
						{
							text += string.Format(" {0:D}-{1:D}", Court.SetScores[i][0], Court.SetScores[i][1]);
						}
					}
					text += ".dmo";
					SaveStream.dsx(CGameSys.m_DemoName, text);
					CGameSys.m_DemoName = text;
				}
			}
			else
			{
				CGameSys.m_pDemoFile.Close();
				CGameSys.m_pDemoFile = null;
			}
		}
		CGameSys.m_DemoMode = DemoMode.None;
	}

	internal static void SetGamePhase(Cue phase)
	{
		// Players' objects are toggled only when the phase really changes. Entering Cue.bfz shows
		// them and reruns their setup; leaving it hides them and sets night level 0.
		if (phase != CGameTe.faw)
		{
			CGameTe.faw = phase;
			bool normal = CGameTe.faw == Cue.bfz;
			for (int i = 0; i < 4; i++)
			{
				PlayerController player = Court.Players[i];
				if (player.Car.Soul != SoulKind.None)
				{
					if (normal)
					{
						if (player.SlotThird != null)
						{
							player.ApplyViewTransform();
						}
					}
					player.dad.SetActive(normal);
					player.frp.dad.SetActive(normal);
					if (normal)
					{
						player.RunCcp(false);
					}
				}
			}
			if (!normal)
			{
				Court.Stadium.SetNightLevel(0f, true);
			}
		}
	}

	internal static void BeginPhase(Cue phase, bool watchScore = false, bool rememberPhase = false, bool skipFast = false, ObjectFlag flag = ObjectFlag.bgf)
	{
		// bfy only stores options without switching phase; any other phase unpauses, resets time
		// scale and saves a baseline.
		if (phase != Cue.bfy)
		{
			CGameTe.SetGamePhase(phase);
			CGameSys.m_pCurrent.SetPauseState(false, 1);
			CGameSys.m_TimeScale = 1f;
			CGameTe.fax = Cue.bfz;
			Telemetry.SaveStore.SetDouble("Intern", "IG_Message", -1.0);
		}
		switch (phase)
		{
		case Cue.bga:
			// Each phase saves the value FixedStep watches: fault total for bga, games in the
			// current set for bgc, set index for bgd.
			CGameTe.fay = Court.FaultCounts[0] + Court.FaultCounts[1];
			return;
		case Cue.bfy:
		case Cue.bgb:
			Court.nk = flag;
			CGameTe.far = watchScore;
			CGameTe.fas = rememberPhase;
			CGameTe.fat = skipFast;
			return;
		case Cue.bgc:
			CGameTe.fay = Court.SetScores[Court.CurrentSet2][0] + Court.SetScores[Court.CurrentSet2][1];
			return;
		case Cue.bgd:
			CGameTe.fay = Court.CurrentSet2;
			return;
		default:
			return;
		}
	}

	internal static void ApplyAudioVolumes()
	{
		// Volumes are floored at 0 and raised to 0.33, so a setting of 0.5 gives about 0.79.
		Court.BallZ = Mathf.Pow(Mathf.Max(Telemetry.SaveStore.GetFloat("Sound", "CrowdVolume", 1f), 0f), 0.33f);
		Court.NetScale = Mathf.Pow(Mathf.Max(Telemetry.SaveStore.GetFloat("Sound", "GruntVolume", 1f), 0f), 0.33f);
	}

	internal partial class TextureDrawer
	{
		public TextureDrawer()
		{
		}

		internal void SetTexture(Texture2D texture)
		{
			// The first call saves the rectangle's pixel size in exo, which sets the drawn size;
			// then exm is turned into texture coordinates.
			if (this.exo.x == 0f)
			{
				this.exo = this.exm.size;
			}
			this.elm = texture;
			this.exm.x = this.exm.x / (float)texture.width;
			this.exm.width = this.exm.width / (float)texture.width;
			this.exm.y = this.exm.y / (float)texture.height;
			this.exm.height = this.exm.height / (float)texture.height;
		}

		internal void Draw(Vector2 position, float scale = 1f)
		{
			// Scaling is relative to a 720-pixel-high screen, so 1080 gives 1.5. y is flipped from
			// bottom-up to GUI top-down, and exn is the pivot.
			scale *= (float)Screen.height / 720f;
			position.y = (float)Screen.height - position.y;
			Rect area = default(Rect);
			area.position = position - this.exn * scale;
			area.size = this.exo * scale;
			GUI.DrawTextureWithTexCoords(area, this.elm, this.exm);
		}
	}

	private sealed partial class PostBodyEnumerator : IEnumerator, IDisposable, IEnumerator<object>
	{
		[System.Diagnostics.DebuggerHidden]
		public PostBodyEnumerator()
		{
		}

		object IEnumerator<object>.Current
		{
			[System.Diagnostics.DebuggerHidden]
			get
			{
				return this.fs;
			}
		}

		object IEnumerator.Current
		{
			[System.Diagnostics.DebuggerHidden]
			get
			{
				return this.fs;
			}
		}

		[System.Diagnostics.DebuggerHidden]
		public void Dispose()
		{
			// Disposing marks the routine done and moves it to state -1.
			this.ft = true;
			this.fu = -1;
		}

		[System.Diagnostics.DebuggerHidden]
		public void Reset()
		{
			throw new NotSupportedException();
		}
	}
}
