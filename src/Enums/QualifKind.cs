/// <summary>
/// Two values: Manual 0 and Qualifying 1, in declaration order.
/// </summary>
internal enum QualifKind
{
	Manual, Qualifying,
}
