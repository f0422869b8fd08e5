/*
 * Holds replay recording and playback state for up to MaxInputs players around one ArchiveStream,
 * with nested codecs that size and serialize per-player data. TransformCodec writes a car position
 * and a scaled midpoint. PoseCodec writes six slot local positions, then local rotations for
 * flagged bones. Each Load reads fields in exactly the order its writer emits them, so writer and
 * reader loops must be changed together.
 */
using System.Collections.Generic;
using UnityEngine;

internal partial class ReplayState {
	private const int FixedShift = 29;

	internal const int SnapshotStride = 7;

	/// <summary>
	/// 10 * 1024 * 1024 = 10,485,760 bytes, the buffer size handed to Stream below.
	/// </summary>
	internal const int MaxBufferBytes = 10 * 1024 * 1024;

	internal const int MaxInputs = 4;

	internal static int SnapshotSize;

	internal static int MaxSnapshots;

	internal int[] SnapshotIndex;

	internal int FirstFrame;

	internal int WindowStart;

	internal int SpanLength;

	internal int Capacity;

	internal int EventCount;

	internal int ActiveCount;

	internal int Limit;

	internal int CurrentIndex;

	internal int PreviousIndex;

	internal int PendingSeek;

	internal bool IsDisabled;

	internal bool IsRecording;

	internal bool IsPaused;

	internal bool IsLooping;

	internal bool IsPlayerChanged;

	internal bool IsSeeking;

	internal bool IsDirty;

	internal float PlaybackOffset;

	internal float PlaybackSpeed;

	internal float ElapsedTime;

	internal ArchiveStream Stream = new ArchiveStream(MaxBufferBytes);

	internal ReplayState.InputCodec[] Events = ArrayUtil.chq<ReplayState.InputCodec>(MaxInputs, true);

	internal ReplayState.InputCodec ScratchEvent = new ReplayState.InputCodec();

	internal ReplayState.PlayerStateCodec[] Players = ArrayUtil.chq<ReplayState.PlayerStateCodec>(MaxInputs, true);

	internal Direction[] Sensors = ArrayUtil.chq<Direction>(MaxInputs, true);

	private ReplayState.FrameSnapshot[] Snapshots;

	private ReplayState.ReplayCheckpoint Checkpoint;

	private float Blend;

	/// <summary>
	/// Ten ascending steps from -2 to 2; index 4 holds zero, negatives sit below it and positives
	/// above.
	/// </summary>
	private static readonly float[] SpeedSteps = new float[] {
		-2f,
		-1f,
		-0.5f,
		-0.25f,
		0f,
		0.125f,
		0.25f,
		0.5f,
		1f,
		2f
	};

	private static System.Collections.Generic.List<object> Pool;

	internal class HeaderCodec {
		internal static int GetSize() {
			return 2;
		}
	}

	internal class ChecksumCodec {
		internal static int GetSize() {
			return 6;
		}
	}

	internal class ExtraCodec {
		internal static int GetSize() {
			return 8;
		}
	}

	internal class TransformCodec {
		internal static int GetSize() {
			return Point3.cnj() + 2;
		}

		internal static void WriteTransform(ArchiveStream stream, PlayerController player) {
			ReplayState.WritePosition(stream, player.CarPosition);
			// Midpoint is multiplied by 4 before the int conversion so quarter steps survive; Load
			// divides by 4 again, e.g. 2.75 is stored as 11.
			stream.dpt((player.Midpoint * 4).ToInt(), 0, true);
		}

		internal static void Load(ArchiveStream stream, PlayerController player) {
			player.CarPosition = ReplayState.ReadPosition(stream);
			player.Midpoint = FixedConst.cyi((int)stream.dpr(0, true)) / 4;
		}
	}

	internal class PoseCodec {
		private const int BoneCount = 6;

		private const float PositionScale = 10000f;

		internal static int GetSize(ActorBase actor) {
			// Six slots at ChecksumCodec size plus one ExtraCodec size per bone after index 0,
			// counted whether or not fkl is set; e.g. fko = 4 gives 36 + 24 = 60.
			return ReplayState.ChecksumCodec.GetSize() * BoneCount + ReplayState.ExtraCodec.GetSize() * (actor.fko - 1);
		}

		internal static ActorBase.BoneLink GetPose(PlayerController player, int slot) {
			switch (slot) {
			// Slot 0 and any slot outside 0 to 5 fall back to ftl.
			case 0: default:
				return player.ftl;
			case 1:
				return player.SlotThird;
			case 2:
				return player.ftp;
			case 3:
				return player.ftq;
			case 4:
				return player.GetSlotThird();
			case BoneCount - 1:
				return player.Root;
			}
		}

		internal static void WritePoses(ArchiveStream stream, PlayerController player) {
			for (int slot = 0; slot < BoneCount; slot++) {
				// Positions are scaled by 10000 when written; Load reads them with 0.0001, the
				// inverse factor.
				ReplayState.WriteVector3(stream, ReplayState.PoseCodec.GetPose(player, slot).fh.localPosition, PositionScale);
			}

			// Bone 0 is skipped and only bones with fkl set get a rotation, matching the reader's
			// loop.
			for (int bone = 1; bone < player.fko; bone++) {
				ActorBase.BoneLink link = player.fkn[bone];
				if (link.fkl) {
					ReplayState.WriteQuaternion(stream, player.fkn[bone].fh.localRotation);
				}
			}
		}

		/// <summary>
		/// A negative blend (the default -1) assigns recorded values directly; 0 to 1 lerps from
		/// the current pose, e.g. 0.5 lands halfway. Every value is read either way, so the stream
		/// stays aligned.
		/// </summary>
		internal static void Load(ArchiveStream stream, PlayerController player, float blend = -1f) {
			for (int slot = 0; slot < BoneCount; slot++) {
				ActorBase.BoneLink link = ReplayState.PoseCodec.GetPose(player, slot);
				UnityEngine.Vector3 position = ReplayState.ReadVector3(stream, 0.0001f);
				link.fh.localPosition = blend >= 0f ? UnityEngine.Vector3.Lerp(link.fh.localPosition, position, blend) : position;
			}

			for (int bone = 1; bone < player.fko; bone++) {
				ActorBase.BoneLink link = player.fkn[bone];
				if (link.fkl) {
					UnityEngine.Quaternion rotation = ReplayState.ReadQuaternion(stream);
					link.fh.localRotation = blend >= 0f ? UnityEngine.Quaternion.Lerp(link.fh.localRotation, rotation, blend) : rotation;
				}
			}
		}
	}

	internal class QuaternionCodec {
		/// <summary>
		/// 32767 is the largest signed 16-bit value.
		/// </summary>
		private const float ShortScale = 32767f;

		internal static int GetSize() {
			return 9;
		}
	}

	internal class PlayerStateCodec {
		internal object Unused_never;
	}
}
