using System;
using System.Collections.Generic;
using UnityEngine;

// The career's state and helpers that the parts use and the first commit doesn't declare.
internal partial class TournamentData
{

	internal enum CoachSkill { Fees, Training, Travel }

	internal enum ck { cak, cal }

	// The stadiums of the database (Ini "Stadium" names): a name's index is its stadium id.
	internal class StadiumNames
	{
		internal string[] Names;

		internal int FindIndex(string name, int fallback, bool ignoreCase)
		{
			// The first match wins. With no match, fallback is returned as given, with no range
			// check.
			for (int i = 0; i < this.Names.Length; i++)
			{
				if (string.Equals(this.Names[i], name, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal))
					return i;
			}
			return fallback;
		}
	}

	internal static TourKind SortTour;

	internal partial class Calendar2
	{
		// The day of the year (0 to 364).
		internal int bxs
		{
			get { return this.Week * DaysPerWeek + this.DayOfWeek; }
		}
	}


	internal int DayPhase;

	internal ErrorState ErrorStatus;

	internal DrawPhase drawPhase;

	internal n.CPlayerBnk[] PlayerIds;

	internal n.CPlayerBnk[] SavedPlayerIds;

	internal Dictionary<string, int> rosterLookup;

	internal Tournament[][] tournamentBanks = new Tournament[2][];

	internal CountryState[][] dataStates = new CountryState[][] { new CountryState[3], new CountryState[3] };

	internal StadiumNames StadiumList;

	internal float[] SurfaceSpeeds = new float[520];

	internal CountryStatus cqi;

	// True while the tour's thread runs (RunTourLoop), false while it waits for the menu.
	internal bool cqf;

	// What the court's match belongs to: the tour, a loaded match (can) or a training match (cam).
	internal ClipSet cqj;

	internal DrawResults.be cmd;

	internal float coi;

	internal int csm = TournamentData.PeakAge;

	internal int csl = 38;

	internal float cny = 0.5f;

	private static readonly int[] SingleCategories = new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8 };

	private static readonly int[] DoubleCategories = new int[] { 9, 10, 11, 12, 13, 14, 15, 16, 17 };

	internal static float cli = 1f;

	internal static string[] cll = new string[] { "Easy", "Normal", "Hard", "Expert" };

	internal static BalanceConfig[] clq = new BalanceConfig[] { (BalanceConfig)19, (BalanceConfig)20, (BalanceConfig)21, (BalanceConfig)23 };

	internal static bool[] cmb = new bool[42];

	internal static float[] cur = new float[] { 0.5f, 1f, 1.5f };

	// The player bank record of a player (its database entry).
	internal n.CPlayerBnk sb(int player)
	{
		// A negative player gives null, so callers must check before dereferencing.
		return player < 0 ? null : this.PlayerIds[player];
	}

	// The player bank record of a squad's player.
	internal n.CPlayerBnk sf(int index, int squad)
	{
		int player = this.ResolveTourNum(index, squad);
		return player < 0 ? null : this.sb(player);
	}

	// Whether a training entry of the schedule can be done (a surface the coach center has).
	internal bool bdh(int slot, global::EventKind mode, short number)
	{
		// Any mode other than dqh passes; only dqh looks at the active squad's flag.
		return mode != global::EventKind.dqh || this.Squads[this.ActiveSquadIndex].HasFlag(CoachData.DecodeSkill(number));
	}

	// Posts a career event for the screens: written to the "WT_Event" section of the ini store, the last one first.
	// The callers choose which events the human players see (the player may be the human's partner, or no player).
	internal void PostEvent(EventKind2 kind, int tour, int sex, int player, float value, float value2, bool urgent)
	{
		int count = Telemetry.SaveStore.GetInt("WT_Event", "Count", 0, true);
		// Keys count up from e000 in posting order, so Count 7 gives "e007". Once Count reaches
		// MaxEvents, every new event overwrites the last key.
		string key = "e" + Mathf.Min(count, MaxEvents - 1).ToString("D3");
		Telemetry.SaveStore.SetString("WT_Event", key, string.Format("{0};{1};{2};{3};{4};{5};{6};{7}", (int)kind, tour, sex, player, value, value2, urgent ? 1 : 0, this.Calendar.Week));
		Telemetry.SaveStore.SetDouble("WT_Event", "Count", Mathf.Min(count + 1, MaxEvents));
	}

	// Moves a player's week history one week back (index 0 becomes the new week) and marks it done for the competition;
	// the competition's last result is cleared (LostRound -1) for the next entry.
	internal void ArchiveCareer(int player, bool archive, int kind)
	{
		// The oldest week's object is reset and reused as week 0, so the array keeps its instances
		// and its length. That week's data is lost.
		global::MatchState[] weeks = this.sb(player).CourtTiles[kind];
		global::MatchState last = weeks[weeks.Length - 1];
		for (int i = weeks.Length - 1; i > 0; i--)
			weeks[i] = weeks[i - 1];
		last.Reset();
		weeks[0] = last;
		this.GetPlayer(player).Compet[kind].CareerArchived = archive;
		this.GetPlayer(player).Compet[kind].LostRound = -1;
	}

	// Takes a player out of the tournament it is entered in.
	internal void ReleaseFromTournament(int player, bool keepPartner)
	{
		PlayerState state = this.GetPlayer(player);
		state.Seed = -1;
		for (int kind = 0; kind < 2; kind++)
		{
			state.Compet[kind].Playing = false;
			// The partner is released only for slot 1 and only when one is set. keepPartner leaves
			// the partner entered.
			if (!keepPartner && kind == 1 && state.Partner[0] != -1)
				this.GetPlayer(state.Partner[0]).Compet[kind].Playing = false;
		}
	}

	// A balance setting of the ini store ("Balance" section, the config's name), 1 when unset.
	private static float GetBalance(BalanceConfig config)
	{
		return Telemetry.SaveStore == null ? 1f : Telemetry.SaveStore.GetFloat("Balance", config.ToString(), 1f);
	}

	// A penalty on a player's morale: value out of max of it, times the balance setting.
	internal void AdjustPlayerStat(int player, float value, float max, BalanceConfig config)
	{
		PlayerState state = this.GetPlayer(player);
		// The cut is proportional to current morale: 80 with value 1 of max 4 at balance 1 drops
		// by 20 to 60. Clamping before the cast keeps the sbyte in 0..100.
		state.Morale = (sbyte)Mathf.Clamp(state.Morale - state.Morale * value / max * GetBalance(config), 0f, 100f);
	}

	// Counts a player's activity hours for the week (training, matches).
	internal void LogActivity(int player, EventKind kind, int hours)
	{
		PlayerState state = this.GetPlayer(player);
		if (kind == EventKind.Training)
			state.NbTrainingHour = (sbyte)Mathf.Clamp(state.NbTrainingHour + hours, 0, 127);
		if (state.Human && kind != EventKind.None)
			this.LogEvent(global::EventKind.dqg, (int)kind, hours);
	}

	// Rests a player some days: fatigue goes down (10 a day, 5 when not a full rest).
	internal void RestPlayer(PlayerState player, int days, bool full)
	{
		if (days > 0)
			player.Fatigue = (sbyte)Mathf.Max(0, player.Fatigue - days * (full ? 10 : 5));
	}

	// The cost of travelling from the player's location to a tournament's country.
	internal float GetTravelCost(PlayerState player, bool withCoach, int tournament)
	{
		if (tournament < 0 || this.Distances == null)
			return 0f;
		// Out-of-range location and country ids are clamped to the table's edge, not rejected.
		int from = Mathf.Clamp(player.CurrentLocation, 0, this.Distances.GetLength(0) - 1);
		int to = Mathf.Clamp(this.Tournaments[tournament].Country, 0, this.Distances.GetLength(1) - 1);
		float cost = this.Distances[from, to] * this.TravelScale;
		return withCoach ? cost * 2f : cost;
	}

	// How comfortable the player's travel is, 0 to 1 (the squad's plane class).
	internal float GetTravelComfort(PlayerState player, int planeClass, float scale)
	{
		if (planeClass < 0)
			planeClass = player.Human ? this.GetTourDraw(player).PlaneClass : 2;
		return Mathf.Clamp01(planeClass / 4f * scale);
	}

	// Morale goes up by amount (times the balance setting), not past cap.
	internal void RaiseMorale(int player, float amount, float cap, BalanceConfig config)
	{
		PlayerState state = this.GetPlayer(player);
		// Morale already at or above cap is left as it is, not lowered.
		if (state.Morale < cap)
			state.Morale = (sbyte)Mathf.Min(cap, state.Morale + amount * GetBalance(config));
	}

	// Morale goes down by amount (times the balance setting), not under floor.
	internal void LowerMorale(int player, float amount, float floor, BalanceConfig config)
	{
		PlayerState state = this.GetPlayer(player);
		if (state.Morale > floor)
			state.Morale = (sbyte)Mathf.Max(floor, state.Morale - amount * GetBalance(config));
	}

	// Clears a player's pending entry request.
	internal void ClearPending(int player, bool keepFlag)
	{
		if (this.pendingSlots != null && player < this.pendingSlots.Length)
			this.pendingSlots[player] = -1;
		if (!keepFlag)
			this.GetPlayer(player).Compet[0].DisplayFlag = false;
	}

	// Fills Players with a player's results of a year, its last week first (WritePalmares turns them back into
	// weeks 0-51 and reads a tournament's result at week Week + Sets - 2, Assembly-CSharp/TournamentData.cs:136-141,
	// 173-175). The results are kept weeks back (CourtTiles, the last 52 weeks): week w of the year is WeekSlot - 2 - w
	// weeks back, one more once archived ahead, WeekSlot 52 being the last year's (GetNextRoundIndex, CGame.cs:397-405).
	internal void LoadHistory(int player, int year, int slot)
	{
		global::MatchState[] weeks = this.sb(player).CourtTiles[slot];
		int slotYear = this.Calendar.YearIndex - (this.Calendar.WeekSlot != this.Calendar.Week ? 1 : 0);
		// With year equal to slotYear, WeekSlot 52 and no archive, first is -1. Week 0 then finds
		// nothing and stays reset, while week 1 reads weeks[0].
		int first = (slotYear - year) * 52 + this.Calendar.WeekSlot - 53 + (this.GetPlayer(player).Compet[slot].CareerArchived ? 1 : 0);
		for (int week = 0; week < 52; week++)
		{
			global::MatchState target = this.Players[week];
			// Each target is reset first, so weeks outside the kept history read as empty results.
			target.Reset();
			if (first + week >= 0 && first + week < weeks.Length)
				target.CopyFrom(weeks[first + week]);
		}
	}

	// A coach's skill level (1 to 5) in a field.
	internal int GetSkillLevel(n.CPlayerBnk coach, PriceBand band, CoachSkill skill)
	{
		// Skill 0-19 gives 1, 45 gives 3, and 80 or more gives 5.
		return 1 + Mathf.Clamp((int)(coach.Skill[(int)skill] / 20f), 0, 4);
	}

	// The weekly cost of the coach center for a player.
	internal float GetCoachCenterCost(PlayerState player, bool week, int days)
	{
		float cost = this.basePayment * this.SalaryScale;
		// A negative day count means a full week. With week false the days are ignored.
		if (days < 0)
			days = DaysPerWeek;
		return week ? cost * days / DaysPerWeek : cost;
	}

	// The training rating of a surface (0 to scale).
	internal float GetSurfaceRating(int surface, float[] weights, float scale)
	{
		if (weights == null || surface < 0 || surface >= weights.Length)
			return scale * 0.5f;
		return weights[surface] * scale;
	}

	// Tells the screens that the draw mode changed ("WT_Intern" ModeEvent).
	internal void NotifyMode(ModeEvent mode)
	{
		Telemetry.SaveStore.SetDouble("WT_Intern", "ModeEvent", (int)mode);
	}

	// Whether the human players played their matches of the week: None while a human's match waits to be played
	// (PlayWeek stopped at it, GetPendingMatch).
	internal ModeResult CheckWeekPlayed(bool silent)
	{
		return this.GetPendingMatch() != null ? ModeResult.None : ModeResult.Played;
	}

	// Shows a message to the player ("WT_Intern" Message, for the menu).
	internal void ShowMessage(string key, bool modal)
	{
		Telemetry.SaveStore.SetString("WT_Intern", "Message", key);
		Telemetry.SaveStore.SetBool("WT_Intern", "MessageModal", modal);
		Debug.Log("WT message: " + key);
	}
}
