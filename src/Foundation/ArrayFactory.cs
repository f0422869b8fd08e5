// Arrays of records, every element created: one factory per record type (parts add theirs in partial files).
internal static partial class ArrayFactory
{
	/// <summary>
	/// chq creates the array and, only when the type is a class, one instance per element through
	/// Activator, which may use a non-public parameterless constructor; struct elements keep their
	/// default values.
	/// </summary>
	internal static TournamentData.MatchResult[] @do(int n) { return ArrayUtil.chq<TournamentData.MatchResult>(n); }

	internal static TournamentData.Fixture[] dr(int n) { return ArrayUtil.chq<TournamentData.Fixture>(n); }

	internal static CoachData.PlayerState[] dv(int n) { return ArrayUtil.chq<CoachData.PlayerState>(n); }

	internal static CoachData.PlayerState.TournamentEntry[] dw(int n) { return ArrayUtil.chq<CoachData.PlayerState.TournamentEntry>(n); }

	internal static CoachData.TeamGoal[] dx(int n) { return ArrayUtil.chq<CoachData.TeamGoal>(n); }

	internal static TournamentData.Bracket2.Placement[] dz(int n) { return ArrayUtil.chq<TournamentData.Bracket2.Placement>(n); }

	internal static TrainingSchedule[] eb(int n) { return ArrayUtil.chq<TrainingSchedule>(n); }

	/// <summary>
	/// Each element of the n-by-m grid is created by chr and then Reset before the grid is
	/// returned; if n or m is 0, nothing is reset.
	/// </summary>
	internal static global::MatchState[][] eh(int n, int m)
	{
		global::MatchState[][] array = ArrayUtil.chr<global::MatchState>(n, m);
		foreach (global::MatchState[] row in array)
			foreach (global::MatchState week in row)
				week.Reset();
		return array;
	}

	internal static n.SOutfitCfg[] ec(int n) { return ArrayUtil.chq<n.SOutfitCfg>(n); }

	/// <summary>
	/// Jagged: n separate row arrays of m elements each, with no row shared between indexes.
	/// </summary>
	internal static TournamentData.DrawSection[][] ei(int n, int m) { return ArrayUtil.chr<TournamentData.DrawSection>(n, m); }

	internal static TournamentData.MatchResult[][] ek(int n, int m) { return ArrayUtil.chr<TournamentData.MatchResult>(n, m); }

	internal static TournamentData.PlayerRank[][] em(int n, int m) { return ArrayUtil.chr<TournamentData.PlayerRank>(n, m); }

	internal static TournamentData.MatchList[][] en(int n, int m) { return ArrayUtil.chr<TournamentData.MatchList>(n, m); }

	/// <summary>
	/// Three levels of n arrays of m arrays of k elements; for example, 2, 3, 4 gives 24 entries,
	/// each built the same way as in chq.
	/// </summary>
	internal static TournamentData.RankEntry[][][] ep(int n, int m, int k) { return ArrayUtil.chs<TournamentData.RankEntry>(n, m, k); }

	/// <summary>
	/// Same rule as the factories above: class elements are created, so no slot is left null.
	/// </summary>
	internal static TournamentData.CompetitorSlot[] CreateCompetitorSlots(int n) { return ArrayUtil.chq<TournamentData.CompetitorSlot>(n); }

	internal static TournamentData.Tournament[] CreateTournaments(int n) { return ArrayUtil.chq<TournamentData.Tournament>(n); }
}
