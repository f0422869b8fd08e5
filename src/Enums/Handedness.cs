internal enum Handedness : byte
{
	bqj = 1,
}
