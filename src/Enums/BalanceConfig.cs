// Player skill index (CPlayerBnk.SkillNames, 0-51; 42 trainable); eek.. follow SkillNames order, yb = Smash (16).
// The readable names (other files' vocabulary) sit in unused slots: their values are guesses.
internal enum BalanceConfig
{
	eek = 0, eel = 1, eem = 2, een = 3, eeo = 4, eep = 5, eeq = 6, eer = 7,
	ees = 8, dav = 9, eet = 11, eeu = 12, eev = 13, Agility = 14, eex = 15, yb = 16,
	eey = 17, eez = 18, efa = 19, efb = 20, efc = 21, efd = 22, efe = 23, eff = 24,
	efg = 25, Anticipation = 26, efi = 27, Backhand1H = 28, efk = 29, Backhand2H = 30, BackhandSlice = 31, Control = 32,
	Endurance = 33, Forehand = 34, Forehand2H = 35, ForehandSlice = 36, FormA = 37, FormB = 38, FormC = 39, FormD = 40,
	Reaction = 41, Service1 = 42, Service2 = 43, Service3 = 44, Shared = 45, Smash = 46, Speed = 47, Spin = 48,
	VolleyBH = 49, VolleyFH = 50, Special = 52, Lifestyle = 53, LossPenalty = 54,
}
