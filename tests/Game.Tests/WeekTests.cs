using Xunit;

namespace Game.Tests
{
using Assert = Xunit.Assert;

// The career's weeks (issue 3): the week a tournament starts, its draw is made and played out and the calendar moves.
public class WeekTests
{
	[Fact]
	public void PlayingAWeekPlaysItsTournamentAndMovesTheCalendar()
	{
		DataFolder.Enter();
		Telemetry.SaveStore = new SaveStore("Tennis.Ini");
		TournamentData tour = new TournamentData();
		CGame.Saves = tour;
		tour.StartNew(TournamentData.ModeEvent.NewGame);
		tour.Calendar.Week = 3;
		int cash = tour.Squads[0].Players[0].Cash;
		Assert.True(tour.CanAdvanceWeek());
		tour.PlayWeek();
		Assert.Equal(4, tour.Calendar.Week);
		TournamentData.Bracket draw = tour.Brackets2[0][0];
		Assert.Equal(0, draw.BnkNum);
		int champions = 0, entered = 0, champion = -1;
		for (int i = 0; i < tour.ActiveCount; i++)
		{
			TournamentData.CompetitorSlot slot = tour.GetPlayer(i).Compet[0];
			if (slot.LostRound == 0)
			{
				champions++;
				champion = i;
			}
			if (slot.LostRound >= 0)
				entered++;
		}
		Assert.Equal(1, champions);
		Assert.Equal(24, entered);
		Assert.True(tour.Squads[0].Players[0].Cash > cash);
		tour.PlayWeek();
		Assert.Equal(5, tour.Calendar.Week);
		TournamentData.Bracket archived = tour.LoadBracket(0, 0, false, 0);
		Assert.Equal(champion, archived.GetPlayer(archived.Entrants[archived.NbRound] * 2));
		Assert.Equal(draw.GetPlayer(0), archived.GetPlayer(0));
	}
}
}
