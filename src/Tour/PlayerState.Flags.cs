/*
 * Two byte-sized bit sets: each flag is a distinct power of two, so one value can hold several at
 * once.
 */
using System;

internal partial class PlayerState
{
	[Flags]
	internal enum Flag : byte { Human = 1, Incapacitated = 2, InCoachCenter = 4, Active = 8, YearOff = 16, LastYear = 32, WasHuman = 64 }

	internal Flag flags;
}

internal partial class MatchState
{
	/// <summary>
	/// All eight bits from 1 to 128 are used, so this byte has no room left.
	/// </summary>
	[Flags]
	internal enum ContractFlag : byte { Played = 1, InProgress = 2, bow = 4, bpa = 8, Counted = 16, Mandatory = 32, JuniorCounted = 64, JuniorMandatory = 128 }

	internal ContractFlag flags;
}
