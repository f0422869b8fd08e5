// Stat kept per animation (PlayerController.AnimationLimits, in table order); None = no stat.
internal enum ShotStat
{
	None = -1, Forehand, ForehandSlice, Backhand, BackhandSlice, SmashFH, SmashBH, Service, VolleyFH, VolleyBH, Return, Idle,
	ThrowRacquet, HitRacket, Stupid, Applause, RagingFist, CheerFist, CheerJump, Sorry, Victory, VictoryGreat,
}
