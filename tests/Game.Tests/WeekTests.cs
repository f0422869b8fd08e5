using System.Threading;
using Xunit;

namespace Game.Tests
{
using Assert = Xunit.Assert;

// The career's weeks: each step of the tour's thread plays a week (the draw of a tournament starting that
// week made and played out, its prize money paid, its draw archived) and moves the calendar.
public class WeekTests
{
	// A new career at week 3 (a Grand Slam's), its human player injured.
	static TournamentData InjuredHumansCareer()
	{
		TournamentData tour = TourTests.NewCareer();
		tour.Calendar.Week = 3;
		CoachData.PlayerState human = tour.Squads[0].Players[0];
		human.InjuryGravity = (InjuryGravity2)2;
		human.MaxEnergy = 10;
		human.CurrentEnergy = 5;
		return tour;
	}

	// The tour's thread as the game's Update starts it once the career is loaded: its first step taken.
	internal static Thread StartTourThread(CGameTe game)
	{
		// Stale flags or signals left by an earlier test would stop the loop, or satisfy the wait
		// below, before this thread's first step.
		CGameTe.fbx = CGameTe.fby = false;
		CGameTe.fbt.Reset();
		CGameTe.fbu.Reset();
		Thread thread = new Thread(game.RunTourLoop) { IsBackground = true };
		thread.Start();
		// The thread signals fbu when a step is done. The 20-second bound makes a hung loop fail
		// the test instead of stalling the run.
		Assert.True(CGameTe.fbu.WaitOne(20000));
		return thread;
	}

	internal static void StopTourThread(Thread thread)
	{
		// The stop flag is set before fbt wakes the loop, so the woken loop sees it and exits
		// rather than playing another week.
		CGameTe.fbx = true;
		CGameTe.fbt.Set();
		Assert.True(thread.Join(20000));
	}

	[Fact]
	public void PlayingAWeekPlaysItsTournamentAndMovesTheCalendar()
	{
		// The human player is injured: his first match is a walkover (a match he could play would stop the week, MatchTests).
		TournamentData tour = InjuredHumansCareer();
		int cash = tour.Squads[0].Players[0].Cash;
		Thread thread = StartTourThread(new UnityEngine.GameObject("Main").AddComponent<CGameTe>());
		// The step it announced is taken: no start is pending (FixedStep's skipping runs at full pace).
		Assert.False(CGame.PendingStart);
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
		// LostRound counts rounds from the end: 0 is the champion and a negative value a player
		// not entered. 32 entrants give 5 rounds, so a first-round loser has 5, as in the tests
		// below.
		Assert.Equal(32, entered);
		Assert.True(tour.Squads[0].Players[0].Cash > cash);
		// Each set of fbt lets the loop take one more step, here from week 4 to week 5.
		CGameTe.fbt.Set();
		Assert.True(CGameTe.fbu.WaitOne(20000));
		Assert.Equal(5, tour.Calendar.Week);
		StopTourThread(thread);
		TournamentData.Bracket archived = tour.LoadBracket(0, 0, false, 0);
		Assert.Equal(champion, archived.GetPlayer(archived.Entrants[archived.NbRound] * 2));
		Assert.Equal(draw.GetPlayer(0), archived.GetPlayer(0));
	}
	// An injured player entered in the week's draw doesn't play: his first match is a walkover, he goes out with a
	// medical exemption and keeps the first round's prize.
	[Fact]
	public void InjuredPlayerGivesAWalkoverWithAMedicalExemption()
	{
		TournamentData tour = InjuredHumansCareer();
		tour.PlayWeek();
		TournamentData.CompetitorSlot slot = tour.GetPlayer(19).Compet[0];
		Assert.Equal(5, slot.LostRound);
		Assert.Equal(TournamentData.CompetitorSlot.SlotAction.MedicalExempt, slot.bxa & TournamentData.CompetitorSlot.SlotAction.MedicalExempt);
		TournamentData.Bracket draw = tour.Brackets2[0][0];
		TournamentData.MatchResult walkover = System.Array.Find(draw.Match, m => m.Player[0] == 19 || m.Player[1] == 19);
		Assert.True(walkover.Wo);
		Assert.True(tour.Squads[0].Players[0].Cash > 0);
		Assert.Equal(0, tour.Calendar.DayOfWeek);
	}
	// The year's end: the older players' ageing skills lose potential (past the peak age) and the year's rank is
	// kept for each player.
	[Fact]
	public void YearsEndAgesThePlayersAndKeepsTheirRank()
	{
		TournamentData tour = TourTests.NewCareer();
		n.CPlayerBnk veteran = tour.sb(0);
		float speed = veteran.Potential[(int)BalanceConfig.efa];
		tour.Calendar.Week = 51;
		tour.PlayWeek();
		// Week 51 is the year's last, so the calendar wraps to 0 and YearIndex moves on. That is
		// why the rank is read from YearIndex - 1.
		Assert.Equal(0, tour.Calendar.Week);
		Assert.True(veteran.AgeDecay > 0f);
		Assert.True(veteran.Potential[(int)BalanceConfig.efa] < speed);
		Assert.Equal(1, veteran.GetYearRank(tour.Calendar.YearIndex - 1));
	}
	// The week's results make the ranking: the Grand Slam's champion takes its 2000 points and the first place, a
	// first-round loser 10; a saved career keeps the results it is ranked from.
	[Fact]
	public void ChampionTakesTheFirstPlaceAndTheSaveKeepsTheResults()
	{
		TournamentData tour = TourTests.NewCareer();
		tour.Calendar.Week = 3;
		// The human player's matches are simulated too (a human's match would stop the week, MatchTests).
		tour.GetPlayer(19).Human = false;
		tour.PlayWeek();
		// The index in Players2 is used as the id for both GetPlayer and sb.
		int champion = System.Array.FindIndex(tour.Players2, p => p.Compet[0].LostRound == 0);
		TournamentData.PlayerRank rank = tour.GetPlayer(champion).Compet[0].Rank[(int)TourKind.Senior][0];
		Assert.Equal(2000, rank.TotalPoint);
		Assert.Equal(0, rank.Pos);
		int loser = System.Array.FindIndex(tour.Players2, p => p.Compet[0].LostRound == 5);
		Assert.Equal(10, tour.GetPlayer(loser).Compet[0].Rank[(int)TourKind.Senior][0].TotalPoint);
		Assert.True(tour.SaveToFile("WT_Current.Sav", TournamentData.SaveMode.Quick));
		TournamentData loaded = new TournamentData();
		CGame.Saves = loaded;
		Assert.True(loaded.Load("WT_Current.Sav", false));
		global::MatchState result = loaded.sb(champion).CourtTiles[0][0];
		Assert.Equal(0, result.PointsWon);
		Assert.Equal(0, result.LostRound);
		Assert.Equal(2000, result.Points[(int)TourKind.Senior][0]);
	}
}
}
