/*
 * Runs the text-driven menus and looks up localized strings. A stack of menu handles tracks which
 * menu is current: opening a menu pushes and shows it, going back pops it. Each command line is
 * run through dbr. Menu requests made off the game thread are queued in a buffer instead of being
 * shown. The class also parses weighted text lists, copies an ini section to or from a key=value
 * file, and flushes the save store.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

internal partial class Localizer
{
	internal enum c { dhi, dhj }
	internal enum f { don, doq }
	internal enum SaveResult { None, Saved, Rollback }

	internal class MatchStat
	{
		internal class CEntry
		{
			internal string gc;
			internal float foa = 1f;
		}

		internal string gc;
		internal CEntry[] huo;
		internal int Count;
		internal bool huq;
		internal float hur;
	}

	internal static ResourceHandle hxj;
	internal static bool hxx;
	internal static bool hyf;
	internal static bool hyh;
	internal static bool cqf;
	internal static float hwt = -1f;
	internal static long hzu;
	/// <summary>
	/// The key lookup ignores case, so "Title" and "title" find the same text.
	/// </summary>
	internal static Dictionary<string, string> Texts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
	internal static List<ResourceHandle> MenuStack = new List<ResourceHandle>();

	internal object dzr;
	internal object dzs;
	internal ResourceHandle dzt;

	/// <summary>
	/// Gives the translation of a key, with each literal backslash-n turned into a newline unless
	/// raw is set. An unknown or null key comes back as itself when fallback is set, or as an empty
	/// string otherwise.
	/// </summary>
	internal static string ddo(string key, bool fallback = true, bool raw = false)
	{
		string text;
		if (key != null && Texts.TryGetValue(key, out text))
		{
			return raw ? text : text.Replace("\\n", "\n");
		}
		return fallback ? key : string.Empty;
	}

	/// <summary>
	/// Turns a string into a key, for example "a b=[c]" becomes "a_b_(c)".
	/// </summary>
	internal static string MakeKey(string key)
	{
		return key.Replace(' ', '_').Replace('=', '_').Replace('[', '(').Replace(']', ')');
	}

	/// <summary>
	/// Clears the stack and the current menu, and resets hyh; dci does the same but leaves hyh
	/// alone.
	/// </summary>
	internal static void Reset()
	{
		MenuStack.Clear();
		hxj = null;
		hyh = false;
	}

	/// <summary>
	/// On another thread the menu name takes the first empty slot of m_BufferedMenu, and the call
	/// gives false when every slot is taken. On the game thread the new menu is pushed, made
	/// current and shown at once.
	/// </summary>
	internal static bool daw(string menu, c mode)
	{
		if (CGameSys.m_OnAnotherThread)
		{
			for (int i = 0; i < CGameSys.m_BufferedMenu.Length; i++)
			{
				if (CGameSys.m_BufferedMenu[i] == null)
				{
					CGameSys.m_BufferedMenu[i] = menu;
					return true;
				}
			}
			return false;
		}
		hxj = new ResourceHandle(menu);
		MenuStack.Add(hxj);
		hyh = true;
		Debug.Log("Menu: " + menu);
		Localizer.ShowMenu(hxj);
		return true;
	}

	/// <summary>
	/// The four floats are ignored; only the key and the mode are passed on.
	/// </summary>
	internal static bool dau(string key, float a, float b, float c1, float d, float e, c mode)
	{
		return daw(key, mode);
	}

	internal static void dci()
	{
		MenuStack.Clear();
		hxj = null;
	}

	/// <summary>
	/// Besides closing all menus, this empties the loaded texts, so ddo returns keys unchanged
	/// until the texts are loaded again.
	/// </summary>
	internal static void dba()
	{
		dci();
		Texts.Clear();
		hyh = false;
	}

	internal static void dbk(f state, bool immediate)
	{
		Telemetry.SaveStore.SetDouble("Intern", "CanStart", state == f.don ? 1.0 : 0.0);
	}

	/// <summary>
	/// Reads one entry per line as a name, then an optional weight after a tab. A line with no
	/// weight keeps weight 1, and a weight that fails to parse becomes 0. hur is the sum of the
	/// weights, and huq is set once any weight parses. For example, "A\t2" and "B" give hur 3 with
	/// huq true. A missing file gives null.
	/// </summary>
	internal static MatchStat dbs(string file, ResourceHandle owner)
	{
		string text = SaveStream.drb(file + ".txt", false);
		if (text == null)
		{
			return null;
		}
		List<MatchStat.CEntry> entries = new List<MatchStat.CEntry>();
		MatchStat list = new MatchStat();
		list.gc = file;
		foreach (string line in text.Split('\n'))
		{
			string[] parts = line.Trim().Split('\t');
			if (parts[0].Length == 0)
			{
				continue;
			}
			MatchStat.CEntry entry = new MatchStat.CEntry();
			entry.gc = parts[0];
			if (parts.Length > 1 && float.TryParse(parts[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out entry.foa))
			{
				list.huq = true;
			}
			list.hur += entry.foa;
			entries.Add(entry);
		}
		list.huo = entries.ToArray();
		list.Count = list.huo.Length;
		return list;
	}

	internal bool bkc(ResourceHandle menu, ref int index, int systemValue, ref bool isStop, ref int selectedIndex, ResourceHandle result = null)
	{
		return Localizer.dbr(menu, ref index, systemValue, ref isStop, ref selectedIndex);
	}

	/// <summary>
	/// Runs the command at index and moves index past it, reporting through selectedIndex which
	/// command ran and through isStop whether the end was reached. A null menu or an index out of
	/// range stops the walk without running anything.
	/// </summary>
	internal static bool dbr(ResourceHandle menu, ref int index, int systemValue, ref bool isStop, ref int selectedIndex)
	{
		if (menu == null || index < 0 || index >= menu.hth.Length)
		{
			isStop = true;
			return false;
		}
		selectedIndex = index++;
		isStop = index >= menu.hth.Length;
		return RunCommand(menu.hth[selectedIndex]);
	}

	/// <summary>
	/// Pops the top menu, and the one below it becomes current, or none if the stack is now empty.
	/// </summary>
	internal static void MenuBack(bool immediate, bool refresh)
	{
		if (MenuStack.Count > 0)
		{
			MenuStack.RemoveAt(MenuStack.Count - 1);
		}
		hxj = MenuStack.Count > 0 ? MenuStack[MenuStack.Count - 1] : null;
		if (refresh && hxj != null)
		{
			Localizer.ShowMenu(hxj);
		}
	}

	internal static bool ddr()
	{
		// Checks bit 512 of the current menu's flags, which the Flags command sets.
		return hxj != null && (hxj.grf & 512) != 0;
	}

	/// <summary>
	/// When saving, every value of the section is written out through Telemetry.dnm, after the
	/// folder is created. When loading, each line with an '=' after its first character sets that
	/// key. The value is trimmed but the key is not, and keys that are absent from the file stay as
	/// they were.
	/// </summary>
	internal static void dbw(string section, string file, bool load, string key, bool a, bool b, bool c1, bool d)
	{
		SaveStore.Section record = Telemetry.SaveStore.OpenRecord(section, true, false);
		if (!load)
		{
			StringBuilder text = new StringBuilder();
			foreach (KeyValuePair<string, string> pair in record.Values)
			{
				text.Append(Telemetry.dnm(pair.Key, pair.Value, 0));
			}
			SaveStream.dsc(Path.GetDirectoryName(file));
			File.WriteAllText(file, text.ToString());
			return;
		}
		string saved = SaveStream.drb(file, false);
		foreach (string line in (saved ?? string.Empty).Split('\n'))
		{
			int equals = line.IndexOf('=');
			if (equals > 0)
			{
				record.Values[line.Substring(0, equals)] = line.Substring(equals + 1).Trim();
			}
		}
	}

	internal void dcy()
	{
		this.dzr = null;
		this.dzs = null;
	}

	internal void ddb()
	{
		this.dzs = null;
		Localizer.dci();
	}

	/// <summary>
	/// The result depends only on the rollback flag: a flush happens either way, unless there is no
	/// store, in which case nothing happens and None is returned.
	/// </summary>
	internal SaveResult dbl(bool rollback)
	{
		if (Telemetry.SaveStore == null)
		{
			return SaveResult.None;
		}
		Telemetry.SaveStore.Flush(null);
		return rollback ? SaveResult.Rollback : SaveResult.Saved;
	}
}
