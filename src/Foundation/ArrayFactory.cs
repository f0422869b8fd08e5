// Arrays of records, every element created: one factory per record type (parts add theirs in partial files).
internal static partial class ArrayFactory
{
	private static T[] Fill<T>(int n) where T : new()
	{
		T[] array = new T[n];
		for (int i = 0; i < n; i++)
			array[i] = new T();
		return array;
	}

	private static T[][] Fill<T>(int n, int m) where T : new()
	{
		T[][] array = new T[n][];
		for (int i = 0; i < n; i++)
			array[i] = Fill<T>(m);
		return array;
	}

	internal static TournamentData.MatchResult[] @do(int n) { return Fill<TournamentData.MatchResult>(n); }

	internal static TournamentData.Fixture[] dr(int n) { return Fill<TournamentData.Fixture>(n); }

	internal static CoachData.PlayerState[] dv(int n) { return Fill<CoachData.PlayerState>(n); }

	internal static CoachData.PlayerState.TournamentEntry[] dw(int n) { return Fill<CoachData.PlayerState.TournamentEntry>(n); }

	internal static CoachData.TeamGoal[] dx(int n) { return Fill<CoachData.TeamGoal>(n); }

	internal static TournamentData.Bracket2.Placement[] dz(int n) { return Fill<TournamentData.Bracket2.Placement>(n); }

	internal static TrainingSchedule[] eb(int n) { return Fill<TrainingSchedule>(n); }

	internal static global::MatchState[][] eh(int n, int m)
	{
		global::MatchState[][] array = Fill<global::MatchState>(n, m);
		foreach (global::MatchState[] row in array)
			foreach (global::MatchState week in row)
				week.Reset();
		return array;
	}

	internal static n.SOutfitCfg[] ec(int n) { return Fill<n.SOutfitCfg>(n); }

	internal static TournamentData.DrawSection[][] ei(int n, int m) { return Fill<TournamentData.DrawSection>(n, m); }

	internal static TournamentData.MatchResult[][] ek(int n, int m) { return Fill<TournamentData.MatchResult>(n, m); }

	internal static TournamentData.PlayerRank[][] em(int n, int m) { return Fill<TournamentData.PlayerRank>(n, m); }

	internal static TournamentData.MatchList[][] en(int n, int m) { return Fill<TournamentData.MatchList>(n, m); }

	internal static TournamentData.RankEntry[][][] ep(int n, int m, int k)
	{
		TournamentData.RankEntry[][][] array = new TournamentData.RankEntry[n][][];
		for (int i = 0; i < n; i++)
			array[i] = Fill<TournamentData.RankEntry>(m, k);
		return array;
	}

	internal static TournamentData.CompetitorSlot[] CreateCompetitorSlots(int n) { return Fill<TournamentData.CompetitorSlot>(n); }

	internal static TournamentData.Tournament[] CreateTournaments(int n) { return Fill<TournamentData.Tournament>(n); }
}
