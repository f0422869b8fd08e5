/*
 * Reads the tour database's ini files into the current bank (CurrentBank2). Per-bank caches
 * (CategoriesByGroup, tournamentBanks, GroupSizes, firstYears, lastYears, playerCounts) keep what
 * each bank loaded. LoadDatabase reads the categories, then the tournaments with their countries,
 * then the players when asked. Each tournament looks up its category among the loaded Categories,
 * and each player's FirstYear defaults to the season year that LoadTournaments stored.
 * RestoreState switches back to a bank, reloading its categories and tournaments only when asked
 * or never loaded, and otherwise taking the cached arrays. Every file is opened through OpenIni,
 * which marks its slot present in dataStates.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// The database: categories (Ini/TourCategory.*.Ini), tournaments and countries (Ini/Tour.*.Ini) and players
// (Ini/Players.*.Ini), ini files of numbered sections ("Category0", "Tournament1", "Player1", ...).
internal partial class TournamentData
{
	// The player of the database marked Human: the player's own in a new career.
	private int databaseHuman;

	/// <summary>
	/// Returns null after a warning when the resolved file is missing, so callers must handle null.
	/// </summary>
	private SaveStore OpenIni(string path, DataSlot slot)
	{
		path = this.SwapTourSegment(this.ResolveIniPath(path, slot));
		if (!SaveStream.FileExists(path, false))
		{
			Debug.LogWarningFormat("Warning: can't read database file '{0}'\n", new object[] { path });
			return null;
		}
		// Only a found file marks its slot Present; a missing one leaves dataStates[bank][slot] as
		// it was.
		this.dataStates[this.CurrentBank2][(int)slot] = CountryState.Present;
		return new SaveStore(path);
	}

	/// <summary>
	/// The name is matched case-insensitively, and def is returned when the key is absent or the
	/// text doesn't parse; Enum.TryParse also accepts numeric text, even text that names no member.
	/// </summary>
	private static T ParseEnum<T>(SaveStore ini, string section, string key, T def) where T : struct
	{
		T value;
		string text = ini.GetString(section, key, null);
		return text != null && Enum.TryParse<T>(text, true, out value) ? value : def;
	}

	// Loads the database of a tour (WTA or ATP) as the current bank, and builds its draw tables.
	internal void LoadDatabase(bool wta, bool full, string playersIni, string tourIni, int version, bool backedUp)
	{
		this.m_WTA = wta;
		this.TourVersion[this.CurrentBank2] = version;
		// Categories come first because LoadTournaments matches each tournament's Category text
		// against them and links the tournament into that category's chain.
		this.LoadCategories("Ini/TourCategory.ATP.Ini");
		this.LoadTournaments(tourIni, 0);
		this.BuildDrawTables();
		// Without full and with a backup, the earlier PlayerIds and playerCounts stay in place and
		// feed the check below.
		if (full || !backedUp)
			this.LoadPlayers(playersIni);
		this.SaveChecks[this.CurrentBank2][0] = new DrawRound
		{
			TournamentCount = this.GroupSizes[this.CurrentBank2],
			PlayerBankCount = this.playerCounts[this.CurrentBank2],
			FirstYear = this.firstYears[this.CurrentBank2]
		};
		this.IsLoaded = true;
	}

	// Switches back to a bank after LoadDatabase, restoring the backed up players when asked.
	internal void RestoreState(bool wta, bool reload, bool restoreBackup, int version)
	{
		this.m_WTA = wta;
		this.TourVersion[this.CurrentBank2] = version;
		if (restoreBackup)
			this.RestoreState();
		// A bank that has never loaded tournaments is always reloaded; LoadTournaments(null, 0)
		// falls back to the default tour file.
		if (reload || this.tournamentBanks[this.CurrentBank2] == null)
		{
			this.LoadCategories("Ini/TourCategory.ATP.Ini");
			this.LoadTournaments(null, 0);
		}
		// Both paths end here, taking the current tables from the bank's caches so the switch
		// doesn't depend on which bank loaded last.
		this.Categories = this.CategoriesByGroup[this.CurrentBank2];
		this.CategoryCount = this.Categories.Length;
		this.Tournaments = this.tournamentBanks[this.CurrentBank2];
		this.TournamentCount = this.GroupSizes[this.CurrentBank2];
		this.BuildDrawTables();
	}

	internal void LoadCategories(string path)
	{
		List<CategoryInfo> list = new List<CategoryInfo>();
		SaveStore ini = this.OpenIni(path, DataSlot.Categories);
		// Sections run from Category0 and stop at the first one without Type, so a gap in the
		// numbering ends the list; a null ini gives an empty Categories array.
		for (int i = 0; ini != null && ini.GetString("Category" + i, "Type", null) != null; i++)
		{
			string s = "Category" + i;
			CategoryInfo c = new CategoryInfo();
			c.Type = ini.GetString(s, "Type", null);
			c.Cup = ini.GetString(s, "Cup", null);
			c.Category2 = new CareerState(ini.GetString(s, "Title", c.Type));
			c.bvw = ParseEnum(ini, s, "Format", BankMode.None);
			// Any non-zero Junior value selects the Junior tour, which is also the first index of
			// Rankings written below.
			c.Tour = ini.GetInt(s, "Junior", 0) != 0 ? TourKind.Junior : TourKind.Senior;
			c.TypeRank = (Gender)ini.GetInt(s, "Rank", 1);
			c.Group = (sbyte)ini.GetInt(s, "Group", 0);
			c.NbSetRound = (sbyte)ini.GetInt(s, "NbSetRound", 2);
			// The final's set counts default to the round counts read just before, so those counts
			// must be read first.
			c.NbSetFinal = (sbyte)ini.GetInt(s, "NbSetFinal", c.NbSetRound);
			c.NbDoubleSet = (sbyte)ini.GetInt(s, "NbDoubleSet", 2);
			c.NbDoubleSetFinal = (sbyte)ini.GetInt(s, "NbDoubleSetFinal", c.NbDoubleSet);
			c.NbWildcard = (sbyte)ini.GetInt(s, "NbWildcard", 2);
			c.BestPlayer = (ushort)ini.GetInt(s, "BestPlayer", 0);
			c.Quota = (ushort)ini.GetInt(s, "Quota", 0);
			c.ZonePlayer = (sbyte)ini.GetInt(s, "ZonePlayer", -1);
			c.Presence = ini.GetFloat(s, "Presence", 1f);
			c.TotalPrize = ini.GetInt(s, "TotalPrize", 0);
			c.Stadium = (short)ini.GetInt(s, "Stadium", 0);
			c.StadiumIndoor = (short)ini.GetInt(s, "StadiumIndoor", c.Stadium);
			for (int k = 0; k < 2; k++)
			{
				c.Qualif[k].Draw = (short)ini.GetInt(s, k == 0 ? "QualifDraw" : "QualifDrawDouble", 0);
				c.Qualif[k].NbRound = (sbyte)ini.GetInt(s, k == 0 ? "QualifRound" : "QualifRoundDouble", 0);
				// Ranking points by round lost (0 = the winner, 7 = the first round), Rankings[tour][entry, race]
				// [main, qualifying] as LoadDrawState reads them (imported/.../TournamentData.cs:553-560): one list per
				// draw, the same for the entry ranking and the race.
				string[] points = (ini.GetString(s, k == 0 ? "Points" : "QualifPoints", null) ?? string.Empty).Split(',');
				// At most 9 entries are read, stopping at the first blank one. For "100,60,,5",
				// entries 0 and 1 get 100 and 60 and the loop stops at the third. Non-numeric text
				// makes short.Parse throw.
				for (int r = 0; r < points.Length && r < 9 && points[r].Trim().Length != 0; r++)
					c.Rankings[(int)c.Tour][0][k][r] = c.Rankings[(int)c.Tour][1][k][r] = short.Parse(points[r].Trim());
			}
			list.Add(c);
		}
		// The result becomes both the current Categories and this bank's cached copy.
		this.Categories = this.CategoriesByGroup[this.CurrentBank2] = list.ToArray();
		this.CategoryCount = this.Categories.Length;
	}

	// Loads the tournaments (and the countries) of the current bank; tour is the file (null: Ini/Tour.ATP.Ini),
	// first the number of the first tournament section.
	internal void LoadTournaments(string tour, int first)
	{
		SaveStore ini = this.OpenIni(tour ?? "Ini/Tour.ATP.Ini", DataSlot.Tournaments);
		// A missing file leaves the tournaments, countries and years unchanged.
		if (ini == null)
			return;
		this.LoadCountries(ini);
		this.firstYears[this.CurrentBank2] = ini.GetInt("Season", "FirstYear", 2000);
		// StartYear defaults to FirstYear, which itself defaults to 2000; LoadPlayers later uses
		// StartYear as a player's default first year.
		this.lastYears[this.CurrentBank2] = ini.GetInt("Season", "StartYear", this.firstYears[this.CurrentBank2]);
		List<Tournament> list = new List<Tournament>();
		// Reading starts at Tournament1 or later (Tournament0 is never read) and stops at the
		// first section without a Name.
		for (int i = Math.Max(first, 1); ini.GetString("Tournament" + i, "Name", null) != null; i++)
		{
			string s = "Tournament" + i;
			Tournament t = new Tournament();
			t.Name = ini.GetString(s, "Name", null);
			t.Cup = ini.GetString(s, "Cup", null);
			t.Sponsor = ini.GetString(s, "Sponsor", null);
			string category = ini.GetString(s, "Category", string.Empty);
			// Category names are matched case-insensitively. An unknown or empty name gives
			// FindIndex -1, which is raised to 0, the first category.
			t.Category = (byte)Math.Max(0, Array.FindIndex(this.Categories, c => string.Equals(c.Type, category, StringComparison.OrdinalIgnoreCase)));
			t.Country = (short)this.FindCountryId(ini.GetString(s, "Country", "FRA"), CodeScope.Auto, t.Name);
			t.Week = (sbyte)ini.GetInt(s, "Week", 1);
			t.Sets[0] = (byte)ini.GetInt(s, "NbWeek", 1);
			t.Sets[1] = t.Sets[0];
			t.Draw[0] = (short)ini.GetInt(s, "Draw", 32);
			t.Draw[1] = (short)ini.GetInt(s, "DrawDouble", 0);
			for (int k = 0; k < 2; k++)
			{
				int draw = t.Draw[k];
				sbyte rounds = 0;
				// The round count is the whole part of log2(draw): 32 gives 5, 48 also gives 5,
				// and a draw of 0 or 1 (the doubles default) gives 0.
				while (draw > 1) { draw >>= 1; rounds++; }
				t.NbRound[k] = rounds;
				t.QualifDraw[k] = (short)ini.GetInt(s, k == 0 ? "QualifDraw" : "QualifDrawDouble", -1);
				t.QualifSeeds[k] = (short)ini.GetInt(s, k == 0 ? "QualifSeeds" : "QualifSeedsDouble", 0);
			}
			t.Ground = (short)ini.GetInt(s, "Ground", 0);
			t.Stadium = (short)ini.GetInt(s, "Stadium", 0);
			t.Indoor = ini.GetBool(s, "Indoor", false);
			t.SurfaceSpeed = ini.GetFloat(s, "SurfaceSpeed", 0.5f);
			string currency = ini.GetString(s, "Currency", "$");
			// Only the first character of Currency is kept; an empty value falls back to '$'.
			t.Currency = currency.Length > 0 ? currency[0] : '$';
			// Gain[8] comes from the Prize key and Gain[0..7] from Gain0 to Gain7, so Gain needs
			// at least 9 entries.
			t.Gain[8] = ini.GetInt(s, "Prize", 0);
			for (int g = 0; g < 8; g++)
			{
				t.Gain[g] = ini.GetInt(s, "Gain" + g, 0);
				t.Prizes[g] = ini.GetInt(s, "Prize" + g, 0);
			}
			t.CountryPlayer = (short)ini.GetInt(s, "CountryPlayer", -1);
			t.BestPlayer = (short)ini.GetInt(s, "BestPlayer", -1);
			t.ZonePlayer = (sbyte)ini.GetInt(s, "ZonePlayer", -1);
			t.Frequency = (sbyte)ini.GetInt(s, "Frequency", 1);
			t.YearModulo = (sbyte)ini.GetInt(s, "YearModulo", 0);
			t.YearOffset = (short)ini.GetInt(s, "YearOffset", 0);
			t.Family = ini.GetString(s, "Family", null);
			t.LastSetTieBreak = ArrayUtil.chr<Handedness>(2, 2, true);
			list.Add(t);
		}
		// Sorted by week, then by category index. List.Sort is not stable, so tournaments with the
		// same week and category keep no guaranteed order.
		list.Sort((a, b) => a.Week != b.Week ? a.Week.CompareTo(b.Week) : a.Category.CompareTo(b.Category));
		Tournament[] tournaments = list.ToArray();
		// The chains are emptied first so that a reload doesn't add to links left from the
		// previous load.
		foreach (CategoryInfo c in this.Categories)
			c.Next = null;
		// The array is walked backwards and each tournament is pushed onto its category's chain
		// head. Each chain therefore runs in sorted order, earliest week first. Num is the index
		// in the sorted array.
		for (int i = tournaments.Length - 1; i >= 0; i--)
		{
			Tournament t = tournaments[i];
			t.Num = i;
			// Each draw gets one schedule per draw place, and at least one even when the draw is
			// 0.
			t.Summaries = new DrawSchedule[][] { ArrayUtil.chq<DrawSchedule>(Math.Max(1, (int)t.Draw[0]), true), ArrayUtil.chq<DrawSchedule>(Math.Max(1, (int)t.Draw[1]), true) };
			t.Next = this.Categories[t.Category].Next;
			this.Categories[t.Category].Next = t;
		}
		this.Tournaments = this.tournamentBanks[this.CurrentBank2] = tournaments;
		this.TournamentCount = this.GroupSizes[this.CurrentBank2] = tournaments.Length;
		this.CountryOffset = tournaments.Length;
	}

	// The countries of the [Countries] section: "Country<n>=Name;ISO3;ISO2;Zone".
	private void LoadCountries(SaveStore ini)
	{
		List<CountryInfo> list = new List<CountryInfo>();
		// There are three lookups, one each for name, ISO3 and ISO2, all keyed in lower case. A
		// key that repeats maps to the last country that used it.
		this.CountryLookup = new Dictionary<string, int>[] { new Dictionary<string, int>(), new Dictionary<string, int>(), new Dictionary<string, int>() };
		// Entries start at Country0 and end at the first gap in the numbering.
		for (int i = 0; ini.GetString("Countries", "Country" + i, null) != null; i++)
		{
			string[] parts = ini.GetString("Countries", "Country" + i, null).Split(';');
			CountryInfo info = new CountryInfo();
			info.OpponentName = parts[0].Trim();
			info.Zone = (sbyte)(parts.Length > 3 ? SaveStore.ParseInt(parts[3], 0) : 0);
			// A line with fewer than three fields registers only the keys it has.
			for (int k = 0; k < 3 && k < parts.Length; k++)
				this.CountryLookup[k][parts[k].Trim().ToLowerInvariant()] = i;
			list.Add(info);
		}
		this.countries = list.ToArray();
		this.CountryCount2 = this.countries.Length;
		this.Distances = new short[this.CountryCount2, this.CountryCount2];
		for (int a = 0; a < this.CountryCount2; a++)
			for (int b = 0; b < this.CountryCount2; b++)
				this.Distances[a, b] = (short)(a == b ? 0 : this.countries[a].Zone == this.countries[b].Zone ? 1000 : 8000);
	}

	// The players of the bank: "Player<n>" sections with Name, Country, Rank, BirthYear, Junior and the skills
	// (CPlayerBnk.SkillNames keys, 0 to 100).
	private void LoadPlayers(string path)
	{
		SaveStore ini = this.OpenIni(path, DataSlot.Players);
		List<n.CPlayerBnk> list = new List<n.CPlayerBnk>();
		// With no player marked Human, the first player (index 0) is taken.
		this.databaseHuman = 0;
		// Sections start at Player1 and end at the first one without a Name.
		for (int i = 1; ini != null && ini.GetString("Player" + i, "Name", null) != null; i++)
		{
			string s = "Player" + i;
			n.CPlayerBnk p = new n.CPlayerBnk();
			p.Name = ini.GetString(s, "Name", null);
			// TourNum is the 0-based list position, one less than the section number: Player1 gets
			// 0.
			p.TourNum = (short)list.Count;
			p.Country = (short)this.FindCountryId(ini.GetString(s, "Country", "FRA"), CodeScope.Auto, p.Name);
			// The default rank is the section number (Player3 gets rank 3), and start, best and
			// current rank all begin equal.
			p.StartRank = p.BestRank = p.Rank = (short)ini.GetInt(s, "Rank", list.Count + 1);
			p.Junior = ini.GetBool(s, "Junior", false);
			p.Calendar[2] = (short)ini.GetInt(s, "BirthYear", 1990);
			p.Calendar[3] = (short)ini.GetInt(s, "BirthDay", 0);
			// The FirstYear default is the StartYear that LoadTournaments stored for this bank, so
			// the tournaments must be loaded first.
			p.Calendar[4] = (short)ini.GetInt(s, "FirstYear", this.lastYears[this.CurrentBank2]);
			for (int k = 0; k < p.Skill.Length; k++)
				p.Skill[k] = p.BaseSkills[k] = p.Potential[k] = ini.GetFloat(s, n.CPlayerBnk.SkillNames[k], 50f);
			p.Strategy = ini.GetString(s, "Strategy", p.Strategy);
			// When several players are marked Human, the last one wins; its list index is stored.
			if (ini.GetBool(s, "Human", false))
				this.databaseHuman = list.Count;
			p.UpdateNames(true);
			list.Add(p);
		}
		// The whole player bank is replaced, and its size is recorded as this bank's player count.
		this.PlayerIds = list.ToArray();
		this.playerCounts[this.CurrentBank2] = this.PlayerIds.Length;
	}
}
