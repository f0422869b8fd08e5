internal partial class CGame
{
	// The career (the World Tour) exists from the start: LoadCurrentSave prepares and loads it or starts a new one.
	static CGame()
	{
		CGame.Saves = new TournamentData();
	}
}
