internal partial class TournamentData
{
	internal partial class DrawResults
	{
		/// <summary>
		/// Writes fields in the exact order Load reads them; a negative version means the one from
		/// GetVersion. StartSlot is written from version 1 and EndSlot from version 2. The return
		/// value is always GetVersion(), whatever version was written.
		/// </summary>
		internal int Save(SaveStream stream, int version)
		{
			if (version < 0)
			{
				version = GetVersion();
			}
			stream.dus(Label);
			stream.dus(Name);
			stream.dus(ShortName);
			stream.dus(Logo);
			stream.dul(Qualif);
			stream.dul(Wta);
			stream.duq(Round);
			stream.duq(Phase);
			stream.duq(Week);
			stream.duq(Day);
			stream.duq(Period);
			stream.duh(TrnBnkNum);
			stream.duh(RankingPoints);
			stream.duh(EndBank);
			stream.duh(FirstRound);
			stream.duh(LastRound);
			stream.duh(Capacity);
			stream.duh(BaseYear);
			stream.duh(Duration);
			stream.duh(MaxPlayer);
			stream.duh(FirstYear);
			stream.duh(MaxYear);
			stream.WriteLong(Time.Ticks);
			Options.Write(stream);
			stream.duq((sbyte)GameMode);
			stream.duk(Checksum);
			stream.duk(Hash);
			if (version >= 1)
			{
				stream.duh(StartSlot);
				if (version >= 2)
				{
					stream.duh(EndSlot);
				}
			}
			return GetVersion();
		}

		internal void Load(SaveStream stream, int version)
		{
			// Reads in the same order Save writes, so the two must change together.
			Label = stream.dua();
			Name = stream.dua();
			ShortName = stream.dua();
			Logo = stream.dua();
			Qualif = stream.dtu();
			Wta = stream.dtu();
			Round = stream.dtz();
			Phase = stream.dtz();
			Week = stream.dtz();
			Day = stream.dtz();
			Period = stream.dtz();
			TrnBnkNum = stream.dtq();
			RankingPoints = stream.dtq();
			EndBank = stream.dtq();
			FirstRound = stream.dtq();
			LastRound = stream.dtq();
			Capacity = stream.dtq();
			BaseYear = stream.dtq();
			Duration = stream.dtq();
			MaxPlayer = stream.dtq();
			FirstYear = stream.dtq();
			MaxYear = stream.dtq();
			try
			{
				// A tick count outside DateTime's range throws, and any exception here sets Time
				// to tick 0 instead of stopping the load.
				Time = new System.DateTime(stream.ReadLong());
			}
			catch
			{
				Time = new System.DateTime(0L);
			}
			Options.Load(stream);
			GameMode = (be)stream.dtz();
			Checksum = stream.dtt();
			Hash = stream.dtt();
			if (version >= 1)
			{
				StartSlot = stream.dtq();
				if (version >= 2)
				{
					EndSlot = stream.dtq();
				}
				else
				{
					// Version 1 data carries no EndSlot, so it defaults to 1; version 0 leaves
					// EndSlot as it was.
					EndSlot = 1;
				}
			}
			if (version < 3)
			{
				// Before version 3, StartSlot is recomputed from the years even if it was just
				// read: BaseYear 5 and FirstYear 2 give 3.
				StartSlot = (short)(BaseYear - FirstYear);
			}
		}
	}

	internal class Intern
	{
		internal short Tier;

		internal short TourNum;

		internal float[] Skill = new float[42];

		internal float[] Talent = new float[42];

		internal float Average;

		internal float Potential;

		/// <summary>
		/// Skill and Talent are interleaved per index for 42 pairs, then Average and Potential
		/// follow; Load reads the same order.
		/// </summary>
		internal int Save(SaveStream stream)
		{
			stream.duh(Tier);
			stream.duh(TourNum);
			for (int i = 0; i < 42; i++)
			{
				stream.dug(Skill[i]);
				stream.dug(Talent[i]);
			}
			stream.dug(Average);
			stream.dug(Potential);
			return 0;
		}

		internal void Load(SaveStream stream, int version)
		{
			Tier = stream.dtq();
			TourNum = stream.dtq();
			for (int i = 0; i < 42; i++)
			{
				Skill[i] = stream.dtp();
				Talent[i] = stream.dtp();
			}
			Average = stream.dtp();
			Potential = stream.dtp();
		}

		internal void Reset()
		{
			// Only Tier and TourNum change; TourNum becomes -1, while Skill, Talent, Average and
			// Potential keep their values.
			Tier = 0;
			TourNum = -1;
		}
	}

	internal class RankEntry
	{
		internal short Pos;

		internal short Points;

		internal short Wins;

		internal sbyte Bonus;

		internal int Save(SaveStream stream)
		{
			// Pos, Points, Wins and Bonus are written in this order, which Load must match.
			stream.duh(Pos);
			stream.duh(Points);
			stream.duh(Wins);
			stream.duq(Bonus);
			return 0;
		}

		internal void Load(SaveStream stream, int version)
		{
			Pos = stream.dtq();
			Points = stream.dtq();
			Wins = stream.dtq();
			Bonus = stream.dtz();
		}
	}

	internal class RankingEntry
	{
		internal short Version;

		/// <summary>
		/// Save and Load walk the nested arrays by their actual lengths, so both sides must build
		/// the same shape before loading.
		/// </summary>
		internal RankEntry[][][] Entries = ArrayFactory.ep(52, 2, 2);

		internal int Save(SaveStream stream)
		{
			stream.duh(Version);
			for (int i = 0; i < Entries.Length; i++)
			{
				for (int j = 0; j < Entries[i].Length; j++)
				{
					for (int k = 0; k < Entries[i][j].Length; k++)
					{
						Entries[i][j][k].Save(stream);
					}
				}
			}
			return 0;
		}

		internal void Load(SaveStream stream, int version)
		{
			// Version is the first value in the stream, but each entry receives the version
			// argument, not this stored value.
			Version = stream.dtq();
			for (int i = 0; i < Entries.Length; i++)
			{
				for (int j = 0; j < Entries[i].Length; j++)
				{
					for (int k = 0; k < Entries[i][j].Length; k++)
					{
						Entries[i][j][k].Load(stream, version);
					}
				}
			}
		}
	}

	internal class MatchBuffer
	{
		internal RankingEntry[] Tables;
	}

	internal class CountryInfo
	{
		internal struct ServeStat
		{
			internal int Total;

			internal int Fast;

			internal float Ratio;

			internal void Add(int value)
			{
				// Every call counts toward Total; values at or below SpeedLimit also count as
				// Fast, so 10 counts and 11 does not.
				Total++;
				if (value <= SpeedLimit)
				{
					Fast++;
				}
			}

			internal void Compute()
			{
				// Ratio is updated only when Total is positive, so an empty stat keeps its
				// previous Ratio; 3 fast out of 4 gives 0.75.
				if (Total > 0)
				{
					Ratio = (float)Fast / (float)Total;
				}
			}
		}

		internal const int SpeedLimit = 10;

		internal string OpponentName;

		internal string Comment;

		internal string Summary;

		internal sbyte Zone;

		internal sbyte SetNumber;

		internal bool Retired2;

		internal bool Winner;

		internal short GamesWon;

		internal short SetsWon;

		internal ServeStat[] ServeStats = new ServeStat[2];

		internal CellLink[][][] Cells = new CellLink[2][][];

		internal int[][] Histogram = ArrayUtil.chr<int>(2, 2);

		internal int[][] Counts = ArrayUtil.chr<int>(2, 2);
	}

	internal class CoachEntry
	{
		internal class LevelEntry
		{
			internal sbyte Num;

			internal sbyte Level;
		}

		internal byte Num;

		internal byte Weight;

		internal byte IrMin;

		internal byte IrMax;

		internal byte NbWeekMin;

		internal byte NbWeekMax;

		internal float PlayEfficiency;

		internal LevelEntry[] Levels;
	}

	internal partial class DrawState
	{
		internal bool Qualif;

		internal int Level2;

		internal int MinRound;

		internal int Scroll;

		internal int MaxRound;

		internal int NbRound;

		internal int Draws;

		internal int SubDraw;

		internal int Lives;

		internal int Capacity;

		internal int Rank3;

		internal int TrnNum;

		internal Bracket Schedule;

		internal DrawSchedule[] Matches;
	}

	internal partial class Objective
	{
		internal ushort ReputationMin;

		internal ushort ReputationMax;

		internal byte Round;

		internal byte Num;

		internal byte Weight;

		internal bool Junior;

		internal float MoneyScale;
	}

	internal partial class Sponsor
	{
		internal string Title;

		internal ushort ReputationMin;

		internal ushort ReputationMax;

		internal short NbWeekMin;

		internal short NbWeekMax;

		internal short WeekDelta;

		internal float WageScale;

		internal float ObjectivePercent;

		internal float LenghtBonus;

		internal byte Weight;
	}

	internal class PlayerSlot
	{
		internal short Player;

		internal int Seed4;

		internal void Reset()
		{
			// Seed4 is set to -1 first, and that result cast to short becomes Player.
			Player = (short)(Seed4 = -1);
		}
	}

	internal class Fixture
	{
		internal sbyte Year;

		internal sbyte Week;

		internal short BnkNum;

		internal short Category;

		internal bool Qualif;

		internal byte Round;

		internal short Ground;

		internal short Stadium;

		internal short[] Rank = new short[2];

		internal MatchResult Match = new MatchResult();
	}

	internal class MatchLog
	{
		internal short NbMatch;

		internal bool Ready;

		internal int Seed5;

		internal Fixture[] Fixtures = ArrayFactory.dr(150);

		internal short[] Player = new short[2];

		internal void Reset()
		{
			// Player gets -1 through ArrayUtil.Fill and Seed5 becomes -1; NbMatch, Ready and
			// Fixtures are left as they are.
			ArrayUtil.Fill<short>(Player, (short)(-1), -1);
			Seed5 = -1;
		}
	}

	internal class DrawOptions
	{
		internal float NbTrainingHour = 12f;

		internal float NbTrainingDay = 2f;

		internal float Multiplier = 1f;

		internal string Note = string.Empty;
	}

	internal class BracketSlot
	{
		internal int[][][] Grid = ArrayUtil.chs<int>(2, 2, 2);
	}

	internal class RankingTable
	{
		internal Localizer.MatchStat Source;

		/// <summary>
		/// Picks an entry name from Source using a random value expected in [0, 1), looking only at
		/// entries from start onward. When huq is false the index is uniform, e.g. random 0.5 with
		/// Count 4 and start 0 gives index 2. Otherwise random is scaled, and the foa weights are
		/// subtracted in order until it drops below zero.
		/// </summary>
		internal string PickName(float random, int start = 0)
		{
			if (!Source.huq)
			{
				return Source.huo[(int)(random * (float)(Source.Count - start)) + start].gc;
			}
			if (start == 0)
			{
				random *= Source.hur / (float)Source.Count;
				for (int i = 0; i < Source.Count; i++)
				{
					random -= Source.huo[i].foa;
					if (random < 0f)
					{
						return Source.huo[i].gc;
					}
				}
			}
			else
			{
				// With start above 0, the first pass sums foa over the considered entries and the
				// second subtracts them. Example: Count 4, start 1 and weights 2, 1, 1 give total
				// 4; random 0.6 scales to 0.6 * 4 / 3 = 0.8, and subtracting 2 makes it negative
				// at entry 1.
				float total = 0f;
				for (int j = 0; j < 2; j++)
				{
					for (int k = start; k < Source.Count; k++)
					{
						Localizer.MatchStat.CEntry entry = Source.huo[k];
						if (j == 0)
						{
							total += entry.foa;
							continue;
						}
						random -= entry.foa;
						if (random < 0f)
						{
							return Source.huo[k].gc;
						}
					}
					if (j == 0)
					{
						random *= total / (float)(Source.Count - start);
					}
				}
			}
			// Reached only when no entry drove random below zero; the assertion fires and the
			// first entry's name is returned.
			Assert.IsTrue(false, "GetAnimName is bugged with List : " + Source.gc);
			return Source.huo[0].gc;
		}
	}

	internal class MatchState
	{
		internal float FastestServe;

		internal float AvrFirstServeSpeed;

		internal float AvrSecondServeSpeed;

		internal int Ace;

		internal int Serves;

		internal int DoubleFault;

		internal int Winner2;

		internal int UnforcedError;

		internal int TotalPoint2;

		internal int[] FirstServe = new int[2];

		internal int[] FirstServeWins = new int[2];

		internal int[] SecondServeWins = new int[2];

		internal int[] BreakPoints = new int[2];

		internal int[] NetApproaches = new int[2];

		internal void Reset()
		{
			FastestServe = (AvrFirstServeSpeed = (AvrSecondServeSpeed = 0f));
			Ace = (Serves = (DoubleFault = (Winner2 = (UnforcedError = (TotalPoint2 = 0)))));
			ArrayUtil.cib<int>(FirstServe);
			ArrayUtil.cib<int>(FirstServeWins);
			ArrayUtil.cib<int>(SecondServeWins);
			ArrayUtil.cib<int>(BreakPoints);
			ArrayUtil.cib<int>(NetApproaches);
		}

		internal int Percent(int[] values)
		{
			// Rounds values[0] as a percentage of values[1], with 0 when values[1] is 0; 7 and 9
			// give 78.
			return (values[1] != 0) ? UnityEngine.Mathf.RoundToInt(100f * values[0] / values[1]) : 0;
		}

		internal void WriteRatio(string section, string key, int[] values)
		{
			// Produces text such as "7 / 9 = 78%".
			Telemetry.SaveStore.SetString(section, key, string.Format("{0:D} / {1:D} = {2:D}%", values[0], values[1], Percent(values)));
		}

		internal void Export(string section)
		{
			section = Localizer.Resolve(section);
			WriteRatio(section, "1stServe", FirstServe);
			// Speeds are rounded by adding 0.5 and truncating: 200.4 gives 200, and the Us variant
			// gives 200.4 * 0.621 + 0.5, truncated to 124.
			Telemetry.SaveStore.SetDouble(section, "FastestServe", (int)(FastestServe + 0.5f));
			Telemetry.SaveStore.SetDouble(section, "FastestServeUs", (int)(FastestServe * 0.621f + 0.5f));
			Telemetry.SaveStore.SetDouble(section, "Avr1stServeSpeed", (int)(AvrFirstServeSpeed + 0.5f));
			Telemetry.SaveStore.SetDouble(section, "Avr1stServeSpeedUs", (int)(AvrFirstServeSpeed * 0.621f + 0.5f));
			Telemetry.SaveStore.SetDouble(section, "Avr2ndServeSpeed", (int)(AvrSecondServeSpeed + 0.5f));
			Telemetry.SaveStore.SetDouble(section, "Avr2ndServeSpeedUs", (int)(AvrSecondServeSpeed * 0.621f + 0.5f));
			Telemetry.SaveStore.SetDouble(section, "Ace", Ace);
			Telemetry.SaveStore.SetDouble(section, "DoubleFault", DoubleFault);
			WriteRatio(section, "Win1stServe", FirstServeWins);
			WriteRatio(section, "Win2ndServe", SecondServeWins);
			Telemetry.SaveStore.SetDouble(section, "Winner", Winner2);
			Telemetry.SaveStore.SetDouble(section, "UnforcedError", UnforcedError);
			WriteRatio(section, "BreakPoint", BreakPoints);
			WriteRatio(section, "NetApproach", NetApproaches);
			Telemetry.SaveStore.SetDouble(section, "TotalPoint", TotalPoint2);
		}
	}

	internal partial class ChampionEntry
	{
		internal int Age;

		internal float Stamina;

		internal float Endurance;

		internal float Morale;

		internal float Energy;

		internal float Focus;

		internal float Recovery;

		internal float Form;

		internal float Injury;

		internal float Fatigue;

		internal sbyte Mood;

		internal float[] Skill2 = new float[42];

		internal float[] Talents = new float[38];

		internal float[] Pair = new float[2];

		internal float[] Quads = new float[4];

		internal void Reset()
		{
			// Clears cdx and the condition values; Skill2 and Talents keep their contents.
			// ApplyTraining and Commit dereference cdx, so it must be assigned again after Reset
			// before either runs.
			Age = 0;
			cdx = null;
			Stamina = (Endurance = (Morale = (Energy = (Focus = (Recovery = (Form = (Injury = (Fatigue = 0f))))))));
			Mood = 0;
			ArrayUtil.cib<float>(Pair);
			ArrayUtil.cib<float>(Quads);
		}

		internal void ApplyTraining()
		{
			cdx.ScaleSkills(Skill2, Energy);
		}

		internal void Commit()
		{
			// Copies Skill2 and Talents into cdx through ArrayUtil.cih and sets cdx.Style from
			// cen.
			ArrayUtil.cih<float>(cdx.Skill, Skill2, 0);
			ArrayUtil.cih<float>(cdx.Talent, Talents, 0);
			cdx.Style = cen;
		}
	}

	internal class ChampionList
	{
		internal int RoundIndex;

		internal int GameIndex;

		internal int SetIndex;

		internal int NbPlayer;

		internal int Ground;

		internal int Compet;

		internal int Phase;

		internal bool Finished;

		internal int[] Score = new int[2];

		internal MatchState[] Statistics = ArrayUtil.chq<MatchState>(2);

		internal float[] Weights = new float[23];

		internal void Reset()
		{
			// Zeroes the indices, Score and Weights, clears Finished and resets each MatchState in
			// Statistics.
			RoundIndex = (GameIndex = (SetIndex = (NbPlayer = (Ground = (Compet = (Phase = 0))))));
			ArrayUtil.cib<int>(Score);
			Finished = false;
			ArrayUtil.cib<float>(Weights);
			MatchState[] array = Statistics;
			foreach (MatchState matchState in array)
			{
				matchState.Reset();
			}
		}
	}

	public partial class PointTable
	{
		public int Weight;
	}

	public partial class BonusEntry
	{
		public int Min;

		public int Max;
	}

	internal class NamedItem
	{
		internal string Name;
	}

	internal struct CellLink
	{
		internal string Name;

		internal short Top;

		internal short Left;
	}
}
