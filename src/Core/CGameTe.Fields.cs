/*
 * Holds the shared static state of the game class and its per-scene settings, filled in once by
 * the static constructor. The two AutoResetEvents let the game thread and the tour thread take
 * turns. The fixed step and its derived rates feed the frame count that the match code reads. The
 * CIniEntry fields name the ini values that the camera, display and intern code look up.
 */
using System.Threading;
using UnityEngine;
using UnityEngine.PostProcessing;

internal partial class CGameTe
{
	internal static bool eyk, eyi, eyn, fae, faf, far, fas, fat, fbh, fbi, fbq, fbw, fbx, fby, fbz, fca;
	internal static int faa, fab, fad, fav, fay, faz, eyf;
	internal static float fag, fcb, fcc, eyh;
	internal static double faj;
	internal static int[] eyc;
	internal static string fbm, eyu;
	internal static object fce;
	internal static string exu = "Demos/", exv = "TEMDemo";
	internal static n.CCourt Court, exz;
	internal static CameraState MainCamera;
	internal static CameraState[] SplitCameras;
	internal static AudioListener faq;
	/// <summary>
	/// The game thread sets fbt to hand a step to the tour thread, then blocks on fbu until that
	/// thread signals back; both start unsignalled, so each wait lasts until the other side calls
	/// Set.
	/// </summary>
	internal static AutoResetEvent fbt, fbu;
	internal static Fixed dao, eyp, eyq, StepsPerSecond;
	internal static cf fau;
	/// <summary>
	/// While faw is not Cue.bfz, Update runs a fixed step on every frame.
	/// </summary>
	internal static Cue faw = Cue.bfz, fax = Cue.bfz;
	internal static ci eyb;
	internal static SaveStore Config;
	internal static WWW fbo;
	internal static CGameSys.CIniEntry eu, eyw, eyx, eza, ezb, eze, ezg, ezh, ezj, ezp, ezv, ezw;

	internal bool m_Ik, m_IkStrike, m_IkSolve, m_IkLegOnStrike, m_IkBack, m_IkHead, m_IkLegOnRun, m_IkOffHand, m_MixUpperBody, m_MixPelvis, m_ResyncOnlineAnim, m_Interpolation, m_UseBundle;
	internal PostProcessingProfile m_PostProcessingIndoor, m_PostProcessingOutdoor;
	internal Material m_TextMaterialIndoor2D, m_TextMaterialOutdoor2D;
	internal Camera m_SplitCam, m_CameraMenu3D;
	internal AnimState m_ForceMenuAnimation;

	internal partial class TextureDrawer
	{
		internal Texture2D elm;
		internal Rect exm;
		internal Vector2 exn, exo;
	}

	private sealed partial class PostBodyEnumerator
	{
		internal string exr, Body;
		internal object fs;
		internal bool ft;
		internal int fu;
	}

	/// <summary>
	/// Runs before the first use of any static member, so the events, cameras, step values and ini
	/// entries exist before Update or StartMatch read them.
	/// </summary>
	static CGameTe()
	{
		fbt = new AutoResetEvent(false);
		fbu = new AutoResetEvent(false);
		MainCamera = new CameraState();
		SplitCameras = new CameraState[] { new CameraState(), new CameraState() };
		// The step is 20 ms, so eyq works out to 0.02 seconds and StepsPerSecond to 1000 / 20 =
		// 50; FrameCount divides the clock dao by this same 20.
		eyp = (Fixed)20;
		eyq = eyp / 1000;
		StepsPerSecond = 1000 / eyp;
		// Each entry is an ini section and key, with an optional default as the third argument,
		// such as Camera/Preset 3 or Camera/Zoom 0.5.
		eu = new CGameSys.CIniEntry("Display", "Miles");
		eyw = new CGameSys.CIniEntry("Intern", "BallDistance");
		eyx = new CGameSys.CIniEntry("Intern", "BallDistanceUs");
		eza = new CGameSys.CIniEntry("Display", "SplitScreen");
		ezb = new CGameSys.CIniEntry("Display", "NbScreen", 1);
		eze = new CGameSys.CIniEntry("Game", "ShowTrajectory");
		ezg = new CGameSys.CIniEntry("Camera", "Preset", 3);
		ezh = new CGameSys.CIniEntry("Camera", "Zoom", 0.5);
		ezj = new CGameSys.CIniEntry("Camera", "Stage");
		ezp = new CGameSys.CIniEntry("Camera", "Follow");
		ezv = new CGameSys.CIniEntry("3dEngine", "Interpolation", 1);
		ezw = new CGameSys.CIniEntry("Intern", "IG_Info");
	}
}
