/*
 * Keeps the tour-wide tables and constants for a season, together with routines that save and load
 * match files, map squad-relative indices to tour player numbers, and rebuild the ranking of
 * player pairs. RecalculateStandings is the central path. For the current week count it finds or
 * claims a DrawSlot for every active partnership and totals that pair's best weekly points. It
 * then packs the order list held in DrawResultsTable and sorts it through SortSlots with
 * RankComparer. Next it gives tied pairs a shared position, copies each pair position onto both
 * players, and then calls itself once more with secondPass set. SelectBank records the tournament
 * that DescribeState later reports.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using ContractFlag = MatchState.ContractFlag;

internal partial class TournamentData
{
    internal const string SyncTag = "TeMatch0C";

    /// <summary>
    /// Per-slot stamp holding the weekCount of the run in which that pair's totals were last
    /// rebuilt. RecalculateStandings fills it with -1 at the start of a first pass, so a pair met
    /// again through another week of the same player is not totalled twice.
    /// </summary>
    private static readonly sbyte[] SlotMarks;

    /// <summary>
    /// Scratch pair record used when FindSlot finds neither the pair nor a free slot. Its totals
    /// are built here and copied into the weakest slot only if they beat that slot.
    /// </summary>
    private static readonly DrawSlot EmptySlot;

    /// <summary>
    /// Written by SortSlots, together with SortRound and SortTour, just before Array.Sort runs,
    /// holding the grid coordinates currently being sorted.
    /// </summary>
    private static int SortStep;

    private static int SortRound;

    /// <summary>
    /// Comparer that SortSlots falls back to when the caller passes none.
    /// </summary>
    private static readonly SlotComparer DefaultComparer;

    /// <summary>
    /// Comparer RecalculateStandings passes to SortSlots to order the packed list of pair slots.
    /// </summary>
    private static readonly DrawComparer RankComparer;

    /// <summary>
    /// Set together with BankIndex by SelectBank. DescribeState prints it, and prints -1 for its
    /// MinRanking while it is still null.
    /// </summary>
    private Tournament CurrentBank;

    private int BankIndex;

    public static int[,,] ScoreGrid;

    private static readonly RandomSource SharedRandom;

    private const float BlendLow = 0.2f;

    private static readonly RankingEntry[] RankingEntries;

    private static readonly short[,] PairTable;

    private bool lastWta;

    private const string saveLabel = "TEM2SAV2b";

    private SaveStream saveStream;

    internal DrawResults CurrentSave;

    private bool[] saveFlags;

    private DrawSchedule schedule;

    internal DrawRound[][] SaveChecks;

    private ulong[] tournamentCrcs;

    private char[] charMap;

    private string[] nameAliases;

    private const float MomentumCap = 0.4f;

    private static string[] ReportLines;

    private MatchResult lastResult;

    private int[] matchScores;

    private int[] matchOrder;

    private float[] matchWeights;

    private CoachData.PlayerState.GearSet gear;

    private static bool[] Toggles;

    private const float FatigueStep = 0.2f;

    private static readonly float[] FatigueTable;

    private const float DefaultBonus = 10f;

    private const float MediumBonus = 5f;

    private const float SmallBonus = 3f;

    private static readonly float[] BonusTable;

    internal const float MaxRecoveryRate = 0.15f;

    private static readonly float[] RecoveryTable;

    private static readonly int[,] RoundTable;

    private static readonly bool[][] RoundFlags;

    private static readonly int[] RoundSizes;

    private static readonly int[] RoundOffsets;

    private static readonly int[] RoundPoints;

    private static readonly MatchResult[] matchBuffer;

    private static readonly int[] identityOrder;

    private static readonly bool[] sideQualified;

    private static readonly bool[] sidePending;

    private static readonly int[] bestRanks;

    private const int SeedCount = 8;

    private const int GroundMask = 255;

    internal const int NoIndex = -1;

    internal const int IndexBye = -2;

    internal const int IndexQualifier = -3;

    internal const int ScoreBackoff = -4;

    internal const int IndexLuckyLoser = -5;

    internal const int DefaultRankCode = -6;

    internal const int IndexSpecial = -7;

    internal const int WeeksPerYear = 52;

    internal const int PlayedWeeks = 48;

    internal const int SeedLimit = 16;

    internal const int QuarterSize = 8;

    internal const int BonusCap = 9;

    internal const int MaxWeekIndex = 52;

    internal const int RoundsPerBlock = 3;

    internal const int ConsolationCode = 13;

    internal const int LowRangeEnd = 18;

    internal const int HighRangeEnd = 17;

    internal const int MidRangeEnd = 18;

    internal const int TopRangeEnd = 28;

    internal const int EarlyRangeEnd = 14;

    internal const int GroupCount = 4;

    internal const int PoolCount = 4;

    internal const int MaxCoachPlayers = 125;

    internal const int MaxScoutPlayers = 125;

    internal const int MaxPlayers = 1200;

    internal const int FirstAge = 18;

    internal const int LateRangeEnd = 26;

    internal const int AdultAge = 18;

    internal const int CoachRoomCount = 30;

    internal const int JuniorAgeLimit = 18;

    internal const int PeakAge = 28;

    internal const int MinAge = 14;

    internal const int JuniorMinAge = 14;

    internal const int MaxLevel = 100;

    internal const int MinutesPerHour = 60;

    internal const int MaxMatchMinutes = 120;

    internal const int MaxEvents = 750;

    internal const int PercentScale = 100;

    internal const int GamesPerSet = 6;

    internal const int MinLead = 2;

    internal const int TieBreakLead = 2;

    internal const int PointsPerGame = 4;

    internal const int CoachCenterCourtOffset = 510;

    /// <summary>
    /// Number of pair slots per tour kind. FindSlot, SortSlots and RecalculateStandings loop up to
    /// it, and RecalculateStandings also writes it as the literal 199 for the last index and 200u
    /// in a range check.
    /// </summary>
    internal const int MaxSlots = 200;

    internal const int MaxSquadSize = 100;

    internal const int CountryCount = 256;

    /// <summary>
    /// Written into Seed2 and Rank2 when there is no earlier position to subtract from, so the
    /// movement value never looks like a real climb or fall.
    /// </summary>
    internal const int NoRankValue = 9999;

    internal const int MinRound = 1;

    internal const int MaxPoints = 250;

    internal const int CaseBit = 32;

    internal const int FirstWeek = 1;

    internal const int MinEntrants = 25;

    internal const int MaxEntrantsStep = 25;

    internal const int MaxWeeksHistory = 520;

    internal const int BracketSize = 45;

    internal const int DaysPerWeek = 7;

    internal const int MaxDayIndex = 6;

    internal const int MaxDrawSize = 128;

    internal const int MaxQualifSize = 128;

    internal const int SideCount = 2;

    internal const int MaxSets = 4;

    internal const int MaxSurfaces = 4;

    internal const int MaxMatchesPerLog = 150;

    internal const int MaxRounds = 9;

    internal const int MaxMainRounds = 8;

    internal const int FinalRound = 7;

    internal const int QualifRounds = 3;

    internal const int MaxRoundIndex = 7;

    internal const int RoundLimit = 9;

    internal const int RoundCount = 8;

    internal const int SeedSlots = 8;

    internal const int LastSeedSlot = 7;

    internal const int MaxEntries = 128;

    internal const int MaxWildEntries = 128;

    internal const int MaxWildCards = 4;

    internal const int NoTournament = -1;

    internal const int MaxCategories = 6;

    internal const int MaxRankPoints = 40000;

    internal const int MaxQualifiers = 16;

    internal const int YearWeeks = 52;

    internal const int PendingTournament = -2;

    internal const int NoPartner = -1;

    internal const int MaxCourts = 22;

    internal const float HomeFactor = 1.2f;

    internal const float FavoriteFactor = 1.5f;

    internal const float UpsetFactor = 0.2f;

    internal int[][] archiveYearIndex;

    internal int[] currentYearIndex;

    internal static byte[,] SeedMatrix;

    internal static float[] LevelCurve;

    internal static float[,] LevelMultipliers;

    internal static float[,] SurfaceFactors;

    internal static float GlobalFactor;

    internal static float[] ConditionFactor;

    internal static byte[] MonthDays;

    internal static string[] SurfaceNames;

    internal static string[] CategoryLabels;

    internal static string[] RoundLabels;

    internal static string[] TourLabels;

    internal static float[] AgeCurve;

    internal static float[] FormCurve;

    internal static ushort[] PointScale;

    internal static byte[,] CourtMatrix;

    internal static string[] StatNames;

    internal static string[] SkillNames;

    internal static string[] StyleNames;

    internal static int[,] SkillTable;

    internal static bool[] SkillFlags;

    internal static int MaxSaveYear;

    internal const int GenderCount = 2;

    internal ulong SchoolWeekMask;

    internal Tournament[] Tournaments;

    internal ulong[][] archiveMasks;

    internal MatchBuffer[][] Matches;

    internal CountryInfo[] countries;

    internal CategoryInfo[] Categories;

    internal CoachEntry[] Coaches;

    internal short[,] Distances;

    internal short basePayment;

    internal string DataPath;

    internal CareerState Career;

    internal long TimeStamp;

    internal Dictionary<string, int>[] CountryLookup;

    internal int CountryCount2;

    internal int RegionCount;

    internal int CityCount;

    internal int PlayerCount;

    internal int CoachCount;

    internal int ActiveCount;

    /// <summary>
    /// Length of the live part of ActiveIndices. GetPlayerCount returns it for every kind except
    /// Junior, and CountByCountry uses it when activeOnly is set.
    /// </summary>
    internal int EntryLimit;

    internal int NbActiveJunior;

    internal int TournamentCount;

    internal int StadiumCount;

    internal int CategoryCount;

    internal int SponsorCount;

    internal int CountryOffset;

    internal int NbRoundsLimit;

    internal int BestCount;

    internal int BonusPointsLow;

    internal int BonusPointsHigh;

    internal int MinPoints;

    internal int MaxPointsLimit;

    internal int QualifCount;

    internal int WildCardCount;

    internal int ByeCount;

    internal bool[] DayFlags;

    internal bool IsLoaded;

    internal bool UseSeedSwaps;

    internal bool[] WeekFlags;

    internal float[] ReputationParams;

    internal float ReputationBase;

    internal float ReputationScale;

    internal float FormScale;

    internal float FatigueScale;

    internal float InjuryScale;

    internal float MoraleScale;

    internal float TrainingScale;

    internal float TravelScale;

    internal float SalaryScale;

    internal float PrizeScale;

    internal float AgeScale;

    internal float ProgressFactor;

    internal float DeclineFactor;

    internal float RetireFactor;

    internal int MinRetireAge;

    internal int MaxRetireAge;

    internal int ContractLength;

    internal int StaffLimit;

    internal int SquadLimit;

    internal int ScoutLimit;

    internal int OfferCount;

    internal Objective[] Objectives;

    internal Sponsor[] Sponsors;

    internal PlayerRecord[] Offers;

    internal float[] OfferWeights;

    internal int[] seedMap;

    internal int NbOrderSlots;

    internal int OrderStart;

    internal int OrderEnd;

    internal int OrderStep;

    /// <summary>
    /// Player numbers of the active entrants. RecalculateStandings asserts that none of the first
    /// EntryLimit entries is -1.
    /// </summary>
    internal short[] ActiveIndices;

    internal short[] OrderIndices;

    internal short CurrentSlot;

    internal sbyte[] ClubLevels;

    internal float[] GroundWeights;

    internal float GroundTotal;

    internal ArchiveStream[] CrcCache;

    internal int[] firstYears;

    internal int[] lastYears;

    internal int[] GroupSizes;

    internal int[] groupStarts;

    internal int[] groupEnds;

    internal int[] levelCounts;

    internal int[] surfaceCounts;

    internal int[] categoryCounts;

    internal int[] playerCounts;

    internal int[] coachCounts;

    internal int[] eventCounters;

    internal int[] TourVersion;

    internal int[,] DavisRounds;

    internal CategoryInfo[][] CategoriesByGroup;

    internal Tournament[][] TournamentsByWeek;

    internal int[] WeekTournamentCounts;

    internal string CurrentFileName;

    internal DrawState CurrentDraw;

    internal bool wasQualifDraw;

    internal int lastTrnNum;

    internal int[] MatchIds;

    internal int LastRoundIndex;

    internal int LastMatchIndex;

    internal uint Checksum;

    internal volatile bool IsBusy;

    internal bool IsDirty;

    internal bool IsSimulating;

    internal global::MatchState[] Players;

    internal MatchList[][] MatchLists;

    internal int MatchListCount;

    internal int MatchListIndex;

    internal int MatchListPage;

    internal string[] TourNames;

    internal string[] TourShortNames;

    internal string[] recentSavePaths;

    internal int[] seedCache;

    internal Bracket[] scratchBrackets;

    internal PairSlot[][] drawsByYear;

    internal MatchLog[] matchLogs;

    internal PlayerSlot[] players;

    internal int playerSlotCount;

    internal int[] pendingSlots;

    internal string LastError;

    internal int ErrorLine;

    internal int ErrorCount;

    internal int WarningCount;

    internal short[] ActiveOrderIndices;

    internal int ActiveOrderCount;

    internal TrainingSchedule eventLog;

    internal Calendar2 Calendar;

    internal CalendarEntry Season;

    internal static RandomSource random;

    internal short[,,,] History;

    /// <summary>
    /// In the code shown, Grid[kind][1][1] of row 0 serves, index by index, as the list of
    /// pair-slot numbers in ranking order, with -1 for an empty entry. SetAllSlots writes one cell
    /// across rows 0 to 7.
    /// </summary>
    internal BracketSlot[][] DrawResultsTable;

    /// <summary>
    /// Staging array for SortSlots. It must hold at least as many entries as the largest count that
    /// method sorts.
    /// </summary>
    internal int[] SortBuffer;

    /// <summary>
    /// Player states indexed by tour player number. GetPlayer is the guarded way in.
    /// </summary>
    internal PlayerState[] Players2;

    /// <summary>
    /// Pair records per tour kind. Wins and Losses hold the two player numbers of a pair, and Wins
    /// equal to -1 marks a free slot.
    /// </summary>
    internal DrawSlot[][] DrawSlots;

    internal Intern[] Interns;

    internal Bracket2[] Brackets;

    internal Bracket[][] Brackets2;

    internal Bracket[][] BracketsByPlayer;

    internal CoachData[] Squads;

    /// <summary>
    /// Squad used by ResolveTourNum when the caller passes -1.
    /// </summary>
    internal int ActiveSquadIndex;

    internal bool IsPaused;

    internal int PauseCount;

    internal bool wtaMode;

    internal int CurrentBank2;

    internal bool NeedsSave;

    internal bool HasWarning;

    internal int[][][] DrawCursors;

    internal int[][][] DrawLimits;

    internal int[][] PlayerAssignments;

    internal int[][] CoachAssignments;

    internal CompetitionOptions ModeState;

    internal int ModeStep;

    internal int ModeRound;

    internal int ModeWeek;

    internal int ModeDay;

    internal int ModePlayer;

    internal int ModeOpponent;

    internal int ModeCourt;

    internal int ModeSeed;

    internal ChampionList Config;

    internal ChampionEntry[] Modifiers;

    internal MatchResult CurrentResult;

    internal int[] SetWins;

    internal int MatchCount;

    internal float Elapsed;

    internal float TimeScale;

    internal float ViewX;

    internal float ViewY;

    internal float ViewZoom;

    internal DrawOptions Options;

    internal float[] Weights;

    private static readonly string[] KeyNames;

    private string[] labels;

    private int[] labelIndices;

    private static readonly uint[] CrcWords;

    private static readonly ulong[] CrcAccumulator;

    private PlayerState[] SavedStadiums;

    private short[] SavedTrack;

    private int SavedCount;

    private int SavedWeekCount;

    private int[] CountryTotals;

    private int[] CountryOrder;

    internal static bool ShowDebug;

    internal static RankingTable[] RankingTables;

    internal const float MaxFitness = 100f;

    internal const float SynergyWeight = 0.25f;

    private static bool[] Warned;

    internal string[] OutfitNames;

    internal const string OutfitKey = "Outfit";

    internal static string OutfitPath;

    internal static byte[] OutfitData;

    internal const int MaxOutfits = 25;

    private static readonly string[] DayNames;

    private static readonly string[] MonthNames;

    private static string[] ShortMonthNames;

    private static readonly float[] SpeedTable;

    private static readonly float[] PowerTable;

    private static readonly float[] ControlTable;

    private static int[] BonusFlags;

    private static readonly float[] StaminaTable;

    private static readonly float StaminaBase;

    private static int[] HomeCounts;

    private static int[] AwayCounts;

    private static int[] DrawCounts;

    private static int[] TotalCounts;

    private static bool CountsReady;

    private CoachData.PlayerState currentState;

    private static readonly float[] StyleWeights;

    private static readonly float[] StyleScoresHome;

    private static readonly float[] StyleScoresAway;

    private static readonly float[] TacticsWeights;

    private static readonly float[] StyleDefenseWeights;

    private static readonly float[] StyleAttackWeights;

    private static readonly float[] PressureWeights;

    internal static PointTable[] PrimarySkillsHome;

    internal static PointTable[] PrimarySkillsAway;

    internal static PointTable[] SecondarySkillsHome;

    internal static PointTable[] SecondarySkillsAway;

    internal static BonusEntry[] BonusEntries;

    private float[,] Momentum;

    private float[] AttackRates;

    private float[] DefenseRates;

    private float[] LastRatio;

    private float[,] Pressure;

    private int[] PendingGoals;

    internal const int HighThreshold = 95;

    internal const int MidThreshold = 90;

    internal const int OverThreshold = 106;

    private MatchState[] matchStates;

    private int[] matchStateOrder;

    private static readonly float[] ServeTable;

    private static readonly float[] ReturnTable;

    private static readonly float[] RallyTable;

    private static readonly string[] StateNames;

    private static MatchState[] timetables;

    private const float MaxDistance = 3000f;

    private const float DistanceScale = 100f;

    private static readonly int[] TravelCosts;

    private static readonly int[] EmptyInts;

    private static float[] TravelFactors;

    private bool[] visited;

    private static string[][] NameTables;

    private static readonly int[] pointTally;

    private static readonly float[] PointRatios;

    private static readonly string[] PointLabels;

    private const int PointSteps = 4;

    private bool[] pointFlags;

    private const int MaxPointLabels = 25;

    private static bool PointsReady;

    private static readonly string[] DrawNames;

    private const float DrawFactor = 3f;

    internal static bool[] DisabledSkills;

    private static readonly float[] PointWeights;

    private static readonly string[] SlotPrefixes;

    private static readonly string[] WtaSlotPrefixes;

    private int[][] slotGroups;

    private int[][] slotOrders;

    internal static int[] Counts;

    private static float[] Config2;

    internal static bool[] IsSingleCategory;

    internal static bool[] IsDoubleCategory;

    public static NamedItem[] NamedItems;

    private static readonly bool[] RankBetter;

    private static readonly int[] PartnerSlots;

    private static sbyte[] PartnerOffsets;

    private static readonly int[] PartnerOrder;

    private static readonly int[] PartnerLimits;

    private static int[] PartnerCounts;

    private static readonly int[] SeedBuffer;

    private static readonly int[,] MatchPairs;

    private static readonly bool[] PairFlags;

    private static readonly bool[] PairSwaps;

    private static readonly int[] PairCounts;

    private static readonly global::MatchState EmptyMatchState;

    private static int[] PatternBuffer;

    private static string[] PatternNames;

    private static readonly float[] PatternWeights;

    internal static string[] HomeLabels;

    internal static string[] AwayLabels;

    private static readonly long[,] RoundPatterns;

    private static readonly int[] FixedPatterns;

    private static readonly int[] PlayoffPatterns;

    private static readonly long[,] LatePatterns;

    private const float WinBoost = 5f;

    private const float DrawBoost = 3f;

    private const float SmallBoost = 1.5f;

    private const float TinyBoost = 1.2f;

    private const float LossPenalty = -2f;

    private const float DrawPenalty = -1.33f;

    private const float HeavyPenalty = -2.5f;

    private const float MaxPenalty = -3f;

    private float[,] BlendTable;

    private static readonly int[] BlendRows;

    private static readonly int[] BlendCols;

    private static readonly int[] BlendSteps;

    private static readonly float[] BlendWeights;

    private static readonly bool[] ProcessedFlags;

    /// <summary>
    /// Builds the file path, uses the WTA folder only when both useWtaFolder and m_WTA are set, and
    /// forces the .match extension. It then hands the open stream to the SaveMatch(SaveStream)
    /// overload and closes the stream afterwards. It returns false, with a warning, if the file
    /// cannot be created.
    /// </summary>
    internal bool SaveMatch(string fileName = "LastLoaded.match", bool useWtaFolder = true)
    {
        string folder = useWtaFolder && m_WTA ? "WTA" : null;
        string path = CGameSys.clc(fileName, folder);
        path = SaveStream.ChangeExtension(path, ".match");
        SaveStream stream = SaveStream.Create(path);
        if (stream == null)
        {
            Debug.LogWarningFormat("Warning: can't create match file '{0}'\n", new object[]
            {
                path
            });
            return false;
        }

        // The result of the stream overload is kept so the stream can be closed before that result
        // is returned.
        bool result = SaveMatch(stream);
        stream.Close();
        return result;
    }

    /// <summary>
    /// Mirror of SaveMatch: the same folder and extension rules, opened for reading. Unlike
    /// SaveMatch, a file that cannot be opened gives false with no warning logged.
    /// </summary>
    internal bool LoadMatch(string fileName = "LastLoaded.match", bool useWtaFolder = true)
    {
        string folder = useWtaFolder && m_WTA ? "WTA" : null;
        string path = CGameSys.clc(fileName, folder);
        path = SaveStream.ChangeExtension(path, ".match");
        SaveStream stream = SaveStream.drl(path, FileAccess.Read, true);
        if (stream == null)
        {
            return false;
        }

        // Passes on the resolved path and the folder flag, because the stream overload takes them
        // as well as the stream.
        bool result = LoadMatch(stream, path, useWtaFolder);
        stream.Close();
        return result;
    }

    /// <summary>
    /// Negative indices such as -1 for no player are treated as not human without touching
    /// Players2.
    /// </summary>
    internal bool IsHuman(int index)
    {
        return index < 0 ? false : GetPlayer(index).Human;
    }

    /// <summary>
    /// Junior draws are sized by NbActiveJunior; Senior and any other kind use EntryLimit.
    /// SortSlots uses this for every grid except step 1, round 1.
    /// </summary>
    internal int GetPlayerCount(TourKind kind)
    {
        return kind == TourKind.Junior ? NbActiveJunior : EntryLimit;
    }

    /// <summary>
    /// Negative sentinel numbers give null instead of an out-of-range access, so callers such as
    /// GetPlayerAt can pass on -1 from ResolveTourNum.
    /// </summary>
    internal PlayerState GetPlayer(int index)
    {
        if (index < 0)
        {
            return null;
        }

        return Players2[index];
    }

    /// <summary>
    /// Turns an index into a squad's player list into that player's TourNum. An index past the end
    /// of the squad spills into the following squad, but the asserts allow only squad 0. So with
    /// squad 0 holding 5 players, index 7 becomes 2 in squad 1 and the method returns -1.
    /// </summary>
    internal int ResolveTourNum(int index, int squad = -1)
    {
        if (squad == -1)
        {
            squad = ActiveSquadIndex;
        }
        else
        {
            // An explicitly chosen squad must already contain the index. Only the default squad is
            // allowed to overflow into the while loop below.
            Assert.IsTrue(index < Squads[squad].NbPlayers, string.Empty);
        }

        while (index >= Squads[squad].NbPlayers)
        {
            index -= Squads[squad].NbPlayers;
            squad++;
            // Walking past squad 0 is reported by the assert and then answered with -1 instead of
            // reading a squad that is not allowed.
            Assert.IsTrue(squad < 1, string.Empty);
            if (squad >= 1)
            {
                return -1;
            }
        }

        return Squads[squad].Players[index].TourNum;
    }

    /// <summary>
    /// A -1 from ResolveTourNum reaches GetPlayer, which turns it into null.
    /// </summary>
    internal PlayerState GetPlayerAt(int index, int squad = -1)
    {
        index = ResolveTourNum(index, squad);
        return GetPlayer(index);
    }

    /// <summary>
    /// Only human players have a coach squad entry. The record is found through CoachNum, and the
    /// player's Fitness value, cast to int, is used as the index into that squad's Players.
    /// </summary>
    internal CoachData.PlayerState GetTourDraw(PlayerState player)
    {
        Assert.IsTrue(player.Human, string.Empty);
        return Squads[player.CoachNum].Players[(int)player.Fitness];
    }

    /// <summary>
    /// Looks for the pair (first, second) among the MaxSlots pair records of one tour kind. It
    /// returns the matching index or else the first free slot, meaning Wins is -1, and returns -1
    /// when there is neither. For example, if slot 3 is free and slot 7 holds the pair, it returns
    /// 7. If no slot holds the pair it returns 3.
    /// </summary>
    internal int FindSlot(TourKind kind, int first, int second)
    {
        int freeSlot = -1;
        // The search compares first with Wins and second with Losses. The pair is therefore passed
        // to Telemetry.dkh by reference whenever first is larger, before any comparison takes
        // place.
        if (first > second)
        {
            Telemetry.dkh(ref first, ref second);
        }

        for (int i = 0; i < MaxSlots; i++)
        {
            if (first == DrawSlots[(int)kind][i].Wins && second == DrawSlots[(int)kind][i].Losses)
            {
                return i;
            }

            // Only the earliest free slot is remembered. A later match still wins over it because
            // the loop returns straight away on a match.
            if (freeSlot == -1 && DrawSlots[(int)kind][i].Wins == -1)
            {
                freeSlot = i;
            }
        }

        return freeSlot;
    }

    /// <summary>
    /// Rebuilds the pair ranking for one tour kind. A first pass totals every partnership and sorts
    /// positions. The closing self-call with secondPass set then re-runs the week loop only for
    /// players who received a position, using the partner from the pair that slot holds. dropCount
    /// lowers the number of best weeks that count for every pair.
    /// </summary>
    internal void RecalculateStandings(TourKind kind, RankingMode mode = RankingMode.Weekly, int dropCount = 0, bool secondPass = false)
    {
        int i;
        int j;
        int k;
        int entryWeek;
        int partner = 0;
        int slotIndex = 0;
        // Weeks 0 to Calendar.Week are scanned, so Week 10 gives 11 weeks. Recompute leaves out
        // the current week. When Week+1 goes beyond 52, the count becomes 0, and then no week is
        // totalled at all.
        int weekCount = Calendar.Week + 1;
        if (mode == RankingMode.Recompute)
        {
            weekCount--;
        }
        else if (weekCount > 52)
        {
            weekCount = 0;
        }

        // The second pass relies on the order list and positions the first pass left behind, so
        // only the first pass clears them.
        if (!secondPass)
        {
            i = 0;
            while (i < EntryLimit)
            {
                // Clears the order list and, unless recomputing, the per-player position in the
                // CourtTiles reached through sb(i). This second clear runs only for indices below
                // EntryLimit.
                DrawResultsTable[0][i].Grid[(int)kind][1][1] = -1;
                if (mode != RankingMode.Recompute)
                {
                    sb(i).CourtTiles[1][0].Pos[(int)kind][1] = -1;
                }

                i++;
            }

            // Order-list entries from EntryLimit up to MaxSlots are cleared as well, so no stale
            // slot number survives into the compaction.
            while (i < MaxSlots)
            {
                DrawResultsTable[0][i].Grid[(int)kind][1][1] = -1;
                i++;
            }

            // A pair with either member no longer active gives up its slot. Wins and Losses both
            // go back to -1, so FindSlot can reuse it.
            for (i = 0; i < MaxSlots; i++)
            {
                if (DrawSlots[(int)kind][i].Wins == -1)
                {
                    continue;
                }

                Assert.IsTrue(DrawSlots[(int)kind][i].Losses != -1, string.Empty);
                if (!GetPlayer(DrawSlots[(int)kind][i].Wins).Active || !GetPlayer(DrawSlots[(int)kind][i].Losses).Active)
                {
                    DrawSlots[(int)kind][i].Losses = -1;
                    DrawSlots[(int)kind][i].Wins = -1;
                }
            }

            // Resets every slot's stamp so that no pair appears already totalled for the current
            // weekCount.
            ArrayUtil.Fill<sbyte>(SlotMarks, -1, -1);
        }

        Assert.IsTrue(MaxSlots <= NbRoundsLimit, string.Empty);
        // Number of best tournaments that count. It is read per tour bank name from a junior key
        // or a senior key, with 11 passed in the call. Mandatory and forced-rank weeks take places
        // from this budget before the best weeks are chosen.
        int maxBest = Telemetry.SaveStore.GetInt(TourNames[CurrentBank2], kind != TourKind.Senior ? "NbBestTrnJuniorD" : "NbBestTrnD", 11, true);
        // Juniors and seniors keep separate counted and mandatory flags on the same weekly
        // results, so each kind marks its own counted weeks.
        ContractFlag countedFlag = kind == TourKind.Junior ? ContractFlag.JuniorCounted : ContractFlag.Counted;
        ContractFlag mandatoryFlag = kind == TourKind.Junior ? ContractFlag.JuniorMandatory : ContractFlag.Mandatory;
        // Each pair is handled from its members' point of view, indexed by ActiveIndices.
        for (i = 0; i < EntryLimit; i++)
        {
            int playerNum = ActiveIndices[i];
            Assert.IsTrue(playerNum != -1, string.Empty);
            PlayerState player = GetPlayer(playerNum);
            CompetitorSlot compet = player.Compet[1];
            global::MatchState[] results = sb(playerNum).CourtTiles[1];
            // The second pass only revisits players who received a position, and finds their pair
            // by searching the packed order list for a slot containing them.
            if (secondPass)
            {
                if (compet.Rank[(int)kind][1].Pos == -1)
                {
                    continue;
                }

                for (j = 0; j < MaxSlots; j++)
                {
                    k = DrawResultsTable[0][j].Grid[(int)kind][1][1];
                    if (k != -1)
                    {
                        if (DrawSlots[(int)kind][k].Wins == playerNum || DrawSlots[(int)kind][k].Losses == playerNum)
                        {
                            slotIndex = k;
                            break;
                        }
                    }
                }

                Assert.IsTrue(j < MaxSlots, string.Empty);
                // If no pair contains the player, the assert reports it and the player is skipped
                // instead of using a stale slotIndex.
                if (j == MaxSlots)
                {
                    continue;
                }

                DrawSlot found = DrawSlots[(int)kind][slotIndex];
                // The partner is whichever member of the found pair is not this player.
                partner = (found.Wins == playerNum) ? found.Losses : found.Wins;
                Assert.IsTrue(found.Wins == playerNum || found.Losses == playerNum, string.Empty);
            }
            else
            {
                // Keeps the previous position in Rank2 before clearing Pos, so the movement can be
                // worked out once the new position is known.
                if (mode != RankingMode.Recompute)
                {
                    compet.Rank[(int)kind][1].Rank2 = compet.Rank[(int)kind][1].Pos;
                }

                compet.Rank[(int)kind][1].Pos = -1;
            }

            // The first pass walks every week to find each partner. The second pass runs once,
            // with entryWeek at the last week, because its partner is already fixed.
            for (entryWeek = (secondPass ? (weekCount - 1) : 0); entryWeek < weekCount; entryWeek++)
            {
                int bestLeft = maxBest;
                if (!secondPass)
                {
                    // Each partnership is built only from its lower-numbered member, so a pair is
                    // not created twice from both sides. Weeks with no partner (-1) are skipped.
                    if (results[entryWeek].Partner == -1 || results[entryWeek].Partner < playerNum)
                    {
                        continue;
                    }

                    partner = results[entryWeek].Partner;
                    if (!GetPlayer(partner).Active)
                    {
                        continue;
                    }
                }

                // The slot is located from playerNum and partner. In the first pass, partner is
                // this week's partner; in the second pass it is the partner found above.
                int slot = FindSlot(kind, playerNum, partner);
                DrawSlot drawSlot = (slot == -1) ? EmptySlot : DrawSlots[(int)kind][slot];
                // An existing, occupied slot is reused. A free slot or no slot at all falls to the
                // else branch, which fills a fresh record.
                if (slot != -1 && drawSlot.Wins != -1)
                {
                    if (!secondPass)
                    {
                        // The same pair turns up once for every week the two played together. The
                        // stamp makes sure its totals are rebuilt only once for this weekCount.
                        if (SlotMarks[slot] == weekCount)
                        {
                            continue;
                        }

                        SlotMarks[slot] = (sbyte)weekCount;
                        if (mode != RankingMode.Recompute)
                        {
                            // Unless recomputing, Seed2 keeps the position from the previous
                            // ranking so the later subtraction yields the movement.
                            drawSlot.Seed2 = drawSlot.Pos;
                        }

                        // Pos temporarily holds the slot index. The position loop after sorting
                        // overwrites it with the real ranking position.
                        drawSlot.Pos = (short)slot;
                    }
                }
                else
                {
                    // Only the first pass may create a pair. The second pass always starts from a
                    // slot the first pass ranked.
                    Assert.IsTrue(!secondPass, string.Empty);
                    drawSlot.Reset();
                    drawSlot.Wins = (short)playerNum;
                    drawSlot.Losses = results[entryWeek].Partner;
                }

                // TotalPoint is all counted points, Spot only the points from chosen best weeks,
                // and Group2 the number of weeks with this partner that earned column-0 points.
                // The three are compared to detect ties.
                drawSlot.TotalPoint = 0;
                drawSlot.Spot = 0;
                drawSlot.Group2 = 0;
                int dropWeek = -1;
                int dropPoints = 9999999;
                int mainCount = 0;
                // This loop clears the counted flags, then charges mandatory and forced-rank weeks
                // against bestLeft and adds forced-rank points to TotalPoint. It stops early at an
                // unplayed current week.
                for (k = 0; k < weekCount; k++)
                {
                    results[k].ClearFor(countedFlag, SetMode.Current);
                    bool counts = true;
                    int tournamentNum = results[k].PointsWon;
                    // A played week that ends with LostRound 0 earns nothing toward the ranking.
                    if (results[k].Has(ContractFlag.Played) && results[k].LostRound == 0)
                    {
                        counts = false;
                    }

                    // The current week only counts once it has been played. Otherwise the scan
                    // stops here and k marks where the clearing loop below picks up.
                    if (k == weekCount - 1 && !results[k].Has(ContractFlag.Played))
                    {
                        break;
                    }

                    if (tournamentNum != -1 && counts)
                    {
                        CategoryInfo category = Categories[(int)Tournaments[tournamentNum].Category];
                        // Results from tournaments of the other tour kind are ignored for this
                        // ranking.
                        if (category.Tour != kind)
                        {
                            continue;
                        }

                        int dropValue = -1;
                        // Counts the weeks this pair earned column-0 points together. That count
                        // serves as the last tie-break field.
                        if (results[k].Partner == partner && (int)(results[k].Points[(int)kind][0] + results[k].Faults[(int)kind][0]) != 0)
                        {
                            drawSlot.Group2++;
                        }

                        // Counts Male TypeRank weeks. More than eight of them in non-WTA senior
                        // play allows one mandatory week to be released further below.
                        if (category.TypeRank == Gender.Male)
                        {
                            mainCount++;
                        }

                        // A forced-rank week that was not played still counts: its column-1 points
                        // are added for this partner, and it uses up a best-week place unless the
                        // category's bvw is BankMode.Exempt outside m_WTA.
                        if (category.ForcedRank && !results[k].Has(ContractFlag.Played))
                        {
                            Assert.IsTrue(results[k].Points[(int)kind][1] >= 0, string.Empty);
                            if (results[k].Partner == partner)
                            {
                                drawSlot.TotalPoint += (ushort)(results[k].Points[(int)kind][1] + results[k].Faults[(int)kind][1]);
                            }

                            // The week is flagged as counted when it belongs to this partner, or
                            // when it has no column-0 points, so the best-week picker below will
                            // not choose it again.
                            if (results[k].Partner == partner || results[k].Points[(int)kind][0] + results[k].Faults[(int)kind][0] == 0)
                            {
                                results[k].Set(countedFlag, SetMode.Current);
                            }

                            if (category.bvw != BankMode.Exempt || m_WTA)
                            {
                                bestLeft--;
                            }
                        }
                        else if (results[k].Has(mandatoryFlag))
                        {
                            // A mandatory week uses one place even when it earned nothing. It
                            // becomes a drop candidate with value 0.
                            bestLeft--;
                            dropValue = 0;
                        }

                        // Outside m_WTA, the Male TypeRank week with the lowest drop value is kept
                        // as the one that may be released. Since the value set here is always 0,
                        // that is the first such mandatory week.
                        if (!m_WTA && dropValue >= 0 && category.TypeRank == Gender.Male && (dropWeek == -1 || dropValue < dropPoints))
                        {
                            dropWeek = k;
                            dropPoints = dropValue;
                        }
                    }
                    else if (results[k].Has(mandatoryFlag))
                    {
                        // A mandatory flag on a week with no tournament, or one that does not
                        // count, still takes a place from the budget.
                        bestLeft--;
                    }
                }

                // Non-WTA seniors with more than eight Male TypeRank weeks get their drop week
                // back. The week's counted flag is cleared, dropPoints (0 here) is subtracted from
                // TotalPoint, and one best-week place is given back.
                if (!m_WTA && kind == TourKind.Senior && mainCount > 8 && dropWeek != -1)
                {
                    results[dropWeek].ClearFor(countedFlag, SetMode.Current);
                    drawSlot.TotalPoint -= (ushort)dropPoints;
                    bestLeft++;
                }

                // Weeks from where scanning stopped up to 51 lose any counted flag left over from
                // an earlier run.
                while (k < 52)
                {
                    results[k].ClearFor(countedFlag, SetMode.Current);
                    k++;
                }

                // The caller's dropCount is taken from the places that remain. The assert then
                // expects at least 5 places for seniors, or 2 under m_WTA.
                bestLeft -= dropCount;
                Assert.IsTrue(kind != TourKind.Senior || bestLeft >= (m_WTA ? 2 : 5), string.Empty);
                // Greedy choice of best weeks: each round takes the highest-scoring uncounted week
                // with this partner. For example, with 10 places and weeks of 300, 150 and 0
                // points, it adds 300, then 150, and then stops.
                for (j = 0; j < bestLeft; j++)
                {
                    int bestPoints = 0;
                    int bestWeek = -1;
                    // The same exclusions as above apply here: played weeks lost in round 0, and
                    // an unplayed current week, are skipped.
                    for (k = 0; k < weekCount; k++)
                    {
                        if (results[k].Partner == partner)
                        {
                            if (!results[k].Has(ContractFlag.Played) || results[k].LostRound != 0)
                            {
                                if (k != weekCount - 1 || results[k].Has(ContractFlag.Played))
                                {
                                    int points = results[k].Points[(int)kind][1] + results[k].Faults[(int)kind][1];
                                    Assert.IsTrue(points >= 0, string.Empty);
                                    if (!results[k].HasFor(countedFlag, SetMode.Current) && points > bestPoints)
                                    {
                                        bestPoints = points;
                                        bestWeek = k;
                                    }
                                }
                            }
                        }
                    }

                    // Without any positive week left, the remaining places stay unused.
                    if (bestPoints == 0)
                    {
                        break;
                    }

                    // Flagging the chosen week stops later rounds from choosing it again.
                    results[bestWeek].Set(countedFlag, SetMode.Current);
                    drawSlot.TotalPoint += (ushort)bestPoints;
                    // Spot only grows from best weeks, so two pairs with the same TotalPoint can
                    // still differ in how much came from forced-rank weeks.
                    drawSlot.Spot += (ushort)bestPoints;
                }

                // Only the first pass places pairs in the order list. The second pass just
                // refreshes totals and counted flags.
                if (!secondPass)
                {
                    // A pair with no points gives its slot back instead of being ranked.
                    if ((int)drawSlot.TotalPoint == 0)
                    {
                        drawSlot.Reset();
                    }
                    else if (slot == -1)
                    {
                        // When the table is full the new pair competes with the weakest stored
                        // pair, starting from a bound above any total. It takes that slot only
                        // when its own total is strictly larger.
                        int minPoints = 16777215;
                        int minIndex = -1;
                        for (j = 0; j < MaxSlots; j++)
                        {
                            if (DrawSlots[(int)kind][j].TotalPoint < minPoints)
                            {
                                Assert.IsTrue(DrawSlots[(int)kind][j].Wins != -1, string.Empty);
                                minPoints = (int)DrawSlots[(int)kind][j].TotalPoint;
                                minIndex = j;
                            }
                        }

                        Assert.IsTrue(minIndex != -1, string.Empty);
                        // Replacing the weakest pair records the slot in the order list and stamps
                        // it, so later weeks of the same pair reuse it.
                        if (DrawSlots[(int)kind][minIndex].TotalPoint < drawSlot.TotalPoint)
                        {
                            DrawSlots[(int)kind][minIndex].CopyFrom(drawSlot);
                            DrawResultsTable[0][minIndex].Grid[(int)kind][1][1] = minIndex;
                            SlotMarks[minIndex] = (sbyte)weekCount;
                        }
                    }
                    else
                    {
                        // A new or reused slot is listed at its own index. This leaves gaps that
                        // the compaction below closes.
                        DrawResultsTable[0][slot].Grid[(int)kind][1][1] = slot;
                    }
                }
            }
        }

        // The second pass ends here. Compacting, sorting and position assignment happen only once.
        if (secondPass)
        {
            return;
        }

        // Packs the order list: each empty entry from the front is paired through Telemetry.dkh
        // with the last filled entry found from the back, until the two scans meet. SortSlots
        // counts entries only up to the first -1, so filled entries after a gap would otherwise be
        // left out of the sort.
        int last = 199;
        for (i = 0; i < MaxSlots; i++)
        {
            if (DrawResultsTable[0][i].Grid[(int)kind][1][1] == -1)
            {
                while (last > i)
                {
                    if (DrawResultsTable[0][last].Grid[(int)kind][1][1] != -1)
                    {
                        DrawSlot moved = DrawSlots[(int)kind][DrawResultsTable[0][last].Grid[(int)kind][1][1]];
                        Assert.IsTrue(moved.Wins != -1, string.Empty);
                        Telemetry.dkh(ref DrawResultsTable[0][i].Grid[(int)kind][1][1], ref DrawResultsTable[0][last].Grid[(int)kind][1][1]);
                        last--;
                        break;
                    }

                    last--;
                }

                if (last <= i)
                {
                    break;
                }
            }
        }

        // Sorts the packed list by the pairs' ranking through RankComparer.
        SortSlots(kind, 1, 1, RankComparer);
        // Walks the sorted list to turn order into positions, stopping at the first empty entry.
        for (i = 0; i < MaxSlots; i++)
        {
            slotIndex = DrawResultsTable[0][i].Grid[(int)kind][1][1];
            if (slotIndex == -1)
            {
                break;
            }

            Assert.IsTrue((uint)slotIndex < 200u, string.Empty);
            DrawSlot current = DrawSlots[(int)kind][slotIndex];
            // Tied pairs share the earlier position, so totals of 900, 900 and 800 with equal Spot
            // and Group2 give positions 0, 0 and 2.
            current.Pos = (short)i;
            if (i != 0)
            {
                DrawSlot previous = DrawSlots[(int)kind][DrawResultsTable[0][i - 1].Grid[(int)kind][1][1]];
                if (current.TotalPoint == previous.TotalPoint && current.Spot == previous.Spot && current.Group2 == previous.Group2)
                {
                    current.Pos = previous.Pos;
                }
            }

            // In weekly mode Seed2 turns from the previous position into the movement. For
            // example, 5 then 2 gives 3, meaning the pair climbed three places. Other
            // non-recompute modes write NoRankValue, and Recompute leaves Seed2 as it is.
            if (mode == RankingMode.Weekly && current.Seed2 != -1)
            {
                current.Seed2 -= current.Pos;
            }
            else if (mode != RankingMode.Recompute)
            {
                current.Seed2 = NoRankValue;
            }

            PlayerState first = GetPlayer(current.Wins);
            PlayerState second = GetPlayer(current.Losses);
            Assert.IsTrue(first != null && first.Compet != null && second != null && second.Compet != null, string.Empty);
            CompetitorSlot firstCompet = first.Compet[1];
            CompetitorSlot secondCompet = second.Compet[1];
            int firstPos = current.Pos;
            int secondPos = current.Pos;
            if (firstCompet.Rank[(int)kind][0].Pos > secondCompet.Rank[(int)kind][0].Pos)
            {
                Telemetry.dkh(ref firstPos, ref secondPos);
            }

            // A player can belong to several pairs. Because the list is sorted, the first pair
            // reached gives the best position, and the assert expects it to land on an unassigned
            // player.
            if (firstPos < firstCompet.Rank[(int)kind][1].Pos || firstCompet.Rank[(int)kind][1].Pos == -1)
            {
                Assert.IsTrue(firstCompet.Rank[(int)kind][1].Pos == -1, string.Empty);
                firstCompet.Rank[(int)kind][1].Pos = (short)firstPos;
                firstCompet.Rank[(int)kind][1].TotalPoint = current.TotalPoint;
                // Players whose career is archived keep a second copy of the position in
                // CourtTiles[1][1].
                if (firstCompet.CareerArchived)
                {
                    sb(current.Wins).CourtTiles[1][1].Pos[(int)kind][1] = (short)firstPos;
                }

                // Rank2 becomes the movement since the last ranking, or NoRankValue when the
                // player had no earlier position.
                if (mode != RankingMode.Recompute)
                {
                    if (firstCompet.Rank[(int)kind][1].Rank2 == -1)
                    {
                        firstCompet.Rank[(int)kind][1].Rank2 = NoRankValue;
                    }
                    else
                    {
                        firstCompet.Rank[(int)kind][1].Rank2 -= (short)firstPos;
                    }
                }
            }

            // The second member gets the same treatment as the first: it takes the pair's position
            // only if it has none yet.
            if (secondPos < secondCompet.Rank[(int)kind][1].Pos || secondCompet.Rank[(int)kind][1].Pos == -1)
            {
                Assert.IsTrue(secondCompet.Rank[(int)kind][1].Pos == -1, string.Empty);
                secondCompet.Rank[(int)kind][1].Pos = (short)secondPos;
                secondCompet.Rank[(int)kind][1].TotalPoint = current.TotalPoint;
                if (secondCompet.CareerArchived)
                {
                    sb(current.Losses).CourtTiles[1][1].Pos[(int)kind][1] = (short)secondPos;
                }

                if (mode != RankingMode.Recompute)
                {
                    if (secondCompet.Rank[(int)kind][1].Rank2 == -1)
                    {
                        secondCompet.Rank[(int)kind][1].Rank2 = NoRankValue;
                    }
                    else
                    {
                        secondCompet.Rank[(int)kind][1].Rank2 -= (short)secondPos;
                    }
                }
            }
        }

        // Copies each active player's pair position into the CourtTiles entries reached through
        // sb(TourNum): one entry, or two for an archived career.
        for (i = 0; i < EntryLimit; i++)
        {
            int playerNum = ActiveIndices[i];
            PlayerState player = GetPlayer(playerNum);
            PlayerRank rank = player.Compet[1].Rank[(int)kind][1];
            j = 0;
            while (j < (player.Compet[1].CareerArchived ? 2 : 1))
            {
                global::MatchState entry = sb(player.TourNum).CourtTiles[1][j];
                // A player with no points, or a total that reads as -1 when cast to short, is
                // written as unranked.
                if (rank.TotalPoint == 0 || (short)rank.TotalPoint == -1)
                {
                    entry.Pos[(int)kind][1] = -1;
                }
                else
                {
                    entry.Pos[(int)kind][1] = rank.Pos;
                }

                j++;
            }
        }

        // The second pass needs the positions and the packed order list produced above in order to
        // find each ranked player's pair.
        RecalculateStandings(kind, mode, dropCount, true);
    }

    /// <summary>
    /// Sorts one cell of DrawResultsTable row-by-row through SortBuffer. The comparer decides the
    /// order and can read the coordinates placed in the static sort fields.
    /// </summary>
    internal void SortSlots(TourKind kind, int step, int round, IComparer comparer = null)
    {
        int count;
        // The pair-order grid is sorted only up to its first -1, so it must be packed first. All
        // other grids sort GetPlayerCount(kind) entries.
        if (step == 1 && round == 1)
        {
            int j;
            for (j = 0; j < MaxSlots; j++)
            {
                int slot = DrawResultsTable[0][j].Grid[(int)kind][1][1];
                if (slot == -1)
                {
                    break;
                }

                Assert.IsTrue(DrawSlots[(int)kind][slot].Wins != -1, string.Empty);
            }

            count = j;
        }
        else
        {
            // Other grids are assumed to hold one entry per player of the kind.
            count = GetPlayerCount(kind);
        }

        for (int i = 0; i < count; i++)
        {
            SortBuffer[i] = DrawResultsTable[0][i].Grid[(int)kind][step][round];
        }

        // These statics are written before Array.Sort so that the comparer sees which kind, step
        // and round it is ordering.
        SortTour = kind;
        SortStep = step;
        SortRound = round;
        // Sorts only the first count entries, so the rest of SortBuffer, which may be stale, never
        // takes part.
        Array.Sort(SortBuffer, 0, count, comparer ?? DefaultComparer);
        for (int i = 0; i < count; i++)
        {
            DrawResultsTable[0][i].Grid[(int)kind][step][round] = SortBuffer[i];
        }
    }

    /// <summary>
    /// Writes the same value into one cell of rows 0 to 7 of DrawResultsTable.
    /// </summary>
    internal void SetAllSlots(TourKind kind, int slot, int step, int round, int value)
    {
        for (int i = 0; i < 8; i++)
        {
            DrawResultsTable[i][slot].Grid[(int)kind][step][round] = value;
        }
    }

    /// <summary>
    /// Builds a one-line text giving the calendar year slot, week and weekday, the last bank chosen
    /// through SelectBank and the tour side. Its MinRanking shows as -1 when no bank has been
    /// selected.
    /// </summary>
    internal string DescribeState()
    {
        return string.Format(" ; Year = {0}; Week = {1} ; DayOfWeek = {2} ; LastTrnBnk = Ini.{3}/{4}-{5}/{6} (may not be the crashing one)", new object[]
        {
            Calendar.Slot,
            Calendar.Week,
            Calendar.DayOfWeek,
            (CurrentBank != null) ? CurrentBank.MinRanking : -1,
            this.BankIndex,
            this.CurrentBank,
            m_WTA ? "WTA" : "ATP"
        });
    }

    /// <summary>
    /// Keeps the bank index and its tournament together so that DescribeState reports a matching
    /// pair.
    /// </summary>
    internal Tournament SelectBank(int index)
    {
        BankIndex = index;
        CurrentBank = Tournaments[index];
        return CurrentBank;
    }

    /// <summary>
    /// Counts the players of a country, optionally leaving out humans.
    /// </summary>
    internal int CountByCountry(int country, bool includeHumans, bool activeOnly = false)
    {
        int count = 0;
        // activeOnly walks the player numbers listed in ActiveIndices. Otherwise it takes player
        // numbers 0 to ActiveCount-1 directly.
        int limit = activeOnly ? EntryLimit : ActiveCount;
        for (int i = 0; i < limit; i++)
        {
            int playerNum = activeOnly ? ((int)ActiveIndices[i]) : i;
            if (!includeHumans && IsHuman(playerNum))
            {
                continue;
            }

            if (sb(playerNum).Country == country)
            {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// Aligns a human player's weekly entries (weeks 1 to 52) with a partner's. Without a partner
    /// it clears doubles from every week that has an entry, and any week left with neither singles
    /// nor doubles loses its tournament.
    /// </summary>
    internal void CopyDrawEntries(int playerNum, int partnerNum = -1)
    {
        PlayerState player = GetPlayer(playerNum);
        CoachData.PlayerState.TournamentEntry[] entries = GetTourDraw(player).Tournaments;
        CoachData.PlayerState.TournamentEntry[] partnerEntries = null;
        if (partnerNum != -1)
        {
            PlayerState partner = GetPlayer(partnerNum);
            Assert.IsTrue(IsHuman(partnerNum), string.Empty);
            partnerEntries = Squads[partner.CoachNum].Players[(int)partner.Fitness].Tournaments;
        }

        // Week 0 of the entry arrays is not touched here.
        for (int week = 1; week <= 52; week++)
        {
            // Without a partner, only weeks that already hold a tournament need updating. With a
            // partner, every week is aligned.
            if (entries[week].Tournament != -1 || partnerEntries != null)
            {
                if (partnerEntries != null)
                {
                    // The doubles choice always follows the partner.
                    entries[week].Double = partnerEntries[week].Double;
                    if (partnerEntries[week].Tournament != -1 && entries[week].Double)
                    {
                        // Joining the partner's doubles at a different tournament rules out
                        // singles at the old one, so Single is cleared before the tournament is
                        // switched.
                        if (entries[week].Tournament != partnerEntries[week].Tournament)
                        {
                            entries[week].Single = false;
                        }

                        entries[week].Tournament = partnerEntries[week].Tournament;
                    }
                }
                else
                {
                    // With no partner given, doubles cannot stand.
                    entries[week].Double = false;
                }

                // An entry with neither event chosen is turned back into no tournament (-1).
                if (!entries[week].Single && !entries[week].Double)
                {
                    entries[week].Tournament = -1;
                }
            }
        }
    }
}
