internal enum ModeResult
{
	None, Aborted,
}
