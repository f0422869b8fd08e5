using System.Text;
using System.Threading;
using UnityEngine;

internal partial class CGameTe
{
	private static Thread fbv;

	// CGameTe has no Update of its own: Unity's per-frame call runs the menus buffered by the tour's thread and the
	// display's blend between two fixed steps; once the career is loaded (ProcessDeferredUpdate) the tour's thread
	// starts and runs its first step while the game waits.
	protected override void Update()
	{
		base.Update();
		if (fbv == null && CGameSys.m_Initializing == CGameSys.c.dnh)
		{
			fbx = fby = false;
			fbv = new Thread(this.RunTourLoop) { IsBackground = true };
			fbv.Start();
			// Blocks this frame until the thread signals fbu after its first step.
			CGameTe.fbu.WaitOne();
		}
		if (Localizer.ExitRequested)
		{
			Localizer.ExitRequested = false;
			this.ExitMatchIfNeeded();
		}
		this.CheckBufferedMenu();
		this.UpdateOnlineMatch();
		// Skipping to the end of the point, game or set (BeginPhase): FixedUpdate steps only the normal phase; each
		// frame then runs FixedStep's loop of up to fcb steps, fcb fitted to the frame rate (m_MaxLoopWhenSkipping).
		if (CGameTe.faw != Cue.bfz)
		{
			this.RunFixedStep();
		}
		// The menu manager is updated only once the tour's thread exists.
		if (CGameSys.m_pMenuManager != null && fbv != null)
		{
			CGameSys.m_pMenuManager.Update();
		}
		CGameTe.UpdateBlendFactor();
	}

	// The career's "play the week": the tour's thread takes its next step (CanAdvanceWeek, then the week) while the
	// game waits, as OnApplicationQuit hands over to it.
	internal void PlayTourStep()
	{
		// Nothing is handed over when there is no thread or fby is set; otherwise the main thread
		// blocks until the step ends.
		if (fbv != null && !fby)
		{
			CGameTe.fbt.Set();
			CGameTe.fbu.WaitOne();
		}
	}

	internal void bqo()
	{
		Court.UpdateDistanceDisplay(null);
	}

	private static void bqp(bool force)
	{
		fbz = false;
		Court.SendScores();
	}

	private bool bqz(bool discard, bool quitting)
	{
		this.CloseDemoFile();
		// Leaving an online match before its end tells the other side (as quitting the game does).
		if (!quitting && Court.aes != Difficulty2.xs && Court.aes != Difficulty2.xt)
		{
			PeerSync.SendPeerState(NetBase.PeerState.Quit, true);
			md.fqu();
		}
		CGameTe.eyk = false;
		CGameTe.SetGamePhase(Cue.bfz);
		// Setting aes to xt afterwards means a second call sends no quit notice.
		Court.aes = Difficulty2.xt;
		base.clm();
		// When quitting, no menu scene is entered and the result is true.
		return quitting || CGameTe.EnterMenuScene("InGame", 0f);
	}

	private sealed partial class PostBodyEnumerator
	{
		public bool MoveNext()
		{
			// fu steps through 0 (build and send), 1 (waiting) and -1 (done); ft ends it early.
			if (this.ft || this.fu < 0)
			{
				return false;
			}
			if (this.fu == 0)
			{
				WWWForm form = new WWWForm();
				// A null Body is sent as an empty file.
				int total = CGameTe.AddFormBinaryData(form, 0, "Body", Encoding.UTF8.GetBytes(this.Body ?? string.Empty), "Body.txt", "text/plain");
				string crashLog = CGameSys.clc("CrashLog.txt", null);
				if (SaveStream.FileExists(crashLog, false))
				{
					CGameTe.AddFormTextData(form, total, "CrashLog", crashLog, "text/plain");
				}
				System.Net.Http.HttpClient.DefaultProxy = ia.Proxy();
				CGameTe.fbo = new WWW(this.exr, form);
				this.fu = 1;
				return true;
			}
			if (!CGameTe.fbo.isDone)
			{
				return true;
			}
			Debug.Log("Upload to " + this.exr + ": " + (CGameTe.fbo.error ?? "done"));
			// Once finished, every later call returns false.
			this.fu = -1;
			return false;
		}
	}
}
