using System;
using System.Net;
using System.Net.Http;
using UnityEngine;

internal static class ia
{
	// The online server (www.studio.example) is reached through the setting Network/SessionServer (host:port), read
	// at each request (the crash log's upload too, through Unity's WWW): by default the stand-in of stubs/SessionServer on this machine.
	internal static WebProxy Proxy()
	{
		string server = Telemetry.SaveStore != null ? Telemetry.SaveStore.GetString("Network", "SessionServer", "127.0.0.1:8642") : "127.0.0.1:8642";
		// Local addresses skip the proxy and are reached directly.
		return new WebProxy("http://" + server) { BypassProxyOnLocal = true };
	}

	internal static void dgd(string url, string body, Action<string> done, bool wait)
	{
		// A new client per call with a 10 s limit. A timeout faults the task, which ends as a null
		// reply.
		HttpClient client = new HttpClient(new HttpClientHandler { Proxy = ia.Proxy() }) { Timeout = TimeSpan.FromSeconds(10) };
		// A failed POST faults this continuation through .Result, so it takes the same null-reply
		// path as a failed GET.
		var request = body == null ? client.GetStringAsync(url) : client.PostAsync(url, new StringContent(body)).ContinueWith(t => t.Result.Content.ReadAsStringAsync().Result);
		var task = request.ContinueWith(t =>
		{
			string reply = t.IsFaulted ? null : t.Result;
			if (reply == null)
			{
				Debug.LogWarningFormat("HTTP request failed: {0}", url);
			}
			if (done != null)
			{
				done(reply);
			}
		});
		// With wait, the calling thread blocks until done has run.
		if (wait)
		{
			task.Wait();
		}
	}
}
