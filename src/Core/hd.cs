/// <summary>
/// Holds a flags enum of four single bits, so its values can be combined.
/// </summary>
internal static class hd
{
	[System.Flags]
	internal enum c { dml = 1, dmt = 2, dmy = 4, dmz = 8 }
}
