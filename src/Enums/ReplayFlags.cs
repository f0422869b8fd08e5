// Demo frame flags: low byte written first (Extended set when the high byte follows).
[System.Flags]
internal enum ReplayFlags
{
	Action = 1, GiveUpFirst = 2, GiveUpSecond = 4, Cheat = 8, Angles = 16, Tables = 32, Levels = 64, Extended = 128,
	Resync = 256, Positions = 512, BallEnergy = 1024, Loadout = 2048, Lighting = 4096, StageOne = 8192, StageTwo = 16384,
}
