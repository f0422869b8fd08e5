/*
 * The constructor reads the text through SaveStream.drb for the path, treats null as empty, and
 * splits it into sections. Each section is registered both in a list, which keeps file order for
 * Flush, and in a case-insensitive name map used by every lookup. Reads go through Get, which
 * returns null for a missing section or key, so each typed getter falls back to its default.
 * Setters store invariant-culture strings and create the section when needed. Flush writes only
 * persistent sections, one formatted line per pair from Telemetry.dnm, and replaces the whole
 * file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

// The game's ini store: "[Section]" and "Key=Value" lines (';' or "//" comment lines), keys case-insensitive,
// typed gets with a default, sets, Flush to its file (sections opened by OpenRecord stay out unless Persistent).
internal partial class SaveStore
{
	private readonly string path;
	/// <summary>
	/// Find adds each new section to both this list and byName, so the two always hold the same
	/// objects.
	/// </summary>
	private readonly List<SaveStore.Section> sections = new List<SaveStore.Section>();
	private readonly Dictionary<string, SaveStore.Section> byName = new Dictionary<string, SaveStore.Section>(StringComparer.OrdinalIgnoreCase);

	internal SaveStore(string path)
	{
		this.path = path;
		string text = SaveStream.drb(path);
		SaveStore.Section section = null;
		// Trim strips a trailing '\r', so files with CRLF line endings parse the same way.
		foreach (string raw in (text ?? string.Empty).Split('\n'))
		{
			string line = raw.Trim();
			if (line.Length == 0 || line[0] == ';' || line.StartsWith("//"))
				continue;
			int equals = line.IndexOf('=');
			// The header test comes before the key test, so "[a=b]" is read as a section named
			// "a=b". A repeated header reopens the same section instead of making a second one.
			if (line[0] == '[' && line.EndsWith("]"))
				section = this.Find(line.Substring(1, line.Length - 2).Trim(), true);
			else if (section != null && equals > 0)
				section.Values[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
		}
	}

	private SaveStore.Section Find(string name, bool create)
	{
		SaveStore.Section section;
		if (!this.byName.TryGetValue(name, out section) && create)
		{
			section = new SaveStore.Section(name);
			this.sections.Add(section);
			this.byName[name] = section;
		}
		return section;
	}

	private string Get(string section, string key)
	{
		SaveStore.Section s = this.Find(section, false);
		string value;
		return s != null && s.Values.TryGetValue(key, out value) ? value : null;
	}

	private void Set(string section, string key, string value, int index = -1)
	{
		// A non-negative index is appended to the key, so "Slot" with index 2 is stored as
		// "Slot2".
		this.Find(section, true).Values[index >= 0 ? key + index : key] = value;
	}

	internal static bool ParseBool(string value, bool def)
	{
		double number;
		if (value == null)
			return def;
		// Numbers are tried first: "0.0" gives false and "2" gives true. Then "true" or "False" go
		// through bool.TryParse, and anything else gives def.
		if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
			return number != 0;
		bool flag;
		return bool.TryParse(value, out flag) ? flag : def;
	}

	internal static int ParseInt(string value, int def)
	{
		double number;
		// Parsing as double first accepts "3.9", and the cast truncates it to 3 (-3.9 gives -3).
		return value != null && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? (int)number : def;
	}

	internal bool GetBool(string section, string key, bool def) { return SaveStore.ParseBool(this.Get(section, key), def); }

	// addDefault: a missing key gets the default written into the store.
	internal int GetInt(string section, string key, int def, bool addDefault = false)
	{
		string value = this.Get(section, key);
		// The default is written only when the key is missing, not when it exists but fails to
		// parse. It is stored with the "R" format, so 5 is written as "5".
		if (value == null && addDefault)
			this.SetDouble(section, key, def);
		return SaveStore.ParseInt(value, def);
	}

	internal float GetFloat(string section, string key, float def)
	{
		float number;
		string value = this.Get(section, key);
		// A value that is present but unparsable gives def without being overwritten.
		return value != null && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? number : def;
	}

	/// <summary>
	/// An empty stored value is returned as it is; only a missing key gives def.
	/// </summary>
	internal string GetString(string section, string key, string def) { return this.Get(section, key) ?? def; }

	// index >= 0 appends it to the key.
	internal void SetDouble(string section, string key, double value, int index = -1) { this.Set(section, key, value.ToString("R", CultureInfo.InvariantCulture), index); }
	/// <summary>
	/// A null value is stored as an empty string, so it reads back as "" rather than as missing.
	/// </summary>
	internal void SetString(string section, string key, string value) { this.Set(section, key, value ?? string.Empty); }
	/// <summary>
	/// Stored as "1" or "0", which ParseBool reads back through its number branch.
	/// </summary>
	internal void SetBool(string section, string key, bool value, int index = -1) { this.Set(section, key, value ? "1" : "0", index); }
	internal void SetULong(string section, string key, ulong value, int index = -1) { this.Set(section, key, value.ToString(CultureInfo.InvariantCulture), index); }

	// A section as a record (screens' pages); create when missing, clear its keys.
	internal SaveStore.Section OpenRecord(string name, bool create, bool clear)
	{
		// A section that already exists keeps its Persistent flag; only sections this call creates
		// are kept out of Flush.
		SaveStore.Section section = this.Find(name, false);
		if (section == null && create)
		{
			section = this.Find(name, true);
			section.Persistent = false;
		}
		if (section != null && clear)
			section.Values.Clear();
		return section;
	}

	internal void Flush(string file = null)
	{
		StringBuilder text = new StringBuilder();
		foreach (SaveStore.Section section in this.sections)
		{
			if (!section.Persistent)
				continue;
			// Each section is written as its header line, then its pairs, then one blank line.
			text.Append('[').Append(section.Name).Append("]\n");
			foreach (KeyValuePair<string, string> pair in section.Values)
				text.Append(Telemetry.dnm(pair.Key, pair.Value, 0));
			text.Append('\n');
		}
		// SaveStream.dsc is given the target file's directory before the write.
		SaveStream.dsc(Path.GetDirectoryName(file ?? this.path));
		// The whole file is rewritten. A file argument writes to that file and leaves the stored
		// path unchanged.
		File.WriteAllText(file ?? this.path, text.ToString());
	}
}
