namespace n
{
	internal partial class CPlayerBnk
	{
		// The rank RecalculateSkills solves the skills from (h: 0 = the year's rank, 1 = the base skills, 2 = the best
		// rank, 3 = the best year, else a year): the skill mode that online peers agree on (NW_Intern SkillMode,
		// VELROREX PeerSync.cs:455), 0 by default.
		static CPlayerBnk()
		{
			RankModeEntry = new global::CGameSys.CIniEntry("NW_Intern", "SkillMode");
		}
	}
}
