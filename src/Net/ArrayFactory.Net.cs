internal static partial class ArrayFactory
{
	/// <summary>
	/// An array of count sync slots, built the way ActorState's sample array is.
	/// </summary>
	internal static PeerSync.SyncSlot[] ee(int count)
	{
		return ArrayUtil.chq<PeerSync.SyncSlot>(count, true);
	}

	/// <summary>
	/// The same, for count sync frames.
	/// </summary>
	internal static PeerSync.SyncFrame[] ef(int count)
	{
		return ArrayUtil.chq<PeerSync.SyncFrame>(count, true);
	}
}
