using System;
using System.IO;
using System.Net.Http;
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
			return name.Name == "Game" || name.Name == "Game.Tests" ? this.LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll")) : null;
		}
	}

	// A NetBase that exchanges settings as PeerSync does (Connection, then Ready) and counts Input messages.
	internal class Peer : NetBase
	{
		internal SettingsBase Other;
		internal int Inputs;

		public override SettingsBase CreateSettingsPacket() { return new SettingsBase(); }

		internal override void SendSettings()
		{
			lock (kox)
			{
				NetSender.Start(kox, MessageType.Connection, 0);
				new SettingsBase { Session = knt }.WriteFields(kox);
				kox.dfj(SendFlags.Immediate, null, false);
			}
		}

		public override void OnConnectionCompleted(ConnectionData connection)
		{
			if (connection.klr == MessageType.Connection)
				kio = EStatus.Connected;
			else
				base.OnConnectionCompleted(connection);
		}

		public override void HandleReceived(ByteReader reader)
		{
			MessageHeader header = new MessageHeader(reader.fqj());
			if (header.Id == MessageType.Connection && kio != EStatus.Connected)
			{
				this.Other = this.CreateSettingsPacket();
				this.Other.ReadFields(reader);
				if (IsHost)
					this.SendSettings();
				else
					knt = this.Other.Session;
				this.OnConnectionCompleted(new ConnectionData { klr = header.Id });
			}
			else if (header.Id == MessageType.Input)
				this.Inputs += reader.ReadByte();
			reader.fqd(0);
			base.HandleReceived(reader);
		}

		// Polls until the condition holds (10 s at most).
		internal bool Until(Func<bool> done)
		{
			for (int i = 0; i < 1000 && !done(); i++)
			{
				this.Poll();
				Thread.Sleep(10);
			}
			return done();
		}

		internal void SendInput(byte value)
		{
			lock (kox)
			{
				NetSender.Start(kox, MessageType.Input, 1);
				kox.WriteByte(value);
				kox.dfj(SendFlags.None, null, false);
			}
		}

		// The guest's side, run in the other copy: joins, goes online, sends 3 inputs, waits for the host's 2, leaves.
		internal static string Guest(int port)
		{
			Peer guest = new Peer();
			guest.Join("127.0.0.1", port);
			bool online = guest.Until(() => kio == EStatus.kik);
			for (byte i = 1; i <= 3; i++)
				guest.SendInput(i);
			guest.Poll();
			bool inputs = guest.Until(() => guest.Inputs == 3);
			bool lost = guest.Until(() => kio == EStatus.Lost);
			return string.Format("{0} {1} {2} {3}", online, knt, inputs, lost);
		}
	}

	[Fact]
	public void HostAndGuestConnectExchangeSettingsAndInputsOverLoopback()
	{
		Peer host = new Peer();
		host.Host(0);
		MethodInfo guestSide = new Copy().LoadFromAssemblyPath(typeof(Peer).Assembly.Location).GetType(typeof(Peer).FullName).GetMethod("Guest", BindingFlags.Static | BindingFlags.NonPublic);
		Task<object> guest = Task.Run(() => guestSide.Invoke(null, new object[] { NetBase.HostPort }));
		Assert.True(host.Until(() => NetBase.kio == NetBase.EStatus.kik));
		Assert.True(NetBase.IsHost);
		Assert.True(host.Until(() => host.Inputs == 6));
		host.SendInput(1);
		host.SendInput(2);
		host.Poll();
		Thread.Sleep(300);
		NetBase.ghc(true);
		Assert.Equal(string.Format("True {0} True True", NetBase.knt), (string)guest.Result);
		Assert.Equal(NetBase.SettingsBase.ProtocolVersion, host.Other.Version);
	}

	[Fact]
	public void MessageHeaderKeepsTypeAndCount()
	{
		NetSender sender = new NetSender();
		NetSender.Start(sender, NetBase.MessageType.Resend, 8191 + 6);
		NetBase.MessageHeader header = new NetBase.MessageHeader(new ByteReader(sender.Buffer, sender.Position).fqj());
		Assert.Equal(NetBase.MessageType.Resend, header.Id);
		Assert.Equal(5, header.Count);
	}

	[Fact]
	public void SessionAliveRequestReachesTheStandIn()
	{
		NetBase.kio = NetBase.EStatus.None;
		string log = Path.GetTempFileName();
		TcpListener listener = new TcpListener(System.Net.IPAddress.Loopback, 8642);
		listener.Start();
		new Thread(() => SessionServer.Serve(listener, log)) { IsBackground = true }.Start();
		string reply = new HttpClient().GetStringAsync("http://www.studio.example/tennis/online/TE4_SessionAlive.php?kc=&emc=1F&State=" + (1200 ^ 17185).ToString("X4") + (7 ^ 17185).ToString("X4") + (17185).ToString("X4") + "&Ac=0&s=1&ll=0").Result;
		listener.Stop();
		Assert.Equal("OK", reply);
		Assert.Contains("GET http://www.studio.example/tennis/online/TE4_SessionAlive.php?kc=&emc=1F", File.ReadAllText(log));
		Assert.Contains("session alive: Elo 1200, games 7, give-ups 0", File.ReadAllText(log));
	}
}
}
