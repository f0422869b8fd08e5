/// <summary>
/// A single member, cfg, equal to 1; the value 0 has no name.
/// </summary>
internal enum TravelMode
{
	cfg = 1,
}
