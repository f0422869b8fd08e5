// What the match's court reads from the game: logging and desync settings, the online clock, the step count, the sounds.
internal partial class CGameTe
{
	internal static CGameSys.CIniEntry ShowExtraTime = new CGameSys.CIniEntry("Display", "ShowExtraTime");
	internal static ActionAudio Audio = new ActionAudio();

	private static float onlineStart = -1f;

	// Time.time when the game was first seen on line (the online match's start); -1 off line.
	internal static float OnlineStartTime
	{
		get
		{
			// Reset on any offline read, so each online match gets a fresh start. The start is the
			// first read made while online, not the moment of connecting.
			if (NetBase.kio != NetBase.EStatus.kik)
			{
				onlineStart = -1f;
			}
			else if (onlineStart < 0f)
			{
				onlineStart = UnityEngine.Time.time;
			}
			return onlineStart;
		}
	}

	// 2 and more: the demo file is flushed after each frame.
	internal static int LogLevel
	{
		get { return Telemetry.SaveStore != null ? Telemetry.SaveStore.GetInt("Intern", "LogLevel", 0) : 0; }
	}

	// A demo recorded by another build may differ from this one: its frames are then taken as they are.
	internal static bool SkipDesyncChecks
	{
		get { return Telemetry.SaveStore != null && Telemetry.SaveStore.GetBool("Intern", "SkipDesyncChecks", false); }
	}

	// The steps of the game clock so far.
	internal static int FrameCount
	{
		// The game clock divided by the step length: dao = 1000 gives 50 steps.
		get { return (dao / eyp).ToInt(); }
	}

	// Starts the sound of action a at pan b (x/16, -10000: none), positional when c, after d steps, variant e (-1: any),
	// volume f, named g (null: the action's own), on channel h; gives the action played.
	internal static ActionCode PlayAction(ActionCode a, int b = -10000, bool c = true, int d = 0, int e = -1, float f = 1f, string g = null, int h = -1)
	{
		// The sound is scheduled at the current step plus d. With no name given, it uses the
		// action's enum name.
		return Audio.Play(new ActionAudio.Sound { Action = a, Pan = b, Positional = c, Delay = d, Variant = e, Volume = f, Name = g ?? a.ToString(), Channel = h, Start = FrameCount + d });
	}

	// Sets camera a's zoom b and follow c (a: the main camera; b, c < 0: the ini's Camera/Zoom, Camera/Follow), placed at once when d.
	internal static void bpr(CameraState a = null, float b = -1f, float c = -1f, bool d = false)
	{
		a = a ?? MainCamera;
		// Only a negative value falls back to the ini; 0 is taken as given.
		a.cyu = b >= 0f ? b : ezh.cjt();
		a.fix = c >= 0f ? c : ezp.cjt();
		if (d)
		{
			a.btx();
		}
	}
}
