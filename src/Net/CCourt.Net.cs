namespace n
{
	internal partial class CCourt
	{
		// A flag of the linked court (exz) that PeerSync.RefreshSession clears when the connection changes.
		internal bool mr;
	}
}
