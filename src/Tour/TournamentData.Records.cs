// Fields of the database records and draw states that the parts read and nothing declares.
internal partial class TournamentData
{
	internal partial class Tournament
	{
		internal Handedness[][] LastSetTieBreak;
	}

	internal partial class CategoryInfo
	{
		/// <summary>
		/// PlayWeek reads this to choose which tournaments it draws and plays that week: only
		/// categories with None or Fixed take part.
		/// </summary>
		internal BankMode bvw;

		internal TourKind Tour;

		internal Gender TypeRank;

		internal Handedness[][] TieInLastSet;
	}

	internal partial class CompetitionOptions
	{
		/// <summary>
		/// The top-level DrawMode type, not the nested TournamentData.DrawMode that DrawState.Mode
		/// resolves to.
		/// </summary>
		internal global::DrawMode Mode;
	}

	internal partial class DrawState
	{
		internal DrawMode Mode;

		internal BankMode CatType;

		internal TourKind Tour;

		internal SaveStore.Section bzq;
	}

	internal partial class Objective
	{
		internal Gender TournamentType;
	}

	internal partial class Sponsor
	{
		internal enum SponsorAdvantage : byte { None, HalfHotel }

		internal SponsorAdvantage Advantage;
	}

	internal partial class ChampionEntry
	{
		internal n.CPlayerBnk cdx;

		internal Condition cen;

		/// <summary>
		/// Four values, allocated with each entry.
		/// </summary>
		internal float[] Stats = new float[4];
	}

	public partial class PointTable
	{
		/// <summary>
		/// Points sets this by casting ints from 0 to 17.
		/// </summary>
		internal BalanceConfig Skill;
	}

	public partial class BonusEntry
	{
		internal int Bonus;
	}
}

namespace n
{
	internal partial class CPlayerBnk
	{
		internal Condition Style;

		internal partial class SkillWeight
		{
			internal global::BalanceConfig Skill;
		}
	}
}
