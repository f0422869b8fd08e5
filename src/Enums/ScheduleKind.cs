// Script argument (ResourceHandle.CommandArgs); edj..edm are the parts summed by ComputeStat.
internal enum ScheduleKind
{
	edi, edj, edk, edl, edm, EndOfGame,
}
