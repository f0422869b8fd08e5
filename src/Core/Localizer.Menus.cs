using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

// The menus: a menu's script (Menu/<name>.txt) holds, one a line, the commands that fill its screen when it opens
// and its items ("> label | command ; command"); a command is its name and its arguments, "[Section]Key" standing
// for that ini value, "> Section Key [n]" after it storing its result (or its argument n) there. The screen is written to the log; the
// player's choice is the item's number, typed (Unity's Input.inputString) and ended with Return.
internal partial class Localizer
{
	/// <summary>
	/// Kept across frames, so a line typed over several frames collects until Return.
	/// </summary>
	private static readonly StringBuilder typedLine = new StringBuilder();
	/// <summary>
	/// Remembers the scene last seen, so a scene's menu opens once per scene change rather than
	/// every frame.
	/// </summary>
	private static string shownScene;

	internal static ResourceHandle LoadMenu(string menu)
	{
		ResourceHandle handle = new ResourceHandle(menu);
		List<ResourceHandle.CommandArgs> lines = new List<ResourceHandle.CommandArgs>();
		// A missing script gives a menu with no lines.
		foreach (string raw in (SaveStream.drb("Menu/" + menu + ".txt", false) ?? string.Empty).Split('\n'))
		{
			string line = raw.Trim();
			string label = null;
			if (line.StartsWith(">"))
			{
				int bar = line.IndexOf('|');
				// Text between '>' and the first '|' is the label and the rest its commands, so ">
				// Start | Menu Play" gives label "Start" running "Menu Play".
				label = line.Substring(1, bar - 1).Trim();
				line = line.Substring(bar + 1);
			}
			// Empty lines and ";" comments are dropped, and so is an item with nothing after its
			// '|'.
			if (line.Length == 0 || line[0] == ';')
			{
				continue;
			}
			string[] target = null;
			int arrow = line.IndexOf(" > ", StringComparison.Ordinal);
			// The separator needs spaces on both sides and cannot lead the line, so "Set A B 1 >
			// Sec Key" stores under Sec and Key.
			if (arrow > 0)
			{
				target = line.Substring(arrow + 3).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				line = line.Substring(0, arrow);
			}
			string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			ResourceHandle.CommandArgs args = new ResourceHandle.CommandArgs(words[0], words[1..]);
			args.Label = label;
			args.Target = target;
			lines.Add(args);
		}
		handle.hth = lines.ToArray();
		return handle;
	}

	// Runs the menu's screen commands in order (from its script, read again: each showing starts from its words),
	// then lists its items.
	internal static void ShowMenu(ResourceHandle menu)
	{
		menu.hth = Localizer.LoadMenu(menu.Name).hth;
		bool stop = menu.hth.Length == 0;
		int selected = -1;
		int number = 0;
		for (int index = 0; !stop;)
		{
			if (menu.hth[index].Label != null)
			{
				stop = ++index >= menu.hth.Length;
				continue;
			}
			if (!Localizer.dbr(menu, ref index, 0, ref stop, ref selected))
			{
				Debug.Log("Unknown command: " + menu.hth[selected].Name);
			}
			// A command that opened or left a menu ends this showing; the menu now current has
			// already been shown.
			if (menu != hxj)
			{
				return;
			}
		}
		foreach (ResourceHandle.CommandArgs item in menu.hth)
		{
			if (item.Label != null)
			{
				Debug.Log(string.Format("  {0}. {1}", ++number, Localizer.ddo(item.Label, true, false)));
			}
		}
	}

	// The player's choice: the item of that number runs its commands, then the menu is shown again while it stays;
	// an empty line shows it again.
	internal static void Choose(string typed)
	{
		if (typed.Trim().Length == 0)
		{
			Localizer.ShowMenu(hxj);
			return;
		}
		int number;
		// Starting past the end means a number naming no item makes dbr fail with selected still
		// -1, which is what logs "No item".
		int index = hxj.hth.Length;
		if (int.TryParse(typed.Trim(), out number))
		{
			for (int i = 0; i < hxj.hth.Length; i++)
			{
				// Numbers count only labelled lines, from 1: "2" picks the second item whatever
				// its line.
				if (hxj.hth[i].Label != null && --number == 0)
				{
					index = i;
					break;
				}
			}
		}
		bool stop = false;
		int selected = -1;
		ResourceHandle menu = hxj;
		if (!Localizer.dbr(menu, ref index, 0, ref stop, ref selected) && selected < 0)
		{
			Debug.Log("No item '" + typed + "' in " + menu.Name);
		}
		else if (menu == hxj && !Application.quitRequested)
		{
			Localizer.ShowMenu(menu);
		}
	}

	// Each frame: the main menu when no menu nor match is shown, the menu of a scene loaded during a match (Replay)
	// until the replay ends, the in-match menu on an empty line, the typed choice.
	internal void Update()
	{
		// Nothing runs until a career is loaded and the system state has reached dnh.
		if (CGame.Saves == null || CGameSys.m_Initializing != CGameSys.c.dnh)
		{
			return;
		}
		if (hxj == null && !CGameTe.eyk)
		{
			CGameSys.m_Menu = gp.Main;
			Localizer.daw("Main", c.dhi);
		}
		string scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
		if (scene != shownScene)
		{
			shownScene = scene;
			if (CGameTe.eyk && SaveStream.FileExists("Menu/" + scene + ".txt", false))
			{
				Localizer.daw(scene, c.dhi);
			}
		}
		if (hxj != null && hxj.Name == "Replay" && !CGameTe.eya.bjq)
		{
			Localizer.MenuBack(false, true);
		}
		foreach (char typed in Input.inputString)
		{
			// Either character ends a line, so a CR LF pair ends two, the second one empty.
			if (typed != '\n' && typed != '\r')
			{
				typedLine.Append(typed);
				continue;
			}
			string line = typedLine.ToString();
			typedLine.Length = 0;
			if (hxj == null)
			{
				// In a match a typed line is the player's keys: only an empty one opens the in-match menu.
				if (line.Length == 0)
				{
					Localizer.daw("InGame", c.dhi);
				}
			}
			else
			{
				Localizer.Choose(line);
			}
		}
	}

	// The menus' own commands: Title, Flags (grf), Show (an ini section), Menu (open one), Back, Set (an ini value),
	// Quit. Each item's ";" runs its next command.
	private static bool RunMenuCommand(ResourceHandle.CommandArgs args)
	{
		ResourceHandle.ParamList p = args.hsj;
		// Only the first ";" splits here: the word after it names the next command, and any
		// further ";" is split when that rest runs.
		int next = Array.IndexOf(p.Values, ";");
		if (next >= 0)
		{
			ResourceHandle.CommandArgs first = new ResourceHandle.CommandArgs(args.Name, p.Values[..next]);
			ResourceHandle.CommandArgs rest = new ResourceHandle.CommandArgs(p.Values[next + 1], p.Values[(next + 2)..]);
			// A single & runs the rest even when the first command is unknown; the chain reports
			// true only if both were known.
			return Localizer.RunCommand(first) & Localizer.RunCommand(rest);
		}
		for (int i = 0; i < p.Values.Length; i++)
		{
			string value = p.Values[i];
			int close = value.IndexOf(']');
			if (value.StartsWith("[") && close > 0)
			{
				// The value is replaced in place, with "" when the ini has no such key; ShowMenu
				// reads the script again so the next showing sees "[Section]Key" once more.
				p.Values[i] = Telemetry.SaveStore.GetString(value.Substring(1, close - 1), value.Substring(close + 1), "");
			}
		}
		switch (args.Name)
		{
		case "Title":
			Debug.Log("== " + Localizer.ddo(string.Join(" ", p.Values), true, false) + " ==");
			return true;
		case "Flags":
			hxj.grf = p.fpg(0);
			return true;
		case "Show":
			SaveStore.Section section = Telemetry.SaveStore.OpenRecord(p.fpn(0), false, false);
			// A missing section lists nothing.
			foreach (KeyValuePair<string, string> pair in section != null ? section.Values : new OrderedDictionary<string, string>())
			{
				Debug.Log("  " + pair.Key + " = " + pair.Value);
			}
			return true;
		case "Menu":
			return Localizer.daw(p.fpn(0), c.dhi);
		case "Back":
			Localizer.MenuBack(false, true);
			return true;
		case "Set":
			Telemetry.SaveStore.SetString(p.fpn(0), p.fpn(1), p.fpn(2));
			return true;
		case "Quit":
			Application.Quit();
			return true;
		}
		return false;
	}
}
