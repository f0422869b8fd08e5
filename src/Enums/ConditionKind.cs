/// <summary>
/// Flag values eii (1) and eip (128); the bits in between have no names.
/// </summary>
[System.Flags]
internal enum ConditionKind
{
	eii = 1, eip = 128,
}
