// Options of NetSender.dfj; callers pass raw values (0, 2, 4). The stream (TCP) delivers every message in order,
// so Reliable needs nothing more; Immediate writes the message at once instead of with the frame's flush.
[System.Flags]
internal enum SendFlags
{
	None = 0,
	Reliable = 2,
	Immediate = 4,
}
