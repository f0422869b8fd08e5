/// <summary>
/// Ten values numbered 0 to 9, from None to dzo.
/// </summary>
internal enum DemoMode
{
	None, Record, Play, Finished, Team, av, bhy, dvg, dvh, dzo,
}
