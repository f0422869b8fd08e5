// The draws' archive layout and the check of a save against the database (LoadSaveFile).
internal partial class TournamentData
{
	// A draw's layout in the yearly archive (BuildDrawTables): sizes and field offsets of its records.
	internal class DrawSection
	{
		internal sbyte NbRound;
		internal byte NbPlayer;
		internal byte NbMatch;
		internal byte NbSubDraw;
		internal byte NbFinals;
		internal byte[] NbSet = new byte[2];
		internal byte[] RoundStarts = new byte[16];
		internal short OffsetField;
		internal short PlayerField;
		internal short SeedField;
		internal short PartnerField;
		internal short GroundField;
		internal short RoundField;
		internal short SummaryPos;
		internal short WinnerField;
		internal short MatchPos;
		internal short HeaderSize;
		internal short MatchSize;
		internal short FinalMatchSize;
		internal uint TotalSize;
		internal int[] YearOffsets = new int[TournamentData.MaxSaveYear];
	}

	// The expected database of a save: per-year CRCs of the tournament draws, the number of tournaments and players.
	internal class DrawRound
	{
		internal ulong[] YearCrcs;
		internal int TournamentCount;
		internal int PlayerBankCount;
		internal int FirstYear;

		internal void ComputeYearCrcs(bool wta)
		{
			int bank = wta ? 1 : 0;
			this.YearCrcs = new ulong[TournamentData.MaxSaveYear];
			for (int i = 0; i < this.YearCrcs.Length; i++)
			{
				this.YearCrcs[i] = CGame.Saves.ComputeCrc(this.FirstYear + i, this.FirstYear + i, false, bank);
			}
		}
	}
}
