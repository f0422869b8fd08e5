// PeerSync's missing parts: the settings exchange (om, SendSettings) and the lockstep step (ou).
internal partial class PeerSync
{
	internal enum SyncState { Idle, Running, Pending }

	internal partial class SyncSlot
	{
		// The slot as an Input message: header, the items (3 frames), the words.
		internal void np(ByteWriter writer)
		{
			writer.dfq(this.Header.Raw);
			// The count fits a byte only up to 85 humans.
			writer.WriteByte((byte)(DeltaCount * 3));
			for (int index = 0; index < DeltaCount * 3; index++)
			{
				writer.dfq(this.Items[index].Data);
			}
			writer.WriteByte((byte)this.DataCount);
			for (int index = 0; index < this.DataCount; index++)
			{
				writer.dft(this.Words[index]);
			}
		}

		// The other side's inputs may come before this side's match has started (StartSync): they are kept by its
		// humans' count (DeltaCount, the same on both sides), which the message gives.
		internal void nq(ByteReader reader, NetBase.MessageHeader header)
		{
			this.Header = header;
			int count = reader.ReadByte();
			if (CurrentState == PeerSync.SyncState.Idle)
			{
				// Three frames per message: 6 items mean 2 humans.
				DeltaCount = count / 3;
			}
			for (int index = 0; index < count; index++)
			{
				this.Items[index].Data = reader.fqj();
			}
			this.DataCount = reader.ReadByte();
			for (int index = 0; index < this.DataCount; index++)
			{
				this.Words[index] = reader.fqf();
			}
		}
	}

	// This side's settings, from the ini; the host's session code.
	internal override void SendSettings()
	{
		MatchConfig config = DefaultConfig;
		config.Session = NetBase.knt;
		config.Elo = (ushort)Telemetry.SaveStore.GetInt("OnlineRanking", "Elo", 1000);
		config.NbGame = (ushort)Telemetry.SaveStore.GetInt("OnlineRanking", "NbGame", 0);
		config.SkillMode = (sbyte)Telemetry.SaveStore.GetInt("NW_Intern", "SkillMode", 0);
		config.PlayerCfg = (sbyte)Telemetry.SaveStore.GetInt("NW_Intern", "PlayerCfg", 0);
		if (!NetBase.IsHost)
		{
			// The guest's round trip counts from sending its settings; the host keeps the time it
			// accepted the guest.
			NetBase.Session.StartedAt = Telemetry.dkf();
		}
		lock (NetBase.kox)
		{
			NetSender.Start(NetBase.kox, NetBase.MessageType.Connection, Telemetry.Index(NetBase.IsHost));
			NetBase.kox.WriteByte(PacketMarker);
			config.WriteFields(NetBase.kox);
			NetBase.kox.dfj(SendFlags.Immediate, null, convertStartDate: false);
		}
	}

	// The other side's settings: its ranking; from the host, the match's settings and session code. The host answers.
	private void om(ByteReader reader)
	{
		// A second Connection message after connecting is ignored.
		if (reader.ReadByte() != PacketMarker || NetBase.kio == NetBase.EStatus.Connected)
		{
			return;
		}
		MatchConfig other = (MatchConfig)this.CreateSettingsPacket();
		other.ReadFields(reader);
		if (other.Version != NetBase.SettingsBase.ProtocolVersion)
		{
			UnityEngine.Debug.LogFormat("\tRefused: protocol {0} (this game: {1})\n", other.Version, NetBase.SettingsBase.ProtocolVersion);
			// Says Bye so the other side drops too.
			NetBase.ghc(true);
			return;
		}
		ResetSync();
		Telemetry.SaveStore.SetDouble("NW_Intern", "OtherELO", other.Elo);
		Telemetry.SaveStore.SetDouble("NW_Intern", "OtherNbGameELO", other.NbGame);
		Telemetry.SaveStore.SetDouble("NW_Intern", "OtherLevel", GetLevelIndex(other.Elo, other.NbGame));
		if (NetBase.IsHost)
		{
			// Only the host answers; the guest spoke first, so the exchange doesn't loop.
			this.SendSettings();
		}
		else
		{
			// The guest takes the host's session code and match settings.
			NetBase.knt = other.Session;
			Telemetry.SaveStore.SetDouble("NW_Intern", "SkillMode", other.SkillMode);
			Telemetry.SaveStore.SetDouble("NW_Intern", "PlayerCfg", other.PlayerCfg);
		}
		this.OnConnectionCompleted(new NetBase.ConnectionData { klr = NetBase.MessageType.Connection, StartedAt = NetBase.Session.StartedAt, CompletedAt = reader.jpn });
	}

	// The inputs of this side's humans for the frame SendHead (played pt + 1 frames later), sent with the two before.
	internal static void SendInputs(PeerSync.PackedInput[] inputs)
	{
		// A 64-slot ring indexed by SendHead & 63. Since 64 divides 8192, the 13-bit Count maps to
		// the same slot.
		PeerSync.SyncSlot slot = ReceiveSlots[SendHead & 63];
		lock (syncLock)
		{
			slot.Header = new NetBase.MessageHeader { Id = NetBase.MessageType.Input, Count = SendHead & 8191 };
			// Offset 0 is this frame, 1 the frame before and 2 the one before that; with 2 humans
			// these are items 0-1, 2-3 and 4-5. Each frame's inputs thus travel in three messages.
			for (int offset = 2; offset >= 0; offset--)
			{
				for (int index = 0; index < DeltaCount; index++)
				{
					// The subtraction comes first: for SendHead 0 and offset 2 the slot is (0 - 2)
					// & 63 = 62.
					slot.Items[offset * DeltaCount + index] = offset == 0 ? inputs[index] : ReceiveSlots[SendHead - offset & 63].Items[index];
				}
			}
			slot.DataCount = 0;
		}
		lock (NetBase.kox)
		{
			NetBase.kox.Start();
			slot.np(NetBase.kox);
			NetBase.kox.dfj(SendFlags.None, null, convertStartDate: false);
			SentCount++;
		}
		SendHead++;
	}

	// Starts the lockstep: the first pt frames are played without input.
	internal static void StartSync(int humans)
	{
		DeltaCount = humans;
		PeerSync.PackedInput[] none = new PeerSync.PackedInput[humans];
		// With pt 2, frames 0 and 1 go out empty and SendHead ends at 2.
		while (SendHead < NetBase.pt)
		{
			SendInputs(none);
		}
		CurrentState = PeerSync.SyncState.Running;
	}

	// True when this side's inputs for the next frame to play + pt are still to send.
	internal static bool IsInputDue()
	{
		// Due when SendHead equals LastCount + pt + 1 mod 8192: with pt 2 and LastCount 10, at
		// SendHead 13.
		return (SendHead - NetBase.pt - 1 - LastCount & 8191) == 0;
	}

	// The frame to play (SendHead - pt - 1) once the other side's inputs for it are here: its inputs (this side's
	// first), then the slot is freed for the frame 64 later. False while they are missing (a resend is asked).
	internal static bool TakeFrame(PeerSync.PackedInput[] local, PeerSync.PackedInput[] remote)
	{
		if (!CheckSlotFree())
		{
			return false;
		}
		// The played frame trails SendHead by pt + 1. That gap must stay under 64, or SendInputs
		// overwrites a slot before it is played.
		int frame = SendHead - NetBase.pt - 1;
		PeerSync.SyncSlot slot = Slots[frame & 63];
		for (int index = 0; index < local.Length; index++)
		{
			// This side's own sent slot, whose first DeltaCount items hold that frame's inputs.
			local[index] = ReceiveSlots[frame & 63].Items[index];
		}
		for (int index = 0; index < remote.Length; index++)
		{
			remote[index] = slot.Items[index];
		}
		lock (syncLock)
		{
			LastCount = frame & 8191;
			slot.Reset();
			CurrentState = PeerSync.SyncState.Running;
		}
		RecvTotal++;
		return true;
	}

	// The desync check of a played frame: the other side compares it with its own (HandleReceived, type 7).
	internal static void SendSyncCheck(PeerSync.SyncFrame frame)
	{
		lock (NetBase.kox)
		{
			NetSender.Start(NetBase.kox, NetBase.MessageType.SyncCheck, 0);
			frame.WriteTo(NetBase.kox);
			NetBase.kox.dfj(SendFlags.None, null, convertStartDate: false);
		}
	}

	// The online step: the network's messages, this side's inputs out, the frame's inputs in, the desync check every
	// 16 frames (of the frame 32 back, which both sides have played). False while the other side's inputs are missing.
	private bool ou(bool doMatchSynchro)
	{
		this.Poll();
		// When not online, the step runs as offline.
		if (NetBase.kio != NetBase.EStatus.kik)
		{
			return true;
		}
		PlayerController[] players = CGameTe.Court.Players;
		int locals = 0;
		int remotes = 0;
		// Humans with fwn set take the other side's inputs; the rest take this side's.
		foreach (PlayerController player in players)
		{
			if (player.Car.Soul == SoulKind.Human)
			{
				if (player.fwn)
				{
					remotes++;
				}
				else
				{
					locals++;
				}
			}
		}
		if (CurrentState == PeerSync.SyncState.Idle)
		{
			// The first online step fixes the humans' count for the match.
			StartSync(locals);
		}
		PeerSync.PackedInput[] local = new PeerSync.PackedInput[locals];
		PeerSync.PackedInput[] remote = new PeerSync.PackedInput[remotes];
		if (IsInputDue())
		{
			// Inputs are packed in player order and put back in that order, so both sides must
			// list their players alike.
			int index = 0;
			foreach (PlayerController player in players)
			{
				if (player.Car.Soul == SoulKind.Human && !player.fwn)
				{
					local[index].Direction = player.InputDirection;
					local[index].Amplitude = player.InputAmplitude;
					local[index++].Button = player.ActionCode;
				}
			}
			SendInputs(local);
		}
		// local is overwritten here with the inputs sent pt + 1 frames earlier, not the ones just
		// read.
		if (!TakeFrame(local, remote))
		{
			return false;
		}
		int localIndex = 0;
		int remoteIndex = 0;
		foreach (PlayerController player in players)
		{
			if (player.Car.Soul == SoulKind.Human)
			{
				PeerSync.PackedInput input = player.fwn ? remote[remoteIndex++] : local[localIndex++];
				player.InputDirection = input.Direction;
				player.InputAmplitude = input.Amplitude;
				player.ActionCode = input.Button;
			}
		}
		// The ring of 64 records keeps each played frame for the check 32 frames later.
		PeerSync.SyncFrame frame = SyncFrames[LastCount & 63];
		frame.Indices[0] = LastCount;
		frame.Indices[1] = (int)CGameSys.m_Random.ika;
		frame.Indices[2] = (int)CGameSys.m_Random.ikb;
		frame.Indices[3] = (int)CGameSys.m_Random.ikc;
		frame.Values[0] = CGameTe.dao;
		// Four players are assumed: values 1 to 16 hold position and fatigue, and 17 and 18 the
		// first two players' energy.
		for (int index = 0; index < 4; index++)
		{
			frame.Values[1 + index * 4] = players[index].PosX;
			frame.Values[2 + index * 4] = players[index].PosY;
			frame.Values[3 + index * 4] = players[index].PosZ;
			frame.Values[4 + index * 4] = players[index].fatigue;
		}
		frame.Values[17] = players[0].Energy;
		frame.Values[18] = players[1].Energy;
		// LastCount 48 sends frame 16's record; before frame 32 there is none to send.
		if ((LastCount & 15) == 0 && LastCount >= 32)
		{
			SendSyncCheck(SyncFrames[LastCount - 32 & 63]);
		}
		return true;
	}
}
