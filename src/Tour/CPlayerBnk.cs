/*
 * Keeps one player's record: 42-entry skill, base and potential arrays, talents, Calendar slots,
 * per-year rank and single/double histories, outfits and a nested rank state. It moves that record
 * through versioned binary save and load, copies and option-file reads. RecalculateSkills turns a
 * year's rank into a target overall rating through SkillCurves, then rescales BaseSkills in an
 * iterative solver until the three weighted CGame.Saves scores match that target.
 * RefreshPotential, ApplyAgeDecay and GetSkillCap bound the results by potential, age and human or
 * intern state. UpdateAgeStatus and GetYearRank derive junior status and estimated ranks from
 * Calendar. Static buffers such as ScoreBuffer, YearSkills and SkillBackup are shared by every
 * instance.
 */
using System;
using UnityEngine;

namespace n {
    internal partial class CPlayerBnk {
        /// <summary>
        /// Per-player rank state that Save writes right after LoadFactor and AgeDecay; its Load can
        /// also push BestRank back into the owning CPlayerBnk.
        /// </summary>
        internal class PlayerRankState {
            internal sbyte SlotA;
            internal sbyte SlotB;
            internal sbyte SlotC;
            internal bool HasHistory;
            /// <summary>
            /// Null is a valid state here and survives a Write/Load round trip through a length of
            /// -1.
            /// </summary>
            internal float[] RankPerYear;
            internal float LastRating;
            internal short BestRank;
            internal short Sequence;

            public PlayerRankState () { }
            /// <summary>
            /// Writes the fields in exactly the order Load reads them, with the array length as an
            /// sbyte before its elements; returns 0 in every case.
            /// </summary>
            internal int Write (global::SaveStream stream) {
                stream.duq (this.SlotA);
                stream.duq (this.SlotB);
                stream.duq (this.SlotC);
                stream.dul (this.HasHistory);
                if (this.RankPerYear != null) {
                    stream.duq ((sbyte) this.RankPerYear.Length);
                    for (int i = 0; i < this.RankPerYear.Length; i++) {
                        stream.dug (this.RankPerYear[i]);
                    }
                } else {
                    // A length of -1 marks a null array; Load turns any negative count back into
                    // null.
                    stream.duq (-1);
                }
                stream.dug (this.LastRating);
                stream.duh (this.BestRank);
                stream.duh (this.Sequence);
                return 0;
            }

            /// <summary>
            /// Reads the fields in the order Write emits them. The owner's BestRank may change
            /// between reading BestRank and Sequence, but that update reads nothing from the
            /// stream, so the read order stays aligned.
            /// </summary>
            internal void Load (global::SaveStream stream, int version, CPlayerBnk owner, bool keepOwner = false) {
                this.SlotA = stream.dtz ();
                this.SlotB = stream.dtz ();
                this.SlotC = stream.dtz ();
                this.HasHistory = stream.dtu ();
                int count = (int) stream.dtz ();
                if (count >= 0) {
                    // The existing array is reused only when its length already matches the stored
                    // count; a count of 0 gives an empty array, not null.
                    if (this.RankPerYear == null || this.RankPerYear.Length != count) {
                        this.RankPerYear = new float[count];
                    }
                    for (int i = 0; i < this.RankPerYear.Length; i++) {
                        this.RankPerYear[i] = stream.dtp ();
                    }
                } else {
                    this.RankPerYear = null;
                }
                this.LastRating = stream.dtp ();
                this.BestRank = stream.dtq ();
                // With keepOwner false the stored BestRank wins: if it differs from the owner's
                // and CGame.Saves.ry(owner) is false, the owner adopts it and TournamentData.sv is
                // called on the owner.
                if (!keepOwner) {
                    if (owner.BestRank != this.BestRank && !global::CGame.Saves.ry (owner)) {
                        owner.BestRank = this.BestRank;
                        global::TournamentData.sv (owner, false, -1f);
                    } else if (this.BestRank == 0 && !string.IsNullOrEmpty (owner.Name) && !global::CGame.Saves.ry (owner)) {
                        owner.BestRank = this.BestRank = (short) global::TournamentData.NextInt (100);
                        global::TournamentData.sv (owner, false, -1f);
                    }
                }
                this.Sequence = stream.dtq ();
            }

            internal void CopyFrom (CPlayerBnk.PlayerRankState other) {
                this.SlotA = other.SlotA;
                this.SlotB = other.SlotB;
                this.SlotC = other.SlotC;
                this.HasHistory = other.HasHistory;
                this.RankPerYear = ArrayUtil.chm<float> (other.RankPerYear);
                this.LastRating = other.LastRating;
                this.BestRank = other.BestRank;
                this.Sequence = other.Sequence;
            }
        }
        internal struct PhotoInfo {
            internal string Name;
            internal Vector2 PhotoSize;
        }

        internal partial class SkillWeight {
            internal float Weight;

            public SkillWeight () { }
        }
        /// <summary>
        /// Four rows; GetCurveValue picks one by CGame.Saves.CurrentBank2. In each row, rank [0]
        /// maps to output [2], rank [1] maps to [3], and rank 1 maps to [4]. Between [0] and [1]
        /// the curve is linear, and better than [1] it is shaped by the exponent [5].
        /// </summary>
        internal static float[][] SkillCurves = new float[][] {
            new float[] { 0x4B0, 100f, 0.05f, 0.55f, 0.87f, 1.75f },
            new float[] { 0x4B0, 75f, 0.05f, 0.5f, 0.8f, 1.75f },
            new float[] { 0x4B0, 100f, 0.05f, 0.55f, 0.87f, 1.25f },
            new float[] { 0x4B0, 75f, 0.05f, 0.5f, 0.8f, 1.25f }
        };
        /// <summary>
        /// The first 42 names line up with the 42-entry skill arrays; FindSkillIndex searches only
        /// those, so the later names never match there.
        /// </summary>
        internal static string[] SkillNames = new string[] { "Forehand_Power", "Forehand_Consistency", "Forehand_Precision", "Backhand_Power", "Backhand_Consistency", "Backhand_Precision", "Service_Power", "Service_Consistency", "Service_Precision", "Return", "Lob", "Passing", "Dropshot", "Counter", "ForehandVolley", "BackhandVolley", "Smash", "NetPresence", "Topspin", "Speed", "Stamina", "Tonicity", "Reflexes", "Strength", "ShortTermForm", "LongTermForm", "InjuryRisk", "Concentration", "Focus", "ColdBlood", "Constancy", "Tactic", "Positioning", "SelfEsteem", "Motivation", "Experience", "DoubleSpirit", "Surface_Slow", "Surface_MidSlow", "Surface_Normal", "Surface_MidFast", "Surface_Fast", "SurfaceSpeed", "Energy", "Stress", "EnergyMax", "TotalPoints", "Level", "SubLevel", "Preview", "AutoPos", "Breath" };
        internal static string[] ShotNames = new string[] { "Forehand", "Backhand", "VolleyFH", "VolleyBH", "Smash", "1stService", "2ndService" };
        /// <summary>
        /// The three score weights sum to 3.0, so dividing the weighted sum by TotalWeight (300)
        /// equals the weighted average divided by 100.
        /// </summary>
        private const float FirstScoreWeight = 1.6f;
        private const float SecondScoreWeight = 0.6f;
        private const float ThirdScoreWeight = 0.8f;
        internal const float TotalWeight = 300f;
        internal static float[] ScoreWeights = new float[] { FirstScoreWeight, SecondScoreWeight, ThirdScoreWeight };
        /// <summary>
        /// One category code per skill index: 42 entries with values from -2 to 2.
        /// </summary>
        internal static int[] SkillCategories = new int[] {
            2,
            2,
            2,
            2,
            2,
            2,
            2,
            2,
            2,
            0,
            1,
            0,
            1,
            1,
            2,
            2,
            1,
            2,
            -1,
            2,
            2,
            2,
            0,
            0,
            -1,
            -1,
            -1,
            0,
            2,
            0,
            0,
            0,
            0,
            0,
            0,
            -1,
            -1,
            -2,
            -2,
            -2,
            -2,
            -2
        };
        /// <summary>
        /// Its value is read in RecalculateSkills to choose how a year without an explicit rank is
        /// resolved.
        /// </summary>
        internal static global::CGameSys.CIniEntry RankModeEntry;
        internal static global::PresetSet[] OutfitItems = new global::PresetSet[] {
            new global::PresetSet () { Name = "Shirt", NbPreset = 0, IsLocked = false, Scale = 0.05f, Offset = 0.01f },
            new global::PresetSet () { Name = "Shorts", NbPreset = 0, IsLocked = false, Scale = 0.05f, Offset = 0.01f },
            new global::PresetSet () { Name = "Skin", NbPreset = 11, IsLocked = false, Scale = 0f, Offset = 0f },
            new global::PresetSet () { Name = "Eyes", NbPreset = 6, IsLocked = false, Scale = 0f, Offset = 0f },
            new global::PresetSet () { Name = "Hair", NbPreset = 6, IsLocked = false, Scale = 0f, Offset = 0.005f },
            new global::PresetSet () { Name = "Cuff", NbPreset = 0, IsLocked = true, Scale = 0.2f, Offset = 0.8f },
            new global::PresetSet () { Name = "Socks", NbPreset = 0, IsLocked = false, Scale = 0.025f, Offset = 0.95f },
            new global::PresetSet () { Name = "Shoes", NbPreset = 0, IsLocked = false, Scale = 0.1f, Offset = 0f },
            new global::PresetSet () { Name = "Racket", NbPreset = 0, IsLocked = false, Scale = 0.3f, Offset = 0f },
            new global::PresetSet () { Name = "RacketHandle", NbPreset = 0, IsLocked = false, Scale = 0.35f, Offset = 0.1f },
            new global::PresetSet () { Name = "RacketString", NbPreset = 0, IsLocked = false, Scale = 0.15f, Offset = 0.7f },
            new global::PresetSet () { Name = "Glasses", NbPreset = 0, IsLocked = true, Scale = 0.05f, Offset = 0f },
            new global::PresetSet () { Name = "Hat", NbPreset = 0, IsLocked = true, Scale = 0.05f, Offset = 0f },
            new global::PresetSet () { Name = "FacialHair", NbPreset = 6, IsLocked = true, Scale = 0f, Offset = 0.005f }
        };
        internal static System.Collections.Generic.Dictionary<string, global::PresetSet> OutfitItemsByName = new System.Collections.Generic.Dictionary<string, global::PresetSet> ();
        internal static global::Localizer.MatchStat[] MatchStats = new global::Localizer.MatchStat[ 2 ];
        /// <summary>
        /// All entries start false. In ScaleSkills, flagged skills get about half the change of
        /// unflagged ones.
        /// </summary>
        internal static bool[] SkillBoostable = new bool[42];
        /// <summary>
        /// Per-skill flag for the RecalculateSkills solver: only true entries are rebuilt from
        /// BaseSkills and the scale. Entries 27, 29 and 30 are false, so the Concentration,
        /// ColdBlood and Constancy values that adjust the target keep their values through the
        /// solver.
        /// </summary>
        internal static bool[] SkillTrainable = new bool[] { true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, false, true, true, true, true, true, false, false, false, false, true, false, false, true, true, true, false, false, false, false, false, false, false, false };
        /// <summary>
        /// A rank from 0 up to this value ends the junior span in GetJuniorYears and blocks AI
        /// junior status in UpdateAgeStatus.
        /// </summary>
        internal static int RetireRankLimit = 125;
        internal short StartRank;
        internal short BestRank;
        internal short Country;
        internal short ExtraInfo;
        internal short TourNum;
        internal float[] RankPerYear;
        internal float[] SingleDoublePerYear;
        internal float ExtraValue;
        internal float SingleDouble;
        internal ulong[] BitFlags;
        /// <summary>
        /// Cache for GetJuniorYears, which recomputes it only while it holds -1.
        /// </summary>
        internal sbyte CachedJuniorYears;
        internal PhotoInfo[] Photos;
        public static string EmptyText = string.Empty;
        internal byte GruntFrequency;
        internal byte SurnameStart;
        internal string Grunt;
        /// <summary>
        /// Upper bound on solver passes in RecalculateSkills; reaching it trips an assertion and
        /// keeps the last pass's skills.
        /// </summary>
        internal const int SolverIterations = 30;
        internal float LoadFactor;
        internal float AgeDecay;
        internal int ReservedSlot;
        internal bool IsDirty;
        internal short Rank;
        /// <summary>
        /// Year argument of the last non-human RecalculateSkills run; a repeat call with the same
        /// year and no rank returns early. ResetLockedYear stores -999 to invalidate it.
        /// </summary>
        internal short LockedYear;
        internal bool Junior;
        internal bool IsUnder18;
        internal bool TurnsSeniorThisYear;
        /// <summary>
        /// UpdateAgeStatus sets this to (18 - age) / 4 for players 18 or younger and to 0
        /// otherwise. It is not clamped above, so age 12 gives 1.5.
        /// </summary>
        internal float JuniorFactor;
        /// <summary>
        /// UpdateAgeStatus computes this as the days left until 6570 days of age, clamped at 0;
        /// Save writes it only when withRank is set.
        /// </summary>
        internal int JuniorNbDay;
        /// <summary>
        /// Takes the outfit entries beyond Outfit.Length during Load, so the stream position still
        /// moves past them.
        /// </summary>
        private static SOutfitCfg DummyOutfit = new SOutfitCfg ();
        internal const string PhotoFolder = "PlayerPhotos";
        internal static readonly string[] PhotoKeys = new string[2] { "Photo_Headshot", "Photo_Body" };
        /// <summary>
        /// In ParsePhotos, the size of photo entry i is divided by PhotoDivisors[i].
        /// </summary>
        internal static readonly float[] PhotoDivisors = new float[2] { 64f, 256f };

        internal static string[] AnimationKeys = new string[] { "AnimServe", "AnimFH", "AnimBH", "AnimSliceBH", "AnimSliceFH", "AnimReturn", "AnimVolleyFH", "AnimVolleyBH", "AnimSmashFH", "AnimSmashBH", "AnimIdle", "AnimThrowRacquet", "AnimHitRacquet", "AnimStupid", "AnimApplause", "AnimRagingFist", "AnimCheerFist", "AnimCheerJump", "AnimSorry", "AnimVictory", "AnimVictoryGreat" };
        private static readonly float[] SkillScratch = new float[42];
        /// <summary>
        /// Shared score scratch: ComputeOverall fills it when the caller gives no array, and
        /// RecalculateSkills overwrites it on every solver pass.
        /// </summary>
        private static readonly float[] ScoreBuffer = new float[3];
        /// <summary>
        /// Skills raised by ApplyTrainingGain, each by round(gain × Weight).
        /// </summary>
        private static readonly SkillWeight[] PrimarySkillWeights = new SkillWeight[] {
            new SkillWeight () { Skill = global::BalanceConfig.eel, Weight = 1f },
            new SkillWeight () { Skill = global::BalanceConfig.eem, Weight = 0.75f },
            new SkillWeight () { Skill = global::BalanceConfig.eeo, Weight = 1f },
            new SkillWeight () { Skill = global::BalanceConfig.eep, Weight = 0.75f },
            new SkillWeight () { Skill = global::BalanceConfig.eer, Weight = 0.5f },
            new SkillWeight () { Skill = global::BalanceConfig.eeu, Weight = 0.5f },
            new SkillWeight () { Skill = global::BalanceConfig.eev, Weight = 1f },
            new SkillWeight () { Skill = global::BalanceConfig.eez, Weight = 1f },
            new SkillWeight () { Skill = global::BalanceConfig.eex, Weight = 0.5f },
            new SkillWeight () { Skill = global::BalanceConfig.eey, Weight = 0.5f },
            new SkillWeight () { Skill = global::BalanceConfig.yb, Weight = 0.5f }
        };
        /// <summary>
        /// These take the clipped excess from PrimarySkillWeights in ApplyTrainingGain, shared out
        /// by weight among the entries still under 100.
        /// </summary>
        private static readonly SkillWeight[] OverflowSkillWeights = new SkillWeight[] {
            new SkillWeight () { Skill = global::BalanceConfig.eeq, Weight = 0.5f },
            new SkillWeight () { Skill = global::BalanceConfig.ees, Weight = 0.5f },
            new SkillWeight () { Skill = global::BalanceConfig.eet, Weight = 0.5f },
            new SkillWeight () { Skill = global::BalanceConfig.efa, Weight = 1f },
            new SkillWeight () { Skill = global::BalanceConfig.efb, Weight = 1f }
        };
        /// <summary>
        /// CGame.Saves.bgd fills this when ComputeOverall is given a year; it is one slot longer
        /// than the skill arrays.
        /// </summary>
        private static readonly float[] YearSkills = new float[43];
        /// <summary>
        /// Holds a human player's Skill values while RefreshPotential runs RecalculateSkills, and
        /// is copied back afterwards.
        /// </summary>
        internal static readonly float[] SkillBackup = new float[42];
        /// <summary>
        /// The Potential entries that ApplyAgeDecay scales by the age factor.
        /// </summary>
        internal static readonly global::BalanceConfig[] AgingSkills = new global::BalanceConfig[] { global::BalanceConfig.efa, global::BalanceConfig.efb, global::BalanceConfig.efc, global::BalanceConfig.efd, global::BalanceConfig.efe, global::BalanceConfig.efg };
        internal const float TalentBonusScale = 0.3f;
        /// <summary>
        /// In SingleDoublePerYear, -10 means no per-year value: SetSingleDouble writes it, and
        /// GetSingleDoubleValue then falls back to SingleDouble.
        /// </summary>
        internal const int UnsetMarker = -10;
        internal string Name = string.Empty;
        internal string DisplayName = string.Empty;
        internal string CompactName = string.Empty;
        internal string Strategy = "-1";
        /// <summary>
        /// Current derived skills, 42 entries to match the 0x2a loops; RecalculateSkills rebuilds
        /// them from BaseSkills.
        /// </summary>
        internal float[] Skill = new float[42];
        internal float[] BaseSkills = new float[42];
        internal float[] Potential = new float[42];
        /// <summary>
        /// Slots 0x1f and 0x20 hold the double-handed flags, 0x21 and 0x22 feed GetStaminaTalent
        /// and GetSpeedTalent, and 0x23 to 0x25 hold the head scales from LoadHeadScales.
        /// </summary>
        internal float[] Talent = new float[38];
        /// <summary>
        /// Slots used in this class: 0 is the day and 1 the month (see InitBirthDay), 2 the birth
        /// year, 3 the birthday as a day-of-year count, 4 the first recorded year, 5 the number of
        /// recorded years, and 7 the year from which GetSingleDoubleValue returns 1.
        /// </summary>
        internal short[] Calendar = new short[8];
        internal string[] AnimOverrides = new string[21];
        internal sbyte[] ExtraTraits = new sbyte[30];
        internal SOutfitCfg[] Outfit = ArrayFactory.ec (18);
        internal PlayerRankState RankData = new PlayerRankState ();
        internal global::MatchState[][] CourtTiles = ArrayFactory.eh (2, 52);
        /// <summary>
        /// Formats as TourNum-Name; for example, TourNum 7 with a null Name gives "7--unset--".
        /// </summary>
        public override string ToString () {
            return this.TourNum + "-" + (this.Name ?? "--unset--");
        }
        /// <summary>
        /// Current format version. Save returns it, and Load accepts older versions through its
        /// version checks.
        /// </summary>
        internal static int SaveVersion () { return 13; }
        /// <summary>
        /// Writes the record in the exact order Load reads it for version 13. Precondition: when
        /// RankPerYear is not null it has at least Calendar[5] entries, because that many are
        /// written, not its own length.
        /// </summary>
        internal int Save (global::SaveStream stream, bool withRank = false) {
            stream.dus (this.Name);
            stream.duh (this.StartRank);
            stream.duh (this.BestRank);
            stream.duh (this.Country);
            stream.duh (this.ExtraInfo);
            stream.dup ((byte) this.Style);
            // Skill, BaseSkills and Potential are written interleaved per index, as 42 triples.
            for (int i = 0; i < 0x2a; i++) {
                stream.dug (this.Skill[i]);
                stream.dug (this.BaseSkills[i]);
                stream.dug (this.Potential[i]);
            }
            // Talent carries a byte count prefix so Load can accept a different count; saves
            // before version 11 hold 35 talents with no prefix.
            stream.dup ((byte) this.Talent.Length);
            for (int j = 0; j < this.Talent.Length; j++) {
                stream.dug (this.Talent[j]);
            }
            stream.dug (this.ExtraValue);
            stream.dug (this.SingleDouble);
            for (int k = 0; k < this.Calendar.Length; k++) {
                stream.duh (this.Calendar[k]);
            }
            // A bool flag instead of a length: Load sizes the array from Calendar[5], which is
            // written earlier.
            stream.dul (!(this.RankPerYear == null));
            if (this.RankPerYear != null) {
                for (int l = 0; (l < this.Calendar[5]); l++) {
                    stream.dug (this.RankPerYear[l]);
                }
            }
            // The length is written as an sbyte, with -1 for null, to match the negative-count
            // check in Load.
            stream.duq ((sbyte) ((this.SingleDoublePerYear != null) ? this.SingleDoublePerYear.Length : -1));
            if (this.SingleDoublePerYear != null) {
                for (int m = 0; (m < this.SingleDoublePerYear.Length); m++) {
                    stream.dug (this.SingleDoublePerYear[m]);
                }
            }
            stream.duh (this.TourNum);
            for (int n = 0; n < this.AnimOverrides.Length; n++) {
                // Null overrides are written as EmptyText, so each of the 21 slots takes one
                // string.
                stream.dus (this.AnimOverrides[n] ?? EmptyText);
            }
            stream.dus (this.Grunt);
            stream.dup (this.GruntFrequency);
            stream.dup (this.SurnameStart);
            // Pass 0 sets count to the index of the last non-empty outfit plus 1 and writes it.
            // Pass 1 writes that many configs, empty ones in between included. For example,
            // non-empty entries 0, 2 and 5 give count 6, and entries 0 to 5 are written.
            int count = 0;
            for (int pass = 0; pass < 2; pass++) {
                for (int index = 0; index < this.Outfit.Length; index++) {
                    SOutfitCfg cfg = this.Outfit[index];
                    if ((pass == 0) && !cfg.IsEmpty ()) { count = index + 1; }
                    if ((pass == 1) && (index < count)) { cfg.Write (stream); }
                }
                if (pass == 0) { stream.dup ((byte) count); }
            }
            stream.dug (this.LoadFactor);
            stream.dug (this.AgeDecay);
            // The nested rank state follows AgeDecay, which is where Load reads it for version 1
            // and later.
            this.RankData.Write (stream);
            stream.dup ((byte) this.ExtraTraits.Length);
            for (int t = 0; t < this.ExtraTraits.Length; t++) {
                stream.duq (this.ExtraTraits[t]);
            }
            // Written only when withRank is set. Load reads these two back only when fullState is
            // set and the version is 6 or more, so both flags must agree.
            if (withRank) {
                stream.duh (this.Rank);
                stream.duh ((short) this.JuniorNbDay);
            }
            return SaveVersion ();
        }
        /// <summary>
        /// Reads a record written by Save at the given version and fills in defaults for fields
        /// that older versions lack. fullState also stops RankData from overwriting this player's
        /// BestRank and turns on reading Rank and JuniorNbDay.
        /// </summary>
        internal void Load (global::SaveStream stream, int version, bool fullState = false) {
            // Invalidates the RecalculateSkills cache before any skill data changes.
            this.ResetLockedYear ();
            this.Name = stream.dua ();
            this.StartRank = stream.dtq ();
            this.BestRank = stream.dtq ();
            this.Country = stream.dtq ();
            this.ExtraInfo = stream.dtq ();
            this.Style = (global::Condition) stream.dty ();
            for (int s = 0; s < 0x2a; s++) {
                this.Skill[s] = stream.dtp ();
                this.BaseSkills[s] = stream.dtp ();
                this.Potential[s] = stream.dtp ();
            }
            // Before version 11 there is no count and 35 talents are stored. Stored values past
            // Talent.Length (38) are read and dropped.
            int talentCount = (version < 11) ? 35 : stream.dty ();
            for (int count = talentCount, i = 0; (i < count); i++) {
                float value = stream.dtp ();
                if (i < this.Talent.Length) {
                    this.Talent[i] = value;
                }
            }
            // Up to version 11, slots 0x23 to 0x25 are set to 100, the same default LoadHeadScales
            // uses.
            if (version <= 11) { this.Talent[0x23] = this.Talent[0x24] = this.Talent[0x25] = 100f; }
            this.ExtraValue = stream.dtp ();
            this.SingleDouble = stream.dtp ();
            for (int j = 0; j < this.Calendar.Length; j++) {
                this.Calendar[j] = stream.dtq ();
            }
            // For one specific CurrentSave.Checksum value the stream holds one extra value here,
            // which is read and discarded.
            if (global::CGame.Saves.CurrentSave.Checksum == 202106020U) { stream.dtq (); }
            bool hasRanks = true;
            // Before version 2 there is no flag, and rank values are always read.
            if (version >= 2) { hasRanks = stream.dtu (); }
            if (hasRanks) {
                int years = this.Calendar[5];
                // The array grows only when it is too short, so a longer existing array keeps its
                // extra entries.
                if ((this.RankPerYear == null) || (this.RankPerYear.Length < years)) { this.RankPerYear = new float[years]; }
                for (int y = 0; (y < years); y++) {
                    this.RankPerYear[y] = stream.dtp ();
                }
            } else {
                this.RankPerYear = null;
            }
            // Unlike RankPerYear, this array is allocated anew at the stored length on every load.
            int length = (int) stream.dtz ();
            if (length >= 0) {
                this.SingleDoublePerYear = new float[length];
                for (int m = 0; (m < this.SingleDoublePerYear.Length); m++) {
                    this.SingleDoublePerYear[m] = stream.dtp ();
                }
            } else {
                this.SingleDoublePerYear = null;
            }
            this.TourNum = stream.dtq ();
            // Versions before 7 store one extra value after TourNum, which is skipped.
            if (version < 7) { stream.dtq (); }
            // Before version 8 the overrides were byte codes: 0xff means none, and any other code
            // becomes code + 1 in two digits, so code 4 becomes "05".
            if (version < 8) {
                for (int n = 0; (n < this.AnimOverrides.Length); n++) {
                    int code = (int) stream.dty ();
                    this.AnimOverrides[n] = (code == 0xff) ? EmptyText : (code + 1).ToString ("D2");
                }
            } else {
                for (int n = 0; (n < this.AnimOverrides.Length); n++) {
                    this.AnimOverrides[n] = stream.dua ();
                }
            }
            // Older grunt codes become strings: 0 stays "0" and others are zero-padded, so 7
            // becomes "07".
            if (version >= 13) {
                this.Grunt = stream.dua ();
            } else {
                int gruntCode = (int) stream.dty ();
                this.Grunt = (gruntCode == 0) ? "0" : gruntCode.ToString ("D2");
            }
            this.GruntFrequency = stream.dty ();
            this.SurnameStart = stream.dty ();
            // Number of stored outfit entries by version: 14 up to version 3, 15 for versions 4 to
            // 9, and a stored byte from version 10 on.
            int outfitCount = 18;
            if (version <= 3) { outfitCount = 14; }
            else if (version >= 10) { outfitCount = (int) stream.dty (); }
            else { outfitCount = 15; }
            for (int o = 0; (o < outfitCount); o++) {
                ((o < this.Outfit.Length) ? this.Outfit[o] : DummyOutfit).Load (stream, version);
            }
            // Entries the save did not include are cleared, not left over from a previous load.
            for (int o = outfitCount; (o < this.Outfit.Length); o++) {
                this.Outfit[o].Clear ();
            }
            this.LoadFactor = stream.dtp ();
            this.AgeDecay = stream.dtp ();
            // Version 0 records end here. RankData receives fullState as its keepOwner argument.
            if (version >= 1) {
                this.RankData.Load (stream, version, this, fullState);
                if (version >= 3) {
                    // The stored count is capped at ExtraTraits.Length, and the slots not read are
                    // zero-filled.
                    int traitCount = Mathf.Min ((int) stream.dty (), this.ExtraTraits.Length);
                    for (int t = 0; (t < traitCount); t++) {
                        this.ExtraTraits[t] = stream.dtz ();
                    }
                    for (int t = traitCount; (t < this.ExtraTraits.Length); t++) {
                        this.ExtraTraits[t] = 0;
                    }
                    // Version 5 stores Rank in every record; from version 6 on, Rank and
                    // JuniorNbDay are present only when Save had withRank, which fullState signals
                    // here.
                    if (version == 5) { this.Rank = stream.dtq (); }
                    else if ((version >= 6) && fullState) {
                        this.Rank = stream.dtq ();
                        this.JuniorNbDay = (int) stream.dtq ();
                    }
                }
            }
            // Passes false so the loaded SurnameStart is kept rather than recomputed from the
            // name.
            this.UpdateNames (false);
        }
        /// <summary>
        /// Copies field by field into this instance's existing arrays. RankPerYear copies
        /// Calendar[5] entries, so other.RankPerYear needs at least that many. BitFlags is shared
        /// by reference.
        /// </summary>
        internal void CopyFrom (CPlayerBnk other) {
            this.Name = other.Name;
            this.DisplayName = other.DisplayName;
            this.CompactName = other.CompactName;
            this.StartRank = other.StartRank;
            this.BestRank = other.BestRank;
            this.Country = other.Country;
            this.ExtraInfo = other.ExtraInfo;
            this.Style = other.Style;
            for (int i = 0; i < 0x2a; i++) {
                this.Skill[i] = other.Skill[i];
                this.BaseSkills[i] = other.BaseSkills[i];
                this.Potential[i] = other.Potential[i];
            }
            for (int j = 0; j < this.Talent.Length; j++) { this.Talent[j] = other.Talent[j]; }
            this.ExtraValue = other.ExtraValue;
            this.SingleDouble = other.SingleDouble;
            for (int k = 0; k < this.Calendar.Length; k++) { this.Calendar[k] = other.Calendar[k]; }
            // Calendar has just been copied, so this is other's year count.
            int years = this.Calendar[5];
            if ((this.RankPerYear == null) || (this.RankPerYear.Length < years)) { this.RankPerYear = new float[years]; }
            for (int l = 0; (l < years); l++) {
                this.RankPerYear[l] = other.RankPerYear[l];
            }
            this.SingleDoublePerYear = ArrayUtil.chm (other.SingleDoublePerYear);
            this.TourNum = other.TourNum;
            this.BitFlags = other.BitFlags;
            for (int m = 0; m < this.AnimOverrides.Length; m++) { this.AnimOverrides[m] = other.AnimOverrides[m]; }
            this.Grunt = other.Grunt;
            this.GruntFrequency = other.GruntFrequency;
            this.SurnameStart = other.SurnameStart;
            for (int n = 0; (n < this.Outfit.Length); n++) {
                this.Outfit[n].CopyFrom (other.Outfit[n]);
            }
            this.RankData.CopyFrom (other.RankData);
            this.LoadFactor = other.LoadFactor;
            this.AgeDecay = other.AgeDecay;
        }
        /// <summary>
        /// MemberwiseClone shares every array and object field with the source.
        /// </summary>
        internal CPlayerBnk ShallowCopy () { return (base.MemberwiseClone () as CPlayerBnk); }
        /// <summary>
        /// Starts from ShallowCopy and replaces the arrays listed here plus Outfit and CourtTiles.
        /// Talent, ExtraTraits, BitFlags, Photos and RankData stay shared with the source.
        /// </summary>
        public CPlayerBnk DeepCopy () {
            CPlayerBnk bnk = this.ShallowCopy ();
            bnk.Skill = ArrayUtil.chm (this.Skill);
            bnk.BaseSkills = ArrayUtil.chm (this.BaseSkills);
            bnk.Potential = ArrayUtil.chm (this.Potential);
            bnk.Calendar = ArrayUtil.chm (this.Calendar);
            bnk.RankPerYear = ArrayUtil.chm (this.RankPerYear);
            bnk.SingleDoublePerYear = ArrayUtil.chm (this.SingleDoublePerYear);
            bnk.AnimOverrides = ArrayUtil.chm (this.AnimOverrides);
            // Outfit is rebuilt with 0x12 (18) slots, each filled from Duplicate of the matching
            // source entry.
            bnk.Outfit = new SOutfitCfg[0x12];
            for (int i = 0; i < this.Outfit.Length; i++) { bnk.Outfit[i] = this.Outfit[i].Duplicate (); }
            // CourtTiles is created fresh at 2 × 0x34, not carried over from the source.
            bnk.CourtTiles = ArrayFactory.eh (2, 0x34);
            return bnk;
        }
        /// <summary>
        /// Rebuilds DisplayName (16) and CompactName (8) through TruncateName, which gets
        /// SurnameStart as the split point.
        /// </summary>
        public void UpdateNames (bool trim = true) {
            if (trim) {
                this.Name = this.Name.Trim ();
                // SurnameStart becomes the index of the last space, or 0 when there is none;
                // "first last" gives 5.
                this.SurnameStart = (byte) Mathf.Max (0, this.Name.LastIndexOf (' '));
            }
            this.DisplayName = global::CGame.Saves.TruncateName (this.Name, 0x10, (int) this.SurnameStart);
            this.CompactName = global::CGame.Saves.TruncateName (this.Name, 8, (int) this.SurnameStart);
        }
        /// <summary>
        /// Loads only once: it returns at once if Photos is already set, even to an empty array.
        /// Index 0 reads Player1.txt from the ATP or WTA folder.
        /// </summary>
        internal void LoadPhotos (int index, bool female) {
            if (this.Photos != null) { return; }
            string path = string.Format ("{0}{1}/{2}/Player{3}.txt", "Menu/Art/", PhotoFolder, female ? "WTA" : "ATP", index + 1);
            this.ParsePhotos (global::SaveStream.drb (path, false), female);
        }
        /// <summary>
        /// Text is cut by Telemetry.dlx at ';' into entries, and each entry at ',' into a name, a
        /// width, a height and an optional multiplier. Null or empty text clears Photos.
        /// </summary>
        internal void ParsePhotos (string text, bool female) {
            if ((text == null) || (text.Length == 0)) {
                this.Photos = null;
            } else {
                string[] entries = global::Telemetry.dlx (text, ";"[0]);
                this.Photos = new PhotoInfo[entries.Length];
                for (int i = 0; i < entries.Length; i++) {
                    string[] parts = global::Telemetry.dlx (entries[i], ","[0]);
                    this.Photos[i].Name = parts[0];
                    if (parts.Length >= 3) {
                        this.Photos[i].PhotoSize.x = MathUtil.cwf (parts[1]);
                        this.Photos[i].PhotoSize.y = MathUtil.cwf (parts[2]);
                        // Entry i is divided by PhotoDivisors[i], so a first entry of "x,128,64"
                        // gives a size of (2, 1).
                        this.Photos[i].PhotoSize /= PhotoDivisors[i];
                        if (parts.Length >= 4) { this.Photos[i].PhotoSize *= MathUtil.cwf (parts[3]); }
                        // Logs at most one warning per entry when either dimension is
                        // approximately zero.
                        for (int j = 0; j < 2; j++) {
                            if (Mathf.Approximately ((j == 0) ? this.Photos[i].PhotoSize.x : this.Photos[i].PhotoSize.y, 0f)) {
                                Debug.LogWarningFormat ("Warning: getting 0 size for photo '{0}' for player '{1}' (typo ?)\n", new object[] { entries[i], this.Name });
                                break;
                            }
                        }
                    } else {
                        Debug.LogWarningFormat ("Warning: no size specified in photo '{0}' for player '{1}'\n", new object[] { entries[i], this.Name });
                    }
                }
            }
        }

        /// <summary>
        /// Piecewise linear with slope 1 up to 60, 2 from 60 to 90 and 3 above 90. For example, 70
        /// gives 60 + 20 = 80 and 100 gives 60 + 60 + 30 = 150; negative input comes back
        /// unchanged.
        /// </summary>
        internal static float GetAgeWeight (float value) {
            float weight = Mathf.Max (0f, value - 90f) * 3f;
            weight += Mathf.Clamp (value - 60f, 0f, 30f) * 2f;
            return (weight + (Mathf.Min (60f, value) * 1f));
        }
        /// <summary>
        /// Rounded percentage with halves rounded up: 1 of 3 gives floor(101.5 / 3) = 33, and 2 of
        /// 3 gives 67. A total of 0 returns 0.
        /// </summary>
        internal static float Percent (int value, int total) {
            return ((total != 0) ? ((float) Mathf.Floor (((value * 100) + (((float) total) * 0.5f)) / ((float) total))) : 0f);
        }
        /// <summary>
        /// Case-insensitive lookup over the first 42 names. An unknown or null name fails the
        /// assertion and returns 0, which is the first skill's index.
        /// </summary>
        internal static int FindSkillIndex (string name) {
            if (name != null) {
                for (int i = 0; (i < 0x2a); i++) {
                    if ((SkillNames[i] != null) && name.Equals (SkillNames[i], StringComparison.OrdinalIgnoreCase)) { return i; }
                }
            }
            global::Assert.IsTrue (false, string.Empty);
            return 0;
        }
        /// <summary>
        /// For row 0 at rank 650, t = (650 - 1200) / (100 - 1200) = 0.5, giving 0.30, floored at
        /// 0.025. At rank 50, t ≈ 0.505 and t^1.75 ≈ 0.303, giving ≈ 0.647. Mathf.Lerp clamps t, so
        /// ranks past 1200 give 0.05 and rank 1 gives 0.87.
        /// </summary>
        internal static float GetCurveValue (int rank, int year) {
            float[] curve = SkillCurves[global::CGame.Saves.CurrentBank2];
            float result;
            if (rank >= curve[1]) {
                float t = (rank - curve[0]) / (curve[1] - curve[0]);
                result = Mathf.Max (0.025f, Mathf.Lerp (curve[2], curve[3], t));
            } else {
                float t = (rank - curve[1]) / (1f - curve[1]);
                t = Mathf.Pow (t, curve[5]);
                result = Mathf.Lerp (curve[3], curve[4], t);
            }
            return result;
        }
        /// <summary>
        /// Reads per-player presentation options from a Telemetry.SaveStore section, storing the
        /// double-hand flags in Talent 0x1f and 0x20 as 1 or 0.
        /// </summary>
        internal void LoadOptions (string section) {
            this.Talent[0x1f] = global::Telemetry.SaveStore.GetBool (section, "DoubleHandBH", false) ? 1f : 0f;
            this.Talent[0x20] = global::Telemetry.SaveStore.GetBool (section, "DoubleHandFH", false) ? 1f : 0f;
            for (int i = 0; i < AnimationKeys.Length; i++) {
                this.AnimOverrides[i] = global::Telemetry.SaveStore.GetString (section, AnimationKeys[i], EmptyText);
            }
            this.Grunt = global::Telemetry.SaveStore.GetString (section, "Grunt", "0");
            // A single digit from 1 to 5 is padded, so "3" becomes "03", matching the two-digit
            // form Load produces.
            if ((this.Grunt.Length == 1) && ((this.Grunt[0] >= '1') && (this.Grunt[0] <= '5'))) { this.Grunt = "0" + this.Grunt; }
            this.GruntFrequency = (byte) global::Telemetry.SaveStore.GetInt (section, "GruntFreq", 0, true);
            this.JuniorNbDay = global::Telemetry.SaveStore.GetInt (section, "JuniorNbDay", 0, true);
            this.Junior = global::Telemetry.SaveStore.GetBool (section, "Junior", false);
        }
        /// <summary>
        /// Each scale goes through MathUtil.cwl with 100 and 2 and is then clamped: slots 0x23 and
        /// 0x25 to 70–150, and slot 0x24 to 80–125.
        /// </summary>
        internal void LoadHeadScales (string section) {
            this.Talent[0x23] = Mathf.Clamp (MathUtil.cwl (global::Telemetry.SaveStore.GetFloat (section, "HeadScale0", 100f), 100f, 2f), 70f, 150f);
            this.Talent[0x24] = Mathf.Clamp (MathUtil.cwl (global::Telemetry.SaveStore.GetFloat (section, "HeadScale1", 100f), 100f, 2f), 80f, 125f);
            this.Talent[0x25] = Mathf.Clamp (MathUtil.cwl (global::Telemetry.SaveStore.GetFloat (section, "HeadScale2", 100f), 100f, 2f), 70f, 150f);
        }
        /// <summary>
        /// Writes into result, which needs at least 42 entries, a copy of Skill with a training
        /// gain applied; Skill itself is left unchanged.
        /// </summary>
        internal void ApplyTrainingGain (float[] result) {
            // The gain comes from skill 36 (DoubleSpirit in SkillNames): a value of 0 gives -10,
            // 50 gives 5, and 100 gives 20.
            float gain = 20f * Mathf.Lerp (-0.5f, 1f, this.Skill[0x24] * 0.01f);
            float overflow = 0f, weightSum = 0f;
            for (int i = 0; (i < 0x2a); i++) { result[i] = this.Skill[i]; }
            // For non-human players, positive gains are quartered when the current single/double
            // value is below 0 and halved when it is below 0.25; negative gains are halved when it
            // is positive.
            if (!global::CGame.Saves.GetPlayer (this.TourNum).HasFlag (global::PlayerState.Flag.Human)) {
                float singleDouble = GetSingleDoubleValue (-2);
                if (gain > 0f) {
                    if (singleDouble < 0f) { gain *= 0.25f; } else if (singleDouble < 0.25f) { gain *= 0.5f; }
                } else if (singleDouble > 0f) {
                    gain *= 0.5f;
                }
            }
            gain = Mathf.Round (gain);
            // After rounding, a zero gain leaves result as the plain copy.
            if (Mathf.Abs (gain) < 0.5f) { return; }
            // Each primary skill gets round(gain × weight), clamped to 0–100, and overflow keeps
            // only the excess of the most recently clipped skill. For example, gain 20 on a
            // 0.75-weight skill at 90 gives 105, clipped to 100 with overflow 5.
            for (int j = 0; (j < PrimarySkillWeights.Length); j++) {
                float value = result[(int) PrimarySkillWeights[j].Skill];
                value += Mathf.Round (gain * PrimarySkillWeights[j].Weight);
                if (value > 100f) {
                    overflow = value - 100f;
                    value = 100f;
                } else if (value < 0f) {
                    overflow = value;
                    value = 0f;
                }
                result[(int) PrimarySkillWeights[j].Skill] = value;
            }
            int rounds = 0;
            // Spreads the overflow over OverflowSkillWeights entries below 100, for at most 5
            // rounds. It stops once all of them reach 100 or the leftover is within 0.5.
            while (Mathf.Abs (overflow) > 0.5f) {
                bool saturated = true;
                int k;
                for (k = 0; (k < OverflowSkillWeights.Length); k++) {
                    if (result[(int) OverflowSkillWeights[k].Skill] < 100f) {
                        weightSum += OverflowSkillWeights[k].Weight;
                        saturated = false;
                    }
                }
                if (saturated) { break; }
                // Each share is the overflow divided by the accumulated weight of the entries that
                // are not full, rounded.
                gain = Mathf.Round (overflow / weightSum);
                overflow = 0f;
                for (k = 0; (k < OverflowSkillWeights.Length); k++) {
                    float value = result[(int) OverflowSkillWeights[k].Skill];
                    value += Mathf.Round (gain * OverflowSkillWeights[k].Weight);
                    if (value > 100f) {
                        overflow = value - 100f;
                        value = 100f;
                    } else if (value < 0f) {
                        overflow = value;
                        value = 0f;
                    }
                    result[(int) OverflowSkillWeights[k].Skill] = value;
                }
                if (++rounds >= 5) { break; }
            }
        }
        /// <summary>
        /// Counts whole years from Calendar[2]. With beforeBirthday, it subtracts 1 while
        /// Calendar.bxs is below Calendar[3].
        /// </summary>
        internal int GetAge (bool beforeBirthday = true) {
            int age = global::CGame.Saves.Calendar.StartYear + global::CGame.Saves.Calendar.YearIndex - this.Calendar[2];
            if (beforeBirthday && (this.Calendar[3] > global::CGame.Saves.Calendar.bxs)) { age -= 1; }
            return age;
        }
        /// <summary>
        /// Returns the weighted overall as RecalculateSkills sees it: the skills are first
        /// recalculated for the current year (-2).
        /// </summary>
        internal float ComputeOverall (int year = -1, int mode = -1, float[] scores = null) {
            float[] yearSkills = null;
            this.RecalculateSkills (-2, -1f);
            if (year != -1) {
                // When a year is given, CGame.Saves.bgd fills YearSkills and the scores use it;
                // otherwise null is passed.
                global::CGame.Saves.bgd (year, YearSkills, 2f);
                yearSkills = YearSkills;
            }
            // A caller-supplied scores array receives the three parts; otherwise the shared
            // ScoreBuffer does.
            if (scores == null) { scores = ScoreBuffer; }
            scores[0] = global::CGame.Saves.zq (this, mode, yearSkills, 0f, null, true, 0);
            scores[1] = global::CGame.Saves.zp (this, mode, yearSkills);
            scores[2] = global::CGame.Saves.zt (this, mode, yearSkills, 1f, null, null, 0f, -1);
            float total = 0f;
            // Same weighting as the solver: (s0·1.6 + s1·0.6 + s2·0.8) / 300.
            for (int i = 0; i < 3; i++) { total += scores[i] * ScoreWeights[i]; }
            return (total / TotalWeight);
        }
        /// <summary>
        /// Starts from a skill-specific cap. When mode is not f.eng and the skill's DisabledSkills
        /// entry is true, it also applies Potential and the human or intern limits.
        /// </summary>
        internal float GetSkillCap (global::BalanceConfig skill, f mode = f.ene) {
            float cap = 100f;
            switch (skill) {
            case global::BalanceConfig.yb:
            case global::BalanceConfig.eeq:
                // Only eeq gets this cap, (Strength + Tonicity) × 0.667, and only when mode is
                // neither f.enh nor default; yb shares the case but keeps 100.
                if ((skill != global::BalanceConfig.yb) && ((mode != f.enh) && (mode != default (f)))) { cap = Mathf.Min (cap, (this.Skill[0x17] + this.Skill[0x15]) * 0.667f); }
                break;

            case global::BalanceConfig.eek:
            case global::BalanceConfig.een:
            case global::BalanceConfig.dav:
                // The same sum times 0.8 (ThirdScoreWeight), capped at 100, under the same mode
                // condition.
                cap = ((mode != f.enh) && (mode != default (f))) ? Mathf.Min (100f, (this.Skill[0x17] + this.Skill[0x15]) * ThirdScoreWeight) : 100f;
                break;

            case global::BalanceConfig.eff:
                // eff is capped by skill 25 (LongTermForm) unless mode is default.
                cap = (mode != default (f)) ? this.Skill[0x19] : 100f;
                break;
            }
            // Early exit: with mode f.eng, or when the DisabledSkills entry is false, only the
            // skill-specific cap applies.
            if ((mode == f.eng) || !global::TournamentData.DisabledSkills[(int) skill]) { return Mathf.Min (100f, cap); }
            // A Potential[0] of 0 is the sign that potentials were never filled, so they are
            // computed first.
            if (this.Potential[0] == 0f) { this.RefreshPotential (false); }
            if (mode != f.enh) {
                global::PlayerState player = global::CGame.Saves.GetPlayer (this.TourNum);
                // Humans are also capped by their tour draw's entry for this skill.
                if (player.Human) { cap = Mathf.Min (cap, global::CGame.Saves.GetTourDraw (player).Skills[(int) skill]); }
                if (player.WasHuman) {
                    for (int i = 0; i < global::CGame.Saves.Interns.Length; i++) {
                        global::TournamentData.Intern intern = global::CGame.Saves.Interns[i];
                        if (intern.TourNum == this.TourNum) {
                            // Former humans blend from Potential to intern.Talent by intern.Tier /
                            // 52; Tier 26 gives the halfway point.
                            float progress = intern.Tier / 52f;
                            float limit = Mathf.Lerp (this.Potential[(int) skill], intern.Talent[(int) skill], progress);
                            cap = Mathf.Min (cap, limit);
                        }
                    }
                }
            }
            // Potential is the final bound after all the other caps.
            return Mathf.Min (this.Potential[(int) skill], cap);
        }
        internal float GetCappedValue (global::BalanceConfig skill) {
            float cap;
            return GetCappedValueOut (skill, out cap);
        }

        /// <summary>
        /// cap receives the age-limited value, and the method returns the point halfway between
        /// that value and 100.
        /// </summary>
        internal float GetCappedValueOut (global::BalanceConfig skill, out float cap) {
            float value = this.GetSkillCap (skill, f.enh);
            // Peak age from Talent[15]: 100 gives 16 and 0 gives 18.
            int peakAge = 0x12 - Mathf.RoundToInt ((2 * this.Talent[15]) * 0.01f);
            float yearPart = global::CGame.Saves.Calendar.bxs / 365f;
            // Growth ratio from age 14 up to half a year before peak, capped at 1. For example,
            // age 15 with yearPart 0.5 and peak 18 gives 1.5 / 3.5 ≈ 0.43. Lerp clamps a negative
            // ratio to 0, which yields coi.
            float ratio = Mathf.Min (1f, (((this.GetAge (false) - 14) + yearPart) / (((float) peakAge) - 14f - 0.5f)));
            value = Mathf.Min (value, Mathf.Lerp (global::CGame.Saves.coi, 100f, ratio));
            cap = value;
            return Mathf.Lerp (value, 100f, 0.5f);
        }
        /// <summary>
        /// Potentials are rebuilt when Potential[0] is 0 or force is set; otherwise only the age
        /// decay is reapplied, relative to the stored AgeDecay. With force set, ApplyAgeDecay is
        /// skipped entirely.
        /// </summary>
        internal void RefreshPotential (bool force = false) {
            bool relative = false;
            if ((this.Potential[0] == 0f) || force) {
                global::PlayerState player = global::CGame.Saves.GetPlayer (this.TourNum);
                if (player.Human) {
                    global::Assert.IsTrue (SkillBackup.Length == this.Skill.Length, string.Empty);
                    // RecalculateSkills(-1) overwrites Skill. For humans the current values go to
                    // SkillBackup and are copied back afterwards, while non-humans keep the
                    // best-rank skills.
                    Buffer.BlockCopy (this.Skill, 0, SkillBackup, 0, SkillBackup.Length * 4);
                }
                this.RecalculateSkills (-1, -1f);
                for (int i = 0; i < 0x2a; i++) {
                    if (!global::TournamentData.DisabledSkills[i]) {
                        this.Potential[i] = 100f;
                        continue;
                    }
                    // Entries whose DisabledSkills flag is true get the midpoint of the best-rank
                    // skill and 100, so 60 gives 80; all others get 100.
                    this.Potential[i] = (this.Skill[i] + 100f) * 0.5f;
                }
                if (player.Human) { Buffer.BlockCopy (SkillBackup, 0, this.Skill, 0, SkillBackup.Length * 4); }
            } else {
                relative = true;
            }
            if (!force) { this.ApplyAgeDecay (relative); }
        }
        /// <summary>
        /// Recomputes AgeDecay from age, progress and resistance, then scales the AgingSkills
        /// potentials by the resulting factor. With relative, only the change since the previous
        /// AgeDecay is applied, so repeated calls do not compound.
        /// </summary>
        internal void ApplyAgeDecay (bool relative = false) {
            global::PlayerState player = global::CGame.Saves.GetPlayer (this.TourNum);
            // Fresh human players (Fitness 0 or BestRank 0x7530) use their age without the
            // birthday offset, and their potentials are reset below.
            bool fresh = player.Human && ((player.Fitness == 0) || (this.BestRank == 0x7530));
            float age = this.GetAge (!fresh);
            float previousDecay = this.AgeDecay;
            this.AgeDecay = 0f;
            int day = global::CGame.Saves.Calendar.bxs;
            int birthDay = fresh ? 0 : this.Calendar[3];
            // Fractional year since the birthday, wrapped into 0–1 when the birthday is still
            // ahead.
            float yearPart = (((float) (day - birthDay)) / 364f);
            if (yearPart < 0f) { yearPart += 1f; }
            age += yearPart;
            if (fresh) {
                if (global::CGame.Saves.GetTourDraw (player).dsm == default (global::TourKind)) {
                    // When the tour draw's dsm is default, enabled skills get 100 and the rest get
                    // the value from the WT_Training section under the current difficulty's key,
                    // default 100.
                    float trainingPotential = global::Telemetry.SaveStore.GetFloat ("WT_Training", global::TournamentData.cll[global::CGame.Saves.Calendar.Difficulty], 100f);
                    for (int j = 0; j < 0x2a; j++) { this.Potential[j] = global::TournamentData.IsSkillEnabled ((global::BalanceConfig) j) ? 100f : trainingPotential; }
                } else {
                    for (int k = 0; k < 0x2a; k++) { this.Potential[k] = 100f; }
                }
            }
            float progress = 0f;
            // Resistance is Talent[13] as a percentage scaled by 0.3, plus the human's Confidence
            // or the intern's Potential, also as a percentage.
            float resistance = this.Talent[13] * 0.01f * TalentBonusScale;
            if (player.Human) {
                global::CoachData.PlayerState state = global::CGame.Saves.GetTourDraw (player);
                progress = state.Progress;
                resistance += state.Confidence * 0.01f;
            } else if (player.WasHuman) {
                for (int m = 0; m < global::CGame.Saves.Interns.Length; m++) {
                    global::TournamentData.Intern intern = global::CGame.Saves.Interns[m];
                    if (intern.TourNum == this.TourNum) {
                        progress = intern.Average;
                        resistance += intern.Potential * 0.01f;
                        break;
                    }
                }
            }
            // Subtracting progress from age delays the decay.
            age -= progress;
            // No decay until age passes csm; AgeDecay stays 0 and the potentials are not touched.
            if (age <= global::CGame.Saves.csm) { return; }
            // Linear in the years past csm over a span of csl - 10, reduced by resistance capped
            // at 1.
            this.AgeDecay = ((1f - Mathf.Min (1f, resistance)) * (age - global::CGame.Saves.csm)) / (global::CGame.Saves.csl + 0x12 - 0x1c);
            // Above 1 the excess is halved and the result capped at 2, so 1.6 becomes 1.3.
            if (this.AgeDecay > 1f) {
                this.AgeDecay -= (this.AgeDecay - 1f) * 0.5f;
                this.AgeDecay = Mathf.Min (2f, this.AgeDecay);
            }
            float factor = 1f - (global::CGame.Saves.cny * this.AgeDecay);
            // Divides out the factor applied before. For example, with cny 0.2, an old decay of
            // 0.5 and a new decay of 0.6, the factor is 0.88 / 0.9 ≈ 0.978.
            if (relative) {
                float previousFactor = 1f - (global::CGame.Saves.cny * previousDecay);
                factor /= previousFactor;
                if (factor == 1f) { return; }
            }
            for (int i = 0; i < AgingSkills.Length; i++) { this.Potential[(int) AgingSkills[i]] *= factor; }
        }
        /// <summary>
        /// Rebuilds Skill from source for the entries flagged in TournamentData.cmb. Factors up to
        /// 1 shrink the values, and boostable skills move only halfway (0.6 becomes 0.8). Larger
        /// factors close a share of the gap to 100, at least 0.5: factor 1.2 on a source of 60 adds
        /// 8, or 4 when boostable.
        /// </summary>
        internal void ScaleSkills (float[] source, float factor) {
            if (factor <= 1f) {
                float boostFactor = (factor + 1f) * 0.5f;
                for (int j = 0; j < 0x2a; j++) {
                    if (global::TournamentData.cmb[j]) { this.Skill[j] = source[j] * (SkillBoostable[j] ? boostFactor : factor); }
                }
            } else {
                factor -= 1f;
                float halfFactor = factor * 0.5f;
                for (int k = 0; k < 0x2a; k++) {
                    if (global::TournamentData.cmb[k]) {
                        float gain = SkillBoostable[k] ? halfFactor : factor;
                        this.Skill[k] = source[k] + Mathf.Max (0.5f, ((100f - source[k]) * gain));
                    }
                }
            }
        }
        /// <summary>
        /// When short-term form (skill 24) is below 80 - 0.6 × Stamina (skill 20), the factor drops
        /// by 0.01 per point of shortfall. For example, Stamina 50 and form 30 give a threshold of
        /// 50 and a factor of 0.8.
        /// </summary>
        internal float GetFormFactor () {
            float threshold = 80f - (this.Skill[0x14] * 0.6f);
            return ((this.Skill[0x18] < threshold) ? (1f - ((threshold - this.Skill[0x18]) / 100f)) : 1f);
        }
        /// <summary>
        /// With adjust, a player first recorded at age 18 or under is shifted back by their age
        /// above 14, so first year Y at age 16 gives Y - 2.
        /// </summary>
        internal int GetEffectiveYear (bool adjust) {
            int year = this.Calendar[4];
            if (!adjust) { return year; }
            int firstAge = this.Calendar[4] - this.Calendar[2];
            if (firstAge > 18) { return year; }
            return (year - Mathf.Max (0, firstAge - 14));
        }
        /// <summary>
        /// Sets Calendar[5] to the full RankPerYear length for the lookup so GetYearRank can reach
        /// entries past the recorded count, then restores it. offset counts from the last recorded
        /// year.
        /// </summary>
        internal float GetPrevYearRank (int offset) {
            short count = this.Calendar[5];
            this.Calendar[5] = (short) this.RankPerYear.Length;
            float rank = this.GetYearRank (count - 1 + offset, true, true);
            this.Calendar[5] = count;
            return rank;
        }
        /// <summary>
        /// Returns the rank for a year index, or for an absolute year converted with Calendar[4].
        /// Entries of -2 are skipped backwards; with precise, entries of -1 are skipped forwards
        /// first and then backwards. Results are floored unless precise is set.
        /// </summary>
        internal float GetYearRank (int year, bool precise = false, bool estimate = true) {
            if (year >= 0x76c) {
                year -= this.Calendar[4];
            }
            // Precondition: year is below the recorded count and not below -5, and either some
            // years are recorded or the player is Active.
            global::Assert.IsTrue(year < this.Calendar[5] && ((this.Calendar[5] != 0 ||
                global::CGame.Saves.GetPlayer(this.TourNum).HasFlag(global::PlayerState.Flag.Active)) &&
                !(year < -5)),string.Empty);
            if (precise && (year >= 0)) {
                // For example, RankPerYear {40, -1, -1, 55} with year 1 and precise gives 55;
                // without precise the -1 itself is returned.
                while ((year < this.Calendar[5]) && (this.RankPerYear[year] == -1f)) { year++; }
            }
            // An index past the last recorded year uses the last one.
            if (year >= this.Calendar[5]) { year = this.Calendar[5] - 1; }
            while ((year >= 0) && ((this.RankPerYear[year] == -2f) || (precise && (this.RankPerYear[year] == -1f)))) { year--; }
            float rank = 0f;
            // Before any usable entry, juniors with estimate get an interpolated rank, year -1
            // gives StartRank, and anything else gives 30000.
            if (year < 0) {
                if (this.IsJunior () && estimate) {
                    int firstAge = this.Calendar[4] - this.Calendar[2];
                    // Shifts year by the age at first record minus 18. Only results from -4 to -1
                    // after the shift are estimated; others get 30000.
                    if ((year += firstAge - 0x12) < 0 && year > -5) {
                        // The start point is StartRank, or 125 + 30·√(BestRank - 1) when StartRank
                        // is 0x7530 or more or the first record came after age 18. For example,
                        // BestRank 101 gives a start of 425 and an end of 960, so year -2 gives
                        // floor(425 + 0.4 × 535) = 639.
                        int fromRank = (this.StartRank >= 0x7530) || (firstAge > 0x12) ? (0x7d + ((int) (Mathf.Sqrt ((float) (this.BestRank - 1)) * 30f))) : this.StartRank;
                        int toRank = (int) Mathf.Lerp (900f, 1200f, Mathf.Min (1f, ((float) (this.BestRank - 1)) / 500f));
                        rank = Mathf.Floor (Mathf.Lerp ((float) fromRank, (float) toRank, ((float) (-year)) / 5f));
                    } else {
                        rank = 30000f;
                    }
                } else {
                    rank = (year == -1) ? this.StartRank : 30000;
                }
            } else {
                rank = this.RankPerYear[year];
            }
            return (precise ? rank : Mathf.Floor (rank));
        }
        internal void ResetLockedYear () { this.LockedYear = -999; }
        /// <summary>
        /// Derives Skill from BaseSkills for a year or for an explicit rank. Year -1 means best
        /// rank, -2 the current year with best rank once past the record, and -3 the current year.
        /// Returns false when skipped: for humans unless the call is best-rank or carries a rank,
        /// and for non-humans when the year equals LockedYear and no rank is given.
        /// </summary>
        internal bool RecalculateSkills (int year = -1, float rank = -1f) {
            int requested = year;
            global::Assert.IsTrue(this.TourNum != 0x1c3f, string.Empty);
            if ((year == -2) || (year == -3)) {
                year = global::CGame.Saves.Calendar.GetYear();
                if (requested == -2) {
                    if (year >= (this.Calendar[4] + this.Calendar[5])) {
                        year = -1;
                        requested = -1;
                    } else {
                        requested = year;
                    }
                }
            }
            // useBest means no explicit rank and no year. It also skips the so call and the
            // topspin reset at the end.
            bool useBest = rank == -1f && year == -1;
            if (global::CGame.Saves.GetPlayer (this.TourNum).Human) {
                if (!useBest && (rank == -1f)) { return false; }
            } else if ((rank == -1f) && (requested == this.LockedYear)) {
                return false;
            }
            if ((year != -1) && (rank == -1f)) {
                // RankModeEntry's value picks the resolution mode; adding 0.1 before the int cast
                // makes a value just under an integer count as that integer.
                h mode = (h) ((int) (RankModeEntry.cjs () + 0.1f));
                switch (mode) {
                case h.enj:
                    break;

                case h.enk:
                    // Mode enk skips the solver and copies BaseSkills directly.
                    for (int i = 0; i < 0x2a; i++) { this.Skill[i] = this.BaseSkills[i]; }
                    return true;

                case h.enl:
                    rank = this.BestRank;
                    break;

                // Mode enm picks the year with the lowest non-negative integer rank, with ties
                // going to the larger stored value, and turns it into an absolute year.
                case h.enm:
                    if (this.Calendar[5] != 0) {
                        int bestYear = 0;
                        int bestYearRank = (int) this.RankPerYear[0];
                        for (int k = 1; k < this.Calendar[5]; k++) {
                            int yearRank = (int) this.RankPerYear[k];
                            if (yearRank >= 0) {
                                if ((yearRank < bestYearRank) || ((yearRank == bestYearRank) && (this.RankPerYear[k] > this.RankPerYear[bestYear]))) {
                                    bestYear = k;
                                    bestYearRank = yearRank;
                                }
                            }
                        }
                        year = bestYear + this.Calendar[4];
                    }
                    break;

                default:
                    if ((rank != this.BestRank) || (year >= 0x76c)) {
                        // Otherwise the mode value itself is used as an absolute year when it lies
                        // in the recorded range. The unsigned cast folds 0 ≤ mode - Calendar[4] <
                        // Calendar[5] into one comparison: with first year Y and 5 years, mode Y+2
                        // gives 2 < 5.
                        if ((uint) ((int) mode - this.Calendar[4]) < this.Calendar[5]) {
                            year = (int) mode;
                        }
                    }
                    break;
                }
            }
            // Cache key for the early return above, stored before the rank is resolved.
            this.LockedYear = (short) requested;
            if (rank == -1f) {
                if (year == -1) {
                    rank = this.BestRank;
                } else {
                    int lastRank = -1;
                    year -= this.Calendar[4];
                    // For the last recorded year, its rank is kept as lastRank and the previous
                    // year's rank becomes the base.
                    if ((year == (this.Calendar[5] - 1)) && (this.Calendar[5] > 0)) {
                        lastRank = (int) this.RankPerYear[year];
                        year--;
                    }
                    rank = this.GetYearRank (year, true, true);
                    // A result of -4 triggers CGame.Saves.sy for that year, followed by a second
                    // lookup.
                    if (rank == -4f) {
                        global::CGame.Saves.sy (this, false, year);
                        rank = this.GetYearRank (year, true, true);
                    }
                    // A worse last-year rank pulls the base down by (int)(diff + 1)^0.7. For
                    // example, base 50 with a last rank of 130 gives 81^0.7 ≈ 21.7, so the rank
                    // becomes 71.
                    if (lastRank > rank) {
                        rank += (int) Mathf.Pow (((lastRank - rank) + 1), 0.7f);
                    } else if (year >= 0) {
                        float floorRank = Mathf.Floor (rank);
                        float previousRank = Mathf.Min (global::CGame.Saves.EntryLimit, this.GetYearRank (year - 1, false, true));
                        float ratio = previousRank / (floorRank + 25f);
                        if (ratio >= 2f) {
                            float bonus = 0.1f - (36f / (floorRank + 400f));
                            float weight = Mathf.Min ((float) (ratio * 0.25f), (float) 1f);
                            rank += bonus * weight;
                            if (Mathf.Floor (rank) > floorRank) { rank = floorRank + 0.99f; }
                        }
                    }
                    if (rank >= global::CGame.Saves.EntryLimit) { rank = global::CGame.Saves.EntryLimit; }
                }
            }
            int rankFloor = Mathf.FloorToInt (rank);
            float fraction = rank - rankFloor;
            float curve = GetCurveValue (rankFloor, requested);
            float overall = 0f;
            // A negative rank is used directly as the target, negated. Otherwise the target is the
            // curve value plus the rank's fraction, clamped to 0–1.
            float target = (rank < 0f) ? -rank : Mathf.Clamp (curve + fraction, 0f, 1f);
            int iteration = 0;
            float singleDouble = this.GetSingleDoubleValue (year);
            // A positive single/double value switches the scores to mode -2 and scales all curve
            // values by TournamentData.cli.
            int scoreMode = (singleDouble > 0f) ? -2 : -1;
            float bestCurve = Mathf.Clamp (GetCurveValue (this.BestRank, requested), 0f, 1f);
            if (scoreMode == -2) {
                curve *= global::TournamentData.cli;
                target *= global::TournamentData.cli;
                bestCurve *= global::TournamentData.cli;
            }
            // Starting scale for the clq skills: it runs from 0.2 up to 1 once this year's curve
            // reaches the best-rank curve, so 0.3 against 0.6 gives 0.6.
            float scale = Mathf.Lerp (0.2f, 1f, (curve / bestCurve));
            // fraction is expressed in points here (0.02 becomes 2) and goes back to 0–1 before
            // the solver.
            fraction *= 100f;
            for (int i = 0; i < global::TournamentData.clq.Length; i++) {
                int index = (int) global::TournamentData.clq[i];
                // Skill 36 also gets a bonus from the single/double value and, when that value is
                // positive, a floor near 100 × target.
                if (index == 0x24) {
                    float bonus = 20f * Mathf.Max (0f, Mathf.Lerp (0.2f, 1f, singleDouble));
                    float minimum = 0f;
                    if (singleDouble > 0f) { minimum = 100f * Mathf.Min (0.95f, target + (singleDouble * 0.1f)); }
                    this.Skill[index] = Mathf.Max (minimum, (this.BaseSkills[index] * scale) + bonus + fraction);
                } else {
                    this.Skill[index] = Mathf.Max (0f, (this.BaseSkills[index] * scale) + fraction);
                    // Soft caps keep 66% of the excess above max(92.5, base) and again above
                    // max(96, base). For example, base 90 with scale 1 and 10 points gives 100,
                    // then 97.45, then ≈ 96.96.
                    float softCap = Math.Max (92.5f, this.BaseSkills[index]);
                    if (this.Skill[index] > softCap) {
                        this.Skill[index] = softCap + ((this.Skill[index] - softCap) * 0.66f);
                        float hardCap = Math.Max (96f, this.BaseSkills[index]);
                        if (this.Skill[index] > hardCap) { this.Skill[index] = hardCap + ((this.Skill[index] - hardCap) * 0.66f); }
                    }
                }
                this.Skill[index] = Mathf.Min (100f, this.Skill[index]);
            }
            // Constancy (skill 30) and Concentration (skill 27) shape a 21-sample average of 1 -
            // x^(Concentration / 10) × spread; an average below 0.94 raises the target by 0.94 /
            // average.
            float spread = ((100f - this.Skill[30]) * 0.005f) + 0.1f;
            float concentration = this.Skill[0x1b] / 10f;
            float concentrationAverage = 0f;
            for (int s = 0; s <= 20; s++) { concentrationAverage += 1f - (Mathf.Pow (s * 0.05f, concentration) * spread); }
            concentrationAverage /= 21f;
            target *= Mathf.Max ((float) 1f, (float) (0.94f / concentrationAverage));
            float coldBlood = this.Skill[0x1d] / 10f;
            float coldBloodAverage = 0f;
            for (int s = 0; s <= 20; s++) { coldBloodAverage += 1f - Mathf.Pow (s * 0.05f, coldBlood); }
            coldBloodAverage /= 21f;
            // ColdBlood (skill 29) works the same way, with the average mapped to (2 + avg) / 3.
            // For example, ColdBlood 10 gives avg 0.5, then 0.8325, so the target is multiplied by
            // ≈ 1.13.
            coldBloodAverage = (2f + coldBloodAverage) * ((float) 0.333f);
            target *= Mathf.Max ((float) 1f, (float) (0.94f / coldBloodAverage));
            scale = 1f;
            for (int s = 0x25; s <= 0x29; s++) {
                // Surface skills 37 to 41 outside 0–100 are reset to 50; NaN fails both
                // comparisons and is reset too.
                if (!(this.Skill[s] >= 0f) || !(this.Skill[s] <= 100f)) { this.Skill[s] = 50f; }
            }
            float lower = -1f;
            float upper = -1f;
            int direction = 0;
            fraction *= 0.01f;
            // Solver loop: rebuilds the trainable skills from BaseSkills and scale, computes the
            // weighted overall, and adjusts scale until it is within 0.001 of target or
            // SolverIterations passes have run.
            while (true) {
                // Age decay applies only to year-based calls; AgeDecay 0.4 gives a factor of 1 /
                // 1.1.
                float decayFactor = ((requested == -1) ? 1f : (1f / (1f + (this.AgeDecay * 0.25f))));
                // The power skills 0, 3 and 6 use scale divided by 1 + fraction.
                float powerScale = scale / (1f + fraction);
                for (int pass = 0; pass < 2; pass++) {
                    for (int s = 0; s < 0x2a; s++) {
                        if (!SkillTrainable[s]) { continue; }
                        if (pass == 0) {
                            float v = ((((s == 0) || (s == 3)) || (s == 6)) ? powerScale : scale);
                            // Above 1, the scaled base is halved and 40 is added per unit of (v -
                            // 1); base 60 at v 1.2 gives 36 + 8 + 30 = 74.
                            float value = ((v <= 1f) ? (this.BaseSkills[s] * v) : (((this.BaseSkills[s] * v) * 0.5f) + ((v - 1f) * 40f) + (this.BaseSkills[s] * 0.5f)));
                            // Values above 90 keep 10% of the excess when target is below 0.8, and
                            // 33% otherwise.
                            if (value > 90f) { value = (target < ThirdScoreWeight) ? (90f + ((value - 90f) * 0.1f)) : (90f + ((value - 90f) * 0.33f)); }
                            this.Skill[s] = Mathf.Clamp (value, 0f, 100f);
                        } else {
                            float value = this.Skill[s];
                            // This second pass runs after every skill has its first-pass value,
                            // since GetSkillCap reads Strength and Tonicity. Skills 19 to 23 take
                            // the decay, and each skill is limited to its f.eng cap plus 2.
                            if ((decayFactor < 1f) && ((s >= 0x13) && (s <= 0x17))) { value *= decayFactor; }
                            this.Skill[s] = Mathf.Min (value, this.GetSkillCap ((global::BalanceConfig) s, f.eng) + 2f);
                        }
                    }
                }
                // When service consistency or precision exceeds power by more than 15, shift =
                // (gap - 15) × 0.1875. Power gains 2 × shift, the larger gap loses shift, and the
                // other gap is rescaled proportionally. For example, 50/75/65 becomes
                // 53.75/73.125/65.375.
                float consistencyGap = this.Skill[7] - this.Skill[6];
                float precisionGap = this.Skill[8] - this.Skill[6];
                if ((consistencyGap > 15f) || (precisionGap > 15f)) {
                    float maxGap = Mathf.Max (consistencyGap, precisionGap);
                    float shift = ((maxGap - 15f) * 0.75f) * ((float) 0.25f);
                    this.Skill[6] += shift * 2f;
                    if (consistencyGap > precisionGap) {
                        this.Skill[7] -= shift;
                        float newGap = this.Skill[7] - this.Skill[6];
                        this.Skill[8] = this.Skill[6] + ((precisionGap * newGap) / consistencyGap);
                    } else {
                        this.Skill[8] -= shift;
                        float newGap = this.Skill[8] - this.Skill[6];
                        this.Skill[7] = this.Skill[6] + ((consistencyGap * newGap) / precisionGap);
                    }
                }
                ScoreBuffer[0] = global::CGame.Saves.zq (this, scoreMode, null, 0f, null, true, 0);
                ScoreBuffer[1] = global::CGame.Saves.zp (this, scoreMode, null);
                ScoreBuffer[2] = global::CGame.Saves.zt (this, scoreMode, null, 1f, null, null, 0f, -1);
                overall = 0f;
                for (int k = 0; k < 3; k++) { overall += ScoreBuffer[k] * ScoreWeights[k]; }
                overall /= TotalWeight;
                if (Mathf.Abs (target - overall) < 0.001f) { break; }
                global::Assert.IsTrue (!float.IsNaN (overall), this.Name);
                // Prevents division by zero in target / overall.
                if (overall == 0f) { overall = 0.001f; }
                // On the first pass scale is still 1, so it jumps straight to target / overall.
                if (scale == 1f) { scale = target / overall; } else {
                    // Once both a too-high (upper) and a too-low (lower) scale are known, the
                    // search bisects between them. Two misses on the same side in a row move the
                    // next point toward the other bound, using 0.35 or 0.65 instead of 0.5.
                    if ((lower >= 0f) && (upper >= 0f)) {
                        float blend = 0.5f;
                        if (overall > target) {
                            if (direction > 0) { blend = 0.35f; }
                            upper = scale;
                            direction = 1;
                        } else {
                            if (direction < 0) { blend = 0.65f; }
                            lower = scale;
                            direction = -1;
                        }
                        scale = Mathf.Lerp (lower, upper, blend);
                    } else {
                        // Before both bounds are known, scale is multiplied by target / overall,
                        // plus an extra 1% per iteration in that direction after the 5th.
                        float ratio = target / overall;
                        if (overall > target) {
                            if (upper < 0f) {
                                upper = scale;
                            } else {
                                upper = Mathf.Min (upper, scale);
                            }
                        } else {
                            lower = Mathf.Max (lower, scale);
                        }
                        if ((lower >= 0f) && (upper >= 0f)) {
                            scale = (lower + upper) * ((float) 0.5f);
                        } else {
                            scale *= ratio;
                            if (iteration > 5) {
                                if (ratio >= 1f) {
                                    scale *= ((float) 1f) + (iteration * ((float) 0.01f));
                                } else {
                                    scale *= 1f - (iteration * ((float) 0.01f));
                                }
                            }
                        }
                    }
                }
                global::Assert.IsTrue (!float.IsNaN (scale), this.Name);
                // Stops after SolverIterations passes with the Skill values from the last pass.
                if (++iteration >= SolverIterations) {
                    global::Assert.IsTrue (iteration < SolverIterations, this.Name);
                    break;
                }
            }
            // Only non-best calls notify CGame.Saves.so and reset topspin (skill 18) from
            // BaseSkills. For players with a JuniorFactor it is clamped to (Strength + Tonicity) ×
            // 0.8 + (1 - JuniorFactor) × 20; Strength 50 and Tonicity 40 at factor 0.5 give 82.
            if (!useBest) {
                global::CGame.Saves.so (this.TourNum);
                if (this.JuniorFactor > 0f) {
                    float limit = (this.Skill[0x17] + this.Skill[0x15]) * ThirdScoreWeight + ((1f - this.JuniorFactor) * 20f);
                    this.Skill[0x12] = Mathf.Clamp (this.BaseSkills[0x12], 0f, limit);
                } else {
                    this.Skill[0x12] = this.BaseSkills[0x12];
                }
            }
            return true;
        }

        /// <summary>
        /// Calendar[3] is the day in slot 0 plus the lengths of all earlier months, so day 10 of
        /// month 3 gives 10 + MonthDays[0] + MonthDays[1]. An invalid month is logged and forced to
        /// 1.
        /// </summary>
        internal void InitBirthDay () {
            this.Calendar[3] = this.Calendar[0];
            if ((this.Calendar[1] <= 0) || (this.Calendar[1] > 12)) {
                Debug.LogWarningFormat ("Player '{0}' Birth Month is {1}", new object[] { this.Name, this.Calendar[1] });
                this.Calendar[1] = 1;
            }
            for (int i = 1; i < this.Calendar[1]; i++) {
                this.Calendar[3] += global::TournamentData.MonthDays[i - 1];
            }
        }
        /// <summary>
        /// Counts the years recorded before 18 (18 minus the age at first record, at least 0), cut
        /// short at the first year ranked from 0 to RetireRankLimit. First recorded at 15 gives 3,
        /// or 0 if the first year is ranked 80.
        /// </summary>
        internal int GetJuniorYears () {
            if (this.CachedJuniorYears == -1) {
                int firstAge = this.Calendar[4] - this.Calendar[2];
                this.CachedJuniorYears = (sbyte) Mathf.Max (0, 0x12 - firstAge);
                for (int i = 0; i < this.CachedJuniorYears; i++) {
                    int yearRank = (int) this.GetYearRank (i, false, false);
                    if ((yearRank >= 0) && (yearRank <= RetireRankLimit)) {
                        this.CachedJuniorYears = (sbyte) i;
                        break;
                    }
                }
            }
            return this.CachedJuniorYears;
        }
        internal int GetRetireYearLimit () {
            return (this.Calendar[4] + this.GetJuniorYears ());
        }

        /// <summary>
        /// Lerps from 100 to 20 by level / 4, or by GetJuniorRatio when level is 0 or less; level 2
        /// gives 60, and level 4 or more gives 20.
        /// </summary>
        internal float GetEnergyRating (int level = -1) {
            float ratio;
            if (level <= 0) { ratio = this.GetJuniorRatio (); } else { ratio = level / 4f; }
            return Mathf.Round (Mathf.Lerp (100f, 20f, ratio));
        }
        /// <summary>
        /// Updates Rank, Junior, TurnsSeniorThisYear, IsUnder18, JuniorNbDay and JuniorFactor for a
        /// year (the current one by default), resets LoadFactor to 1, and returns the fractional
        /// age.
        /// </summary>
        internal float UpdateAgeStatus (int year = -1) {
            if (year == -1) { year = global::CGame.Saves.Calendar.GetYear(); }
            // Rank is first read for the absolute year without estimation; juniors read it again
            // below with estimation, as a relative index.
            this.Rank = (short) this.GetYearRank (year, false, false);
            float age = year - this.Calendar[2];
            global::PlayerState player = global::CGame.Saves.GetPlayer (this.TourNum);
            if (player.Human) {
                global::CoachData.PlayerState state = global::CGame.Saves.GetTourDraw (player);
                // Humans are junior at 18 or under when their tour draw is Junior and they are not
                // injured this week.
                this.Junior = (age <= 18f) && ((state.dsm == global::TourKind.Junior) && !state.IsInjuredThisWeek);
            } else {
                // AI players are junior at 18 or under unless both the first record and this year
                // are the bank's first year. They also need to be not yet recorded this year, or
                // ranked 0 or less, or ranked above RetireRankLimit.
                this.Junior = (age <= 18f)
                    && ((this.Calendar[4] != global::CGame.Saves.firstYears[global::CGame.Saves.CurrentBank2]) || (year != global::CGame.Saves.firstYears[global::CGame.Saves.CurrentBank2]))
                    && ((this.Calendar[4] > year) || (this.Rank <= 0) || (this.Rank > RetireRankLimit));
            }
            // Uses the whole-year age, so this is true only in the calendar year the player turns
            // 18.
            this.TurnsSeniorThisYear = this.Junior && (age == 18f);
            int startDay = GetYearStartDay (year);
            age += ((float) (startDay - this.Calendar[3])) / 365f;
            this.IsUnder18 = age <= 18f;
            // 6570 is 18 × 365 days; an age of 17 years and 65 days gives 6570 - 6270 = 300.
            this.JuniorNbDay = Mathf.Max (0, 6570 - (((year - this.Calendar[2]) * 365) + (startDay - this.Calendar[3])));
            if (this.IsUnder18) {
                // JuniorFactor reaches 1 at age 14 and 0 at 18, and goes above 1 under 14.
                this.JuniorFactor = Mathf.Max (0f, (18f - age) / 4f);
            } else {
                this.JuniorFactor = 0f;
            }
            if (this.Junior) { this.Rank = (short) this.GetYearRank (year - this.Calendar[4], false, true); }
            this.LoadFactor = 1f;
            return age;
        }
        /// <summary>
        /// Returns Calendar.bxs, or -7 in week 0. While Week is 52 or more, each year ahead of the
        /// current one subtracts 365, so bxs 360 one year ahead gives -5.
        /// </summary>
        internal static int GetYearStartDay (int year) {
            int day = global::CGame.Saves.Calendar.bxs;
            if (global::CGame.Saves.Calendar.Week == 0) { return -7; }
            if (global::CGame.Saves.Calendar.Week >= 0x34) {
                int currentYear = global::CGame.Saves.Calendar.StartYear + global::CGame.Saves.Calendar.YearIndex;
                if (year > currentYear) {
                    day -= (year - currentYear) * 0x16d;
                }
            }
            return day;
        }
        /// <summary>
        /// Clamped (18 - fractional age) / 4: 1 at 14 or younger, 0.5 at 16, and 0 from 18 on.
        /// </summary>
        internal float GetJuniorRatio () {
            int year = global::CGame.Saves.Calendar.GetYear();
            float age = year - this.Calendar[2];
            age += GetYearStartDay (year) / 365f;
            return Mathf.Clamp01 ((18f - age) / 4f);
        }
        internal bool IsJunior () { return this.Junior; }
        /// <summary>
        /// True for juniors except in the year they turn 18.
        /// </summary>
        internal bool IsJuniorOnly () { return (this.Junior && !this.TurnsSeniorThisYear); }
        /// <summary>
        /// Same shift as GetEffectiveYear(true): a player first recorded at 18 or under moves back
        /// by their age above 14.
        /// </summary>
        internal int GetTopYear () {
            int firstAge = this.Calendar[4] - this.Calendar[2];
            if (firstAge <= 0x12) {
                int shift = Mathf.Max (0, firstAge - 14);
                return (this.Calendar[4] - shift);
            }
            return this.Calendar[4];
        }

        /// <summary>
        /// Under 18 the stamina talent shrinks by JuniorFactor^2.3 × 0.13 + 0.015, then is rounded;
        /// a factor of 1 takes off 14.5%.
        /// </summary>
        internal float GetStaminaTalent () {
            if (this.IsUnder18) {
                float penalty = (Mathf.Pow (this.JuniorFactor, 2.3f) * 0.13f) + 0.015f;
                return Mathf.Round (this.Talent[0x21] * (1f - penalty));
            }
            return this.Talent[0x21];
        }
        /// <summary>
        /// Under 18 the speed talent shrinks by JuniorFactor^1.5 × 0.3 + 0.0484, then is rounded; a
        /// factor of 1 takes off 34.84%.
        /// </summary>
        internal float GetSpeedTalent () {
            if (this.IsUnder18) {
                float penalty = (Mathf.Pow (this.JuniorFactor, 1.5f) * TalentBonusScale) + 0.0484f;
                return Mathf.Round (this.Talent[0x22] * (1f - penalty));
            }
            return this.Talent[0x22];
        }
        internal global::TourKind GetAgeGroup () { return (this.Junior && !this.TurnsSeniorThisYear) ? global::TourKind.Junior : global::TourKind.Senior; }
        /// <summary>
        /// Year -1 returns SingleDouble, and -2 or -3 mean the current year. From Calendar[7] on
        /// (when it is set) the value is 1. Inside the recorded range a per-year value wins unless
        /// it is missing or -10; outside the range juniors get a quarter of SingleDouble.
        /// </summary>
        internal float GetSingleDoubleValue (int year = -2) {
            if (year == -1) { return this.SingleDouble; }
            if ((year == -2) || (year == -3)) { year = global::CGame.Saves.Calendar.GetYear(); }
            // The comparison runs before the absolute-to-index conversion, so the year is matched
            // against Calendar[7] in the form it was passed.
            if ((this.Calendar[7] != 0) && (year >= this.Calendar[7])) { return 1f; }
            if (year >= 0x76c) { year -= this.Calendar[4]; }
            if ((year >= 0) && (year < this.Calendar[5])) {
                if (((this.SingleDoublePerYear != null) && (year < this.SingleDoublePerYear.Length)) && (this.SingleDoublePerYear[year] != -10f)) { return this.SingleDoublePerYear[year]; }
                return this.SingleDouble;
            }
            global::Assert.IsTrue (((year < 0) && this.Junior) || (year == -1), string.Empty);
            return (this.Junior ? (this.SingleDouble * 0.25f) : this.SingleDouble);
        }
        /// <summary>
        /// Sets every per-year entry to -10, the value of UnsetMarker, so GetSingleDoubleValue
        /// returns the new value for all years.
        /// </summary>
        internal void SetSingleDouble (float value) {
            this.SingleDouble = value;
            if (this.SingleDoublePerYear != null) {
                for (int i = 0; (i < this.SingleDoublePerYear.Length); i++) { this.SingleDoublePerYear[i] = -10f; }
            }
        }
        internal bool CanPlay () { return global::CGame.Saves.rz (this); }
    }
}
