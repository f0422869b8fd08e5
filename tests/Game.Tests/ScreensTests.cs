using Xunit;

namespace Game.Tests
{
using Assert = Xunit.Assert;

// The career screens (issue 4): a menu's script command, run by name, fills its ini section.
public class ScreensTests
{
	[Fact]
	public void MenuCommandFillsItsSection()
	{
		DataFolder.Enter();
		Telemetry.SaveStore = new SaveStore("Tennis.Ini");
		TournamentData tour = new TournamentData();
		CGame.Saves = tour;
		tour.StartNew(TournamentData.ModeEvent.NewGame);
		Assert.True(Localizer.daw("WT_Palmares", Localizer.c.dhi));
		Localizer.hxj.hth = new[] { new ResourceHandle.CommandArgs("WritePalmares", "19", "0", "Palmares"), new ResourceHandle.CommandArgs("NoSuchCommand") };
		int index = 0, selected = -1;
		bool stop = false;
		Assert.True(Localizer.dbr(Localizer.hxj, ref index, 0, ref stop, ref selected));
		Assert.Equal(0, selected);
		Assert.False(stop);
		Assert.Equal(0, Telemetry.SaveStore.dxa("Palmares", "NbTotalTitle", -1, true));
		Assert.False(Localizer.dbr(Localizer.hxj, ref index, 0, ref stop, ref selected));
		Assert.True(stop);
		// Another player's record is read from his weekly history, year by year.
		tour.WritePalmares(new ResourceHandle.CommandArgs("WritePalmares", "0", "0", "Rival"));
		Assert.Equal(0, Telemetry.SaveStore.dxa("Rival", "NbTotalTitle", -1, true));
	}
}
}
