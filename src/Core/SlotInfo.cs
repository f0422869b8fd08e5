/// <summary>
/// Pairs a slot state, None or Active, with a callback type that takes a slot number and that
/// state.
/// </summary>
internal static class SlotInfo
{
	internal enum Kind { None, Active }

	internal delegate void Callback(int slot, Kind kind);
}
