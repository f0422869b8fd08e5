/// <summary>
/// Only Withdrawn is named, with the value 1; 0 has no name.
/// </summary>
internal enum ForfeitKind
{
	Withdrawn = 1,
}
