// A send buffer of NetBase (kox, kow): Start, the message's fields, then dfj hands it to the connection.
internal class NetSender : ByteWriter
{
	internal NetSender() : base(256)
	{
	}

	internal void Start()
	{
		this.Position = 0;
	}

	// A new message of that type; a negative count writes 0.
	internal static void Start(NetSender writer, NetBase.MessageType type, int count)
	{
		writer.Start();
		writer.dfq(new NetBase.MessageHeader { Id = type, Count = count < 0 ? 0 : count & 8191 }.Raw);
	}

	// Queues the message on the session (the current one when null); Immediate or convertStartDate writes it now.
	internal void dfj(SendFlags flags, NetBase.NetSession session, bool convertStartDate)
	{
		session = session ?? NetBase.Session;
		if (session != null && !session.Closed)
		{
			session.Queue(this.Buffer, this.Position, (flags & SendFlags.Immediate) != 0 || convertStartDate);
		}
	}
}
