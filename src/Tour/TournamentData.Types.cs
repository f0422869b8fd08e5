/*
 * Declares the enums the TournamentData parts use, and adds a small flag enum with its field to
 * several nested classes.
 */
using System;

internal partial class TournamentData
{
	/// <summary>
	/// PlayWeek draws and plays only tournaments whose category has None or Fixed here.
	/// </summary>
	internal enum BankMode : sbyte { None, Fixed, Playoff, bqh, bpd, LittleFinal, Withdraw, Exempt, Exhibition, TeamEvent, bqg, hq }

	/// <summary>
	/// Count has the value 7, one past the last member before it.
	/// </summary>
	internal enum Gender : sbyte { First, Male, Female, Mixed, National, bpd, bqj, Count }

	internal enum EntryStatus { Available, Entered, Blocked }

	internal enum EventKind : sbyte { None, Training, Cancelled }

	internal enum EventKind2 { Withdrawn, Injured, InjuryWithdrawal, InjuryTraining, PartnerWithdrawn, Excluded, ForcedEntry, LateQualif, QualifEntry, QualifOffer, RoundRobinDraw, PendingMode, TravelPlanned, ObjectiveReached, InternOffer, CoachCenterRequest, CoachCenterEntered, brj, brk, bsa, bse }

	/// <summary>
	/// Both equals Singles | Doubles, and Entered and Declined are separate bits, so one value can
	/// combine a qualification with an answer.
	/// </summary>
	[Flags]
	internal enum QualifResult { None = 0, Singles = 1, Doubles = 2, Both = 3, Entered = 4, Declined = 8 }

	internal enum CodeScope { Auto, Iso3, cbc }

	internal enum CountryState : sbyte { Unknown, Missing, Present, Custom }

	internal enum DataSlot { Players, Categories, Tournaments }

	internal enum SortOrder { None, ByWeek, ByCategory, ByCountry }

	internal enum SectionSide { First, Second }

	internal enum DrawPhase { Idle, Recording }

	internal enum SaveMode { Full, Quick, Match }

	internal enum ModeEvent { NewGame, Finished }

	/// <summary>
	/// DrawState.Mode has this nested type, while CompetitionOptions.Mode names the top-level
	/// DrawMode.
	/// </summary>
	internal enum DrawMode { bpb, bpc, bpd }

	internal enum ClipSet { Tour, cam, can }

	internal enum MatchMode { Normal, bug }

	internal enum MatchEventType { None }

	internal partial class MatchResult
	{
		[Flags]
		internal enum a : byte { bwe = 1, bwf = 2, bwg = 4 }

		internal a Flags;
	}

	internal partial class Bracket
	{
		[Flags]
		internal enum a : byte { bpa = 1, bwj = 2 }

		internal a bwh;
	}

	internal partial class CompetitorSlot
	{
		[Flags]
		internal enum SlotAction : byte { bol = 1, bwu = 2, bwv = 4, bww = 8, bwx = 16, bwy = 32, bwz = 64, MedicalExempt = 128 }

		internal SlotAction bxa;
	}

	internal partial class Bracket2
	{
		internal enum b : sbyte { None, id }

		internal b[] bc;
	}

	internal partial class DrawResults
	{
		internal enum be : sbyte { Career, Match }

		internal be GameMode;
	}
}
