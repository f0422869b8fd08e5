using Xunit;

namespace Game.Tests
{
using Assert = Xunit.Assert;

// The career screens: a menu's script command, run by name, fills its ini section.
public class ScreensTests
{
	// The career's hub opened from its menu script finds the human player; its Palmares item opens that screen, whose
	// script fills its section; an unknown item leaves the screen as it is; Back goes to the hub.
	[Fact]
	public void CareerScreenOpensFromItsMenuScript()
	{
		TournamentData tour = TourTests.NewCareer();
		Assert.True(Localizer.daw("WT_Main", Localizer.c.dhi));
		// The hub found player 19 as the human.
		Assert.Equal(19, Telemetry.SaveStore.GetInt("WT_Intern", "Human", -1, true));
		// Set to -1 first, so the 0 read afterwards proves the screen's script wrote it.
		Telemetry.SaveStore.SetDouble("Palmares", "NbTotalTitle", -1.0);
		Localizer.Choose("3");
		Assert.Equal("WT_Palmares", Localizer.hxj.Name);
		Assert.Equal(0, Telemetry.SaveStore.GetInt("Palmares", "NbTotalTitle", -1, true));
		Assert.Equal("GrandSlam", Telemetry.SaveStore.GetString("Palmares", "Palmares01_n", null));
		// 9 names no item.
		Localizer.Choose("9");
		Assert.Equal("WT_Palmares", Localizer.hxj.Name);
		// 1 is Back.
		Localizer.Choose("1");
		Assert.Equal("WT_Main", Localizer.hxj.Name);
		// Another player's record is read from his weekly history, year by year.
		tour.WritePalmares(new ResourceHandle.CommandArgs("WritePalmares", "0", "0", "Rival"));
		Assert.Equal(0, Telemetry.SaveStore.GetInt("Rival", "NbTotalTitle", -1, true));
	}
	/// <summary>
	/// Fails the test if the command is not found or not run. Returns the command's parameter list.
	/// </summary>
	static ResourceHandle.ParamList Run(string name, params string[] values)
	{
		ResourceHandle.CommandArgs args = new ResourceHandle.CommandArgs(name, values);
		Assert.True(Localizer.RunCommand(args));
		return args.hsj;
	}

	// The commands a new career's screens run, then the week's draw once the week is played: the week list's free
	// slot, no sponsor yet, the ranking's page and names, a typed score read twice, the draws of the week.
	[Fact]
	public void CommandsReadTheCareersRankingScoresAndTheWeeksDraw()
	{
		TournamentData tour = TourTests.NewCareer();
		Run("AssignMatchAt", "0", "0", "Slot");
		// -1: the week list has no match in that slot.
		Assert.Equal(-1, Telemetry.SaveStore.GetInt("Slot", "BnkNum", 0));
		Run("WriteSponsorInfo", "0", "Sponsor");
		Assert.Equal(-1, Telemetry.SaveStore.GetInt("Sponsor", "Sponsor", 0));
		Run("ApplyWinnerOverride", "0", "0");
		// The seed comes back as given.
		Assert.Equal(10.0, Run("UpdateRankingSeed", "0", "0", "10", "0", "0").Result);
		ResourceHandle.ParamList name = Run("LoadPlayerName", "5", "0", "");
		Assert.Equal(5.0, name.Result);
		Assert.Equal("Rafa Chen", name.Values[2]);
		// Both strings give side 0 the first set 6-4 and the match, so the asserts hold whichever
		// parse the result keeps.
		foreach (string score in new[] { "6-4 3-6 7-6(5)", "6-4 6-3" })
		{
			ResourceHandle.CommandArgs args = new ResourceHandle.CommandArgs("ParseScoreString");
			args.hsj.ResultText = score;
			Assert.True(Localizer.RunCommand(args));
		}
		Assert.Equal(new sbyte[] { 6, 4 }, tour.CurrentResult.Score[0][..2]);
		Assert.Equal(0, tour.CurrentResult.Winner);
		Assert.Equal(0.0, Run("GetMatchCount", "0", "0", "-1", "0").Result);
		// Week 3 is Melbourne Open's week.
		tour.Calendar.Week = 3;
		tour.PlayWeek();
		Assert.Equal(1.0, Run("GetMatchCount", "0", "0", "-1", "0").Result);
		// The draw is written to the Draw section: Melbourne Open, 32 players.
		Run("LoadDrawState", "0", "0", "0", "0", "6", "0", "Draw", "1", "32", "0", "0");
		Assert.Equal("Melbourne Open", Telemetry.SaveStore.GetString("Draw", "TrnName", null));
		Assert.Equal(32, Telemetry.SaveStore.GetInt("Draw", "NbPlayer", 0));
	}
}
}
