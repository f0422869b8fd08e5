/// <summary>
/// Three values: cyg 0, cym 1, cyn 2, in declaration order.
/// </summary>
internal enum ClampMode
{
	cyg, cym, cyn,
}
