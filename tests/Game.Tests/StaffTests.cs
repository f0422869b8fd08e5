/*
 * A career supplies a bank player whose overall must match the rank curve. Moving the calendar's
 * start year ages him to 44, which raises his decay and lowers his potential, and then his photos
 * load. Coach settings are appended to the ini before the career starts, and a wage is then paid
 * and refused.
 */
using System;
using System.IO;
using Xunit;

namespace Game.Tests
{
using Assert = Xunit.Assert;

// Players and staff: the player bank's skills, ageing and photos, and the coach's staff payments.
public class StaffTests
{
	[Fact]
	public void SkillsAreSolvedFromTheRankAndAgedPastThePeak()
	{
		TournamentData tour = TourTests.NewCareer();
		n.CPlayerBnk player = tour.sb(1);
		// Overall must equal the curve at the best rank within ±0.001.
		Assert.InRange(player.ComputeOverall(-1, -1, null) - n.CPlayerBnk.GetCurveValue(player.BestRank, -1), -0.001f, 0.001f);
		player.RefreshPotential(true);
		player.ApplyAgeDecay(false);
		float decay = player.AgeDecay;
		// Moving the start year changes the computed age, so the next refresh sees an older
		// player.
		tour.Calendar.StartYear = 2040;
		player.RefreshPotential(false);
		Assert.Equal(44, player.GetAge(true));
		Assert.InRange(player.AgeDecay, decay + 0.4f, 1f);
		Assert.Equal(100f * (1f - tour.cny * player.AgeDecay), player.Potential[(int)BalanceConfig.efa], 3);
		Assert.Equal(100f, player.Potential[0]);
		player.LoadPhotos(1, false);
		Assert.Equal("Novak_Body.png", player.Photos[1].Name);
		Assert.Equal(new UnityEngine.Vector2(2f, 3f), player.Photos[0].PhotoSize);
		Assert.Equal(new UnityEngine.Vector2(1f, 2f), player.Photos[1].PhotoSize);
	}

	[Fact]
	public void StaffWageIsSharedAndABrokePlayerDismissesTheStaff()
	{
		DataFolder.Enter();
		// Appended before StartCareer so the squads read these values.
		File.AppendAllText("Tennis.Ini", "\n[Coach]\nStartCash=20000\nMinNbWeekRecruit=3\n");
		TournamentData tour = TourTests.StartCareer();
		CoachData squad = tour.Squads[0];
		Assert.Equal(20000, squad.StartCash);
		Assert.Equal(4, squad.RecruitWeekLimit);
		squad.Fitness = 0.75f;
		squad.ApplyCoachSettings();
		Assert.Equal(85f, squad.TrainingCapacity);
		tour.Offers[5].WeeklyWage = 900;
		squad.Assignments[0].Num = 5;
		squad.Assignments[0].PayFor = 1;
		squad.Players[0].Cash = 5000;
		// 5000 minus the 900 wage leaves 4100, and the assignment stays.
		squad.SettleAllPayments();
		Assert.Equal(4100, squad.Players[0].Cash);
		Assert.Equal(5, squad.Assignments[0].Num);
		squad.Players[0].Cash = 0;
		// With no cash the balance goes to -900, the staff member is dismissed (Num -1) and an
		// event is logged.
		squad.SettlePayment(0, false);
		Assert.Equal(-900, squad.Players[0].Cash);
		Assert.Equal(-1, squad.Assignments[0].Num);
		Assert.StartsWith((int)TournamentData.EventKind2.bse + ";-1;-1;" + squad.Players[0].TourNum + ";5;", Telemetry.SaveStore.GetString("WT_Event", "e000", ""));
	}
}
}
