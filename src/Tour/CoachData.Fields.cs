internal partial class CoachData
{
	/// <summary>
	/// The coach's price band, the same PriceBand type as PlayerRecord's dqt and dqu.
	/// </summary>
	internal PriceBand dts;

	internal partial class TeamGoal
	{
		internal ResultKind Result;
	}

	internal partial class PlayerState
	{
		/// <summary>
		/// The qualifying, forfeit, goal tour, injury and tactic settings each hold one enum value.
		/// </summary>
		internal QualifKind DoQualif;

		internal ForfeitKind Forfeit;

		internal TourKind GoalTour;

		internal InjuryGravity2 InjuryGravity;

		internal Condition MatchTactic;

		internal TourKind dsm;

		internal partial class PlayerProfile
		{
			internal SoulKind Soul;

			internal AutoPositionKind AutoPos;
		}

		internal partial class GearSet
		{
			/// <summary>
			/// The set's style, surface and wind choices, one enum value each.
			/// </summary>
			internal StyleKind dre;

			internal SurfaceKind drf;

			internal WindKind drg;
		}
	}
}
