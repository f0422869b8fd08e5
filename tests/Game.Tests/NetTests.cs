/*
 * Two game copies play a lockstep match over loopback in one process. The host runs Side in the
 * default load context, and the guest runs Side from a Copy context, so each side has its own
 * statics. The test captures console output and starts the host, then waits for NetBase.HostPort
 * and starts the guest on that port. It compares each side's summary string and counts the desync
 * lines in the log. A second test checks the quit penalty's stored ranking and the request that
 * reaches a local TcpListener.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Loader;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Game.Tests
{
using Assert = Xunit.Assert;

public class NetTests
{
	// The second copy of the game: Game (and these tests) loaded again, with their own statics.
	sealed class Copy : AssemblyLoadContext
	{
		internal Copy() : base("guest", true) { }

		protected override Assembly Load(AssemblyName name)
		{
			// Returning null hands every other assembly to the default context, so xunit and the
			// framework are shared while Game's statics are not.
			return name.Name == "Game" || name.Name == "Game.Tests" ? this.LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll")) : null;
		}
	}

	// One side of a match: settings from its ini, online, then 64 lockstep frames with its inputs (the guest's
	// start later), the desync check (the guest spoils frame 16's), a peer state. Runs as host (port 0) or joins the port, in its own copy.
	internal static string Side(int port, int elo)
	{
		// Each side gets its own temporary store, so the two sides' settings never mix.
		Telemetry.SaveStore = new SaveStore(Path.GetTempFileName());
		Telemetry.SaveStore.SetDouble("OnlineRanking", "Elo", elo);
		// Integer division: 1500 gives 3 and 1234 gives 2.
		Telemetry.SaveStore.SetDouble("NW_Intern", "SkillMode", elo / 500);
		PeerSync side = new PeerSync();
		bool host = port == 0;
		if (host)
			side.Host(0);
		else
			side.Join("127.0.0.1", port);
		// Checks the condition before each Poll and sleeps after it; 1000 tries at 5 ms give about
		// five seconds, then false.
		Func<Func<bool>, bool> until = done =>
		{
			for (int i = 0; i < 1000; i++, Thread.Sleep(5))
			{
				if (done())
					return true;
				side.Poll();
			}
			return false;
		};
		bool online = until(() => NetBase.kio == NetBase.EStatus.kik);
		// The guest's match starts after the host's first inputs have come.
		if (!host)
			until(() => PeerSync.FilledCount > NetBase.pt);
		PeerSync.StartSync(1);
		string wrong = string.Empty;
		// One-element buffers that TakeFrame fills on each step.
		PeerSync.PackedInput[] local = new PeerSync.PackedInput[1], remote = new PeerSync.PackedInput[1];
		for (int step = 0; step < 64; step++)
		{
			if (PeerSync.IsInputDue())
			{
				// The stream position before the send, used to detect that exactly one 12-byte
				// input was appended.
				int sent = NetBase.Session.Pending.Position;
				PeerSync.SendInputs(new[] { Input(PeerSync.SendHead, host) });
				lock (NetBase.Session.Pending)
				{
					// For host frames 11 to 15, rewinding drops the just-queued input, so the peer
					// must get it again; the guest's result therefore expects resent=True.
					if (host && PeerSync.SendHead > 10 && PeerSync.SendHead <= 15 && NetBase.Session.Pending.Position == sent + 12)
						NetBase.Session.Pending.Position = sent;
				}
			}
			// A frame that doesn't arrive within the wait ends the side with its step number.
			if (!until(() => PeerSync.TakeFrame(local, remote)))
				return "stuck at " + step;
			int frame = PeerSync.LastCount;
			// The remote input is recomputed with the roles swapped; frames below NetBase.pt must
			// carry zero data.
			if (local[0].Data != (frame < NetBase.pt ? 0 : Input(frame, host).Data) || remote[0].Data != (frame < NetBase.pt ? 0 : Input(frame, !host).Data))
				wrong += " " + frame;
			// SyncFrames is a 64-entry ring indexed by frame & 63.
			PeerSync.SyncFrame check = PeerSync.SyncFrames[frame & 63];
			check.Indices[0] = frame;
			// Host frame 16 stores 48 and guest frame 16 stores 49; every other frame matches.
			check.Values[18] = (Fixed)(frame * 3 + (!host && frame == 16 ? 1 : 0));
			// From frame 32, every 16th frame sends the check for the frame 32 earlier: frame 32
			// sends 0 and frame 48 sends the spoiled 16.
			if ((frame & 15) == 0 && frame >= 32)
				PeerSync.SendSyncCheck(PeerSync.SyncFrames[frame - 32 & 63]);
		}
		// Each side reports the other's state, so the host ends with TrialOver and the guest with
		// Paused.
		PeerSync.SendPeerState(host ? NetBase.PeerState.Paused : NetBase.PeerState.TrialOver);
		side.Poll();
		until(() => NetBase.kmi != NetBase.PeerState.Playing);
		NetBase.PeerState state = NetBase.kmi;
		until(() => Telemetry.SaveStore.GetString("NW_Intern", "InPing", null) != null);
		// A pause and a last Poll let the final packets arrive before the result is read.
		Thread.Sleep(200);
		side.Poll();
		string result = string.Format("online={0} session={1} other={2} skill={3} wrong=[{4}] state={5} ping={6} resent={7}", online, NetBase.knt != 0, Telemetry.SaveStore.GetInt("NW_Intern", "OtherELO", 0), Telemetry.SaveStore.GetInt("NW_Intern", "SkillMode", 0), wrong.Trim(), state, Telemetry.SaveStore.GetString("NW_Intern", "InPing", null) != null, PeerSync.ResendCount > 0);
		NetBase.ghc(true);
		return result;
	}

	static PeerSync.PackedInput Input(int frame, bool host)
	{
		// Deterministic per frame: frame 5 gives Direction 15, Amplitude 5, Button 5 for the host
		// and 10 for the guest.
		return new PeerSync.PackedInput { Direction = frame * 3 & 63, Amplitude = frame % 7, Button = host ? frame & 15 : 15 - (frame & 15) };
	}

	[Fact]
	public void HostAndGuestPeerSyncPlayLockstepFramesOverLoopback()
	{
		StringWriter output = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(output);
		// Loading this assembly through Copy also loads Game into it, so the reflected Side runs
		// against the guest's own statics.
		MethodInfo side = new Copy().LoadFromAssemblyPath(typeof(NetTests).Assembly.Location).GetType(typeof(NetTests).FullName).GetMethod("Side", BindingFlags.Static | BindingFlags.NonPublic);
		Task<string> host = Task.Run(() => Side(0, 1500));
		int port = 0;
		// Waits up to about five seconds for the host to bind.
		for (int i = 0; i < 500 && (port = NetBase.HostPort) == 0; i++)
			Thread.Sleep(10);
		Task<object> guest = Task.Run(() => side.Invoke(null, new object[] { port, 1234 }));
		string hostResult = host.Result, guestResult = (string)guest.Result;
		Console.SetOut(console);
		// StartsWith leaves the host's resent flag unchecked, since only the host drops inputs.
		Assert.StartsWith("online=True session=True other=1234 skill=3 wrong=[] state=TrialOver ping=True", hostResult);
		Assert.Equal("online=True session=True other=1500 skill=3 wrong=[] state=Paused ping=True resent=True", guestResult);
		string log = output.ToString();
		// Split yields one more piece than there are matches, so this requires exactly one desync
		// line per side.
		Assert.Equal(2, log.Split("NbSynchroDiffI = 0 DiffF = 1 (Process = 16)").Length - 1);
		Assert.DoesNotContain("(Process = 0)", log);
	}
	// The quit penalty of an online match: the rating drops by it, the give-up is taken back, the ranking is stored
	// with its checksum and the session-alive request goes to the session server that the setting names.
	[Fact]
	public void QuitPenaltyStoresTheRankingAndSendsItToTheSessionServer()
	{
		DataFolder.Enter();
		TcpListener server = new TcpListener(IPAddress.Loopback, 0);
		server.Start();
		Telemetry.SaveStore = new SaveStore("Tennis.Ini");
		Telemetry.SaveStore.SetString("Network", "SessionServer", "127.0.0.1:" + ((IPEndPoint)server.LocalEndpoint).Port);
		Telemetry.SaveStore.SetDouble("OnlineRanking", "Elo", 1200);
		Telemetry.SaveStore.SetDouble("OnlineRanking", "NbGame", 10);
		Telemetry.SaveStore.SetDouble("OnlineRanking", "NbGiveUp", 2);
		Telemetry.SaveStore.SetDouble("NW_Intern", "QuitPenalty", -30);
		CGameSys.m_pCurrent = new CGameTe();
		foreach (PlayerController player in CGameTe.Court.Players)
		{
			player.Car = new CoachData.PlayerState.PlayerRecord();
			player.fso = new n.CPlayerBnk();
		}
		CGameTe.ApplyQuitPenalty();
		// 1200 plus a penalty of -30.
		Assert.Equal(1170, Telemetry.SaveStore.GetInt("OnlineRanking", "Elo", 0));
		Assert.Equal(1, Telemetry.SaveStore.GetInt("OnlineRanking", "NbGiveUp", 0));
		Assert.Equal((1171 * 11 + 1 & 65535) ^ 4664, Telemetry.SaveStore.GetInt("OnlineRanking", "Mana", 0));
		Assert.Equal(0, Telemetry.SaveStore.GetInt("NW_Intern", "QuitPenalty", -1));
		// The request arrives on its own connection; its first line carries the URL.
		Task<TcpClient> accepted = server.AcceptTcpClientAsync();
		Assert.True(accepted.Wait(10000));
		string request = new StreamReader(accepted.Result.GetStream()).ReadLine();
		accepted.Result.Close();
		server.Stop();
		Assert.StartsWith("GET http://www.studio.example/tennis/online/TE4_SessionAlive.php?", request);
		Assert.Contains(string.Format("State={0:X4}{1:X4}{2:X4}&Ac=0", 1170 ^ 17185, 10 ^ 17185, 1 ^ 17185), request);
	}
}
}
