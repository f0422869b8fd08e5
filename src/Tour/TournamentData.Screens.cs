using UnityEngine;

// Helpers of the week, the screens and the player bank that the parts call and nothing declares.
internal partial class TournamentData
{
	private static readonly int[] ShotSkills = new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17 };

	private static readonly int[] PhysicalSkills = new int[] { 19, 20, 21, 22, 23 };

	private static readonly int[] MentalSkills = new int[] { 27, 28, 29, 30, 31, 32, 33, 34, 35 };

	// Average of some skills of a player, each scaled by the reference level of the era (skills) when given.
	private static float AverageSkill(n.CPlayerBnk player, int[] indexes, float[] reference)
	{
		// With a reference of 80, a skill of 60 counts as 75. A missing reference, or one of 0 or
		// below, leaves the raw skill.
		float total = 0f;
		foreach (int i in indexes)
			total += (reference != null && reference[i] > 0f) ? player.Skill[i] * 100f / reference[i] : player.Skill[i];
		return total / indexes.Length;
	}

	// The shot score of a player (0 to 100).
	internal float zq(n.CPlayerBnk player, int mode, float[] reference, float bonus, float[] weights, bool full, int side)
	{
		// The bonus is added after the average, so the reference never scales it.
		return AverageSkill(player, ShotSkills, reference) + bonus;
	}

	// The physical score of a player (0 to 100).
	internal float zp(n.CPlayerBnk player, int mode, float[] reference)
	{
		return AverageSkill(player, PhysicalSkills, reference);
	}

	// The mental score of a player (0 to 100), times factor when one is given.
	internal float zt(n.CPlayerBnk player, int mode, float[] reference, float factor, n.CPlayerBnk opponent, n.CPlayerBnk partner, float pressure, int side)
	{
		float score = AverageSkill(player, MentalSkills, reference);
		// A partner weighs as much as the player: 60 and 80 give 70.
		if (partner != null)
			score = (score + AverageSkill(partner, MentalSkills, reference)) * 0.5f;
		// A factor of 0 counts as 1. Pressure is in percent, so 20 multiplies by 0.8, and 100 or
		// more gives 0 or less.
		return score * (factor != 0f ? factor : 1f) * (1f - pressure * 0.01f);
	}

	// The reference skill levels of a year: the average of every player of the bank, times scale / 2.
	internal void bgd(int year, float[] skills, float scale)
	{
		// Cleared first because the loop below only adds into it.
		System.Array.Clear(skills, 0, skills.Length);
		int count = 0;
		for (int i = 0; i < this.ActiveCount; i++)
		{
			n.CPlayerBnk player = this.sb(i);
			if (player == null)
				continue;
			// Bounded by both lengths, so a player with more or fewer skills than skills holds
			// never reads or writes past either array.
			for (int j = 0; j < player.Skill.Length && j < skills.Length; j++)
				skills[j] += player.Skill[j];
			count++;
		}
		for (int j = 0; j < skills.Length; j++)
			skills[j] = count == 0 ? 50f : skills[j] / count * scale * 0.5f;
	}

	// Keeps a human player's skills within the caps of its coach's training (CoachData.PlayerState.Skills).
	internal void so(int player)
	{
		PlayerState state = this.GetPlayer(player);
		if (state == null || !state.Human)
			return;
		float[] caps = this.GetTourDraw(state).Skills;
		float[] skills = this.sb(player).Skill;
		for (int i = 0; i < skills.Length; i++)
		{
			// A cap of 0 or below means no cap. A cap only lowers a skill and never raises it.
			// caps must be at least as long as skills.
			if (caps[i] > 0f)
				skills[i] = Mathf.Min(skills[i], caps[i]);
		}
	}

	// Gives a player a rank for a year that has none: its best rank.
	internal void sy(n.CPlayerBnk player, bool precise, int year)
	{
		// The year is counted from Calendar[4]. A year outside RankPerYear, or no RankPerYear,
		// changes nothing.
		int index = year - player.Calendar[4];
		if (player.RankPerYear != null && index >= 0 && index < player.RankPerYear.Length)
			player.RankPerYear[index] = player.BestRank;
	}

	// Whether a player bank record is the database's own (not edited by the player): its best rank is kept.
	internal bool ry(n.CPlayerBnk player)
	{
		return player.TourNum >= 0 && this.GetPlayer(player.TourNum) != null && this.GetPlayer(player.TourNum).Human;
	}

	// Whether a player can play on the tour (not retired, not off for the year).
	internal bool rz(n.CPlayerBnk player)
	{
		PlayerState state = this.GetPlayer(player.TourNum);
		// A TourNum with no PlayerState gives false.
		return state != null && !state.YearOff && !state.Incapacitated;
	}

	// Marks a player bank record as changed (its ranks are recomputed on the next save).
	internal static void sv(n.CPlayerBnk player, bool force, float rank)
	{
		player.IsDirty = true;
		// Without force, a negative rank leaves Rank as it is. With force, it becomes 0. The short
		// cast drops the fraction, so 12.7 gives 12.
		if (force || rank >= 0f)
			player.Rank = (short)Mathf.Max(0f, rank);
	}

	// Whether a player is already busy this week (entered in a tournament).
	internal bool bfc(int player, bool thisWeek, bool countQualif)
	{
		PlayerState state = this.GetPlayer(player);
		// A Seed of -1 means the player is entered nowhere. When thisWeek is false the answer is
		// always false. Without countQualif, an entry won through qualifying does not count.
		return thisWeek && state.Seed != -1 && (countQualif || !state.Compet[0].Qualified);
	}

	// Marks the career changed after a screen edited it, and saves it when asked.
	internal void bam(string screen, bool save, int player)
	{
		this.NeedsSave = true;
		Telemetry.SaveStore.SetString("WT_Intern", "LastScreen", screen);
		// NeedsSave and LastScreen are set even when no file is written.
		if (save && (GameConfig.IsEnabled || !CGameSys.m_Trial))
			this.SaveToFile("WT_Current.Sav", SaveMode.Quick);
	}

	// Writes a tournament of the week (-1: none), as a player of the squad (-1: none) sees it, into a section.
	internal void bcm(int tournament, int player, string section, bool full)
	{
		// BnkNum is written even for -1, so a reader of the section sees that no tournament is
		// set.
		Telemetry.SaveStore.SetDouble(section, "BnkNum", tournament);
		if (tournament < 0)
			return;
		Tournament tour = this.SelectBank(tournament);
		Telemetry.SaveStore.SetString(section, "TrnName", tour.Name);
		Telemetry.SaveStore.SetDouble(section, "Week", tour.Week);
		Telemetry.SaveStore.SetDouble(section, "Prize", tour.GetPrizeMoney());
		Telemetry.SaveStore.SetDouble(section, "Entered", player >= 0 && this.GetPlayerAt(player, -1).Seed == tournament ? 1 : 0);
	}

	// Whether a player entered a tournament through its qualifying.
	internal bool bck(int tournament, int player, int kind)
	{
		PlayerState state = this.GetPlayer(player);
		return state.Seed == tournament && state.Compet[kind].Qualified;
	}

	// Records a result of a human player's season in its squad's goals.
	internal void bdo(int player, ResultKind result)
	{
		CoachData squad = this.Squads[this.GetPlayer(player).CoachNum];
		// Every goal in the player's slot is set. If none matches, nothing changes.
		foreach (CoachData.TeamGoal goal in squad.Goals)
		{
			if (goal.Slot == player)
				goal.Result = result;
		}
	}

	// Builds the ranking order (ActiveOrderIndices) of a tour's competition.
	internal void bau(TourKind kind, int start, int compet, int period, int limit)
	{
		int count = limit < 0 ? this.EntryLimit : Mathf.Min(limit, this.EntryLimit);
		// The array only grows and is reused. Entries at n and past it are left from earlier
		// calls.
		if (this.ActiveOrderIndices == null || this.ActiveOrderIndices.Length < count)
			this.ActiveOrderIndices = new short[count];
		int n = 0;
		// The loop runs from start up to count, so start skips entries rather than shifting the
		// window.
		for (int i = start; i < count; i++)
		{
			short player = this.ActiveIndices[i];
			if (player >= 0 && this.GetPlayer(player).Compet[compet].Rank[(int)kind][period].Pos >= 0)
				this.ActiveOrderIndices[n++] = player;
		}
		// Array.Sort is not stable, so players with equal Pos may come out in either order.
		System.Array.Sort(this.ActiveOrderIndices, 0, n, System.Collections.Generic.Comparer<short>.Create((a, b) => this.GetPlayer(a).Compet[compet].Rank[(int)kind][period].Pos.CompareTo(this.GetPlayer(b).Compet[compet].Rank[(int)kind][period].Pos)));
		this.ActiveOrderCount = n;
	}

	// Names a doubles team (the pair's slot).
	internal void bca(int first, int second, string name, TourKind tour)
	{
		int slot = this.FindSlot(tour, first, second);
		// A slot that is not found, or lies outside NamedItems, is ignored.
		if (slot >= 0 && NamedItems != null && slot < NamedItems.Length)
			NamedItems[slot].Name = name;
	}

	// The index in players (PlayerSlot) of the player at a rank of a tour, or -1. players lists the tour's ranked
	// players (not excluded) in ranking order; LoadPlayerName reads the player from it.
	internal int bbx(int[] exclude, int rank, int compet, TourKind tour, ck order, float[] weights)
	{
		if (this.players == null || this.players.Length < MaxSlots)
			this.players = ArrayUtil.chq<PlayerSlot>(MaxSlots, true);
		this.playerSlotCount = 0;
		for (int pos = 0; pos < MaxSlots; pos++)
		{
			int player = this.DrawResultsTable[0][pos].Grid[(int)tour][compet < 0 ? 0 : compet][0];
			if (player < 0 || (exclude != null && System.Array.IndexOf(exclude, player) >= 0))
				continue;
			this.players[this.playerSlotCount].Player = (short)player;
			this.players[this.playerSlotCount++].Seed4 = pos;
		}
		for (int i = 0; i < this.playerSlotCount; i++)
		{
			PlayerState state = this.GetPlayer(this.players[i].Player);
			// Only period 0 ranks are compared. The result is an index into players, not a player
			// number.
			if (state != null && state.Compet[compet < 0 ? 0 : compet].Rank[(int)tour][0].Pos == rank)
				return i;
		}
		return -1;
	}

	// Takes the parsed result of a simulated match as the match's result.
	internal void ApplyResult(MatchResult result, bool retired)
	{
		// A tie in sets goes to side 0.
		result.Winner = (sbyte)(this.SetWins[0] >= this.SetWins[1] ? 0 : 1);
		result.Retired = retired;
	}

	// Moves a Davis tie to its next round when every match of the round has a winner.
	internal bool TryAdvanceDavisRound(int tour, int sex)
	{
		Bracket2 draw = this.Brackets[sex];
		if (draw.Round >= draw.NbRound)
			return false;
		// RoundMatchNb[r] to RoundMatchNb[r + 1] are the matches of round r, so RoundMatchNb needs
		// NbRound + 1 entries.
		for (int i = draw.RoundMatchNb[draw.Round]; i < draw.RoundMatchNb[draw.Round + 1]; i++)
		{
			if (draw.Match[i].Winner == -1)
				return false;
		}
		draw.Round++;
		return true;
	}

	// A stadium of the database.
	internal NamedItem GetStadium(int index)
	{
		return NamedItems[index];
	}

	// Whether a player of a quick match may get the next point's bonus.
	internal bool IsEligible(ChampionEntry entry, int doubles, int selection, float rain, float factor, bool already)
	{
		// already skips the energy test, and a negative selection skips the mood test. With rain
		// 0.3 and factor 1, energy must be above 30.
		return entry.cdx != null && (already || entry.Energy * factor > rain * 100f) && (selection < 0 || entry.Mood >= 0);
	}

	// Adds to a quick-match player's statistics.
	internal void AddToStat(float[] stats, float value)
	{
		for (int i = 0; i < stats.Length; i++)
			stats[i] += value;
	}

	// Takes a quick-match player's statistics into its form.
	internal void RefreshChampion(ChampionEntry entry)
	{
		// A Stats[0] of 0 gives form 1. A Stats[0] of 0.7 is held at 1.5.
		entry.Form = Mathf.Clamp(1f + entry.Stats[0], 0.5f, 1.5f);
	}

	// The career side of a saved match: its label, the save header, the calendar and the result so far.
	internal bool SaveMatch(SaveStream stream)
	{
		// LoadMatch reads the same four parts in this order, so a change to one side must change
		// the other.
		stream.dus(SyncTag);
		this.CurrentSave.Save(stream, -1);
		this.Calendar.Write(stream);
		this.CurrentResult.Write(stream);
		return true;
	}

	internal bool LoadMatch(SaveStream stream, string path, bool useWtaFolder)
	{
		if (stream.dua() != SyncTag)
		{
			Debug.LogWarningFormat("Warning: file '{0}' is not a match file !!\n", new object[] { path });
			return false;
		}
		// The header is read with the version of the save already loaded.
		this.CurrentSave.Load(stream, this.CurrentSave.GetVersion());
		this.Calendar.Load(stream, 0);
		this.CurrentResult.Load(stream, 0);
		return true;
	}
}
