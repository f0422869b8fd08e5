/*
 * Abstract base MonoBehaviour for the game system, with static state shared across the game, a
 * settings accessor, a random generator and a frame-rate counter. cka must run first: it records
 * the current instance, loads the settings store, applies quality and other settings, seeds the
 * generator and moves to the dnh stage. Update then measures frame rate, performs a scene load
 * queued by cky once its delay runs out, and calls ProcessDeferredUpdate once per instance after
 * reaching dnh. Focus changes pause and resume the game, and quitting closes the demo file and
 * flushes the store.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

internal abstract partial class CGameSys : MonoBehaviour
{
	internal enum c { Starting, dnh, fcd }

	[Flags]
	internal enum SpawnFlags { g1 = 1, dob = 2 }

	/// <summary>
	/// One named setting, read from Telemetry.SaveStore by section and key, with a numeric default
	/// used when the store or key is absent.
	/// </summary>
	internal class CIniEntry
	{
		internal string Section;
		internal string Key;
		internal double Default;

		internal CIniEntry(string section, string key, double def = 0.0)
		{
			this.Section = section;
			this.Key = key;
			this.Default = def;
		}

		internal double cjs()
		{
			return Telemetry.SaveStore != null ? Telemetry.SaveStore.GetFloat(this.Section, this.Key, (float)this.Default) : this.Default;
		}

		internal float cjt()
		{
			return (float)this.cjs();
		}

		/// <summary>
		/// With no store this returns false whatever the default is; with a store, a nonzero
		/// default counts as true.
		/// </summary>
		internal bool cjv()
		{
			return Telemetry.SaveStore != null && Telemetry.SaveStore.GetBool(this.Section, this.Key, this.Default != 0.0);
		}

		internal int cju()
		{
			return Telemetry.SaveStore != null ? Telemetry.SaveStore.GetInt(this.Section, this.Key, (int)this.Default) : (int)this.Default;
		}

		/// <summary>
		/// Both setters need Telemetry.SaveStore to exist, so call them only after LoadIni.
		/// </summary>
		internal void cjx(double value)
		{
			Telemetry.SaveStore.SetDouble(this.Section, this.Key, value);
		}

		internal void cjz(string value)
		{
			Telemetry.SaveStore.SetString(this.Section, this.Key, value);
		}

		internal string GetString()
		{
			// The default is formatted with the invariant culture, so the decimal separator does
			// not depend on the machine's locale.
			string def = this.Default.ToString(System.Globalization.CultureInfo.InvariantCulture);
			return Telemetry.SaveStore != null ? Telemetry.SaveStore.GetString(this.Section, this.Key, def) : def;
		}
	}

	/// <summary>
	/// Combines three generators: a xorshift, a linear congruential step and a shift-register step,
	/// and mixes their outputs on every call.
	/// </summary>
	internal class CRandom
	{
		internal uint ika = 1, ikb = 2, ikc = 3;
		private uint[] saved = new uint[3];

		internal void dpl(uint a, uint b, uint c)
		{
			// Setting the low bit keeps each seed nonzero; a xorshift or shift register seeded
			// with zero would stay at zero.
			this.ika = a | 1;
			this.ikb = b | 1;
			this.ikc = c | 1;
		}

		internal uint Next()
		{
			this.ika ^= this.ika << 13;
			this.ika ^= this.ika >> 17;
			this.ika ^= this.ika << 5;
			this.ikb = this.ikb * 1664525u + 1013904223u;
			this.ikc = (this.ikc >> 1) ^ (uint)(-(int)(this.ikc & 1u) & 0xD0000001u);
			// Addition binds tighter than XOR here, so the result is (ika + ikb) ^ ikc.
			return this.ika + this.ikb ^ this.ikc;
		}

		internal float dpg()
		{
			// Keeps the top 24 bits and scales by 2^-24, giving a float in [0, 1) that a float can
			// hold exactly.
			return (this.Next() >> 8) * (1f / 16777216f);
		}

		internal long dph()
		{
			// Multiplies the 32-bit value by Fixed.OneRaw and keeps the high 32 bits, giving a raw
			// fixed-point value in [0, OneRaw).
			return (long)((ulong)this.Next() * (ulong)Fixed.OneRaw >> 32);
		}

		/// <summary>
		/// Saves one snapshot of all three words; dpm restores it, so a sequence of draws can be
		/// replayed.
		/// </summary>
		internal void dpn()
		{
			this.saved[0] = this.ika;
			this.saved[1] = this.ikb;
			this.saved[2] = this.ikc;
		}

		internal void dpm()
		{
			this.ika = this.saved[0];
			this.ikb = this.saved[1];
			this.ikc = this.saved[2];
		}
	}

	/// <summary>
	/// Averages frame rate over windows of at least 0.25 s. Example: 15 frames in 0.25 s gives 60.
	/// </summary>
	internal class FpsCounter
	{
		private int frames;
		private float start = -1f;
		private float fps;
		private bool ready;

		internal void Tick(float now)
		{
			if (this.start < 0f)
			{
				this.start = now;
			}
			this.frames++;
			if (now - this.start >= 0.25f)
			{
				this.fps = this.frames / (now - this.start);
				this.frames = 0;
				this.start = now;
				this.ready = true;
			}
		}

		/// <summary>
		/// Reports a new measurement once and then clears the flag, so each window is seen only
		/// once.
		/// </summary>
		internal bool dyi()
		{
			bool r = this.ready;
			this.ready = false;
			return r;
		}

		internal float dyh()
		{
			return this.fps;
		}
	}

	internal static CGameSys m_pCurrent;
	internal static CRandom m_Random = new CRandom();
	internal static gp m_Menu = gp.Main;
	internal static bool m_Active = true;
	internal static bool m_Pause;
	internal static bool m_PausedByFocus;
	internal static int m_NbPlayer = 2;
	internal static int m_MeshLod = -1;
	internal static int m_MaxPlayers = 4;
	internal static c m_Initializing;
	internal static CheatInput[] m_pInput = new CheatInput[] { new CheatInput(), new CheatInput(), new CheatInput(), new CheatInput() };
	internal static CheatInput[] m_pAttachedInput = new CheatInput[] { m_pInput[0] };
	internal static DemoMode m_DemoMode;
	internal static string m_DemoName;
	internal static SaveStream m_pDemoFile;
	internal static string m_DataFolder = "";
	internal static IDisposable m_KeyboardHook;
	internal static string[] m_BufferedMenu = new string[8];
	internal static bool m_OnAnotherThread;
	internal static Localizer m_pMenuManager;
	internal static double m_ProcessTime, m_FixedTime;
	internal static float m_LastFixedTime;
	internal static FpsCounter m_Fps = new FpsCounter();
	internal static float m_SecondByFrame = 0.02f, m_TimeByFrame = 0.02f;
	internal static float m_TimeScale = 1f;
	internal static CIniEntry m_pDevMode = new CIniEntry("Game", "DevMode");
	internal static int m_DevModeTest;
	internal static string m_UserCode = "";
	internal static uint m_GameSubBuild;
	internal static bool m_Trial = true;
	internal static int m_DayLeft;
	internal static string m_AppName;
	internal static Camera m_VisibilityCameraMenu3D;
	internal static string m_PendingScene;
	internal static float m_SceneDelay;

	internal CGame.StartMode m_StartGame;
	internal object sessionData;
	internal int m_LogGameplay;
	private bool deferredDone;

	public abstract bool CanStart(int a = 0);
	public abstract string GetSaveName();
	public abstract void CheckSceneLoaded(string sceneName);
	public abstract void ProcessDeferredUpdate();
	public abstract hd.c GetCollisionFlags(gi kind);
	public abstract int GetIndexForKind(gi kind);
	public abstract int GetMaxPlayerCount();
	public abstract bool Stop(string mode = null);
	public abstract void SubmitOnlineResult(int elo, int gameCount, int giveUpCount, bool giveUp = false, bool localOnly = false, bool skipLevels = false);

	internal void SetAppName(string name)
	{
		m_AppName = name;
		Debug.Log("Application: " + name);
	}

	internal void LoadIni(string iniFile)
	{
		Telemetry.SaveStore = new SaveStore(iniFile);
	}

	/// <summary>
	/// m_pCurrent is only claimed if unset, so a second instance doesn't replace the first.
	/// </summary>
	internal void cka(string iniFile)
	{
		if (m_pCurrent == null)
		{
			m_pCurrent = this;
		}
		this.LoadIni(iniFile);
		QualitySettings.SetQualityLevel(Telemetry.SaveStore.GetInt("Display", "Quality", QualitySettings.GetQualityLevel()));
		m_pMenuManager = new StringCache();
		this.m_LogGameplay = Telemetry.SaveStore.GetInt("Game", "LogGameplay", 0);
		m_DevModeTest = Telemetry.SaveStore.GetInt("Game", "DevModeTest", 0);
		m_DataFolder = Telemetry.SaveStore.GetString("Game", "DataFolder", "");
		m_UserCode = Telemetry.SaveStore.GetString("Game", "UserCode", "");
		// The physics step is tied to the fixed frame step of 0.02 s.
		Time.fixedDeltaTime = m_SecondByFrame;
		m_Random.dpl((uint)Environment.TickCount, (uint)DateTime.Now.Ticks, m_GameSubBuild);
		m_Initializing = c.dnh;
	}

	protected virtual void Update()
	{
		m_Fps.Tick(Time.time);
		// The delay is only counted down while a scene is pending, because the && skips the
		// subtraction otherwise.
		if (m_PendingScene != null && (m_SceneDelay -= Time.deltaTime) <= 0f)
		{
			string scene = m_PendingScene;
			m_PendingScene = null;
			SceneManager.LoadScene(scene);
			this.CheckSceneLoaded(scene);
			m_Initializing = c.dnh;
		}
		// deferredDone is never cleared, so the deferred update runs once per instance even after
		// later scene loads.
		if (m_Initializing == c.dnh && !this.deferredDone)
		{
			this.deferredDone = true;
			this.ProcessDeferredUpdate();
		}
	}

	internal static void ckz()
	{
		m_LastFixedTime = Time.time;
	}

	/// <summary>
	/// Only one scene switch can be queued at a time; a second request returns false until the
	/// first has loaded.
	/// </summary>
	internal static bool cky(string sceneName, float delay)
	{
		if (m_PendingScene != null)
		{
			return false;
		}
		m_PendingScene = sceneName;
		m_SceneDelay = delay;
		return true;
	}

	internal static GameObject cmc(string name, SpawnFlags flags = default(SpawnFlags), bool mandatory = false)
	{
		GameObject prefab = (GameObject)Resources.Load(name, typeof(GameObject));
		if (prefab == null)
		{
			if (mandatory)
			{
				Debug.LogErrorFormat("Prefab '{0}' not found", name);
			}
			return null;
		}
		// Any nonzero flag returns the prefab asset itself without instantiating it. A missing
		// prefab returns null and is logged only when mandatory is set.
		if (flags != 0)
		{
			return prefab;
		}
		GameObject go = UnityEngine.Object.Instantiate<GameObject>(prefab);
		go.name = prefab.name;
		return go;
	}

	internal static string clc(string file, string folder)
	{
		// m_DataFolder is joined without a separator, so it must end with one. Example: folder "X"
		// and file "f" give m_DataFolder + "X/f".
		string dir = m_DataFolder + (folder != null ? folder + "/" : "");
		SaveStream.dsc(dir);
		return dir + file;
	}

	internal void ReportError(ErrorCode code)
	{
		Debug.LogErrorFormat("Error: {0}", code);
		Telemetry.SaveStore.SetDouble("Intern", "ErrorCode", (double)(int)code);
	}

	internal void ReleaseResources()
	{
		if (m_pMenuManager != null)
		{
			m_pMenuManager.ddb();
		}
	}

	internal void clm()
	{
		m_Pause = false;
		m_Menu = gp.Main;
		this.ResetInput();
	}

	public virtual void ResetInput()
	{
		CheatInput.hdo = 0;
	}

	public virtual void UpdateSaveFlag()
	{
		Telemetry.SaveStore.SetString("Intern", "SaveName", this.GetSaveName() ?? "");
	}

	public virtual bool RefreshMeshLod()
	{
		return m_Initializing == c.dnh;
	}

	public virtual bool RefreshAllCameras(bool forced = false, int level = -1)
	{
		Camera camera = this.GetComponent<Camera>();
		if (camera != null)
		{
			camera.ResetAspect();
		}
		return true;
	}

	public virtual bool SwitchScenario(string scenario)
	{
		return cky(scenario, 0f);
	}

	public virtual void ApplyGraphicsQuality()
	{
		QualitySettings.SetQualityLevel(Telemetry.SaveStore.GetInt("Display", "Quality", QualitySettings.GetQualityLevel()));
		// Writes back the level Unity reports after applying, so the stored value matches the
		// active one.
		Telemetry.SaveStore.SetDouble("Display", "Quality", (double)QualitySettings.GetQualityLevel());
	}

	public virtual void SetPauseState(bool pause, int sync = 1)
	{
		m_Pause = pause;
	}

	public virtual void OnApplicationFocus(bool focus)
	{
		this.OnApplicationFocus(focus, false);
	}

	internal void OnApplicationFocus(bool focus, bool blocked)
	{
		m_Active = focus;
		// The game is paused only when it wasn't paused already, and m_PausedByFocus records that,
		// so regaining focus undoes only a pause made here.
		if (!focus && !blocked && !m_Pause)
		{
			this.SetPauseState(true, 1);
			m_PausedByFocus = true;
		}
		else if (focus && m_PausedByFocus)
		{
			// Focus back resumes what the focus loss paused.
			m_PausedByFocus = false;
			this.SetPauseState(false, 1);
		}
	}

	internal void OnApplicationQuit()
	{
		if (m_pDemoFile != null)
		{
			m_pDemoFile.Close();
			m_pDemoFile = null;
		}
		if (Telemetry.SaveStore != null)
		{
			Telemetry.SaveStore.Flush(null);
		}
		// The shared instance is cleared only by the object that holds it.
		if (m_pCurrent == this)
		{
			m_pCurrent = null;
		}
	}
}
