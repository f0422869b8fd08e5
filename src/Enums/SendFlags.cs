// Options of NetSender.dfj; callers pass raw values (0, 2, 4).
[System.Flags]
internal enum SendFlags
{
}
