// Coach skills: flags 0-13 in CoachData.CourtFlags (dkz..), 14+ index SkillTable (row = kind - 14).
internal enum SkillKind
{
	dkz, dlc = 3, Bargaining = 14, Management,
}
