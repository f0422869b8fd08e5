internal partial class StringCache
{
	/// <summary>
	/// These fields are static, so one set is shared across all uses, and each is null or zero
	/// until it is assigned.
	/// </summary>
	internal static string[][] fhw;
	internal static int fhx;
	internal static string[] fhy;
	internal static object fhz, fia;
}
