/*
 * Loads the per-state data of a player animation: the clip found through PlayerController.FindAnim
 * and a text description file made of keyword lines. Load resets the fields and asks TryLoadClip
 * for the clip, which also registers low and high height variants in the player's fkt table. Load
 * then finds the description in the clip's asset bundle or through SaveStream and parses each
 * keyword into Infos, Speed, hand positions, off-hand targets and IK smoothing times. Infos are
 * divided by Speed, and Load fills missing timing from FrameDuration and Length. GetTargetAt,
 * GetIkSmooth and EasedBlend later read what Load stored.
 */
using System.Collections.Generic;
using UnityEngine;

namespace n
{
	internal partial class CAnim3D
	{
		/// <summary>
		/// Holds one snapshot per sampled transform, plus the Threshold and Curve that shape the
		/// blend weight returned by Evaluate.
		/// </summary>
		internal class EasedBlend
		{
			internal struct TransformSnapshot
			{
				internal Vector3 Position;

				internal Quaternion Rotation;

				/// <summary>
				/// Captures the transform in the space of reference. A null reference gives world
				/// values, and a reference that is the direct parent gives local values. Any other
				/// reference gives a position and rotation re-expressed relative to that
				/// reference's frame.
				/// </summary>
				internal void Set(Transform transform, Transform reference)
				{
					if (reference == null)
					{
						Position = transform.position;
						Rotation = transform.rotation;
					}
					else if (reference == transform.parent)
					{
						Position = transform.localPosition;
						Rotation = transform.localRotation;
					}
					else
					{
						Position = reference.InverseTransformPoint(transform.position);
						Rotation = Quaternion.Inverse(reference.rotation) * transform.rotation;
					}
				}
			}

			internal TransformSnapshot[] Samples;

			internal float Threshold;

			internal float Curve;

			internal EasedBlend(int count)
			{
				Samples = new TransformSnapshot[count];
			}

			/// <summary>
			/// Maps time to linear progress between start and Threshold, clamped at 1 on the upper
			/// end only, then eases it. A span under 0.01 returns 0 rather than dividing by almost
			/// nothing. Example: start 1, Threshold 3 and time 2 give progress 0.5.
			/// </summary>
			internal float Evaluate(float time, float start)
			{
				if (Mathf.Abs(Threshold - start) < 0.01f)
				{
					return 0f;
				}
				float progress = Mathf.Min(1f, (time - start) / (Threshold - start));
				return Ease(progress);
			}

			/// <summary>
			/// Splits progress at 0.5 and runs each half through MathUtil.cvv, rescaled to 0..1,
			/// with Curve as a control value in both calls; progress 0.25 feeds 0.5 into the first
			/// call.
			/// </summary>
			internal float Ease(float progress)
			{
				return (progress < 0.5f) ? MathUtil.cvv(0f, 0f, Curve, 1f, progress * 2f) : MathUtil.cvv(0f, Curve, 1f, 1f, (progress - 0.5f) * 2f);
			}
		}

		internal partial class HandTarget
		{
			/// <summary>
			/// The large default puts a target whose entry gives no time after any query time below
			/// 100000, so GetTargetAt reaches it only once earlier targets are passed.
			/// </summary>
			internal float Time = 100000f;

			/// <summary>
			/// Filled from the offhandtarget: entry times 0.01, so a value of 80 becomes 0.8.
			/// </summary>
			internal float Scale;

			/// <summary>
			/// Set when the entry starts with the r2oh prefix.
			/// </summary>
			internal bool Prefixed;
		}

		internal const int InfoCount = 4;

		internal Fixed[] Infos = new Fixed[4];

		internal Fixed Speed;

		internal Fixed FrameDuration;

		internal string Author;

		internal float Length;

		internal float BaseFrame;

		internal float Duration;

		internal string Name = string.Empty;

		internal static string[] IkSmoothNames = new string[3] { "handvertical", "handhorizontal", "handrotation" };

		internal static string[] IkMethodNames = new string[2] { "rotation", "linear" };

		internal static readonly float[] PhaseOffsets = new float[9] { 0f, -1f, 1f, -0.5f, 0.5f, -0.25f, 0.25f, -0.75f, 0.75f };

		/// <summary>
		/// Indexed by animation state cast to int; m_Heighted reads it for gf, which Load sets to
		/// its state.
		/// </summary>
		internal static bool[] Heighted = new bool[69];

		internal bool Wrap;

		internal bool HasLow;

		internal bool HasHigh;

		/// <summary>
		/// Two rows of three: row 0 holds values given before the afterimpact keyword and row 1
		/// those after it, with columns in IkSmoothNames order.
		/// </summary>
		internal float[][] IkSmoothTimes = ArrayUtil.chr<float>(2, 3);

		internal EasedBlend[] Blends;

		internal HandTarget[] Targets;

		private const int FramesPerSecond = 30;

		/// <summary>
		/// Load uses FollowTargets for states that use the off hand and DefaultTargets otherwise,
		/// unless an offhandtarget: line builds a fresh array. These single static instances are
		/// shared by every animation that uses them.
		/// </summary>
		private static HandTarget[] FollowTargets = new HandTarget[1] { new HandTarget() };

		private static HandTarget[] DefaultTargets = new HandTarget[1] { new HandTarget() };

		private static string[] PositionNames = new string[5] { "Free", "Reg", "Alt", "Sweet", "Stable" };

		private static Dictionary<string, int> IndexCache;

		internal bool m_Heighted
		{
			get
			{
				return Heighted[(int)gf];
			}
		}

		internal void ResetSpeed()
		{
			Speed = 0;
		}

		/// <summary>
		/// Derives FrameDuration from the rounded frame count and frame rate. The assertions
		/// require clip.frameRate and clip.length * clip.frameRate to be within 0.01 of whole
		/// numbers; a 1.5 s clip at 30 fps gives 45 frames and rate 30.
		/// </summary>
		internal void LoadFrames(AnimationClip clip, AnimState state = AnimState.None)
		{
			int frameRate = Mathf.RoundToInt(clip.frameRate);
			int frames = Mathf.RoundToInt(clip.length * clip.frameRate);
			Assert.IsTrue(Mathf.Abs(clip.frameRate - (float)frameRate) < 0.01f, string.Empty);
			Assert.IsTrue(Mathf.Abs(clip.length * clip.frameRate - (float)frames) < 0.01f, string.Empty);
			FrameDuration = FixedConst.cyi(frames) / frameRate;
			Length = clip.length;
		}

		internal bool TryLoadCustom(ref string name, AnimState state, out string acceleration, PlayerController player, string prefix, bool reload, string source = null)
		{
			AssetBundle bundle;
			return TryLoadClip(ref name, state, out acceleration, player, prefix, reload, out bundle, source);
		}

		/// <summary>
		/// Stores the main clip from FindAnim, even when null, in player.fkt and player.frp.fkt
		/// under the state's gbs name plus "01". When the info carries a speed or info string,
		/// those override Speed and Infos, and name is replaced by the clip's own name. HasLow and
		/// HasHigh are cleared first and set only for heighted states whose low or high clip
		/// exists.
		/// </summary>
		internal bool TryLoadClip(ref string name, AnimState state, out string acceleration, PlayerController player, string prefix, bool reload, out AssetBundle bundle, string source = null)
		{
			bool result = false;
			CAnimList.CAnimInfo info = PlayerController.FindAnim(state, name, out acceleration, source, out bundle, prefix, reload);
			AnimationClip strike = info?.m_Strike;
			string key = PlayerController.gbs[(int)state] + "01";
			if (player != null)
			{
				player.fkt[key] = strike;
				player.frp.fkt[key] = strike;
			}
			HasLow = (HasHigh = false);
			if (info != null)
			{
				if (strike != null)
				{
					LoadFrames(info.m_Strike, state);
				}
				if (info.m_Speed.Length > 0 || info.m_Info.Length > 0)
				{
					Speed = new Fixed(info.m_Speed);
					if (Speed == FixedConst.hlc)
					{
						Speed = FixedConst.hld;
					}
					int position = 0;
					ParseInfo(info.m_Info, ref position, name);
					for (int i = 0; i < Infos.Length; i++)
					{
						Infos[i] /= Speed;
					}
					if (info.m_Author.Length > 0)
					{
						Author = info.m_Author;
					}
				}
				if (strike != null)
				{
					name = strike.name;
				}
				if (m_Heighted)
				{
					for (int j = 0; j < 2; j++)
					{
						AnimationClip clip = (j != 0) ? info.m_StrikeHigh : info.m_StrikeLow;
						if (clip != null)
						{
							// Height variants sit beside the main clip under the same key with
							// -Low or -High appended.
							string heightKey = key + ((j == 0) ? "-Low" : "-High");
							if (j == 0)
							{
								HasLow = true;
							}
							else
							{
								HasHigh = true;
							}
							if (player != null)
							{
								player.fkt[heightKey] = clip;
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Reads values starting at position until the first empty token. A fifth value logs a
		/// warning and is not stored. With exactly one value, Infos[1] copies Infos[0].
		/// </summary>
		internal void ParseInfo(string source, ref int position, string animName)
		{
			int count = 0;
			while (true)
			{
				string token = Telemetry.dlu(source, ref position, stay: true);
				if (token.Length == 0)
				{
					if (count == 1)
					{
						Infos[count] = Infos[count - 1];
					}
					break;
				}
				if (count >= 4)
				{
					Debug.LogWarningFormat("Warning: too much Info specified for Anim '{0}' (Max = {1:D})\n", animName, 4);
					break;
				}
				Infos[count] = new Fixed(token);
				// Integer ceiling division of the raw vu field by 30: 31 becomes 2, 30 becomes 1
				// and 0 stays 0.
				Infos[count].vu = (Infos[count].vu + 30 - 1) / 30;
				count++;
			}
		}

		/// <summary>
		/// Rebuilds this animation for state from the clip lookup and the description file. It
		/// returns the acceleration string set by the lookup or by an acceleration: line, or null
		/// when neither gives one. Author, Speed, Name, BaseFrame and Duration are reset first.
		/// </summary>
		internal string Load(string folder, string animName, AnimState state, PlayerController player, string prefix = null, bool reload = false)
		{
			int index;
			bool hasHandThrow = false;
			bool hasSweetSpot = false;
			bool hasHandBounce = false;
			bool hasOffHandTarget = false;
			Author = null;
			Speed = 1;
			gf = state;
			Name = animName;
			BaseFrame = 0f;
			Duration = 0f;
			ArrayUtil.cic<float>(IkSmoothTimes);
			AnimState baseState = PlayerController.WrapIndex(state);
			// Dodge, SideStep and TurnBack start with p.dvl and every other state with p.fdh; an
			// ikhandmethod: line can override this.
			czs = ((state == AnimState.Dodge || state == AnimState.SideStep || state == AnimState.TurnBack) ? PlayerController.p.dvl : PlayerController.p.fdh);
			string acceleration = null;
			AssetBundle bundle = null;
			ArrayUtil.cib(Infos);
			if (player != null)
			{
				// These z components are set to -1 before parsing, so they stay -1 unless a
				// sweetspot:, handthrow: or handbounce: entry writes the vectors.
				if (state == AnimState.ya)
				{
					player.fuw.z = -1;
					player.fur.z = -1;
				}
				else if (state == AnimState.bat)
				{
					player.fuu.z = -1;
				}
				if (TryLoadClip(ref animName, state, out acceleration, player, prefix, reload, out bundle))
				{
					return acceleration;
				}
			}
			Targets = ((!PlayerController.UsesOffHand(baseState)) ? DefaultTargets : FollowTargets);
			string path = folder + animName;
			string content = null;
			if (bundle != null)
			{
				// Drops the first "Animation".Length characters of folder: folder Animation/Male/,
				// bundle pack and name Serve give Assets/Animation/pack/Male/Serve.txt.
				string assetName = "Assets/Animation/" + bundle.name + folder.Substring("Animation".Length) + animName + ".txt";
				TextAsset textAsset = bundle.LoadAsset<TextAsset>(assetName);
				if (textAsset != null)
				{
					content = textAsset.text;
				}
			}
			// Falls back to the file at folder + animName, then to the same name prefixed with the
			// state's gbs name.
			if (content == null)
			{
				content = SaveStream.drb(path, throw_if_access_error: false);
				if (content == null)
				{
					path = folder + PlayerController.gbs[(int)state] + animName;
					content = SaveStream.drb(path, throw_if_access_error: false);
				}
			}
			if (content == null)
			{
				// A missing description warns only for states below 25 whose Infos[0] is still 0.
				if ((int)state < 25 && Infos[0] == 0)
				{
					Debug.LogWarningFormat("Info file for animation '{0}' not found\n", path);
				}
			}
			else
			{
				string description = Telemetry.dlm(content);
				int next = 0;
				while (true)
				{
					// next is taken before the line is parsed, so each pass restarts there however
					// many tokens the matched case read; continue relies on this too.
					int position = next;
					next = Telemetry.dlq(description, position);
					position = Telemetry.dlp(description, position);
					if (position < 0)
					{
						break;
					}
					char first = description[position];
					// Lines starting with // or a line break are skipped before any keyword is
					// read.
					if ((first == '/' && Telemetry.dlo(description, position + 1) == '/') || first == '\n' || first == '\r')
					{
						continue;
					}
					string token = Telemetry.dlu(description, ref position).ToLowerInvariant();
					switch (token)
					{
					default:
						Debug.LogWarningFormat("Warning: '{0}' in '{1}' isn't a recognized Keyword for an animation description file\n", token, path);
						break;
					case "anim:":
					{
						token = SaveStream.ChangeExtension(Telemetry.dlu(description, ref position));
						// The custom clip is loaded only when anim: names something other than the
						// state's base animation, compared case-insensitively after
						// ChangeExtension.
						if (!token.Equals(PlayerController.gbs[(int)PlayerController.ToBaseAnim(state)], System.StringComparison.InvariantCultureIgnoreCase))
						{
							Debug.LogFormat("Going to load custom animation '{0}' (from '{1}')", token, path);
							TryLoadCustom(ref token, state, out acceleration, player, prefix, reload, path);
						}
						break;
					}
					case "acceleration:":
						acceleration = Telemetry.dlu(description, ref position);
						break;
					case "info:":
						ParseInfo(description, ref position, path);
						break;
					case "speed:":
						token = Telemetry.dlu(description, ref position);
						Speed = new Fixed(token);
						break;
					case "author:":
						Author = Telemetry.dlw(description, ref position, keep_white_spaces: true);
						break;
					// The vectors are written only for state ya with a player, but hasSweetSpot is
					// set whenever the keyword appears.
					case "sweetspot:":
						if (player != null && state == AnimState.ya)
						{
							for (index = 0; index < 3; index++)
							{
								token = Telemetry.dlu(description, ref position);
								player.fuw[index] = new Fixed(token);
							}
							for (index = 0; index < 3; index++)
							{
								token = Telemetry.dlu(description, ref position);
								player.fux[index] = new Fixed(token);
							}
						}
						hasSweetSpot = true;
						break;
					case "handthrow:":
						if (player != null && state == AnimState.ya)
						{
							for (index = 0; index < 3; index++)
							{
								token = Telemetry.dlu(description, ref position);
								player.fur[index] = new Fixed(token);
							}
							for (index = 0; index < 3; index++)
							{
								token = Telemetry.dlu(description, ref position);
								player.fus[index] = new Fixed(token);
							}
							hasHandThrow = true;
						}
						break;
					case "handbounce:":
						if (player != null && state == AnimState.bat)
						{
							for (index = 0; index < 3; index++)
							{
								token = Telemetry.dlu(description, ref position);
								player.fuu[index] = new Fixed(token);
							}
							for (index = 0; index < 3; index++)
							{
								token = Telemetry.dlu(description, ref position);
								player.fuv[index] = new Fixed(token);
							}
						}
						hasHandBounce = true;
						break;
					case "offhandtarget:":
					{
						// Entries are separated by ';' and fields by spaces, as in "reg 15 50;
						// r2oh alt". The optional r2oh prefix moves every later field one place
						// right.
						string[] entries = Telemetry.dlx(Telemetry.dlw(description, ref position, keep_white_spaces: true), ';');
						Targets = ArrayUtil.chq<HandTarget>(entries.Length);
						index = 0;
						while (index < entries.Length)
						{
							string[] parts = Telemetry.dlx(entries[index], ' ');
							HandTarget target = Targets[index];
							string kind = parts[0].ToLowerInvariant();
							int shift = 0;
							if (kind == "r2oh")
							{
								target.Prefixed = true;
								kind = parts[1].ToLowerInvariant();
								shift = 1;
							}
							switch (kind)
							{
							case "free":
								target.cyr = HandTarget.a.cfn;
								break;
							case "reg":
								target.cyr = HandTarget.a.cyw;
								break;
							case "alt":
								target.cyr = HandTarget.a.cyx;
								break;
							case "sweet":
								target.cyr = HandTarget.a.cyy;
								break;
							case "stable":
								target.cyr = HandTarget.a.cyz;
								break;
							default:
								Debug.LogWarningFormat("Warning: '{0}' isn't a positioning in {1} (Possible values : Free, Reg, Alt, Sweet & Stable ; prefix = R2OH)\n", parts[shift], path);
								break;
							}
							// The field after the kind is a time when it starts with a digit;
							// otherwise shift drops by one so that same field is read as the
							// scale. For "reg 15 50", if dmo reads 15 and 50, Time is 15 / 30 =
							// 0.5 and Scale 50 * 0.01 = 0.5.
							if (parts.Length > 1 + shift)
							{
								char digit = parts[1 + shift][0];
								if (digit >= '0' && digit <= '9')
								{
									target.Time = (float)Telemetry.dmo(parts[1 + shift]) / 30f;
								}
								else
								{
									shift--;
								}
								if (parts.Length > 2 + shift)
								{
									target.Scale = (float)Telemetry.dmo(parts[2 + shift]) * 0.01f;
								}
							}
							index++;
						}
						hasOffHandTarget = true;
						break;
					}
					case "baseframe:":
						token = Telemetry.dlu(description, ref position);
						// Divided by 30, so a value of 15 becomes 0.5.
						BaseFrame = new Fixed(token).ToFloat() / 30f;
						break;
					case "iksmoothtime:":
					{
						// Each name must be followed by its value, and afterimpact switches later
						// pairs to row 1. A name with nothing after it warns and leaves its slot
						// unchanged. An unknown name warns and is skipped.
						position = Telemetry.dlp(description, position);
						string[] items = Telemetry.dlx(Telemetry.dlw(description, ref position, keep_white_spaces: true), ' ');
						int phase = 0;
						for (int i = 0; i < items.Length; i++)
						{
							token = items[i].ToLowerInvariant();
							if (token == "afterimpact")
							{
								phase = 1;
								continue;
							}
							for (index = 0; index < IkSmoothNames.Length; index++)
							{
								if (IkSmoothNames[index] == token)
								{
									if (i < items.Length - 1)
									{
										IkSmoothTimes[phase][index] = Telemetry.dmo(items[++i]);
									}
									else
									{
										Debug.LogWarningFormat("Warning: no value after '{0}' in {1}\n", items[i], path);
									}
									break;
								}
							}
							if (index == IkSmoothNames.Length)
							{
								Debug.LogWarningFormat("Warning: '{0}' isn't an IkSmooth Name in {1}\n", items[i], path);
							}
						}
						break;
					}
					case "ikhandmethod:":
					{
						token = Telemetry.dlu(description, ref position).ToLowerInvariant();
						for (index = 0; index < IkMethodNames.Length; index++)
						{
							if (IkMethodNames[index] == token)
							{
								// The matching name's index becomes czs: rotation gives 0 and
								// linear gives 1.
								czs = (PlayerController.p)(byte)index;
								break;
							}
						}
						if (index == IkMethodNames.Length)
						{
							Debug.LogWarningFormat("Warning: unknown IkMethod '{0}' in {1}\n", token, path);
						}
						break;
					}
					}
				}
				// When !Speed holds, Speed becomes 1 before Infos are divided by it below.
				if (!Speed)
				{
					Speed = 1;
				}
				if (Speed != FixedConst.hld)
				{
					for (int i = 0; i < 4; i++)
					{
						Infos[i] /= Speed;
					}
				}
			}
			// ya and bat descriptions must supply their hand data, or these assertions fail.
			if (state == AnimState.ya)
			{
				Assert.IsTrue(hasHandThrow && hasSweetSpot, "Service anim needs HandThrow & SweetSpot");
			}
			else if (state == AnimState.bat)
			{
				Assert.IsTrue(hasHandBounce, "ServiceWaiting anim needs HandBounce");
			}
			// States below 25 with Infos[0] still 0 get both Infos[0] and Infos[1] set to half of
			// FrameDuration.
			if ((int)state < 25 && Infos[0] == 0)
			{
				Infos[0] = (Infos[1] = FrameDuration / 2);
			}
			// Off-hand states trim a third of a unit from Length, clamped at 0: Length 1 gives
			// about 0.667 and Length 0.2 gives 0.
			if (Duration == 0f)
			{
				Duration = (PlayerController.UsesOffHand(baseState) ? Mathf.Max(0f, Length - 1f / 3f) : Length);
			}
			return acceleration;
		}

		internal bool HasInfo()
		{
			return Speed.vu != 0;
		}

		/// <summary>
		/// Returns the first target whose Time is at or after time, with its neighbours. At either
		/// end a neighbour wraps to the other end when Wrap is set and is null otherwise. With no
		/// match, the shared default target is returned, and with Wrap it is also both neighbours.
		/// Example: Times 0.5 and 100000 with time 0.7 return the second target, with the first as
		/// previous.
		/// </summary>
		internal HandTarget GetTargetAt(float time, out HandTarget previous, out HandTarget next)
		{
			if (Targets != null)
			{
				for (int i = 0; i < Targets.Length; i++)
				{
					if (Targets[i].Time >= time)
					{
						previous = ((i > 0) ? Targets[i - 1] : (Wrap ? Targets[Targets.Length - 1] : null));
						next = ((i < Targets.Length - 1) ? Targets[i + 1] : (Wrap ? Targets[0] : null));
						return Targets[i];
					}
				}
			}
			next = (previous = (Wrap ? DefaultTargets[0] : null));
			return DefaultTargets[0];
		}

		internal float GetIkSmooth(PlayerController.o kind, bool afterImpact)
		{
			// The row comes from afterImpact through Telemetry.Index and the column from kind,
			// matching the rows and IkSmoothNames order that Load fills.
			return IkSmoothTimes[Telemetry.Index(afterImpact)][(int)kind];
		}
	}
}
