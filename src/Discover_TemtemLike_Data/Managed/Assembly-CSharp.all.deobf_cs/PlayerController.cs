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
		Fixed exponent = FixedConst.FromPermille(631);
		if (control >= speedStat)
		{
			floor = 1 - FixedConst.FromPercent(30) * MathUtil.Pow(FixedConst.FromPercent(90), (control - speedStat) * FixedConst.FromPercent(1750));
			exponent += (control - speedStat) * FixedConst.FromPercent(55);
		}
		else
		{
			floor = FixedConst.FromPercent(70) * MathUtil.Pow(FixedConst.FromPermille(875), (speedStat - control) * 10);
		}
		if (risk < (Fixed)0)
		{
			risk = MathUtil.Lerp(floor, FixedConst.One, -risk);
		}
		else
		{
			if (boost > (Fixed)0)
			{
				if (risk == 0)
				{
					risk = floor;
				}
				else
				{
					risk = MathUtil.Lerp(risk, floor, boost);
					boost = (Fixed)0;
				}
			}
			else
			{
				risk = MathUtil.Max(floor, risk);
			}
			if (boost < (Fixed)0)
			{
				risk = MathUtil.Lerp(risk, FixedConst.One, -boost);
			}
		}
		Fixed divisor = FixedConst.FromPermille(975) + FixedConst.FromPercent(50) * MathUtil.Pow(1 - floor, exponent);
		Fixed speedBase = basePower / divisor;
		Fixed safety = 1 - risk;
		power = speedBase * (1 + FixedConst.FromPercent(50) * MathUtil.Pow(safety, exponent));
		if (boost > (Fixed)0)
		{
			power = power * (1 + boost * FixedConst.FromPercent(15));
			risk = risk * (1 - boost * FixedConst.FromPercent(40));
			safety = 1 - risk;
		}
		control -= speedStat;
		Fixed delta = CGameTe.SampleSignedDelta((Fixed)1, FixedConst.FromPercent(30));
		Fixed skew = MathUtil.Log(MathUtil.Clamp(control, FixedConst.FromPercent(-99), FixedConst.FromPercent(99)) * FixedConst.FromPercent(50) + FixedConst.FromPercent(50)) / MathUtil.Log(FixedConst.FromPercent(50));
		delta = (Fixed)2 * (MathUtil.Pow(delta + 1 >> 1, skew) - FixedConst.FromPercent(50));
		speedStat = (power - 95) / 106;
		spin = MathUtil.Pow((Fixed)2, (spin - speedStat) / FixedConst.FromPercent(20) - (Fixed)1);
		spin = MathUtil.Sqrt(spin >> 1);
		spin = spin * FixedConst.FromPercent(75);
		spin = spin * (1 + ChargeLevel >> 1);
		Fixed spread = FixedConst.FromPercent(4) + FixedConst.FromPercent(6) * MathUtil.Min(FixedConst.One, safety * FixedConst.FromPercent(333));
		quality = (delta + 1) / 2;
		if (delta < (Fixed)0)
		{
			delta = delta * FixedConst.FromPercent(30);
		}
		power = power * (1 + delta * spread * FixedConst.FromPercent(135));
		if ((bool)Gravity)
		{
			power = (power - 95) * ExtraScale + 90;
		}
		if (Car.Soul == SoulKind.Computer && (bool)SoulBonus)
		{
			power = power * (1 + SoulBonus);
		}
		return CGameTe.NextRandomValue() > risk - margin;
	}

	internal Fixed ComputeDelay(PlayerController opponent)
	{
		AnchorPosition.y = (Fixed)LevelTable[Game.Level];
		if (Car.Soul == SoulKind.Computer)
		{
			Fixed reaction = ScaledBand(BalanceConfig.Reaction, false);
			Fixed agility = ScaledBand(BalanceConfig.Agility, false);
			Fixed anticipation = ScaledBandGravity(BalanceConfig.Anticipation, false);
			Fixed opponentSpeed = opponent.ScaledBandGravity(BalanceConfig.Speed, false);
			Fixed average = reaction + agility + anticipation >> 2;
			if (Game.Level != 0 && opponentSpeed > 0)
			{
				opponentSpeed = opponentSpeed * FixedConst.FromPercent(70);
			}
			Fixed gap = opponentSpeed - average;
			if (gap < (Fixed)0)
			{
				gap = gap >> 1;
			}
			int minimum = 1164;
			if (Game.Level != 0)
			{
				minimum += (int)((1 - Game.Intensity) * (Fixed)125);
			}
			AnchorPosition.y = (Fixed)Mathf.Clamp((int)(AnchorPosition.y + 450 * gap - Game.Intensity * (Fixed)50 + FixedConst.Half), minimum, 1800);
			AnchorPosition.y = MathUtil.Blend(AnchorPosition.y, FixedConst.FromInt(1039 - Game.Level * 100), FixedConst.FromInt(1800 - Game.Level * 150), GetStrategy(ModifierKind.Reaction) * FixedConst.Hundredth);
		}
		AnchorPosition.y = AnchorPosition.y * Circuit;
		return AnchorPosition.y;
	}

	internal static AnimState WrapIndex(AnimState state)
	{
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
			return;
		}
		Fixed height = MathUtil.Abs(Game.BallPosition.y);
		StrikeLevel level = ((height > 889) ? StrikeLevel.High : ((height > 839) ? StrikeLevel.Mid : StrikeLevel.Low));
		float time = Game.MatchTime.ToFloat();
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
