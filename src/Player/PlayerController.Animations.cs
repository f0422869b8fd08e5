/*
 * Computes a player's animation-derived geometry and keeps the related per-player and static
 * animation state. ComputeHitPoints poses the skeleton at key animation times to fill the racket
 * point arrays fun and fup, the hand points fur and fuu and their directions fus and fuv, and the
 * side limits derived from them, then puts back the position and behaviour it saved. Static
 * helpers map AnimState values to base animations and motion groups, and InitAnimLists loads
 * CAnimList prefabs from mod bundles and Resources into gcd, which FindAnim searches by name.
 * FindBones sets SlotThird, fui and ForcedPos, which ComputeHitPoints reads. The remaining members
 * load profiles, reset and start match state, compute fatigue and save skill scores with a
 * checksum.
 */
using System;
using System.Collections;
using UnityEngine;

internal partial class PlayerController : ActorBase
{
	/// <summary>
	/// Derives racket contact points, raised points and hand throw and bounce points either from
	/// the gbl, gbm, gbn and gbo tables or by posing animations and reading bone transforms. Along
	/// the way it moves the player to the origin and changes Behavior and Partner, and it puts them
	/// back before returning. The one exception is the early return when there is no racket bone.
	/// </summary>
	internal void ComputeHitPoints()
	{
		// Saves the position, midpoint, Circuit, Behavior and Partner before the pose is reset at
		// the origin, so the lines after the last bone read can restore them.
		Fixed x = this.PosX;
		Fixed y = this.PosY;
		Fixed z = this.PosZ;
		Fixed midpoint = this.Midpoint;
		int circuit = (int)this.Circuit;
		gbp.CopyFrom(this.Behavior);
		gbq.CopyFrom(this.Partner);
		// Default reach values scale with Aggressiveness. The limit loop replaces LeftShoulderX,
		// FarRange and FastLateral with the z of fup[6] and fup[7].
		this.Ceiling = 240 * Aggressiveness;
		this.LeftShoulderX = (this.FastLateral = 300 * Aggressiveness);
		this.FarRange = this.LeftShoulderX;
		// Seeds the min and max trackers: the left ones start at -50 and the right ones at
		// HalfScale. The limit loop only widens them, so a point inside this range leaves them
		// unchanged.
		this.LeftLimitOffset = (this.gai = (Fixed)(-50));
		this.gak = (this.gam = this.LeftLimitOffset);
		this.RightLimitOffset = (this.gaj = (Fixed)HalfScale);
		this.gal = (this.gan = this.RightLimitOffset);
		// This overwrites Partner's animation, but Partner is copied back from gbq at the end.
		this.Partner.Anim = AnimState.Neutral;
		int calibrate = 0;
		Fixed scale = this.GetHeightScale();
		// Table path. It runs with the SweetSpots cheat off in Normal mode, or while calibrating
		// in any other mode. calibrate becomes 1 here and drops to -1 if slot 8 comes from fuw. It
		// stays 0 when this path is skipped.
		if (((Game.mc & CheatFlags.SweetSpots) == 0 && this.playMode == PlayMode.Normal) || (Game.Calibrating && this.playMode != PlayMode.Normal))
		{
			calibrate = 1;
			for (int i = 0; i < DivisorB; i++)
			{
				Point3 hitBase;
				Point3 hitDir;
				// For slot 8, a stored fuw with positive z replaces the table entry. calibrate =
				// -1 then skips the animation-posing loop further down.
				if (i == 8 && this.fuw.z > 0)
				{
					hitBase = this.fuw;
					hitDir = this.fux;
					calibrate = -1;
				}
				else
				{
					hitBase.x = new Fixed(gbl[i][0]);
					hitBase.y = new Fixed(gbl[i][1]);
					hitBase.z = new Fixed(gbl[i][2]);
					hitDir.x = new Fixed(gbm[i][0]);
					hitDir.y = new Fixed(gbm[i][1]);
					hitDir.z = new Fixed(gbm[i][2]);
				}
				hitDir.cns();
				// The hit point is the table base scaled by height, plus the direction times fuq.y
				// times Margin. x is then multiplied by Gains[DecayRate], which is -1 for a
				// left-handed player (see IsLeftHanded), so this mirrors x.
				this.fun[i] = hitBase * scale + hitDir * this.fuq.y * Margin;
				this.fun[i].x *= this.Gains[DecayRate];
				Point3 maxBase;
				maxBase.x = new Fixed(gbn[i][0]);
				maxBase.y = new Fixed(gbn[i][1]);
				maxBase.z = new Fixed(gbn[i][2]);
				Point3 maxDir;
				maxDir.x = new Fixed(gbo[i][0]);
				maxDir.y = new Fixed(gbo[i][1]);
				maxDir.z = new Fixed(gbo[i][2]);
				maxDir.cns();
				this.fuo[i] = maxBase * scale;
				this.fuo[i].x *= this.Gains[DecayRate];
				// Knock animations ask GetRaisedPoint for the point with offset -20. All other
				// animations use 0.
				int offset = IsKnockAnim((AnimState)i) ? -20 : 0;
				this.fup[i] = maxBase * scale + maxDir * this.GetRaisedPoint((AnimState)i, offset).y * Margin;
				this.fup[i].x *= this.Gains[DecayRate];
			}
		}
		// With no racket bone, every slot gets the same fixed placeholder point, and fup differs
		// only in x (BaseOffset). The method returns before the pose is reset, so all limits keep
		// their seeded values.
		if (this.SlotThird == null)
		{
			for (int j = 0; j < DivisorB; j++)
			{
				this.fun[j].x = (Fixed)125;
				this.fun[j].y = (Fixed)HalfScale;
				this.fun[j].z = (Fixed)20;
				this.fup[j] = this.fun[j];
				this.fup[j].x = (Fixed)BaseOffset;
			}
			return;
		}
		// Puts the player at the origin with Circuit 1, facing 180 degrees about Y, so that bone
		// transforms are measured in one fixed frame.
		this.PosX = (this.PosY = (this.PosZ = (this.Midpoint = (Fixed)0)));
		this.AimPitch = (this.AimYaw = 0f);
		this.Circuit.Set(1);
		this.fh.localPosition = UnityEngine.Vector3.zero;
		this.fh.localEulerAngles = new UnityEngine.Vector3(0f, 180f, 0f);
		// These float arrays exist only in Dump mode. Every branch that touches them checks
		// playMode first.
		UnityEngine.Vector3[] hitBases = null;
		UnityEngine.Vector3[] hitDirs = null;
		UnityEngine.Vector3[] maxBases = null;
		UnityEngine.Vector3[] maxDirs = null;
		Point3 origin = new Point3((Fixed)0, (Fixed)0, (Fixed)0);
		Point3 up = new Point3((Fixed)0, (Fixed)1, (Fixed)0);
		Fixed scaleA;
		Fixed scaleB;
		GetBoneScales(out scaleA, out scaleB);
		if (this.playMode == PlayMode.Dump)
		{
			hitBases = new UnityEngine.Vector3[DivisorB];
			hitDirs = new UnityEngine.Vector3[DivisorB];
			maxBases = new UnityEngine.Vector3[DivisorB];
			maxDirs = new UnityEngine.Vector3[DivisorB];
		}
		// calibrate 0 poses all DivisorB animations. calibrate 1 poses only animation 8 and logs
		// it. calibrate -1 skips posing and keeps the table values.
		if (calibrate >= 0)
		{
			ActorBase.BoneLink racket = this.GetSlotThird();
			for (int k = 0; k < DivisorB; k++)
			{
				// Forcing k to 8, together with the break at the end of the body, limits the loop
				// to exactly one pass for the logged sweet spot.
				if (calibrate != 0)
				{
					k = 8;
				}
				// Plays the animation at its hit time Infos[0], evaluates the animator with zero
				// delta and updates the camera before any bone transform is read.
				this.el.PlayFixedTime((AnimState)k, this.dah[k].Infos[0].ToFloat(), 0);
				this.el.Update(0f);
				this.UpdateCamera(false);
				// With the SweetSpots cheat on, fuq and the raised point are scaled by scaleB from
				// GetBoneScales. Otherwise the factor is 1.
				Fixed cheatScale = ((Game.mc & CheatFlags.SweetSpots) != 0) ? scaleB : (Fixed)1;
				this.TransformBonePointFixed(racket, this.fuq * cheatScale, out this.fun[k]);
				if (this.playMode == PlayMode.Dump)
				{
					this.TransformBonePoint(racket, origin, out hitBases[k]);
					this.TransformBonePoint(racket, up, out hitDirs[k]);
					hitDirs[k] -= hitBases[k];
					hitDirs[k].Normalize();
					// In Dump mode, warns when the racket origin lies more than 60 units from zero
					// along y.
					if (Mathf.Abs(hitBases[k].y) > 60f)
					{
						Debug.LogWarningFormat("SweetSpot {0}-{1}: is too much in front or in back ({2,6:f1})\n", new object[]
						{
							k,
							(AnimState)k,
							this.fun[k].y.ToFloat()
						});
					}
				}
				// Re-poses at the raised time Infos[1] only when it differs from the hit time.
				// Otherwise the current pose is reused.
				if (this.dah[k].Infos[1] != this.dah[k].Infos[0])
				{
					this.el.PlayFixedTime((AnimState)k, this.dah[k].Infos[1].ToFloat(), 0);
					this.el.Update(0f);
					this.UpdateCamera(false);
				}
				this.TransformBonePointFixed(racket, this.GetRaisedPoint((AnimState)k, 0) * Margin * cheatScale, out this.fup[k]);
				if (this.playMode == PlayMode.Dump)
				{
					this.TransformBonePoint(racket, origin, out maxBases[k]);
					this.TransformBonePoint(racket, up, out maxDirs[k]);
					maxDirs[k] -= maxBases[k];
					maxDirs[k].Normalize();
				}
				if (calibrate != 0)
				{
					UnityEngine.Vector3 spotBase;
					this.TransformBonePoint(racket, origin, out spotBase);
					UnityEngine.Vector3 spotDir;
					this.TransformBonePoint(racket, up, out spotDir);
					spotDir -= spotBase;
					// The logged base is divided by the height scale and x is multiplied by the
					// handedness sign. This is the scale-free form that the table path multiplies
					// back by scale.
					spotBase /= scale.ToFloat();
					spotDir.Normalize();
					Debug.LogFormat("===> Service Sweet Spot : copy the line(s) below to 'Service/{0}.txt' <==\n", new object[]
					{
						this.fso.Files[0]
					});
					Debug.LogFormat("SweetSpot: {0:f1} {1:f1} {2:f1} {3:f3} {4:f3} {5:f3}\n", new object[]
					{
						spotBase.x * this.Gains[DecayRate].ToFloat(),
						spotBase.y,
						spotBase.z,
						spotDir.x * this.Gains[DecayRate].ToFloat(),
						spotDir.y,
						spotDir.z
					});
					break;
				}
			}
		}
		// Widens the side bounds using every slot. LeftLimitOffset and RightLimitOffset track
		// fun.x, and gai and gaj track fup.x.
		for (int l = 0; l < DivisorB; l++)
		{
			this.LeftLimitOffset = MathUtil.Min(this.LeftLimitOffset, this.fun[l].x);
			this.RightLimitOffset = MathUtil.Max(this.RightLimitOffset, this.fun[l].x);
			this.gai = MathUtil.Min(this.gai, this.fup[l].x);
			this.gaj = MathUtil.Max(this.gaj, this.fup[l].x);
			// Slots 9 and BaseMultiplier feed gak and gal. Because of the else-if, only when
			// neither matches are slots Gains[32] and 3+Gains[31] checked for gam and gan. With
			// Gains[32]=2 and Gains[31]=1 these are slots 2 and 4.
			if (l == 9 || l == BaseMultiplier)
			{
				this.gak = MathUtil.Min(this.gak, this.fun[l].x);
				this.gal = MathUtil.Max(this.gal, this.fun[l].x);
			}
			else if (l == (int)this.Gains[32] || l == 3 + (int)this.Gains[31])
			{
				this.gam = MathUtil.Min(this.gam, this.fun[l].x);
				this.gan = MathUtil.Max(this.gan, this.fun[l].x);
			}
			// Slot 6's raised z sets LeftShoulderX and FarRange, and slot 7's raised z sets
			// FastLateral, replacing the Aggressiveness defaults.
			if (l == 6)
			{
				this.LeftShoulderX = (this.FarRange = this.fup[l].z);
			}
			if (l == 7)
			{
				this.FastLateral = this.fup[l].z;
			}
		}
		// Pads the raised-point bounds outward by DivisorB on each side.
		this.gai -= DivisorB;
		this.gaj += DivisorB;
		// Recomputes the hand throw and bounce points when a stored z is not positive or when the
		// animation-posing loop covered all animations (calibrate 0).
		if (this.fur.z <= 0 || this.fuu.z <= 0 || calibrate == 0)
		{
			Point3 upAxis = new Point3();
			Point3 handCenter = this.ForcedPos;
			// upAxis is the unit vector on axis fui, which FindBones clamps to 0..2. handCenter is
			// ForcedPos with that axis zeroed, because the offset along the axis is added back
			// when fut and bouncePoint are built.
			upAxis[this.fui] = (Fixed)1;
			handCenter[this.fui] = (Fixed)0;
			ActorBase.BoneLink hand = this.GetSlotPrimary();
			// Asserts that recomputation runs for a right-handed player unless the SweetSpots
			// cheat is on.
			Assert.IsTrue(!this.IsLeftHanded() || (Game.mc & CheatFlags.SweetSpots) != 0, "Should pre-compute with a right-handed player!");
			for (int m = 0; m < 2; m++)
			{
				// Pass 0 poses animation 8 at Infos[2] for the throw. Pass 1 poses animation 51 at
				// Infos[3] for the bounce.
				AnimState anim = (AnimState)((m != 0) ? 51 : 8);
				// Both passes add CGameTe.eyq times FixedConst.cyi(75) to the listed time before
				// posing.
				Fixed time = this.dah[(int)anim].Infos[(m != 0) ? 3 : 2] + CGameTe.eyq * FixedConst.cyi(75);
				this.el.PlayFixedTime(anim, time.ToFloat(), 0);
				this.el.Update(0f);
				if (m == 0)
				{
					if (this.fur.z <= 0)
					{
						Point3 throwOrigin;
						this.TransformBonePointFixed(hand, origin, out throwOrigin);
						this.TransformBonePointFixed(hand, upAxis, out this.fus);
						this.TransformBonePointFixed(hand, handCenter * scale, out this.fur);
						// The direction is the transformed up point minus the transformed origin,
						// so the hand's translation cancels out.
						this.fus -= throwOrigin;
						this.fus.cns();
						this.fus.x = this.fus.x * this.Gains[DecayRate];
						// Stored divided by scale, with x multiplied by the handedness sign. The
						// final positions multiply by scale again.
						this.fur /= scale;
						this.fur.x = this.fur.x * this.Gains[DecayRate];
						// The header naming the profile file is printed only for a full
						// recomputation. The HandThrow values are printed whenever fur is
						// recomputed.
						if (calibrate == 0)
						{
							Debug.LogFormat("===> Service HandThrow : copy the line below to 'Service/{0}.txt' <==\n", new object[]
							{
								this.fso.Files[0]
							});
						}
						Debug.LogFormat("HandThrow: {0:f1} {1:f1} {2:f1} {3:f3} {4:f3} {5:f3}\n", new object[]
						{
							this.fur.x.ToFloat(),
							this.fur.y.ToFloat(),
							this.fur.z.ToFloat(),
							this.fus.x.ToFloat(),
							this.fus.y.ToFloat(),
							this.fus.z.ToFloat()
						});
					}
				}
				else if (this.fuu.z <= 0)
				{
					Point3 bounceOrigin;
					this.TransformBonePointFixed(hand, origin, out bounceOrigin);
					this.TransformBonePointFixed(hand, upAxis, out this.fuv);
					this.TransformBonePointFixed(hand, handCenter * scale, out this.fuu);
					this.fuv -= bounceOrigin;
					this.fuv.cns();
					this.fuv.x = this.fuv.x * this.Gains[DecayRate];
					this.fuu /= scale;
					this.fuu.x = this.fuu.x * this.Gains[DecayRate];
					Debug.LogFormat("===> Service HandBounce : copy the line below to 'ServiceWaiting/{0}.txt' <==\n", new object[]
					{
						this.fso.Files[0]
					});
					Debug.LogFormat("HandBounce: {0:f1} {1:f1} {2:f1} {3:f3} {4:f3} {5:f3}\n", new object[]
					{
						this.fuu.x.ToFloat(),
						this.fuu.y.ToFloat(),
						this.fuu.z.ToFloat(),
						this.fuv.x.ToFloat(),
						this.fuv.y.ToFloat(),
						this.fuv.z.ToFloat()
					});
				}
			}
		}
		// Copies the directions and applies the handedness sign to x again before building the
		// final points.
		Point3 throwDirection = this.fus;
		Point3 bounceDirection = this.fuv;
		throwDirection.x *= this.Gains[DecayRate];
		bounceDirection.x *= this.Gains[DecayRate];
		this.fut = this.fur * scale;
		this.fut.x = this.fut.x * this.Gains[DecayRate];
		// fut is fur scaled and mirrored, plus the throw direction times scale times ForcedPos on
		// the up axis, plus 5 on z. With the default HandCenter "-10 4 0", fui 1 and scale 1, this
		// adds 4 times the direction.
		this.fut += throwDirection * scale * this.ForcedPos[this.fui];
		this.fut.z += 5;
		this.bouncePoint = this.fuu * scale;
		this.bouncePoint.x = this.bouncePoint.x * this.Gains[DecayRate];
		this.bouncePoint += bounceDirection * scale * this.ForcedPos[this.fui];
		// Restores the state saved at the top. Pose and facing are then refreshed by UpdateFacing.
		this.PosX = x;
		this.PosY = y;
		this.PosZ = z;
		this.Midpoint = midpoint;
		this.Circuit.Set(circuit);
		this.Behavior.CopyFrom(gbp);
		this.Partner.CopyFrom(gbq);
		this.UpdateFacing(-1, false);
		if (this.playMode == PlayMode.Dump)
		{
			string dump;
			// inverseScale undoes defaultHeightRatio. The base sections are multiplied by it,
			// while the direction sections are printed unscaled.
			float inverseScale = 1f / this.defaultHeightRatio;
			dump = string.Format("m_Scaling = {0:0.##} ; ScaleToDefaultHeight = {1:0.##}\n", this.scaling, inverseScale);
			// Prints the four arrays as initializer blocks. Each block closes with "}," before the
			// next opens, and a final "};" ends the text.
			for (int section = 0; section < 4; section++)
			{
				switch (section)
				{
				case 0:
					dump += "m_RacketHitBase =\n{\n";
					break;
				case 1:
					dump += "},\nm_RacketHitDir =\n{\n";
					break;
				case 2:
					dump += "},\nm_RacketMaxBase =\n{\n";
					break;
				case 3:
					dump += "},\nm_RacketMaxDir =\n{\n";
					break;
				}
				for (int index = 0; index < DivisorB; index++)
				{
					string line = string.Empty;
					string comment = null;
					switch (section)
					{
					case 0:
						hitBases[index] *= inverseScale;
						line = string.Format("\tnew string[] {{ \"{0:0.##}\", \"{1:0.##}\", \"{2:0.##}\" }},", hitBases[index].x, hitBases[index].y, hitBases[index].z);
						break;
					case 1:
						line = string.Format("\tnew string[] {{ \"{0:0.##}\", \"{1:0.##}\", \"{2:0.##}\" }},", hitDirs[index].x, hitDirs[index].y, hitDirs[index].z);
						break;
					case 2:
						maxBases[index] *= inverseScale;
						line = string.Format("\tnew string[] {{ \"{0:0.##}\", \"{1:0.##}\", \"{2:0.##}\" }},", maxBases[index].x, maxBases[index].y, maxBases[index].z);
						break;
					case 3:
						line = string.Format("\tnew string[] {{ \"{0:0.##}\", \"{1:0.##}\", \"{2:0.##}\" }},", maxDirs[index].x, maxDirs[index].y, maxDirs[index].z);
						break;
					}
					switch ((AnimState)index)
					{
					case AnimState.Default:
						comment = "// FH";
						break;
					case AnimState.Backhand:
						comment = "// BH";
						break;
					case AnimState.Dodge:
						comment = "// Smashes, Service, Volley";
						break;
					case AnimState.SlideForehand:
						comment = "// Slide-FH";
						break;
					case AnimState.SlideBackhand:
						comment = "// Slide-BH";
						break;
					case AnimState.StretchForehand:
						comment = "// Stretch-FH";
						break;
					case AnimState.StretchBackhand:
						comment = "// Stretch-BH";
						break;
					case AnimState.StretchVolleyForehand:
						comment = "// Stretch-Volley-FH";
						break;
					}
					// Entries with a label get a blank line before them (except the first) and a
					// trailing label. Unlabelled entries print bare.
					if (comment != null)
					{
						dump = dump + ((index > 0) ? "\n" : string.Empty) + line;
						dump = dump + "\t\t" + comment;
					}
					else
					{
						dump += line;
					}
					dump += "\n";
				}
			}
			dump += "};";
			Debug.Log(dump.Replace("\n", "\r\n"));
		}
		// gao is the cwo difference between the raised x of slots Gains[32] and 3+Gains[31]. It is
		// scaled by cyi(HalfScale) and the handedness sign.
		this.gao = MathUtil.cwo(this.fup[(int)this.Gains[32]].x) - MathUtil.cwo(this.fup[3 + (int)this.Gains[31]].x);
		this.gao *= FixedConst.cyi(HalfScale) * this.Gains[DecayRate];
		// gap is built the same way from slots 9 and BaseMultiplier.
		this.gap = MathUtil.cwo(this.fup[9].x) - MathUtil.cwo(this.fup[BaseMultiplier].x);
		this.gap *= FixedConst.cyi(HalfScale) * this.Gains[DecayRate];
	}

	/// <summary>
	/// The body offset's x and y are multiplied by Circuit before CarPosition is added, and z is
	/// left unscaled.
	/// </summary>
	internal Point3 GetBodyPosition(AnimState anim)
	{
		Point3 result = this.GetBodyOffset(anim);
		result.x *= this.Circuit;
		result.y *= this.Circuit;
		return result + this.CarPosition;
	}

	internal static PlayerController.MotionGroup GetMotionGroup(AnimState anim)
	{
		// The unsigned cast sends negative values to None along with every value of 50 and above.
		// Below 50, modulo DivisorB makes a variant share its base's group.
		if ((uint)anim >= 50u)
		{
			return PlayerController.MotionGroup.None;
		}
		return gbw[(int)anim % DivisorB];
	}

	/// <summary>
	/// Values beyond gbv's length, or with a false entry, are treated as having their own list.
	/// </summary>
	internal static bool HasOwnList(AnimState anim)
	{
		return (int)anim >= gbv.Length || !gbv[(int)anim];
	}

	internal static bool UsesOffHand(AnimState anim)
	{
		return (uint)anim < 50u && gbu[(int)anim % DivisorB];
	}

	/// <summary>
	/// Variants occupy DivisorB up to HalfScale, excluding HalfScale. For example, DivisorB+3 is a
	/// variant whose base is 3.
	/// </summary>
	internal static bool IsVariant(AnimState anim)
	{
		return (int)anim >= DivisorB && (int)anim < HalfScale;
	}

	internal static AnimState ToBaseAnim(AnimState anim)
	{
		if (!IsVariant(anim))
		{
			return anim;
		}
		return (AnimState)((int)anim - DivisorB);
	}

	/// <summary>
	/// Searches only the lists of the base animation, in gcd's load order, and returns the first
	/// case-insensitive match. Because mod bundles are loaded before Resources, mod entries win.
	/// </summary>
	internal static CAnimList.CAnimInfo FindAnim(AnimState anim, string animName, out string acceleration, string source, out AssetBundle bundle, string fallback = null, bool quiet = false)
	{
		foreach (CAnimList list in gcd[(int)ToBaseAnim(anim)])
		{
			for (int i = 0; i < list.m_List.Length; i++)
			{
				CAnimList.CAnimInfo info = list.m_List[i];
				// An entry matches on its m_Name, or on its clip name when m_Name is empty.
				string entryName = (info.m_Name.Length > 0) ? info.m_Name : info.m_Strike.name;
				if (entryName.Equals(animName, StringComparison.OrdinalIgnoreCase))
				{
					acceleration = (string.IsNullOrEmpty(info.m_Acceleration) ? null : info.m_Acceleration);
					bundle = list.m_AssetBundle;
					return info;
				}
			}
		}
		// On a miss, warns unless quiet. It then retries once with the fallback, passing no
		// further fallback and quiet false, so a missing fallback always warns.
		if (!quiet)
		{
			Debug.LogWarningFormat("Can't find Player Anim {0} '{1}' (from '{2}')\n", new object[]
			{
				anim,
				animName,
				source ?? "<CAnimList>"
			});
		}
		// The check against animName avoids repeating the same failed search.
		if (fallback != null && fallback != animName)
		{
			return FindAnim(anim, fallback, out acceleration, source, out bundle, null, false);
		}
		acceleration = null;
		bundle = null;
		return null;
	}

	/// <summary>
	/// Resets the clip name of the first 69 dah entries to "&lt;None&gt;".
	/// </summary>
	internal void ClearClipNames()
	{
		for (int i = 0; i < 69; i++)
		{
			this.dah[i].ClipName = "<None>";
		}
	}

	internal void LoadProfile(string fileName)
	{
		this.fso.LoadOptions(fileName);
		// Talent entries 31 and 32 become Gains[31] and Gains[32], which ComputeHitPoints uses to
		// pick slots for gam, gan and gao.
		this.Gains[31] = Fixed.FromDouble(this.fso.Talent[31]);
		this.Gains[32] = Fixed.FromDouble(this.fso.Talent[32]);
	}

	/// <summary>
	/// Runs its body once; a non-null gby marks it as done. It hashes the state names, then fills
	/// gcd with every CAnimList found for each base animation that has its own list.
	/// </summary>
	internal static void InitAnimLists()
	{
		if (gby == null)
		{
			gby = new int[gbs.Length];
			// gca holds two rows of hashes, the "Base." and "Legs." layer-qualified names, and gbz
			// holds the "Speed" parameter hashes.
			gca = ArrayUtil.chr<int>(2, gbs.Length, true);
			Assert.IsTrue(gbs.Length == 82, string.Empty);
			for (int i = 0; i < gbs.Length; i++)
			{
				gby[i] = Animator.StringToHash(gbs[i]);
				gca[0][i] = Animator.StringToHash("Base." + gbs[i]);
				gca[1][i] = Animator.StringToHash("Legs." + gbs[i]);
			}
			gbz = new int[gbs.Length];
			for (int j = 0; j < gbz.Length; j++)
			{
				gbz[j] = Animator.StringToHash("Speed" + gbs[j]);
			}
			gcb = Animator.StringToHash("Speed");
			gcc = Animator.StringToHash("Height");
			for (AnimState anim = AnimState.Default; anim < (AnimState)69; anim += 1)
			{
				if (IsVariant(anim) || !HasOwnList(anim))
				{
					continue;
				}
				int animIndex = (int)anim;
				string listPath = "Animation/" + gbs[animIndex] + "/!List";
				string animName = gbs[animIndex];
				string prefabPath = "Assets/" + listPath + ".prefab";
				// Pass 0 only counts valid lists so gcd[anim] can be sized. Pass 1 stores them and
				// fills in entry names. Both passes must find the same assets.
				for (int pass = 0; pass < 2; pass++)
				{
					int count = 0;
					// Walks the ModPack chain from RecordBase.Current. When the chain ends, mod
					// becomes null, the next iteration loads from Resources, and then the loop
					// breaks. Resources therefore always comes last.
					ModPack mod = (RecordBase.Current != null) ? (RecordBase.Current.FirstChild as ModPack) : null;
					for (;;)
					{
						// A mod contributes one iteration per bundle in Bundles[0], or none if
						// that array is null. Resources is a single iteration.
						int bundleCount = (mod != null) ? ((mod.Bundles[0] != null) ? mod.Bundles[0].Length : 0) : 1;
						for (int k = 0; k < bundleCount; k++)
						{
							ModPack.BundleRef bundleRef = null;
							string assetPath = null;
							GameObject prefab;
							if (mod != null)
							{
								bundleRef = mod.Bundles[0][k];
								assetPath = string.Concat(new string[]
								{
									"Assets/Animation/",
									SaveStream.ToFolder(bundleRef.Name),
									"/",
									gbs[animIndex],
									"/!List.prefab"
								});
								// Tries three paths in each bundle: the mod's own folder, then the
								// main-game path, then the MyAnimMod folder.
								prefab = (bundleRef.Bundle.LoadAsset(assetPath, typeof(GameObject)) as GameObject);
								if (prefab == null)
								{
									assetPath = prefabPath;
									prefab = (bundleRef.Bundle.LoadAsset(prefabPath, typeof(GameObject)) as GameObject);
									if (prefab == null)
									{
										assetPath = "Assets/Animation/MyAnimMod/" + gbs[animIndex] + "/!List.prefab";
										prefab = (bundleRef.Bundle.LoadAsset(assetPath, typeof(GameObject)) as GameObject);
									}
								}
							}
							else
							{
								prefab = (Resources.Load(listPath, typeof(GameObject)) as GameObject);
							}
							if (prefab != null)
							{
								CAnimList component = prefab.GetComponent<CAnimList>();
								if (component != null && component.m_List != null)
								{
									if (pass != 0)
									{
										// Storing the bundle on the component is what lets
										// FindAnim hand it back with a match.
										gcd[animIndex][count] = component;
										if (mod != null)
										{
											component.m_AssetBundle = bundleRef.Bundle;
										}
										for (int l = 0; l < component.m_List.Length; l++)
										{
											CAnimList.CAnimInfo info = component.m_List[l];
											Assert.IsTrue(info.m_Strike != null, "Missing Animation in CAnimList");
											if (mod == null && info.m_Strike != null && !Telemetry.Contains(info.m_Strike.name, gbs[animIndex], 0))
											{
												Debug.LogWarningFormat("Wrong Animation '{0}' in CAnimList '{1}'\n", new object[]
												{
													info.m_Strike.name,
													gbs[animIndex]
												});
											}
											// An empty m_Name is taken from the clip name. When
											// Telemetry.dmu accepts the clip name against
											// animName, the first animName.Length characters are
											// dropped.
											if (info.m_Name.Length == 0)
											{
												info.m_Name = (Telemetry.dmu(info.m_Strike.name, animName, 0) ? info.m_Strike.name.Substring(animName.Length) : info.m_Strike.name);
											}
										}
									}
									count++;
								}
								else if (pass != 0)
								{
									Debug.LogWarningFormat("Warning: prefab '{0}' for anim {1} was found in Asset Bundle {2}, but there was no CAnimList component on it\n", new object[]
									{
										assetPath,
										anim,
										(bundleRef != null) ? bundleRef.Name : "<MainGame>"
									});
								}
							}
							else if (mod == null)
							{
								Debug.LogWarningFormat("Can't find AnimList '{0}'\n", new object[]
								{
									listPath
								});
							}
						}
						if (mod == null)
						{
							break;
						}
						// A Next that is not a ModPack ends the chain just like null does.
						mod = (((RecordBase)mod).Next as ModPack);
					}
					if (pass == 0)
					{
						gcd[animIndex] = new CAnimList[count];
					}
					else
					{
						// The second pass must count the same lists as the first, or the stored
						// array would not match.
						Assert.IsTrue(count == gcd[animIndex].Length, string.Empty);
					}
				}
			}
		}
	}

	/// <summary>
	/// Volley and Smash share Files[2], Slide uses Files[3] and Serve uses Files[4]. Every other
	/// group uses Files[1].
	/// </summary>
	internal string GetProfileFile(PlayerController.MotionGroup group)
	{
		switch (group)
		{
		case PlayerController.MotionGroup.Volley:
		case PlayerController.MotionGroup.Smash:
			return this.fso.Files[2];
		case PlayerController.MotionGroup.Slide:
			return this.fso.Files[3];
		case PlayerController.MotionGroup.Serve:
			return this.fso.Files[4];
		}
		return this.fso.Files[1];
	}

	internal void SetLooping(AnimState anim, bool loop)
	{
		for (int i = 0; i < 2; i++)
		{
			// Sets the wrap mode on the clip named state plus "01" in both fkt and frp.fkt,
			// skipping clips that are missing. The dah flag is set either way.
			AnimationClip animationClip = ((i == 0) ? this.fkt : this.frp.fkt)[gbs[(int)anim] + "01"];
			if (animationClip != null)
			{
				animationClip.wrapMode = (loop ? WrapMode.Loop : WrapMode.Once);
			}
		}
		this.dah[(int)anim].Looping = loop;
	}

	/// <summary>
	/// Converts height to inches and adds 2.3 per inch over 60, with a floor of 10. A 170 male
	/// gives 50 + 2.3 × 6.93 ≈ 65.9.
	/// </summary>
	internal static float GetIdealWeight(float height, bool female)
	{
		return Mathf.Max(10f, (female ? 45.5f : 50f) + 2.3f * (height / 2.54f - 60f));
	}

	internal static void GetHeightLimits(float height, bool female, out float low, out float high)
	{
		if (female)
		{
			// For a female of 165: low = floor(165 - 114.5 - 3) = 47 and high = 70. For a male of
			// 180, the range is 65 to 95.
			low = Mathf.Floor(height - 114.5f - (height - 155f) * 0.3f);
			high = height - 95f;
			return;
		}
		low = height - 115f;
		high = height - 85f;
	}

	/// <summary>
	/// Creates the bundle reference once; later calls keep it.
	/// </summary>
	internal static void InitTextureBundle()
	{
		if (TextureBundle == null)
		{
			TextureBundle = new ModPack.BundleRef("Player-Textures", true);
		}
	}

	internal void SetupFootPlanter()
	{
		// When PlantHeels is already set up, it is restarted only if enabled.
		if (this.FootPlanter != null)
		{
			if (this.FootPlanter.enabled)
			{
				Telemetry.StartRoutine(this.FootPlanter.Restart(false));
			}
			return;
		}
		this.FootPlanter = this.dad.GetComponent<PlantHeels>();
		this.FootPlanter.m_DelayStart = false;
		// The saved "PlantHeel" setting decides whether the component stays enabled. Its default
		// depends on SystemInfo.operatingSystem.
		if (!Telemetry.SaveStore.GetBool("3dEngine", "PlantHeel", !SystemInfo.operatingSystem.Contains("Mac OS X 10.16.")))
		{
			this.FootPlanter.enabled = false;
		}
	}

	/// <summary>
	/// Gains[DecayRate] acts as a handedness sign that the hit-point code multiplies into x.
	/// IsLeftHanded is true only when it is exactly -1.
	/// </summary>
	internal bool IsLeftHanded()
	{
		return this.Gains[DecayRate] == -1;
	}

	/// <summary>
	/// Looks up the named bones. The last five pass whether FullBodyIk is present as FindBone's
	/// second argument. Then the racket and clavicle local poses are cached and the head and hand
	/// settings are read from the bone-map config.
	/// </summary>
	internal void FindBones()
	{
		this.SlotPrimary = this.FindBone("HandL", true);
		this.SlotSecondary = this.FindBone("HandR", true);
		this.SlotThird = this.FindBone("Racket", true);
		this.ftj = this.FindBone("RacketDelta", false);
		this.Root = this.FindBone("Pelvis", true);
		this.ftk = this.FindBone("RootRotation", true);
		this.ftl = this.FindBone("Base", true);
		this.LeftArm = this.FindBone("Head", true);
		this.RightArm = this.FindBone("Neck", true);
		this.fto = this.FindBone("Spine", true);
		this.Spine = this.FindBone("UpperSpine", true);
		this.ftp = this.FindBone("ThighL", true);
		this.ftq = this.FindBone("ThighR", true);
		this.ftr = this.FindBone("ClavicleL", true);
		this.fts = this.FindBone("ClavicleR", true);
		this.ftt = this.FindBone("RacketVisible", false);
		this.LeftHandIk = this.FindBone("ArmTwist0L", false);
		this.ftw = this.FindBone("ArmTwist1L", false);
		this.RightHandIk = this.FindBone("ArmTwist0R", false);
		this.fty = this.FindBone("ArmTwist1R", false);
		this.LeftHandTarget = this.FindBone("UpperArmL", false);
		this.RightHandTarget = this.FindBone("UpperArmR", false);
		bool doHandToRacket = this.FullBodyIk != null;
		this.LeftHand = this.FindBone("SweetSpot", doHandToRacket);
		this.fub = this.FindBone("OffHandRegular", doHandToRacket);
		this.fuc = this.FindBone("OffHandAlternate", doHandToRacket);
		this.SlotFourth = this.FindBone("HandCenterL", doHandToRacket);
		this.fue = this.FindBone("HandCenterR", doHandToRacket);
		// The racket's local pose is cached only when the bone exists.
		if (this.SlotThird != null)
		{
			this.viewPosition = this.SlotThird.fh.localPosition;
			this.viewRotation = this.SlotThird.fh.localRotation;
			this.RegisterRacket(this.SlotThird.fh);
		}
		if (this.ftr != null)
		{
			this.fuk = this.ftr.fh.localPosition;
		}
		if (this.fts != null)
		{
			this.ful = this.fts.fh.localPosition;
		}
		// Root is dereferenced without a null check.
		this.BodyState.TargetPos = this.Root.fh.localPosition;
		this.BodyState.Facing = this.Root.fh.rotation;
		this.CacheBones();
		// Head axis settings are clamped to -3..3, with defaults of -3, 1 and 2.
		this.PitchAxis = Mathf.Clamp(CGameTe.Config.GetInt(this.boneMapSection, "HeadAxisWorldX", -3, true), -3, 3);
		this.YawAxis = Mathf.Clamp(CGameTe.Config.GetInt(this.boneMapSection, "HeadAxisWorldY", 1, true), -3, 3);
		this.RollAxis = Mathf.Clamp(CGameTe.Config.GetInt(this.boneMapSection, "HeadAxisWorldZ", 2, true), -3, 3);
		// HandUpAxis picks a component index (0..2, default 1) that ComputeHitPoints uses for
		// upAxis and ForcedPos.
		this.fui = Mathf.Clamp(CGameTe.Config.GetInt(this.boneMapSection, "HandUpAxis", 1, true), 0, 2);
		this.ForcedPos = Telemetry.ParsePoint(CGameTe.Config.GetString(this.boneMapSection, "HandCenter", "-10 4 0"));
		this.handBounceScale = new Fixed(CGameTe.Config.GetString(this.boneMapSection, "HandBounceScale", "1"));
	}

	internal void StartCcp(bool flag)
	{
		Telemetry.StartRoutine(this.CcpCoroutine(flag));
	}

	internal void RunCcp(bool flag)
	{
		this.ccp(flag);
	}

	/// <summary>
	/// Returns a MirrorRoutine object that carries the arguments and the owner. The iteration logic
	/// lives in that type.
	/// </summary>
	[System.Diagnostics.DebuggerHidden]
	private IEnumerator MirrorCoroutine(bool enabled, bool flag)
	{
		PlayerController.MirrorRoutine routine = new PlayerController.MirrorRoutine();
		routine.Enabled = enabled;
		routine.Flag = flag;
		routine.Owner = this;
		return routine;
	}

	[System.Diagnostics.DebuggerHidden]
	private IEnumerator CcpCoroutine(bool flag)
	{
		PlayerController.CcpRoutine routine = new PlayerController.CcpRoutine();
		routine.Flag = flag;
		routine.Owner = this;
		return routine;
	}

	internal void UpdateExtras()
	{
	}

	/// <summary>
	/// Resets the racket scale only when racketScaled is set, then reapplies the view transform.
	/// </summary>
	internal void RestoreRacket()
	{
		if (this.racketScaled)
		{
			this.SlotThird.fh.localScale = Vector3.one;
		}
		this.ApplyViewTransform();
	}

	/// <summary>
	/// Non-human players always get Gains[0] = 0. Human players get 0 only when NetBase.kio is at
	/// least kik, and otherwise keep their current value.
	/// </summary>
	internal void UpdateCheatGain(bool force = false)
	{
		if (this.Car.Soul != SoulKind.Human)
		{
			this.Gains[0] = (Fixed)0;
			return;
		}
		if (NetBase.kio >= NetBase.EStatus.kik)
		{
			this.Gains[0] = (Fixed)0;
		}
	}

	internal void UpdateGrunt()
	{
		// A grunt setting of "0" disables the grunt. Otherwise a female with grunt "3" gets
		// "Grunt-Female_3".
		this.fxi = ((this.fso.Grunt == "0") ? null : (GruntPrefix(this.Car.Female) + this.fso.Grunt));
	}

	internal static string GruntPrefix(bool female)
	{
		return "Grunt-" + (female ? "Female" : "Male") + '_';
	}

	/// <summary>
	/// The endurance band, floored at hlc, picks one of two curves around fatigueThreshold.
	/// </summary>
	internal Fixed GetFatigueFactor()
	{
		Fixed value = MathUtil.Max(FixedConst.hlc, this.ScaledBand(BalanceConfig.Endurance, false));
		// At or above the threshold, t = (1 - value)/(1 - threshold) runs from 0 at value 1 to 1
		// at the threshold, and it is passed to cxc with hld and fatigueMax.
		if (value >= this.fatigueThreshold)
		{
			return MathUtil.cxc(FixedConst.hld, this.fatigueMax, (1 - value) / (1 - this.fatigueThreshold));
		}
		// Below the threshold, the two terms are summed, multiplied by fatigueMax and shifted
		// right by one. With threshold 0.5 and value 0.25 the terms are 0.75 and 0.5, which gives
		// 0.625 × fatigueMax.
		return this.fatigueMax * (1 - (this.fatigueThreshold - value) + (1 - (this.fatigueThreshold - value) / this.fatigueThreshold)) >> 1;
	}

	internal void ResetMatchStats()
	{
		// Snapshots the first 42 Tuning values so AdjustForOpponent can lower Tuning[31] and
		// previousStats[31] together.
		for (int i = 0; i < 42; i++)
		{
			this.previousStats[i] = this.Tuning[i];
		}
		this.formFactor = FixedConst.hld;
		this.fatigueFlag = false;
		// PreviousCost grows with Gains[9]. StartMatch copies it into TotalCost.
		this.PreviousCost = -5 * (1 + this.Gains[9] * FixedConst.hle);
		this.staminaState = (Fixed)(-1);
		this.UpdateGrunt();
		this.fatigueLimit = this.baseFatigueLimit;
		// The limit rises with the average of Tuning 19 and 21 above Tuning 34, and is floored at
		// cyi(1).
		this.fatigueLimit = MathUtil.Max(FixedConst.cyi(1), this.fatigueLimit + ((this.Tuning[19] + this.Tuning[21]) / 2 - this.Tuning[34]) * FixedConst.cyi(BaseMultiplier) / 20);
		this.ParseStrategy(this.fso.Strategy, true);
		this.SetStrategy(ModifierKind.Effort, 100);
		this.talentLevel = this.Tuning[31].ToInt();
	}

	internal void StartMatch()
	{
		// Side 0 uses the key "InGame_p1" and side 1 uses "InGame_p2". The key names the record
		// and the ini entries.
		string requestKey = string.Format("InGame_p{0:D}", this.ActiveSide + 1);
		this.matchRecord = Telemetry.SaveStore.OpenRecord(Localizer.ddo(requestKey), true, true);
		this.matchRecord.Persistent = true;
		this.fyq = new CGameSys.CIniEntry(requestKey, "Energy");
		this.fyr = new CGameSys.CIniEntry(requestKey, "EnergyMax");
		this.fys = new CGameSys.CIniEntry(requestKey, "ShortTermForm");
		this.eyv = new CGameSys.CIniEntry(requestKey, "Distance");
		this.fyt = new CGameSys.CIniEntry(requestKey, "Effort");
		this.matchRecord.SetDouble("InjuryNum", -1.0, Telemetry.SaveStore);
		this.matchRecord.SetString("NameS", this.fso.CompactName, Telemetry.SaveStore);
		this.matchRecord.SetString("NameVS", this.fso.DisplayName, Telemetry.SaveStore);
		this.Boost = (Fixed)(this.BoostPoints = 0);
		this.fatigue = (Fixed)1;
		this.ReferenceHeight = (Fixed)1;
		this.ExtraLift = (Fixed)0;
		// cornerForce is kept when the game is resumed.
		if (!Game.Resumed)
		{
			this.cornerForce = (Fixed)0;
		}
		// Gravity is cyi(DivisorB) only when Feminize() holds and the car is female, and hlc
		// otherwise.
		this.Gravity = ((this.Feminize() && this.Car.Female) ? FixedConst.cyi(DivisorB) : FixedConst.hlc);
		this.LastChangeTime = (Fixed)(-1000);
		this.fzn = ModifierKind.None;
		this.HasPending = false;
		this.Penalty = (Fixed)0;
		this.TotalCost = this.PreviousCost;
		this.matchRecord.SetDouble("XpBoostBonus", (double)this.Scale2.ToFloat(), Telemetry.SaveStore);
		this.matchRecord.SetDouble("CoachingMalusStart", (double)this.PreviousCost.ToFloat(), Telemetry.SaveStore);
		if (this.injuryMarker != null)
		{
			this.injuryMarker.SetActive(false);
		}
		this.Behavior.Reset();
		this.Partner.Reset();
	}

	/// <summary>
	/// Slot (ActiveSide + 1) &amp; 1 is the opposite side: 0 maps to 1 and 1 maps to 0. A negative
	/// handedness sign for that opponent lowers Tuning[31] and previousStats[31] by BaseMultiplier,
	/// and does so again on every call.
	/// </summary>
	internal void AdjustForOpponent()
	{
		if (!Game.EmptySlots[this.ActiveSide + 1 & 1])
		{
			PlayerController opponent = Game.Players[this.ActiveSide + 1 & 1];
			if (opponent.Gains[DecayRate] < 0)
			{
				this.Tuning[31] = this.Tuning[31] - BaseMultiplier;
				this.previousStats[31] = this.previousStats[31] - BaseMultiplier;
			}
		}
		this.opponentIsExpert = false;
		// Checks slots of the opponent's parity (1 and 3, or 0 and 2). Any human at level 3 or
		// higher marks the opponent as expert.
		for (int i = this.ActiveSide + 1 & 1; i < 4; i += 2)
		{
			PlayerController player = Game.Players[i];
			if (player.Car.Soul == SoulKind.Human && player.Car.Level >= 3)
			{
				this.opponentIsExpert = true;
			}
		}
	}

	internal int GetStrategy(ModifierKind kind)
	{
		bool side;
		// When MatchMode is 0, the row is always picked by true. Otherwise, sided kinds flip the
		// row when ServeSide is 1, and other kinds follow IsOpponentSide.
		if (Game.MatchMode != 0)
		{
			if (kind >= ModifierKind.FirstSided && kind <= ModifierKind.LastSided)
			{
				side = (Game.ServeSide == 1 ^ this.IsOpponentSide());
			}
			else
			{
				side = this.IsOpponentSide();
			}
		}
		else
		{
			side = true;
		}
		return this.Strategy[Telemetry.Index(side)][(int)kind];
	}

	/// <summary>
	/// Writes both rows, so GetStrategy returns the same value whichever row it picks.
	/// </summary>
	internal void SetStrategy(ModifierKind kind, int value)
	{
		this.Strategy[0][(int)kind] = (this.Strategy[1][(int)kind] = value);
	}

	/// <summary>
	/// Averages Tuning over each index group in gck. Named groups are saved and added to a total
	/// weighted by gcl, followed by the checksum and the form of the day.
	/// </summary>
	internal void SaveSkills(string key)
	{
		float total = 0f;
		for (int i = 0; i < gck.Length; i++)
		{
			float sum = 0f;
			for (int j = 0; j < gck[i].Length; j++)
			{
				sum += this.Tuning[(int)gck[i][j]].ToFloat();
			}
			// Max(1, length) makes an empty group score 0 instead of dividing by zero.
			this.skillScores[i] = Mathf.RoundToInt(sum / Mathf.Max(1, gck[i].Length));
			if (eno[i] != null)
			{
				string skillKey = "Skill_" + eno[i];
				Telemetry.SaveStore.SetDouble(key, Localizer.ddo(skillKey), (double)this.skillScores[i]);
				total += this.skillScores[i] * gcl[i];
			}
		}
		Telemetry.SaveStore.SetDouble(key, "Skill_Total", (double)Mathf.Round(total));
		Telemetry.SaveStore.SetULong(key, "Skill_Crc", (ulong)this.ComputeStatsCrc());
		string form = (this.staminaState.ToFloat() * 100f).ToString("0.0");
		Telemetry.SaveStore.SetString(key, "FormOfDay", form);
		// A negative staminaState (ResetMatchStats sets -1) gives the form "-100.0" but the tip
		// "100".
		Telemetry.SaveStore.SetString(key, "FormOfDayTip", (this.staminaState < 0) ? "100" : form);
	}

	/// <summary>
	/// Mixes one value per index into a 24-bit sum. Each step adds the value XOR a per-index
	/// constant, shifts left by 3, folds the bits above 24 back in, and masks.
	/// </summary>
	internal uint ComputeStatsCrc()
	{
		uint crc = 0u;
		// Human players add one more index to the count.
		int count = AimLimitRatio;
		if (this.Car.Soul == SoulKind.Human)
		{
			count++;
		}
		for (int i = 0; i < count; i++)
		{
			// Indices 37 to 41 are left out of the sum.
			if (i < 37 || i > 41)
			{
				uint value;
				if (i < 42)
				{
					// Tuning is doubled before truncation, so half steps still count; 37.5 becomes
					// 75.
					value = (uint)(this.Tuning[i] * 2).ToInt();
				}
				else
				{
					switch (i - 42)
					{
					case 0:
						value = (uint)Mathf.RoundToInt(this.Gains[33].ToFloat());
						break;
					case 1:
						value = (byte)this.fso.Style;
						break;
					case 2:
						value = (uint)this.Car.AutoPos;
						break;
					default:
						value = (uint)((this.Car.Level + this.Aggression) * 20).ToInt();
						break;
					}
				}
				crc += (value ^ (uint)(3504573 + i * 67));
				crc <<= 3;
				crc += crc >> 24;
				crc &= 16777215u;
			}
		}
		return crc;
	}

	/// <summary>
	/// Passes Matrix to cic, and Ace and Dist to cib, before writing the stats under key.
	/// </summary>
	internal void ResetStats(string key)
	{
		ArrayUtil.cic<int>(this.Car.Matrix);
		ArrayUtil.cib<int>(this.Car.Ace);
		ArrayUtil.cib<int>(this.Car.Dist);
		this.Car.WriteStats(key, StatOptions.Default, true);
	}

	/// <summary>
	/// Looks up the multiplier for the profile's Style.
	/// </summary>
	internal Fixed GetStyleFactor()
	{
		return StyleFactors[(int)this.fso.Style];
	}
}
