using System;
using System.Collections;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

// The connection under PeerSync: one TCP stream between two copies of the game (the host listens, the guest joins),
// messages framed by a ushort length. The network thread reads them and calls HandleSendSync; the game's thread
// hands the ones it keeps to HandleReceived in Poll, once a frame. Status: Connecting/Hosting -> the settings
// exchange (Connection) -> Connected -> both Ready -> kik (online play).
internal abstract class NetBase
{
	internal enum EStatus { None, Connecting, Hosting, Closing, Lost, Connected, kik }

	/// <summary>
	/// Eight types, the most a 3-bit header field holds. The values are sent, so their order is
	/// part of the protocol.
	/// </summary>
	internal enum MessageType { Ping, Ready, Connection, Bye, Input, Resend, PeerState, SyncCheck }

	internal enum PeerState { Playing, Paused, TrialOver = 5, Quit = 9, Replay }

	// 3-bit message type and 13-bit count in a ushort.
	internal struct MessageHeader
	{
		internal NetBase.MessageType Id;

		internal int Count;

		internal MessageHeader(ushort raw)
		{
			this.Id = (NetBase.MessageType)(raw >> 13);
			// 8191 keeps the low 13 bits: Input (4) with count 5 packs to 32773.
			this.Count = raw & 8191;
		}

		/// <summary>
		/// Count is masked, so counts past 8191 wrap.
		/// </summary>
		internal ushort Raw { get { return (ushort)((int)this.Id << 13 | this.Count & 8191); } }
	}

	internal class SettingsBase
	{
		internal const byte ProtocolVersion = 1;

		internal byte Version = ProtocolVersion;

		internal int Session;

		/// <summary>
		/// Derived settings must read their fields in the order they write them.
		/// </summary>
		public virtual void WriteFields(ByteWriter writer)
		{
			writer.WriteByte(this.Version);
			writer.dfr(this.Session);
		}

		public virtual void ReadFields(ByteReader reader)
		{
			this.Version = reader.ReadByte();
			this.Session = reader.fqg();
		}
	}

	// What completed a connection and when: ggz() is the round trip (ms) of the exchange.
	internal class ConnectionData
	{
		internal NetBase.MessageType klr;

		internal long StartedAt;

		internal long CompletedAt;

		internal double ggz() { return this.CompletedAt - this.StartedAt; }
	}

	internal class NetSession
	{
		internal TcpClient Client;

		internal NetworkStream Stream;

		/// <summary>
		/// Filled by the network thread and emptied by the game thread in Poll. null marks the end
		/// of the reading, an empty reader the new connection.
		/// </summary>
		internal readonly ConcurrentQueue<ByteReader> Received = new ConcurrentQueue<ByteReader>();

		/// <summary>
		/// Guarded by its own lock, which Queue and Flush take from either thread.
		/// </summary>
		internal readonly ByteWriter Pending = new ByteWriter(1024);

		internal volatile bool Closed;

		internal bool ReadySent;

		internal long StartedAt;

		internal void Queue(byte[] data, int length, bool now)
		{
			lock (this.Pending)
			{
				// This is the length prefix ReadLoop expects, so a message must stay under 65536
				// bytes.
				this.Pending.dfq((ushort)length);
				for (int i = 0; i < length; i++)
				{
					this.Pending.WriteByte(data[i]);
				}
				if (now)
				{
					this.Flush();
				}
			}
		}

		internal void Flush()
		{
			lock (this.Pending)
			{
				if (this.Pending.Position == 0 || this.Closed)
				{
					return;
				}
				try
				{
					this.Stream.Write(this.Pending.Buffer, 0, this.Pending.Position);
				}
				catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException)
				{
					this.Closed = true;
				}
				// Cleared even after a failed write: the unsent bytes are dropped and the session
				// is marked closed.
				this.Pending.Position = 0;
			}
		}

		internal void Close()
		{
			this.Closed = true;
			this.Client.Close();
		}
	}

	internal static NetBase.EStatus kio;

	internal static bool IsHost;

	internal static NetBase.PeerState kmi;

	internal static long kod;

	internal static bool kmq;

	internal static int pt = 2;

	internal static NetSender kox = new NetSender();

	internal static NetSender kow = new NetSender();

	internal static int knt;

	internal static int kna;

	internal static bool kml;

	internal static string klb = string.Empty;

	internal static string pi = string.Empty;

	internal static NetBase.NetSession Session;

	internal static NetBase Current;

	private static TcpListener listener;

	private bool holding;

	public abstract NetBase.SettingsBase CreateSettingsPacket();

	// Sends this side's settings (the Connection message).
	internal abstract void SendSettings();

	public virtual bool TryReadPacket(ByteReader reader)
	{
		return reader.Length >= 2;
	}

	public virtual void OnConnectionChanged(string name, object data)
	{
		UnityEngine.Debug.LogFormat("\tNetwork: {0} {1}\n", name, data);
	}

	public virtual void OnConnectionCompleted(NetBase.ConnectionData connection)
	{
		NetBase.kio = NetBase.EStatus.kik;
		NetBase.kmi = NetBase.PeerState.Playing;
		UnityEngine.Debug.LogFormat("\tOnline ({0})\n", NetBase.IsHost ? "host" : "guest");
		NetBase.giu();
	}

	// NetBase's own messages: Ready (the other side has the settings) and Bye (it closes).
	public virtual void HandleReceived(ByteReader reader)
	{
		NetBase.MessageHeader header = new NetBase.MessageHeader(reader.fqj());
		if (header.Id == NetBase.MessageType.Ready && NetBase.kio == NetBase.EStatus.Connected)
		{
			this.SendReady();
			this.OnConnectionCompleted(new NetBase.ConnectionData { klr = header.Id, StartedAt = NetBase.Session.StartedAt, CompletedAt = reader.jpn });
		}
		else if (header.Id == NetBase.MessageType.Bye)
		{
			this.Drop("Closed by the other side");
		}
	}

	// Network thread: true keeps the message for HandleReceived.
	public virtual bool HandleSendSync(ByteReader reader)
	{
		return true;
	}

	// Host: listens on the port and takes the first guest.
	internal void Host(int port)
	{
		this.Begin(true);
		NetBase.kio = NetBase.EStatus.Hosting;
		// Never 0: Next(1, int.MaxValue) gives 1 to int.MaxValue - 1.
		NetBase.knt = new System.Random().Next(1, int.MaxValue);
		// Loopback only, so the guest must be on the same machine.
		NetBase.listener = new TcpListener(IPAddress.Loopback, port);
		NetBase.listener.Start();
		UnityEngine.Debug.LogFormat("\tHosting on port {0}\n", ((IPEndPoint)NetBase.listener.LocalEndpoint).Port);
		TcpListener server = NetBase.listener;
		new Thread(() =>
		{
			try
			{
				this.Attach(server.AcceptTcpClient());
			}
			catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
			{
			}
			// One guest per hosting. The listener stops after the first accept, or when ghc stops
			// it, which ends the wait with one of the caught exceptions.
			server.Stop();
		}) { IsBackground = true, Name = "NetBase host" }.Start();
	}

	internal static int HostPort { get { return NetBase.listener == null ? 0 : ((IPEndPoint)NetBase.listener.LocalEndpoint).Port; } }

	// Guest: connects to the host (then sends its settings); false when the host doesn't answer.
	internal bool Join(string address, int port)
	{
		this.Begin(false);
		NetBase.kio = NetBase.EStatus.Connecting;
		TcpClient client = new TcpClient();
		try
		{
			// Blocks the calling thread until connected or refused.
			client.Connect(address, port);
		}
		catch (SocketException e)
		{
			UnityEngine.Debug.LogFormat("\tCan't join {0}:{1} ({2})\n", address, port, e.Message);
			NetBase.kio = NetBase.EStatus.None;
			NetBase.giu();
			return false;
		}
		this.Attach(client);
		return true;
	}

	private void Begin(bool host)
	{
		// Drops any earlier session without a Bye.
		NetBase.ghc(false);
		NetBase.Current = this;
		NetBase.IsHost = host;
		NetBase.kmq = false;
		if (Telemetry.SaveStore != null)
		{
			// The ini's InputDelay replaces the delay, with the current value as its default.
			NetBase.pt = Telemetry.SaveStore.GetInt("Network", "InputDelay", NetBase.pt);
		}
	}

	private void Attach(TcpClient client)
	{
		// Small input messages go out at once instead of waiting to be merged.
		client.NoDelay = true;
		NetBase.NetSession session = new NetBase.NetSession { Client = client, Stream = client.GetStream(), StartedAt = Telemetry.dkf() };
		NetBase.Session = session;
		new Thread(() => this.ReadLoop(session)) { IsBackground = true, Name = "NetBase reader" }.Start();
		// An empty reader is the "connected" marker. The network never queues one, since
		// TryReadPacket refuses messages under 2 bytes. Poll then runs the guest's SendSettings on
		// the game thread.
		session.Received.Enqueue(new ByteReader(new byte[0]));
	}

	private void ReadLoop(NetBase.NetSession session)
	{
		byte[] size = new byte[2];
		try
		{
			while (!session.Closed)
			{
				session.Stream.ReadExactly(size, 0, 2);
				// Little-endian length, 0 to 65535.
				byte[] data = new byte[size[0] | size[1] << 8];
				session.Stream.ReadExactly(data, 0, data.Length);
				ByteReader reader = new ByteReader(data) { jpn = Telemetry.dkf() };
				try
				{
					if (this.TryReadPacket(reader) && this.HandleSendSync(reader))
					{
						reader.fqd(0);
						session.Received.Enqueue(reader);
					}
				}
				catch (Exception e)
				{
					// A message that throws is logged and skipped; the connection goes on.
					UnityEngine.Debug.LogError(e);
				}
			}
		}
		catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is EndOfStreamException)
		{
		}
		// End marker: Poll reports the loss unless this side closed the session.
		session.Received.Enqueue(null);
	}

	// Game thread, once a frame: the kept messages, the end of the connection, the ping, the queued sends.
	internal void Poll()
	{
		NetBase.NetSession session = NetBase.Session;
		if (session == null || this.holding)
		{
			return;
		}
		ByteReader reader;
		// Stops once handling has cleared or replaced the session (ghc).
		while (NetBase.Session == session && session.Received.TryDequeue(out reader))
		{
			if (reader == null)
			{
				if (!session.Closed)
				{
					this.Drop("Connection lost");
				}
				return;
			}
			if (reader.Length == 0)
			{
				this.OnConnectionChanged("Connected", session.Client.Client.RemoteEndPoint);
				if (!NetBase.IsHost)
				{
					this.SendSettings();
				}
				continue;
			}
			NetBase.EStatus before = NetBase.kio;
			try
			{
				this.HandleReceived(reader);
			}
			catch (Exception e)
			{
				UnityEngine.Debug.LogError(e);
			}
			// Going online ends the pass: the game starts its lockstep (StartSync) before the other side's inputs
			// that came with its Ready are handed over.
			if (before != NetBase.EStatus.kik && NetBase.kio == NetBase.EStatus.kik)
			{
				break;
			}
		}
		// SendReady sends once per session (ReadySent), so repeated calls do nothing.
		if (NetBase.kio == NetBase.EStatus.Connected)
		{
			this.SendReady();
		}
		// Host only: a ping once 1 s has passed since kod before this session's first ping, and 2
		// s after it.
		if (NetBase.kio == NetBase.EStatus.kik && NetBase.IsHost && Telemetry.dkf() >= NetBase.kod + (NetBase.kmq ? 2000 : 1000))
		{
			lock (NetBase.kox)
			{
				NetBase.kod = Telemetry.dkf();
				NetBase.kmq = true;
				NetSender.Start(NetBase.kox, NetBase.MessageType.Ping, 0);
				NetBase.kox.dfj(SendFlags.Immediate, null, convertStartDate: true);
			}
		}
		// Sends what SendFlags.None left queued, such as the inputs.
		session.Flush();
	}

	private void SendReady()
	{
		if (NetBase.Session.ReadySent)
		{
			return;
		}
		NetBase.Session.ReadySent = true;
		lock (NetBase.kox)
		{
			NetSender.Start(NetBase.kox, NetBase.MessageType.Ready, 0);
			NetBase.kox.dfj(SendFlags.Immediate, null, convertStartDate: false);
		}
	}

	private void Drop(string reason)
	{
		NetBase.Session.Close();
		this.OnConnectionChanged(reason, null);
		NetBase.kio = NetBase.EStatus.Lost;
		NetBase.giu();
	}

	// Holds the received messages (false) or hands them to the game again (true).
	internal void ghj(bool enabled)
	{
		this.holding = !enabled;
	}

	// Flushes the queued sends.
	internal static void Flush()
	{
		NetBase.NetSession session = NetBase.Session;
		if (session != null)
		{
			session.Flush();
		}
	}

	// Closes the connection (telling the other side when sayBye) and stops hosting.
	internal static void ghc(bool sayBye)
	{
		NetBase.NetSession session = NetBase.Session;
		if (session != null && !session.Closed)
		{
			if (sayBye)
			{
				// Closing while the Bye is written; the status ends as None below.
				NetBase.kio = NetBase.EStatus.Closing;
				lock (NetBase.kox)
				{
					NetSender.Start(NetBase.kox, NetBase.MessageType.Bye, 0);
					NetBase.kox.dfj(SendFlags.Immediate, null, convertStartDate: false);
				}
			}
			session.Close();
		}
		if (NetBase.listener != null)
		{
			NetBase.listener.Stop();
			NetBase.listener = null;
		}
		// Poll's loop sees the changed session and stops.
		NetBase.Session = null;
		NetBase.kio = NetBase.EStatus.None;
	}

	// The session's published state (the menus read NW_Session).
	internal static void giu()
	{
		if (Telemetry.SaveStore != null)
		{
			Telemetry.SaveStore.SetDouble("NW_Session", "Status", (int)NetBase.kio);
			Telemetry.SaveStore.SetDouble("NW_Session", "IsHost", Telemetry.Index(NetBase.IsHost));
		}
	}

	// Publishes the match (title klb, score pi, the entries) in NW_Session; written to the ini file at once when flush.
	internal static void gia(bool flush, string file, hx[] entries)
	{
		if (Telemetry.SaveStore == null)
		{
			return;
		}
		Telemetry.SaveStore.SetString("NW_Session", "Match", NetBase.klb);
		Telemetry.SaveStore.SetString("NW_Session", "Score", NetBase.pi);
		foreach (hx entry in entries ?? new hx[0])
		{
			Telemetry.SaveStore.SetDouble("NW_Session", entry.hcq, entry.gki);
		}
		if (flush)
		{
			Telemetry.SaveStore.Flush(file);
		}
	}

	// The start from the command line, once the ini is loaded: "-host [port]" or "-join address[:port]" (tried for
	// 30 s); then the game's frames poll the session.
	internal void Launch(string[] args, MonoBehaviour owner)
	{
		int at = Array.FindIndex(args, a => a == "-host" || a == "-join");
		if (at >= 0)
		{
			owner.StartCoroutine(this.Run(args[at] == "-host", at + 1 < args.Length ? args[at + 1] : string.Empty));
		}
	}

	private IEnumerator Run(bool host, string address)
	{
		while (Telemetry.SaveStore == null)
		{
			yield return null;
		}
		string[] parts = address.Split(':');
		int port;
		if (!int.TryParse(parts[parts.Length - 1], out port) || !host && parts.Length < 2)
		{
			port = 7411;
		}
		if (host)
		{
			this.Host(port);
		}
		else
		{
			// At most 31 tries, a second apart; an empty address joins 127.0.0.1.
			for (int retry = 0; !this.Join(parts[0].Length > 0 ? parts[0] : "127.0.0.1", port) && retry < 30; retry++)
			{
				for (long until = Telemetry.dkf() + 1000; Telemetry.dkf() < until;)
				{
					yield return null;
				}
			}
		}
		// Polls until another session object takes over through Begin.
		while (NetBase.Current == this)
		{
			this.Poll();
			yield return null;
		}
	}
}
