// Stand-in for the game's online server www.studio.example (not rebuilt). It answers every HTTP request on this
// machine, as a server or as the proxy that the game's Network/SessionServer setting names, with "OK", and logs
// each TE4_SessionAlive.php request with its decoded result (Elo, games, give-ups) and a crash log's first line. Usage: SessionServer [port] [log]
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

internal static class SessionServer
{
	internal static int Main(string[] args)
	{
		int port = args.Length > 0 ? int.Parse(args[0]) : 8642;
		TcpListener listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		Console.WriteLine("SessionServer: listening on 127.0.0.1:{0}", port);
		Serve(listener, args.Length > 1 ? args[1] : "SessionServer.log");
		return 0;
	}

	internal static void Serve(TcpListener listener, string logFile)
	{
		while (true)
		{
			TcpClient client;
			try
			{
				client = listener.AcceptTcpClient();
			}
			catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
			{
				return;
			}
			new Thread(() => Answer(client, logFile)) { IsBackground = true }.Start();
		}
	}

	static void Answer(TcpClient client, string logFile)
	{
		using (client)
		using (NetworkStream stream = client.GetStream())
		{
			StreamReader reader = new StreamReader(stream, Encoding.ASCII);
			string line = reader.ReadLine();
			int length = 0;
			for (string header; !string.IsNullOrEmpty(header = reader.ReadLine());)
			{
				if (header.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
				{
					length = int.Parse(header.Substring(15).Trim());
				}
			}
			char[] body = new char[length];
			for (int read = 0, n; read < length && (n = reader.Read(body, read, length - read)) > 0;)
			{
				read += n;
			}
			string[] parts = (line ?? string.Empty).Split(' ');
			string entry = DateTime.Now.ToString("s") + " " + (parts.Length > 1 ? parts[0] + " " + parts[1] : line) + Describe(parts.Length > 1 ? parts[1] : string.Empty) + CrashLog(new string(body));
			lock (typeof(SessionServer))
			{
				Console.WriteLine(entry);
				File.AppendAllText(logFile, entry + Environment.NewLine);
			}
			byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/plain\r\nContent-Length: 2\r\nConnection: close\r\n\r\nOK");
			stream.Write(reply, 0, reply.Length);
		}
	}

	// The crash log's upload (CGameTe.PostBodyRoutine): a form whose "CrashLog" file part is logged by its first line.
	static string CrashLog(string body)
	{
		int at = body.IndexOf("name=\"CrashLog\"", StringComparison.Ordinal);
		at = at < 0 ? -1 : body.IndexOf("\r\n\r\n", at, StringComparison.Ordinal);
		return at < 0 ? string.Empty : " -> crash log: " + body.Substring(at + 4).Split('\n')[0].TrimEnd('\r');
	}

	// State holds Elo, games and give-ups as 3 x 4 hex digits, each xor 17185 (SubmitOnlineResult).
	static string Describe(string target)
	{
		int at = target.IndexOf("TE4_SessionAlive.php?", StringComparison.Ordinal);
		if (at < 0)
		{
			return string.Empty;
		}
		foreach (string pair in target.Substring(at + 21).Split('&'))
		{
			if (pair.StartsWith("State=") && pair.Length == 18)
			{
				Func<int, int> value = i => Convert.ToInt32(pair.Substring(6 + i * 4, 4), 16) ^ 17185 & 65535;
				return string.Format(" -> session alive: Elo {0}, games {1}, give-ups {2}", value(0), value(1), value(2));
			}
		}
		return " -> session alive";
	}
}
