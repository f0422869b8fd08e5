internal enum StrikeType
{
	Forehand, Backhand,
}
