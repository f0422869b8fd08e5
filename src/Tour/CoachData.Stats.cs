internal partial class CoachData
{
	internal partial class PlayerState
	{
		internal partial class PlayerRecord
		{
			// Writes the stats into section a: per shot (CPlayerBnk.ShotNames) its three counters, the distance and the aces;
			// the career totals for Career, else this match's (both when c).
			internal void WriteStats(string a, StatOptions b, bool c = false)
			{
				for (int total = 0; total < 2; total++)
				{
					// Unless c, only one pass runs: pass 1 (the "Total" keys) for Career, pass 0
					// for anything else.
					if (!c && (total == 1) != (b == StatOptions.Career))
					{
						continue;
					}
					string suffix = total == 1 ? "Total" : string.Empty;
					for (int i = 0; i < this.Matrix.Length; i++)
					{
						int[] row = this.Matrix[i];
						// Matrix columns alternate this match (even) and total (odd), so a row's
						// three counters sit at total, 2+total and 4+total.
						Telemetry.SaveStore.SetString(a, n.CPlayerBnk.ShotNames[i] + suffix, string.Format("{0} {1} {2}", row[total], row[2 + total], row[4 + total]));
					}
					Telemetry.SaveStore.SetDouble(a, "Dist" + suffix, (double)this.Dist[total]);
					Telemetry.SaveStore.SetDouble(a, "Ace" + suffix, (double)this.Ace[total]);
				}
			}
		}
	}
}
