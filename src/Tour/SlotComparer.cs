using System.Collections;

// Orders draw slots (indexes into TournamentData.DrawSlots of the sorted tour) by points, best first.
internal class SlotComparer : IComparer
{
	public int Compare(object x, object y)
	{
		TournamentData.DrawSlot[] slots = CGame.Saves.DrawSlots[(int)TournamentData.SortTour];
		TournamentData.DrawSlot a = slots[(int)x];
		TournamentData.DrawSlot b = slots[(int)y];
		int order = b.TotalPoint.CompareTo(a.TotalPoint);
		return order != 0 ? order : ((int)x).CompareTo((int)y);
	}
}
