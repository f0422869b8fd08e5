/*
 * Holds one coach's save-game state: counters, coach traits, fixed blocks of goals, scores, staff
 * and assignment slots, plus a set of per-player records with nested tournament, gear and profile
 * data. Every class writes its fields to a SaveStream in a fixed order and reads them back in the
 * same order, and the Load methods use the version number to default fields that older streams
 * lack. Reset sets start values and, for a real coach number, ties slot 30 to offer record 80,
 * while ApplyCoachSettings derives that record's values from the coach traits. SettlePayment
 * splits each hired offer's weekly wage across the players flagged in the slot's bitmasks and
 * frees slots that nobody can pay.
 */
using System;

internal partial class CoachData
{
	/// <summary>
	/// Number of live entries in Players; Write and Load stream only this many player records, and
	/// SettlePayment uses it as the number of bit positions it tests.
	/// </summary>
	internal int NbPlayers;
	internal int CoachNum;
	/// <summary>
	/// Reset sets it to zero, and SettlePayment lowers it by one each time it frees an unpaid slot.
	/// </summary>
	internal int NbActivePlayers;
	internal int RecruitCount;
	internal int Country;
	/// <summary>
	/// Reset sets it to -2.
	/// </summary>
	internal int LastSlot;
	internal int StartCash;
	internal float Ambition;
	internal float Discipline;
	internal float Teamwork;
	internal float Fitness;
	internal float TrainingCapacity;
	internal float Morale;
	internal float Reputation2;
	internal float Fatigue;
	internal string CoachName = string.Empty;
	/// <summary>
	/// Bitmask tested by HasFlag; Reset sets exactly one bit, chosen by a setting clamped to 0..13.
	/// </summary>
	internal int CourtFlags;
	internal TrainingSchedule[] Staff = ArrayFactory.eb(20);
	/// <summary>
	/// Compared with PlayerState.Team by IsCoachPlayer and copied into the coach slot's Team; Reset
	/// leaves it at -1.
	/// </summary>
	internal short SelectedIndex;
	internal short PreviousIndex;
	internal short TravelIndex;
	internal short RecruitWeekLimit;
	internal short LastIndex;
	internal short BestIndex;
	internal short FirstIndex;
	internal CoachData.TeamGoal[] Goals;
	internal short GoalIndex;
	internal int[][] Scores;
	/// <summary>
	/// Slots are found by Num through FindSlotByNum; Num -1 marks a free slot, and slot 30 is the
	/// one Reset binds to offer record 80.
	/// </summary>
	internal CoachData.PlayerAssignment[] Assignments = ArrayUtil.chq<CoachData.PlayerAssignment>(31, true);

	internal CoachData.PlayerState[] Players;

	/// <summary>
	/// Shared by all coaches and read by GetSkillFactor, whose row index is the skill value minus
	/// 14.
	/// </summary>
	internal static float[][] SkillTable = ArrayUtil.chr<float>(7, 2, true);

	public CoachData()
	{
		this.Players = ArrayFactory.dv(9);
		this.Scores = ArrayUtil.chr<int>(TournamentData.MaxSaveYear, 6, true);
		this.Goals = ArrayFactory.dx(10 * TournamentData.MaxSaveYear);
		// Coach number -1 makes Reset return before it touches the offer records, and
		// defaultValues skips the country lookup and TournamentData.NextInt, so construction does
		// not depend on CGame.Saves.
		this.Reset(-1, false, true);
	}

	/// <summary>
	/// Fields go out in the same sequence that Load reads them, so a change here has to be mirrored
	/// there. The array sections loop over the current lengths, so the writing object and the
	/// reading object must have been built with the same sizes. Only the first NbPlayers player
	/// records are written, and the return value is the constant 6.
	/// </summary>
	internal int Write(SaveStream stream)
	{
		stream.duj(this.NbPlayers);
		stream.duj(this.CoachNum);
		stream.duj(this.NbActivePlayers);
		stream.duj(this.RecruitCount);
		stream.duj(this.Country);
		stream.duj(this.LastSlot);
		stream.duj(this.StartCash);
		// dts is cast to byte here, and Load casts it back to PriceBand.
		stream.dup((byte)this.dts);
		stream.dug(this.Ambition);
		stream.dug(this.Discipline);
		stream.dug(this.Teamwork);
		stream.dug(this.Fitness);
		stream.dug(this.TrainingCapacity);
		stream.dug(this.Morale);
		stream.dug(this.Reputation2);
		stream.dug(this.Fatigue);
		stream.dus(this.CoachName);
		stream.duj(this.CourtFlags);
		stream.duh(this.SelectedIndex);
		stream.duh(this.PreviousIndex);
		stream.duh(this.TravelIndex);
		stream.duh(this.RecruitWeekLimit);
		stream.duh(this.LastIndex);
		stream.duh(this.BestIndex);
		stream.duh(this.FirstIndex);
		for (int i = 0; i < this.Goals.Length; i++)
		{
			this.Goals[i].Write(stream);
		}
		stream.duh(this.GoalIndex);
		for (int j = 0; j < this.Scores.Length; j++)
		{
			for (int k = 0; k < this.Scores[j].Length; k++)
			{
				stream.duj(this.Scores[j][k]);
			}
		}
		for (int l = 0; l < this.Staff.Length; l++)
		{
			// Staff entries use Save rather than Write, and Load calls their Load at the same
			// position.
			this.Staff[l].Save(stream);
		}
		for (int m = 0; m < this.Assignments.Length; m++)
		{
			this.Assignments[m].Write(stream);
		}
		// NbPlayers was streamed near the start, so the reader knows how many player records
		// follow.
		for (int n = 0; n < this.NbPlayers; n++)
		{
			this.Players[n].Write(stream);
		}
		return 6;
	}

	/// <summary>
	/// Reads in exactly Write's order and passes version down to the nested loaders, which use it
	/// to default fields that older streams lack. Nested objects are filled in place, so the arrays
	/// the constructor built must already exist.
	/// </summary>
	internal void Load(SaveStream stream, int version)
	{
		this.NbPlayers = stream.dts();
		this.CoachNum = stream.dts();
		this.NbActivePlayers = stream.dts();
		this.RecruitCount = stream.dts();
		this.Country = stream.dts();
		this.LastSlot = stream.dts();
		this.StartCash = stream.dts();
		this.dts = (PriceBand)stream.dty();
		this.Ambition = stream.dtp();
		this.Discipline = stream.dtp();
		this.Teamwork = stream.dtp();
		this.Fitness = stream.dtp();
		this.TrainingCapacity = stream.dtp();
		this.Morale = stream.dtp();
		this.Reputation2 = stream.dtp();
		this.Fatigue = stream.dtp();
		this.CoachName = stream.dua();
		this.CourtFlags = stream.dts();
		this.SelectedIndex = stream.dtq();
		this.PreviousIndex = stream.dtq();
		this.TravelIndex = stream.dtq();
		this.RecruitWeekLimit = stream.dtq();
		this.LastIndex = stream.dtq();
		this.BestIndex = stream.dtq();
		this.FirstIndex = stream.dtq();
		for (int i = 0; i < this.Goals.Length; i++)
		{
			this.Goals[i].Load(stream, version);
		}
		this.GoalIndex = stream.dtq();
		for (int j = 0; j < this.Scores.Length; j++)
		{
			for (int k = 0; k < this.Scores[j].Length; k++)
			{
				this.Scores[j][k] = stream.dts();
			}
		}
		for (int l = 0; l < this.Staff.Length; l++)
		{
			this.Staff[l].Load(stream, version);
		}
		for (int m = 0; m < this.Assignments.Length; m++)
		{
			this.Assignments[m].Load(stream, version);
		}
		for (int n = 0; n < this.NbPlayers; n++)
		{
			this.Players[n].Load(stream, version);
		}
	}

	/// <summary>
	/// Puts counters and indexes back to start values, taking starting cash and reputation from
	/// Telemetry.SaveStore when it is set and zero otherwise. keepSettings keeps the name, country,
	/// price band and trait values, and defaultValues picks a fixed country and band instead of
	/// looking them up. With coachNum -1 the method stops after freeing every assignment slot.
	/// Otherwise it also sets RecruitWeekLimit and binds slot 30 to offer record 80 as a coach
	/// entry with no wage.
	/// </summary>
	internal void Reset(int coachNum = -1, bool keepSettings = false, bool defaultValues = false)
	{
		this.NbPlayers = 0;
		this.NbActivePlayers = 0;
		this.CoachNum = coachNum;
		this.StartCash = (((object)Telemetry.SaveStore != null) ? Telemetry.SaveStore.GetInt("Coach", "StartCash", 0, true) : 0);
		// Slot 30's Team and SelectedIndex both become -1.
		this.Assignments[30].Team = (this.SelectedIndex = -1);
		this.LastSlot = -2;
		this.RecruitCount = 0;
		this.Reputation2 = (((object)Telemetry.SaveStore != null) ? Telemetry.SaveStore.GetFloat("Coach", "StartReputation", 0f) : 0f);
		this.Fatigue = 0f;
		if (!keepSettings)
		{
			this.CoachName = "Coach";
			// Under defaultValues the country is 0 and the band is 1; otherwise the country comes
			// from a lookup and the band from NextInt(5) + 1.
			this.Country = ((!defaultValues) ? CGame.Saves.FindCountryId("Fr", TournamentData.CodeScope.cbc, "unknown") : 0);
			this.dts = (PriceBand)((!defaultValues) ? (TournamentData.NextInt(5) + 1) : 1);
			this.Ambition = 0.75f;
			this.Discipline = 0.5f;
			this.Teamwork = 0.25f;
			this.Fitness = 0.5f;
			this.Morale = 0.5f;
		}
		if ((object)Telemetry.SaveStore != null)
		{
			// The setting picks a single bit. Its default of 3 gives 1 << 3 = 8, the same value
			// used when no store exists, and clamping to 0..13 keeps the bit inside the range
			// GetFirstFlag scans.
			this.CourtFlags = 1 << UnityEngine.Mathf.Clamp(Telemetry.SaveStore.GetInt("WT_Intern", "NG_Court", 3, true), 0, 13);
		}
		else
		{
			this.CourtFlags = 8;
		}
		this.FirstIndex = (this.BestIndex = (this.LastIndex = (this.RecruitWeekLimit = (this.TravelIndex = (this.PreviousIndex = 0)))));
		// Num -1 frees every slot, including slot 30 until it is bound again below.
		for (int i = 0; i < 31; i++)
		{
			this.Assignments[i].Num = -1;
		}
		if (coachNum == -1)
		{
			return;
		}
		// With the default of 5 weeks this stores 6.
		this.RecruitWeekLimit = (short)(Telemetry.SaveStore.GetInt("Coach", "MinNbWeekRecruit", 5, true) + 1);
		// Offer record 80 is the coach's own entry. SettlePayment returns early for Num 80, and
		// its wage is zeroed here as well.
		PlayerRecord coach = CGame.Saves.Offers[80];
		coach.dqu = PriceBand.dkb;
		coach.Attributes[1] = 0f;
		coach.Attributes[2] = 0f;
		coach.WeeklyWage = 0;
		coach.Plane = (coach.Hotel = 1);
		this.Assignments[30].Num = 80;
		this.Assignments[30].PayFor = (this.Assignments[30].TravelWith = 0);
		// SelectedIndex still holds the -1 set above, so the coach slot starts with no team.
		this.Assignments[30].Team = this.SelectedIndex;
		this.GoalIndex = 0;
		if (!keepSettings)
		{
			// Skipped under keepSettings, so the offer record and TrainingCapacity are not
			// recomputed from the traits.
			this.ApplyCoachSettings();
		}
	}

	/// <summary>
	/// Copies the coach traits into offer record 80 and TrainingCapacity, reading
	/// CGame.Saves.Offers[80] directly. In this class, changes to Fitness or Ambition reach these
	/// values only through this method.
	/// </summary>
	internal void ApplyCoachSettings()
	{
		PlayerRecord coach = CGame.Saves.Offers[80];
		coach.Name = Localizer2.ddx("Coach", true, 0);
		// Country and City are both derived from the localized name, with limits of 16 and 8.
		coach.Country = CGame.Saves.TruncateName(coach.Name, 16, -1);
		coach.City = CGame.Saves.TruncateName(coach.Name, 8, -1);
		// Adding 0.5 before Floor or the int cast rounds to the nearest value: Fitness 0.5 gives
		// Floor(75.5) = 75, and Ambition 0.75 gives (int)12.5 = 12 for Attributes[0].
		this.TrainingCapacity = UnityEngine.Mathf.Floor(this.Fitness * 40f + 55.5f);
		coach.Attributes[0] = (int)(this.Ambition * 12f + 3.5f);
		coach.dqt = this.dts;
	}

	/// <summary>
	/// Divides the table entry by 100, so an entry of 50 yields 0.5; skill must fall within the
	/// table's rows, which start at value 14.
	/// </summary>
	internal float GetSkillFactor(SkillKind skill, int column = 0)
	{
		return CoachData.SkillTable[(int)skill - 14][column] * 0.01f;
	}

	/// <summary>
	/// True when bit number skill is set in CourtFlags; with the default flags of 8, only skill
	/// value 3 tests true.
	/// </summary>
	internal bool HasFlag(SkillKind skill)
	{
		return (this.CourtFlags & 1 << (int)skill) != 0;
	}

	/// <summary>
	/// Values from 9 up are shifted by 501, so 9 becomes 510 and 13 becomes 514, while lower values
	/// pass through unchanged; DecodeSkill reverses this for values from 510 up.
	/// </summary>
	internal static int EncodeSkill(int value)
	{
		if (value >= 9)
		{
			value += 501;
		}
		return value;
	}

	internal static SkillKind DecodeSkill(int value)
	{
		if (value >= 510)
		{
			value += -501;
		}
		return (SkillKind)value;
	}

	/// <summary>
	/// dlc wins whenever its bit is set. Otherwise the lowest set bit from dkz up to 13 is returned
	/// in encoded form, so kinds 9 to 13 come back shifted by 501, and dlc is also returned when no
	/// bit in that range is set.
	/// </summary>
	internal SkillKind GetFirstFlag()
	{
		if (this.HasFlag(SkillKind.dlc))
		{
			return SkillKind.dlc;
		}
		for (SkillKind kind = SkillKind.dkz; (int)kind <= 13; kind++)
		{
			if (this.HasFlag(kind))
			{
				return (SkillKind)CoachData.EncodeSkill((int)kind);
			}
		}
		return SkillKind.dlc;
	}

	/// <summary>
	/// True only for a human player owned by this coach whose local Players entry has Team equal to
	/// SelectedIndex; that entry is indexed by the global record's Fitness value.
	/// </summary>
	internal bool IsCoachPlayer(int playerNum)
	{
		global::PlayerState player = CGame.Saves.GetPlayer(playerNum);
		return player.Human && player.CoachNum == this.CoachNum && this.Players[(int)player.Fitness].Team == this.SelectedIndex;
	}

	/// <summary>
	/// A linear scan that returns the first slot whose Num matches, or -1. Passing -1 finds the
	/// first free slot, since free slots hold Num -1.
	/// </summary>
	internal int FindSlotByNum(int num)
	{
		for (int i = 0; i < this.Assignments.Length; i++)
		{
			if (this.Assignments[i].Num == num)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Charges one slot's weekly wage to this coach's players, where each bit in PayFor and
	/// TravelWith is a player index. Payers with no cash are dropped from both masks; if nobody
	/// with cash remains, every player pays an equal share and the slot is freed unless keepStaff
	/// is set. PlayerAssignment is a class, so changes made through assignment change the stored
	/// slot.
	/// </summary>
	internal void SettlePayment(int slot, bool keepStaff = false)
	{
		bool dismiss = false;
		CoachData.PlayerAssignment assignment = this.Assignments[slot];
		// Free slots and the coach's own record 80 carry no wage.
		if (assignment.Num < 0 || assignment.Num == 80)
		{
			return;
		}
		int payers = 0;
		int brokeTraveller = -1;
		int teamPlayer = -1;
		for (int i = 0; i < this.NbPlayers; i++)
		{
			if ((assignment.PayFor & 1 << i) != 0)
			{
				if (this.Players[i].Cash <= 0)
				{
					// A player with no cash who travels with a staff member on a team is
					// remembered, so they can be kept in the masks below.
					if (assignment.Team != -1 && (assignment.TravelWith & 1 << i) != 0)
					{
						brokeTraveller = i;
					}
					assignment.PayFor &= (short)(~(short)(1 << i));
					assignment.TravelWith &= (short)(~(short)(1 << i));
				}
				else
				{
					payers++;
				}
			}
			// Records whether any player still belongs to the slot's team.
			if (assignment.Team == this.Players[i].Team)
			{
				teamPlayer = i;
			}
		}
		// The slot drops a team that no player belongs to.
		if (assignment.Team != -1 && teamPlayer == -1)
		{
			assignment.Team = -1;
		}
		// Example: PayFor has bits 0 and 2 set but neither player has cash, so payers stays 0, all
		// NbPlayers share the wage, and the slot is dismissed.
		if (payers == 0)
		{
			payers = this.NbPlayers;
			dismiss = true;
		}
		else if (brokeTraveller != -1)
		{
			// When others can pay, the remembered traveller is put back into both masks and
			// counted, so they still share the wage. The assert requires that the clearing above
			// left TravelWith empty.
			Assert.IsTrue(assignment.TravelWith == 0, string.Empty);
			assignment.PayFor |= (short)(1 << brokeTraveller);
			assignment.TravelWith |= (short)(1 << brokeTraveller);
			payers++;
		}
		// Rounds the share up: a wage of 100 over 3 payers gives (100 + 2) / 3 = 34 each, so the
		// total charged can exceed the wage by less than one share.
		int share = (CGame.Saves.Offers[(int)assignment.Num].WeeklyWage + payers - 1) / payers;
		for (int j = 0; j < this.NbPlayers; j++)
		{
			// On dismissal every player is charged, whatever the mask holds.
			if ((assignment.PayFor & 1 << j) != 0 || dismiss)
			{
				CGame.Saves.DeductCash(this.Players[j], CashAccount.djk, share);
			}
		}
		if (dismiss && !keepStaff)
		{
			// The event is posted with the first player's TourNum and the offer number before the
			// slot is freed, because freeing overwrites Num.
			CGame.Saves.PostEvent(TournamentData.EventKind2.bse, -1, -1, this.Players[0].TourNum, assignment.Num, 0f, false);
			assignment.Num = -1;
			this.NbActivePlayers--;
		}
	}

	/// <summary>
	/// Settles every slot in turn with keepStaff false, so slots that nobody can pay are freed.
	/// Free slots and the coach slot return at once.
	/// </summary>
	internal void SettleAllPayments()
	{
		for (int i = 0; i < this.Assignments.Length; i++)
		{
			this.SettlePayment(i, false);
		}
	}

	internal partial class TeamGoal
	{
		internal short Slot;
		internal short GoalRank;
		internal short DropRank;
		internal byte PercentForCoach;
		internal byte GoalCompet;
		internal byte GoalType;
		internal bool Junior;

		/// <summary>
		/// Start and End are created with the goal, so Load can fill them in place.
		/// </summary>
		internal CoachData.TeamGoal.GoalProgress Start = new CoachData.TeamGoal.GoalProgress();
		internal CoachData.TeamGoal.GoalProgress End = new CoachData.TeamGoal.GoalProgress();

		/// <summary>
		/// Writes Slot, the two ranks, both progress blocks and the byte fields in the order Load
		/// reads them; the return value is always 0.
		/// </summary>
		internal int Write(SaveStream stream)
		{
			stream.duh(this.Slot);
			stream.duh(this.GoalRank);
			stream.duh(this.DropRank);
			this.Start.Write(stream);
			this.End.Write(stream);
			stream.dup(this.PercentForCoach);
			stream.dup(this.GoalCompet);
			stream.dup(this.GoalType);
			stream.dup((byte)this.Result);
			stream.dul(this.Junior);
			return 0;
		}

		internal void Load(SaveStream stream, int version)
		{
			this.Slot = stream.dtq();
			this.GoalRank = stream.dtq();
			this.DropRank = stream.dtq();
			this.Start.Load(stream, version);
			this.End.Load(stream, version);
			this.PercentForCoach = stream.dty();
			this.GoalCompet = stream.dty();
			this.GoalType = stream.dty();
			this.Result = (ResultKind)stream.dty();
			this.Junior = stream.dtu();
		}

		/// <summary>
		/// Reputation, both Rank entries and Week are written in that order by Write and read back
		/// the same way by Load.
		/// </summary>
		internal class GoalProgress
		{
			internal float Reputation;

			internal short Week;

			internal short[] Rank = new short[2];

			internal int Write(SaveStream stream)
			{
				stream.dug(this.Reputation);
				for (int i = 0; i < this.Rank.Length; i++)
				{
					stream.duh(this.Rank[i]);
				}
				stream.duh(this.Week);
				return 0;
			}

			internal void Load(SaveStream stream, int version)
			{
				this.Reputation = stream.dtp();
				for (int i = 0; i < this.Rank.Length; i++)
				{
					this.Rank[i] = stream.dtq();
				}
				this.Week = stream.dtq();
			}
		}
	}

	/// <summary>
	/// One staff slot. Num is an offer record index, with -1 meaning free, and as an sbyte it
	/// cannot hold indexes above 127. PayFor and TravelWith are bitmasks over player indexes, and
	/// Team -1 means no team.
	/// </summary>
	internal class PlayerAssignment
	{
		internal short PayFor;
		internal short TravelWith;
		internal short Team;

		internal sbyte Num = -1;

		/// <summary>
		/// Streams Num, PayFor, TravelWith and Team, in the order Load reads them.
		/// </summary>
		internal int Write(SaveStream stream)
		{
			stream.duq(this.Num);
			stream.duh(this.PayFor);
			stream.duh(this.TravelWith);
			stream.duh(this.Team);
			return 0;
		}

		internal void Load(SaveStream stream, int version)
		{
			this.Num = stream.dtz();
			this.PayFor = stream.dtq();
			this.TravelWith = stream.dtq();
			this.Team = stream.dtq();
		}
	}

	internal partial class PlayerState
	{
		internal bool PartnerChanged;

		internal int TourNum;

		internal int SpecialWeek;

		internal float Comfort;

		internal float Stress;

		internal short Momentum;

		internal sbyte EnergyMode;

		/// <summary>
		/// SettlePayment treats zero or less as unable to pay.
		/// </summary>
		internal int Cash;

		internal bool HasReserved;

		internal bool HasBye;

		internal bool IsSuspended;

		internal byte PlaneClass;

		internal byte HotelStar;

		internal byte Focus;

		/// <summary>
		/// Matched against an assignment's Team in SettlePayment and against SelectedIndex in
		/// IsCoachPlayer.
		/// </summary>
		internal short Team;

		internal short TeamRank;

		internal short ChemistryA;

		internal short ChemistryB;

		internal short ChemistryC;

		internal float Spirit;

		internal float Gusto;

		internal int Salary;

		internal sbyte InjuryNum;

		/// <summary>
		/// Reset sets CurrentEnergy and MaxEnergy to -1; their ratio feeds GetFatigueFactor and
		/// GetEfficiency.
		/// </summary>
		internal float CurrentEnergy;

		internal float MaxEnergy;

		internal float Tiredness;

		internal float PlayEfficiency;

		internal bool HasSponsor;

		internal sbyte Sponsor;

		internal sbyte Objective;

		internal float SponsorRate;

		internal byte NbObjective;

		internal byte NbObjectiveDone;

		internal byte SponsorTaxes;

		internal short SponsorNbWeek;

		internal short SponsorTotalWeek;

		internal int SponsorWage;

		internal int ObjectiveWage;

		internal float ObjectiveScore;

		internal short GoalRank;

		internal short DropRank;

		internal short GoalWeek;

		internal short SpeedLevel;

		internal byte PercentForCoach;

		internal byte NbWeekUnderDropRank;

		internal byte GoalCompet;

		internal bool GoalDone;

		internal short RankSum;

		internal short SlotA;

		internal short SlotB;

		internal short SlotC;

		internal float Weight1;

		internal float Weight2;

		internal float Weight3;

		internal int PartnerNum;

		internal int PartnerTour;

		internal float AverageRating;

		internal bool IsInjuredThisWeek;

		internal int ExtraCash;

		internal int[][][] Rebook;

		internal MatchState[][] Schedules;

		internal short RebookWeek;

		internal float Energy;

		internal bool IsResting;

		internal bool SkipTraining;

		internal float Progress;

		internal float Confidence;

		internal bool AutoRebook;

		internal sbyte MoodLevel;

		internal sbyte TrainingLevel;

		internal sbyte Stamina;

		internal int Seed;

		/// <summary>
		/// Load sets 8 for streams older than version 2.
		/// </summary>
		internal int ClassTier;

		internal int ClassBonus;

		internal CoachData.PlayerState.TournamentEntry[] Tournaments = ArrayFactory.dw(53);

		/// <summary>
		/// 3 + MaxSaveYear rows by 13 columns, all streamed as ints row by row.
		/// </summary>
		internal int[,] MatchScores = new int[3 + TournamentData.MaxSaveYear, 13];

		internal float[] Skills = new float[42];

		internal CoachData.PlayerState.GearSet[] Gear = ArrayUtil.chq<CoachData.PlayerState.GearSet>(4, true);

		/// <summary>
		/// Index 0 is singles and 1 is doubles, as CanPlayTournament selects, and a maximum of 0
		/// means no limit.
		/// </summary>
		internal int[] MaxTournamentThisYear = new int[2];

		internal int[] NbTournamentLeftThisYear = new int[2];

		internal short[,,,] RankHistory = new short[2, 2, 3, 24];

		internal short[,,,] RankTables = new short[2, 2, 11, 7];

		/// <summary>
		/// Stored as shorts; streams older than version 6 do not contain them.
		/// </summary>
		internal int[] PenaltyTotals = new int[2];

		internal CoachData.PlayerState.PlayerRecord Profile = new CoachData.PlayerState.PlayerRecord();

		/// <summary>
		/// Rebook and Schedules take their sizes from MaxSaveYear, so the writer and the reader
		/// must agree on that value for the stream to line up.
		/// </summary>
		public PlayerState()
		{
			this.Rebook = ArrayUtil.chs<int>(TournamentData.MaxSaveYear, 2, 8, true);
			this.Schedules = ArrayFactory.eh(2, 52 * TournamentData.MaxSaveYear);
		}

		/// <summary>
		/// Clears injury state and the ranking tables while leaving cash, schedules and the other
		/// fields as they are. The chained assignment sets InjuryNum, CurrentEnergy and MaxEnergy
		/// all to -1. Each Rebook row is passed to cib and then has entries 0 and 4 set to -1.
		/// </summary>
		internal void Reset()
		{
			this.InjuryGravity = InjuryGravity2.dmp;
			this.MaxEnergy = (this.CurrentEnergy = (float)(this.InjuryNum = -1));
			this.PlayEfficiency = 1f;
			this.Tiredness = 0f;
			this.IsSuspended = false;
			this.SkipTraining = false;
			System.Array.Clear(this.RankHistory);
			System.Array.Clear(this.RankTables);
			for (int i = 0; i < this.Rebook.Length; i++)
			{
				for (int j = 0; j < this.Rebook[i].Length; j++)
				{
					ArrayUtil.cib<int>(this.Rebook[i][j]);
					this.Rebook[i][j][0] = (this.Rebook[i][j][4] = -1);
				}
			}
		}

		/// <summary>
		/// Scales the rested fraction by 0.75. Tiredness 0.4 at energy 5 of 10 gives 1 - 0.2 = 0.8,
		/// returned as 0.6; after Reset both energies are -1, so the ratio is 1.
		/// </summary>
		internal float GetFatigueFactor()
		{
			float f = 1f - this.Tiredness * this.CurrentEnergy / this.MaxEnergy;
			return f * 0.75f;
		}

		/// <summary>
		/// Uninjured players, with gravity dmp, always get 1. Otherwise the result moves from 1
		/// toward PlayEfficiency as the energy ratio rises, and Mathf.Lerp clamps that ratio to
		/// 0..1. Example: PlayEfficiency 0.6 at energy 5 of 10 gives 0.8.
		/// </summary>
		internal float GetEfficiency()
		{
			if (this.InjuryGravity == InjuryGravity2.dmp)
			{
				return 1f;
			}
			return UnityEngine.Mathf.Lerp(1f, this.PlayEfficiency, this.CurrentEnergy / this.MaxEnergy);
		}

		internal bool HasInjury()
		{
			return this.InjuryGravity != InjuryGravity2.dmp;
		}

		/// <summary>
		/// Example: a doubles limit of 10 with 0 left returns false, while a limit of 0 returns
		/// true whatever the count.
		/// </summary>
		internal bool CanPlayTournament(bool doubles)
		{
			int index = (!doubles) ? 0 : 1;
			return this.MaxTournamentThisYear[index] == 0 || this.NbTournamentLeftThisYear[index] > 0;
		}

		/// <summary>
		/// Streams every player field in a fixed order that Load mirrors. It always writes the
		/// newest layout, including the fields Load reads only for newer versions, and returns 6.
		/// </summary>
		internal int Write(SaveStream stream)
		{
			stream.dul(this.PartnerChanged);
			stream.dup((byte)this.DoQualif);
			for (int i = 0; i < this.Tournaments.Length; i++)
			{
				this.Tournaments[i].Write(stream);
			}
			stream.duj(this.TourNum);
			stream.dug(this.Comfort);
			stream.duh(this.Momentum);
			stream.dug(this.Stress);
			stream.dup((byte)this.MatchTactic);
			stream.duq(this.EnergyMode);
			stream.duj(this.Cash);
			for (int j = 0; j < this.MatchScores.GetLength(0); j++)
			{
				for (int k = 0; k < this.MatchScores.GetLength(1); k++)
				{
					stream.duj(this.MatchScores[j, k]);
				}
			}
			stream.dul(this.HasReserved);
			stream.dul(this.HasBye);
			stream.dul(this.IsSuspended);
			stream.dup(this.PlaneClass);
			stream.dup(this.HotelStar);
			stream.dup(this.Focus);
			stream.duh(this.Team);
			stream.duh(this.TeamRank);
			stream.duh(this.ChemistryA);
			stream.duh(this.ChemistryB);
			stream.duh(this.ChemistryC);
			stream.dug(this.Spirit);
			stream.dug(this.Gusto);
			stream.duj(this.Salary);
			stream.duq(this.InjuryNum);
			stream.dup((byte)this.InjuryGravity);
			stream.dug(this.CurrentEnergy);
			stream.dug(this.MaxEnergy);
			stream.dug(this.Tiredness);
			stream.dug(this.PlayEfficiency);
			stream.dul(this.HasSponsor);
			stream.dup((byte)this.Forfeit);
			stream.duq(this.Sponsor);
			stream.duq(this.Objective);
			stream.dug(this.SponsorRate);
			stream.dup(this.NbObjective);
			stream.dup(this.NbObjectiveDone);
			stream.dup(this.SponsorTaxes);
			stream.duh(this.SponsorNbWeek);
			stream.duh(this.SponsorTotalWeek);
			stream.duj(this.SponsorWage);
			stream.duj(this.ObjectiveWage);
			stream.dug(this.ObjectiveScore);
			stream.duh(this.GoalRank);
			stream.duh(this.DropRank);
			stream.duh(this.GoalWeek);
			stream.dup(this.PercentForCoach);
			stream.duh(this.SpeedLevel);
			stream.dup(this.NbWeekUnderDropRank);
			stream.dup(this.GoalCompet);
			stream.dup((byte)this.GoalTour);
			stream.dul(this.GoalDone);
			stream.duh(this.RankSum);
			stream.duh(this.SlotA);
			stream.duh(this.SlotB);
			stream.duh(this.SlotC);
			stream.dug(this.Weight1);
			stream.dug(this.Weight2);
			stream.dug(this.Weight3);
			for (int l = 0; l < this.Skills.Length; l++)
			{
				stream.dug(this.Skills[l]);
			}
			stream.dup((byte)this.dsm);
			for (int m = 0; m < this.Gear.Length; m++)
			{
				this.Gear[m].Write(stream);
			}
			stream.duj(this.PartnerNum);
			stream.duj(this.PartnerTour);
			stream.dug(this.AverageRating);
			for (int n = 0; n < this.MaxTournamentThisYear.Length; n++)
			{
				stream.duj(this.MaxTournamentThisYear[n]);
			}
			for (int t = 0; t < this.NbTournamentLeftThisYear.Length; t++)
			{
				stream.duj(this.NbTournamentLeftThisYear[t]);
			}
			stream.dul(this.IsInjuredThisWeek);
			for (int w = 0; w < this.RankHistory.GetLength(0); w++)
			{
				for (int x = 0; x < this.RankHistory.GetLength(1); x++)
				{
					for (int y = 0; y < this.RankHistory.GetLength(2); y++)
					{
						for (int z = 0; z < this.RankHistory.GetLength(3); z++)
						{
							stream.duh(this.RankHistory[w, x, y, z]);
						}
					}
				}
			}
			for (int p = 0; p < this.PenaltyTotals.Length; p++)
			{
				// Each int total is narrowed to a short, so only values within the short range
				// survive a save.
				stream.duh((short)this.PenaltyTotals[p]);
			}
			for (int w = 0; w < this.RankTables.GetLength(0); w++)
			{
				for (int x = 0; x < this.RankTables.GetLength(1); x++)
				{
					for (int y = 0; y < this.RankTables.GetLength(2); y++)
					{
						for (int z = 0; z < this.RankTables.GetLength(3); z++)
						{
							stream.duh(this.RankTables[w, x, y, z]);
						}
					}
				}
			}
			for (int u = 0; u < this.Rebook.Length; u++)
			{
				for (int v = 0; v < this.Rebook[u].Length; v++)
				{
					for (int w = 0; w < this.Rebook[u][v].Length; w++)
					{
						stream.duj(this.Rebook[u][v][w]);
					}
				}
			}
			for (int x = 0; x < this.Schedules.Length; x++)
			{
				for (int y = 0; y < this.Schedules[x].Length; y++)
				{
					this.Schedules[x][y].WriteTo(stream);
				}
			}
			this.Profile.Write(stream);
			stream.duh(this.RebookWeek);
			stream.dug(this.Energy);
			stream.dul(this.IsResting);
			stream.dul(this.SkipTraining);
			stream.dug(this.Progress);
			stream.dug(this.Confidence);
			stream.dul(this.AutoRebook);
			stream.duq(this.MoodLevel);
			stream.duq(this.TrainingLevel);
			stream.duq(this.Stamina);
			stream.duj(this.Seed);
			// ClassTier and ClassBonus are narrowed to sbyte and SpecialWeek to short.
			stream.duq((sbyte)this.ClassTier);
			stream.duq((sbyte)this.ClassBonus);
			stream.duh((short)this.SpecialWeek);
			stream.duj(this.ExtraCash);
			return 6;
		}

		/// <summary>
		/// Follows Write's order, with version gates: fields added later are read only when the
		/// stream is new enough and are otherwise defaulted.
		/// </summary>
		internal void Load(SaveStream stream, int version)
		{
			this.PartnerChanged = stream.dtu();
			this.DoQualif = (QualifKind)stream.dty();
			for (int i = 0; i < this.Tournaments.Length; i++)
			{
				this.Tournaments[i].Load(stream, version);
			}
			this.TourNum = stream.dts();
			this.Comfort = stream.dtp();
			this.Momentum = stream.dtq();
			this.Stress = stream.dtp();
			this.MatchTactic = (Condition)stream.dty();
			this.EnergyMode = stream.dtz();
			this.Cash = stream.dts();
			for (int j = 0; j < this.MatchScores.GetLength(0); j++)
			{
				for (int k = 0; k < this.MatchScores.GetLength(1); k++)
				{
					this.MatchScores[j, k] = stream.dts();
				}
			}
			this.HasReserved = stream.dtu();
			this.HasBye = stream.dtu();
			this.IsSuspended = stream.dtu();
			this.PlaneClass = stream.dty();
			this.HotelStar = stream.dty();
			this.Focus = stream.dty();
			this.Team = stream.dtq();
			this.TeamRank = stream.dtq();
			this.ChemistryA = stream.dtq();
			this.ChemistryB = stream.dtq();
			this.ChemistryC = stream.dtq();
			this.Spirit = stream.dtp();
			this.Gusto = stream.dtp();
			this.Salary = stream.dts();
			this.InjuryNum = stream.dtz();
			this.InjuryGravity = (InjuryGravity2)stream.dty();
			this.CurrentEnergy = stream.dtp();
			this.MaxEnergy = stream.dtp();
			this.Tiredness = stream.dtp();
			this.PlayEfficiency = stream.dtp();
			this.HasSponsor = stream.dtu();
			this.Forfeit = (ForfeitKind)stream.dty();
			this.Sponsor = stream.dtz();
			this.Objective = stream.dtz();
			this.SponsorRate = stream.dtp();
			this.NbObjective = stream.dty();
			this.NbObjectiveDone = stream.dty();
			this.SponsorTaxes = stream.dty();
			this.SponsorNbWeek = stream.dtq();
			this.SponsorTotalWeek = stream.dtq();
			this.SponsorWage = stream.dts();
			this.ObjectiveWage = stream.dts();
			this.ObjectiveScore = stream.dtp();
			this.GoalRank = stream.dtq();
			this.DropRank = stream.dtq();
			this.GoalWeek = stream.dtq();
			this.PercentForCoach = stream.dty();
			// Streams before version 3 stored SpeedLevel with dty; later ones use dtq, as Write
			// does.
			this.SpeedLevel = ((version < 3) ? stream.dty() : stream.dtq());
			this.NbWeekUnderDropRank = stream.dty();
			this.GoalCompet = stream.dty();
			this.GoalTour = (TourKind)stream.dty();
			this.GoalDone = stream.dtu();
			this.RankSum = stream.dtq();
			this.SlotA = stream.dtq();
			this.SlotB = stream.dtq();
			this.SlotC = stream.dtq();
			this.Weight1 = stream.dtp();
			this.Weight2 = stream.dtp();
			this.Weight3 = stream.dtp();
			for (int l = 0; l < this.Skills.Length; l++)
			{
				this.Skills[l] = stream.dtp();
			}
			this.dsm = (TourKind)stream.dty();
			for (int m = 0; m < this.Gear.Length; m++)
			{
				this.Gear[m].Load(stream, version);
			}
			this.PartnerNum = stream.dts();
			this.PartnerTour = stream.dts();
			this.AverageRating = stream.dtp();
			for (int n = 0; n < this.MaxTournamentThisYear.Length; n++)
			{
				this.MaxTournamentThisYear[n] = stream.dts();
			}
			for (int t = 0; t < this.NbTournamentLeftThisYear.Length; t++)
			{
				this.NbTournamentLeftThisYear[t] = stream.dts();
			}
			this.IsInjuredThisWeek = stream.dtu();
			for (int w = 0; w < this.RankHistory.GetLength(0); w++)
			{
				for (int x = 0; x < this.RankHistory.GetLength(1); x++)
				{
					for (int y = 0; y < this.RankHistory.GetLength(2); y++)
					{
						for (int z = 0; z < this.RankHistory.GetLength(3); z++)
						{
							this.RankHistory[w, x, y, z] = stream.dtq();
						}
					}
				}
			}
			// PenaltyTotals sit between RankHistory and RankTables only from version 6 on, so
			// skipping this read for older streams keeps the following reads aligned.
			if (version >= 6)
			{
				for (int p = 0; p < this.PenaltyTotals.Length; p++)
				{
					this.PenaltyTotals[p] = (int)stream.dtq();
				}
			}
			else
			{
				ArrayUtil.cib<int>(this.PenaltyTotals);
			}
			for (int w = 0; w < this.RankTables.GetLength(0); w++)
			{
				for (int x = 0; x < this.RankTables.GetLength(1); x++)
				{
					for (int y = 0; y < this.RankTables.GetLength(2); y++)
					{
						for (int z = 0; z < this.RankTables.GetLength(3); z++)
						{
							this.RankTables[w, x, y, z] = stream.dtq();
						}
					}
				}
			}
			for (int u = 0; u < this.Rebook.Length; u++)
			{
				for (int v = 0; v < this.Rebook[u].Length; v++)
				{
					for (int w = 0; w < this.Rebook[u][v].Length; w++)
					{
						this.Rebook[u][v][w] = stream.dts();
					}
				}
			}
			for (int x = 0; x < this.Schedules.Length; x++)
			{
				for (int y = 0; y < this.Schedules[x].Length; y++)
				{
					this.Schedules[x][y].Load(stream, version);
				}
			}
			this.Profile.Load(stream, version);
			this.RebookWeek = stream.dtq();
			this.Energy = stream.dtp();
			this.IsResting = stream.dtu();
			this.SkipTraining = stream.dtu();
			this.Progress = stream.dtp();
			this.Confidence = stream.dtp();
			this.AutoRebook = stream.dtu();
			this.MoodLevel = stream.dtz();
			this.TrainingLevel = stream.dtz();
			this.Stamina = stream.dtz();
			this.Seed = stream.dts();
			// Defaults are set first, and the nested checks then read only the fields the stream's
			// version contains: version 2 adds the class fields, 4 adds SpecialWeek and 5 adds
			// ExtraCash.
			this.ClassTier = 8;
			this.ClassBonus = 0;
			this.SpecialWeek = 0;
			this.ExtraCash = 0;
			if (version >= 2)
			{
				this.ClassTier = (int)stream.dtz();
				this.ClassBonus = (int)stream.dtz();
				if (version >= 4)
				{
					this.SpecialWeek = (int)stream.dtq();
					if (version >= 5)
					{
						this.ExtraCash = stream.dts();
					}
				}
			}
		}

		/// <summary>
		/// Reset marks an entry empty, with Tournament -1 and both flags false; CopyFrom copies all
		/// three fields.
		/// </summary>
		internal class TournamentEntry
		{
			internal short Tournament;

			internal bool Single;

			internal bool Double;

			internal int Write(SaveStream stream)
			{
				stream.duh(this.Tournament);
				stream.dul(this.Single);
				stream.dul(this.Double);
				return 0;
			}

			internal void Load(SaveStream stream, int version)
			{
				this.Tournament = stream.dtq();
				this.Single = stream.dtu();
				this.Double = stream.dtu();
			}

			internal void Reset()
			{
				this.Tournament = -1;
				this.Single = (this.Double = false);
			}

			internal void CopyFrom(CoachData.PlayerState.TournamentEntry other)
			{
				this.Tournament = other.Tournament;
				this.Single = other.Single;
				this.Double = other.Double;
			}
		}

		internal partial class PlayerProfile
		{
			internal sbyte Level;

			internal byte Stamina;

			internal bool Female;

			internal static int GetMaxLevel()
			{
				return 5;
			}

			/// <summary>
			/// Writes Soul, Level, Stamina, Female and AutoPos in the order Read expects;
			/// PlayerRecord.Write stores the same fields to a SaveStream in a different order.
			/// </summary>
			internal void Write(ByteWriter writer)
			{
				writer.WriteByte((byte)this.Soul);
				writer.dfn(this.Level);
				writer.WriteByte(this.Stamina);
				writer.WriteBool(this.Female);
				writer.WriteByte((byte)this.AutoPos);
			}

			internal void Read(ByteReader reader)
			{
				this.Soul = (SoulKind)reader.ReadByte();
				this.Level = reader.fql();
				this.Stamina = reader.ReadByte();
				this.Female = reader.ReadBool();
				this.AutoPos = (AutoPositionKind)reader.ReadByte();
			}
		}

		internal partial class PlayerRecord : CoachData.PlayerState.PlayerProfile
		{
			internal float Weight;

			internal float PrecisionScale;

			internal int Accuracy;

			internal bool IsRetired;

			internal int[][] Matrix = ArrayUtil.chr<int>(7, 6, true);

			internal int[] Dist = new int[2];

			internal int[] Ace = new int[2];

			/// <summary>
			/// Write returns this value, and Load treats streams of version 1 or higher as carrying
			/// the profile fields.
			/// </summary>
			internal static int GetFormatVersion()
			{
				return 1;
			}

			/// <summary>
			/// Writes its own arrays and scalars first, then the inherited profile fields as Level,
			/// Stamina, Soul, Female and AutoPos, which Load reads in that same order.
			/// </summary>
			internal int Write(SaveStream stream)
			{
				for (int i = 0; i < this.Matrix.Length; i++)
				{
					for (int j = 0; j < this.Matrix[i].Length; j++)
					{
						stream.duj(this.Matrix[i][j]);
					}
				}
				for (int k = 0; k < this.Dist.Length; k++)
				{
					stream.duj(this.Dist[k]);
				}
				for (int l = 0; l < this.Ace.Length; l++)
				{
					stream.duj(this.Ace[l]);
				}
				stream.dug(this.Weight);
				stream.dug(this.PrecisionScale);
				stream.duj(this.Accuracy);
				stream.dul(this.IsRetired);
				stream.duq(this.Level);
				stream.dup(this.Stamina);
				stream.dup((byte)this.Soul);
				stream.dul(this.Female);
				stream.dup((byte)this.AutoPos);
				return CoachData.PlayerState.PlayerRecord.GetFormatVersion();
			}

			internal void Load(SaveStream stream, int version)
			{
				for (int i = 0; i < this.Matrix.Length; i++)
				{
					for (int j = 0; j < this.Matrix[i].Length; j++)
					{
						this.Matrix[i][j] = (int)stream.dts();
					}
				}
				for (int k = 0; k < this.Dist.Length; k++)
				{
					this.Dist[k] = stream.dts();
				}
				for (int l = 0; l < this.Ace.Length; l++)
				{
					this.Ace[l] = stream.dts();
				}
				this.Weight = stream.dtp();
				this.PrecisionScale = stream.dtp();
				this.Accuracy = (int)stream.dts();
				this.IsRetired = stream.dtu();
				if (version >= 1)
				{
					this.Level = stream.dtz();
					this.Stamina = stream.dty();
					this.Soul = (SoulKind)stream.dty();
					this.Female = stream.dtu();
					this.AutoPos = (AutoPositionKind)stream.dty();
				}
				else
				{
					// Version 0 streams lack the profile fields, so fixed defaults are used, with
					// Female taken from CGame.Saves.m_WTA.
					this.Level = 2;
					this.Stamina = 0;
					this.Soul = SoulKind.Computer;
					this.Female = CGame.Saves.m_WTA;
					this.AutoPos = AutoPositionKind.dqb;
				}
			}

			internal void SetPrecision(float value)
			{
				// Maps a value clamped to 0..10 inversely onto Stamina from 250 down to 0, with
				// rounding: 4 gives 250 * 0.6 + 0.5 = 150.5, stored as 150.
				this.Stamina = (byte)(250f * (1f - 0.1f * UnityEngine.Mathf.Clamp(value, 0f, 10f)) + 0.5f);
			}

			internal int GetPrecision()
			{
				// Reverses SetPrecision with integer division: Stamina 150 gives 10 - 1500 / 250 =
				// 4. Non-integer inputs come back truncated, so 3.3 stores 168 and reads back as
				// 10 - 6 = 4.
				return 10 - (int)(this.Stamina * 10 / 250);
			}

			private static readonly int[] Reserved = new int[4];
		}

		internal partial class GearSet
		{
			/// <summary>
			/// Casts its three fields to byte in a fixed order, and Load casts them back to
			/// StyleKind, SurfaceKind and WindKind in the same order; returns 0.
			/// </summary>
			internal int Write(SaveStream stream)
			{
				stream.dup((byte)this.dre);
				stream.dup((byte)this.drf);
				stream.dup((byte)this.drg);
				return 0;
			}

			internal void Load(SaveStream stream, int version)
			{
				this.dre = (StyleKind)stream.dty();
				this.drf = (SurfaceKind)stream.dty();
				this.drg = (WindKind)stream.dty();
			}
		}
	}
}
