/*
 * Holds the records of a tennis career save: tournament and category definitions, draw brackets
 * with their match results, per-player ranking and history slots, and calendar and draw-session
 * state. Tournament getters fall back to their CategoryInfo, found through CGame.Saves, when their
 * own field holds a sentinel such as -1, 0 or null. Many classes pair a Write with a Load that
 * reads the same fields in exactly the same order. Several Load methods take a version and read
 * trailing fields only for newer data, so older saves still load. Bool properties on MatchResult,
 * Bracket and CompetitorSlot are views over a single flags byte.
 */
using System; using System.Collections.Generic;

partial class TournamentData
{
    internal partial class Tournament : RecordBase
	{
		internal string Name;
		internal string Cup;
		internal string Sponsor;
		internal string CustomCourtBgName;
		internal string ChairUmpireName;
		internal string LineJudgeChairName;
		internal byte Category;
		internal byte[] Sets = new byte[2];
		internal short Country;
		internal short[] Draw = new short[2];
		internal short[] QualifSeeds = new short[2];
		internal short[] QualifDraw = new short[2];
		internal short CountryPlayer;
		/// <summary>
		/// -1 means the count comes from the category; see GetBestPlayerCount.
		/// </summary>
		internal short BestPlayer;
		/// <summary>
		/// 0 means no stadium is set here; GetStadium then falls back to the category.
		/// </summary>
		internal short Stadium;
		internal short Ground;
		internal short YearOffset;
		internal string CustomHud;
		internal sbyte Week;
		/// <summary>
		/// Picks the multiplier in GetPrizeMoney; any symbol other than the euro and pound signs is
		/// treated like '$'.
		/// </summary>
		internal char Currency;
		internal sbyte[] NbRound = new sbyte[2];
		internal sbyte DavisRound;
		/// <summary>
		/// -1 takes the category's value, and -2 (here or from the category) resolves to the host
		/// country's zone; see GetZone.
		/// </summary>
		internal sbyte ZonePlayer;
		internal sbyte Frequency;
		/// <summary>
		/// Positive values keep only years that divide evenly, negative values drop them, and 0
		/// turns the test off; see IsYearAllowed.
		/// </summary>
		internal sbyte YearModulo;
		internal int[] Gain = new int[9];
		internal int[] Prizes = new int[8];
		internal int VictoryCup;
		internal int MinRanking;
		internal int TopTopRanking;
		internal int Num;
		internal float SurfaceSpeed;
		internal float TopPresence;
		internal float TopTopPresence;
		internal float CourtAspectRatio;
		internal short[][] Brackets = ArrayUtil.chr<short>(2, 2, true);
		internal bool[] Reserved = new bool[2];
		internal string Family;
		internal string PrizeDetail;
		internal bool WhiteOutfit;
		internal bool Indoor;
		/// <summary>
		/// Flattened start/end pairs read two at a time; null lets every year through that passes
		/// the modulo test.
		/// </summary>
		internal short[] YearRanges;
		internal DrawSchedule[][] Summaries;
		internal DrawSection[][] Results = global::ArrayFactory.ei(2, 2);
		public Tournament()
		{
			LastSetTieBreak = ArrayUtil.chr<Handedness>(2, 2, true);
		}
		public override string ToString()
		{
			// Gives a readable placeholder for records that have no name.
			return Name ?? "--unknown--";
		}
		internal int GetPrizeMoney()
		{
			// Converts Gain[8] by currency and rounds to the nearest int, e.g. 1000 gives 1000 for
			// '$', 1200 for the euro sign and 1500 for the pound sign.
			switch (Currency)
			{
			case '$': default: return Gain[8];
			case '€': return UnityEngine.Mathf.RoundToInt(Gain[8] * 1.2f);
			case '£': return UnityEngine.Mathf.RoundToInt(Gain[8] * 1.5f);
			}
		}
		internal int GetZone()
		{
			// Two sentinel steps: -1 first defers to the category, and if the result is -2 the
			// country's zone is used, so a category can also delegate to the country.
			int zone = ZonePlayer == -1 ? CGame.Saves.Categories[Category].ZonePlayer : ZonePlayer;
			if (zone == -2)
			{
				zone = CGame.Saves.countries[Country].Zone;
			}
			return zone;
		}
		internal int GetBestPlayerCount()
		{
			// The category's count is ushort, so the inherited value is never negative.
			if (BestPlayer == -1)
			{
				return CGame.Saves.Categories[Category].BestPlayer;
			}
			return BestPlayer;
		}
		internal string GetCup()
		{
			// A null Cup means the tournament has no override and shows its category's cup.
			return Cup ?? CGame.Saves.Categories[Category].Cup;
		}
		internal int GetStadium(int fallback = 0)
		{
			// Order of precedence: own nonzero Stadium, then the category's indoor or outdoor
			// stadium chosen by Indoor, then the caller's fallback when that is 0 too.
			if (Stadium != 0)
			{
				return Stadium;
			}
			int stadium = Indoor ? CGame.Saves.Categories[Category].StadiumIndoor : CGame.Saves.Categories[Category].Stadium;
			return stadium == 0 ? fallback : stadium;
		}
		internal bool IsYearAllowed(int y)
		{
			// With YearModulo 4 and YearOffset 1, year 3 gives 4 % 4 == 0 and passes while year 4
			// gives 1 and fails; with -4 the result is reversed.
			if (YearModulo != 0)
			{
				if (YearModulo > 0)
				{
					if ((y + YearOffset) % YearModulo != 0) return false;
				}
				else if ((y + YearOffset) % -YearModulo == 0) return false;
			}
			if (YearRanges == null) return true;
			// Pairs are scanned in order and the first one whose start is at or below y decides
			// the answer from its end alone; when no start is at or below y the year is refused.
			for (int j = YearRanges.Length, i = 0; i < j; i += 2)
			{
				if (y >= YearRanges[i]) return y <= YearRanges[i + 1];
			}
			return false;
		}
		internal City GetGround()
		{
			// Uses GetStadium's default fallback of 0 when neither the tournament nor the category
			// names a stadium.
			return CGame.Saves.GetCityInfo(Ground, GetStadium());
		}
		internal void ApplyCourtBackground()
		{
			// Writes under the "WT_Intern" section: with a custom name the key gets a path string
			// plus the aspect ratio; without one the same key is written as the double -1, and the
			// ratio is left untouched.
			if (CustomCourtBgName != null)
            {
                Telemetry.SaveStore.SetString("WT_Intern", "CustomCourtBg", "Menu/CustomCourtBackground/" + CustomCourtBgName);
				Telemetry.SaveStore.SetDouble("WT_Intern", "CustomCourtBgAspectRatio", (double)CourtAspectRatio);
            }
			else
            {
				Telemetry.SaveStore.SetDouble("WT_Intern", "CustomCourtBg", -1d);
            }
		}
    }

    internal partial class CategoryInfo : RecordBase
	{
		internal string Type;
		internal string Cup;
		internal CareerState Category2;
		internal short[][][][] Rankings; // YES is Short !! not byte
		internal ushort Quota;
		/// <summary>
		/// Inherited by Tournament.GetBestPlayerCount when the tournament's own value is -1.
		/// </summary>
		internal ushort BestPlayer;
		internal short[] Ranges = new short[2];
		internal QualifEntry[] Qualif = ArrayUtil.chq<QualifEntry>(2, true);
		internal sbyte Group;
		internal sbyte NbSetRound;
		internal sbyte NbSetFinal;
		internal sbyte SetType;
		internal sbyte NbDoubleSet;
		internal sbyte NbDoubleSetFinal;
		internal sbyte NbWildcard;
		internal bool IsCustom;
		internal bool ForcedRank;
		internal bool PureJunior;
		internal sbyte[] Taxes = new sbyte[2];
		internal sbyte StressFinal;
		internal sbyte StressDelta;
		/// <summary>
		/// May hold -2, which Tournament.GetZone turns into the country's zone.
		/// </summary>
		internal sbyte ZonePlayer;
		internal int TotalPrize;
		internal int TopTopRanking;
		internal float TopPresence;
		internal float TopTopPresence;
		internal float Presence;
		internal string CustomHud;
		internal long[,,] Totals;
		/// <summary>
		/// A value of 0 in Stadium or StadiumIndoor makes Tournament.GetStadium return its
		/// fallback.
		/// </summary>
		internal short Stadium;
		internal short StadiumIndoor;
		internal uint Color;
		public CategoryInfo()
		{
			// Rankings is 2 by 2 by 2 by 9 and Totals 2 by 2 by 2; the nested loops that walk
			// these depend on these sizes.
			Rankings = ArrayUtil.cht<short>(2, 2, 2, 9, true);
			TieInLastSet = ArrayUtil.chr<Handedness>(2, 2, true);
			Taxes = new sbyte[2];
			Totals = new long[2, 2, 2];
		}
		public override string ToString()
		{
			return Type ?? "--unknown--";
		}
		internal global::MatchState.ContractFlag GetSurface()
        {
			// Only the junior tour gives JuniorMandatory; every other tour gives Mandatory.
			return Tour == TourKind.Junior ? global::MatchState.ContractFlag.JuniorMandatory : global::MatchState.ContractFlag.Mandatory;
		}
		internal class QualifEntry
		{
			internal short Draw;
			internal sbyte Priority;
			internal sbyte NbRound;
		}
	}

	/// <summary>
	/// Win, loss and point tallies, with a stream form and a separate archive form that both keep
	/// the same field order.
	/// </summary>
	internal class DrawSchedule
	{
		internal sbyte Wins;
		internal sbyte Losses;
		internal short Points2;
		internal short Bonus;
		/// <summary>
		/// Load reads back in this exact order; the 0 returned is the version this record is
		/// written with.
		/// </summary>
		internal int Write(SaveStream stream)
		{
			stream.duq(Wins);
			stream.duq(Losses);
			stream.duh(Points2);
			stream.duh(Bonus);
			return 0;
		}
		internal void Load(SaveStream stream, int version)
		{
			Wins = stream.dtz();
			Losses = stream.dtz();
			Points2 = stream.dtq();
			Bonus = stream.dtq();
		}
		internal static int GetSerializedSize()
		{
			return 6;
		}
		internal void SaveTo(ArchiveStream archive)
		{
			// Archive form; LoadFrom must read the same four values in the same order and casts
			// them back to their field types.
			archive.dqf(Wins, 0, true);
			archive.dqf(Losses, 0, true);
			archive.dpt(Points2, 0, true);
			archive.dpt(Bonus, 0, true);
		}
		internal void LoadFrom(ArchiveStream archive)
		{
			Wins = (sbyte)archive.dqd(0, true);
			Losses = (sbyte)archive.dqd(0, true);
			Points2 = (short)archive.dpr(0, true);
			Bonus = (short)archive.dpr(0, true);
		}
		internal void CopyFrom(DrawSchedule other)
		{
			Wins = other.Wins; Losses = other.Losses;
			Points2 = other.Points2; Bonus = other.Bonus;
		}
		internal void Reset()
		{
			// Chained assignment sets all four tallies to 0.
			this.Bonus = this.Points2 = Losses = Wins = 0;
		}
	}
	internal partial class MatchResult
	{
		internal sbyte Round;
		internal sbyte Winner;
		internal sbyte Extra;
		internal short[] Player = new short[2];
		internal sbyte[][] Score = ArrayUtil.chr<sbyte>(5, 3, true);
		/// <summary>
		/// The three helpers test, set and clear bits of the Flags value; the bool properties below
		/// go through them.
		/// </summary>
		internal bool HasFlag(a flag)
		{
			return (Flags & flag) != 0;
		}
		internal void Set(a flag)
		{
			Flags |= flag;
		}
		internal void ClearFlag(a flag)
		{
			Flags &= ~flag;
		}
		internal bool Host { get { return HasFlag(a.bwe); } set { if (value) Set(a.bwe); else ClearFlag(a.bwe); } }
		internal bool Retired { get { return HasFlag(a.bwf); } set { if (value) Set(a.bwf); else ClearFlag(a.bwf); } }
		internal bool Wo { get { return HasFlag(a.bwg); } set { if (value) Set(a.bwg); else ClearFlag(a.bwg); } }
		internal int Write(SaveStream stream)
		{
			// Write order is flags byte, both players, round, winner, extra, then every score cell
			// row by row; Load mirrors it.
			stream.dup((byte)Flags);
			for (int i = 0; i < Player.Length; i++)
				stream.duh(Player[i]);
			stream.duq(Round);
			stream.duq(Winner);
			stream.duq(Extra);
			for (int i = 0; i < Score.Length; i++)
				for (int j = 0; j < Score[i].Length; j++)
					stream.duq(Score[i][j]);
			return 0;
		}
		internal void Load(SaveStream stream, int version)
		{
			Flags = (a)stream.dty();
			for (int i = 0; i < Player.Length; i++)
				Player[i] = stream.dtq();
			Round = stream.dtz();
			Winner = stream.dtz();
			Extra = stream.dtz();
			for (int i = 0; i < Score.Length; i++)
				for (int j = 0; j < Score[i].Length; j++)
					Score[i][j] = stream.dtz();
		}
		internal static int GetSerializedSize()
		{
			return 16;
		}
		internal void SaveBits(ArchiveStream archive, int setCount)
		{
			// The winner must already be set, so a record fresh from Reset cannot be packed.
			Assert.IsTrue(Winner != -1, string.Empty);
			// Flags take bits 0-2, Winner bits 3-4 and Extra bits 5 and up, truncated to one byte:
			// Flags 5, Winner 1 and Extra 2 give 5 + 8 + 64 = 77.
			int k = ((byte)Flags & 7) + ((Winner & 3) << 3) + (Extra << 5);
			archive.dqb((int)((byte)k), 0, true);
			for (int i = 0; i < setCount; i++)
				for (int j = 0; j < 3; j++)
					archive.dqf(Score[i][j], 0, true);
		}
		internal void ReadBits(ArchiveStream archive, int setCount)
		{
			// Unpacks the byte made by SaveBits; the caller must pass the same setCount used when
			// saving, or the score bytes will be misaligned.
			sbyte k = archive.dqd(0, true);
			Flags = (a)((byte)(k & 7));
			// Shifting left 3 moves the winner bits to the top of the byte, and the signed shift
			// right by 6 extends them: 77 gives 104, then 1, while the pattern 11 reads back as
			// -1.
			Winner = (sbyte)((sbyte)(k << 3) >> 6);
			// Arithmetic shift keeps Extra's sign, so -1 saved as bits 111 reads back as -1.
			Extra = (sbyte)(k >> 5);
			// Clears every cell first so sets past setCount read as -1 rather than keeping old
			// values.
			for (int i = 0; i < Score.Length; i++)
				for (int j = 0; j < Score[i].Length; j++)
					Score[i][j] = -1;
			for (int i = 0; i < setCount; i++)
				for (int j = 0; j < 3; j++)
					Score[i][j] = archive.dqd(0, true);
		}
		internal void CopyFrom(MatchResult other)
		{
			Flags = other.Flags;
			ArrayUtil.cih<short>(Player, other.Player);
			Round = other.Round;
			Winner = other.Winner;
			Extra = other.Extra;
			for (int i = 0; i < Score.Length; i++)
				ArrayUtil.cih<sbyte>(Score[i], other.Score[i]);
		}
		internal void Reset()
		{
			// Leaves Winner at -1, which SaveBits asserts against until a result is recorded.
			ArrayUtil.Fill<short>(Player, -1);
			Flags = 0;
			Winner = -1;
			Extra = -1;
			Score[4][2] = -1;
		}
	}
	internal partial class Bracket
	{
		/// <summary>
		/// A single-elimination draw whose entrant slots live two per match; Write, Load and the
		/// slot helpers share that layout.
		/// </summary>
		internal sbyte Phase;
		internal sbyte NbRound;
		internal sbyte Round;
		internal sbyte Stage;
		internal sbyte Lane;
		internal sbyte Year;
		internal short NbMatch;
		internal short BnkNum;
		internal short Offset;
		internal short Draw;
		internal short[] Partner = new short[128];
		internal short[] Ground = new short[64];
		internal short[] Stadium = new short[64];
		internal sbyte[] Seed = new sbyte[128];
		internal short[][] Rank = ArrayUtil.chr<short>(128, 2, true);
		internal MatchResult[] Match = global::ArrayFactory.@do(130);
		internal short[] Entrants = new short[8];
		internal DrawSchedule[] Summaries;
		internal bool HasFlag(a flag)
		{
			return (bwh & flag) != 0;
		}
		internal void Set(a flag)
		{
			bwh |= flag;
		}
		internal void ClearFlag(a flag)
		{
			bwh &= ~flag;
		}
		internal bool Qualif { get { return HasFlag(a.bpa); } set { if (value) Set(a.bpa); else ClearFlag(a.bpa); } }
		internal int Competition { get { return HasFlag(a.bwj) ? 1 : 0; } set { if (value != 0) Set(a.bwj); else ClearFlag(a.bwj); } }
		/// <summary>
		/// Returns 3, the highest version Load checks, so every field written here is read back for
		/// version 3.
		/// </summary>
		internal int Write(SaveStream stream)
		{
			for (int i = 0; i < Match.Length; i++)
				Match[i].Write(stream);
			for (int i = 0; i < Entrants.Length; i++)
				stream.duh(Entrants[i]);
			for (int i = 0; i < Partner.Length; i++)
				stream.duh(Partner[i]);
			for (int i = 0; i < Ground.Length; i++)
				stream.duh(Ground[i]);
			for (int i = 0; i < Seed.Length; i++)
				stream.duq(Seed[i]);
			stream.duq(Phase);
			stream.duq(NbRound);
			stream.duq(Round);
			stream.duq(Stage);
			stream.duq(Lane);
			stream.duh(NbMatch);
			stream.duh(BnkNum);
			stream.duh(Offset);
			stream.duh(Draw);
			for (int i = 0; i < Rank.Length; i++)
				for (int j = 0; j < Rank[i].Length; j++)
					stream.duh(Rank[i][j]);
			stream.duq(Year);
			stream.dup((byte)bwh);
			for (int i = 0; i < Stadium.Length; i++)
				stream.duh(Stadium[i]);
			for (int i = 0; i < Ground.Length; i++)
				stream.duh(Ground[i]);
			return 3;
		}
		internal void Load(SaveStream stream, int version)
		{
			for (int i = 0; i < Match.Length; i++)
				Match[i].Load(stream, version);
			for (int i = 0; i < Entrants.Length; i++)
				Entrants[i] = stream.dtq();
			for (int i = 0; i < Partner.Length; i++)
				Partner[i] = stream.dtq();
			for (int i = 0; i < Ground.Length; i++)
				Ground[i] = stream.dtq();
			for (int i = 0; i < Seed.Length; i++)
				Seed[i] = stream.dtz();
			Phase = stream.dtz();
			NbRound = stream.dtz();
			Round = stream.dtz();
			Stage = stream.dtz();
			Lane = stream.dtz();
			NbMatch = stream.dtq();
			BnkNum = stream.dtq();
			Offset = stream.dtq();
			Draw = stream.dtq();
			for (int i = 0; i < Rank.Length; i++)
				for (int j = 0; j < Rank[i].Length; j++)
					Rank[i][j] = stream.dtq();
			// Nested checks read Year and flags from version 1, Stadium from version 2 and the
			// trailing Ground block from version 3; older data keeps the current values.
			if (version >= 1)
			{
				Year = stream.dtz();
				bwh = (a)stream.dty();
				if (version >= 2)
				{
					for (int i = 0; i < Stadium.Length; i++)
						Stadium[i] = stream.dtq();
					if (version >= 3)
					{
						for (int i = 0; i < Ground.Length; i++)
							Ground[i] = stream.dtq();
					}
				}
			}
		}
		internal void SetPlayer(int k, int pl)
		{
			// Slot k sits in match k >> 1 on side k & 1, e.g. slot 5 is Match[2].Player[1].
			Match[k >> 1].Player[k & 1] = (short)pl;
		}
		internal int GetPlayer(int k)
		{
			return Match[k >> 1].Player[k & 1];
		}
		internal int FindPartner(int pl)
		{
			// Scans the first Entrants[1] * 2 slots; Partner shares the slot index, and -1 means
			// the player was not found there.
			for (int i = 0; i < Entrants[1] * 2; i++)
				if (Match[i >> 1].Player[i & 1] == pl)
					return Partner[i];
			return -1;
		}
		internal CategoryInfo GetTournamentType()
		{
			// Indexes Tournaments by BnkNum, so it needs a bank number set after Reset, which
			// leaves -1.
			return CGame.Saves.Categories[CGame.Saves.Tournaments[BnkNum].Category];
		}
		internal void Reset()
		{
			// Only BnkNum, Lane, the matches and the seeds are reset; other arrays keep their
			// contents.
			BnkNum = -1;
			Lane = -1;
			for (int n = Match.Length, i = 0; i < n; ++i)
				Match[i].Reset();
			global::ArrayUtil.Fill<sbyte>(Seed, -1);
		}
		internal City GetCourt(int m)
		{
			// Court index m must be below 64, the size of Ground and Stadium.
			return CGame.Saves.GetCityInfo(Ground[m], Stadium[m]);
		}
	}

	internal class PlayerRank
	{
		internal byte Bracket;
		internal short Pos;
		internal short Rank2;
		internal short Index;
		internal ushort TotalPoint;
		internal ushort Bonus;
		/// <summary>
		/// Load reads these six values back in the same order.
		/// </summary>
		internal int Write(SaveStream stream)
		{
			stream.dup(Bracket);
			stream.duh(Pos);
			stream.duh(Rank2);
			stream.duh(Index);
			stream.dui(TotalPoint);
			stream.dui(Bonus);
			return 0;
		}
		internal void Load(SaveStream stream, int version)
		{
			Bracket = stream.dty();
			Pos = stream.dtq();
			Rank2 = stream.dtq();
			Index = stream.dtq();
			TotalPoint = stream.dtr();
			Bonus = stream.dtr();
		}
	}
	/// <summary>
	/// Ten-entry win, loss and flag tables with a running gain.
	/// </summary>
	internal class MatchList
    {
		internal int Gain;
		internal short[] Wins = new short[10];
		internal short[] Losses = new short[10];
		internal byte[] Flags = new byte[10];
		/// <summary>
		/// Zeroes Gain and the three tables.
		/// </summary>
		internal void Clear()
		{
			this.Gain = 0;
			ArrayUtil.cib<short>(Wins); ArrayUtil.cib<short>(Losses); ArrayUtil.cib<byte>(Flags);
		}
		internal int Write(SaveStream stream)
		{
			stream.duj(Gain);
			// Entries are interleaved per index, win then loss then flag, after Gain; Load keeps
			// this order.
			for (int i = 0; i < 10; i++)
			{
				stream.duh(Wins[i]);
				stream.duh(Losses[i]);
				stream.dup(Flags[i]);
			}
			return 0;
		}
		internal void Load(SaveStream stream, int version)
		{
			Gain = stream.dts();
			for (int i = 0; i < 10; i++)
			{
				Wins[i] = stream.dtq();
				Losses[i] = stream.dtq();
				Flags[i] = stream.dty();
			}
		}
	}

	internal partial class CompetitorSlot
	{
		internal sbyte Placing;
		internal sbyte LostRound;
		internal sbyte Seed;
		internal float Reputation;
		internal short BestRank;
		internal byte Side;
		internal sbyte Tier;
		internal PlayerRank[][] Rank = global::ArrayFactory.em(2, 2);
		internal MatchList[][] Histories = global::ArrayFactory.en(2, 2);
		internal sbyte[][] Results = ArrayUtil.chr<sbyte>(2, 2, true);
		/// <summary>
		/// Bit helpers over the slot's flags; the seven bool properties below are views on its
		/// bits.
		/// </summary>
		internal bool HasFlag(SlotAction flag)
		{
			return (bxa & flag) != 0;
		}
		internal void Set(SlotAction flag)
		{
			bxa |= flag;
		}
		internal void ClearFlag(SlotAction flag)
		{
			bxa &= ~flag;
		}
		internal bool Qualified { get { return HasFlag(SlotAction.bol); } set { if (value) Set(SlotAction.bol); else ClearFlag(SlotAction.bol); } }
		internal bool Wildcard { get { return HasFlag(SlotAction.bwu); } set { if (value) Set(SlotAction.bwu); else ClearFlag(SlotAction.bwu); } }
		internal bool RealWin { get { return HasFlag(SlotAction.bwv); } set { if (value) Set(SlotAction.bwv); else ClearFlag(SlotAction.bwv); } }
		internal bool Playing { get { return HasFlag(SlotAction.bww); } set { if (value) Set(SlotAction.bww); else ClearFlag(SlotAction.bww); } }
		internal bool EnteredTournament { get { return HasFlag(SlotAction.bwx); } set { if (value) Set(SlotAction.bwx); else ClearFlag(SlotAction.bwx); } }
		internal bool CareerArchived { get { return HasFlag(SlotAction.bwy); } set { if (value) Set(SlotAction.bwy); else ClearFlag(SlotAction.bwy); } }
		internal bool DisplayFlag { get { return HasFlag(SlotAction.bwz); } set { if (value) Set(SlotAction.bwz); else ClearFlag(SlotAction.bwz); } }
		/// <summary>
		/// Writes the 2 by 2 blocks of rank, history and result per cell before the scalar fields
		/// and flags; returns version 1.
		/// </summary>
		internal int Write(SaveStream stream)
		{
			stream.duq(Placing);
			stream.duq(LostRound);
			stream.duq(Seed);
			for (int i = 0; i < 2; i++)
			{
				for (int j = 0; j < 2; j++)
				{
					Rank[i][j].Write(stream);
					Histories[i][j].Write(stream);
					stream.duq(Results[i][j]);
				}
			}
			stream.dug(Reputation);
			stream.duh(BestRank);
			stream.dup(Side);
			stream.duq(Tier);
			stream.dup((byte)bxa);
			return 1;
		}
		internal void Load(SaveStream stream, int version)
		{
			Placing = stream.dtz();
			LostRound = stream.dtz();
			Seed = stream.dtz();
			// Uses the array lengths, which match Write's fixed 2 by 2 loops only while the
			// factory builds 2 by 2 arrays.
			for (int i = 0; i < Rank.Length; i++)
			{
				for (int j = 0; j < Rank[i].Length; j++)
				{
					Rank[i][j].Load(stream, version);
					Histories[i][j].Load(stream, version);
					Results[i][j] = stream.dtz();
				}
			}
			Reputation = stream.dtp();
			BestRank = stream.dtq();
			Side = stream.dty();
			Tier = stream.dtz();
			// Data written before version 1 has no flags byte, so the flags keep their current
			// value.
			if (version >= 1)
			{
				bxa = (SlotAction)stream.dty();
			}
		}
	}
	internal partial class Bracket2
	{
		internal class Placement
		{
			internal short Country;
			internal short Ground;
			internal short Stadium;
			internal sbyte Seed;
			internal short[] Player = new short[4];
			internal bool Exempt;
			/// <summary>
			/// Order is four players, country, ground, seed, exempt, stadium; Stadium is last so
			/// older data can stop before it.
			/// </summary>
			internal int Write(SaveStream stream)
			{
				for (int i = 0; i < Player.Length; i++)
				{
					stream.duh(Player[i]);
				}
				stream.duh(Country);
				stream.duh(Ground);
				stream.duq(Seed);
				stream.dul(Exempt);
				stream.duh(Stadium);
				return 1;
			}
			internal void Load(SaveStream stream, int version)
			{
				for (int i = 0; i < Player.Length; i++)
				{
					Player[i] = stream.dtq();
				}
				Country = stream.dtq();
				Ground = stream.dtq();
				Seed = stream.dtz();
				Exempt = stream.dtu();
				// Version 0 data has no stadium value, so the field keeps its current value.
				if (version >= 1) Stadium = stream.dtq();
			}
			internal void Reset()
			{
				// Seed is set to -1 first and Country takes that value; Ground, Stadium and Exempt
				// are untouched.
				Country = Seed = -1;
				ArrayUtil.Fill<short>(Player, -1);
			}
		}
		internal MatchResult[] Match;
		internal short[] RoundMatchNb;
		internal short[] Byes;
		internal Placement[] Team;
		internal int Round;
		internal int NbRound;
		internal int Phase;
		internal short[][] Points3;
		internal MatchResult[][] Matches;
		internal short[][] Gains;
		/// <summary>
		/// The history tables Matches and Gains hold MaxSaveYear - 1 rows of 128 entries each.
		/// </summary>
		public Bracket2()
		{
			Match = global::ArrayFactory.@do(128);
			RoundMatchNb = new short[8];
			Byes = new short[7];
			Team = global::ArrayFactory.dz(128);
			bc = new b[2];
			Points3 = ArrayUtil.chr<short>(2, 128, true);
			Matches = global::ArrayFactory.ek(TournamentData.MaxSaveYear - 1, 128);
			Gains = ArrayUtil.chr<short>(TournamentData.MaxSaveYear - 1, 128, true);
		}
		/// <summary>
		/// Writes the current draw, round counts, byes, teams, counters, points, then the history
		/// tables; Load must follow this order exactly; returns 1.
		/// </summary>
		internal int Write(SaveStream stream)
		{
			for (int i = 0; i < Match.Length; i++)
			{
				Match[i].Write(stream);
			}
			for (int i = 0; i < RoundMatchNb.Length; i++)
			{
				stream.duh(RoundMatchNb[i]);
			}
			for (int i = 0; i < Byes.Length; i++)
			{
				stream.duh(Byes[i]);
			}
			for (int i = 0; i < Team.Length; i++)
			{
				Team[i].Write(stream);
			}
			stream.duj(Round);
			stream.duj(NbRound);
			stream.duj(Phase);
			for (int i = 0; i < bc.Length; i++)
				stream.duq((sbyte)bc[i]);
			for (int i = 0; i < Points3.Length; i++)
			{
				for (int j = 0; j < Points3[i].Length; j++)
				{
					stream.duh(Points3[i][j]);
				}
			}
			for (int i = 0; i < Matches.Length; i++)
			{
				for (int j = 0; j < Matches[i].Length; j++)
				{
					Matches[i][j].Write(stream);
				}
			}
			for (int i = 0; i < Gains.Length; i++)
			{
				for (int j = 0; j < Gains[i].Length; j++)
				{
					stream.duh(Gains[i][j]);
				}
			}
			return 1;
		}
		/// <summary>
		/// The same version goes to every MatchResult and Placement, so their version checks follow
		/// this record's version.
		/// </summary>
		internal void Load(SaveStream stream, int version)
		{
			for (int i = 0; i < Match.Length; i++)
			{
				Match[i].Load(stream, version);
			}
			for (int i = 0; i < RoundMatchNb.Length; i++)
			{
				RoundMatchNb[i] = stream.dtq();
			}
			for (int i = 0; i < Byes.Length; i++)
			{
				Byes[i] = stream.dtq();
			}
			for (int i = 0; i < Team.Length; i++)
			{
				Team[i].Load(stream, version);
			}
			Round = stream.dts();
			NbRound = stream.dts();
			Phase = stream.dts();
			for (int i = 0; i < bc.Length; i++)
				bc[i] = (b)stream.dtz();
			for (int i = 0; i < Points3.Length; i++)
			{
				for (int j = 0; j < Points3[i].Length; j++)
				{
					Points3[i][j] = stream.dtq();
				}
			}
			for (int i = 0; i < Matches.Length; i++)
			{
				for (int j = 0; j < Matches[i].Length; j++)
				{
					Matches[i][j].Load(stream, version);
				}
			}
			for (int i = 0; i < Gains.Length; i++)
			{
				for (int j = 0; j < Gains[i].Length; j++)
				{
					Gains[i][j] = stream.dtq();
				}
			}
		}
	}
	internal class PairSlot
	{
		internal byte Win;
		internal byte Loss;
		internal sbyte Draws;
		/// <summary>
		/// Sets the counters back to zero.
		/// </summary>
		internal void Reset()
		{
			Win = Loss = 0;
			Draws = 0;
		}
	}
	internal class DrawSlot
	{
		internal sbyte Group2;
		internal short Wins;
		internal short Losses;
		internal short Pos;
		internal short Seed2;
		internal ushort TotalPoint;
		internal ushort Spot;
		internal int Write(SaveStream stream)
		{
			stream.duq(Group2);
			stream.duh(Wins);
			stream.duh(Losses);
			stream.duh(Pos);
			stream.duh(Seed2);
			stream.dui(TotalPoint);
			stream.dui(Spot);
			return 0;
		}
		internal void Load(SaveStream stream, int version)
		{
			Group2 = stream.dtz();
			Wins = stream.dtq();
			Losses = stream.dtq();
			Pos = stream.dtq();
			Seed2 = stream.dtq();
			TotalPoint = stream.dtr();
			Spot = stream.dtr();
		} internal void Reset()
		{
			// Only the win and loss counts are marked -1; the other fields keep their values.
			Wins = Losses = -1;
		}
		/// <summary>
		/// Copies all seven fields, so it must grow with any new field.
		/// </summary>
		internal void CopyFrom(DrawSlot other)
		{
			Group2 = other.Group2;
			Wins = other.Wins;
			Losses = other.Losses;
			Pos = other.Pos;
			Seed2 = other.Seed2;
			TotalPoint = other.TotalPoint;
			Spot = other.Spot;
		}
	}
	/// <summary>
	/// Entries saved with version 0 have no Completed value, and Load sets it to false.
	/// </summary>
	internal class CalendarEntry
	{
		internal int Count;
		internal int TrnNum;
		internal int Progress;
		internal bool HumanPlayed;
		internal bool Completed;
		internal int Write(SaveStream stream)
		{
			stream.duj(Count);
			stream.duj(TrnNum);
			stream.duj(Progress);
			stream.dul(HumanPlayed);
			stream.dul(Completed);
			return 1;
		}
		internal void Load(SaveStream stream, int version)
		{
			Count = stream.dts();
			TrnNum = stream.dts();
			Progress = stream.dts();
			HumanPlayed = stream.dtu();
			if (version >= 1)
				Completed = stream.dtu();
			else
				Completed = false;
		}
	}
	internal partial class Calendar2
	{
		internal int Week;
		internal int DayOfWeek;
		internal int YearIndex;
		internal int StartYear;
		internal int Difficulty;
		internal int Phase;
		internal int Counter;
		internal int Remaining;
		internal int Flags;
		internal bool Paused;
		internal bool Finished;
		internal uint Seed3;
		internal ushort WeekSlot;
		internal ushort Slot;
		internal byte Version;
		/// <summary>
		/// Load reads these fifteen fields in the same order; returns 0.
		/// </summary>
		internal int Write(SaveStream stream)
		{
			stream.duj(Week);
			stream.duj(DayOfWeek);
			stream.duj(YearIndex);
			stream.duj(StartYear);
			stream.duj(Difficulty);
			stream.duj(Phase);
			stream.duj(Counter);
			stream.duj(Remaining);
			stream.duj(Flags);
			stream.dul(Paused);
			stream.dul(Finished);
			stream.duk(Seed3);
			stream.dui(WeekSlot);
			stream.dui(Slot);
			stream.dup(Version);
			return 0;
		}
		internal void Load(SaveStream stream, int version)
		{
			Week = stream.dts();
			DayOfWeek = stream.dts();
			YearIndex = stream.dts();
			StartYear = stream.dts();
			Difficulty = stream.dts();
			Phase = stream.dts();
			Counter = stream.dts();
			Remaining = stream.dts();
			Flags = stream.dts();
			Paused = stream.dtu();
			Finished = stream.dtu();
			Seed3 = stream.dtt();
			WeekSlot = stream.dtr();
			Slot = stream.dtr();
			Version = stream.dty();
		}
		internal int GetYear()
		{
			// Week 52 or later counts as the next year unless YearIndex is on the last saved year:
			// StartYear 100, YearIndex 2, Week 52 gives 103.
			int ret = YearIndex + StartYear;
			if (Week >= 52 && YearIndex < TournamentData.MaxSaveYear - 1) ret++;
			return ret;
		}
		internal void UpdateWeekSlot()
		{
			// Week 0 after the first year maps to slot 52, e.g. YearIndex 1, Week 0 gives 52,
			// while the first year keeps 0.
			WeekSlot = (ushort)(Week != 0 || YearIndex == 0 ? Week : 52);
		}
	}
	internal partial class CompetitionOptions
	{
		internal int Compet;
		internal int Sequence;
		internal bool Hidden;
		/// <summary>
		/// Copies all four options including Mode.
		/// </summary>
		internal void CopyFrom(CompetitionOptions other)
		{
			Mode = other.Mode;
			Compet = other.Compet;
			Sequence = other.Sequence;
			Hidden = other.Hidden;
		}
		internal void Write(SaveStream stream)
		{
			// Mode is written as an int and cast back on Load.
			stream.duj((int)Mode);
			stream.duj(Compet);
			stream.duj(Sequence);
			stream.dul(Hidden);
		}
		/// <summary>
		/// Takes no version, so these four fields have a fixed layout.
		/// </summary>
		internal void Load(SaveStream stream)
		{
			Mode = (global::DrawMode)stream.dts();
			Compet = stream.dts();
			Sequence = stream.dts();
			Hidden = stream.dtu();
		}
	}
	internal partial class DrawResults
	{
		internal string Label;
		internal string Name;
		internal string ShortName;
		internal string Logo;
		internal bool Qualif;
		internal bool Wta;
		internal sbyte Round;
		internal sbyte Phase;
		internal sbyte Week;
		internal sbyte Day;
		internal sbyte Period;
		internal short TrnBnkNum;
		internal short RankingPoints;
		internal short EndBank;
		internal short FirstRound;
		internal short LastRound;
		internal short Capacity;
		internal short BaseYear;
		internal short Duration;
		internal short MaxPlayer;
		internal short FirstYear;
		internal short MaxYear;
		internal short StartSlot;
		internal short EndSlot;
		internal System.DateTime Time;
		internal uint Checksum;
		internal uint Hash;
		internal CompetitionOptions Options = new CompetitionOptions();
		internal void Reset()
		{
			// Clears the text fields to empty and marks the bank number and round -1.
			Label = Name = ShortName = Logo = string.Empty;
			FirstRound = 0;
			TrnBnkNum = -1;
			Phase = 0;
			Round = -1;
		}
		/// <summary>
		/// Fixed version number for this record's data.
		/// </summary>
		internal int GetVersion()
		{
			return 3;
		}
	}
}
