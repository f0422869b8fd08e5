// Player skill index (CPlayerBnk.SkillNames, 0-51; 42 trainable); eek.. follow SkillNames order, yb = Smash (16).
// The readable names (other files' vocabulary) sit in unused slots: their values are guesses.
internal enum BalanceConfig
{
	eek = 0, eel = 1, eem = 2, een = 3, eeo = 4, eep = 5, eeq = 6, eer = 7,
	ees = 8, dav = 9, eet = 11, eeu = 12, eev = 13, Agility = 14, eex = 15, yb = 16,
	eey = 17, eez = 18, efa = 19, efb = 20, efc = 21, efd = 22, efe = 23, eff = 24,
	efg = 25, Anticipation = 26, efi = 27, Control = 28, efk = 29, Endurance = 30, Reaction = 31, Speed = 32,
	Spin = 33, Special = 52, Lifestyle = 53, LossPenalty = 54,
}
