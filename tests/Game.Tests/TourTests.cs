/*
 * xUnit tests of the career cycle. They build a new career from the data folder's files and check
 * values read from the database, prize money and the week gate. They also save and reload, and
 * then feed Load a truncated save, one with a different year count, one made with an edited
 * database and a locked one. In every failing case they check that Load returns false and that the
 * career is left, or restarted, as described.
 */
using System.IO;
using Xunit;

namespace Game.Tests
{
using Assert = Xunit.Assert;

// The career: a new career from the database files, saved and loaded back through LoadSaveFile's checks.
public class TourTests
{
	// A new career in a fresh data folder.
	internal static TournamentData NewCareer()
	{
		DataFolder.Enter();
		return StartCareer();
	}

	// A new career from the data folder's database, held as the program holds it (CGame.Saves).
	internal static TournamentData StartCareer()
	{
		Telemetry.SaveStore = new SaveStore("Tennis.Ini");
		TournamentData tour = new TournamentData();
		// The global is set before StartNew, and each later test sets it again to the instance it
		// is about to load into.
		CGame.Saves = tour;
		tour.StartNew(TournamentData.ModeEvent.NewGame);
		return tour;
	}

	[Fact]
	public void StartNewHoldsTheDatabase()
	{
		TournamentData tour = NewCareer();
		Assert.Equal(200, tour.PlayerIds.Length);
		Assert.Equal(200, tour.Players2.Length);
		Assert.Equal("Jan Novak", tour.sb(0).Name);
		Assert.Equal(89f, tour.sb(1).Skill[0]);
		Assert.True(tour.GetPlayer(19).Human);
		Assert.Equal(19, tour.Squads[0].Players[0].TourNum);
		Assert.Equal(10, tour.TournamentCount);
		Assert.Equal(5, tour.CategoryCount);
		Assert.Equal("Melbourne Open", tour.Tournaments[0].Name);
		Assert.Equal(3, tour.Tournaments[0].Week);
		Assert.Equal("GrandSlam", tour.Categories[tour.Tournaments[0].Category].Type);
		Assert.Equal(TournamentData.BankMode.bqh, tour.Categories[tour.Tournaments[9].Category].bvw);
		Assert.Equal(46, tour.Tournaments[9].Week);
		Assert.Equal(2026, tour.Calendar.GetYear());
		Assert.Equal(1, tour.Calendar.Week);
		Assert.Equal(500000, tour.Tournaments[0].Gain[0]);
		Assert.Equal(5, tour.Tournaments[0].NbRound[0]);
		// After ClearArrays empties the player states, Prepare must still leave the tournament
		// data readable.
		tour.ClearArrays();
		Assert.Null(tour.Players2);
		tour.Prepare();
		Assert.Equal(10, tour.TournamentCount);
	}

	[Fact]
	public void PrizeMoneyAndWeekGate()
	{
		TournamentData tour = NewCareer();
		TournamentData.Tournament melbourne = tour.Tournaments[0], riviera = tour.Tournaments[2];
		Assert.Equal(500000, tour.CalculatePrizeMoney(melbourne, false, 0, 0));
		Assert.Equal(28000, tour.CalculatePrizeMoney(melbourne, false, 1, 2));
		// The expected value truncates toward zero, as the int cast does, so a fractional prize is
		// dropped, not rounded.
		Assert.Equal((int)(riviera.Gain[1] * 1.2f), tour.CalculatePrizeMoney(riviera, false, 0, 1));
		Assert.True(tour.CanAdvanceWeek());
	}

	[Fact]
	public void SaveThenLoadGivesTheSameCareer()
	{
		TournamentData tour = NewCareer();
		tour.Calendar.Week = 12;
		tour.GetPlayer(3).Morale = 77;
		tour.GetPlayer(3).Compet[0].Rank[0][0].Pos = 5;
		tour.sb(3).Skill[7] = 42f;
		tour.Squads[0].Players[0].Cash = 12345;
		// A full save, so the path also goes through AddRecentPath. The values changed above each
		// live in a different chunk: calendar, players, bank and squads.
		Assert.True(tour.SaveToFile("WT_Current.Sav", TournamentData.SaveMode.Full));

		TournamentData loaded = new TournamentData();
		CGame.Saves = loaded;
		Assert.True(loaded.Load("WT_Current.Sav", false));
		Assert.Equal(12, loaded.Calendar.Week);
		Assert.Equal(77, loaded.GetPlayer(3).Morale);
		Assert.Equal(5, loaded.GetPlayer(3).Compet[0].Rank[0][0].Pos);
		Assert.Equal(42f, loaded.sb(3).Skill[7]);
		Assert.Equal(12345, loaded.Squads[0].Players[0].Cash);
		Assert.True(loaded.GetPlayer(19).Human);
		Assert.Equal("Jan Novak", loaded.sb(0).Name);
		Assert.Equal(tour.Players2.Length, loaded.Players2.Length);
		Assert.False(loaded.IsLocked);
	}

	[Fact]
	public void DamagedSaveLeavesTheCareerAsItWas()
	{
		TournamentData tour = NewCareer();
		tour.Calendar.Week = 12;
		Assert.True(tour.SaveToFile("WT_Current.Sav", TournamentData.SaveMode.Quick));
		byte[] save = File.ReadAllBytes("WT_Current.Sav");
		// Dropping the last 100 bytes makes the save end early. The changes made after saving must
		// then survive, and the temporary backup file must be gone.
		File.WriteAllBytes("Damaged.Sav", save[..(save.Length - 100)]);
		tour.Calendar.Week = 20;
		tour.GetPlayer(3).Morale = 77;
		Assert.False(tour.Load("Damaged.Sav", false));
		Assert.Equal(20, tour.Calendar.Week);
		Assert.Equal(77, tour.GetPlayer(3).Morale);
		Assert.False(File.Exists("Damaged.Bak"));
	}

	[Fact]
	public void AnotherYearCountIsRefused()
	{
		TournamentData tour = NewCareer();
		TournamentData.DrawResults save = new TournamentData.DrawResults();
		save.Reset();
		save.Label = "TEM2SAV2b";
		// A header claiming one more year than MaxSaveYear, followed by that many CRC entries, so
		// only the year count differs from a valid save.
		save.MaxYear = (short)(TournamentData.MaxSaveYear + 1);
		SaveStream stream = SaveStream.Create("Other.Sav");
		stream.WriteChunkHeader(18688, save.GetVersion());
		save.Save(stream, -1);
		stream.WriteChunkHeader(18689, 0);
		for (int i = 0; i < save.MaxYear; i++)
			stream.WriteUInt64(0UL);
		stream.Close();
		Assert.Null(tour.LoadSaveFile("Other.Sav", tour.CurrentSave));
		Assert.False(tour.Load("Other.Sav", false));
	}

	[Fact]
	public void OtherDatabaseCrcsAreRefused()
	{
		TournamentData tour = NewCareer();
		Assert.True(tour.SaveToFile("WT_Current.Sav", TournamentData.SaveMode.Full));
		// Changing one tournament's draw size changes the database the CRCs are computed from. A
		// save made before the edit must then be refused.
		File.WriteAllText("Ini/Tour.ATP.Ini", File.ReadAllText("Ini/Tour.ATP.Ini").Replace("Name=Hamburg 250\nCategory=ATP250\nCountry=GER\nWeek=30\nNbWeek=1\nDraw=16", "Name=Hamburg 250\nCategory=ATP250\nCountry=GER\nWeek=30\nNbWeek=1\nDraw=32"));
		TournamentData other = new TournamentData();
		CGame.Saves = other;
		other.Prepare();
		Assert.Null(other.LoadSaveFile("WT_Current.Sav", other.CurrentSave));
		Assert.False(other.Load("WT_Current.Sav", false));
	}

	[Fact]
	public void LockedSaveIsRefused()
	{
		TournamentData tour = NewCareer();
		tour.SetLocked(true);
		Assert.True(tour.SaveToFile("WT_Current.Sav", TournamentData.SaveMode.Quick));
		TournamentData other = new TournamentData();
		CGame.Saves = other;
		// With startNewIfRefused set, the refused locked save is replaced by a new career of the
		// full 200 players, while IsLocked still reports the lock.
		Assert.False(other.Load("WT_Current.Sav", true));
		Assert.True(other.IsLocked);
		Assert.Equal(200, other.Players2.Length);
	}
}
}
