// Stand-in for Unity (not the real engine): console log, host-set time, keys, screen, application and web form.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
		public static void LogFormat(string format, params object[] args) => Console.WriteLine(format, args);
		public static void LogWarningFormat(string format, params object[] args) => Console.Error.WriteLine("Warning: " + string.Format(format, args));
		public static void LogErrorFormat(string format, params object[] args) => Console.Error.WriteLine("Error: " + string.Format(format, args));
	}

	// The host sets the times each frame.
	public static class Time
	{
		public static float time { get; set; }
		public static float deltaTime { get; set; } = 0.02f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, Alpha0 = 48, BackQuote = 96, A = 97, D = 100, K = 107, L = 108, M = 109, S = 115, T = 116, W = 119, Z = 122,
		Keypad0 = 256, KeypadMinus = 269, RightShift = 303, LeftShift = 304, LeftControl = 306, LeftAlt = 308
	}

	// No key is down unless the host presses it: Press/Release, then EndFrame after each frame.
	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
		public static bool GetKey(KeyCode key) => held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
		public static void Press(KeyCode key) { if (held.Add(key)) down.Add(key); }
		public static void Release(KeyCode key) => held.Remove(key);
		// The characters typed in this frame ("\n" for the Return key), as Unity gives them.
		public static string inputString { get; set; } = "";
		public static void EndFrame() { down.Clear(); inputString = ""; }
	}

	public static class Screen
	{
		public static int width { get; set; } = 1920;
		public static int height { get; set; } = 1080;
	}

	public static class Application
	{
		// Set by CancelQuit (called from OnApplicationQuit); the host's run ends after its frames all the same.
		public static bool quitCancelled { get; set; }
		public static void CancelQuit() => quitCancelled = true;
		// Set by Quit: the host ends its frames and sends OnApplicationQuit.
		public static bool quitRequested { get; set; }
		public static void Quit() => quitRequested = true;
	}

	// No GPU: the lowest tier and quality level unless the host sets others.
	public static class QualitySettings
	{
		static int level;
		public static int GetQualityLevel() => level;
		public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) => level = Math.Max(0, index);
	}

	public static class Graphics
	{
		public static Rendering.GraphicsTier activeTier { get; set; } = Rendering.GraphicsTier.Tier1;
	}

	public static class SystemInfo
	{
		public static string operatingSystem => Environment.OSVersion.VersionString;
	}

	public static class GUI
	{
		// Nothing is drawn: only the texture is checked, as Unity does.
		public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords)
		{
			if (image == null) throw new ArgumentNullException(nameof(image));
		}
	}

	public static class GUIUtility
	{
		// The clipboard, kept in memory.
		public static string systemCopyBuffer { get; set; } = "";
	}

	public sealed class WWWForm
	{
		readonly string boundary = "----UnityBoundary" + Guid.NewGuid().ToString("N");
		readonly List<(string name, byte[] data, string fileName, string mime)> fields = new List<(string, byte[], string, string)>();
		public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
			=> fields.Add((fieldName, contents, fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
		public Dictionary<string, string> headers => new Dictionary<string, string> { ["Content-Type"] = "multipart/form-data; boundary=\"" + boundary + "\"" };
		public byte[] data
		{
			get
			{
				var s = new System.IO.MemoryStream();
				void W(string t) { byte[] b = System.Text.Encoding.UTF8.GetBytes(t); s.Write(b, 0, b.Length); }
				foreach (var f in fields)
				{
					W("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.name + "\"; filename=\"" + f.fileName + "\"\r\nContent-Type: " + f.mime + "\r\n\r\n");
					s.Write(f.data, 0, f.data.Length);
					W("\r\n");
				}
				W("--" + boundary + "--\r\n");
				return s.ToArray();
			}
		}
	}

	// A real HTTP request (a POST of the form's fields when a form is given), run in the background.
	public sealed class WWW
	{
		static readonly HttpClient client = new HttpClient();
		readonly Task task;
		public bool isDone => task.IsCompleted;
		public float uploadProgress => task.IsCompleted ? 1f : 0f;
		public string text { get; private set; } = "";
		public string error { get; private set; }
		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers["Content-Type"]) { }
		public WWW(string url, byte[] postData) : this(url, postData, "application/x-www-form-urlencoded") { }
		WWW(string url, byte[] postData, string contentType)
		{
			task = Task.Run(async () =>
			{
				try
				{
					HttpResponseMessage r;
					if (postData == null) r = await client.GetAsync(url);
					else
					{
						var content = new ByteArrayContent(postData);
						content.Headers.TryAddWithoutValidation("Content-Type", contentType);
						r = await client.PostAsync(url, content);
					}
					text = await r.Content.ReadAsStringAsync();
					if (!r.IsSuccessStatusCode) error = (int)r.StatusCode + " " + r.ReasonPhrase;
				}
				catch (Exception e) { error = e.Message; }
			});
		}
	}
}
