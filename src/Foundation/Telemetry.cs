using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using UnityEngine;

// Shared helpers: the ini store, timers and clocks, random draws, text scanning, object release.
internal static partial class Telemetry
{
	internal static SaveStore SaveStore;
	internal static Telemetry.Timer iba = new Telemetry.Timer();
	private static readonly Stopwatch clock = Stopwatch.StartNew();
	private static readonly System.Random random = new System.Random();

	// Seconds since start.
	internal static double iiz { get { return Telemetry.clock.Elapsed.TotalSeconds; } }

	// Milliseconds since 1970.
	internal static long dkf() { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }

	// Whole units since 1970: 0 = seconds, 1 = minutes, 2 = days.
	internal static long GetStamp(int unit)
	{
		return Telemetry.dkf() / 1000 / (unit <= 0 ? 1 : unit == 1 ? 60 : 86400);
	}

	internal static int Index(bool a) { return a ? 1 : 0; }

	// Index's opposite (the files call both): 0 when a, 1 when not; low graphics take Stadium3d 0, the 2D stadium.
	internal static int dkk(bool a) { return a ? 0 : 1; }

	internal static void dkh<T>(ref T a, ref T b)
	{
		T c = a;
		a = b;
		b = c;
	}

	internal static float dkc() { return (float)Telemetry.random.NextDouble(); }

	// Gaussian draw around mean (sigma), kept within mean +- range.
	internal static float dka(float mean, float range, float sigma)
	{
		double u = 1.0 - Telemetry.random.NextDouble();
		double g = Math.Sqrt(-2.0 * Math.Log(u)) * Math.Cos(2.0 * Math.PI * Telemetry.random.NextDouble());
		return Mathf.Clamp(mean + (float)g * sigma, mean - range, mean + range);
	}

	// Amount with its thousands grouped ("1,234,567"; separator replaces the comma).
	internal static string dkl(long a, string separator)
	{
		string text = a.ToString("N0", CultureInfo.InvariantCulture);
		return separator == null ? text : text.Replace(",", separator);
	}

	// "key=value\n" lines of a settings text, indented by tabs.
	internal static string dnm(string key, object value, int tabs)
	{
		return new string('\t', tabs) + key + "=" + Convert.ToString(value, CultureInfo.InvariantCulture) + "\n";
	}

	internal static string dnn(string key, float value, int tabs)
	{
		return Telemetry.dnm(key, value.ToString("0.#####", CultureInfo.InvariantCulture), tabs);
	}

	// The text without the given characters (e.g. "1.2-3" -> "123").
	internal static string dno(string text, char[] chars) { return string.Concat(text.Split(chars)).Trim(); }

	internal static string[] dlx(string text, char separator) { return text.Split(separator); }

	internal static bool Contains(string text, string part, int start)
	{
		return text.IndexOf(part, start, StringComparison.OrdinalIgnoreCase) >= 0;
	}

	internal static bool dmu(string text, string prefix, int start = 0)
	{
		return text.Length - start >= prefix.Length && string.Compare(text, start, prefix, 0, prefix.Length, StringComparison.OrdinalIgnoreCase) == 0;
	}

	// Description files: BOM dropped, tabs as spaces.
	internal static string dlm(string text) { return text.TrimStart('\uFEFF').Replace('\t', ' '); }

	internal static char dlo(string text, int i) { return i >= 0 && i < text.Length ? text[i] : '\0'; }

	// First non-blank position from pos on its line, -1 at the end of the text.
	internal static int dlp(string text, int pos)
	{
		while (pos < text.Length && (text[pos] == ' ' || text[pos] == '\t'))
			pos++;
		return pos < text.Length ? pos : -1;
	}

	// Start of the line after pos.
	internal static int dlq(string text, int pos)
	{
		int end = text.IndexOf('\n', Math.Min(pos, text.Length));
		return end < 0 ? text.Length : end + 1;
	}

	private static bool Blank(char c) { return c == ' ' || c == '\t' || c == '\r' || c == '\n'; }

	// Next word; stay: don't go past the end of the line ("" there).
	internal static string dlu(string text, ref int pos, bool stay = false)
	{
		while (pos < text.Length && Blank(text[pos]) && !(stay && (text[pos] == '\n' || text[pos] == '\r')))
			pos++;
		int start = pos;
		while (pos < text.Length && !Blank(text[pos]))
			pos++;
		return text.Substring(start, pos - start);
	}

	// Rest of the line, trimmed; its inner blanks removed unless kept.
	internal static string dlw(string text, ref int pos, bool keep_white_spaces = false)
	{
		int start = pos;
		while (pos < text.Length && text[pos] != '\n' && text[pos] != '\r')
			pos++;
		string line = text.Substring(start, pos - start).Trim();
		return keep_white_spaces ? line : line.Replace(" ", string.Empty).Replace("\t", string.Empty);
	}

	// Integer (optional sign) at pos; 0 when there is none.
	internal static int dmo(string text, int pos = 0)
	{
		int end = pos;
		return Telemetry.Number(text, ref end);
	}

	// Integer at pos; pos left on its last character.
	internal static int dmn(string text, ref int pos)
	{
		int value = Telemetry.Number(text, ref pos);
		pos--;
		return value;
	}

	private static int Number(string text, ref int pos)
	{
		int sign = 1, value = 0;
		if (pos < text.Length && (text[pos] == '-' || text[pos] == '+'))
			sign = text[pos++] == '-' ? -1 : 1;
		while (pos < text.Length && text[pos] >= '0' && text[pos] <= '9')
			value = value * 10 + (text[pos++] - '0');
		return sign * value;
	}

	// "x y z" (blanks, commas or semicolons between).
	internal static Point3 ParsePoint(string text)
	{
		string[] parts = text.Split(new char[] { ' ', '\t', ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
		Fixed[] v = new Fixed[3];
		for (int i = 0; i < 3 && i < parts.Length; i++)
			v[i] = new Fixed(parts[i]);
		return new Point3(v[0], v[1], v[2]);
	}

	// Destroys the object (when set) and clears the reference.
	internal static void dkr<T>(ref T a) where T : UnityEngine.Object
	{
		if (a != null)
			UnityEngine.Object.Destroy(a);
		a = null;
	}

	// Releases a texture: destroyed unless shared (from a cache or bundle).
	internal static void Free<T>(ref T a, bool shared) where T : UnityEngine.Object
	{
		if (shared)
			a = null;
		else
			Telemetry.dkr(ref a);
	}

	// Runs a coroutine on the game's main component.
	internal static Coroutine StartRoutine(IEnumerator routine)
	{
		return CGameSys.m_pCurrent.StartCoroutine(routine);
	}

	// Shows a folder in the system's file browser (made first when create).
	internal static void djv(string folder, bool create)
	{
		try
		{
			if (create)
				SaveStream.dsc(folder);
			Process.Start(new ProcessStartInfo(folder) { UseShellExecute = true });
		}
		catch (Exception e)
		{
			UnityEngine.Debug.LogWarningFormat("Can't open folder '{0}' ({1})\n", folder, e.Message);
		}
	}

	// Puts the transform and all below it on the layer.
	internal static void dkt(Transform a, int layer)
	{
		a.gameObject.layer = layer;
		for (int i = 0; i < a.childCount; i++)
			Telemetry.dkt(a.GetChild(i), layer);
	}
}
