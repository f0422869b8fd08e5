using System.Collections;

// Orders draw slots (indexes into TournamentData.DrawSlots of the sorted tour) by ranking position, first first.
internal class DrawComparer : IComparer
{
	public int Compare(object x, object y)
	{
		TournamentData.DrawSlot[] slots = CGame.Saves.DrawSlots[(int)TournamentData.SortTour];
		int a = slots[(int)x].Pos < 0 ? int.MaxValue : slots[(int)x].Pos;
		int b = slots[(int)y].Pos < 0 ? int.MaxValue : slots[(int)y].Pos;
		int order = a.CompareTo(b);
		return order != 0 ? order : ((int)x).CompareTo((int)y);
	}
}
