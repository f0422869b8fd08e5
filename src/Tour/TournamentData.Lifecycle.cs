/*
 * Builds and persists a whole tennis career: the constructor allocates every table, StartNew fills
 * the player states from the loaded database bank, SaveToFile writes a chain of numbered chunks,
 * and Load reads them back in the same order through ReadBody. The header and per-year CRC chunks
 * come first. Load leaves the stream at the calendar chunk for ReadBody. Each later chunk's
 * version number is handed to the matching Load call. Any change to what is written, or its order,
 * must be made in both SaveToFile and ReadBody, or NextChunk will throw on the next load.
 */
using System;
using UnityEngine;

// Creating a career (StartNew), saving it (SaveToFile) and loading it back (Load through LoadSaveFile).
internal partial class TournamentData
{
	// The build date a save records (DrawResults.Checksum).
	internal const uint BuildDate = 20210603u;

	/// <summary>
	/// Consecutive chunk ids, written in this order. NextChunk rejects a chunk whose id differs
	/// from the one expected next.
	/// </summary>
	private const ushort HeaderChunk = 18688, CrcChunk = 18689, CalendarChunk = 18690, PlayerChunk = 18691, BankChunk = 18692, SquadChunk = 18693, InternChunk = 18694, DrawChunk = 18695, BracketChunk = 18696, HistoryChunk = 18697;

	internal bool IsLocked;

	internal TournamentData()
	{
		// Every table is allocated up front, so later code can index it without null checks. Slots
		// meaning "none" are filled with -1 (MatchIds, pendingSlots), BlendTable starts at 1 for
		// each entry, and seedMap starts as the identity (seedMap[i] == i).
		this.TourVersion = new int[] { 2, 2 };
		this.GroupSizes = new int[2];
		this.firstYears = new int[2];
		this.lastYears = new int[2];
		this.playerCounts = new int[2];
		this.CategoriesByGroup = new CategoryInfo[2][];
		this.SaveChecks = new DrawRound[][] { new DrawRound[3], new DrawRound[3] };
		this.DavisRounds = new int[2, 2];
		this.recentSavePaths = new string[8];
		this.CrcCache = new ArchiveStream[MaxSaveYear];
		this.archiveMasks = new ulong[][] { new ulong[MaxSaveYear], new ulong[MaxSaveYear] };
		this.TourNames = new string[] { "ATP", "WTA" };
		this.scratchBrackets = ArrayUtil.chq<Bracket>(2, true);
		foreach (Bracket bracket in this.scratchBrackets)
			bracket.Reset();
		this.tournamentCrcs = new ulong[MaxSaveYear];
		this.CurrentSave = new DrawResults();
		this.CurrentSave.Reset();
		this.Calendar = new Calendar2();
		this.Season = new CalendarEntry();
		this.ModeState = new CompetitionOptions();
		this.CurrentDraw = new DrawState();
		this.Brackets = new Bracket2[] { new Bracket2(), new Bracket2() };
		foreach (Bracket2 draw in this.Brackets)
			foreach (Bracket2.Placement team in draw.Team)
				team.Reset();
		this.Brackets2 = new Bracket[BracketSize][];
		for (int i = 0; i < BracketSize; i++)
		{
			this.Brackets2[i] = ArrayUtil.chq<Bracket>(2, true);
			foreach (Bracket bracket in this.Brackets2[i])
				bracket.Reset();
		}
		this.Interns = ArrayUtil.chq<Intern>(16, true);
		this.Squads = new CoachData[] { new CoachData() };
		this.MatchIds = new int[BracketSize];
		ArrayUtil.Fill<int>(this.MatchIds, -1, -1);
		this.Players = ArrayUtil.chq<global::MatchState>(52, true);
		this.Config = new ChampionList();
		this.Modifiers = ArrayUtil.chq<ChampionEntry>(4, true);
		this.CurrentResult = new MatchResult();
		this.SetWins = new int[2];
		this.Offers = ArrayUtil.chq<PlayerRecord>(81, true);
		this.BracketsByPlayer = ArrayUtil.chr<Bracket>(BracketSize, 2);
		this.DrawResultsTable = ArrayUtil.chr<BracketSlot>(8, MaxSlots);
		this.drawsByYear = new PairSlot[MaxSaveYear][];
		this.PlayerAssignments = new int[2][];
		this.Matches = new MatchBuffer[][] { ArrayUtil.chq<MatchBuffer>(MaxSaveYear, true), ArrayUtil.chq<MatchBuffer>(MaxSaveYear, true) };
		this.SortBuffer = new int[MaxSlots];
		this.Momentum = new float[2, 2];
		this.Pressure = new float[2, 2];
		this.AttackRates = new float[2];
		this.DefenseRates = new float[2];
		this.LastRatio = new float[2];
		this.PendingGoals = new int[2];
		this.BlendTable = new float[2, 43];
		for (int i = 0; i < 43; i++)
			this.BlendTable[0, i] = this.BlendTable[1, i] = 1f;
		this.ReputationParams = new float[] { 0.5f, 1f, 1f, 1f, 1f, 1f, 1f };
		this.DrawCursors = new int[][][] { new int[][] { new int[BracketSize], new int[BracketSize] }, new int[][] { new int[BracketSize], new int[BracketSize] } };
		this.pendingSlots = new int[MaxSlots];
		ArrayUtil.Fill<int>(this.pendingSlots, -1, -1);
		this.charMap = new char[0];
		this.nameAliases = new string[0];
		this.eventCounters = new int[2];
		this.Sponsors = new Sponsor[0];
		this.Objectives = new Objective[0];
		this.ClubLevels = new sbyte[520];
		this.GroundWeights = new float[520];
		this.seedMap = new int[520];
		for (int i = 0; i < this.seedMap.Length; i++)
			this.seedMap[i] = i;
		this.DrawSlots = new DrawSlot[][] { ArrayUtil.chq<DrawSlot>(MaxSlots, true), ArrayUtil.chq<DrawSlot>(MaxSlots, true) };
	}

	// Makes the database of the current tour ready (loaded once).
	internal void Prepare()
	{
		this.InitConfig();
		// The database is loaded only while the current bank's slot is still null, so calling
		// Prepare again (as StartNew and Load do) does not reload it.
		if (this.tournamentBanks[this.CurrentBank2] == null)
			this.LoadDatabase(this.m_WTA, true, "Ini/Players.ATP.Ini", "Ini/Tour.ATP.Ini", 2, false);
	}

	// A new career from the database: every player of the bank on the tour (the one marked Human is the
	// player's), the calendar at the first week of the database's start year.
	internal void StartNew(ModeEvent mode)
	{
		this.Prepare();
		// One PlayerState per database entry, at the same index, so Players2[i] and PlayerIds[i]
		// describe the same player.
		int count = this.PlayerIds.Length;
		this.Players2 = new PlayerState[count];
		for (int i = 0; i < count; i++)
		{
			n.CPlayerBnk bank = this.PlayerIds[i];
			PlayerState player = new PlayerState();
			player.TourNum = (short)i;
			player.Seed = -1;
			player.Partner[0] = player.Partner[1] = -1;
			player.Morale = 50;
			player.Confidence = 0.5f;
			player.Active = true;
			player.CurrentLocation = bank.Country;
			for (int k = 0; k < 2; k++)
			{
				player.BestRank[k] = bank.BestRank;
				player.Compet[k].Placing = -1;
				player.Compet[k].LostRound = -1;
				player.Compet[k].Seed = -1;
				// Every rank slot starts at -1 (unranked). Then only slot 0 of the junior or
				// senior row is set from the database. Its rank is 1-based and Pos is 0-based:
				// rank 1 gives Pos 0.
				foreach (PlayerRank[] ranks in player.Compet[k].Rank)
					foreach (PlayerRank unranked in ranks)
						unranked.Pos = unranked.Index = -1;
				player.Compet[k].Rank[(int)(bank.Junior ? TourKind.Junior : TourKind.Senior)][0].Pos = (short)(bank.Rank - 1);
			}
			this.Players2[i] = player;
		}
		// Clamped so that a human index past the bank's end still names an existing player, e.g.
		// 250 with 200 players gives 199.
		int human = Mathf.Clamp(this.databaseHuman, 0, count - 1);
		// IndexPlayers reads Players2, so it must run after the loop above has filled it.
		this.IndexPlayers();
		CoachData squad = this.Squads[0];
		squad.Reset(0, false, true);
		squad.NbPlayers = squad.NbActivePlayers = 1;
		this.PlayerCount = squad.NbPlayers;
		squad.Players[0].Reset();
		squad.Players[0].TourNum = human;
		squad.Players[0].ChemistryC = squad.Players[0].RebookWeek = -1;
		squad.Players[0].Sponsor = squad.Players[0].Objective = -1;
		this.Players2[human].Human = true;
		this.Players2[human].Fitness = 0;
		this.ActiveSquadIndex = 0;
		this.Calendar = new Calendar2();
		this.Calendar.StartYear = this.lastYears[this.CurrentBank2];
		this.Calendar.Week = 1;
		this.Calendar.UpdateWeekSlot();
		this.Season = new CalendarEntry();
		this.CurrentSave.Reset();
		this.IsLocked = false;
		this.NeedsSave = true;
		this.NotifyMode(mode);
	}

	private void FillSaveHeader()
	{
		DrawResults save = this.CurrentSave;
		save.Label = saveLabel;
		// With an empty squad there is no human, and the header's name is left empty.
		int human = this.Squads[0].NbPlayers > 0 ? this.Squads[0].Players[0].TourNum : -1;
		save.Name = human >= 0 ? this.sb(human).Name : string.Empty;
		save.ShortName = this.m_WTA ? "WTA" : "ATP";
		save.Wta = this.m_WTA;
		save.Week = (sbyte)this.Calendar.Week;
		save.Day = (sbyte)this.Calendar.DayOfWeek;
		save.RankingPoints = (short)this.TournamentCount;
		save.EndBank = (short)this.PlayerIds.Length;
		// The lock is stored as FirstRound: -1 is locked and 0 is unlocked, the same encoding
		// SetLocked uses.
		save.FirstRound = (short)(this.IsLocked ? -1 : 0);
		save.Capacity = (short)this.ActiveCount;
		save.FirstYear = (short)this.Calendar.StartYear;
		// BaseYear is the year now in play. SaveToFile derives from it how many per-year CRCs are
		// real.
		save.BaseYear = (short)(this.Calendar.StartYear + this.Calendar.YearIndex);
		save.MaxPlayer = (short)this.PlayerCount;
		save.MaxYear = (short)MaxSaveYear;
		save.StartSlot = (short)this.Calendar.YearIndex;
		save.EndSlot = (short)this.TourVersion[this.CurrentBank2];
		save.Time = DateTime.Now;
		save.Checksum = BuildDate;
		save.Options.CopyFrom(this.ModeState);
		save.GameMode = this.cmd;
	}

	// Saves the career: the header and the per-year database CRCs that LoadSaveFile checks, then its records.
	internal bool SaveToFile(string path, SaveMode mode)
	{
		SaveStream stream = SaveStream.Create(path);
		if (stream == null)
		{
			Debug.LogWarningFormat("Warning: can't create Savefile '{0}'\n", new object[] { path });
			return false;
		}
		this.FillSaveHeader();
		// The header chunk's version is the one the header object reports. Its contents come from
		// FillSaveHeader just above, so the saved header matches the career at the moment of
		// saving.
		stream.WriteChunkHeader(HeaderChunk, this.CurrentSave.GetVersion());
		this.CurrentSave.Save(stream, -1);
		stream.WriteChunkHeader(CrcChunk, 0);
		// Example: FirstYear 2026 and BaseYear 2028 give years = 3. CRCs are written for 2026,
		// 2027 and 2028, and zeros fill the rest of the MaxSaveYear slots, so the chunk always has
		// the same length.
		int years = this.CurrentSave.BaseYear - this.CurrentSave.FirstYear + 1;
		for (int i = 0; i < MaxSaveYear; i++)
			stream.WriteUInt64(i < years ? this.ComputeCrc(this.CurrentSave.FirstYear + i, this.CurrentSave.FirstYear + i, false, this.CurrentBank2) : 0UL);
		stream.WriteChunkHeader(CalendarChunk, 1);
		this.Calendar.Write(stream);
		this.Season.Write(stream);
		this.ModeState.Write(stream);
		stream.WriteChunkHeader(PlayerChunk, 1);
		// Only the player chunk stores a count, because ReadBody builds a new array from it. The
		// chunks after it store none, so they read back only into arrays of the same length as
		// when saved: the database bank, Squads, Interns, Brackets and Brackets2.
		stream.duj(this.Players2.Length);
		foreach (PlayerState player in this.Players2)
			player.WriteTo(stream);
		stream.WriteChunkHeader(BankChunk, n.CPlayerBnk.SaveVersion());
		foreach (n.CPlayerBnk player in this.PlayerIds)
			player.Save(stream, true);
		stream.WriteChunkHeader(SquadChunk, 6);
		foreach (CoachData squad in this.Squads)
			squad.Write(stream);
		stream.WriteChunkHeader(InternChunk, 0);
		foreach (Intern intern in this.Interns)
			intern.Save(stream);
		stream.WriteChunkHeader(DrawChunk, 1);
		foreach (Bracket2 draw in this.Brackets)
			draw.Write(stream);
		stream.WriteChunkHeader(BracketChunk, 3);
		foreach (Bracket[] brackets in this.Brackets2)
			foreach (Bracket bracket in brackets)
				bracket.Write(stream);
		// Each player's weekly results (the rankings and the palmares are made from them).
		stream.WriteChunkHeader(HistoryChunk, 0);
		foreach (n.CPlayerBnk player in this.PlayerIds)
			foreach (global::MatchState[] weeks in player.CourtTiles)
				foreach (global::MatchState week in weeks)
					week.WriteTo(stream);
		stream.Close();
		// Quick saves stay out of the recent list, and this is how Load's temporary backup avoids
		// being listed.
		if (mode != SaveMode.Quick)
			this.AddRecentPath(path, this.m_WTA);
		return true;
	}

	private static int NextChunk(SaveStream stream, ushort expected)
	{
		ushort id;
		int length, version;
		// The chunk length is read but not used. A failed read or an unexpected id throws, and
		// Load catches the exception to fall back.
		if (!stream.ReadChunkHeader(out id, out length, out version) || id != expected)
			throw new System.IO.InvalidDataException("chunk " + expected + " missing");
		return version;
	}

	// Loads a saved career; a refused or broken save leaves the career as it was, or starts a new one when asked.
	internal bool Load(string path, bool startNewIfRefused)
	{
		// Prepare first, because ReadBody fills the existing database bank entries and the backup
		// save needs them.
		this.Prepare();
		// The career in play, kept aside to be read back when this save turns out damaged.
		string kept = SaveStream.ChangeExtension(path, "Bak");
		// No backup is made when a refusal should start a new career anyway, when there is no
		// career yet, or when writing the backup fails. Then kept is null and nothing can be
		// restored.
		if (startNewIfRefused || this.Players2 == null || !this.SaveToFile(kept, SaveMode.Quick))
			kept = null;
		// Cleared so that a refused save which is not locked does not inherit a previous lock.
		this.IsLocked = false;
		SaveStream stream = this.LoadSaveFile(path, this.CurrentSave, -1, false);
		bool loaded = false;
		if (stream != null)
		{
			try
			{
				// ReadBody may have overwritten part of the career before it throws, which is why
				// the backup is read back in full below.
				this.ReadBody(stream);
				loaded = true;
			}
			catch (Exception e)
			{
				Debug.LogWarningFormat("Warning: Savefile '{0}' is damaged ({1})\n", new object[] { path, e.Message });
			}
			stream.Close();
			if (!loaded && kept != null)
			{
				stream = this.LoadSaveFile(kept, this.CurrentSave, -1, false);
				this.ReadBody(stream);
				stream.Close();
			}
		}
		else
		{
			// A refused save still reports its lock, but only when the header carries this
			// program's label.
			this.IsLocked = this.CurrentSave.Label == saveLabel && this.Locked(this.CurrentSave);
		}
		if (kept != null)
			System.IO.File.Delete(kept);
		if (loaded)
		{
			this.NeedsSave = true;
			this.AddRecentPath(path, this.m_WTA);
		}
		else if (startNewIfRefused)
		{
			// StartNew clears IsLocked. Restoring it lets the caller see that the refused save was
			// locked.
			bool locked = this.IsLocked;
			this.StartNew(ModeEvent.NewGame);
			this.IsLocked = locked;
		}
		return loaded;
	}

	private void ReadBody(SaveStream stream)
	{
		int version = NextChunk(stream, CalendarChunk);
		this.Calendar.Load(stream, version);
		this.Season.Load(stream, version);
		this.ModeState.Load(stream);
		version = NextChunk(stream, PlayerChunk);
		// The stored count sets the new array's size, so a save may hold a different number of
		// players than the career it replaces.
		PlayerState[] players = new PlayerState[stream.dts()];
		for (int i = 0; i < players.Length; i++)
		{
			players[i] = new PlayerState();
			players[i].Load(stream, version);
		}
		this.Players2 = players;
		version = NextChunk(stream, BankChunk);
		foreach (n.CPlayerBnk player in this.PlayerIds)
			player.Load(stream, version, true);
		version = NextChunk(stream, SquadChunk);
		foreach (CoachData squad in this.Squads)
			squad.Load(stream, version);
		version = NextChunk(stream, InternChunk);
		foreach (Intern intern in this.Interns)
			intern.Load(stream, version);
		version = NextChunk(stream, DrawChunk);
		foreach (Bracket2 draw in this.Brackets)
			draw.Load(stream, version);
		version = NextChunk(stream, BracketChunk);
		foreach (Bracket[] brackets in this.Brackets2)
			foreach (Bracket bracket in brackets)
				bracket.Load(stream, version);
		version = NextChunk(stream, HistoryChunk);
		foreach (n.CPlayerBnk player in this.PlayerIds)
			foreach (global::MatchState[] weeks in player.CourtTiles)
				foreach (global::MatchState week in weeks)
					week.Load(stream, version);
		// PlayerCount is not saved and is summed from the squads instead. The ranking table and
		// the lock are also rebuilt from the loaded data and header.
		this.PlayerCount = 0;
		foreach (CoachData squad in this.Squads)
			this.PlayerCount += squad.NbPlayers;
		this.IndexPlayers();
		this.cmd = this.CurrentSave.GameMode;
		this.IsLocked = this.Locked(this.CurrentSave);
	}

	// The players on the tour, all active, listed by their database rank; then the ranking table.
	private void IndexPlayers()
	{
		int count = this.Players2.Length;
		// Every player counts as active, and the entry and round limits start at the full player
		// count.
		this.ActiveCount = this.EntryLimit = this.NbRoundsLimit = count;
		this.ActiveIndices = new short[count];
		for (int i = 0; i < count; i++)
			this.ActiveIndices[i] = (short)i;
		// Sorted by database rank. Array.Sort is not stable, so players who share a rank may end
		// up in any order.
		Array.Sort(this.ActiveIndices, (a, b) => this.PlayerIds[a].Rank.CompareTo(this.PlayerIds[b].Rank));
		this.FillRankingTable();
	}

	// The ranking table of each tour (singles and doubles, the ranking, period 0): DrawResultsTable[0][position]
	// .Grid[tour][compet][0] is the player at that position (-1: none), and his PlayerRank.Index that position (the
	// screens read it both ways, PixelPerfect/TournamentData.cs:581, 697, 767-786). Its rows are made again after
	// ClearArrays (APK/.../TournamentData.cs:713, OnApplicationQuit) when the career is started again.
	private void FillRankingTable()
	{
		for (int i = 0; i < this.DrawResultsTable.Length; i++)
		{
			// Rows left null are allocated before any row is written.
			if (this.DrawResultsTable[i] == null)
				this.DrawResultsTable[i] = ArrayUtil.chq<BracketSlot>(MaxSlots, true);
		}
		// Row 0 is cleared to -1 for every position, tour and competition, so a position no one
		// holds reads as empty.
		for (int pos = 0; pos < MaxSlots; pos++)
			for (int tour = 0; tour < 2; tour++)
				for (int k = 0; k < 2; k++)
					this.DrawResultsTable[0][pos].Grid[tour][k][0] = -1;
		for (int i = 0; i < this.Players2.Length; i++)
		{
			for (int tour = 0; tour < 2; tour++)
			{
				for (int k = 0; k < 2; k++)
				{
					PlayerRank rank = this.Players2[i].Compet[k].Rank[tour][0];
					// Unranked players (Pos -1) and positions past MaxSlots are skipped. Example:
					// player 7 with Pos 4 sets row 4's Grid[tour][k][0] to 7 and Index to 4. If
					// two players share a Pos, the later index wins.
					if (rank.Pos >= 0 && rank.Pos < MaxSlots)
					{
						this.DrawResultsTable[0][rank.Pos].Grid[tour][k][0] = i;
						rank.Index = rank.Pos;
					}
				}
			}
		}
	}

	// Locks the career (a locked save can't be loaded back, as LoadSaveFile says).
	internal void SetLocked(bool locked)
	{
		this.IsLocked = locked;
		// The header is updated at once, so it already carries the lock before the next
		// FillSaveHeader writes it again.
		this.CurrentSave.FirstRound = (short)(locked ? -1 : 0);
	}
}
