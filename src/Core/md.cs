// The online session's send side as the game loop sees it: open (fqv) and flushed (fqu).
internal static class md
{
	internal static bool fqv()
	{
		// Open means a session exists and is not marked Closed.
		return NetBase.Session != null && !NetBase.Session.Closed;
	}

	internal static void fqu()
	{
		NetBase.Flush();
	}
}
