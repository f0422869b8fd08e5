/*
 * Checks the crash path in a fresh data folder: a start that crashes must write CrashLog.txt with
 * the section name and CGameTe.Initialize, and the next start must post an existing crash log as a
 * multipart form. The form goes to a loopback listener on a free port that the ini names. The
 * listener's background thread stores the request and replies, and the test checks what arrived
 * after waiting on CGameTe.fbo.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace Game.Tests
{
using Assert = Xunit.Assert;

// Crash logs and upload: a crash inside an il section, and the form upload to a local listener.
public class CrashTests
{
	[Fact]
	public void CrashInStartWritesTheCrashLog()
	{
		DataFolder.Enter();
		File.Delete("Specifics/Data/SubBuild.txt");
		CGameSys.m_pCurrent = null;
		Host.Run(typeof(CGameTe), 2);
		string log = File.ReadAllText(CGameSys.clc("CrashLog.txt", null));
		Assert.Contains("[fpr]\nCrashed in section fpr\nSystem.", log);
		Assert.Contains("CGameTe.Initialize", log);
		Assert.Equal(ik.None, il.Current);
	}

	[Fact]
	public void UploadSendsTheBodyAndTheCrashLog()
	{
		DataFolder.Enter();
		File.WriteAllText(CGameSys.clc("CrashLog.txt", null), "Crashed in FixedUpdate()");
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		string request = null;
		Thread server = new Thread(() =>
		{
			using (TcpClient client = listener.AcceptTcpClient())
			using (NetworkStream stream = client.GetStream())
			{
				List<byte> data = new List<byte>();
				int length = -1, end;
				for (int b; (b = stream.ReadByte()) >= 0;)
				{
					data.Add((byte)b);
					string text = Encoding.UTF8.GetString(data.ToArray());
					if (length < 0 && (end = text.IndexOf("\r\n\r\n")) >= 0)
						length = end + 4 + int.Parse(text.Substring(text.IndexOf("Content-Length:") + 15, text.IndexOf("\r\n", text.IndexOf("Content-Length:")) - text.IndexOf("Content-Length:") - 15).Trim());
					if (length >= 0 && data.Count >= length)
						break;
				}
				request = Encoding.UTF8.GetString(data.ToArray());
				byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 2\r\nConnection: close\r\n\r\nOK");
				stream.Write(reply, 0, reply.Length);
			}
		}) { IsBackground = true };
		server.Start();
		// The next start finds the crash log and uploads it to the game's server, through the proxy that the setting names.
		File.AppendAllText("Tennis.Ini", "\n[Network]\nSessionServer=127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "\n");
		CGameTe.fbo = null;
		CGameSys.m_pCurrent = null;
		Host.Run(typeof(CGameTe), 1);
		// Waits at most 500 × 10 ms, which is five seconds, for the upload's response object to
		// exist and be done.
		for (int i = 0; i < 500 && (CGameTe.fbo == null || !CGameTe.fbo.isDone); i++)
		{
			Thread.Sleep(10);
		}
		listener.Stop();
		CGameSys.m_pCurrent = null;
		// An absolute URL in the request line is the form HTTP uses toward a proxy, and the
		// listener plays that proxy.
		Assert.StartsWith("POST http://www.studio.example/tennis/online/", request);
		Assert.Contains("name=\"Body\"; filename=\"Body.txt\"\r\nContent-Type: text/plain\r\n\r\nSubBuild.txt ", request);
		Assert.Contains("name=\"CrashLog\"; filename=\"CrashLog.txt\"", request);
		Assert.Contains("Crashed in FixedUpdate()", request);
		Assert.Null(CGameTe.fbo.error);
		Assert.Equal("OK", CGameTe.fbo.text);
	}
}
}
