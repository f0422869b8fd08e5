using UnityEngine;

// The match's start, as the menus run it (the menu-script command "StartMatch Exhibition Human|Computer",
// "StartMatch Online Human|Computer" once online, "StartMatch Career [Resume]"): the court's players and their souls, the stadium and court, each player's start, the demo
// file, the first point; the menu is left, so FixedStep runs the court's tick.
internal partial class CGameTe
{
	internal void StartMatch(ResourceHandle.CommandArgs args)
	{
		n.CCourt court = Court;
		PlayerController.Game = court;
		bool career = args.hsj.fpn(0) == "Career";
		bool online = args.hsj.fpn(0) == "Online";
		// The match's ini section (CourtKey): its players' models are "Match_p1".. (LoadPlayer), its format below.
		court.CourtKey = "Match";
		int[] players = career ? CGame.Saves.GetPendingMatch() : new int[] { Telemetry.SaveStore.GetInt("Match", "Player1", 0), Telemetry.SaveStore.GetInt("Match", "Player2", 1) };
		// A career with no pending match, or an online start without a connection, returns having
		// changed only PlayerController.Game and CourtKey.
		if (players == null || online && NetBase.kio != NetBase.EStatus.kik)
		{
			return;
		}
		// A career match is the tour's (its save "LastLoaded.match", its match log the career's), else the training club's.
		CGame.Saves.cqj = career ? TournamentData.ClipSet.can : TournamentData.ClipSet.cam;
		court.AutoAdjustScores = career;
		court.CallIndex = 1;
		// At least one set. ServingSide is derived from it: 2 sets give 2, 3 sets give 4.
		court.HomeSide = Mathf.Max(1, Telemetry.SaveStore.GetInt("Match", "Sets", 2));
		court.BallSpeed = Telemetry.SaveStore.GetInt("Match", "Games", 6);
		court.Advantage = Telemetry.SaveStore.GetInt("Match", "TieBreak", 7);
		court.AltTargetIndex = Telemetry.SaveStore.GetInt("Match", "SuperTieBreak", 10);
		court.ServingSide = court.HomeSide * 2 - 2;
		court.GiveUpTeam = court.RecordedAction = -1;
		// The game clock is the match's (PublishStats takes dao / 1000 as the match's time): a demo's frames replay it from 0.
		CGameTe.dao = (Fixed)0;
		court.NextPointTime = 0;
		// Player 0 serves first (PrevPrevPlayer: the server, PrevPlayer: the receiver; RotateServer turns both).
		court.CurrentSet2 = court.RallyPhase = court.PrevPrevPlayer = 0;
		court.PrevPlayer = 1;
		for (int i = 0; i < 5; i++)
		{
			court.SetScores[i][0] = court.SetScores[i][1] = 0;
			court.PenaltyTable[i][0] = court.PenaltyTable[i][1] = -1;
			court.BallStates[i][0].Reset4();
			court.BallStates[i][1].Reset4();
		}
		court.FaultCounts[0] = court.FaultCounts[1] = court.DoubleFaults[0] = court.DoubleFaults[1] = 0;
		// The time between points (the match log's bracketed total) and the set's start (the demo's check) are this match's.
		court.ExtraMinutes = court.ServeTimer = court.ClockOffset = 0;
		// The saved score is given after the tables are zeroed; the reverse order would wipe it.
		if (career && args.hsj.fpn(1) == "Resume")
		{
			CGame.Saves.GiveScore(court);
		}
		court.PlayerActive[0] = court.PlayerActive[1] = false;
		court.Ball.feh.Set(1);
		court.CrowdSound.Set(1);
		court.sd = GaitKind.dbh;
		court.Commentator = "Umpire01";
		court.LineJudgeName = "LineJudge";
		court.Ball.LoadMesh("Ball", n.CObject3D.MaterialMode.dcd, false, false, false);
		court.hy(true);
		// The models' bone settings (FindBones reads [<model>] HeadAxisWorldX...; nothing sets the store): the game's ini.
		CGameTe.Config = CGameTe.Config ?? Telemetry.SaveStore;
		court.Stadium.Load(Telemetry.SaveStore.GetInt("Match", "Stadium", 0), CGameTe.GetStadiumType());
		court.Stadium.LoadStadiumScene();
		court.LoadCourtTextures();
		// The stadium and its scene load before the court's textures; the mode is applied last.
		court.Stadium.ChangeMode(CGameTe.GetStadiumType(), true);
		// Online (the settings exchanged), each side takes its own players' models (ApplyPlayerConfig: a model
		// loaded again after the players' start would stop their serve).
		if (online)
		{
			PeerSync.ApplyPlayerConfig(NetBase.IsHost);
		}
		for (int i = 0; i < 4; i++)
		{
			PlayerController player = court.Players[i];
			player.ActiveSide = i;
			player.Car.Soul = SoulKind.None;
			if (i < 2)
			{
				player.fso = CGame.Saves.sb(players[i]);
				// In a career the save says who is human. Otherwise "Human" makes player 0 human,
				// and online both; players 2 and 3 stay None.
				player.Car.Soul = career ? (CGame.Saves.IsHuman(players[i]) ? SoulKind.Human : SoulKind.Computer) : ((i == 0 || online) && args.hsj.fpn(1) == "Human" ? SoulKind.Human : SoulKind.Computer);
			}
			// Online, the other side's players (the host plays the first, the guest the second) take its inputs.
			player.fwn = online && (i & 1) == Telemetry.Index(NetBase.IsHost);
			player.StartMatch();
			// Players 2 and 3 get only their side, soul and StartMatch.
			if (i >= 2)
			{
				continue;
			}
			court.PlayerNames[i] = player.fso.Name;
			// All 42 skills are copied, but only talents 31 and 32.
			for (int k = 0; k < 42; k++)
			{
				player.Tuning[k] = Fixed.FromDouble(player.fso.Skill[k]);
			}
			// As LoadProfile takes them from the bank (without its options file).
			player.Gains[31] = Fixed.FromDouble(player.fso.Talent[31]);
			player.Gains[32] = Fixed.FromDouble(player.fso.Talent[32]);
			court.LoadPlayer(i);
			player.ResetMatchStats();
			// As a new player starts his first point (PrepareServe: Reset's SimulateRace, the receiver's anchor, the run):
			// at the centre, no push or run input left from a previous match.
			player.CarPosition = new Point3();
			player.pushForce = player.Boost2 = player.OffsetY = (Fixed)0;
		}
		// Online: the keyboard drives its own only (eyc), and both
		// start from the host's session code (the same random numbers and clock), nobody gone yet (fad).
		CGameTe.eyc = online ? new int[] { NetBase.IsHost ? 0 : -1, NetBase.IsHost ? -1 : 0, -1, -1 } : null;
		if (online)
		{
			// Both sides seed from the same session code; dpl forces each part odd.
			CGameSys.m_Random.dpl((uint)NetBase.knt, (uint)NetBase.knt >> 8, (uint)NetBase.knt >> 16);
			CGameTe.dao = (Fixed)0;
			CGameTe.fad = 0;
		}
		// The demo's keeping (eyb, read by CreateDemoFile and CloseDemoFile; bhs: kept, renamed with the players and
		// score), set beside the match log's ([Record] LogMatch).
		CGameTe.eyb = (ci)Telemetry.SaveStore.GetInt("Record", "Demo", (int)ci.bhs);
		// "StartMatch Demo [name]": the demo file (by name in Demos/, else the last one recorded) gives the match's
		// set-up, players and random seed (OpenDemoFile), and its frames drive the ticks (ix); one of another build
		// (CanOpenDemo's check) or a damaged one is refused and starts nothing.
		if (args.hsj.fpn(0) == "Demo")
		{
			int start, side;
			// The words after "Demo" joined with spaces; else the last name used; else the newest
			// demo.
			CGameSys.m_DemoName = args.hsj.joe > 1 ? string.Join(" ", args.hsj.Values[1..]) : CGameSys.m_DemoName ?? CGameTe.LastDemoName();
			if (!CGameTe.CanOpenDemo(true) || !CGameTe.OpenDemoFile(out start, out side))
			{
				// A refused demo closes its file and returns before the menu is left, so eyk stays
				// false.
				CGameSys.m_pDemoFile?.Close();
				CGameSys.m_pDemoFile = null;
				return;
			}
			CGameSys.m_DemoMode = DemoMode.Play;
		}
		else
		{
			CGameTe.CreateDemoFile();
		}
		court.ResetBounds(true);
		court.ResetRally(true, true);
		Localizer.dci();
		// The menu is left and the match flagged as running only after everything has loaded.
		CGameSys.m_Menu = gp.None;
		CGameTe.eyk = true;
	}

	// The main menu's "resume the saved match": the career match saved mid-way (Stop("SaveMatch"): LastLoaded.match,
	// WT_Sav/InMatch) is loaded (LoadMatch) and goes on at its score, from the start of the game being played.
	internal void ResumeMatch()
	{
		// InMatch is cleared only after LoadMatch succeeds, so a failed load keeps the flag for
		// another try.
		if (Telemetry.SaveStore.GetInt("WT_Sav", "InMatch", 0) != 0 && CGame.Saves.LoadMatch())
		{
			Telemetry.SaveStore.SetDouble("WT_Sav", "InMatch", 0.0);
			this.StartMatch(new ResourceHandle.CommandArgs("StartMatch", "Career", "Resume"));
		}
	}

	// The last game's demo at a new start: the newest in the demo folder (CloseDemoFile names it with its players
	// and score), else "LastGame".
	private static string LastDemoName()
	{
		string folder = CGameSys.m_DataFolder + CGameTe.exu;
		string[] demos = System.IO.Directory.Exists(folder) ? System.IO.Directory.GetFiles(folder, "*.dmo") : new string[0];
		// Sorted oldest to newest by write time, so the last entry is the newest. GetFiles gives
		// full paths.
		System.Array.Sort(demos, (a, b) => System.IO.File.GetLastWriteTimeUtc(a).CompareTo(System.IO.File.GetLastWriteTimeUtc(b)));
		return demos.Length > 0 ? demos[demos.Length - 1] : "LastGame";
	}
}
