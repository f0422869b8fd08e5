/*
 * Fills every static table of TournamentData once, in the static constructor, before any static
 * member is used. It sizes the work buffers from MaxDrawSize, MaxSaveYear and MaxSlots, sets the
 * name lists, and fills several weight and skill tables with 1. It builds the day patterns with
 * DayMask. Filled and Points are small builders for the constant float and PointTable arrays, and
 * DayMask gives the bit masks that RoundPatterns, LatePatterns, FixedPatterns and PlayoffPatterns
 * hold.
 */
using System;

// The values of the static tables, in the plainest form their users imply.
internal partial class TournamentData
{
	// A draw's day pattern: one nibble per day (day 0 = the tournament's Monday), set on the days a round is played.
	private static long DayMask(int first, int count, int step)
	{
		long mask = 0L;
		for (int i = 0; i < count; i++)
			mask |= 1L << (4 * (first + i * step));
		return mask;
	}

	static TournamentData()
	{
		// Set before CrcAccumulator below is sized from it.
		MaxSaveYear = 20;
		// The tick count makes this sequence differ from run to run, while SharedRandom, seeded
		// with 1, repeats the same sequence each run.
		random = new RandomSource(Environment.TickCount);
		SharedRandom = new RandomSource(1);
		SeedBuffer = new int[MaxDrawSize];
		MatchPairs = new int[2, 2];
		identityOrder = new int[MaxDrawSize];
		// Holds 0, 1, 2, ... in order.
		for (int i = 0; i < identityOrder.Length; i++)
			identityOrder[i] = i;
		sidePending = new bool[2];
		sideQualified = new bool[2];
		RankBetter = new bool[2];
		bestRanks = new int[2];
		PartnerSlots = new int[2];
		pointTally = new int[2];
		CrcWords = new uint[4];
		CrcAccumulator = new ulong[MaxSaveYear];
		PointWeights = new float[6];
		SlotMarks = new sbyte[MaxSlots];
		ProcessedFlags = new bool[MaxDrawSize];
		matchBuffer = ArrayUtil.chq<MatchResult>(MaxDrawSize / 2, true);
		EmptySlot = new DrawSlot();
		EmptySlot.Reset();
		DefaultComparer = new SlotComparer();
		RankComparer = new DrawComparer();
		MonthNames = new string[] { "January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December" };
		MonthDays = new byte[] { 31, 28, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 };
		DrawNames = new string[] { "Played", "Won", "Lost", "Titles", "Finals", "Semis", "Quarters", "Aces", "DoubleFaults", "TieBreaks", "TieBreaksWon", "Sets", "SetsWon" };
		SlotPrefixes = new string[] { "Ranking_ATP", "Titles_ATP", "Money_ATP", "Matches_ATP", "Slams_ATP", "EndOfGame_ATP" };
		WtaSlotPrefixes = new string[] { "Ranking_WTA", "Titles_WTA", "Money_WTA", "Matches_WTA", "Slams_WTA", "EndOfGame_WTA" };
		CategoryLabels = new string[18];
		Counts = new int[18];
		// Gives the labels "Stat00" to "Stat17", since the D2 format pads to two digits.
		for (int i = 0; i < 18; i++)
			CategoryLabels[i] = "Stat" + i.ToString("D2");
		DisabledSkills = new bool[64];
		ConditionFactor = new float[18];
		SkillTable = new int[18, 64];
		for (int c = 0; c < 18; c++)
			for (int k = 0; k < 64; k++)
				SkillTable[c, k] = 1;
		LevelMultipliers = new float[,] { { 0.8f, 0.9f, 1.1f, 1.2f, 1.3f }, { 0.8f, 0.9f, 1.1f, 1.2f, 1.3f } };
		StyleScoresHome = Filled(18, 1f);
		StyleScoresAway = Filled(18, 1f);
		StyleDefenseWeights = Filled(18, 1f);
		StyleAttackWeights = Filled(18, 1f);
		TacticsWeights = new float[] { 0.9f, 1f, 1.1f };
		PressureWeights = new float[] { 0.9f, 1f, 1.1f };
		BonusFlags = new int[4];
		BonusEntries = new BonusEntry[] { new BonusEntry { Min = 1, Max = 2, Bonus = 1 }, new BonusEntry { Min = 2, Max = 4, Bonus = 2 } };
		PrimarySkillsHome = Points(0, 3, 6, 9);
		PrimarySkillsAway = Points(1, 4, 7, 9);
		SecondarySkillsHome = Points(10, 11, 12, 13);
		SecondarySkillsAway = Points(14, 15, 16, 17);
		// Round robin of two groups of four: seeds by position, then the positions of rounds two and three.
		SeedMatrix = new byte[,] { { 1, 4, 5, 8, 2, 3, 6, 7 }, { 0, 2, 1, 3, 4, 6, 5, 7 }, { 0, 3, 1, 2, 4, 7, 5, 6 } };
		RoundPatterns = new long[8, 2];
		for (int row = 0; row < 8; row++)
			RoundPatterns[row, 0] = RoundPatterns[row, 1] = DayMask(0, Math.Min(row + 1, 7), 1);
		LatePatterns = new long[2, 2];
		for (int row = 0; row < 2; row++)
			LatePatterns[row, 0] = LatePatterns[row, 1] = DayMask(row, 7, 2);
		// The int cast keeps the low 32 bits, which is enough here: six days give 0x111111 and
		// five days give 0x11111.
		FixedPatterns = new int[] { (int)DayMask(0, 6, 1), (int)DayMask(0, 6, 1) };
		PlayoffPatterns = new int[] { (int)DayMask(0, 6, 1), (int)DayMask(0, 6, 1), (int)DayMask(0, 5, 1), (int)DayMask(0, 5, 1) };
	}

	private static float[] Filled(int count, float value)
	{
		float[] array = new float[count];
		for (int i = 0; i < count; i++)
			array[i] = value;
		return array;
	}

	private static PointTable[] Points(params int[] skills)
	{
		PointTable[] table = new PointTable[skills.Length];
		for (int i = 0; i < skills.Length; i++)
			table[i] = new PointTable { Skill = (BalanceConfig)skills[i], Weight = 1 };
		return table;
	}
}
