/// <summary>
/// Stored in one byte: None is 0, Human 1 and Computer 2.
/// </summary>
internal enum SoulKind : byte
{
	None, Human, Computer,
}
