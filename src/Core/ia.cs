using System;
using System.Net.Http;
using UnityEngine;

internal static class ia
{
	private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

	internal static void dgd(string url, string body, Action<string> done, bool wait)
	{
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
		if (wait)
		{
			task.Wait();
		}
	}
}
