internal enum StrikeLevel
{
	Low, Mid, High,
}
