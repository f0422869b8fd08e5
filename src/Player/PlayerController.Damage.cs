/*
 * Computes a strike's power, spin and quality from the player's scaled stats, a risk value and
 * random samples, and reports whether the strike succeeds. It also sets the reaction delay held in
 * AnchorPosition.y, tallies strike timestamps into StrikeBuckets by strike type and ball height,
 * and logs those tallies. RecordStrike fills the same buckets that PrintStats later walks.
 */
using Ll;
using UnityEngine;
internal partial class PlayerController : ActorBase
{
	internal bool ComputeDamage(Fixed risk, out Fixed power, out Fixed spin, out Fixed quality, Fixed margin, Fixed boost)
	{
		Fixed control = ScaledBand(BalanceConfig.Control, true);
		Fixed speedStat = ScaledBand(BalanceConfig.Speed, true);
		spin = ScaledBand(BalanceConfig.Spin, true);
		Fixed basePower = 95 + 106 * speedStat;
		Fixed floor;
		Fixed exponent = FixedConst.cym(631);
		// Which stat is higher picks how floor is built, and only a lead by control raises the
		// exponent.
		if (control >= speedStat)
		{
			floor = 1 - FixedConst.cyk(30) * MathUtil.cwx(FixedConst.cyk(90), (control - speedStat) * FixedConst.cyk(1750));
			exponent += (control - speedStat) * FixedConst.cyk(55);
		}
		else
		{
			floor = FixedConst.cyk(70) * MathUtil.cwx(FixedConst.cym(875), (speedStat - control) * 10);
		}
		// A negative risk is rebuilt from floor using its magnitude. A non-negative risk goes
		// through the boost rules below.
		if (risk < (Fixed)0)
		{
			risk = MathUtil.cxc(floor, FixedConst.hld, -risk);
		}
		else
		{
			if (boost > (Fixed)0)
			{
				// Zero risk with a positive boost takes floor and keeps the boost. A nonzero risk
				// uses up the boost, so the boost step further down runs only in the zero-risk
				// case.
				if (risk == 0)
				{
					risk = floor;
				}
				else
				{
					risk = MathUtil.cxc(risk, floor, boost);
					boost = (Fixed)0;
				}
			}
			else
			{
				// Without a positive boost, risk is raised to at least floor.
				risk = MathUtil.Max(floor, risk);
			}
			if (boost < (Fixed)0)
			{
				risk = MathUtil.cxc(risk, FixedConst.hld, -boost);
			}
		}
		Fixed divisor = FixedConst.cym(975) + FixedConst.cyk(50) * MathUtil.cwx(1 - floor, exponent);
		Fixed speedBase = basePower / divisor;
		Fixed safety = 1 - risk;
		power = speedBase * (1 + FixedConst.cyk(50) * MathUtil.cwx(safety, exponent));
		// Safety is refreshed after risk drops, so the spread below uses the boosted risk.
		if (boost > (Fixed)0)
		{
			power = power * (1 + boost * FixedConst.cyk(15));
			risk = risk * (1 - boost * FixedConst.cyk(40));
			safety = 1 - risk;
		}
		// From here on, control holds the control-minus-speed difference, which is clamped before
		// it sets the skew.
		control -= speedStat;
		Fixed delta = CGameTe.SampleSignedDelta((Fixed)1, FixedConst.cyk(30));
		Fixed skew = MathUtil.cwv(MathUtil.cwp(control, FixedConst.cyk(-99), FixedConst.cyk(99)) * FixedConst.cyk(50) + FixedConst.cyk(50)) / MathUtil.cwv(FixedConst.cyk(50));
		delta = (Fixed)2 * (MathUtil.cwx(delta + 1 >> 1, skew) - FixedConst.cyk(50));
		// This inverts basePower's formula 95 + 106 * s on the final power, so spin is compared
		// with the effective speed. For example, a power of 201 gives 1.
		speedStat = (power - 95) / 106;
		spin = MathUtil.cwx((Fixed)2, (spin - speedStat) / FixedConst.cyk(20) - (Fixed)1);
		spin = MathUtil.cwy(spin >> 1);
		spin = spin * FixedConst.cyk(75);
		// The shift applies to (1 + ChargeLevel), so a ChargeLevel of 1 leaves spin unchanged.
		spin = spin * (1 + ChargeLevel >> 1);
		Fixed spread = FixedConst.cyk(4) + FixedConst.cyk(6) * MathUtil.Min(FixedConst.hld, safety * FixedConst.cyk(333));
		// Quality is taken before negative deltas are damped: a delta of -1 gives 0, 0 gives 0.5
		// and 1 gives 1.
		quality = (delta + 1) / 2;
		if (delta < (Fixed)0)
		{
			delta = delta * FixedConst.cyk(30);
		}
		power = power * (1 + delta * spread * FixedConst.cyk(135));
		if ((bool)Gravity)
		{
			power = (power - 95) * ExtraScale + 90;
		}
		if (Car.Soul == SoulKind.Computer && (bool)SoulBonus)
		{
			power = power * (1 + SoulBonus);
		}
		// A larger margin lowers the threshold the random draw must beat, so success becomes more
		// likely.
		return CGameTe.NextRandomValue() > risk - margin;
	}

	internal Fixed ComputeDelay(PlayerController opponent)
	{
		// Players other than computer ones keep this level value, scaled only by Circuit.
		AnchorPosition.y = (Fixed)LevelTable[Game.Level];
		if (Car.Soul == SoulKind.Computer)
		{
			Fixed reaction = ScaledBand(BalanceConfig.Reaction, false);
			Fixed agility = ScaledBand(BalanceConfig.Agility, false);
			Fixed anticipation = ScaledBandGravity(BalanceConfig.Anticipation, false);
			Fixed opponentSpeed = opponent.ScaledBandGravity(BalanceConfig.Speed, false);
			// The shift applies to the whole sum of the three stats.
			Fixed average = reaction + agility + anticipation >> 2;
			if (Game.Level != 0 && opponentSpeed > 0)
			{
				opponentSpeed = opponentSpeed * FixedConst.cyk(70);
			}
			Fixed gap = opponentSpeed - average;
			// A negative gap, where the own average beats the opponent's speed, counts at half
			// weight.
			if (gap < (Fixed)0)
			{
				gap = gap >> 1;
			}
			// On non-zero levels the floor rises as Intensity falls. An Intensity of 0 gives 1164
			// + 125 = 1289, and the ceiling stays 1800.
			int minimum = 1164;
			if (Game.Level != 0)
			{
				minimum += (int)((1 - Game.Intensity) * (Fixed)125);
			}
			AnchorPosition.y = (Fixed)Mathf.Clamp((int)(AnchorPosition.y + 450 * gap - Game.Intensity * (Fixed)50 + FixedConst.hlg), minimum, 1800);
			AnchorPosition.y = MathUtil.cxd(AnchorPosition.y, FixedConst.cyi(1039 - Game.Level * 100), FixedConst.cyi(1800 - Game.Level * 150), GetStrategy(ModifierKind.Reaction) * FixedConst.hle);
		}
		AnchorPosition.y = AnchorPosition.y * Circuit;
		return AnchorPosition.y;
	}

	internal static AnimState WrapIndex(AnimState state)
	{
		// The uint cast also sends negative states down this path unchanged. Other states wrap by
		// 25, so 37 becomes 12.
		if ((uint)state >= 50u)
		{
			return state;
		}
		return (AnimState)((int)state % 25);
	}

	internal void RecordStrike()
	{
		StrikeType strikeType;
		switch (GetFacing(Behavior.Anim))
		{
		case Facing.Forehand:
			strikeType = StrikeType.Forehand;
			break;
		case Facing.Backhand:
			strikeType = StrikeType.Backhand;
			break;
		default:
			// Facings other than forehand and backhand record nothing.
			return;
		}
		Fixed height = MathUtil.cwo(Game.Ball.cyr.y);
		StrikeLevel level = ((height > 889) ? StrikeLevel.High : ((height > 839) ? StrikeLevel.Mid : StrikeLevel.Low));
		float time = Game.GetTotalTime().ToFloat();
		// The strike is counted at its own level and at each lower one, stepping down until Low.
		// Bucket 2 always gets the time, and smash or volley choose bucket 1 over bucket 0.
		for (int i = 0; i < 3; i++)
		{
			StrikeBucket[] buckets = StrikeBuckets[(int)strikeType][(int)level];
			buckets[2].Add(time);
			if (CurrentAction == ActionKind.Smash || CurrentAction == ActionKind.Volley)
			{
				buckets[1].Add(time);
			}
			else
			{
				buckets[0].Add(time);
			}
			if (level == StrikeLevel.Low)
			{
				break;
			}
			level--;
		}
	}

	internal void PrintStats()
	{
		// Logging runs only for players whose soul is not None.
		if (Car.Soul != SoulKind.None)
		{
			Debug.LogFormat("=== Strike Stats for {0} ===", fso.Name);
			for (int type = 0; type < StrikeBuckets.Length; type++)
			{
				Debug.LogFormat("\t==> {0}", (StrikeType)type);
				for (int level = 0; level < StrikeBuckets[type].Length; level++)
				{
					Debug.LogFormat("\t\t==> {0}", (StrikeLevel)level);
					for (int stage = 0; stage < StrikeBuckets[type][level].Length; stage++)
					{
						Debug.LogFormat("\t\t\t==> {0}", (StrikeStage)stage);
						StrikeBuckets[type][level][stage].Print("\t\t\t\t");
					}
				}
			}
		}
	}
}
