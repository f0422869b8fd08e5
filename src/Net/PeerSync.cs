internal partial class PeerSync: NetBase
{
	internal class MatchConfig: NetBase.SettingsBase
	{
		internal sbyte PlayerCfg;

		internal sbyte Court;

		internal sbyte Stadium;

		internal sbyte NbSet;

		internal sbyte Glove;

		internal sbyte TieInLastSet;

		internal sbyte SkillMode;

		internal sbyte Racket;

		internal sbyte Stance;

		internal sbyte Preview;

		internal sbyte Tiredness;

		internal ushort NbGame;

		internal ushort Elo;

		public MatchConfig(): base()
		{
		}

		/// <summary>
		/// The base fields go first, then eleven sbyte fields through dfn and two ushort fields
		/// through dfq. ReadFields reads them in exactly this order and with the same widths, so
		/// adding, removing or reordering a field here needs the same change there, or every later
		/// field is misread.
		/// </summary>
		public override void WriteFields(ByteWriter writer)
		{
			base.WriteFields(writer);
			writer.dfn(PlayerCfg);
			writer.dfn(Court);
			writer.dfn(Stadium);
			writer.dfn(NbSet);
			writer.dfn(Glove);
			writer.dfn(TieInLastSet);
			writer.dfn(SkillMode);
			writer.dfn(Racket);
			writer.dfn(Stance);
			writer.dfn(Preview);
			writer.dfn(Tiredness);
			writer.dfq(NbGame);
			writer.dfq(Elo);
		}

		public override void ReadFields(ByteReader reader)
		{
			base.ReadFields(reader);
			PlayerCfg = reader.fql();
			Court = reader.fql();
			Stadium = reader.fql();
			NbSet = reader.fql();
			Glove = reader.fql();
			TieInLastSet = reader.fql();
			SkillMode = reader.fql();
			Racket = reader.fql();
			Stance = reader.fql();
			Preview = reader.fql();
			Tiredness = reader.fql();
			NbGame = reader.fqj();
			Elo = reader.fqj();
		}
	}

	internal struct PackedInput
	{
		/// <summary>
		/// Bit layout of Data: bit 0 is Special, bits 1–3 Amplitude, bits 4–7 Button, bits 8–13
		/// Direction and bits 14–15 Score. DeltaPacket reads and writes bits 1–10 as one value
		/// instead.
		/// </summary>
		internal ushort Data;

		internal int Direction
		{
			get
			{
				return (Data & 16128) >> 8;
			}
			set
			{
				// Clearing with 49407 zeroes bits 8–13 only. The new value is shifted without a
				// mask, so it must stay within 0–63, or it spills into the Score bits.
				Data = (ushort)(Data & 49407);
				Data |= (ushort)(value << 8);
			}
		}

		internal int Amplitude
		{
			get
			{
				return (Data & 14) >> 1;
			}
			set
			{
				// Clearing with 65521 zeroes bits 1–3. The value must stay within 0–7, or it
				// spills into the Button bits.
				Data = (ushort)(Data & 65521);
				Data |= (ushort)(value << 1);
			}
		}

		internal int Button
		{
			get
			{
				return (Data & 240) >> 4;
			}
			set
			{
				Data = (ushort)(Data & 65295);
				Data |= (ushort)(value << 4);
			}
		}

		internal int Score
		{
			get
			{
				return (Data & 49152) >> 14;
			}
			set
			{
				// Clearing with 16383 keeps bits 0–13. Score holds 0–3, and anything larger is cut
				// off by the ushort cast.
				Data = (ushort)(Data & 16383);
				Data |= (ushort)(value << 14);
			}
		}

		internal bool Special
		{
			get
			{
				return (Data & 1) != 0;
			}
			set
			{
				Data = (ushort)(Data & 65534);
				Data |= (ushort)(Telemetry.Index(value) << 0);
			}
		}

		internal int DeltaPacket
		{
			get
			{
				// Data is promoted to int, so the left shift by 5 and right shift by 6 net out to
				// a right shift by 1 with no sign extension. The result is 0–1023; for example,
				// Data 6 gives 3.
				return (Data & 2046) << 5 >> 6;
			}
			set
			{
				// This clears bits 1–10, and the mask on the shifted value keeps it to 10 bits.
				// Writing it therefore overwrites Amplitude, Button and the lowest three Direction
				// bits.
				Data = (ushort)(Data & 63489);
				Data |= (ushort)(value << 1 & 2046);
			}
		}

		internal void Clear()
		{
			Data = 0;
		}

		internal void DecodeVectors(out Fixed x, out Fixed y)
		{
			DecodeVector(Direction, Amplitude, out x, out y);
		}

		internal static void EncodeVector(ref Fixed x, ref Fixed y, float deadZone, out int direction, out int amplitude, ref float lastMagnitude, ref Fixed lastFullTime)
		{
			// EncodeVector quantizes a stick vector into a 6-bit direction and a 3-bit amplitude.
			// It then overwrites x and y with the decoded result, so the local side works from the
			// same values DecodeVectors will give the peer.
			float fx = x.ToFloat();
			float fy = y.ToFloat();
			float magnitude = UnityEngine.Mathf.Min(1, UnityEngine.Mathf.Sqrt(MathUtil.cvd(fx) + MathUtil.cvd(fy)));
			// At or below the dead zone, both codes become 0 and lastMagnitude is reset.
			if (magnitude > deadZone)
			{
				// Any rise over the previous magnitude snaps to full strength and stamps
				// lastFullTime. While CGameTe.dao stays within 40 of that stamp, a falling
				// non-zero magnitude is held at full as well.
				if (magnitude > lastMagnitude)
				{
					magnitude = 1;
					lastFullTime = CGameTe.dao;
				}
				else if (magnitude > 0 && CGameTe.dao < lastFullTime + 40)
				{
					magnitude = 1f;
				}

				// This maps the live range onto amplitudes 1–7. For example, with deadZone 0.2 and
				// magnitude 0.6: 6 × 0.4 / 0.8 = 3, so the amplitude is 4. Full magnitude always
				// gives 7.
				amplitude = 1 + UnityEngine.Mathf.RoundToInt(6 * (magnitude - deadZone) / (1 - deadZone));
				lastMagnitude = magnitude;
				float angle = UnityEngine.Mathf.Atan2(fy, fx);
				if (angle < 0)
				{
					// Atan2 returns −π..π, so this shifts the angle into 0..2π before it is split
					// into sectors.
					angle += 6.2831855f;
				}

				// The circle is split into 64 sectors; for example, π/2 gives sector 16. An angle
				// that rounds up to 64 wraps to 0 through the & 63.
				direction = UnityEngine.Mathf.RoundToInt(angle * 64 / 6.2831855f) & 63;
			}
			else
			{
				amplitude = (direction = 0);
				lastMagnitude = 0f;
			}

			DecodeVector(direction, amplitude, out x, out y);
		}

		internal static void DecodeVector(int direction, int amplitude, out Fixed x, out Fixed y)
		{
			// The sector becomes an angle step of 64; for example, direction 16 gives 1024. The
			// +32 vanishes in the shift.
			int angle = direction * 4096 + 32 >> 6;
			// Amplitude 0 gives radius 0. Amplitudes 1–7 interpolate linearly from MaxRadius at 1
			// to 1 at 7.
			Fixed radius = ((amplitude > 0) ? ((amplitude - 1) * (1 - MaxRadius) / 6 + MaxRadius) : ((Fixed)0f));
			x = FixedConst.cyj(angle) * radius;
			// Components for which cwo gives less than cyk(1) are forced to exactly 0.
			if (MathUtil.cwo(x) < FixedConst.cyk(1))
			{
				x = (Fixed)0f;
			}

			y = FixedConst.Sin(angle) * radius;
			if (MathUtil.cwo(y) < FixedConst.cyk(1))
			{
				y = (Fixed)0f;
			}
		}

		public static implicit operator ushort(PeerSync.PackedInput input)
		{
			return input.Data;
		}

		/// <summary>
		/// This is the radius that amplitude 1 decodes to.
		/// </summary>
		internal static Fixed MaxRadius = FixedConst.cyk(40);
	}

	internal partial class SyncSlot
	{
		internal const int SlotSize = 4;

		internal int DataCount;

		internal NetBase.MessageHeader Header = default(NetBase.MessageHeader);

		/// <summary>
		/// Six entries cover up to DeltaCount items for each of the three counts one message
		/// carries. With DeltaCount 2 and offset 2, the highest index used is 2 × 2 + 1 = 5.
		/// </summary>
		internal PeerSync.PackedInput[] Items = ArrayUtil.chq<PeerSync.PackedInput>(6, true);

		/// <summary>
		/// SaveWords stores four words per player, so eight words fit two players.
		/// </summary>
		internal long[] Words = new long[8];

		public SyncSlot()
		{
		}

		/// <summary>
		/// Words is not cleared here. HandleReceived clears it when it claims a slot for a new
		/// count.
		/// </summary>
		internal void Reset()
		{
			for (int index = 0; index < Items.Length; index++)
			{
				Items[index].Clear();
			}

			Header.Id = 0;
			DataCount = 0;
		}

		/// <summary>
		/// This stores four raw Fixed words for one player and returns the next free offset.
		/// LoadWords reads the same four in the same order, so a call with offset 0 followed by one
		/// with offset 4 fills all eight.
		/// </summary>
		internal int SaveWords(PlayerController player, int offset)
		{
			Words[offset++] = player.fatigue.vu;
			Words[offset++] = player.ReferenceHeight.vu;
			Words[offset++] = player.Tuning[24].vu;
			Words[offset++] = player.Tuning[25].vu;
			return offset;
		}

		internal int LoadWords(PlayerController player, int offset)
		{
			player.fatigue.vu = Words[offset++];
			player.ReferenceHeight.vu = Words[offset++];
			player.Tuning[24].vu = Words[offset++];
			player.Tuning[25].vu = Words[offset++];
			return offset;
		}
	}

	internal class SyncFrame
	{
		internal NetBase.MessageHeader Header;

		internal int[] Indices = new int[4];

		internal Fixed[] Values = new Fixed[19];

		public SyncFrame()
		{
		}

		internal void Reset()
		{
			// This clears both arrays and leaves Header as it is.
			ArrayUtil.cib<int>(Indices);
			ArrayUtil.cib<Fixed>(Values);
		}

		internal void WriteTo(ByteWriter writer)
		{
			// The four indices are written before the 19 values. ReadFrom must mirror this order
			// exactly for the frame comparison in HandleReceived to line up.
			for (int index = 0; index < Indices.Length; index++)
			{
				writer.dfr(Indices[index]);
			}

			for (int index = 0; index < Values.Length; index++)
			{
				writer.dft(Values[index].vu);
			}
		}

		internal void ReadFrom(ByteReader reader)
		{
			for (int index = 0; index < Indices.Length; index++)
			{
				Indices[index] = reader.fqg();
			}

			for (int index = 0; index < Values.Length; index++)
			{
				Values[index].vu = reader.fqf();
			}
		}
	}

	internal class PendingRequest
	{
		internal ResourceHandle.CommandArgs Source;

		internal string Label;

		internal int Seq;

		public PendingRequest()
		{
		}
	}

	internal class SizeCalc
	{
		private const int Padding = 50;

		public SizeCalc()
		{
		}

		internal static int ComputeHeight()
		{
			// The height grows by 18 per outfit entry; for example, five entries give 153 + 90 =
			// 243.
			return 153 + OutfitData.GetMaxCount() * 18;
		}
	}

	internal static NetBase.PeerState PeerStateSent;

	internal static PeerSync.MatchConfig DefaultConfig = new PeerSync.MatchConfig();

	/// <summary>
	/// This is a ring of 64 slots addressed by count &amp; 63, while counts themselves run modulo
	/// 8192. A slot whose Header.Id is 0 is empty and can be claimed by the next input message for
	/// that position.
	/// </summary>
	internal static PeerSync.SyncSlot[] Slots = ArrayFactory.ee(64);

	internal static PeerSync.SyncSlot[] ReceiveSlots = ArrayFactory.ee(64);

	/// <summary>
	/// This is the last count acknowledged, modulo 8192. ResetSync sets it to 8191, one before 0,
	/// so count 0 counts as the next expected one.
	/// </summary>
	internal static int RecvAck = 0;

	internal static int FilledCount = 0;

	internal static int SendHead = 0;

	internal static int PendingSends = 0;

	internal static int DeltaCount = 0;

	internal static int LastFilledMark = 0;

	internal static int LastCount = 0;

	internal static int TickCounter;

	internal static int RecvTotal;

	internal static int SumAlt;

	internal static int PrevFilled = 0;

	internal static int PrevRecv = 0;

	internal static int ResendCount;

	internal static int SentCount;

	internal static int ErrorCount;

	internal static int ResetCount;

	internal static bool IsSynced = false;

	internal static bool HasError = false;

	internal static bool IsReady = false;

	internal static bool IsLocked = false;

	internal static bool IsPaused = false;

	internal static double TimeOffset = 0;

	internal static double LastTimeDrop = 0;

	internal static long WaitStartedAt = 0L;

	/// <summary>
	/// Frames are addressed by Indices[0] &amp; 63, which is how a frame received in HandleReceived
	/// finds its local counterpart.
	/// </summary>
	internal static PeerSync.SyncFrame[] SyncFrames = ArrayFactory.ef(64);

	internal static float AverageRatio = 0f;

	internal static string Tag;

	internal static string Label = string.Empty;

	/// <summary>
	/// These are scratch objects reused for each incoming message, so received data must be copied
	/// out before the next message overwrites them.
	/// </summary>
	private static PeerSync.SyncFrame receivedFrame = new SyncFrame();

	private static PeerSync.SyncSlot receivedSlot = new SyncSlot();

	private static int lastIndex = -1;

	private static object syncLock = new object();

	private static readonly string[] levelKeys = new string[4] { "MasterLevel", "ProLevel", "JuniorLevel", "ClubLevel" };

	/// <summary>
	/// Each threshold pairs with the level key at the same index and can be overridden by the
	/// stored value under that key.
	/// </summary>
	private static readonly int[] levelThresholds = new int[4] { 3500, 1800, 1300, 800 };

	private const byte PacketMarker = 109;

	internal static PeerSync.SyncState CurrentState = PeerSync.SyncState.Idle;

	private static NetBase.NetSession session;

	internal void ApplyBaseFrame(bool enabled)
	{
		ghj(enabled);
	}

	internal static void SetTick(int tick)
	{
		// The counter is set one past the given tick.
		TickCounter = tick + 1;
	}

	public override NetBase.SettingsBase CreateSettingsPacket()
	{
		return new PeerSync.MatchConfig();
	}

	public override bool TryReadPacket(ByteReader reader)
	{
		return base.TryReadPacket(reader);
	}

	public override void OnConnectionChanged(string name, object data)
	{
		base.OnConnectionChanged(name, data);
		RefreshSession();
	}

	public override void OnConnectionCompleted(NetBase.ConnectionData connection)
	{
		// A completed connection of type 2 only logs its ping and sets status 5, and it returns
		// without calling the base handler.
		if (connection.klr == (NetBase.MessageType)2)
		{
			UnityEngine.Debug.LogFormat("\tConnection completed (ping = {0:0} ms ; SkillMode = {1})\n", connection.ggz(), Telemetry.SaveStore.GetInt("NW_Intern", "SkillMode", -1, true));
			NetBase.kio = (NetBase.EStatus)5;
			return;
		}

		base.OnConnectionCompleted(connection);
	}

	public override void HandleReceived(ByteReader reader)
	{
		// The read position is saved so the whole message can be replayed to base.HandleReceived
		// after the header and body are peeked here.
		int position = reader.fqc();
		NetBase.MessageHeader header = new NetBase.MessageHeader(reader.fqj());
		switch (header.Id)
		{
			case (NetBase.MessageType)2:
				if (NetBase.kio == (NetBase.EStatus)1 || NetBase.kio == (NetBase.EStatus)2 || NetBase.kio == (NetBase.EStatus)5)
				{
					om(reader);
				}
				else
				{
					Assert.IsTrue(NetBase.kio == (NetBase.EStatus)3, string.Empty);
				}

				break;
			case (NetBase.MessageType)6:
				{
					NetBase.PeerState state = (NetBase.PeerState)reader.ReadByte();
					switch (state)
					{
						default:
							{
								SetPeerState(state);
								if (state == (NetBase.PeerState)1 || state == (NetBase.PeerState)0)
								{
									// Only states 0 and 1 are mirrored into fab, as
									// Telemetry.Index(state == 1).
									CGameTe.fab = Telemetry.Index(state == (NetBase.PeerState)1);
								}

								break;
							}
						case (NetBase.PeerState)9:
							// States 9 and 5 change menu flags only when aes is outside 4–5.
							if ((int)CGameTe.Court.aes < 4 || (int)CGameTe.Court.aes >= 6)
							{
								CGameTe.fad = Telemetry.dkk(NetBase.IsHost) + 1;
								CGameTe.UpdateMenuFlags();
								SetPeerState((NetBase.PeerState)0);
							}

							break;
						case (NetBase.PeerState)5:
							SetPeerState(state);
							if (!CGameSys.m_Trial && ((int)CGameTe.Court.aes < 4 || (int)CGameTe.Court.aes >= 6))
							{
								CGameTe.fad = Telemetry.dkk(NetBase.IsHost) + 1;
								CGameTe.fag = -2f;
							}

							break;
						case (NetBase.PeerState)10:
							CGameTe.fab = 2;
							break;
						case (NetBase.PeerState)11:
							Telemetry.SaveStore.SetDouble("NW_Intern", "OtherRematch", 1);
							break;
						case (NetBase.PeerState)12:
							CGameTe.fae = true;
							break;
					}

					break;
				}
			case (NetBase.MessageType)0:
				if (NetBase.kio == (NetBase.EStatus)6)
				{
					// Count 0 records the receive time, and a later count turns the difference
					// into a rounded round-trip value stored as InPing.
					if (header.Count == 0)
					{
						NetBase.kod = reader.jpn;
						NetBase.kmq = true;
					}
					else
					{
						Telemetry.SaveStore.SetDouble("NW_Intern", "InPing", (int)(reader.jpn - NetBase.kod + 0.5));
						NetBase.kmq = false;
					}
				}

				break;
			case (NetBase.MessageType)7:
				{
					receivedFrame.ReadFrom(reader);
					// The local frame with the same Indices[0] is compared field by field, and
					// only the number of mismatches is logged.
					PeerSync.SyncFrame localFrame = SyncFrames[receivedFrame.Indices[0] & 63];
					int index;
					int indexDiffs = 0;
					int valueDiffs = 0;
					for (index = 0; index < receivedFrame.Indices.Length; index++)
					{
						indexDiffs += Telemetry.Index(receivedFrame.Indices[index] != localFrame.Indices[index]);
					}

					for (index = 0; index < receivedFrame.Values.Length; index++)
					{
						valueDiffs += Telemetry.Index(receivedFrame.Values[index] != localFrame.Values[index]);
					}

					if (indexDiffs != 0 || valueDiffs != 0)
					{
						UnityEngine.Debug.LogFormat("\nError : NbSynchroDiffI = {0:D} DiffF = {1:D} (Process = {2:D})\n", indexDiffs, valueDiffs, receivedFrame.Indices[0]);
					}

					break;
				}
			case (NetBase.MessageType)4:
				{
					int count = header.Count;
					int skip = 0;
					// A count behind LastCount by less than 67, or ahead of it by more than 61, is
					// treated as stale, so the whole message is skipped.
					if ((count < LastCount && LastCount - count < 67) || count - LastCount > 61)
					{
						skip = 1;
					}

					receivedSlot.nq(reader, header);
					// Each message carries inputs for its count and the two before it, so a lost
					// message can be rebuilt from the next one. For example, with Count 100 and
					// LastCount 98, slots 100 and 99 may be filled, but offset 2 hits 98 and sets
					// skip = 2. Once set, the skip holds for all older offsets.
					for (int offset = 0; offset < 3; offset++)
					{
						// Until the ring has been filled once, this stops before offsets that
						// would reach counts below 0.
						if (FilledCount < 63 && offset > header.Count)
						{
							break;
						}

						PeerSync.SyncSlot slot = Slots[header.Count - offset & 63];
						if ((count - offset & 8191) == LastCount)
						{
							skip = 2;
						}

						// Only empty slots are claimed, so a count already filled by an earlier
						// message is not overwritten and FilledCount is raised once per count.
						if (slot.Header.Id == (NetBase.MessageType)0 && skip == 0)
						{
							slot.Header = header;
							ArrayUtil.cib<long>(slot.Words);
							if (DeltaCount >= 1)
							{
								slot.Items[0].Data = receivedSlot.Items[DeltaCount * offset].Data;
								if (DeltaCount >= 2)
								{
									slot.Items[1].Data = receivedSlot.Items[DeltaCount * offset + 1].Data;
								}
							}

							FilledCount++;
						}
					}

					// With no word data, the input copy above is all that happens.
					if (receivedSlot.DataCount <= 0)
					{
						break;
					}

					for (int offset = 0; offset < 3; offset++)
					{
						PeerSync.SyncSlot slot = Slots[header.Count - offset & 63];
						int wordIndex = 0;
						int playerIndex = 0;
						for (int side = 0; side < 2; side++)
						{
							PlayerController player = CGameTe.Court.Players[CGameTe.Court.GameTotals[side]];
							// Players whose Soul is 0 get no words. The packed words therefore
							// list only the other players, four words each, and the total must
							// equal DataCount.
							if ((byte)player.Car.Soul == 0)
							{
								continue;
							}

							for (int word = 0; word < 4; word++)
							{
								slot.Words[wordIndex++] = receivedSlot.Words[playerIndex * 4 + word];
							}

							playerIndex++;
						}

						Assert.IsTrue(wordIndex == receivedSlot.DataCount, string.Empty);
						slot.DataCount = receivedSlot.DataCount;
					}

					break;
				}
		}

		reader.fqd(position);
		base.HandleReceived(reader);
	}

	public override bool HandleSendSync(ByteReader reader)
	{
		if (Telemetry.SaveStore == null)
		{
			return base.HandleSendSync(reader);
		}

		int position = reader.fqc();
		NetBase.MessageHeader header = new NetBase.MessageHeader(reader.fqj());
		switch (header.Id)
		{
			case (NetBase.MessageType)4:
				{
					lock (syncLock)
					{
						// An ack exactly one to three counts behind this message is in sequence
						// and simply advances RecvAck. Anything else is a gap.
						if (RecvAck != (header.Count - 1 & 8191) && RecvAck != (header.Count - 2 & 8191) && RecvAck != (header.Count - 3 & 8191))
						{
							// The gap is taken modulo 8192; for example, RecvAck 8190 and Count 5
							// give 7.
							int gap = header.Count - RecvAck;
							if (gap < 0)
							{
								gap += 8192;
							}

							Assert.IsTrue(gap >= 3 || gap == 0, string.Empty);
							// A resend is requested only for gaps up to (pt + 1) × 2; for example,
							// pt 4 allows up to 10. SendResync then asks for RecvAck + 1 through
							// Count − 3.
							if (gap > 0 && gap <= (NetBase.pt + 1) * 2)
							{
								lock (Telemetry.SaveStore)
								{
									if (LastTimeDrop < Telemetry.iiz - 0.25)
									{
										LastTimeDrop = Telemetry.iiz - 0.25;
									}

									LastTimeDrop = Telemetry.iiz;
									Telemetry.SaveStore.SetDouble("NW_Intern", "TimeDrop", LastTimeDrop);
								}

								SendResync(header.Count, doMatchSynchro: true);
								RecvAck = header.Count;
							}
						}
						else
						{
							RecvAck = header.Count;
						}
					}

					break;
				}
			case (NetBase.MessageType)5:
				{
					// This resends stored slots from first to last. Each slot carries three
					// counts, so the loop normally advances by 3.
					int first = reader.fqi();
					int last = reader.fqi();
					while (true)
					{
						int step = 3;
						lock (syncLock)
						{
							// While idle, resending stops once first is within three counts of
							// SendHead in the ring.
							if ((int)CurrentState == 0 && ((first & 63) == (SendHead & 63) || (first + 1 & 63) == (SendHead & 63) || (first + 2 & 63) == (SendHead & 63)))
							{
								break;
							}

							int head = SendHead & 8191;
							// When first is more than 63 past SendHead's count modulo 8192, head
							// is moved up by 8192 so the two can be compared across the wrap.
							if (first > head + 63)
							{
								head += 8192;
							}

							Assert.IsTrue(first < head, string.Empty);
							// A first that lags head by more than two counts jumps ahead by 2, and
							// the walk then advances one count at a time.
							if (first < head - 2)
							{
								first = first + 3 - 1 & 8191;
								step = 1;
							}
						}

						PeerSync.SyncSlot slot = ReceiveSlots[first & 63];
						Assert.IsTrue(slot.Header.Id != 0, string.Empty);
						if (slot.Header.Id != 0)
						{
							lock (NetBase.kox)
							{
								NetBase.kox.Start();
								slot.np(NetBase.kox);
								NetBase.kox.dfj((SendFlags)0, null, convertStartDate: false);
								SentCount++;
							}
						}

						// The walk ends once first reaches last or passes it by one or two counts.
						if (first == last || (first - 1 & 8191) == last || (first - 2 & 8191) == last)
						{
							break;
						}

						first = first + step & 8191;
					}

					// Returning false keeps this message from reaching base.HandleSendSync.
					return false;
				}
			case (NetBase.MessageType)0:
				if (NetBase.kio == (NetBase.EStatus)6)
				{
					// The reader is stamped with the current time, and counts 0 and 1 are answered
					// with the next count. This makes the ping exchange three messages long.
					reader.jpn = Telemetry.dkf();
					if (header.Count < 2)
					{
						lock (NetBase.kox)
						{
							NetSender.Start(NetBase.kox, (NetBase.MessageType)0, header.Count + 1);
							NetBase.kox.dfj((SendFlags)4, null, convertStartDate: true);
						}
					}
				}

				break;
		}

		reader.fqd(position);
		return base.HandleSendSync(reader);
	}

	internal static void ApplyPlayerConfig(bool isHost)
	{
		PlayerController[] players = CGameTe.Court.Players;
		// Unless PlayerCfg is 4, each side loads the two players it does not control: the host
		// loads 0 and 2, the client 1 and 3. With PlayerCfg 4, the host loads 0, 1 and 3, with 3
		// set to computer, and the client loads 2 and 3.
		if (Telemetry.SaveStore.GetInt("NW_Intern", "PlayerCfg", 0, true) != 4)
		{
			CGameTe.Court.LoadPlayer(1 - Telemetry.Index(isHost), true, 0);
			CGameTe.Court.LoadPlayer(3 - Telemetry.Index(isHost), true, 2);
			players[1 - Telemetry.Index(isHost)].LoadModelForGender();
			players[3 - Telemetry.Index(isHost)].LoadModelForGender();
		}
		else if (isHost)
		{
			CGameTe.Court.LoadPlayer(0, true, -1);
			CGameTe.Court.LoadPlayer(1, true, -1);
			CGameTe.Court.LoadPlayer(3, true, -1);
			players[0].LoadModelForGender();
			players[1].LoadModelForGender();
			players[3].LoadModelForGender();
			players[3].Car.Soul = SoulKind.Computer;
		}
		else
		{
			CGameTe.Court.LoadPlayer(2, true, 0);
			players[2].LoadModelForGender();
			CGameTe.Court.LoadPlayer(3, true, 1);
			players[3].LoadModelForGender();
		}

		if (CGameSys.m_Trial)
		{
			Localizer.dbw("OnlineRanking", "Profiles/Mana.dat", true, null, false, true, false, true);
		}
	}

	internal static int GetLevelIndex(int elo, int gamesPlayed)
	{
		// Players with fewer games than NbNewPlayerGame (default 10) get level 5.
		if (gamesPlayed < Telemetry.SaveStore.GetInt("Network", "NbNewPlayerGame", 10))
		{
			return 5;
		}

		int level = 0;
		// The loop advances while elo is below the current threshold. With the defaults, elo 2000
		// stops at 1 and elo 500 reaches 4, so rated players get 0–4.
		for (; level < levelKeys.Length && elo < Telemetry.SaveStore.GetInt("NW_Intern", levelKeys[level], levelThresholds[level]); level++)
		{
		}

		return level;
	}

	internal static void ResetSync()
	{
		RecvTotal = (SendHead = (FilledCount = 0));
		PrevFilled = (PrevRecv = 0);
		RecvAck = 8191;
		LastFilledMark = -1;
		CurrentState = PeerSync.SyncState.Idle;
		WaitStartedAt = 0L;
		IsPaused = false;
		for (int index = 0; index < Slots.Length; index++)
		{
			Slots[index].Reset();
		}

		for (int index = 0; index < ReceiveSlots.Length; index++)
		{
			ReceiveSlots[index].Reset();
		}

		for (int index = 0; index < SyncFrames.Length; index++)
		{
			SyncFrames[index].Reset();
		}

		LastCount = -1;
		// These four counters are zeroed together with the sequence state, so the statistics start
		// fresh with each reset.
		ResetCount = (ErrorCount = (SentCount = (ResendCount = 0)));
	}

	internal static float ComputeRatio()
	{
		// This is the received-to-filled ratio since the previous call; for example, 30 received
		// over 60 filled gives 0.5. With no new fills it returns 1.
		float result = ((FilledCount - PrevFilled > 0) ? ((float)(RecvTotal - PrevRecv) / (float)(FilledCount - PrevFilled)) : 1f);
		PrevRecv = RecvTotal;
		PrevFilled = FilledCount;
		return result;
	}

	internal static void SendResync(int count = -1, bool doMatchSynchro = false)
	{
		lock (NetBase.kox)
		{
			NetSender.Start(NetBase.kox, (NetBase.MessageType)5, -1);
			short from;
			short to;
			// A negative count asks for the single count −count, for example −42 for count 42.
			// Otherwise it asks for RecvAck + 1 through count − 3.
			if (count < 0)
			{
				to = (from = (short)(-count & 8191));
			}
			else
			{
				from = (short)(RecvAck + 1 & 8191);
				to = (short)(count - 3 & 8191);
			}

			NetBase.kox.dfp(from);
			NetBase.kox.dfp(to);
			NetBase.kox.dfj((SendFlags)0, null, convertStartDate: false);
			ResendCount++;
		}

		if (doMatchSynchro)
		{
			md.fqu();
		}
	}

	internal static void SendPeerState(NetBase.PeerState state, bool force = true)
	{
		// Without force, the state is sent in any status. With force, it is sent only in status 6
		// and is also recorded in PeerStateSent.
		if (!force || NetBase.kio == (NetBase.EStatus)6)
		{
			NetSender.Start(NetBase.kow, (NetBase.MessageType)6, -1);
			NetBase.kow.WriteByte((byte)state);
			if (force)
			{
				PeerStateSent = state;
			}

			NetBase.kow.dfj((SendFlags)2, null, convertStartDate: false);
		}
	}

	internal static void SetPeerState(NetBase.PeerState state)
	{
		NetBase.kmi = state;
		Telemetry.SaveStore.SetDouble("NW_Intern", "OtherPeerState", (int)state);
	}

	internal static void RefreshSession(bool doUpdateOtherNow = true)
	{
		if (NetBase.kio == (NetBase.EStatus)6)
		{
			SetPeerState((NetBase.PeerState)4);
			// The menu flags change only when aes is neither xs nor xt, fad is still 0 and a menu
			// manager exists. NetBase.giu runs in every status.
			if (CGameTe.Court.aes != Difficulty2.xs && CGameTe.Court.aes != Difficulty2.xt && CGameTe.fad == 0 && CGameSys.m_pMenuManager != null)
			{
				CGameTe.fag = -3f;
				CGameTe.fad = Telemetry.Index(!NetBase.IsHost) + 1;
				CGameTe.UpdateMenuFlags();
			}

			CGameTe.exz.Cheered = false;
		}

		NetBase.giu();
	}

	internal bool UpdateInterface(bool doMatchSynchro = false)
	{
		// If ou throws, the result falls back to the current pause state, so the pause is left as
		// it was.
		bool result = !IsPaused;
		il.Enter((ik)5);
		try
		{
			result = ou(doMatchSynchro);
			il.djq((ik)5);
		}
		catch (System.Exception exception)
		{
			il.Log("Crashed in InterfaceUpdated()", exception, ResourceHandle.cyw() + CGame.Saves.DescribeState());
			il.djr((ik)5, exception);
		}

		md.fqu();
		// The result and IsPaused match only when the pause state flips. The time scale then drops
		// to 0 for a pause or returns to 1.
		if (result == IsPaused)
		{
			IsPaused = !result;
			CGameSys.m_TimeScale = (IsPaused ? 0f : 1f);
			if (IsPaused)
			{
				CGameTe.fbz = true;
			}
		}

		return result;
	}

	internal static bool IsSlotBusy(PeerSync.SyncSlot slot)
	{
		return slot.Header.Id != 0;
	}

	internal static bool CheckSlotFree()
	{
		// This looks at the slot pt + 1 counts behind SendHead. If that slot has not been received
		// yet, a resend is requested and false is returned; a filled slot returns true.
		PeerSync.SyncSlot slot = Slots[SendHead - NetBase.pt - 1 & 63];
		Assert.IsTrue(CurrentState != PeerSync.SyncState.Idle, string.Empty);
		if (!IsSlotBusy(slot))
		{
			WaitForSlot(doMatchSynchro: true);
			return false;
		}

		return true;
	}

	internal static void WaitForSlot(bool doMatchSynchro = false)
	{
		long now = Telemetry.dkf();
		// A new resend is issued when no wait is pending yet, or when a pending wait has lasted
		// past its timeout. The timeout is 1000 units of dkf while the peer state is 0 and 10000
		// otherwise.
		if (CurrentState != PeerSync.SyncState.Pending || (WaitStartedAt != 0L && now >= WaitStartedAt + ((NetBase.kmi == (NetBase.PeerState)0) ? 1000 : 10000)))
		{
			LastFilledMark = FilledCount;
			SendResync(-(SendHead - NetBase.pt - 1), doMatchSynchro);
			CurrentState = PeerSync.SyncState.Pending;
			WaitStartedAt = now;
		}
	}

	internal static bool IsActiveState(NetBase.PeerState state)
	{
		// Only peer states 2, 6, 7 and 8 count as active.
		if (state != (NetBase.PeerState)2 && state != (NetBase.PeerState)6 && state != (NetBase.PeerState)7)
		{
			return state == (NetBase.PeerState)8;
		}

		return true;
	}
}
